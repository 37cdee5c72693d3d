// Stands in for Android.Widget.TimePicker (Mono.Android): setting the time tells the dialog's listener.
namespace Android.Widget;

public class TimePicker
{
    readonly Action<TimePicker, int, int> timeChanged;
    int hour;
    int minute;

    internal TimePicker(int hour, int minute, Action<TimePicker, int, int> timeChanged)
    {
        this.hour = hour;
        this.minute = minute;
        this.timeChanged = timeChanged;
    }

    public int Hour
    {
        get => hour;
        set
        {
            hour = value;
            timeChanged(this, hour, minute);
        }
    }

    public int Minute
    {
        get => minute;
        set
        {
            minute = value;
            timeChanged(this, hour, minute);
        }
    }
}
