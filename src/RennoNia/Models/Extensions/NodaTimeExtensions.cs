/*
 * Converts between DateTime values, Unix tick counts and Noda Time zoned times for a named tz
 * database zone, and derives offsets, formatted text, validation results and worked-hour durations
 * from them. Each nullable overload returns null, or an invalid result, for a null input and
 * otherwise calls its non-nullable twin. DateTime inputs are read as wall-clock fields in the zone
 * rather than as instants, and long inputs are Unix ticks of 100 nanoseconds since 1970 UTC. Every
 * zone id goes through TzdbDateTimeZoneSource.Default.ForId, which throws for an unknown id.
 */
using NodaTime;
using NodaTime.TimeZones;
using RennoNia.Models.UI;

namespace RennoNia.Models.Extensions;

public static class NodaTimeExtensions
{
    public static ZonedDateTime? ToZonedDateTime(this DateTime? value, string timeZoneValue)
    {
        if (value.HasValue)
        {
            return value.Value.ToZonedDateTime(timeZoneValue);
        }

        return null;
    }

    /// <summary>
    /// Only the year, month and day are kept; the time of day and DateTime.Kind are ignored.
    /// AtStartOfDay gives the first valid moment of that date in the zone, which is later than
    /// midnight on a date whose midnight falls in a daylight-saving gap.
    /// </summary>
    public static ZonedDateTime ToZonedDateTime(this DateTime value, string timeZoneValue)
    {
        var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneValue);
        var localDate = new LocalDate(value.Year, value.Month, value.Day);
        return timeZone.AtStartOfDay(localDate);
    }

    public static long? ToZonedTicks(this ZonedDateTime? value)
    {
        if (value.HasValue)
        {
            return value.Value.ToZonedTicks();
        }

        return null;
    }

    /// <summary>
    /// Unix ticks name an instant, so the zone and offset do not change the result.
    /// </summary>
    public static long ToZonedTicks(this ZonedDateTime value)
    {
        return value.ToInstant().ToUnixTimeTicks();
    }

    public static long? ToZonedTicks(this DateTime? value, string timeZoneValue)
    {
        if (value.HasValue)
        {
            return value.Value.ToZonedTicks(timeZoneValue);
        }

        return null;
    }

    public static long ToZonedTicks(this DateTime value, string timeZoneValue)
    {
        return value.ToZonedDateTime(timeZoneValue).ToZonedTicks();
    }

    public static long? ToZonedTicks(this long? value, string timeZoneValue)
    {
        if (value.HasValue)
        {
            return value.Value.ToZonedTicks(timeZoneValue);
        }

        return null;
    }

    /// <summary>
    /// Attaching a zone to an instant and reading it back yields the same instant, so the result
    /// equals value; the zone id is still looked up.
    /// </summary>
    public static long ToZonedTicks(this long value, string timeZoneValue)
    {
        var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneValue);
        var instant = Instant.FromUnixTimeTicks(value);
        return new ZonedDateTime(instant, timeZone).ToZonedTicks();
    }

    /// <summary>
    /// Dividing Unix ticks by 10,000 gives Unix milliseconds for the start of the date in the zone;
    /// 15,000,000 ticks become 1,500. Integer division truncates toward zero.
    /// </summary>
    public static long ToLocalTicks(this DateTime value, string timeZoneValue)
    {
        return value.ToZonedTicks(timeZoneValue) / 10000;
    }

    public static long? ToLocalTicks(this DateTime? value, string
        timeZoneValue)
    {
        if (value.HasValue)
        {
            return value.Value.ToLocalTicks(timeZoneValue);
        }
        return null;
    }

    /// <summary>
    /// Because ToZonedTicks returns the same instant, the result is value divided by 10,000.
    /// </summary>
    public static long ToLocalTicks(this long value, string timeZoneValue)
    {
        return value.ToZonedTicks(timeZoneValue) / 10000;
    }

    public static long? ToLocalTicks(this long? value, string timeZoneValue)
    {
        if(value.HasValue)
        {
            return value.Value.ToLocalTicks(timeZoneValue);
        }
        return null;
    }

    public static decimal? ToZonedOffset(this DateTime? value, string timeZoneValue)
    {
        if (value.HasValue)
        {
            return value.Value.ToZonedOffset(timeZoneValue);
        }

        return null;
    }

    /// <summary>
    /// The offset is taken at the start of the date, not at the DateTime's own time of day.
    /// </summary>
    public static decimal ToZonedOffset(this DateTime value, string timeZoneValue)
    {
        return value.ToZonedDateTime(timeZoneValue).ToDecimalOffsetHours();
    }

    public static string? ToZoneDateTimeString
        (this DateTime? value, string timeZoneValue, string format)
    {
        if (value.HasValue)
            return value.Value.ToZoneDateTimeString(timeZoneValue, format);

        return null;
    }
    public static string ToZoneDateTimeString
        (this DateTime value, string timeZoneValue, string format)
    {
        return value.ToZonedDateTime(timeZoneValue).ToZoneDateTimeString(format);
    }

    public static string? ToZoneDateTimeString
        (this long? value, string timeZoneValue, string format)
    {
        if (value.HasValue)
            return value.Value.ToZoneDateTimeString(timeZoneValue, format);

        return null;
    }
    public static string ToZoneDateTimeString
        (this long value, string timeZoneValue, string format)
    {
        var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneValue);
        var instant = NodaTime.Instant.FromUnixTimeTicks(value);
        var zonedDateTime = new ZonedDateTime(instant, timeZone);
        return zonedDateTime.ToZoneDateTimeString(format);
    }

    /// <summary>
    /// format is a Noda Time LocalDateTime pattern. It is applied to the wall-clock time in the
    /// zone, using the culture named by Constants.DefaultCulture, which is created on each call.
    /// </summary>
    public static string ToZoneDateTimeString
        (this ZonedDateTime zonedDateTime, string format)
    {
        var cultureInfo = System.Globalization.CultureInfo
            .CreateSpecificCulture(Constants.DefaultCulture);

        return zonedDateTime.LocalDateTime.ToString(format, cultureInfo);
    }

    public static DateTime? ToZoneDateTime(this long? value, string timeZoneValue)
    {
        if (value.HasValue)
        {
            return value.Value.ToZoneDateTime(timeZoneValue);
        }

        return null;
    }
    /// <summary>
    /// Returns the wall-clock time in the zone as a DateTime of Kind Unspecified, so the result
    /// carries no zone or offset.
    /// </summary>
    public static DateTime ToZoneDateTime(this long value, string timeZoneValue)
    {
        var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneValue);
        var instant = NodaTime.Instant.FromUnixTimeTicks(value);
        var zonedDateTime = new ZonedDateTime(instant, timeZone);
        return zonedDateTime.LocalDateTime.ToDateTimeUnspecified();
    }

    public static ZoneTimeModel? ToZoneTimeModel(this string dateTimeText, string timeZoneId)
    {
        return dateTimeText.ToDateTime(Constants.DefaultDateTimeFormat).ToZoneTimeModel(timeZoneId);
    }

    public static ZoneTimeModel? ToZoneTimeModel(this DateTime? dateTime, string timeZoneId)
    {
        if (dateTime.HasValue)
        {
            return dateTime.Value.ToZoneTimeModel(timeZoneId);
        }

        return null;
    }

    /// <summary>
    /// Seconds and smaller parts of dateTime are dropped before mapping. InZoneStrictly throws
    /// SkippedTimeException when the time falls in a gap and AmbiguousTimeException when it occurs
    /// twice; ValidateTime relies on these exceptions to classify the input.
    /// </summary>
    public static ZoneTimeModel ToZoneTimeModel(this DateTime dateTime, string timeZoneId)
    {
        var returnValue = new ZoneTimeModel();

        var date = dateTime.Date;
        var hour = dateTime.Hour;
        var minute = dateTime.Minute;

        var timeZone = TzdbDateTimeZoneSource.Default.ForId(timeZoneId);
        var localDate = LocalDateTime.FromDateTime(date).Date;
        var localTime = LocalTime.FromHourMinuteSecondTick(hour, minute, 0, 0);
        var localDateTime = localDate.At(localTime);

        var zonedDateTime = localDateTime.InZoneStrictly(timeZone);
        returnValue.Ticks = zonedDateTime.ToInstant().ToUnixTimeTicks();

        // Offset is set only when the offset's default text parses as a whole integer, and
        // otherwise keeps its default; OffsetDecimal is always set.
        if (Int32.TryParse(zonedDateTime.Offset.ToString(), out var offset))
            returnValue.Offset = offset;


        returnValue.OffsetDecimal = zonedDateTime.ToDecimalOffsetHours();
        returnValue.TimeZone = timeZoneId;

        return returnValue;
    }

    public static TimeValidationModel ValidateTime(this DateTime? dateTime, string timeZone)
    {
        if (dateTime.HasValue)
        {
            return dateTime.Value.ValidateTime(timeZone);
        }

        return new TimeValidationModel
        {
            IsValid = false,
            Error = "Invalid Time."
        };
    }

    /// <summary>
    /// Turns the exceptions from ToZoneTimeModel into flags. A gap sets SkippedTime, and a repeated
    /// local time sets Ambiguous and records both possible mappings. Any other failure, such as an
    /// unknown zone id, keeps only its message.
    /// </summary>
    public static TimeValidationModel ValidateTime(this DateTime dateTime, string timeZone)
    {
        var validateModel = new TimeValidationModel();

        try
        {
            var zoneTimeDateModel = dateTime.ToZoneTimeModel(timeZone);
            validateModel.Ticks = zoneTimeDateModel.Ticks;
            validateModel.IsValid = true;
        }
        catch (SkippedTimeException ex)
        {
            validateModel.IsValid = false;
            validateModel.SkippedTime = true;
            validateModel.Error = ex.ParamName;
        }
        catch (AmbiguousTimeException ex)
        {
            validateModel.IsValid = false;
            validateModel.Ambiguous = true;
            validateModel.Error = ex.ParamName;
            validateModel.EarlierMapping = ex.EarlierMapping.ToString();
            validateModel.LaterMapping = ex.LaterMapping.ToString();
        }
        catch (Exception ex)
        {
            validateModel.IsValid = false;
            validateModel.Error = ex.Message;
        }

        return validateModel;
    }

    /// <summary>
    /// Works on the Unix ticks, so the result is elapsed time and any daylight-saving change inside
    /// the span is counted. A finish before the start, or a break longer than the span, leaves the
    /// model as first created.
    /// </summary>
    public static TimeDurationModel ToDuration(this ZoneTimeModel startTime, ZoneTimeModel finishTime, int breakMinutes)
    {
        var returnValue = new TimeDurationModel();

        var startInstant = Instant.FromUnixTimeTicks(startTime.Ticks);
        var finishInstant = Instant.FromUnixTimeTicks(finishTime.Ticks);

        if (startInstant <= finishInstant)
        {
            var interval = new Interval(startInstant, finishInstant);
            var duration = interval.Duration;

            if(breakMinutes > 0)
                duration = duration.Minus(Duration.FromMinutes(breakMinutes));

            if (duration >= Duration.Zero)
            {
                var timeSpan = duration.ToTimeSpan();
                returnValue.IsValid = true;
                // Whole days are folded into Hours and seconds are dropped: 26 h 15 min 40 s gives
                // Hours 26 and Mins 15, and a 9 h 30 min span with breakMinutes 30 gives Hours 9
                // and Mins 0.
                returnValue.Hours = timeSpan.Hours;
                if (timeSpan.Days > 0)
                    returnValue.Hours += timeSpan.Days * 24;
                returnValue.Mins = timeSpan.Minutes;
            }
        }

        return returnValue;
    }

    public static decimal ToDecimalOffsetHours(this ZonedDateTime zonedDateTime)
    {
        // An offset of +05:30 is 19,800,000 ms, which gives 5.5; an offset of -03:00 gives -3.
        var offset = Convert.ToDecimal(zonedDateTime.Offset.Milliseconds);
        var millisecondsPerHour = 3600000m;
        return offset / millisecondsPerHour;
    }
}
