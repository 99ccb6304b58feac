using System;
using ERPConnect;

namespace Wellano.Distillery.Destinations
{
    /// <summary>
    /// Provides static methods for converting result values to internal types (data conversion).
    /// This class defines the supported source formats and the conversions between these formats
    /// and the C# types/objects that supported destinations must accept.
    /// </summary>
    /// <remarks>
    /// This class declares static methods for each format and for the most important ABAP types;
    /// internally it splits up all ABAP types to the formats preferred by SAP and this library.
    /// Each conversion is tolerant against format irregularities and destinations can rely on
    /// getting values in the right .NET type. When conversions do not make sense, exceptions
    /// indicated by the corresponding declarations are thrown.
    /// </remarks>
    /// <seealso cref="ResultValueStringConverter"/>
    public static class ResultValueConverter
    {
        /// <summary>
        /// Converts, if needed, a character, character string, text, or string value to the
        /// corresponding internal ABAP type, a <see cref="String"/> object with a legal Unicode
        /// format.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="ArgumentException"><paramref name="value"/> cannot be converted.
        /// </exception>
        public static string ConvertCharacterString(object value)
        {
            if (!(value is string stringValue))
            {
                // Non-string values go through Convert.ToString, so null yields an empty string
                // and DBNull yields an empty string as well, with no exception.
                return System.Convert.ToString(value);
            }

            return stringValue;
        }

        /// <summary>
        /// Parses a value as a SAP encoded packed number and converts it to a number of decimal
        /// precision.
        /// </summary>
        /// <remarks>
        /// This method converts a value formatted according to the format "Pn", a SAP packed number
        /// with <c>n</c> decimals.
        /// </remarks>
        /// <param name="value">Value to convert.</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="FormatException"><paramref name="value"/> is not formatted according to
        /// the declared format and cannot be converted.</exception>
        /// <exception cref="ArgumentException"><paramref name="value"/> cannot be converted.
        /// </exception>
        public static decimal ConvertPackedNumber(object value)
        {
            // Null and DBNull count as zero here, unlike the integer converters, which throw
            // ArgumentException for them.
            if (value is null || DBNull.Value.Equals(value))
            {
                return decimal.Zero;
            }

            if (!(value is string valueString))
            {
                // Only an already boxed decimal is accepted; a boxed double or int is rejected
                // rather than widened.
                if (!(value is decimal decimalValue))
                {
                    throw new ArgumentException("Cannot convert", nameof(value));
                }
                return decimalValue;
            }

            // Compares against the object itself, so only a string that is exactly empty maps to
            // zero; whitespace still reaches the parser.
            if (string.Empty.Equals(value))
            {
                // interpret value as 0
                return decimal.Zero;
            }

            return AbapString.ParsePackedNumber(valueString);
        }

        /// <summary>
        /// Parses a value in the desired SAP number format <em>signed integer</em> and converts it
        /// to a <see cref="Int32"/> object or an object converted to that type.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="FormatException"><paramref name="value"/> is not formatted according to
        /// the declared format and cannot be converted.</exception>
        /// <exception cref="ArgumentException"><paramref name="value"/> cannot be converted.
        /// </exception>
        public static int ConvertSignedInteger(object value)
        {
            if (!(value is string valueString))
            {
                if (!(value is int intValue))
                {
                    // Accepts only exact boxed int or short; a long or a byte throws even if it
                    // would fit.
                    if (!(value is short shortValue))
                    {
                        throw new ArgumentException("Cannot convert", nameof(value));
                    }
                    return shortValue;
                }
                return intValue;
            }

            // The parsed value is cast to int, so the cast is where the range is narrowed to
            // Int32.
            return (int)AbapString.ParseSignedInteger(valueString);
        }

        /// <summary>
        /// Parses a value in the desired SAP number format <em>floating point number</em> and
        /// converts it to a <see cref="Double"/> object or an object converted to that type.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="FormatException"><paramref name="value"/> is not formatted according to
        /// the desired format and cannot be converted.</exception>
        /// <exception cref="ArgumentException"><paramref name="value"/> cannot be converted.
        /// </exception>
        public static double ConvertFloatingPoint(object value)
        {
            if (!(value is string valueString))
            {
                if (System.Convert.ToDouble(value) is double conversion)
                {
                    return conversion;
                }

                throw new ArgumentException("Cannot convert", nameof(value));
            }

            // Only the exact empty string is read as zero; other text goes to the ABAP float
            // parser.
            if (string.Empty.Equals(value))
            {
                // interpret value as 0
                return 0.0;
            }

            return AbapString.ParseFloatingPoint(valueString);
        }

        /// <summary>
        /// Converts a value in an character format or in the internal C# format
        /// <see cref="Byte"/>[] may be used to retrieve a byte or hexadecimal sequence, and this
        /// method converts a <em>byte sequence</em> to a <see cref="Byte"/>[] value.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="ArgumentException"><paramref name="value"/> cannot be converted.
        /// </exception>
        public static byte[] ConvertByteSequence(object value)
        {
            if (value is string valueString)
            {
                return AbapString.ParseByteSequence(valueString);
            }

            else if (value is byte[] bytes)
            {
                return bytes;
            }

            throw new ArgumentException("Cannot convert", nameof(value));
        }

        /// <summary>
        /// Parses a value in the desired SAP number format <em>unsigned integer</em> and converts it
        /// to a <see cref="Int32"/> object or an object converted to that type.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="FormatException"><paramref name="value"/> is not formatted according to
        /// the declared format and cannot be converted.</exception>
        /// <exception cref="ArgumentException"><paramref name="value"/> cannot be converted.
        /// </exception>
        public static int ConvertUnsignedInteger(object value)
        {
            if (!(value is string valueString))
            {
                if (!(value is int intValue))
                {
                    // Unsigned integers arrive boxed as int or byte; short and other widths are
                    // rejected.
                    if (!(value is byte byteValue))
                    {
                        throw new ArgumentException("Cannot convert", nameof(value));
                    }

                    return byteValue;
                }

                return intValue;
            }

            // The parsed value is cast to int, which narrows its range to Int32.
            return (int)AbapString.ParseUnsignedInteger(valueString);
        }

        /// <summary>
        /// Converts a result value depending on its ABAP data type.
        /// </summary>
        /// <param name="value">The result value to convert.</param>
        /// <param name="abapType">The ABAP type to convert the value to.</param>
        /// <returns>The converted value.</returns>
        /// <exception cref="FormatException"><paramref name="value"/> cannot be converted.</exception>
        public static object Convert(object value, AbapType abapType)
        {
            try
            {
                switch (abapType)
                {
                    case AbapType.Character:
                    case AbapType.CharVarying:
                    // Date and time are kept as their raw character form here; only the string
                    // converter reformats them.
                    case AbapType.Date:
                    case AbapType.Time:
                        return ConvertCharacterString(value);
                    case AbapType.PackedNumber:
                        return ConvertPackedNumber(value);
                    case AbapType.SignedInteger:
                        return ConvertSignedInteger(value);
                    case AbapType.FloatingPoint:
                        return ConvertFloatingPoint(value);
                    // Here this type is treated as character data, while
                    // ResultValueStringConverter renders it as hex bytes.
                    case AbapType.TransOccurVar:
                        return ConvertCharacterString(value);
                    case AbapType.NullTerminatedString:
                        return ConvertCharacterString(value);
                    case AbapType.Packedbyte:
                        return ConvertByteSequence(value);
                    case AbapType.Pinteger:
                        return ConvertSignedInteger(value);
                    case AbapType.Puinteger:
                        return ConvertUnsignedInteger(value);
                    default:
                        // This ArgumentException is also wrapped below, so callers only ever see
                        // FormatException.
                        throw new ArgumentException("Cannot convert", nameof(value));
                }
            }
            catch (Exception e)
            {
                // Every failure, including parser FormatExceptions, is rethrown with the type and
                // value for diagnosis and the original kept as the inner exception.
                throw new FormatException("Cannot convert to " + abapType + " value: " + value, e);
            }
        }
    }
}
