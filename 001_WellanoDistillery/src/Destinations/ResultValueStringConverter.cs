using ERPConnect;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;

namespace Wellano.Distillery.Destinations
{
    /// <summary>
    /// Provides instance methods to convert result values to the <see cref="String"/> object
    /// representation used by string handling and string destinations.
    /// </summary>
    /// <seealso cref="ResultValueConverter"/>
    public sealed class ResultValueStringConverter
    {
        private const string SAPDateFormat = "yyyyMMdd";
        private readonly string destinationDateFormat;
        private readonly string destinationTimeFormat;
        private readonly int[] yearPositions;
        private readonly int[] monthPositions;
        private readonly int[] dayPositions;
        private readonly int[] hourPositions;
        private readonly int[] minutePositions;
        private readonly int[] secondPositions;
        private readonly bool formatsTime;
        /// <summary>
        /// A clone is needed because the invariant culture's NumberFormatInfo is read-only; only
        /// its decimal separators are changed below.
        /// </summary>
        private readonly NumberFormatInfo decimalNumberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        /// <summary>
        /// Reused across calls, so one instance must not be used from several threads at once.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder(50);
        /// <summary>
        /// Initializes a new instance of the <see cref="ResultValueStringConverter"/> class.
        /// </summary>
        /// <param name="destinationDateFormat">The date format used by the string destination.
        /// </param>
        /// <param name="decimalSeparator">The decimal separator used by the string destination.
        /// </param>
        public ResultValueStringConverter(string destinationDateFormat, string decimalSeparator, bool formatsTime, string destinationTimeFormat)
        {
            this.destinationDateFormat = destinationDateFormat;
            this.destinationTimeFormat = destinationTimeFormat;

            // cache positions of year, month, and day letters so date values can be quickly replaced
            if (!string.IsNullOrEmpty(this.destinationDateFormat) && this.destinationDateFormat != SAPDateFormat)
            {
                yearPositions = GetCharacterPositions(this.destinationDateFormat, 'y');
                monthPositions = GetCharacterPositions(this.destinationDateFormat, 'M');
                dayPositions = GetCharacterPositions(this.destinationDateFormat, 'd');
            }

            //cache postitions for Time values
            if (!string.IsNullOrEmpty(this.destinationTimeFormat))
            {
                hourPositions = GetCharacterPositions(this.destinationTimeFormat, 'H');
                minutePositions = GetCharacterPositions(this.destinationTimeFormat, 'm');
                secondPositions = GetCharacterPositions(this.destinationTimeFormat, 's');
            }

            // create a number format that uses decimalSeparator (SAP does not seem to localize
            // the irregular formats like packed numbers, so it has to be done here)
            decimalNumberFormat.CurrencyDecimalSeparator = decimalSeparator;
            decimalNumberFormat.NumberDecimalSeparator = decimalSeparator;
            decimalNumberFormat.PercentDecimalSeparator = decimalSeparator;

            this.formatsTime = formatsTime;
        }

        /// <summary>
        /// Gets all the positions of a character within another character.
        /// </summary>
        /// <param name="value">Value to search for character positions.</param>
        /// <param name="character">Character to find.</param>
        /// <returns>Integer array containing positions (indices) of the searched character.</returns>
        private static int[] GetCharacterPositions(string value, char character)
        {
            List<int> positionList = new List<int>();
            // Positions are collected from right to left, so the last letter comes first;
            // ReplaceCharacters relies on this order.
            for (int i = value.Length - 1; i >= 0; i--)
            {
                if (value[i] == character)
                {
                    positionList.Add(i);
                }
            }
            return positionList.ToArray();
        }

        /// <summary>
        /// Replaces characters at defined positions of a <see cref="Char"/> array with given
        /// <see cref="Char"/> replacements.
        /// </summary>
        /// <param name="array">
        /// <see cref="Char"/> array beeing the base of the replacing operation.
        /// </param>
        /// <param name="replacements"><see cref="Char"/> array containg replacements.</param>
        /// <param name="positions">Integer array containing positions.</param>
        private static void ReplaceCharacters(char[] array, char[] replacements, int[] positions)
        {
            // reverse to iterate over positions backwards; replacements are reversed too so the
            // result is not reversed
            Array.Reverse(replacements);
            // Extra pattern letters or extra digits are ignored. For example, the format "yy" with
            // year "2024" keeps the last digits and gives "24".
            for (int i = 0; i < Math.Min(positions.Length, replacements.Length); i++)
            {
                // Guards against positions outside the target array; the pattern copy and the
                // positions come from the same format string.
                if (positions[i] < array.Length)
                {
                    array[positions[i]] = replacements[i];
                }
            }
        }

        private string FormatDate(string sapDate)
        {
            if (string.IsNullOrEmpty(sapDate))
            {
                return string.Empty;
            }

            sapDate = sapDate.Trim();
            // Only 8-character values are rearranged; anything else is returned trimmed but
            // otherwise as read.
            if (!string.IsNullOrEmpty(destinationDateFormat) && destinationDateFormat != SAPDateFormat && sapDate.Length == 8)
            {
                //copy date pattern to char array
                char[] dateArray = destinationDateFormat.ToCharArray();
                // ToCharArray allocates new arrays, so reversing them in ReplaceCharacters does
                // not change sapDate. For example, with the format dd.MM.yyyy, 20240315 becomes
                // 15.03.2024.
                ReplaceCharacters(dateArray, sapDate.ToCharArray(0, 4), yearPositions);
                ReplaceCharacters(dateArray, sapDate.ToCharArray(4, 2), monthPositions);
                ReplaceCharacters(dateArray, sapDate.ToCharArray(6, 2), dayPositions);
                return new string(dateArray);
            }
            else
            {
                return sapDate;
            }
        }

        private string ConvertDate(object value)
        {
            string valueString = value as string;
            if (value is DateTime dateValue)
            {
                // A DateTime is first rendered as yyyyMMdd so it follows the same path as SAP date
                // strings.
                return FormatDate(dateValue.ToString(SAPDateFormat, CultureInfo.InvariantCulture));
            }
            else if (valueString != null)
            {
                return FormatDate(valueString);
            }
            else
            {
                throw new ArgumentException("Cannot convert", nameof(value));
            }
        }

        private string FormatTime(string valueString)
        {
            // Only HHmmss strings of exactly 6 characters are reformatted. For example, with the
            // format HH:mm:ss, 142305 becomes 14:23:05.
            if (valueString.Length == 6 && !string.IsNullOrEmpty(destinationTimeFormat))
            {
                //copy time pattern to char array
                char[] timeArray = destinationTimeFormat.ToCharArray();
                //replace H information
                ReplaceCharacters(timeArray, valueString.Substring(0, 2).ToCharArray(), hourPositions);
                //replace m information
                ReplaceCharacters(timeArray, valueString.Substring(2, 2).ToCharArray(), minutePositions);
                //replace s information
                ReplaceCharacters(timeArray, valueString.Substring(4, 2).ToCharArray(), secondPositions);
                return new string(timeArray);
            }
            else
            {
                //just return the value-string
                return valueString;
            }
        }

        private string ConvertTime(object value)
        {
            // When time formatting is turned off, any value type is accepted and passed through as
            // text.
            if (!formatsTime || string.IsNullOrEmpty(destinationTimeFormat))
            {
                return ResultValueConverter.ConvertCharacterString(value);
            }
            string valueString = value as string;
            if (valueString != null)
            {
                return FormatTime(valueString);
            }
            else
            {
                throw new ArgumentException("Cannot convert", nameof(value));
            }
        }

        private string ConvertByteSequence(object value)
        {
            byte[] convertedValue = ResultValueConverter.ConvertByteSequence(value);

            // To print leading zero-bytes the string must be built manually
            stringBuilder.Length = 0;
            foreach (byte by in convertedValue)
            {
                // X2 keeps leading zeros for each byte. For example, 0x0A gives "0A" and not "A".
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", by);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts a result value depending on its ABAP data type.
        /// </summary>
        /// <param name="value">The result value to convert.</param>
        /// <param name="abapType">The ABAP type to convert the value to.</param>
        /// <returns>The converted value.</returns>
        /// <remarks>
        /// The destination date format, the decimal separator, and the time format that were
        /// declared at construction are used. Date and time values are still formatted as
        /// declared when the format is used, so the restrictions are the same.
        /// </remarks>
        /// <exception cref="FormatException"><paramref name="value"/> cannot be converted.</exception>
        /// <seealso cref="ResultValueConverter.Convert(Object,AbapType)"/>
        public string Convert(object value, AbapType abapType)
        {
            try
            {
                switch (abapType)
                {
                    case AbapType.Character:
                    case AbapType.CharVarying:
                        return ResultValueConverter.ConvertCharacterString(value);
                    case AbapType.Date:
                        return ConvertDate(value);
                    case AbapType.Time:
                        return ConvertTime(value);
                    case AbapType.PackedNumber:
                        // Uses the destination's decimal separator; packed numbers are written
                        // without group separators.
                        return ResultValueConverter.ConvertPackedNumber(value).ToString(decimalNumberFormat);
                    case AbapType.SignedInteger:
                        return ResultValueConverter.ConvertSignedInteger(value).ToString(CultureInfo.InvariantCulture);
                    case AbapType.FloatingPoint:
                        // E17 gives 17 digits after the point, enough for a double to round-trip,
                        // using the destination's decimal separator.
                        return ResultValueConverter.ConvertFloatingPoint(value).ToString("E17", decimalNumberFormat);
                    case AbapType.TransOccurVar:
                        return ConvertByteSequence(value);
                    case AbapType.NullTerminatedString:
                        return ResultValueConverter.ConvertCharacterString(value);
                    case AbapType.Packedbyte:
                        return ConvertByteSequence(value);
                    case AbapType.Pinteger:
                        return ResultValueConverter.ConvertSignedInteger(value).ToString(CultureInfo.InvariantCulture);
                    case AbapType.Puinteger:
                        return ResultValueConverter.ConvertUnsignedInteger(value).ToString(CultureInfo.InvariantCulture);
                    default:
                        throw new ArgumentException("Cannot convert to " + abapType);
                }
            }
            catch (Exception e)
            {
                throw new FormatException("Cannot convert to " + abapType + " value: " + value, e);
            }
        }
    }
}
