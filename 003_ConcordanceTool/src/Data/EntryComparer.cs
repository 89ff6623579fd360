using System;
using System.Collections.Generic;

using Paratext.Data;

using CBUtilities;

namespace ConcordanceTool.Data
{
	/// <summary>
	/// Sorts entries in canon book order, then by reference string, then by selection start.
	/// </summary>
	public class EntryComparer : IComparer<ConcEntry>
	{
		private Dictionary<string, int> bookToOrder;

		public EntryComparer(CustomCanon canon)
		{
			// If the canon is unknown then all we can do is order by string reference
			if (canon != null)
			{
				bookToOrder = new Dictionary<string, int>();
				try
				{
					// A book listed twice makes Add throw, which is reported as a Canon.xml error.
					for (int i = 0; i < canon.Books.Count; i++)
						bookToOrder.Add(SIL.Scripture.Canon.BookIdToNumber(canon.Books[i], true).ToString("000"), i);
				}
				catch (ArgumentException)
				{
					throw new ArgumentException("Internal error in Canon.xml file");
				}
			}
			else
				bookToOrder = null;
		}

		#region IComparer<ConcEntry> Members

		public int Compare(ConcEntry x, ConcEntry y)
		{
			if (bookToOrder == null)
			{
				return string.Compare(x.VerseRef, y.VerseRef);
			}
			else
			{
				int bx;
				// The first three characters of the reference are the book number. A shorter
				// VerseRef throws.
				if (!bookToOrder.TryGetValue(x.VerseRef.Substring(0, 3), out bx))
					bx = -1;

				int by;
				if (!bookToOrder.TryGetValue(y.VerseRef.Substring(0, 3), out by))
					by = -1;

				// Books not in the canon, or entries from the same book, fall back to comparing
				// the reference string.
				if (bx == by || bx == -1 || by == -1)
				{
					int cmp = string.Compare(x.VerseRef, y.VerseRef);
					if (cmp == 0)
					{
						if (x.SelStart > y.SelStart)
							return 1;
						else if (x.SelStart < y.SelStart)
							return -1;
						else
							return 0;
					}
					else
						return cmp;
				}
				else
				{
					if (bx < by)
						return -1;
					else
						return 1;
				}
			}
		}

		#endregion
	}
}
