namespace RennoNia.Models
{
    /// <summary>
    /// Date and time formats shared by the app and its server. Text written with one format is
    /// read back with the same one, under the invariant culture.
    /// </summary>
    public class Constants
    {
        public const string DefaultCulture = "en-AU";
        public const string DefaultDateFormat = "dd/MM/yyyy";
        public const string DefaultTimeFormat = "HH:mm";
        public const string DefaultDateTimeFormat = DefaultDateFormat + " " + DefaultTimeFormat;
        public const string TwelveHourTimeFormat = "h:mm tt";
        public const string DefaultTwelveHourDateTimeFormat = DefaultDateFormat + " " + TwelveHourTimeFormat;
        public const string InternationalDateFormat = "yyyy-MM-dd";
        /// <summary>
        /// For TimeSpan values, which need the separator escaped.
        /// </summary>
        public const string TimeSpanFormatHHmm = @"hh\:mm";
    }
}
