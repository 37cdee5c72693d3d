/*
 * Message kinds numbered implicitly upward by one from LoadShiftDetails = 0, so
 * ForegroundPushNotificationReceived is 16. Inserting a member mid-list renumbers every member
 * after it.
 */
namespace RennoNia.Models.Enums
{
    public enum MessageTypes
    {
        LoadShiftDetails = 0,
        LoadShifts,
        LoadDocket,
        LoadDocketApproval,
        ConfirmShift,
        DeclineShift,
        ApproveDocketConfirmation,
		DocketConcurrencyError,
		PushNotificationRegistrationCompleted,
		OnChecklistSaved,
		OnChecklistCreated,
		DeleteChecklistSectionConfirmation,
		ShiftCreated,
        ChecklistSectionSelected,
        ShiftSupervisorsChanged,
        NoLinkedShifts,
        ForegroundPushNotificationReceived

    }
}
