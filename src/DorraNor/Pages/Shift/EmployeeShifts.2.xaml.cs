namespace DorraNor.Pages.Shift;

public partial class EmployeeShifts : ContentPage
{
    /// <summary>
    /// Sets no BindingContext; the XAML bindings get their view model from elsewhere.
    /// </summary>
    public EmployeeShifts()
    {
        // Must run first so that named XAML elements and bindings exist.
        InitializeComponent();
    }
}
