/*
 * The TimePicker counterpart of ExtendedDatePicker: Time changes are copied into the two-way
 * bindable NullableTime, a non-null NullableTime is copied back into Time, and MinuteStep is kept
 * as a further bindable byte? property.
 */
using System.Runtime.CompilerServices;

namespace DorraNor.Bindings
{
    public class ExtendedTimePicker  : TimePicker
    {
        public TimeSpan? NullableTime
        {
            get { return (TimeSpan?)base.GetValue(NullableTimeProperty); }
            set { SetValue(NullableTimeProperty, value); }
        }

        /// <summary>
        /// The explicit OnPropertyChanged raises the Time change even when base.Time did not
        /// change, so NullableTime is set again on every assignment.
        /// </summary>
        new public TimeSpan Time
        {
            get { return (TimeSpan)base.Time; }
            set
            {
                base.Time = value;
                OnPropertyChanged(nameof(Time));
            }
        }
        
        public static readonly BindableProperty NullableTimeProperty =
            BindableProperty.Create(nameof(NullableTime), typeof(TimeSpan?), typeof(ExtendedTimePicker), null, BindingMode.TwoWay);

        public byte? MinuteStep
        {
            get { return (byte?)GetValue(MinuteStepProperty); }
            set
            {
                // Null to null and equal values skip SetValue; e.g. 15 to 15 writes nothing.
                if (value != MinuteStep)
                {
                    SetValue(MinuteStepProperty, value);
                }
            }
        }

        public static readonly BindableProperty MinuteStepProperty =
            BindableProperty.Create(nameof(MinuteStepProperty), typeof(byte?), typeof(ExtendedTimePicker), null, BindingMode.TwoWay);

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Leaving the picker re-raises the Time change, so a null NullableTime takes the shown
            // time even if the user did not change it.
            if (propertyName == VisualElement.IsFocusedProperty.PropertyName && !this.IsFocused)
            {
                OnPropertyChanged(TimePicker.TimeProperty.PropertyName);
            }
            if (propertyName == TimePicker.TimeProperty.PropertyName)
            {
                NullableTime = this.Time;
            }
            if (propertyName == NullableTimeProperty.PropertyName)
            {
                // A null NullableTime leaves Time as it is.
                if (NullableTime.HasValue)
                {
                    this.Time = NullableTime.Value;
                }
            }
        }
    }
}
