/*
 * A DatePicker that mirrors Date into the two-way bindable NullableDate, and copies a non-null
 * NullableDate back into Date, so a nullable DateTime can be bound while the picker still shows a
 * concrete date.
 */
using System.Runtime.CompilerServices;

namespace DorraNor.Bindings
{
    public class ExtendedDatePicker : DatePicker
    {
        public DateTime? NullableDate
        {
            get { return (DateTime?)base.GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); }
        }

        new public DateTime Date
        {
            get { return (DateTime)base.Date; }
            set
            {
                base.Date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(ExtendedDatePicker), null, BindingMode.TwoWay);

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Losing focus re-raises the Date change, so NullableDate is filled even when the user
            // accepted the date already shown, which raises no Date change of its own.
            if (propertyName == VisualElement.IsFocusedProperty.PropertyName && !this.IsFocused)
            {
                OnPropertyChanged(DatePicker.DateProperty.PropertyName);
            }
            if (propertyName == DatePicker.DateProperty.PropertyName)
            {
                NullableDate = this.Date;
            }
            if (propertyName == NullableDateProperty.PropertyName)
            {
                // Null leaves Date unchanged. The copying back and forth stops because setting
                // NullableDate to its current value raises no further change.
                if (NullableDate.HasValue)
                {
                    this.Date=NullableDate.Value;
                }
            }
        }
    }
}
