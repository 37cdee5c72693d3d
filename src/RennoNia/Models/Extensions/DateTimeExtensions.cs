/*
 * Converts between DateTime, TimeSpan and fixed-format strings, and between local wall-clock time
 * and UTC through the NodaTime tz database. It also works out shift start and finish instants from
 * a shift date, a shift type id and hour and minute parts. Most helpers come in pairs: the
 * nullable overload returns null for a missing value and otherwise delegates to the non-nullable
 * one. Time zone conversion needs an IANA zone id. GetShiftFinishDateTime calls
 * GetShiftStartDateTime and places the finish relative to that start, rolling over to the next day
 * when the finish clock time is earlier.
 */
using System;
using NodaTime;
using RennoNia.Models.Enums;

namespace RennoNia.Models.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Formats with Constants.DefaultDateFormat. Every date overload ends in the
        /// invariant-culture overload below, so the output does not change with the server culture.
        /// </summary>
        public static string ToDateString(this DateTime dateTime)
        {
            return dateTime.ToDateString(Constants.DefaultDateFormat);
        }
        /// <summary>
        /// Returns null, not an empty string, when there is no value; the other nullable overloads
        /// in this class behave the same way.
        /// </summary>
        public static string ToDateString(this DateTime? dateTime)
        {
            if (dateTime.HasValue)
            {
                return dateTime.Value.ToDateString(Constants.DefaultDateFormat);
            }
            return null;
        }
        public static string ToDateString(this DateTime? dateTime, string format)
        {
            if (dateTime.HasValue)
            {
                return dateTime.Value.ToDateString(format);
            }
            return null;
        }
        public static string ToDateString(this DateTime dateTime, string format)
        {
            // With InvariantCulture, names and separators stay fixed; for example, an MMM
            // specifier always gives English month abbreviations.
            return dateTime.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Passes Constants.DefaultTimeFormat to TimeSpan.ToString, so that constant must be a
        /// valid TimeSpan custom format.
        /// </summary>
        public static string ToTimeString(this TimeSpan? timespan)
        {
            if (timespan.HasValue)
            {
                return timespan.Value.ToTimeString(Constants.DefaultTimeFormat);
            }
            return null;
        }

        public static string ToTimeString(this TimeSpan? timespan, string format)
        {
            if (timespan.HasValue)
            {
                return timespan.Value.ToTimeString(format);
            }
            return null;
        }

        public static string ToTimeString(this TimeSpan timeSpan, string format)
        {
            // TimeSpan custom formats need literal characters escaped, as in hh\:mm; an unescaped
            // colon throws FormatException.
            return timeSpan.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static byte? ToHours(this TimeSpan? timeSpan)
        {
            if (timeSpan.HasValue)
            {
                return timeSpan.Value.ToHours();
            }
            return null;
        }

        /// <summary>
        /// Returns the Hours component (0 to 23), not TotalHours, so a span of 1 day 2 hours gives
        /// 2. A negative span has a negative component, and Convert.ToByte then throws
        /// OverflowException.
        /// </summary>
        public static byte ToHours(this TimeSpan timeSpan)
        {
            return Convert.ToByte(timeSpan.Hours);
        }

        public static byte? ToMinutes(this TimeSpan? timeSpan)
        {
            if (timeSpan.HasValue)
            {
                return timeSpan.Value.ToMinutes();
            }
            return null;
        }

		/// <summary>
		/// Returns only the Minutes component (0 to 59), so 1 hour 30 minutes gives 30. Negative
		/// spans throw, as in ToHours.
		/// </summary>
		public static byte ToMinutes(this TimeSpan timeSpan)
		{
            return Convert.ToByte(timeSpan.Minutes);
		}

        /// <summary>
        /// Both ends are inclusive, so a value equal to startDate or endDate counts. If startDate
        /// is after endDate, no value matches.
        /// </summary>
        public static bool IsInBetween(this DateTime value, DateTime startDate, DateTime endDate)
        {
            return value >= startDate && value <= endDate;
        }

        /// <summary>
        /// Converts local date time to UTC date time
        /// </summary>
        /// <param name="datetime">Source local date time</param>
        /// <param name="timeZone">Local time zone</param>
        public static DateTime? ToUtc(this DateTime? datetime, string timeZone)
        {
            if (datetime.HasValue)
            {
                return datetime.Value.ToUtc(timeZone);
            }
            return null;
        }

        /// <summary>
        /// Converts local date time to UTC date time
        /// </summary>
        /// <param name="datetime">Source local date time</param>
        /// <param name="timeZone">Local time zone</param>
        public static DateTime ToUtc(this DateTime datetime, string timeZone)
        {
            // FromDateTime takes the wall-clock fields and ignores DateTime.Kind, so even a
            // UTC-kind input is read as local time in timeZone.
            var localDateTime = LocalDateTime.FromDateTime(datetime);

            // The indexer expects an IANA zone id; an unknown id throws
            // DateTimeZoneNotFoundException.
            var dateTimeZone = DateTimeZoneProviders.Tzdb[timeZone];
            // AtLeniently resolves clock changes without throwing. A time that occurs twice takes
            // the earlier occurrence. A time skipped by a forward change moves forward by the
            // length of the gap, so 02:30 in a one-hour gap starting at 02:00 becomes 03:30.
            var zonedDateTime = dateTimeZone.AtLeniently(localDateTime);

            return zonedDateTime.ToDateTimeUtc();
        }

        /// <summary>
        /// Converts UTC date time to local date time
        /// </summary>
        /// <param name="utcDateTime">Source UTC date time</param>
        /// <param name="timeZone">Local time zone</param>
        public static DateTime? FromUtc(this DateTime? utcDateTime, string timeZone)
        {
            if (utcDateTime.HasValue)
            {
                return utcDateTime.Value.FromUtc(timeZone);
            }
            return null;
        }

        /// <summary>
        /// Converts UTC date time to local date time
        /// </summary>
        /// <param name="utcDateTime">Source UTC date time</param>
        /// <param name="timeZone">Local time zone</param>
        public static DateTime FromUtc(this DateTime utcDateTime, string timeZone)
        {
            // The same zone lookup as ToUtc; an unknown id throws.
            var dateTimeZone = DateTimeZoneProviders.Tzdb[timeZone];

            // Instant.FromDateTimeUtc rejects any Kind other than Utc, so SpecifyKind relabels the
            // input as UTC without shifting its value. The result has Kind Unspecified, because it
            // is a local wall-clock time.
            return Instant
                .FromDateTimeUtc(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc))
                .InZone(dateTimeZone)
                .ToDateTimeUnspecified();
        }

        public static TimeSpan? ToTimeSpan(this DateTime? datetime)
        {
            if (datetime.HasValue)
            {
                return datetime.Value.ToTimeSpan();
            }
            return null;
        }

        public static TimeSpan ToTimeSpan(this DateTime datetime)
        {
            // Keeps only the time since midnight and drops the date, so a value at 14:45 gives
            // 14:45:00.
            return datetime.TimeOfDay;
        }

        /// <summary>
        /// Null hours gives null, and null minutes count as zero, so (7, null) gives 07:00.
        /// </summary>
        public static TimeSpan? GetTimeSpan(int? hours, int? minutes)
        {
            if (hours.HasValue)
                return GetTimeSpan(hours.Value, minutes.GetValueOrDefault());
            else
                return null;
        }

        public static TimeSpan GetTimeSpan(int hours, int minutes)
        {
            // Minutes are not limited to 0 to 59 and carry over, so (1, 90) gives 02:30; negative
            // values subtract.
            return TimeSpan.FromHours(hours).Add(TimeSpan.FromMinutes(minutes));
        }

        public static string ToDayOfWeekName(this DateTime? datetime, bool shortName = false)
        {
            if (datetime.HasValue)
            {
                return datetime.Value.ToDayOfWeekName(shortName);
            }
            return null;
        }

        public static string ToDayOfWeekName(this DateTime datetime, bool shortName = false)
        {
            // Uses the DayOfWeek enum name, so the result is in English whatever the culture.
            var dayOfWeekName = datetime.DayOfWeek.ToString();
            if (shortName)
                dayOfWeekName = dayOfWeekName.Substring(0, 3);

            return dayOfWeekName;
        }


        public static DateTime? AddTime(this DateTime? dateTime, byte? hours, byte? minutes)
        {
            if (dateTime.HasValue)
            {
                return dateTime.Value.AddTime(hours, minutes);
            }
            return null;
        }

        /// <summary>
        /// Each null part is skipped, so (null, 15) adds only 15 minutes. Hours are added before
        /// minutes.
        /// </summary>
        public static DateTime AddTime(this DateTime dateTime, byte? hours, byte? minutes)
        {
            if (hours.HasValue)
            {
                dateTime = dateTime.AddHours(hours.Value);
            }

            if (minutes.HasValue)
            {
                dateTime = dateTime.AddMinutes(minutes.Value);
            }

            return dateTime;
        }

        public static DateTime? GetShiftStartDateTime(int? shiftTypeId, DateTime? shiftDate, int? hours, int? minutes)
        {
            DateTime? startDateTime = null;
            // Returns null if the date, type or hours is missing; missing minutes count as zero.
            if (shiftDate.HasValue && shiftTypeId.HasValue && hours.HasValue)
            {
                DateTime date;
                // For an enum backed by int, short or byte, GetHashCode returns the member's
                // numeric value, so this compares the id with Day. Day shifts always start on the
                // shift date.
                if (shiftTypeId == ShiftType.Day.GetHashCode())
                {
                    date = shiftDate.Value;
                }
                else if (hours >= 12)
                {
                    date = shiftDate.Value;
                }
                else
                {
                    // A non-day shift that starts before noon is placed after midnight, so 02:00
                    // on D gives D+1 02:00.
                    date = shiftDate.Value.AddDays(1);
                }
                // Hours and minutes are added to shiftDate as given, so any time already on
                // shiftDate is added on top.
                startDateTime = date.AddHours(hours.Value).AddMinutes(minutes.GetValueOrDefault());
            }
            return startDateTime;
        }

        public static DateTime? GetShiftFinishDateTime(int? shiftTypeId, DateTime? shiftDate, int? startHours, int? startMinutes, int? finishHours, int? finishMinutes)
        {
            DateTime? finishDateTime = null;

            if (shiftDate.HasValue && shiftTypeId.HasValue && finishHours.HasValue)
            {
                // The start is null when the start hours are missing; in that case the finish is
                // placed by the start rule, using the finish time.
                var startDateTime = GetShiftStartDateTime(shiftTypeId, shiftDate, startHours, startMinutes);
                if (!startDateTime.HasValue)
                {
                    finishDateTime = GetShiftStartDateTime(shiftTypeId, shiftDate, finishHours, finishMinutes);
                }
                else
                {
                    // The finish is based on the start's date, which for an early non-day start is
                    // already the day after shiftDate.
                    var date = startDateTime.Value.Date;
                    var finishMinutesOrZero = finishMinutes.GetValueOrDefault();
                    var startMinutesOrZero = startMinutes.GetValueOrDefault();
                    DateTime finishDate;
                    // A finish hour later than the start hour stays on the start date, so a 07:00
                    // start with a 15:00 finish stays on that date.
                    if (finishHours > startHours)
                    {
                        finishDate = date;
                    }
                    else if (finishHours < startHours)
                    {
                        // An earlier finish hour means the shift crosses midnight: a night shift
                        // starting D 18:00 and finishing 06:00 ends D+1 06:00.
                        finishDate = date.AddDays(1);
                    }
                    else if (finishHours == startHours && finishMinutesOrZero < startMinutesOrZero)
                    {
                        // The same hour with an earlier minute also crosses midnight, so 07:30 to
                        // 07:15 finishes the next day.
                        finishDate = date.AddDays(1);
                    }
                    else
                    {
                        // A later minute, or an identical time, stays on the start date, so equal
                        // start and finish times give a zero-length shift.
                        finishDate = date;
                    }

                    finishDateTime = finishDate.AddHours(finishHours.Value).AddMinutes(finishMinutesOrZero);
                }
            }
            return finishDateTime;
        }

        public static int? GetYears(this DateTime? startDate, DateTime? endDate)
        {
            int? years = null;
            if (startDate.HasValue && endDate.HasValue)
            {
                years = startDate.Value.GetYears(endDate.Value);
            }
            return years;
        }

        /// <summary>
        /// Counts whole years between the dates, like an age: the year difference, less one when
        /// endDate falls before the start's month and day.
        /// </summary>
        public static int GetYears(this DateTime startDate, DateTime endDate)
        {
            var result = endDate.Year - startDate.Year;

            // For example, a start on month 5 day 20 and an end on month 5 day 19 in a later year
            // takes one off. A leap-day start only counts its year from March in non-leap years.
            // An endDate before startDate gives a negative result.
            if (startDate.Month > endDate.Month
                || (startDate.Month == endDate.Month && startDate.Day > endDate.Day))
            {
                // another birthday didn't happen this year
                result--;
            }

            return result;
        }

        public static DateTime GetWeekStartDate(this DateTime dateValue, DayOfWeek startDayOfWeek)
        {
            // DayOfWeek runs from Sunday = 0 to Saturday = 6. Adding 7 before the % keeps the
            // difference non-negative, because C# % keeps the sign. For example, a Sunday with a
            // Monday week start gives (7 - 1) % 7 = 6, which goes back to the previous Monday.
            int diff = (7 + (dateValue.DayOfWeek - startDayOfWeek)) % 7;
            // The time of day is kept, and a date already on startDayOfWeek is returned unchanged.
            return dateValue.AddDays(-1 * diff);
        }
	}
}
