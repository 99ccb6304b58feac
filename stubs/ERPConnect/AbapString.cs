// Stand-in for the SAP connector library ERPConnect, which is not on this machine: parses the text forms of
// ABAP values that 001_WellanoDistillery reads (numbers with a leading or trailing sign, hexadecimal bytes).
using System;
using System.Globalization;

namespace ERPConnect
{
    public static class AbapString
    {
        /// <summary>
        /// Packed number such as "1234.56", "1234.56-" or "-1234.56"; blanks around it are ignored.
        /// </summary>
        public static decimal ParsePackedNumber(string value) =>
            decimal.Parse(Unsign(value, out bool negative), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture) * (negative ? -1 : 1);

        public static long ParseSignedInteger(string value)
        {
            long magnitude = long.Parse(Unsign(value, out bool negative), NumberStyles.None, CultureInfo.InvariantCulture);
            return negative ? -magnitude : magnitude;
        }

        public static long ParseUnsignedInteger(string value) =>
            long.Parse(value.Trim(), NumberStyles.None, CultureInfo.InvariantCulture);

        /// <summary>
        /// Floating point number such as "1.5000000000000000E+02".
        /// </summary>
        public static double ParseFloatingPoint(string value) =>
            double.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

        /// <summary>
        /// Hexadecimal text, two digits a byte, e.g. "0AFF".
        /// </summary>
        public static byte[] ParseByteSequence(string value)
        {
            string hex = value.Trim();
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("Odd number of hexadecimal digits: " + value);
            }

            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }
            return bytes;
        }

        /// <summary>
        /// Removes blanks and one leading or trailing minus sign.
        /// </summary>
        private static string Unsign(string value, out bool negative)
        {
            string text = value.Trim();
            negative = text.EndsWith("-") || text.StartsWith("-");
            return negative ? text.Trim('-').Trim() : text;
        }
    }
}
