/*
 * Part of the ShiftDocket page, which nests a private state type; the navigation query keys
 * "shiftDocketId" and "iic" set the page's ShiftDocketId and IgnoreIncompleteChecklists
 * properties.
 */
using Microsoft.Maui.Devices;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocket : ContentPage
{
    private sealed partial class ShiftDocketState
    {
        /// <summary>
        /// The constructor takes no arguments and does no setup of its own.
        /// </summary>
        public ShiftDocketState()
        {
        }
    }
}
