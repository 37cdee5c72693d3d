/*
 * Builds the editable row shown for each vehicle on the shift docket page, with text entries, a
 * checkbox, a pair of radio buttons and a red validation message. Each control binds by name to a
 * property of the item's ShiftDocketVehicleViewModel, which is the row's binding context. The
 * template only shows and edits those values; any checking of the entries is left to the view
 * model.
 */
using DorraNor.ViewModels.Shift;
using DorraNor.ViewModels.Shift.Docket;
using System.Timers;
using CommunityToolkit.Maui.Converters;

using Microsoft.Maui.Platform;

namespace DorraNor.Pages.Shift;

[QueryProperty("ShiftDocketId", "shiftDocketId")]
[QueryProperty("IgnoreIncompleteChecklists", "iic")]
public partial class ShiftDocket : ContentPage
{
    /// <summary>
    /// Item layout for ShiftDocket.Vehicles, with editable fields (the page lists vehicles with
    /// CreateVehicleTemplate)
    /// </summary>
    private static DataTemplate CreateVehicleEntryTemplate()
    {
        // The factory lambda runs for each row the list creates, so each row gets its own controls
        // and its own radio group name.
        return new DataTemplate(() =>
        {
            var vehicleType = new Entry { Placeholder = "Vehicle type" };
            // The binding paths use nameof, so renaming a view-model property breaks the build
            // instead of silently leaving the field unbound.
            vehicleType.SetBinding(Entry.TextProperty, nameof(ShiftDocketVehicleViewModel.VehicleType));

            var rego = new Entry { Placeholder = "Rego" };
            rego.SetBinding(Entry.TextProperty, nameof(ShiftDocketVehicleViewModel.Rego));

            var driver = new Entry { Placeholder = "Driver" };
            driver.SetBinding(Entry.TextProperty, nameof(ShiftDocketVehicleViewModel.Driver));

            var roofMountedArrowBoard = new CheckBox();
            roofMountedArrowBoard.SetBinding(CheckBox.IsCheckedProperty, nameof(ShiftDocketVehicleViewModel.RoofMountedArrowBoard));

            // A new GUID for each row keeps each vehicle's pair of radio buttons separate, because
            // buttons sharing a GroupName exclude each other and choosing "Used" on one vehicle
            // would clear the choice on the others.
            string arrowBoardGroup = Guid.NewGuid().ToString();

            var arrowBoardUsed = new RadioButton { Content = "Used", GroupName = arrowBoardGroup };
            arrowBoardUsed.SetBinding(RadioButton.IsCheckedProperty, nameof(ShiftDocketVehicleViewModel.RoofMountedArrowBoardUsed));

            var arrowBoardNotUsed = new RadioButton { Content = "Not used", GroupName = arrowBoardGroup };
            arrowBoardNotUsed.SetBinding(RadioButton.IsCheckedProperty, nameof(ShiftDocketVehicleViewModel.RoofMountedArrowBoardNotUsed));

            var invalidSelection = new Label { Text = "Select whether the arrow board was used", TextColor = Colors.Red };
            // InvertedBoolConverter flips the flag, so ValidRoofMountedArrowBoardUsedSelection
            // false shows the message and true hides it.
            invalidSelection.SetBinding(Label.IsVisibleProperty, new Binding(nameof(ShiftDocketVehicleViewModel.ValidRoofMountedArrowBoardUsedSelection), converter: new InvertedBoolConverter()));

            return new VerticalStackLayout
            {
                Children =
                {
                    vehicleType,
                    rego,
                    driver,
                    new HorizontalStackLayout
                    {
                        Children =
                        {
                            roofMountedArrowBoard,
                            new Label { Text = "Roof mounted arrow board", VerticalOptions = LayoutOptions.Center }
                        }
                    },
                    new HorizontalStackLayout
                    {
                        Children =
                        {
                            arrowBoardUsed,
                            arrowBoardNotUsed
                        }
                    },
                    invalidSelection
                }
            };
        });
    }

}
