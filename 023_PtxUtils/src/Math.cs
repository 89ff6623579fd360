using System;

namespace PtxUtils
{
	public struct Coordinates
	{
		public Coordinates(int x, int y)
			: this()
		{
			X = x;
			Y = y;
		}

		public int X { get; }

		public int Y { get; }

		public bool IsEmpty { get { return X == 0 && Y == 0; } }
	}

	public static class MathUtils
	{
		public static int CalcPercent(float done, float total)
		{
			// A zero total gives 0 instead of dividing by zero.
			return total == 0 ? 0 : RoundToWholePercentage(done / total);
		}

		public static int RoundToWholePercentage(float percentage)
		{
			// Below 0.5 the value rounds up, so 0.001 gives 1. From 0.5 up it truncates, so 0.999
			// gives 99 and only exactly 1 gives 100.
			return percentage >= 0.5 ? (int)(percentage * 100) : (int)Math.Ceiling(percentage * 100);
		}

		public static void Swap<T>(ref T a, ref T b)
		{
			T tmp = a;
			a = b;
			b = tmp;
		}

		/// <summary>
		/// Returns the number of bits required to store numbers up to the given
		/// value, e.g. ShiftsForValue(3) -> 2, because we need 2 bits (0 .. 3)
		/// to store numbers up to 3. The same result is returned for 4, which needs
		/// 3 bits: ShiftsForValue(4) -> 2.
		/// </summary>
		public static int ShiftsForValue(int value)
		{
			// Finds the smallest n with 2^n >= value. 0 or 1 gives 0, 5 gives 3, 8 gives 3.
			var result = 0;
			while ((1 << result) < value)
				result++;
			return result;
		}
	}
}
