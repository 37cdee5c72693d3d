/*
 * Builds the row template for after-care items: a vertical stack of five input controls, each
 * bound by property name to the item the row displays.
 */
using DorraNor.Extensions;
using DorraNor.Interfaces;
using DorraNor.Services;
using DorraNor.ViewModels.Shift;

namespace DorraNor.Pages.Shift;

// THIS IS NOT TO BE A TABBED PAGE!!!!!! All matches must be to QueryProperties

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]

public partial class ShiftDocketApproval : ContentPage
{
    /// <summary>
    /// The factory lambda runs once for each item the template is applied to, so every row gets its
    /// own controls.
    /// </summary>
    private static DataTemplate CreateAfterCareItemTemplate() => new DataTemplate(() =>
    {
        var equipment = new Entry();
        equipment.SetBinding(Entry.TextProperty, new Binding(nameof(ShiftDocketAfterCareViewModel.Equipment)));

        var quantity = new Entry();
        // A string path, unlike the nameof bindings, reads the Value member of Quantity, and
        // renaming either member goes unnoticed at compile time.
        quantity.SetBinding(Entry.TextProperty, new Binding("Quantity.Value"));

        var replacement = new CheckBox();
        replacement.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(ShiftDocketAfterCareViewModel.Replacement)));

        var pickupDate = new DatePicker();
        pickupDate.SetBinding(DatePicker.DateProperty, new Binding(nameof(ShiftDocketAfterCareViewModel.PickupDate)));

        var vehicleRego = new Entry();
        vehicleRego.SetBinding(Entry.TextProperty, new Binding(nameof(ShiftDocketAfterCareViewModel.ShiftDocketVehicleRego)));

        // The order of Children sets the top-to-bottom order of the fields.
        return new VerticalStackLayout
        {
            Children = { equipment, quantity, replacement, pickupDate, vehicleRego }
        };
    });
}
