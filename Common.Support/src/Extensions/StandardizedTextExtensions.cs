/*
 * Converts DateTime values and Guids to and from text in one culture-invariant, round-trip form,
 * with variants that either throw on bad input or fall back to a default.
 */
using System;
using System.Globalization;

namespace Common.Support.Extensions
{
    public static class StandardizedTextExtensions
    {
        public static string ToStandardizedString(this DateTime value)
        {
            // The "o" format writes all seven fractional digits and the kind, so a UTC value ends
            // in Z and parsing it with RoundtripKind restores the same value.
            return value.ToString("o", CultureInfo.InvariantCulture);
        }

        public static DateTime ToStandardizedDateTime(this string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static DateTime ToStandardizedDateTimeSilently(this string text)
        {
            // A failed parse leaves result at default(DateTime).
            DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var result);
            return result;
        }

        public static DateTime ToStandardizedDateTimeDefaultMinValue(this string text)
        {
            // Null or empty text gives MinValue, but any other unparsable text still throws
            // FormatException.
            return string.IsNullOrEmpty(text) ? DateTime.MinValue : text.ToStandardizedDateTime();
        }

        public static DateTime ToStandardizedDateTimeDefaultNow(this string text)
        {
            return string.IsNullOrEmpty(text) ? DateTime.Now : text.ToStandardizedDateTime();
        }

        public static Guid ToGuid(this string text, bool silently)
        {
            // When silently is true, a failed parse, null included, yields Guid.Empty instead of
            // an exception.
            if (!silently)
                return Guid.Parse(text);

            Guid.TryParse(text, out var result);
            return result;
        }
    }
}
