using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext.Checklists
{
	#region CLPunctuationDataSource class
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// This class is used to get verses that contain punctuation.
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	internal class CLPunctuationDataSource : CLVerseCellsDataSource
	{
		#region Data Members
		/// <summary>
		/// This key is looked up in InitializationValueMap to read the user's list of punctuation
		/// characters.
		/// </summary>
		public const string punctuationFilterKey = "punctuationFilter";
		private List<char> punctuationFilter;

		private readonly CharacterCategorizer categorizer;

		/// <summary>
		/// Filled by AcceptParagraph and read by CreateCell, so each paragraph must be accepted
		/// before its cell is created. The map is cleared for each book.
		/// </summary>
		private readonly Dictionary<CLParagraphTokens, string> paraPunctuationSequenceMap =
			new Dictionary<CLParagraphTokens, string>();

		#endregion

		#region Constructors
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Constructs a new relevant text definition.
		/// </summary>
		/// <param name="scrText">The Scripture Text instance.</param>
		/// <param name="checklistType">Type of the checklist.</param>
		/// ------------------------------------------------------------------------------------
		internal CLPunctuationDataSource(ScrText scrText, ChecklistType checklistType)
			: base(scrText, checklistType)
		{
			categorizer = scrText.CharacterCategorizer;
		}
		#endregion

		#region Overrides

		/// <inheritdoc />
		protected override void GetCellsForBook(List<CLCell> cells, VerseRef vref, VerseRef startRef, VerseRef endRef)
		{
			paraPunctuationSequenceMap.Clear();
			// Spaces are removed from the user's filter so they can separate characters. With no
			// filter, or an empty one, every character the categorizer calls punctuation is
			// counted.
			punctuationFilter = InitializationValueMap.TryGetValue(punctuationFilterKey, out string userPunctuationFilter) ?
				userPunctuationFilter.Where(c => (c != ' ')).ToList() : new List<char>();
			base.GetCellsForBook(cells, vref, startRef, endRef);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Creates a new <see cref="CLPunctuationCell"/> for the paragraph.
		/// </summary>
		/// <param name="vref">The verse reference.</param>
		/// <param name="languageName">Name of scripture language.</param>
		/// <param name="paragraphTokens">The paragraph tokens.</param>
		/// ------------------------------------------------------------------------------------
		protected override CLCell CreateCell(VerseRef vref,
			string languageName, CLParagraphTokens paragraphTokens)
		{
			// A paragraph that was never accepted has no entry, and gets an empty sequence instead
			// of null.
			paraPunctuationSequenceMap.TryGetValue(paragraphTokens, out string punctuationSequence);
			return new CLPunctuationCell(vref, scrText.Name, languageName,
				punctuationSequence ?? "");
		}


		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Accepts the paragraph if it contains punctuation.
		/// </summary>
		/// <param name="paragraphTokens">The paragraph tokens.</param>
		/// <returns><c>true</c> if the paragraph contains any punctuation character (or any
		/// character in the punctuation filter list, if there is one); otherwise <c>false</c></returns>
		/// ------------------------------------------------------------------------------------
		protected override bool AcceptParagraph(CLParagraphTokens paragraphTokens)
		{
			bool foundPunct = false;
			string foundPunctStr = "";
			// Characters are collected in text order with repeats kept, so two verses are equal
			// only if they use the same marks in the same order.
			foreach (char c in paragraphTokens.Tokens.Where(t => t.Text != null).SelectMany(t => t.Text))
			{
				// The filter replaces the categorizer completely. Punctuation that is not in a
				// non-empty filter is ignored.
				if (punctuationFilter.Count == 0)
				{
					if (categorizer.IsPunctuation(c))
					{
						foundPunct = true;
						foundPunctStr += c.ToString();
					}
				}
				else
				{
					if (punctuationFilter.Contains(c))
					{
						foundPunct = true;
						foundPunctStr += c.ToString();
					}
				}
			}

			if (foundPunct)
			{
				paraPunctuationSequenceMap[paragraphTokens] = foundPunctStr;
			}

			return foundPunct;
		}

		/// <summary>
		/// Determines whether all cells in the row have the same content. This is used to
		/// determine whether to include the row in the checklist. If it's decided to exclude
		/// the row because the cells are the same, then it won't even be considered for
		/// inclusion in the total count.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="otherSources">The other CLDataSource</param>
		/// <returns><c>true</c> if all cells have the same value.</returns>
		protected override bool HasSameValue(CLRow row, List<CLDataSource> otherSources)
		{
			var cells = row.Cells;
			// A cell of another type counts as an empty sequence. A row where every cell is
			// non-punctuation, or empty, counts as the same.
			var firstPunctCell = cells[0] as CLPunctuationCell;
			string firstPunctValue = firstPunctCell != null ? firstPunctCell.PunctuationSequence : "";
			for (int i = 1; i < cells.Count; i++)
			{
				var punctCell = cells[i] as CLPunctuationCell;
				string punctValue = punctCell != null ? punctCell.PunctuationSequence : "";
				if (punctValue != firstPunctValue)
					return false;
			}

			return true;
		}
		#endregion
	}
	#endregion

	#region CLPunctuationCell class
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// This is a cell specific to the punctuation checklist. Besides the standard cell
	/// information it contains the punctuation marks found in the scripture text being
	/// reported.
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	[System.Serializable]
	public class CLPunctuationCell : CLCell
	{
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CLPunctuationCell"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public CLPunctuationCell()
		{
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CLPunctuationCell"/> class.
		/// </summary>
		/// <param name="vref">The verse reference.</param>
		/// <param name="scrTextName">Name of the Scripture text.</param>
		/// <param name="language">Name of scripture language.</param>
		/// <param name="punctuationSequence">The punctuation sequence.</param>
		/// ------------------------------------------------------------------------------------
		public CLPunctuationCell(VerseRef vref, string scrTextName,
			string language, string punctuationSequence)
			: base(vref, scrTextName, language)
		{
			// Marked XmlIgnore, so this value is not kept when the cell is XML-serialized.
			PunctuationSequence = punctuationSequence;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the punctuation characters found in the text.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		[System.Xml.Serialization.XmlIgnore]
		public string PunctuationSequence { get; private set; }
	}
	#endregion
}
