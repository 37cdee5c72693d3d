/*
 * Carries a leave save. The employee, reason and shift type ids cannot be null, while the record
 * id and status byte are optional. Each date appears twice: an obsolete nullable DateTime property
 * remains for older callers, and LeaveStartDate and LeaveFinishDate hold the dates as strings.
 * Code reading a request should check both forms.
 */
using System;

namespace RennoNia.Models.Employee
{
    public class EmployeeLeaveRequest
    {
        public int? EmployeeUnavailableId { get; set; }
        public int EmployeeId { get; set; }
        public short UnavailableReasonId { get; set; }
        public byte UnavailableShiftTypeId { get; set; }

        [Obsolete("This property is obsolete in favour of LeaveStartDate field. Property is here to support older version of TC Mobile app e.g Android App <=1.4.18, iOS App <=1.4.18. Property can be removed when everybody is migrated to Android App >=1.4.19 and iOS App >=1.4.19")]
        public DateTime? StartDate { get; set; }
        public string LeaveStartDate { get; set; }
        public byte StartShiftTypeId { get; set; }

        [Obsolete("This property is obsolete in favour of LeaveFinishDate field. Property is here to support older version of TC Mobile app e.g Android App <=1.4.18, iOS App <=1.4.18. Property can be removed when everybody is migrated to Android App >=1.4.19 and iOS App >=1.4.19")]
        public DateTime? FinishDate { get; set; }
        public string LeaveFinishDate { get; set; }
        public byte FinishShiftTypeId { get; set; }
        public string Comments { get; set; }
        public byte? LeaveStatus { get; set; }
    }
}
