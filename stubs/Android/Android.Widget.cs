// Stands in for Android.Widget.TimePicker (Mono.Android): the hour and minute a TimePickerDialog's listener sets.
namespace Android.Widget;

public class TimePicker
{
    public int Hour { get; set; }
    public int Minute { get; set; }
}
