using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using NetLoc;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>
	/// An abstract base class for the different checklist data types.
	/// </summary>
	abstract class CLDataSource
	{
		protected readonly ChecklistType ctype;
		public readonly ScrText scrText;
		protected Dictionary<string, string> InitializationValueMap { get; set; }
		protected bool ShowReferencedVerseText { get; set; }
		protected virtual bool HighScoresOnly => false;
		protected virtual bool MergeVerses => false;
		/// <summary>
		/// Static, so every data source reads the same list. BuildRows fills it from the base text
		/// before any column gathers cells, and the next BuildRows call replaces it.
		/// </summary>
		protected static List<VerseRef> SelectedBookList { get; set; }
		/// <summary>
		/// Maximum number of rows kept when only high scores are listed.
		/// </summary>
		const int reportCount = 100;

		protected abstract List<CLParagraphTokens> GetTokensForBook(VerseRef vref);

		protected CLDataSource(ScrText scrText, ChecklistType checklistType)
		{
			this.scrText = scrText;
			ctype = checklistType;
			InitializationValueMap = new Dictionary<string, string>();
		}

		public static bool BuildRows(CLData checklist, VerseRef firstVerseRef, VerseRef lastVerseRef,
			Dictionary<string, string> initializationValueMap, bool showReferencedVerseText, bool hideMatches)
		{
			List<CLDataSource> columns = checklist.ScrTexts.Select(scr =>
			{
				// This creates a data source for each column, in the order given by checklist.baseScrText and checklist.comparativeTexts. 
				// We rely on the order later when assigning the resulting comparison data to the cells of the row.
				// Note: CreateDataSource never returns null; it throws for an unknown checklist type.
				CLDataSource column = CreateDataSource(scr, checklist.CheckListType);
				// InitForColumn runs before the map and flag below are assigned, so inside it
				// InitializationValueMap is still the empty map made by the constructor.
				column.InitForColumn();
				column.InitializationValueMap = initializationValueMap;
				column.ShowReferencedVerseText = showReferencedVerseText;
				return column;
			}).ToList();

			// The first text is the base column, so an empty ScrTexts list fails here. Only the
			// base source is validated before building; if it is invalid, false is returned and
			// checklist.Rows is left unchanged.
			CLDataSource baseDataSource = columns[0];
			baseDataSource.ValidateSourceSettings();
			if (!baseDataSource.IsSourceValid)
			{
				return false;
			}
			var baseScrText = checklist.ScrTexts[0];
			// Default references fall back to the base text's first and last verse, but only to
			// choose the books. Each column is still given the original references below.
			var firstRef = !firstVerseRef.IsDefault ? firstVerseRef : baseScrText.FirstVerseRef();
			var lastRef = !lastVerseRef.IsDefault ? lastVerseRef : baseScrText.LastVerseRef();
			// Books come from the base text's present books, filtered by book number only. Every
			// column scans this same list.
			SelectedBookList = baseDataSource.SelectedBooks(baseScrText, firstRef, lastRef).ToList();
			var cellsForAllColumns = columns.Select(dataSource =>
			{
				// Cancellation is checked once per column, before that column's cells are
				// gathered.
				PtxUtils.Progress.Progress.Mgr.EndProgressIfCancelled();
				// An invalid column yields an empty list but keeps its position, so the list order
				// still matches checklist.ScrTexts.
				return dataSource.GetCells(firstVerseRef, lastVerseRef, SelectedBookList); 
			}).ToList();

			if (baseDataSource.MergeVerses)
			{
				checklist.Rows = new CLRowsBuilder().BuildRowsMergingCells(cellsForAllColumns);
			}
			else
			{
				checklist.Rows = new CLRowsBuilder().BuildRows(cellsForAllColumns);
			}
			// ExcludedCount counts only the matched rows removed below, so it starts at zero on
			// each build.
			checklist.ExcludedCount = 0;

			if (columns.Count > 1)
			{
				var comparisonColumns = columns.Skip(1).ToList();
				// Walks backward so RemoveAt does not shift rows that have not been visited yet.
				for (int i = checklist.Rows.Count - 1; i >= 0; i--)
				{
					// If there is no checklist.baseScrText, then we just want to present the other data (as in chapter/verse number mismatches).
					if (checklist.NoDifferenceHighlighting)
					{
						checklist.Rows[i].IsMatch = true;
					}
					else if (baseDataSource.HasSameValue(checklist.Rows[i], comparisonColumns))
					{
						if (hideMatches)
						{
							checklist.Rows.RemoveAt(i);
							checklist.ExcludedCount++;
						}
						else
						{
							checklist.Rows[i].IsMatch = true;
						}
					}
				}
			}
			else
			{
				// With a single text there is nothing to compare, so every row counts as a match
				// and hideMatches removes none.
				for (int i = 0; i < checklist.Rows.Count; i++)
				{
					checklist.Rows[i].IsMatch = true;
				}
			}

			// Runs after matching and removal and before scoring, so it sees only the rows that
			// remain.
			baseDataSource.PostProcessRows(checklist);

			if (!baseDataSource.HighScoresOnly)
				return true;

			// The warning does not stop the work; rows are still scored and trimmed.
			if (baseDataSource.IsSecondTextMissing(checklist.Rows))
				Alert.Show(Localizer.Str("CLDataSource_1",
						   "Unable to sort relative to a second text because a second text was not provided.\nClick on Comparative Texts to select more texts."),
						   Localizer.Str("CLDataSource_2", "Paratext"), AlertButtons.Ok, AlertLevel.Warning, AlertDefaultButton.Button1, false);

			checklist.Rows.ForEach(baseDataSource.SetRowScore);
			// Ascending order keeps the 100 lowest scores. With the default SetRowScore every row
			// scores 1, and OrderBy is stable, so the first 100 rows in their current order
			// remain.
			checklist.Rows = checklist.Rows.OrderBy(row => row.Score).Take(reportCount).ToList();
			return true;
		}

		/// <summary>
		/// Generate the list of cells for a specified verse range, using the selected checklist for the texts specified.
		/// 'selectedBooks' contains a list of specified books when one checklist needs to achieve results
		/// for more than one book. (As in the case of chapter/verse mismatches.).
		/// </summary>
		List<CLCell> GetCells(VerseRef startRef, VerseRef endRef, IEnumerable<VerseRef> selectedBooks)
		{
			List<CLCell> cells = new List<CLCell>();
			// Each column validates itself; an invalid one contributes no cells.
			ValidateSourceSettings();
			if (!IsSourceValid)
				return cells;

			// Here default references fall back to this column's own text, which may differ from
			// the base text.
			var firstRef = !startRef.IsDefault ? startRef : scrText.FirstVerseRef();
			var lastRef = !endRef.IsDefault ? endRef : scrText.LastVerseRef();

			if (firstRef.ChapterNum == 1 && firstRef.VerseNum == 1)  // There are events we need to capture in the 'mid-zero' verse. 
				firstRef.VerseNum = 0;   // There are events we need to capture in the 'mid-zero' verse. 

			foreach (var vref in selectedBooks) // scan each book individually
				GetCellsForBook(cells, vref, firstRef, lastRef);

			return cells;
		}

		/// <summary>
		/// Validate this data source data checklist loaded. If not, the base class won't do anything.
		/// </summary>
		protected virtual bool IsSourceValid => true;

		/// <summary>
		/// Return the books (VerseRef not including the verse number) that we should search to find IsSearchHit.
		/// </summary>
		IEnumerable<VerseRef> SelectedBooks(ScrText baseScrText, VerseRef startRef, VerseRef endRef)
		{
			foreach (var bookNum in baseScrText.Settings.BooksPresentSet.SelectedBookNumbers)
			{
				// Only book numbers are compared here; chapter and verse limits are applied later
				// by ReferenceInRange.
				if (bookNum < startRef.BookNum || bookNum > endRef.BookNum)
					continue;
				// Each book is represented by its chapter 1 verse 1, in this source's
				// versification.
				yield return new VerseRef(bookNum, 1, 1, scrText.Settings.Versification);
			}
		}

		/// <summary>
		/// Given all the data in a checklist find the ones that are hits, and add them to 'cells'.
		/// Note that some subclasses override this to only add one cell per range (e.g. CLSectionHeadings)
		/// while others add only one per verse (CLCrossReferences) some do only one per paragraph (CLParagraphLength)
		/// and one CLFootnotes adds one for each book/chapter/verse combination
		/// </summary>
		protected virtual void GetCellsForBook(List<CLCell> cells, VerseRef vref, VerseRef startRef, VerseRef endRef)
		{
			var paraTokens = GetTokensForBook(vref);
			// A null set means no marker filtering.
			var desiredMarkers = GetDesiredMarkers(vref.BookNum);
			foreach (var paragraphTokens in paraTokens)
			{
				// skip any records that mention an unwanted tokens, 
				// or if there is no verse reference, since we need one for a checklist.
				if (desiredMarkers != null && !desiredMarkers.Contains(paragraphTokens.Marker))
					continue;
				if (!paragraphTokens.ReferenceInRange(startRef, endRef))
					continue;

				// We have an immediate problem in that the information in paragraphTokens.Tokens is not
				// accurate for a given verse if the verse tag is in the middle of the tokens. This is due
				// to the cache updating the tags as it parses, not when it creates new tokens. We can fix
				// this by creating a new CLCell then parsing the paragraph tokens in an updating loop if this
				// is too slow, we can calculate the needed tokens when the initial data is fetched.
				var cellValue = BuildCLCell(paragraphTokens);

				// A true result folds this cell into the last cell instead of adding a new one.
				if (!AddContentToCurrentCell(cells, cellValue))
				{
					cells.Add(cellValue);
				}
				else
				{
					// merge the paragraphs and runs of the new cell into the existing one.
					var existingCell = cells.Last();
					// The first non-null error is kept, and HasError stays true once any merged
					// part has an error.
					if (existingCell.Error == null)
						existingCell.Error = cellValue.Error;
					existingCell.HasError |= cellValue.HasError;
					existingCell.MergeWithCell(cellValue);
				}
			}
		}

		/// <summary>
		/// This is used only by checklist types of FootnotesChecklist, ExcludeVerses, and MarkersChecklist
		/// (or a function that calls one of those three).
		/// It specifies the exact usfm markers used and eliminates all other things searched for in the scripture text.
		/// </summary>
		protected virtual HashSet<string> GetDesiredMarkers(int bookNum)
		{
			return null;
		}

		/// <summary>
		/// Permit fragmented results, such as with quotes, notes, cross references, etc. Merges with last cell already in cells.
		/// Note: AddContentToCurrentCell is NOT called for section heading, book titles and longVerse records because they just add each item
		/// into its own cell without merging the two items into one cell. So if you want to add a checklist type for section headings that works
		/// like footnotes, or book titles that works like OT quotes, then override AddContentToCurrentCell.
		/// </summary>
		protected virtual bool AddContentToCurrentCell(List<CLCell> cells, CLCell cellValue)
		{
			// Merges only with the immediately preceding cell. The same reference reached again
			// after a different one starts a new cell.
			return cells.Count > 0
				&& cells[cells.Count - 1].VerseRef.CompareTo(cellValue.VerseRef) == 0;
		}

		/// <summary>
		/// Initializes the current data source for the target column.
		/// This is an initialization step and most data sources do not have anything in this method.
		/// It is an override point to allow initializing the data when a data source is used.
		/// The initialization method is also called for every column and any data that is used in comparisons between the
		/// columns should be created in this method.
		/// </summary>
		protected virtual void InitForColumn()
		{
		}

		/// <summary>
		/// Method allowing initialization of data for validation of data in the column to be compared.
		/// </summary>
		protected virtual void ValidateSourceSettings()
		{
		}

		/// <summary>
		/// Set the score for rows. This is only called for data sources marked "HighScoresOnly";
		/// Subclasses that need to override this should throw an exception if not
		/// </summary>
		protected virtual void SetRowScore(CLRow row)
		{
			// Every row gets the same score, so sorting keeps the existing row order.
			row.Score = 1;
		}

		/// <summary>
		/// Last opportunity to post-process all the rows.
		/// </summary>
		protected virtual void PostProcessRows(CLData checklist)
		{
		}

		/// <summary>
		/// Return true iff HighScoresOnly is true and there wasn't a second text chosen.
		/// Subclasses that use both HighScoresOnly and comparison texts should override this method.
		/// </summary>
		protected virtual bool IsSecondTextMissing(List<CLRow> rows)
		{
			return false;
		}

		/// <summary>
		/// If a checklist is being used to search for instances in the given row that are different than other checklists,
		/// then the comparison (other than blank cells, which are already checked before calling here) is done by this method.
		/// Subclasses that use comparisons should override this method.
		/// </summary>
		protected virtual bool HasSameValue(CLRow row, List<CLDataSource> otherSources)
		{
			return false;
		}

		/// <summary>
		/// Given a verse number and an enlist source, find the verse or verses designated by the verse number and
		/// return the verse or verses text. Returns either a CLText or CLError (if the text is empty, returns a CLError).
		/// </summary>
		protected CLParagraphContents GetVerseText(VerseRef verseRef, bool onlyFirstVerse)
		{
			if (verseRef.IsDefault)
				return new CLError { Text = Localizer.Str("CLDataSource_3", "Verse not found") };
			var sb = new StringBuilder();
			var previous = verseRef;
			var previousText = default(string);
			// AllVerses expands a range or bridge into its single verses.
			foreach (var vref in verseRef.AllVerses())
			{
				// With onlyFirstVerse, once any text has been collected, " ..." stands for the
				// rest.
				if (onlyFirstVerse && (sb.Length > 0))
				{
					sb.Append(" ...");
					break;
				}
				var verseText = scrText.Parser.GetVerseTextSafe(vref);
				// Text identical to the previous verse's text is appended only once.
				if (previousText == null || previousText != verseText)
				{
					// A gap gets " ... ": after verse 3, verse 5 gets an ellipsis and verse 4 does
					// not. Because previous advances even when text is skipped, a repeated verse
					// never causes a gap on its own.
					if (sb.Length > 0 && previous.VerseNum + 1 != vref.VerseNum)
						sb.Append(" ... ");
					sb.Append(verseText.Trim());
				}
				previous = vref;
				previousText = verseText;
			}
			// Empty text is an error, except at verse 0, which yields an empty CLText.
			return sb.Length == 0 && verseRef.VerseNum != 0
				? new CLError { Text = Localizer.Str("CLDataSource_4", "No verse text") }
				: new CLText(sb.ToString());
		}

		/// <summary>
		/// Creates the cell that will hold the contents for the given reference.
		/// </summary>
		protected virtual CLCell CreateCell(VerseRef vref, string languageName, CLParagraphTokens paragraphTokens)
		{
			return new CLCell(vref, scrText.Name, scrText.GetJoinedText(vref.BookNum).Settings.LanguageID.Id);
		}

		/// <summary>
		/// Gives subclasses a chance to adjust a paragraph once it has been built.
		/// </summary>
		protected virtual void PostProcessParagraph(CLCell owningCell, VerseRef verseRef, CLParagraph paragraph)
		{
		}

		/// <summary>
		/// Builds a cell holding one paragraph made from the given tokens.
		/// </summary>
		CLCell BuildCLCell(CLParagraphTokens paragraphTokens)
		{
			var verseRef = paragraphTokens.DisplayedReference;
			// The reference is given this column's versification.
			verseRef.Versification = scrText.Settings.Versification;
			var languageId = scrText.GetJoinedText(verseRef.BookNum).Settings.LanguageID.Id;
			var cell = CreateCell(verseRef, languageId, paragraphTokens);
			cell.Paragraphs = new List<CLParagraph>();
			var paragraph = new CLParagraph();
			cell.Paragraphs.Add(paragraph);
			// The same state object is read below through its UsfmParserState view.
			var state = new ScrParserState(scrText, verseRef);
			UsfmParserState parserState = state;
			bool textFound = false;
			for (int i = 0; i < paragraphTokens.Tokens.Count; i++)
			{
				var token = paragraphTokens.Tokens[i];
				// The state is updated before the token is examined, so ParaTag and CharTag
				// describe the current token.
				state.UpdateState(paragraphTokens.Tokens, i, false);
				// Verses lists keep only the markers of verse-text paragraphs. Long and short
				// verse lists and long sentence lists ignore paragraph markers. All other types
				// take every paragraph marker, with the last one winning.
				if (token.Type == UsfmTokenType.Paragraph && ctype == ChecklistType.Verses)
				{
					if (parserState.ParaTag?.TextType == ScrTextType.VerseText)
						paragraph.Marker = token.Marker;
				}
				else if (token.Type == UsfmTokenType.Paragraph && ctype != ChecklistType.RelativelyLongVerses
					&& ctype != ChecklistType.RelativelyShortVerses && ctype != ChecklistType.LongSentences)
				{
					paragraph.Marker = token.Marker;
				}
				else if (token.Type == UsfmTokenType.Text)
				{
					string marker = parserState.CharTag != null ? parserState.CharTag.Marker : "";
					// In a right-to-left text each run is prefixed with a right-to-left mark
					// (U+200F). Text outside a character style gets an empty marker.
					paragraph.Items.Add(new CLText(scrText.RightToLeft ? "\u200F" + token.Text : token.Text, marker));
					textFound = true;
				}
				else if (token.Type == UsfmTokenType.Verse)
				{
					// textFound tells the verse item whether text came before it in this
					// paragraph.
					paragraph.Items.Add(new CLVerse(scrText.Name, verseRef.Book, verseRef.Chapter, token.Data, textFound));
				}
				else if (token.Type == UsfmTokenType.Attribute && ctype == ChecklistType.CrossReferences)
				{
					// Only cross-reference lists do this. The reference attribute of a fig style
					// is shown as text with the marker "fig_ref", and an empty attribute adds
					// nothing.
					if (parserState.CharTag?.Marker == "fig")
					{
						string reference = UsfmToken.GetAttribute(token.Attributes, AttributeName.Reference);
						if (!string.IsNullOrEmpty(reference))
						{
							paragraph.Items.Add(new CLText(reference, "fig_ref"));
							textFound = true;
						}
					}
				}
			}
			// Receives the parser's reference after the last token, which can differ from the
			// cell's displayed reference.
			PostProcessParagraph(cell, parserState.VerseRef, paragraph);
			return cell;
		}

		/// <summary>
		/// Creates the data source matching the checklist type.
		/// </summary>
		static CLDataSource CreateDataSource(ScrText scrText, ChecklistType ctype)
		{
			switch (ctype)
			{
				case ChecklistType.Verses:
					return new CLVersesDataSource(scrText, ctype);
				case ChecklistType.SectionHeadings:
					return new CLSectionHeadingsDataSource(scrText, ctype);
				case ChecklistType.BookTitles:
					return new CLBookTitlesDataSource(scrText, ctype);
				case ChecklistType.Footnotes:
					return new CLFootnotesDataSource(scrText, ctype);
				case ChecklistType.Markers:
					return new CLMarkersDataSource(scrText, ctype);
				case ChecklistType.RelativelyLongVerses:
					return new CLRelativelyLongVersesDataSource(scrText, ctype);
				case ChecklistType.RelativelyShortVerses:
					return new CLRelativelyShortVersesDataSource(scrText, ctype);
				case ChecklistType.LongSentences:
					return new CLLongSentencesDataSource(scrText, ctype);
				case ChecklistType.LongParagraphs:
					return new CLLongParagraphsDataSource(scrText, ctype);
				case ChecklistType.QuotationDifferences:
					return new CLQuoteDiffsDataSource(scrText, ctype);
				case ChecklistType.Punctuation:
					return new CLPunctuationDataSource(scrText, ctype);
				case ChecklistType.CrossReferences:
					return new CLCrossReferencesDataSource(scrText, ctype);
				case ChecklistType.Words:
					return new CLTermDataSource(scrText, ctype);
				default:
					throw new InvalidOperationException("Unknown checklist type: " + ctype);
			}
		}
	}

}
