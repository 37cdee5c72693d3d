/*
 * Exposes the page's shift date picker control through a read-only property.
 */
using DorraNor.Bindings;
using DorraNor.ViewModels.Employee;

namespace DorraNor.Pages.Employee;

public partial class EmployeeWorkTime
{
    public ExtendedDatePicker DpShiftDate => dpShiftDate;
}
