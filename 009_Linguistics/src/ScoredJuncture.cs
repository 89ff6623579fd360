/*
 * Pairs a juncture with its score; both comparer overloads compare y to x, so sorting puts the
 * highest score first.
 */
using System.Collections;
using System.Collections.Generic;

namespace Linguistics
{
	public class ScoredJuncture
	{
		public Juncture Juncture;
		public double Score;

		public ScoredJuncture(Juncture juncture, double score)
		{
			Juncture = juncture;
			Score = score;
		}
	}
	public class ScoredJunctureScoreComparer : IComparer, IComparer<ScoredJuncture>
	{
		public int Compare(object x, object y)
		{
			var sjX = x as ScoredJuncture;
			var sjY = y as ScoredJuncture;

			return sjY.Score.CompareTo(sjX.Score);
		}

		public int Compare(ScoredJuncture x, ScoredJuncture y)
		{
			return y.Score.CompareTo(x.Score);
		}
	}
}
