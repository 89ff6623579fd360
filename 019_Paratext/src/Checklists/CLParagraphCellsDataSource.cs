using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>
	/// This class is a common subclass of data sources that can return cells that are
	/// composed of paragraphs identified by their markers.
	/// </summary>
	internal abstract class CLParagraphCellsDataSource : CLDataSource
	{
		#region Public Methods

		/// <summary>
		/// Initializes a new instances of the CLParagraphCellsDataSource class
		/// </summary>
		/// <param name="scrText">The ScrText associated with this data source</param>
		/// <param name="checklistType">The checklist type</param>
		/// ------------------------------------------------------------------------------------
		internal CLParagraphCellsDataSource(ScrText scrText, ChecklistType checklistType) : base(scrText, checklistType)
		{
		}

		#endregion

		/// <summary>
		/// Return the markers that are called headings in this project's stylesheet.
		/// </summary>
		/// <returns></returns>
		protected HashSet<string> HeadingMarkers(int bookNum)
		{
			// These markers come from the stylesheet for the given book, so different books can
			// yield different sets.
			return new HashSet<string>(scrText.ScrStylesheet(bookNum).Tags.Where(tag => tag.TextType == ScrTextType.Section &&
				tag.StyleType == ScrStyleType.Paragraph).Select(tag => tag.Marker));
		}

		/// <summary>
		/// Return the markers that occur in the body of chapters, not headings.
		/// </summary>
		/// <returns></returns>
		protected HashSet<string> NonHeadingParagraphMarkers(int bookNum)
		{
			return new HashSet<string>(scrText.ScrStylesheet(bookNum).Tags.Where(tag => tag.TextType == ScrTextType.VerseText &&
				tag.StyleType == ScrStyleType.Paragraph).Select(tag => tag.Marker));
		}

		/// <summary>
		/// This method returns a list of tokens that represent all the tokens in a
		/// book for each desired marker. The tokens start with start marker and end before
		/// the next start marker.
		/// </summary>
		/// <param name="vref">The vref for the beginning of the book</param>
		/// <returns>A list of CLParagraphTokens holding paragraph markers</returns>
		/// ------------------------------------------------------------------------------------
		protected override List<CLParagraphTokens> GetTokensForBook(VerseRef vref)
		{
			// Set up the needed variables
			List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(vref.BookNum);
			List<CLParagraphTokens> paragraphTokens = new List<CLParagraphTokens>();
			// This starting group is never added to the list. Tokens before the first paragraph
			// start are gathered into it and dropped.
			CLParagraphTokens pToken = new CLParagraphTokens(new VerseRef(), null);
			HashSet<string> desiredMarkers = GetDesiredMarkers(vref.BookNum);
			HashSet<string> headingMarkers = HeadingMarkers(vref.BookNum);
			HashSet<string> nonheadingMarkers = NonHeadingParagraphMarkers(vref.BookNum);
			bool seenVerseStart = false;

			ScrParserState parserState = new ScrParserState(scrText, vref);
			for (int i = 0; i < tokens.Count; i++)
			{
				parserState.UpdateState(tokens, i);
				if (!seenVerseStart && parserState.IsVerseText)
					seenVerseStart = true;
				// Note contents never become part of a paragraph group.
				if (parserState.NoteTag != null)
					continue;
				// don't start new paragraph after a figure
				if (parserState.CharTag != null && parserState.CharTag.Marker == "fig")
					continue;
				// Every paragraph start ends the current group, even a paragraph that is not
				// wanted, so an unwanted paragraph never extends a wanted one.
				if (parserState.ParaStart)
					pToken = null;
				// A null set takes every paragraph. Tokens with no paragraph tag join whatever
				// group is current.
				if (desiredMarkers == null || parserState.ParaTag == null ||
					desiredMarkers.Contains(parserState.ParaTag.Marker))
				{
					// Start a new paragraph
					if (parserState.ParaStart)
					{
						pToken = new CLParagraphTokens(
							FindVerseRefForParagraph(headingMarkers, nonheadingMarkers, parserState.VerseRef, tokens, i),
							parserState.ParaTag.Marker);
						paragraphTokens.Add(pToken);
					}
					if (pToken != null)
						pToken.Tokens.Add(tokens[i]);
				}
			}

			return paragraphTokens;
		}

		/// <summary>
		/// A heading takes its reference from the verse that follows it. For example, with tokens
		/// s, text, p, v "5", the scan stops at p and the verse becomes "5". Blank lines ("b") and
		/// markers starting with "i" are passed over.
		/// </summary>
		private VerseRef FindVerseRefForParagraph(HashSet<string> headingMarkers, HashSet<string> nonheadingMarkers, VerseRef vrefIn, List<UsfmToken> tokens, int i)
		{
			var result = new VerseRef(vrefIn);
			if (headingMarkers.Contains(tokens[i].Marker))
			{
				// look for paragraph marker that is not for headings.
				for (; i < tokens.Count; i++)
				{
					var marker = tokens[i].Marker;
					if (nonheadingMarkers.Contains(marker) && marker != "b" && !StringUtils.StartsWith(marker, 'i'))
						break;
					// if we hit a chapter before a paragraph or verse...
					if (marker == "c")
						return result; // give up and treat it as we've been giving it.
				}
			}
			// Possibly the section heading is at the end of a chapter. Only change Verse if the next marker is "v"
			if (i + 1 >= tokens.Count)
				return result;
			if (i + 1 < tokens.Count && tokens[i + 1].Marker == "v")
			{
				result.Verse = tokens[i + 1].Data;
			}
			return result;
		}

		/// <summary>
		/// Set the row's sort score. For most checks, that should be based on the first column.
		/// </summary>
		/// <param name="row"></param>
		protected override void SetRowScore(CLRow row)
		{
			// Rows sort by the text length of the first cell only.
			row.Score = row.Cells[0].CalculateTextLength();
		}

		/// <summary>
		/// Returns true if all the cells in the given row have the same overall paragraph structure.
		/// </summary>
		/// <param name="row">the row to compare</param>
		/// <param name="matchAllParagraphs">true if we match on all paragraphs, false if we just match on the first</param>
		/// <returns>true if the first paragraph of every cell has a non-empty value and the first paragraph marker matches in every cell</returns>
		protected bool HasSameParagraphStructure(CLRow row, bool matchAllParagraphs)
		{
			// Indexing Paragraphs[0] below needs at least one paragraph in every cell.
			if (row.Cells.Any(c => c.Paragraphs.Count == 0))
				return false; // Not sure how this could actually happen but OK.
			string marker = row.Cells[0].Paragraphs[0].Marker;
			if (row.Cells.Skip(1).Any(c => c.Paragraphs[0].Marker != marker))
				return false;
			// Every paragraph in first column should have some text
			bool paraStructMatch = row.Cells.All(c => c.Paragraphs[0].Items.Count > 0 &&
				ParagraphHasContent(c.Paragraphs[0]));
			// Only first paragraphs need text. Later paragraphs are compared by marker alone.
			if (!paraStructMatch || !matchAllParagraphs)
				return paraStructMatch;

			int paraCount = row.Cells[0].Paragraphs.Count;
			if (row.Cells.Skip(1).Any(c => c.Paragraphs.Count != paraCount))
				return false;
			for (int i = 1; i < paraCount; i++)
			{
				marker = row.Cells[0].Paragraphs[i].Marker;
				if (row.Cells.Skip(1).Any(c => c.Paragraphs[i].Marker != marker))
					return false;
			}
			return true;
		}

		/*--------------------------------------------------------------------------------------
		 * Other Methods
		 *------------------------------------------------------------------------------------*/
		#region Other Methods

		private bool ParagraphHasContent(CLParagraph para)
		{
			// Only the first text item is checked. An empty first item counts as no content even
			// if later items hold text.
			var firstTextItem = para.Items.FirstOrDefault(it => it is CLText) as CLText;
			return firstTextItem != null && !string.IsNullOrEmpty(firstTextItem.Text);
		}
		#endregion
	}
}
