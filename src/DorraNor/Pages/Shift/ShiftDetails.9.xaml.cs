using DorraNor.Models;
using DorraNor.Services;
using DorraNor.Libraries;
using DorraNor.Views;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftId), "shiftId")]
[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
public partial class ShiftDetails : ContentPage
{
    /// <summary>
    /// Initializes a new instance of the ShiftDetails class, setting up the UI components and binding the
    /// ViewModel.
    /// </summary>
    public ShiftDetails()
    {
        InitializeComponent();
        // Set after InitializeComponent so the elements created from XAML inherit this context,
        // which exists before the query properties arrive.
        BindingContext = _viewModel;
    }
}
