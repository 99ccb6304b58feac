/*
 * Holds a number as either a decimal or a double, each constructor setting exactly one of the two;
 * int and long values are stored as decimal. Implicit conversions read whichever field is set.
 * TryParse picks decimal when the text's exponent fits the decimal range and falls back to double
 * otherwise. A default Number has neither field set, so its conversions and ToString throw
 * InvalidOperationException.
 */
using System;
using System.Globalization;

namespace Wellano.Common
{
	public readonly struct Number
	{
		private readonly decimal? decimalValue;
		private readonly double? doubleValue;

		public Number(int value) : this((long) value)
		{
		}

		public Number(long value) : this((decimal) value)
		{
		}

		public Number(decimal value)
		{
			doubleValue = null;
			decimalValue = value;
		}

		public Number(double value)
		{
			doubleValue = value;
			decimalValue = null;
		}

		public static implicit operator Number(int value)
		{
			return new Number(value);
		}

		public static implicit operator Number(double value)
		{
			return new Number(value);
		}

		public static implicit operator Number(decimal value)
		{
			return new Number(value);
		}

		public static implicit operator int(Number n)
		{
			// Both branches throw OverflowException outside the int range; the decimal branch
			// truncates toward zero, so 2.9m gives 2.
			return n.decimalValue.HasValue ? (int) n.decimalValue.Value : checked((int) n.doubleValue!.Value);
		}

		public static implicit operator decimal(Number n)
		{
			// A double that is NaN, infinite or beyond the decimal range throws OverflowException
			// here.
			return n.decimalValue ?? (decimal) n.doubleValue!.Value;
		}

		public static implicit operator double(Number n)
		{
			return n.doubleValue ?? (double) n.decimalValue!.Value;
		}

		public override string ToString()
		{
			return ToString(null);
		}

		public string ToString(IFormatProvider format)
		{
			if (decimalValue.HasValue)
			{
				return decimalValue.Value.ToString(format);
			}

			return doubleValue!.Value.ToString(format);
		}

		/// <summary>
		/// For "1e28" the exponent check passes and decimal parsing is used; for "1e29" it fails
		/// and the value becomes a double. A failed decimal parse still falls through to double.
		/// </summary>
		public static bool TryParse(string value, NumberStyles numberStyles, IFormatProvider formatProvider, out Number? number)
		{
			if (IsExponentInDecimalRange(value) && decimal.TryParse(value, numberStyles, formatProvider, out decimal dNumber))
			{
				number = new Number(dNumber);
				return true;
			}

			if (double.TryParse(value, numberStyles, formatProvider, out double fNumber))
			{
				number = new Number(fNumber);
				return true;
			}

			number = null;
			return false;
		}

		/// <summary>
		/// Judges only the digits after the last 'e' or 'E' and an optional sign, so a negative
		/// exponent counts like a positive one. Text without an exponent gives length 0 and true.
		/// Leading zeros count: "1e005" has three exponent digits and returns false.
		/// </summary>
		private static bool IsExponentInDecimalRange(string str)
		{
			int length = str.Length;

			// Strings under four characters, such as "1e9", cannot hold a two-digit exponent.
			if (length < 4)
				return true;

			int exponentStart = length;
			for (int i = length - 1; i >= 0; i--)
			{
				char character = str[i];
				if (character is 'e' or 'E')
				{
					exponentStart = i + 1 < length && str[i + 1] is '+' or '-' ? i + 2 : i + 1;
					break;
				}
			}

			int exponentLength = length - exponentStart;

			if (exponentLength > 2)
				// Return 'false' for exponents in range [100, max(int)]
				return false;

			if (exponentLength <= 1)
				// Return 'true' for exponents in range [0, 9]
				return true;

			char c = str[exponentStart];

			// Return 'false' for exponents in range [30, 99]
			if (c > '2') return false;

			// Return 'true'  for exponents in range [0, 19]
			if (c < '2') return true;

			// Return 'true' only for exponents in range [20, 28]
			return str[exponentStart + 1] <= '8';
		}
	}
}
