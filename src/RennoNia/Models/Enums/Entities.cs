/*
 * Entity kinds numbered 0 to 13. Shift is 0, so default(Entities) selects it.
 */
namespace RennoNia.Models.Enums
{
    public enum Entities
	{
		Shift = 0,
		Job = 1,
		Client = 2,
		Project = 3,
		Location = 4,
		JobTicket = 5,
		JobDocument = 6,
		Employee = 7,
		ShiftLink = 8,
		ShiftDocket = 9,
		ShiftDocketEmployee = 10,
		ShiftEmployee = 11,
		Checklist = 12,
		ChecklistTemplate = 13,
	}
}
