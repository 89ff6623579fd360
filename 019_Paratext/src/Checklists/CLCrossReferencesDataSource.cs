using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>
	/// This class is a data source for the Cross References checklist
	/// </summary>
	internal class CLCrossReferencesDataSource : CLDataSource
	{
		#region Member Data
		private CrossReferenceScanner crsMain; // The scanner used to find cross references
		private ParallelPassageReferenceScanner pprsMain; // The scanner used to find parallel passage references (EASTERN)
		#endregion

		/*--------------------------------------------------------------------------------------
		 * Constructors
		 *------------------------------------------------------------------------------------*/
		#region Constructors
		/// <summary>
		/// Initializes a new instances of the CLCrossReferencesDataSource class
		/// </summary>
		/// <param name="scrText">The ScrText associated with this data source</param>
		/// <param name="checklistType">The checklist type</param>
		/// ------------------------------------------------------------------------------------
		internal CLCrossReferencesDataSource(ScrText scrText, ChecklistType checklistType) :
			base(scrText, checklistType)
		{
		}
		#endregion

		/// <summary>
		/// Does checklist specific initializations
		/// </summary>
		protected override void InitForColumn()
		{
			base.InitForColumn();
			crsMain = new CrossReferenceScanner(scrText);
			pprsMain = new ParallelPassageReferenceScanner(scrText);
			// Only the cross reference scanner is refreshed from the project's markers; the
			// parallel passage scanner is used as constructed.
			crsMain.UpdateDataFromScrTextMarkers();
		}

		/// <summary>
		/// This method returns a list of tokens that represent the cross reference strings in a
		/// book. The verse refs in the returned object represent the pre-verse text reference,
		/// not the last book or verse encountered in the original text of the book.
		/// </summary>
		/// <param name="vref">The vref for the beginning of the book</param>
		/// <returns>A list of CLParagraphTokens holding cross references (which are usually 
		/// considered paragraphs in the Legacy UPMs and probably the .xsf file</returns>
		/// ------------------------------------------------------------------------------------
		protected override List<CLParagraphTokens> GetTokensForBook(VerseRef vref)
		{
			// Set up the needed variables
			ScrParserState parserState = new ScrParserState(scrText, vref);
			List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(vref.BookNum);
			// These markers are taken as their marker token plus the next token. If a book token
			// arrives while one of them is the current group, that group's start reference moves
			// to the new position and the group is let go.
			string[] markersSkipWhenNotAtBeginning = { "r", "mr", "sr" };
			List<CLParagraphTokens> paragraphTokens = new List<CLParagraphTokens>();
			CLParagraphTokens pToken = null;
			bool addingRegularXRef = false; // flag set when the cross ref is a regular "x" one
			bool addingFootnoteXRef = false; // flag set when the cross ref is a regular "fr" one (for footnotes)

			for (int i = 0; i < tokens.Count; i++)
			{
				parserState.UpdateState(tokens, i);

				// An "x" group keeps collecting the following tokens until the note closes or an
				// end-character token appears.
				if (tokens[i].Marker == "x")
				{
					pToken = new CLParagraphTokens(new VerseRef(parserState.VerseRef), tokens[i].Marker);
					pToken.Tokens.Add(tokens[i]);
					paragraphTokens.Add(pToken);
					addingRegularXRef = true;
				}
				else if (tokens[i].Marker == "fr")
				{
					pToken = new CLParagraphTokens(new VerseRef(parserState.VerseRef), tokens[i].Marker);
					pToken.Tokens.Add(tokens[i]);
					paragraphTokens.Add(pToken);
					addingFootnoteXRef = true;
				}
				else if (!addingRegularXRef && tokens[i].Marker == "xt" ||
					(markersSkipWhenNotAtBeginning.Contains(tokens[i].Marker) || tokens[i].Marker == "ior" ||
					tokens[i].Marker == "rq" || tokens[i].Marker == "fig"))
				{
					// this block is for cross ref title "xt" outside a regular cross reference
					// and for the other reference markers wherever they occur
					string tokensMarker = tokens[i].Marker;
					// The group is the marker token plus the one token after it. The loop index
					// moves past the consumed tokens so the loop does not handle them again.
					pToken = new CLParagraphTokens(new VerseRef(parserState.VerseRef), tokensMarker);
					pToken.Tokens.Add(tokens[i]);
					i++;
					// Guards against the marker being the book's last token.
					if (i < tokens.Count)
					{
						parserState.UpdateState(tokens, i);
						pToken.Tokens.Add(tokens[i]);
					}
					// "fig" can be followed by an attribute token holding its reference
					if (tokensMarker == "fig" && i < tokens.Count - 1 && tokens[i + 1].Type == UsfmTokenType.Attribute)
					{
						i++;
						parserState.UpdateState(tokens, i);
						pToken.Tokens.Add(tokens[i]);
					}
					paragraphTokens.Add(pToken);
				}
				else if (addingRegularXRef)
				{
					// && binds tighter than ||. The group ends when the note closes or at any
					// end-character token. The token that ends it is not added.
					if (pToken.Marker == "x" && parserState.NoteTag == null || tokens[i].Type == UsfmTokenType.End)
						addingRegularXRef = false;
					else
						pToken.Tokens.Add(tokens[i]);
				}
				else if (addingFootnoteXRef)
				{
					// Only tokens with no marker join an "fr" group. The first marked token or
					// end-character token ends it and is not added.
					if (pToken.Marker != "fr" ||
						(pToken.Marker == "fr" && tokens[i].Marker != null || tokens[i].Type == UsfmTokenType.End))
						addingFootnoteXRef = false;
					else
						pToken.Tokens.Add(tokens[i]);
				}
				else if (pToken != null && markersSkipWhenNotAtBeginning.Contains(pToken.Marker) && tokens[i].Type == UsfmTokenType.Book)
				{
					// means we hit a new book before the cross reference was finished - we don't really have a cross reference
					pToken.VerseRefStart = parserState.VerseRef.Clone();
					pToken = null;
				}
			}

			return paragraphTokens;
		}

		/// <summary>
		/// Does the checklist specific post-processing on the paragraph.
		/// </summary>
		/// <param name="owningCell">The Cell where the paragraph was added.</param>
		/// <param name="verseRef">Original verse reference on which XRef was found.</param>
		/// <param name="paragraph">Paragraph that contains paragraph</param>
		/// ------------------------------------------------------------------------------------
		protected override void PostProcessParagraph(CLCell owningCell, VerseRef verseRef, CLParagraph paragraph)
		{
			// One scanner instance serves every paragraph in the column, so its CurrentRef is
			// reset before each parse.
			ScriptureRefScanner sr = IsParallelRef(paragraph) ? pprsMain : crsMain;
			// Parsing depends on the project's reference settings. With unreviewed settings the
			// whole build stops and reports the project's name, rather than showing rows.
			if (!sr.SettingsHaveBeenReviewed)
				throw new SettingsHaveNotBeenReviewedException(scrText.Name);
			sr.CurrentRef = verseRef;
			ReferenceError er;
			// A figure is parsed from its "fig_ref" item only. Any other paragraph is parsed from
			// its full text.
			string refText = IsFigure(paragraph) ? GetFigureRef(paragraph) : paragraph.ToString();
			List<VerseRef> scrRefs = sr.GetScrRefListFromRef(refText, out er);

			// Add a label and the text for the current reference
			if (er != null)
			{
				// Something went horribly wrong with parsing, so simply display the error and don't try to find the text
				CLParagraph errPara = new CLParagraph();
				// The wording depends on whether verse text would otherwise have been shown.
				if (ShowReferencedVerseText)
					errPara.Items.Add(new CLError(Localizer.Str("CLNoteCellsDataSource_1", "Unable to display verse text because of an error in the reference")));
				else
					errPara.Items.Add(new CLError(Localizer.Str("CLNoteCellsDataSource_2", "There is an error in the reference")));
				owningCell.Paragraphs.Add(errPara);
				// HasError makes GetCellReferences reject this cell, so a row holding it is never
				// hidden as matching.
				owningCell.HasError = true;
			}
			else
			{
				// Without an error and with verse text turned off, nothing is added below the
				// reference.
				if (!ShowReferencedVerseText)
					return;

				bool parallelPassage = sr is ParallelPassageReferenceScanner;

				CLParagraph label = new CLParagraph();
				// The first paragraph shows the text of the verse where the reference was found,
				// without a link.
				label.Items.Add(GetVerseText(verseRef, parallelPassage));
				owningCell.Paragraphs.Add(label);

				// Add labels and text for remaining scrRefs
				foreach (VerseRef scrRef in scrRefs)
				{
					// Skip any of the references that simply point to the current verse
					if (verseRef.Equals(scrRef))
						continue;
					// Each other referenced verse gets a link followed by its text.
					CLParagraph newPara = new CLParagraph();
					newPara.Items.Add(GetVerseRef(scrRef));
					newPara.Items.Add(GetVerseText(scrRef, parallelPassage));
					owningCell.Paragraphs.Add(newPara);
				}
			}
		}

		/// <summary>
		/// Determines if both paragraphs have the same value
		/// </summary>
		/// <param name="row">The current row</param>
		/// <param name="otherSources">The other data sources in the checklist</param>
		/// <returns>True if the text for each column is the same across the row
		/// (regardless of formatting)</returns>
		/// ------------------------------------------------------------------------------------
		protected override bool HasSameValue(CLRow row, List<CLDataSource> otherSources)
		{
			// Only the first two cells and the first other source are compared.
			if (row.Cells.Count < 2 || otherSources.Count == 0)
				return false;
			// If either of them have no project name, they are probably blank. This should not be called from RowIsEligibleForHiding anyway.
			if (string.IsNullOrEmpty(row.Cells[0].ScrTextName) || string.IsNullOrEmpty(row.Cells[1].ScrTextName))
				return false;
			// The paragraphs are compared pairwise by index, so the counts must agree first.
			if (row.Cells[0].Paragraphs.Count != row.Cells[1].Paragraphs.Count)
				return false;
			// The cast assumes every source in this checklist is a cross reference source.
			CLCrossReferencesDataSource otherXrefDS = (CLCrossReferencesDataSource)otherSources[0];
			for (int i = 0; i < row.Cells[0].Paragraphs.Count; i++)
			{
				if (!CompareReferencesInParagraph(row, otherXrefDS, i))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Determines if the paragraph matches between the main XRef cell and the reference cell
		/// </summary>
		/// <param name="row">The current row</param>
		/// <param name="cmpSource">The other data sources in the checklist</param>
		/// <param name="paragraphNbr">The paragraph index to compare</param>
		/// <returns>True if the text for the given paragraph is the same across the row
		/// (regardless of formatting)</returns>
		/// ------------------------------------------------------------------------------------
		private bool CompareReferencesInParagraph(CLRow row, CLCrossReferencesDataSource cmpSource, int paragraphNbr)
		{
			// Paragraphs with no marker anywhere count as matching without being parsed.
			if (NoMarkers(row.Cells[0].Paragraphs[paragraphNbr]) && NoMarkers(row.Cells[1].Paragraphs[paragraphNbr]))
				return true;
			// The first cell's paragraph decides the scanner kind for both cells.
			bool parallelRef = IsParallelRef(row.Cells[0].Paragraphs[paragraphNbr]);
			ScriptureRefScanner scanner1 = parallelRef ? pprsMain : crsMain;
			ScriptureRefScanner scanner2 = parallelRef ? cmpSource.pprsMain : cmpSource.crsMain;
			if (!scanner1.SettingsHaveBeenReviewed)
				throw new SettingsHaveNotBeenReviewedException(row.Cells[0].ScrTextName);
			if (!scanner2.SettingsHaveBeenReviewed)
				throw new SettingsHaveNotBeenReviewedException(row.Cells[1].ScrTextName);
			// If any of the cross references are invalid, then don't allow them to be hidden
			bool xrefsValid = true;
			// Each scanner resolves against its own cell's verse.
			scanner1.CurrentRef = row.Cells[0].VerseRef;
			scanner2.CurrentRef = row.Cells[1].VerseRef;
			// Both lists are fetched before the check. Either may be null when its cell is
			// invalid, so xrefsValid is tested before any Count.
			List<VerseRef> xrefs1 = GetCellReferences(row.Cells[0], paragraphNbr, scanner1, ref xrefsValid);
			List<VerseRef> xrefs2 = GetCellReferences(row.Cells[1], paragraphNbr, scanner2, ref xrefsValid);
			if (!xrefsValid)
				return false;
			if (xrefs1.Count != xrefs2.Count)
				return false;
			// The UI shows the references in a particular order, but this is not necessarily
			// the canonical order of the verse refs list. We don't want to include order in the
			// comparison (because cross references in different verses of same book can end up
			// listed in different order), so we have to compare them by checking each one both
			// directions until we find a match. This algorithm destroys the verseRef lists as it
			// goes.
			for (int i = xrefs1.Count - 1; i >= 0; i--)
			{
				// Find a match in xrefs2
				bool match = false;
				for (int j = xrefs2.Count - 1; j >= 0; j--)
				{
					// To make any sense, string differences should be considered so we pass true
					// for the full comparison
					if (xrefs1[i].CompareTo(xrefs2[j], true) == 0)
					{
						// Removing at i is safe because the outer loop walks downwards. Each item
						// in xrefs2 can pair only once, so duplicates must occur equally often.
						// For example, [A, B, A] against [B, A, A] matches, but [A, A] against [A,
						// B] fails on B.
						xrefs1.RemoveAt(i);
						xrefs2.RemoveAt(j);
						match = true;
						break;
					}
				}
				if (!match)
					return false;
			}
			return true;
		}

		/// <summary>
		/// True only when the paragraph's first item is a CLText with the "fig" marker.
		/// </summary>
		private static bool IsFigure(CLParagraph paragraph)
		{
			var firstItem = paragraph.Items.FirstOrDefault() as CLText;
			return firstItem != null && firstItem.Marker == "fig";
		}

		private static string GetFigureRef(CLParagraph paragraph)
		{
			foreach (var item in paragraph.Items)
			{
				var textItem = item as CLText;
				if (textItem != null && textItem.Marker == "fig_ref")
					return textItem.Text;
			}

			return Localizer.Str("CLNoteCellsDataSource_MissingRef", "Figure is missing reference");
		}

		/// <summary>
		/// Returns true if the given paragraph consists only of plain text items (not within a style
		/// char sequence).
		/// </summary>
		/// <param name="paragraph">paragraph to check for chars with style markers</param>
		/// <returns>true if the paragraph has no character style markers in it</returns>
		private static bool NoMarkers(CLParagraph paragraph)
		{
			// Items that are not CLText are ignored. An empty paragraph with no marker returns
			// true.
			return string.IsNullOrEmpty(paragraph.Marker) && paragraph.Items.Where(item => item is CLText).All(item => string.IsNullOrEmpty(((CLText)item).Marker));
		}

		/// <summary>
		/// Determine if the paragraph should be interpreted as a parallel passage reference
		/// </summary>
		/// <param name="paragraph"></param>
		/// <returns></returns>
		private static bool IsParallelRef(CLParagraph paragraph)
		{
			return ParallelPassageReferenceScanner.IsMarkerScannerCaresAbout(paragraph.Marker) ||
				paragraph.Items.Any(ContainsReferenceMarker);
		}

		/// <summary>
		/// These item markers send a paragraph to the parallel passage scanner even when its
		/// paragraph marker alone would not.
		/// </summary>
		private static bool ContainsReferenceMarker(CLParagraphContents item)
		{
			var text = item as CLText;
			return text != null &&
				(text.Marker == "ior" || text.Marker == "fr" ||
					text.Marker == "fig" || text.Marker == "rq");
		}

		/// <summary>
		/// Converts the given cell ref into a list of VerseRefs using the provided scanner. If the cell 
		/// contains an invalid reference, returns null instead.
		/// </summary>
		/// <param name="cell">the cell containing the XRefs</param>
		/// <param name="paragraphNbr">the paragraph index to read</param>
		/// <param name="scanner">the scanner to use to get the refs</param>
		/// <param name="xrefsValid">true if the xref is valid, false otherwise</param>
		/// <returns>the list of numerical verse refs (not including the current ref)</returns>
		private static List<VerseRef> GetCellReferences(CLCell cell, int paragraphNbr, ScriptureRefScanner scanner,
			ref bool xrefsValid)
		{
			// A cell already flagged in PostProcessParagraph is not parsed again.
			if (cell.HasError)
			{
				xrefsValid = false;
				return null;
			}

			// Returns null whenever xrefsValid is cleared, so callers must test the flag before
			// using the list.
			List<VerseRef> scrRefs = null;
			ReferenceError scanError;
			var newScrRefs = scanner.GetScrRefListFromRef(cell.Paragraphs[paragraphNbr].ToString(), out scanError);
			if (scanError == null)
				scrRefs = newScrRefs;
			else
				xrefsValid = false;
			return scrRefs;
		}

		/// <summary>
		/// Get the CLLink object for the given verseRef.
		/// </summary>
		/// <param name="verseRef"></param>
		/// <returns></returns>
		private static CLLink GetVerseRef(VerseRef verseRef)
		{
			CLLink link = new CLLink();
			link.Reference = verseRef.ToString();
			// The link target and the shown text are the same string.
			link.LinkText = verseRef.ToString();
			return link;
		}
	}

	/// <summary>
	/// Thrown while building rows. ScrTextName identifies the project whose reference settings were
	/// not reviewed.
	/// </summary>
	[Serializable]
	public class SettingsHaveNotBeenReviewedException : InvalidOperationException
	{
		public readonly string ScrTextName;
		public SettingsHaveNotBeenReviewedException(string scrTextName) : base("Settings have not been reviewed")
		{
			ScrTextName = scrTextName;
		}
	}
}
