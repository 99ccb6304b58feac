/*
 * Converts between a nullable DateTime and its SapDateConverter default string for WPF bindings.
 * Convert yields null unless the target is string and the value is null or a DateTime.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Wellano.Extractors.Conversion;

namespace Wellano.Distillery.Destinations
{
    public sealed class DateReplacementConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return typeof(string) == targetType && (value is null || value is DateTime) ? SapDateConverter.ConvertToStringDefault((DateTime?)value) : null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parse result flag is ignored, so whatever value TryParseDefault outputs is
            // returned.
            SapDateConverter.TryParseDefault((string)value, out DateTime? result);
            return result;
        }
    }
}
