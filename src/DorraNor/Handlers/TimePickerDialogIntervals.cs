/*
 * Wraps the Android time dialog so that its minute field snaps to multiples of a step. Each change
 * of time is rounded to the nearest step. A guard flag stops the dialog's own correction from
 * being snapped a second time. The chosen time reaches the caller's handler as new
 * TimeSetEventArgs.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using System;

namespace DorraNor.Handlers
{
    public class TimePickerDialogIntervals : TimePickerDialog
    {
        /// <summary>
        /// True only while the snapped hour and minute are written back to the picker. Those writes
        /// raise OnTimeChanged again, and the flag makes that nested call return right after the
        /// base call.
        /// </summary>
        private bool _ignoreEvent = false;

        public byte TimePickerInterval { get; set; }

        public TimePickerDialogIntervals(Context context, EventHandler<TimePickerDialog.TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView, byte minuteStep)
            : base(context, (sender, e) =>
            {
                callBack(sender, new TimePickerDialog.TimeSetEventArgs(e.HourOfDay, e.Minute));
            }, hourOfDay, minute, is24HourView)
        {
            this.TimePickerInterval = minuteStep;
        }

        public override void OnTimeChanged(Android.Widget.TimePicker view, int hourOfDay, int minute)
        {
            base.OnTimeChanged(view, hourOfDay, minute);

            if (_ignoreEvent)
            {
                return;
            }

            if ((minute % this.TimePickerInterval) != 0)
            {
                // Rounds to the nearest step. For a step of 15, minute 8 gives 8/15 ≈ 0.53, which
                // rounds to 1, so 15, and minute 53 gives 60. Math.Round sends halves to the even
                // number, so for a step of 10, minute 25 gives 2.5, then 2, then 20.
                minute = (int)(Math.Round(minute / (float)this.TimePickerInterval) * TimePickerInterval);

                // 60 wraps to 0 of the next hour, and 23 wraps to 0.
                if (minute == 60)
                {
                    minute = 0;
                    hourOfDay = (hourOfDay + 1) % 24;
                }

                _ignoreEvent = true;

                // The Hour and Minute setters exist only from API 23. On older versions the time
                // is not snapped.
                if(OperatingSystem.IsAndroidVersionAtLeast(23))
                {
                    view.Hour = hourOfDay;
                    view.Minute = minute;
                }

                _ignoreEvent = false;
            }
        }
    }
}
