using System;
using System.Linq;

namespace PtxUtils
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// Utilities for working with arrays
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	public static partial class ArrayUtils
	{
		#region Equals methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Compares the two arrays
		/// </summary>
		/// <returns>true if they are equal; otherwise false.</returns>
		public static bool Equals<T>(T[] first, T[] second)
		{
			if (first == null)
				throw new ArgumentNullException("first");
			if (second == null)
				throw new ArgumentNullException("second");
			return (first.Length == second.Length && Equals(first, 0, second, 0, first.Length));
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Compares length items of the two arrays, from firstStart and secondStart
		/// </summary>
		/// <returns>true if they are equal; otherwise false.</returns>
		public static bool Equals<T>(T[] first, int firstStart, T[] second, int secondStart, int length)
		{
			var comparer = System.Collections.Generic.EqualityComparer<T>.Default;
			for (int i = 0; i < length; i++)
			{
				if (!comparer.Equals(first[firstStart + i], second[secondStart + i]))
					return false;
			}
			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Compares the two byte arrays
		/// </summary>
		/// <returns>true if they are equal; otherwise false.</returns>
		public static bool Equals(byte[] a1, byte[] a2)
		{
			// Covers two null references and the same array twice; a single null argument throws
			// when Length is read.
			if (a1 == a2)
				return true;

			if (a1.Length != a2.Length)
				return false;

			unsafe
			{
				fixed (byte* p1 = a1, p2 = a2)
				{
					byte* x = p1;
					byte* y = p2;
					int i = a1.Length;

					while (i >= 4)
					{
						// Compares four bytes per step through an int read; the fixed block pins
						// both arrays so the pointers stay valid.
						if (*((int*)x) != *((int*)y))
							return false;

						x += 4;
						y += 4;
						i -= 4;
					}

					// Stops at the first differing trailing byte, leaving i above zero so the
					// result is false.
					while (i > 0 && *x == *y)
					{
						x++;
						y++;
						i--;
					}

					return (i <= 0);
				}
			}
		}
		#endregion

		#region Other methods
		/// ------------------------------------------------------------------------------------
		public static unsafe int CalculateHashCode(this byte[] data)
		{
			// A null array throws when its Length is read; an empty array returns this seed
			// unchanged.
			int hash = 0x15051505;
			fixed (byte* bytes = data)
			{
				int length = data.Length;
				byte* lptr = bytes;
				// Reads four bytes at a time as one int; the result depends on machine byte order,
				// so hashes are not portable between platforms.
				while (length >= 4)
				{
					// Earlier bits shift out of the top as more words are mixed in, so only the
					// last few words affect the high bits.
					hash = (hash << 11) ^ *(int*)(lptr);
					lptr += 4;
					length -= 4;
				}

				// Handles the 0 to 3 bytes left over when the length is not a multiple of four.
				while (length > 0)
				{
					hash = (hash << 3) ^ *(lptr);
					lptr++;
					length--;
				}
			}
			return hash;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Combines multiple arrays into one
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static T[] Concat<T>(params T[][] arrays)
		{
			// Every inner array must be non-null; for example lengths 2, 0 and 3 give a result of
			// length 5.
			int length = arrays.Sum(a => a.Length);
			var result = new T[length];
			int index = 0;
			for (int iArray = 0; iArray < arrays.Length; iArray++)
			{
				T[] array = arrays[iArray];
				Array.Copy(array, 0, result, index, array.Length);
				index += array.Length;
			}

			return result;
		}

		/// ------------------------------------------------------------------------------------
		public static T[] Concat<T>(T[] array, T itemToAppend)
		{
			var newArray = new T[array.Length + 1];
			Array.Copy(array, 0, newArray, 0, array.Length);
			newArray[newArray.Length - 1] = itemToAppend;
			return newArray;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns this array if its length is already equal to the needed length; otherwise
		/// returns a new array with the original contents having been copied to it.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static T[] EnsureLength<T>(this T[] array, int neededLength)
		{
			if (array.Length == neededLength)
				return array;

			var newArray = new T[neededLength];
			// Shrinking keeps the first neededLength items; growing pads the end with default
			// values.
			Array.Copy(array, newArray, Math.Min(array.Length, neededLength));
			return newArray;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns an array that contains just the given portion of this array.
		/// </summary>
		/// <remarks>This is like Substring except for arrays</remarks>
		/// ------------------------------------------------------------------------------------
		public static T[] SubArray<T>(this T[] array, int startIndex, int length)
		{
			if (startIndex < 0)
				throw new ArgumentOutOfRangeException("startIndex");

			// A negative length passes this check and is left to the array allocation to reject.
			if (startIndex + length > array.Length)
				throw new ArgumentOutOfRangeException("length");

			var part = new T[length];
			Array.Copy(array, startIndex, part, 0, length);
			return part;
		}
		#endregion
	}
}
