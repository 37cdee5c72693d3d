/*
 * Backs a leave entry. Its nullable ids, dates, shift type ids, comments and status describe one
 * unavailability record, and any of them may be unset. Three phrase item lists carry the
 * selectable unavailable reasons, shift types and unavailable shift types.
 */
using System;
using System.Collections.Generic;

namespace RennoNia.Models.Employee
{
    public class EmployeeLeaveEntryModel
    {
        public int? EmployeeUnavailableId { get; set; }

        public int? EmployeeId { get; set; }
        public short? UnavailableReasonId { get; set; }
        public byte? UnavailableShiftTypeId { get; set; }

        public DateTime? StartDate { get; set; }

        public byte? StartShiftTypeId { get; set; }

        /// <summary>
        /// For a single day leave, Finish Date will be same as Start Date
        /// </summary>
        public DateTime? FinishDate { get; set; }

        public byte? FinishShiftTypeId { get; set; }

        public string Comments { get; set; }

        public string LeaveStatus { get; set; }

        public List<PhraseItemModel> UnavailableReasons { get; set; }
        public List<PhraseItemModel> ShiftTypes { get; set; }
        public List<PhraseItemModel> UnavailableShiftTypes { get; set; }
    }
}
