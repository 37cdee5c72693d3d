namespace RennoNia.Models.UI
{
    /// <summary>
    /// A wall-clock time placed in a time zone: Ticks are Unix ticks of the instant.
    /// </summary>
    public class ZoneTimeModel
    {
        public long Ticks { get; set; }
        /// <summary>
        /// Whole-hour offset only; null when the offset has minutes, which OffsetDecimal carries.
        /// </summary>
        public int? Offset { get; set; }
        public decimal OffsetDecimal { get; set; }
        public string TimeZone { get; set; }
    }

    /// <summary>
    /// Whether a local time exists once in its zone; a skipped or ambiguous time is invalid.
    /// </summary>
    public class TimeValidationModel
    {
        public bool IsValid { get; set; }
        public string Error { get; set; }
        public long Ticks { get; set; }
        public bool SkippedTime { get; set; }
        public bool Ambiguous { get; set; }
        public string EarlierMapping { get; set; }
        public string LaterMapping { get; set; }
    }

    public class TimeDurationModel
    {
        public bool IsValid { get; set; }
        public int Hours { get; set; }
        public int Mins { get; set; }
    }
}
