/*
 * Tests two converters for SAP field values. ResultValueConverter returns .NET values chosen by
 * the AbapType. ResultValueStringConverter returns destination text, shaped by a date format, a
 * decimal separator, a flag and a time format. Values that cannot be converted throw a
 * FormatException that names the target type and keeps the cause as inner exception.
 */
using System;
using ERPConnect;
using Wellano.Distillery.Destinations;
using Xunit;

namespace Wellano.Tests.Distillery
{
    public class ValueConverterTests
    {
        [Fact]
        public void SapValuesBecomeDotNetValues()
        {
            // Date values are returned as they are, without any checking.
            Assert.Equal("abc", ResultValueConverter.Convert("abc", AbapType.Date));
            // Null character data becomes empty text.
            Assert.Equal("", ResultValueConverter.Convert(null, AbapType.Character));
            // Text is trimmed and a trailing minus moves to the front, so " 1234.50-" becomes
            // -1234.5m.
            Assert.Equal(-1234.5m, ResultValueConverter.Convert(" 1234.50-", AbapType.PackedNumber));
            // Empty text and DBNull both count as zero for packed numbers.
            Assert.Equal(0m, ResultValueConverter.Convert("", AbapType.PackedNumber));
            Assert.Equal(0m, ResultValueConverter.Convert(DBNull.Value, AbapType.PackedNumber));
            Assert.Equal(-42, ResultValueConverter.Convert("42-", AbapType.SignedInteger));
            // The short and byte inputs come back as the int values 5 and 7.
            Assert.Equal(5, ResultValueConverter.Convert((short)5, AbapType.Pinteger));
            Assert.Equal(7, ResultValueConverter.Convert((byte)7, AbapType.Puinteger));
            Assert.Equal(150.0, ResultValueConverter.Convert("1.5000000000000000E+02", AbapType.FloatingPoint));
            // Hex text in either case gives one byte per two digits: "0a" and "FF".
            Assert.Equal(new byte[] { 0x0A, 0xFF }, ResultValueConverter.Convert("0aFF", AbapType.Packedbyte));
        }

        /// <summary>
        /// Each case pairs a value with a type it cannot take: letters in a number, integer types
        /// of the wrong width, a double for a packed number, hex text with an odd digit count, and
        /// an AbapType value the converter does not handle.
        /// </summary>
        [Theory]
        [InlineData("12x", AbapType.PackedNumber)]
        [InlineData(5L, AbapType.SignedInteger)]
        [InlineData((short)5, AbapType.Puinteger)]
        [InlineData(1.5, AbapType.PackedNumber)]
        [InlineData("ABC", AbapType.Packedbyte)]
        [InlineData("x", (AbapType)99)]
        public void UnconvertibleValuesThrowFormatException(object value, AbapType type)
        {
            // The message begins with the target type, and the original error is kept as the inner
            // exception.
            var exception = Assert.Throws<FormatException>(() => ResultValueConverter.Convert(value, type));
            Assert.NotNull(exception.InnerException);
            Assert.StartsWith("Cannot convert to " + type, exception.Message);
        }

        [Fact]
        public void SapValuesBecomeDestinationStrings()
        {
            var converter = new ResultValueStringConverter("dd.MM.yyyy", ",", true, "HH:mm:ss");

            // Date text is trimmed and reformatted, so " 20240315 " gives 15.03.2024, and a
            // DateTime is formatted the same way.
            Assert.Equal("15.03.2024", converter.Convert(" 20240315 ", AbapType.Date));
            Assert.Equal("15.03.2024", converter.Convert(new DateTime(2024, 3, 15), AbapType.Date));
            // A seven-digit date and a four-digit time are returned unchanged instead of being
            // rejected.
            Assert.Equal("2024031", converter.Convert("2024031", AbapType.Date));
            Assert.Equal("14:23:05", converter.Convert("142305", AbapType.Time));
            Assert.Equal("1423", converter.Convert("1423", AbapType.Time));
            // The trailing minus moves to the front, and the comma replaces the decimal point.
            Assert.Equal("-1234,5", converter.Convert("1234.5-", AbapType.PackedNumber));
            // Floats are written with 17 fraction digits, a three-digit exponent and the chosen
            // separator.
            Assert.Equal("1,50000000000000000E+002", converter.Convert("1.5E+02", AbapType.FloatingPoint));
            // Byte arrays become upper-case hex, two digits a byte.
            Assert.Equal("0A00", converter.Convert(new byte[] { 0x0A, 0 }, AbapType.TransOccurVar));
            Assert.Equal("-7", converter.Convert("7-", AbapType.Pinteger));
            // With this converter an int for a time field throws, whereas the plain converter
            // below turns it into text.
            Assert.Throws<FormatException>(() => converter.Convert(142305, AbapType.Time));

            var plain = new ResultValueStringConverter("yyyyMMdd", ".", false, null);
            Assert.Equal("20240315", plain.Convert("20240315", AbapType.Date));
            Assert.Equal("142305", plain.Convert(142305, AbapType.Time));
            // A two-digit year format gives 24-03 for 20240315.
            Assert.Equal("24-03", new ResultValueStringConverter("yy-MM", ".", false, null).Convert("20240315", AbapType.Date));
        }
    }
}
