/*
 * Shell navigation copies the shiftId, shiftEmployeeId and readOnly query parameters into this
 * page's matching properties.
 */
namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftId), "shiftId")]
[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
public partial class ShiftDetails : ContentPage
{
    private sealed class ShiftDetailsState
    {
        public ShiftDetailsState() { }
    }
}
