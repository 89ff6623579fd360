/*
 * Finds a longest common subsequence of two lists under a caller-supplied equality. It returns,
 * for each element of listA, its matched index in listB or -1. GetLCSTable fills a length table,
 * and GetMatches walks back through it from both ends. The inputs, the table and the result live
 * in fields, so each Find call overwrites them.
 */
using System.Collections.Generic;

namespace PtxUtils
{
	public class LongestCommonSubsequenceFinder<AType, BType>
	{
		private List<AType> listA;
		private List<BType> listB;
		private AreEqual areEqual;

		List<int> result = new List<int>();
		int[,] table;

		public List<int> Find(List<AType> listA, List<BType> listB, AreEqual areEqual)
		{
			this.listA = listA;
			this.listB = listB;
			this.areEqual = areEqual;

			result = new List<int>();
			GetLCSTable();
			GetMatches(listA.Count - 1, listB.Count - 1);

			return result;
		}

		/// <summary>
		/// Walks from the ends toward the start, inserting at the front so the result follows listA
		/// order and has listA.Count entries. On a tie it skips the listB element. Example:
		/// A=[x,y], B=[y] gives [-1,0].
		/// </summary>
		private void GetMatches(int aPosition, int bPosition)
		{
			var finished = false;
			while (!finished)
			{
				if (aPosition >= 0 && bPosition < 0)
				{
					result.Insert(0, -1);
					aPosition--;
				}
				else if (aPosition < 0)
				{
					finished = true;
				}
				else if (areEqual(listA[aPosition], listB[bPosition]))
				{
					result.Insert(0, bPosition);
					aPosition--;
					bPosition--;
				}
				else if (table[aPosition + 1, bPosition] >= table[aPosition, bPosition + 1])
				{
					bPosition--;
				}
				else
				{
					result.Insert(0, -1);
					aPosition--;
				}
			}
		}

		private void GetLCSTable()
		{
			// table[i,j] is the common-subsequence length of the first i items of A and the first
			// j of B. Row 0 and column 0 stand for empty prefixes.
			table = new int[listA.Count + 1, listB.Count + 1];
			for (var i = 0; i < table.GetLength(0); i++)
				table[i, 0] = 0;
			for (var j = 0; j < table.GetLength(1); j++)
				table[0, j] = 0;

			for (var i = 1; i < table.GetLength(0); i++)
			{
				for (var j = 1; j < table.GetLength(1); j++)
				{
					if (areEqual(listA[i - 1], listB[j - 1]))
						table[i, j] = table[i - 1, j - 1] + 1;
					else if (table[i, j - 1] > table[i - 1, j])
						table[i, j] = table[i, j - 1];
					else
						table[i, j] = table[i - 1, j];
				}
			}
		}

		public delegate bool AreEqual(AType typeA, BType typeB);
	}
}
