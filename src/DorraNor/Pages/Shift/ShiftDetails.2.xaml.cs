using DorraNor.ViewModels.Shift;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftId), "shiftId")]
[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
public partial class ShiftDetails : ContentPage
{
    /// <summary>
    /// Shell applies query values after construction, so they are unset here.
    /// </summary>
    public ShiftDetails()
    {
        // Builds the XAML tree; named elements stay null until this runs.
        InitializeComponent();
    }
}
