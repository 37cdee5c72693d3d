using RennoNia.Models.Extensions;

namespace DorraNor.Extensions;

/// <summary>
/// Date extensions.
/// </summary>
public static class DateExtensions
{
    /// <summary>
    /// Gets the display date format.
    /// </summary>
    /// <returns>The display date format.</returns>
    public static string GetDisplayDateFormat()
    {
        // Any culture other than "en-US" or "en-Intl", including the "en-AU" default used when no
        // preference is stored, falls back to Constants.DefaultDateFormat.
        string dateCulture = Preferences.Get(Constants.DateCultureKey, Constants.DefaultCulture);

        return dateCulture switch
        {
            "en-US" => "MM/dd/yyyy",
            "en-Intl" => Constants.InternationalDateFormat,
            _ => Constants.DefaultDateFormat,
        };
    }

    /// <summary>
    /// Gets the display time format.
    /// </summary>
    /// <returns>The display time format.</returns>
    public static string GetDisplayTimeFormat()
    {
        // An unknown or missing stored value is treated the same as "24H", so only the exact
        // string "12H" switches to the twelve-hour format.
        return Preferences.Get(Constants.DisplayTimeFormatKey, "24H") switch
        {
            "24H" => Constants.DefaultTimeFormat,
            "12H" => Constants.TwelveHourTimeFormat,
            _ => Constants.DefaultTimeFormat,
        };
    }

    /// <summary>
    /// Gets the display date.
    /// </summary>
    /// <param name="standardDate">The standard date.</param>
    /// <returns>The display date.</returns>
    public static string GetDisplayDate(this string standardDate)
    {

        // The string is parsed by ToDateTime without a format argument, unlike GetDisplayDateTime,
        // so the parse rules come from that overload.
        DateTime? date = standardDate.ToDateTime();
        if (date.HasValue)
        {
            return GetDisplayDateFromDate(date.Value);
        }

        // An unparseable date gives an empty string rather than echoing the input back.
        return string.Empty;
    }

    /// <summary>
    /// Gets the display date time.
    /// </summary>
    /// <param name="standardDateTime">The standard date time.</param>
    /// <returns>The display date time.</returns>
    public static string GetDisplayDateTime(string standardDateTime)
    {
        // The input must match Constants.DefaultDateTimeFormat; any other layout yields an empty
        // string.
        DateTime? dateTime = standardDateTime.ToDateTime(Constants.DefaultDateTimeFormat);
        if(dateTime.HasValue)
        {
            return GetDisplayDateTimeFromDate(dateTime.Value);
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the display time.
    /// </summary>
    /// <param name="standardTimeValue">The standard time value.</param>
    /// <returns>The display time.</returns>
    public static string GetDisplayTime(string standardTimeValue)
    {
        // If the value is null, empty or not in Constants.DefaultTimeFormat, it is returned
        // unchanged rather than blanked.
        string displayTime = standardTimeValue;

        if (!string.IsNullOrEmpty(standardTimeValue))
        {
            TimeSpan? time = standardTimeValue.ToTimeSpan(Constants.DefaultTimeFormat);
            if (time.HasValue)
            {
                string timeFormat = Preferences.Get(Constants.DisplayTimeFormatKey, "24H");
                if (timeFormat == "12H")
                {
                    // The time is added to today's UTC midnight only so that a DateTime format
                    // string can be applied; the date part is never shown.
                    displayTime = DateTime.UtcNow.Date.Add(time.Value).ToDateString(Constants.TwelveHourTimeFormat);
                }
                else
                {
                    displayTime = DateTime.UtcNow.Date.Add(time.Value).ToDateString(Constants.DefaultTimeFormat);
                }
            }
        }

        return displayTime;
    }

    /// <summary>
    /// Gets the display date from date.
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>The display date.</returns>
    public static string GetDisplayDateFromDate(this DateTime? date)
    {
        // A null date gives an empty string, so bindings with no value show nothing.
        if(date != null)
        {
            return GetDisplayDateFromDate((DateTime)date);
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the display date from date.
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>The display date.</returns>
    public static string GetDisplayDateFromDate(DateTime date)
    {
        // This switch must stay in step with GetDisplayDateFormat, or a displayed date would not
        // match the format shown to the user.
        string dateCulture = Preferences.Get(Constants.DateCultureKey, Constants.DefaultCulture);

        return dateCulture switch
        {
            "en-US" => date.ToDateString("MM/dd/yyyy"),
            "en-Intl" => date.ToDateString(Constants.InternationalDateFormat),
            _ => date.ToDateString(),
        };
    }

    /// <summary>
    /// Gets the display date time from date.
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>The display date time.</returns>
    public static string GetDisplayDateTimeFromDate(this DateTime? date)
    {
        if(date != null)
        {
            return GetDisplayDateTimeFromDate((DateTime)date);
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Gets the display date time from date.
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>The display date time.</returns>
    public static string GetDisplayDateTimeFromDate(this DateTime date)
    {
        string dateTime = string.Empty;
        // Both preferences are read on every call, so a settings change takes effect on the next
        // format without a restart.
        string dateCulture = Preferences.Get(Constants.DateCultureKey, Constants.DefaultCulture);
        string timeFormat = Preferences.Get(Constants.DisplayTimeFormatKey, "24H");

        switch (dateCulture)
        {
            case "en-US":
            {
                if (timeFormat == "12H")
                {
                    // For example, 5 March 2024 14:30 gives "03/05/2024 2:30 PM" here and
                    // "03/05/2024 14:30" in 24-hour mode.
                    dateTime = date.ToDateString("MM/dd/yyyy h:mm tt");
                }
                else
                {
                    dateTime = date.ToDateString("MM/dd/yyyy HH:mm");
                }
                break;
            }
            case "en-Intl":
            {
                if (timeFormat == "12H")
                {
                    dateTime = date.ToDateString("yyyy-MM-dd h:mm tt");
                }
                else
                {
                    dateTime = date.ToDateString("yyyy-MM-dd HH:mm");
                }
                break;
            }
            // All other cultures, including the "en-AU" default, use the constants pair so the
            // default date order is set in one place.
            default:
            {
                if (timeFormat == "12H")
                {
                    dateTime = date.ToDateString(Constants.DefaultTwelveHourDateTimeFormat);
                }
                else
                {
                    dateTime = date.ToDateString(Constants.DefaultDateTimeFormat);
                }
                break;
            }
        }

        return dateTime;
    }

    /// <summary>
    /// Gets the display time from date.
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>The display time.</returns>
    public static string GetDisplayTimeFromDate(DateTime date)
    {
        string time = string.Empty;
        string timeFormat = Preferences.Get(Constants.DisplayTimeFormatKey, "24H");

        if (timeFormat == "12H")
        {
            time = date.ToDateString(Constants.TwelveHourTimeFormat);
        }
        else
        {
            time = date.ToDateString(Constants.DefaultTimeFormat);
        }

        return time;
    }

    /// <summary>
    /// Gets the display date name from date.
    /// </summary>
    /// <param name="date">The date.</param>
    /// <returns>The display date name from date.</returns>
    public static string GetDisplayDateNameFromDate(DateTime date)
    {
        string dateCulture = Preferences.Get(Constants.DateCultureKey, Constants.DefaultCulture);

        // "en-Intl" has no case here and gets the day-first long form, for example "05 March
        // 2024".
        return dateCulture switch
        {
            "en-US" => date.ToDateString("MMMM dd, yyyy"),
            _ => date.ToDateString("dd MMMM yyyy"),
        };
    }
}
