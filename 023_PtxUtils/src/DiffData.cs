/*
 * Holds integer data with a modified flag for each position.
 */
namespace PtxUtils
{
	using System.Diagnostics.CodeAnalysis;

	/// <summary>DiffData</summary>
	internal sealed class DiffData
	{
		internal readonly int Length;
		internal readonly int[] data;
		/// <summary>initialize DiffData</summary>
		/// <param name="initData"></param>
		internal DiffData(int[] initData)
		{
			data = initData;
			Length = initData.Length;
			// Allocated two slots longer than the data, so four items give six flags.
			modified = new bool[Length + 2];
		}

		internal readonly bool[] modified;
	}
}
