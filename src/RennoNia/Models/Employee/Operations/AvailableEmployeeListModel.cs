/*
 * Returns the available employees together with depot and shift type choice lists, an optional
 * default id for each, and a flag for whether depots can be swapped.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Employee.Operations
{
    public class AvailableEmployeeListModel
    {
        public bool CanSwapDepots { get; set; }
        public int? DefaultDepotId { get; set; }
        public int? DefaultShiftTypeId { get; set; }
        public List<EmployeeItemModel> AvailableEmployees { get; set; }
        public List<PhraseItemModel> Depots { get; set; }
        public List<PhraseItemModel> ShiftTypes { get; set; }
    }
}
