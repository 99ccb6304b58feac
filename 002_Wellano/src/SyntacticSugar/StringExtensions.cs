using System;
using System.Globalization;

namespace Wellano.SyntacticSugar
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        public static void ThrowIfNullOrWhiteSpace(this string value, string parameterName)
        {
            if (value.IsNullOrWhiteSpace())
            {
                throw new ArgumentException("cannot be null or whitespace", parameterName);
            }
        }

        public static string ReplaceWith(this string value, params object[] args)
        {
            // keep pass-thru semantics for null and empty string
            if (value.IsNullOrWhiteSpace())
            {
                return value;
            }

            // Throws FormatException when placeholders reference more arguments than given.
            return string.Format(CultureInfo.InvariantCulture, value, args);
        }

        /// <summary>
        /// Assumes <paramref name="value"/> to be UTC, returns it as UTC.
        /// </summary>
        public static DateTime AsUtcFromUtc(this string value, string formatString)
            => DateTime.ParseExact(
                value,
                formatString,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal).ToUniversalTime();

        /// <summary>
        /// Assumes <paramref name="value"/> to be local time, returns it as UTC.
        /// </summary>
        public static DateTime AsUtcFromLocal(this string value, string formatString) => DateTime.ParseExact(
            value,
            formatString,
            CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeLocal);

        /// <summary>
        /// Assumes <paramref name="value"/> to be UTC, returns it as UTC.
        /// </summary>
        public static bool TryAsUtcFromUniversal(this string value, string formatString, out DateTime dt)
        {
            // Returns the parsed value and its success flag separately.
            bool ret = DateTime.TryParseExact(
                value,
                formatString,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal,
                out var parsed);

            // On failure parsed is DateTime.MinValue, so dt holds MinValue converted to UTC and must
            // be ignored when false is returned.
            dt = parsed.ToUniversalTime();
            return ret;
        }

        /// <summary>
        /// Assumes <paramref name="value"/> to be local time, returns it as UTC.
        /// </summary>
        public static bool TryAsUtcFromLocal(this string value, string formatString, out DateTime dt)
        {
            bool ret = DateTime.TryParseExact(
                value,
                formatString,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeLocal,
                out var parsed);

            // The value is already UTC from AdjustToUniversal, so this call leaves it unchanged.
            dt = parsed.ToUniversalTime();
            return ret;
        }
    }
}
