using Android.App;
using Android.Widget;
using Microsoft.Maui.Handlers;
using System.Globalization;
using DorraNor.Bindings;

namespace DorraNor.Handlers
{
    /// <summary>
    /// A date picker that can show no date. A null NullableDate shows empty text.
    /// </summary>
    public class ExtendedDatePickerHandler : DatePickerHandler
    {
        public static IPropertyMapper<ExtendedDatePicker, ExtendedDatePickerHandler> PropertyMapper = new PropertyMapper<ExtendedDatePicker, ExtendedDatePickerHandler>(Mapper)
        {
            [nameof(ExtendedDatePicker.NullableDate)] = MapNullableDate
        };

        public ExtendedDatePickerHandler() : base(PropertyMapper)
        {

        }

        /// <summary>
        /// The base mapping shows the Date value, so the text is cleared after it when no date is
        /// set.
        /// </summary>
        public override void SetVirtualView(Microsoft.Maui.IView view)
        {
            base.SetVirtualView(view);

            if (PlatformView != null)
            {
                var datePicker = (ExtendedDatePicker)VirtualView;
                
                if (datePicker != null && !datePicker.NullableDate.HasValue)
                {
#if ANDROID
                    PlatformView.Text = string.Empty;
#endif
                }
            }
        }

#if ANDROID
        protected override Microsoft.Maui.Platform.MauiDatePicker CreatePlatformView()
        {
            return base.CreatePlatformView();
        }

        protected override void ConnectHandler(Microsoft.Maui.Platform.MauiDatePicker platformView)
        {
            base.ConnectHandler(platformView);
        }

        protected override void DisconnectHandler(Microsoft.Maui.Platform.MauiDatePicker platformView)
        {
            base.DisconnectHandler(platformView);
        }
#endif

        public static void MapNullableDate(ExtendedDatePickerHandler handler, ExtendedDatePicker datepicker)
        {
            if (datepicker.NullableDate is null)
            {
#if ANDROID
                handler.PlatformView.Text = string.Empty;
#endif
                return;
            }

#if ANDROID
            // Uses the invariant culture, so the picker's Format is applied without local month
            // names.
            handler.PlatformView.Text = datepicker.NullableDate.Value.ToString(datepicker.Format, CultureInfo.InvariantCulture);
#endif
        }
    }
}
