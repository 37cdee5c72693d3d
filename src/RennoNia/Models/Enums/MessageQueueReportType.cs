/*
 * Report kinds numbered 1 to 5, so zero names no member.
 */
namespace RennoNia.Models.Enums
{
    public enum MessageQueueReportType
	{
		ShiftReport = 1,
		JobDocuments = 2,
		DocketReport = 3,
		ChecklistReport = 4,
		JobDetailsReportToDepot = 5,
	}
}
