/*
 * Display form of one leave record. The linked item and ids identify the record. Unlike the entry
 * model and the request, it carries the reason and shift types as text rather than ids.
 */
using System;
using RennoNia.Models.Core;

namespace RennoNia.Models.Employee
{
    public class EmployeeLeaveItem
    {
        public LinkedItem EmployeeUnavailableItem { get; set; }
        public int EmployeeUnavailableId { get; set; }
        public int? EmployeeId { get; set; }

        public string UnavailableReason { get; set; }
        public string UnavailableShiftType { get; set; }

        public DateTime? StartDate { get; set; }
        public string StartShiftType { get; set; }

        public DateTime? FinishDate { get; set; }
        public string FinishShiftType { get; set; }

        public string Comments { get; set; }

        public string LeaveStatus { get; set; }
    }
}
