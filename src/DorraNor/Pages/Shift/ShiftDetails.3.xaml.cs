using DorraNor.ViewModels;
using DorraNor.ViewModels.Shift;
using CommunityToolkit.Mvvm.Messaging;
using DorraNor.ApplicationMessages;
using DorraNor.Services;
using DorraNor.Utilities;
using CommunityToolkit.Maui.Views;
using DorraNor.Pages.Shared;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftId), "shiftId")]
[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
public partial class ShiftDetails : ContentPage
{
    /// <summary>
    /// Shell sets the query-bound properties after construction, so their values are not available
    /// here.
    /// </summary>
    public ShiftDetails()
    {
        // Builds the controls declared in the XAML; named elements are null until this runs, so
        // keep it first in the constructor.
        InitializeComponent();
    }
}
