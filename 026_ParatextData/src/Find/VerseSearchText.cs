using System.Collections.Generic;
using System.Text;
using SIL.Scripture;

namespace Paratext.Data.Find
{
	/// <summary>
	/// The text of one verse as it is searched: the verse's USFM, or its text alone (without markers and the
	/// kinds of text left out of the search), with where each character stands in the verse's USFM.
	/// </summary>
	public class VerseSearchText
	{
		private readonly StringBuilder usfm = new StringBuilder();
		private readonly StringBuilder searchText = new StringBuilder();
		private readonly List<int> usfmOffsets = new List<int>();
		private readonly bool textOnly;

		public VerseSearchText(VerseRef verseRef, bool textOnly)
		{
			VerseRef = verseRef;
			this.textOnly = textOnly;
		}

		public VerseRef VerseRef { get; }

		/// <summary>The text searched</summary>
		public string SearchText => searchText.ToString();

		internal int UsfmLength => usfm.Length;

		/// <summary>Adds the USFM of a token; searchable: its text is searched when markers are ignored</summary>
		internal void Add(string tokenUsfm, bool searchable)
		{
			if (!textOnly || searchable)
			{
				for (int i = 0; i < tokenUsfm.Length; i++)
					usfmOffsets.Add(usfm.Length + i);
				searchText.Append(tokenUsfm);
			}
			usfm.Append(tokenUsfm);
		}

		/// <summary>Offset in the verse's USFM of the character at the given offset in the searched text</summary>
		internal int UsfmOffset(int searchTextOffset)
		{
			return searchTextOffset < usfmOffsets.Count ? usfmOffsets[searchTextOffset] : usfm.Length;
		}
	}
}
