/*
 * Static helpers for trimming strings, converting between hexadecimal text and bytes, handling
 * ASCII digits and formatting a TimeSpan as an ISO 8601 duration. The hex parsers share
 * ParseHexChar and a private ParseHexString that fills bytes from the end, so an odd-length string
 * gets a leading zero nibble. The hex writers emit uppercase digits.
 */
using System;
using System.Globalization;

namespace Wellano.Common
{
	public static class StringHelper
	{
		/// <summary>
		/// Trims only the space character, not tabs or other whitespace. A string without trailing
		/// spaces comes back as the same instance, and an all-space string becomes empty.
		/// </summary>
		public static string TrimEndSpace(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			int lastIndex = value.Length - 1;

			for (int i = lastIndex; 0 <= i; i--)
			{
				if (' ' != value[i])
				{
					if (i >= lastIndex) return value;
					return value.Substring(0, i + 1);
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Null, empty and all-whitespace input all give null; otherwise the trimmed text is
		/// returned.
		/// </summary>
		public static string TrimNull(string value)
		{
			if (string.IsNullOrEmpty(value))
				return null;

			value = value.Trim();
			return value.Length == 0 ? null : value;
		}


		/// <summary>
		/// Null, empty and whitespace-only input give null; otherwise the trimmed text is
		/// upper-cased with the invariant culture.
		/// </summary>
		public static string ToUpperTrimNull(string value)
		{
			if (string.IsNullOrEmpty(value))
				return null;

			value = value.Trim();

			return value.Length == 0 ? null : value.ToUpperInvariant();
		}

		private static int ParseHexChar(char c)
		{
			if (c >= '0' && c <= '9')
				return c - '0';

			if (c >= 'A' && c <= 'F')
				return c - 'A' + 10;

			if (c >= 'a' && c <= 'f')
				return c - 'a' + 10;

			throw new ArgumentOutOfRangeException(nameof(c), "must be in [0-9A-Fa-f]");
		}

		/// <exception cref="ArgumentOutOfRangeException"/>
		private static void ParseHexString(string hexString, byte[] bytes, int bytesOffset, int bytesCount)
		{
			// Pairs characters from the end, filling the last byte first. For "ABC", oddOffset is
			// 1 and bytesCount 2: i = 2 reads 'B' and 'C' into 0xBC, and i = 1 reads 'A' with the
			// missing high nibble taken as 0, giving { 0x0A, 0xBC }.
			int oddOffset = hexString.Length % 2;

			for (int i = bytesCount; i > 0; i--)
			{
				int c = (2 * i) - 1;
				int nibble0 = ParseHexChar(hexString[c - oddOffset]);
				int nibble1 = (c - 1 - oddOffset) < 0 ? 0 : ParseHexChar(hexString[c - 1 - oddOffset]);
				bytes[bytesOffset + i - 1] = checked((byte) ((nibble1 << 4) + nibble0));
			}
		}

		/// <summary>
		/// Rounds up, so 3 characters need 2 bytes.
		/// </summary>
		private static int HexBytesCount(int charsCount)
		{
			return checked(charsCount / 2 + (charsCount % 2));
		}

		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public static void ParseHexString(string hexString, byte[] bytes, int bytesOffset)
		{
			// A null string returns without writing anything. An empty one passes the checks with
			// zero bytes to write.
			if (hexString == null)
				return;

			if (bytes == null)
				throw new ArgumentNullException(nameof(bytes));

			int stringLength = hexString.Length;
			int arrayLength = bytes.Length;
			int numberOfBytes = HexBytesCount(charsCount: stringLength);

			if (bytesOffset < 0)
				throw new ArgumentOutOfRangeException(nameof(bytesOffset));

			if (checked(bytesOffset + numberOfBytes) > arrayLength)
				throw new ArgumentOutOfRangeException(nameof(bytes));

			// A character outside 0-9, A-F and a-f throws ArgumentOutOfRangeException after the
			// bytes to its right are already written.
			ParseHexString(hexString, bytes, bytesOffset, numberOfBytes);
		}

		/// <exception cref="ArgumentOutOfRangeException"/>
		public static byte[] ParseHexString(string hexString)
		{
			if (hexString == null)
				return null;

			int stringLength = hexString.Length;

			if (stringLength == 0)
				return new byte[] { };

			int numberOfBytes = HexBytesCount(charsCount: stringLength);
			byte[] output = new byte[numberOfBytes];

			ParseHexString(hexString, output, 0, numberOfBytes);
			return output;
		}

		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public static int ToHexAscii(byte[] bytes, int bytesOffset, byte[] hexAscii, int hexAsciiOffset, int bytesCount)
		{
			// Writes two ASCII codes per byte, high nibble first, and returns the count written, 2
			// * bytesCount. A null bytes array writes nothing and returns 0.
			if (bytes == null)
				return 0;

			if (bytesOffset < 0)
				throw new ArgumentOutOfRangeException(nameof(bytesOffset));

			if (hexAscii == null)
				throw new ArgumentNullException(nameof(hexAscii));

			if (hexAsciiOffset < 0)
				throw new ArgumentOutOfRangeException(nameof(hexAsciiOffset));

			int bytesLength = bytes.Length;
			int bytesOffsetEnd = checked(bytesOffset + bytesCount);

			if (bytesLength < bytesOffsetEnd)
				throw new ArgumentOutOfRangeException(nameof(bytes));

			int hexAsciiLength = hexAscii.Length;
			int hexAsciiBytesCount = checked(2 * bytesCount);
			int hexAsciiOffsetEnd = hexAsciiOffset + hexAsciiBytesCount;

			if (hexAsciiLength < hexAsciiOffsetEnd)
				throw new ArgumentOutOfRangeException(nameof(hexAscii));

			int current = hexAsciiOffset;

			for (int i = bytesOffset; i < bytesOffsetEnd; i++)
			{
				int nibble0 = bytes[i] >> 4;
				int nibble1 = bytes[i] & 0x0F;
				// 0x30 + n gives '0' to '9'; 0x37 + n maps 10 to 0x41, 'A', so 15 becomes 'F'.
				hexAscii[current] = nibble0 < 10 ? checked((byte) (0x30 + nibble0)) : checked((byte) (0x37 + nibble0));
				current++;
				hexAscii[current] = nibble1 < 10 ? checked((byte) (0x30 + nibble1)) : checked((byte) (0x37 + nibble1));
				current++;
			}

			return current - hexAsciiOffset;
		}

		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public static string ToHexString(byte[] bytes)
		{
			if (bytes == null)
				return null;

			int length = bytes.Length;

			if (length == 0)
				return string.Empty;

			// Each byte becomes two uppercase digits, so { 0x1F, 0xA0 } gives "1FA0".
			var chars = new char[checked(2 * length)];
			int current = 0;

			for (int i = 0; i < length; i++)
			{
				int nibble0 = bytes[i] >> 4;
				int nibble1 = bytes[i] & 0x0F;
				chars[current] = (char) (nibble0 < 10 ? 0x30 + nibble0 : 0x37 + nibble0);
				current++;
				chars[current] = (char) (nibble1 < 10 ? 0x30 + nibble1 : 0x37 + nibble1);
				current++;
			}

			return new string(chars);
		}

		/// <summary>
		/// Uses '.' as decimal separator and no group separator; every other setting keeps the
		/// culture-independent default of a new NumberFormatInfo.
		/// </summary>
		public static NumberFormatInfo DecimalFormatDot { get; } = new NumberFormatInfo
		{
			NumberDecimalSeparator = ".",
			NumberGroupSeparator = string.Empty
		};

		/// <summary>
		/// Accepts only '0' to '9', unlike char.IsDigit, which also accepts other Unicode decimal
		/// digits.
		/// </summary>
		public static bool IsAsciiDigit(this in char value)
		{
			return '0' <= value && value <= '9';
		}

		/// <summary>
		/// No range check: a non-digit returns its distance from '0', so 'a' gives 49.
		/// </summary>
		public static int AsciiDigitToInt(this in char value)
		{
			return checked(value - '0');
		}

		/// <exception cref="ArgumentOutOfRangeException"/>
		public static char ToAsciiDigit(in byte value)
		{
			// Values 0 to 9 map to '0' to '9'; anything larger throws.
			return value <= 9 
				? checked((char) (0x30 + value)) 
				: throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Hours are the truncated TotalHours, so whole days fold into the hour count: 1 day, 2 h,
		/// 3 min, 4.005 s gives "PT26H03M04.005S".
		/// </summary>
		public static string ToIso8601Duration(this in TimeSpan timeSpanValue)
		{
			CultureInfo culture = CultureInfo.InvariantCulture;
			return string.Format(
				culture,
				"PT{0:00}H{1:00}M{2:00}.{3:000}S",
				Math.Truncate(timeSpanValue.TotalHours),
				timeSpanValue.Minutes,
				timeSpanValue.Seconds,
				timeSpanValue.Milliseconds
			);
		}
	}
}
