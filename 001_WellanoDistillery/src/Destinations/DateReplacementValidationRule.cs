/*
 * Accepts a value only if it is a string that SapDateConverter's default parser can read. Any
 * other type fails with a type message and unparsable text fails with a format message.
 */
using System.Globalization;
using System.Windows.Controls;
using Wellano.Extractors.Conversion;

namespace Wellano.Distillery.Destinations
{
    public sealed class DateReplacementValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (!(value is string replacement))
                return new ValidationResult(false, "Invalid input type");

            if (!SapDateConverter.TryParseDefault(ref replacement, out _))
                return new ValidationResult(false, "Date replacement is in invalid format");

            return ValidationResult.ValidResult;
        }
    }
}
