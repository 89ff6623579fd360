/*
 * Two comparers that order topics, or bare title strings, with ConcTopic.CompareTitles using the
 * given concordance's string comparer.
 */
using System;
using System.Collections.Generic;

namespace ConcordanceTool.Data
{
	public class TopicComparer : Comparer<ConcTopic>
	{
		private Concordance conc;

		public TopicComparer(Concordance conc)
		{
			this.conc = conc;
		}

		#region IComparer<ConcTopic> Members

		public override int Compare(ConcTopic x, ConcTopic y)
		{
			int cmp = ConcTopic.CompareTitles(conc, x.Title, y.Title);
			if (cmp != 0)
				return cmp;

			// Topics whose titles compare equal are then ordered by Description with the
			// concordance's string comparer.
			cmp = conc.StringComparer.Compare(x.Description, y.Description);
			return cmp;
		}
		#endregion
	}

	public class TitleComparer : IComparer<string>
	{
		private Concordance conc;

		public TitleComparer(Concordance conc)
		{
			this.conc = conc;
		}

		#region IComparer<string> Members

		public int Compare(string x, string y)
		{
			return ConcTopic.CompareTitles(conc, x, y);
		}

		#endregion
	}
}
