/*
 * Accumulates unmanaged values into a growing array, one at a time or by segment, and hands them
 * out with Flush. Flush returns a view over the internal array and resets the count without
 * clearing it, so later appends overwrite what the returned segment shows.
 */
using System;

namespace Wellano.Common
{
	internal sealed class ReadBuffer<T> where T : unmanaged
	{
		/// <summary>
		/// The byte size of one T, needed because Buffer.BlockCopy counts offsets and lengths in
		/// bytes. Buffer.ByteLength throws ArgumentException when T is not a primitive type.
		/// </summary>
		private readonly int elementSize = Buffer.ByteLength(new T[1]);

		private T[] elements = Array.Empty<T>();

		public int ElementsCount { get; private set; }

		public void CopyToBuffer(T c)
		{
			int newLength = checked(ElementsCount + 1);
			CheckLength(newLength);
			elements[ElementsCount] = c;
			ElementsCount = newLength;
		}

		public void CopyToBuffer(in ArraySegment<T> chunk)
		{
			if (chunk.Array == null)
				return;

			int numberOfElements = chunk.Count;
			int length = ElementsCount + numberOfElements;

			if (elements.Length < length)
			{
				// Grows to twice the required length: appending 3 elements to an empty buffer
				// allocates 6.
				var temp = new T[length * 2];
				Buffer.BlockCopy(elements, 0, temp, 0, ElementsCount * elementSize);
				elements = temp;
			}

			Buffer.BlockCopy(chunk.Array, chunk.Offset * elementSize, elements, ElementsCount * elementSize,
				numberOfElements * elementSize);
			ElementsCount = length;
		}

		private void CheckLength(int requiredElementsCount)
		{
			if (elements.Length < requiredElementsCount)
			{
				var temp = new T[requiredElementsCount * 2];
				Buffer.BlockCopy(elements, 0, temp, 0, ElementsCount * elementSize);
				elements = temp;
			}
		}

		public ArraySegment<T> Flush()
		{
			var segment = new ArraySegment<T>(elements, 0, ElementsCount);
			ElementsCount = 0;
			return segment;
		}
	}
}
