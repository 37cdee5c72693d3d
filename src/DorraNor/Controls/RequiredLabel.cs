/*
 * Builds a field caption as formatted text from two bindable properties, Title and Required. Both
 * share one change callback, which rebuilds the whole caption from their current values, so the
 * order in which XAML sets them does not matter.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DorraNor.Controls {
    /// <summary>
    /// A field caption: shows Title, followed by a red asterisk when Required.
    /// </summary>
    public class RequiredLabel : Label {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(RequiredLabel), null, propertyChanged: OnCaptionChanged);

        public static readonly BindableProperty RequiredProperty =
            BindableProperty.Create(nameof(Required), typeof(bool), typeof(RequiredLabel), false, propertyChanged: OnCaptionChanged);

        public string Title {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool Required {
            get => (bool)GetValue(RequiredProperty);
            set => SetValue(RequiredProperty, value);
        }

        /// <summary>
        /// Setting Bold replaces every other font attribute, so a label that was also italic loses
        /// that; reading it checks only the Bold flag.
        /// </summary>
        public bool Bold {
            get => FontAttributes.HasFlag(FontAttributes.Bold);
            set => FontAttributes = value ? FontAttributes.Bold : FontAttributes.None;
        }

        private static void OnCaptionChanged(BindableObject bindable, object oldValue, object newValue) {
            var label = (RequiredLabel)bindable;
            var caption = new FormattedString();
            caption.Spans.Add(new Span { Text = label.Title });
            if (label.Required)
                caption.Spans.Add(new Span { Text = " *", TextColor = Colors.Red, FontAttributes = FontAttributes.Bold });
            // Assigning FormattedText makes the label show these spans instead of its Text.
            label.FormattedText = caption;
        }
    }
}
