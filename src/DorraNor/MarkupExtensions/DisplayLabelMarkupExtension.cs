/*
 * Supplies a display label from AppSetupProvider to XAML, looked up by key with a default and a
 * plural flag.
 */
using System;

namespace DorraNor.MarkupExtensions
{
    /// <summary>
    /// LabelKey is the content property, so a value written inline in the markup sets the key.
    /// </summary>
    [ContentProperty(nameof(LabelKey))]
    [AcceptEmptyServiceProvider]
    class DisplayLabelMarkupExtension : Microsoft.Maui.Controls.Xaml.IMarkupExtension
    {
        public string LabelKey { get; set; }

        public string DefaultValue { get; set; }

        public string Prefix { get; set; } = string.Empty;

        public string Suffix { get; set; } = string.Empty;

        public bool Plural { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var displayLabel = Providers.AppSetupProvider.GetDisplayLabel(LabelKey, DefaultValue, Plural);

            // Prefix and Suffix are joined with one space, and only to a label that is not empty.
            // Prefix "New" and label "Job" give "New Job". An empty or null label is returned
            // without them.
            if (!string.IsNullOrEmpty(displayLabel))
            {
                if (!string.IsNullOrEmpty(Prefix))
                {
                    displayLabel = Prefix + " " + displayLabel;
                }

                if (!string.IsNullOrEmpty(Suffix))
                {
                    displayLabel = displayLabel + " " + Suffix;
                }
            }

            return displayLabel;
        }
    }
}
