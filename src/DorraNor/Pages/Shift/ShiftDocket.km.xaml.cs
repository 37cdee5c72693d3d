/*
 * Maps the shiftDocketId and iic navigation query parameters onto this page's properties through
 * Shell query attributes.
 */
namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocket : ContentPage
{
    private sealed partial class km
    {
        public km()
        {
        }
    }
}
