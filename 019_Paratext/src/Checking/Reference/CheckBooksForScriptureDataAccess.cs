/*
 * Holds small data types used by the book name settings: a grid cell marking a deleted book, a
 * pending table-of-contents marker change for one book, and a set of width values.
 */
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using SIL.Scripture;

namespace Paratext.Checking.Reference
{
	public class DeletedBookInfo
	{
		/// <summary>
		/// Test to see if the reference is to one of the deleted books displayed in
		/// the book name grid.
		/// </summary>
		/// <returns>True if this is the deleted book.</returns>
		public bool IsMatch(int rowIndex, int columnIndex)
		{
			// Matches on both row and column; restoredBookName plays no part.
			return RowIndex == rowIndex &&
				ColumnIndex == columnIndex;
		}

		/// <summary>
		/// Need to know some details so the book name grid can correctly display the
		/// deleted book.
		/// </summary>
		public int RowIndex { get; set; }
		public int ColumnIndex { get; set; }
		public string restoredBookName { get; set; }
	}

	public class TocMarkerChange
	{
		private readonly ScrText scrText;
		private TocChangeType changeType;

		public TocMarkerChange(ScrText scrText, int bookNum,
			BookNameSource source,
			string value)
		{
			this.scrText = scrText;
			BookNum = bookNum;
			Source = source;
			Value = value;
		}

		public int BookNum { get; private set; }
		public BookNameSource Source { get; private set; }
		public string Value { get; set; }

		public TocChangeType Type
		{
			get
			{
				// Decided on first read: Update if the book already has the marker for this
				// Source, otherwise Insertion; the result is cached, so later edits to the book
				// don't change it.
				if (changeType == TocChangeType.Unknown)
				{
					// Parses the book's USFM tokens, which happens at most once per change.
					var usfmTokens = scrText.Parser.GetUsfmTokens(BookNum);
					if (ScriptureReferenceSettingsForm.BookContainsTocMarker(
						scrText, usfmTokens, BookNum, Source))
					{
						changeType = TocChangeType.Update;
					}
					else
					{
						changeType = TocChangeType.Insertion;
					}
				}

				return changeType;
			}
		}

		public override string ToString()
		{
			return "BookNum: " + BookNum + "; Marker: " + Source + "; Value: " + Value;
		}
	}

	#region ScriptureReferenceSettingsMemento
	/// <summary>
	/// Only carries four width values; it has no logic.
	/// </summary>
	public class ScriptureReferenceSettingsMemento
	{
		public int BookNameWidth;
		public int AbbreviationWidth;
		public int ShortNameWidth;
		public int LongNameWidth;
	}
	#endregion
}
