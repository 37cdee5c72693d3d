/*
 * Parses and tidies strings. It covers exact-format date and time parsing, conversion of any value
 * to text, bookmark replacement, space-separated joining, lenient boolean reading, file name and
 * extension checks, digit-only phone numbers and web URL detection. The parsers return null for
 * null or empty input but throw on any other text that does not match the format.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RennoNia.Models.Extensions
{
    public static class StringExtensions
    {
        public static DateTime? ToDateTime(this string dateText)
        {
            return dateText.ToDateTime(Constants.DefaultDateFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime? ToDateTime(this string dateText, string format)
        {
            return dateText.ToDateTime(format, CultureInfo.InvariantCulture);
        }

        public static DateTime? ToDateTime(this string dateText, string format, CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty(dateText))
            {
                // ParseExact throws FormatException when non-empty text does not match the format
                // exactly, and that includes surrounding whitespace.
                return DateTime.ParseExact(dateText, format, cultureInfo);
            }
            return null;
        }

        public static TimeSpan? ToTimeSpan(this string timeText)
        {
            return timeText.ToTimeSpan(Constants.DefaultTimeFormat, CultureInfo.InvariantCulture);
        }

        public static TimeSpan? ToTimeSpan(this string timeText, string format)
        {
            return timeText.ToTimeSpan(format, CultureInfo.InvariantCulture);
        }

        public static TimeSpan? ToTimeSpan(this string timeText, string format, CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty(timeText))
            {
                // The text is parsed as a DateTime and only the time of day is kept, so the format
                // uses DateTime specifiers; with HH:mm, "14:30" reads as 14:30:00.
                return DateTime.ParseExact(timeText, format, cultureInfo).TimeOfDay;
            }
            return null;
        }

        public static string ToStringValue(this object value)
        {
            // DBNull and null both become an empty string. Other values use the invariant culture,
            // so 1.5 gives "1.5" whatever the server culture.
            if (value == DBNull.Value)
            {
                return string.Empty;
            }
            else if (value == null)
            {
                return string.Empty;
            }
            else
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Replaces the bookmark.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="bookmark">The bookmark.</param>
        /// <param name="replaceWith">The replace with.</param>
        /// <returns>string</returns>
        public static string ReplaceBookMark(this string value, string bookmark, string replaceWith)
        {
            // Brackets are added only where missing, so Name and [Name] both become [Name].
            // Replace is case-sensitive and replaces every occurrence.
            if (!bookmark.StartsWith("["))
                bookmark = string.Format("[{0}", bookmark);
            if (!bookmark.EndsWith("]"))
                bookmark = string.Format("{0}]", bookmark);

            return value.Replace(bookmark, replaceWith);
        }

        /// <summary>
        /// Adds the new line.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="text">The text.</param>
        /// <returns>string</returns>
        public static string AddNewLine(this string value, string text)
        {
            if (string.IsNullOrEmpty(value))
                value = text;
            else
                value = string.Format("{0}&#x0a;{1}", value, text);

            return value;
        }

        /// <summary>
        /// Concates given string array and duplicates.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>string</returns>
        public static string Concat(params string[] values)
        {
            // Uses a single space as the separator and skips null or empty entries, so ("A", null,
            // "B") gives "A B". Whitespace-only entries are kept.
            return Concat(true, values);
        }

        public static string Concat(bool ignoreNullOrEmpty, params string[] values)
        {
            return Concat(" ", ignoreNullOrEmpty, values);
        }

        public static string Concat(string separator, bool ignoreNullOrEmpty, params string[] values)
        {
            // When ignoreNullOrEmpty is false, null entries join as empty text, which leaves
            // doubled separators.
            if (!ignoreNullOrEmpty)
                return string.Join(separator, values);
            else
                return string.Join(separator, values.Where(v => !string.IsNullOrEmpty(v)));
        }

        public static bool ToBooleanValue(this string value)
        {
            bool returnValue = false;
            if (!string.IsNullOrEmpty(value))
            {
                // Only "true" in any letter case, or "1", counts as true; " true", "yes" and "0"
                // all give false.
                if (value.ToLower() == "true" || value == "1")
                    returnValue = true;
            }
            return returnValue;
        }

        public static string ToFileName(this string path)
        {
            if (!string.IsNullOrEmpty(path))
                return Path.GetFileName(path);
            else
                return null;
        }

        public static string ToValidFileName(this string value)
        {
            string fileName = value;
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Trim();
                // Trims first, then turns each invalid character into a space by splitting and
                // rejoining, so "a/b" gives "a b". The invalid set comes from the running
                // platform. Null or empty input is returned unchanged.
                fileName = String.Join(" ", value.Split(Path.GetInvalidFileNameChars()));
            }
            return fileName;
        }

        public static bool IsImageExtension(this string extension)
        {
            // The extension must include its leading dot. Matching ignores case, so ".JPG" is true
            // and "jpg" is false.
            return !string.IsNullOrEmpty(extension) && ".png,.jpg,.jpeg,.gif,.bmp,.svg".Split(',').ToList().Contains(extension.ToLower());
        }

        public static bool IsPDFExtension(this string extension)
        {
            return !string.IsNullOrEmpty(extension) && extension.ToLower() == ".pdf";
        }

        public static string ToCleanPhoneNumber(this string phoneNumber)
        {
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                // Keeps only digits and drops spaces, brackets, dashes and a leading plus, so "+1
                // (23) 45-6" gives "123456".
                phoneNumber = string.Join("", phoneNumber.Where(c => char.IsDigit(c)).ToArray());
            }
            return phoneNumber;
        }

        public static bool IsExternalUrl(this string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            // Requires an absolute http or https URI. Relative paths, and other schemes such as
            // file or ftp, give false.
            return Uri.TryCreate(path, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
	}
}
