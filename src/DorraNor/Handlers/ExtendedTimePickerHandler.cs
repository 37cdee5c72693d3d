using Android.App;
using Android.Widget;
using Microsoft.Maui.Handlers;
using System;
using DorraNor.Bindings;
using DorraNor.Extensions;

namespace DorraNor.Handlers
{
    /// <summary>
    /// A time picker that can be left empty and can step minutes in fixed intervals.
    /// </summary>
    public class ExtendedTimePickerHandler : TimePickerHandler
    {
        public static IPropertyMapper<ExtendedTimePicker, ExtendedTimePickerHandler> PropertyMapper = new PropertyMapper<ExtendedTimePicker, ExtendedTimePickerHandler>(Mapper)
        {
            [nameof(ExtendedTimePicker.NullableTime)] = MapNullableTime,
        };

        public ExtendedTimePickerHandler() : base(PropertyMapper)
        {

        }

        public override void SetVirtualView(Microsoft.Maui.IView view)
        {
            base.SetVirtualView(view);

            if (PlatformView != null)
            {
                var timepicker = (ExtendedTimePicker)VirtualView;

                if (timepicker != null && !timepicker.NullableTime.HasValue)
                {
#if ANDROID
                    PlatformView.Text = string.Empty;
#endif
                }
            }
        }

#if ANDROID
        protected override void ConnectHandler(Microsoft.Maui.Platform.MauiTimePicker platformView)
        {
            base.ConnectHandler(platformView);
        }

        protected override void DisconnectHandler(Microsoft.Maui.Platform.MauiTimePicker platformView)
        {
            base.DisconnectHandler(platformView);
        }

        protected override Microsoft.Maui.Platform.MauiTimePicker CreatePlatformView()
        {
            return base.CreatePlatformView();
        }
#endif

        public static void MapNullableTime(ExtendedTimePickerHandler handler, ExtendedTimePicker timepicker)
        {
            if (timepicker.NullableTime is null)
            {
#if ANDROID
                handler.PlatformView.Text = string.Empty;
#endif
                return;
            }

#if ANDROID
            // Shows Time and not NullableTime, so the two are assumed to agree when a value is
            // set.
            handler.PlatformView.Text = $"{timepicker.Time.Hours:00}:{timepicker.Time.Minutes:00}".GetDisplayTime();
#endif
        }

#if ANDROID
        protected override TimePickerDialog CreateTimePickerDialog(int hour, int minute)
        {
            var minuteStep = (VirtualView as ExtendedTimePicker).MinuteStep;
            // A 24-hour clock is used unless the saved display format is something other than
            // "24H". The default is "24H".
            var is24Hours = Microsoft.Maui.Storage.Preferences.Get(Constants.DisplayTimeFormatKey, "24H") == "24H";

            // A step of null, 0 or 1 uses the standard dialog with every minute.
            if (minuteStep.HasValue && minuteStep.Value > 1)
            {
                return new TimePickerDialogIntervals(this.Context, UpdateDuration, hour, minute, is24Hours, minuteStep.Value);
            }

            return base.CreateTimePickerDialog(hour, minute);
        }
#endif

        void UpdateDuration(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            var timePicker = VirtualView;

            if (timePicker != null)
            {
                // Seconds are dropped. Unfocus closes the picker's focus state after the user
                // picks a time.
                timePicker.Time = new TimeSpan(e.HourOfDay, e.Minute, 0);
                timePicker.Unfocus();
            }
        }
    }
}
