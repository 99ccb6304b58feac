/*
 * Strips characters below space, DEL (127) and the range 128 to 159 from a string, reusing one
 * buffer per instance that grows to the longest input seen.
 */
namespace Wellano.Common
{
	internal sealed class StringFilter
	{
		private char[] buffer = new char[1];

		public string RemoveControlCharacters(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			int length = value.Length;

			if (length > buffer.Length)
			{
				buffer = new char[length];
			}

			int c = 0;

			for (int i = 0; i < length; i++)
			{
				if (' ' <= value[i] && value[i] != 127)
				{
					if (value[i] < 128 || value[i] > 159) buffer[c++] = value[i];
				}
			}

			return new string(buffer, 0, c);
		}
	}
}
