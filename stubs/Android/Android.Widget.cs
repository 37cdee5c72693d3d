// Stands in for Android.Widget.TimePicker (Mono.Android): the minute a TimePickerDialog's listener sets.
namespace Android.Widget;

public class TimePicker
{
    public int Minute { get; set; }
}
