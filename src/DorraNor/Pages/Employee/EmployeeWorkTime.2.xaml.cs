using DorraNor.Bindings;
using DorraNor.ViewModels.Employee;

namespace DorraNor.Pages.Employee;

public partial class EmployeeWorkTime
{
    public EmployeeWorkTime()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Exposes the named date picker so code outside the page can reach the generated field.
    /// </summary>
    public ExtendedDatePicker DpShiftDate => dpShiftDate;

    protected override void OnAppearing()
    {
        // Casts without a check, so BindingContext must be an EmployeeWorkTimeViewModel before the
        // page appears.
        base.OnAppearing();
        ((EmployeeWorkTimeViewModel)BindingContext).OnAppearing();
    }
}
