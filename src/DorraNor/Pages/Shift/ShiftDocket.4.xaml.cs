using DorraNor.ViewModels;
using DorraNor.Utilities;
using DorraNor.Dtos.Shift;
using DorraNor.Services.Shifts;
using DorraNor.Popups;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocket : ContentPage
{
    /// <summary>
    /// Shell assigns the query properties after construction, so they're unset here.
    /// </summary>
    public ShiftDocket()
    {
        // Named XAML elements stay null until this runs.
        InitializeComponent();
    }
}
