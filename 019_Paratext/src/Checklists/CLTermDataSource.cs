using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.Linguistics;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext.Checklists
{
	#region CLTermDataSource class

	/// ****************************************************************************
	/// <summary>
	/// Data source for Term checks
	/// </summary>
	/// ****************************************************************************
	internal class CLTermDataSource : CLDataSource
	{
		#region Private helper class, WordOrPhraseMatcher

		/// ****************************************************************************
		/// <summary>
		/// A matcher class for a collection of words or phrases
		/// </summary>
		/// ****************************************************************************
		class WordOrPhraseMatcher : StringMatcherBase
		{
			readonly List<string> searchStrings;

			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Create a new WordOrPhraseMatcher for a given collection of search strings
			/// </summary>
			/// --------------------------------------------------------------------------------
			public WordOrPhraseMatcher(IEnumerable<string> searchStrings)
			{
				this.searchStrings = searchStrings.ToList();
			}

			/// --------------------------------------------------------------------------------
			/// <summary>
			/// Get the search strings
			/// </summary>
			/// --------------------------------------------------------------------------------
			protected override List<string> SearchStringsInternal
			{
				get { return searchStrings; }
			}
		}
		#endregion

		#region Member Data
		public const string searchMappingKey = "searchMapping";
		public const string byMorphMappingKey = "morphMapping";
		/// <summary>
		/// Each match is wrapped as matchMarker + text + "||". For example, "lord" in "the lord
		/// said" becomes "the ||m3tchlord|| said". PostProcessParagraph later splits on "||" and
		/// turns pieces starting with matchMarkerStr into highlighted items.
		/// </summary>
		const string matchMarker = "||m3tch";
		public const string matchMarkerStr = "m3tch";
		private SearchStringMap searchStringMap;
		private StringMatcherBase matcher;
		private bool matchByMorphology;
		#endregion

		#region Constructor
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CLTermDataSource"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public CLTermDataSource(ScrText scrText, ChecklistType checklistType) : base(scrText, checklistType)
		{
		}
		#endregion

		#region Methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Retrieves verses from a book and congregates in "rows"
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override void GetCellsForBook(List<CLCell> cells,
			VerseRef vref, VerseRef startRef, VerseRef endRef)
		{
			// Setup the string to match.
			string searchStringLocName;
			InitializationValueMap.TryGetValue(searchMappingKey, out searchStringLocName);
			string matchByMorph;
			InitializationValueMap.TryGetValue(byMorphMappingKey, out matchByMorph);
			// Only the exact string "True" turns on stem matching. A missing key or any other
			// value leaves it off.
			matchByMorphology = (matchByMorph == bool.TrueString);
			searchStringMap = new SearchStringMap(searchStringLocName, null);
			var searchString = searchStringMap.GetSearchStringFor(scrText);
			var searchStrings = new List<string>();
			// Each non-empty line of the search text is one word or phrase. A null or empty text
			// gives an empty matcher, so no verse is listed.
			if (!string.IsNullOrEmpty(searchString))
				searchStrings = searchString.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

			matcher = new WordOrPhraseMatcher(searchString == null ? Enumerable.Empty<string>() : searchStrings);

			base.GetCellsForBook(cells, vref, startRef, endRef);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the tokens for the book.
		/// </summary>
		/// <param name="vref">The book.</param>
		/// <returns>A list of CLParagraphTokens.</returns>
		/// ------------------------------------------------------------------------------------
		protected override List<CLParagraphTokens> GetTokensForBook(VerseRef vref)
		{
			// Stems are used only when both the checklist option and the project's
			// MatchBasedOnStems setting are on. A null analyser means plain matching.
			LexicalAnalyser analyser = matchByMorphology && scrText.Settings.MatchBasedOnStems ?
				ParatextLexicalAnalyser.GetWhileHandlingErrors(scrText) : null;
			var state = new ScrParserState(scrText, vref);
			
			var bookText = scrText.Parser.GetBookUsfm(vref.BookNum);
			// Markers are inserted into the raw USFM before tokenizing, so they travel inside the
			// text tokens and reach the paragraph items.
			bookText = matcher.ReplaceAllMatches(
				bookText, analyser, scrText, matchByMorphology, (fullText, matchedText, ind) =>
					{
						return matchMarker + matchedText + "||";
					}, false);
			var toks = UsfmToken.Tokenize(scrText, vref.BookNum, bookText, false);
			var list = new List<CLParagraphTokens>(); 
			CLParagraphTokens tokens = null;
			VerseRef? chapterStart = null;
			for (int i = 0; i < toks.Count; i++)
			{
				state.UpdateState(toks, i, false);
				if (state.IsVerseText)
				{
					// chapterStart holds the reference of the verse being collected. When the
					// parser moves to another verse, a new token group starts.
					if (chapterStart.HasValue && !state.VerseRef.Equals(chapterStart.Value))
					{
						chapterStart = null;
						tokens = null;
					}
					if (!chapterStart.HasValue)
						chapterStart = state.VerseRef.Clone();
					AddVerseTextToken(state, toks[i], ref tokens);

					// If the token contains our special match marker, then we need to identify this token so we can highlight it,
					// but we don't want to add the same verse (tokens) twice, as would happen if a match appears twice in the same
					// verse
					if (toks[i].Text != null && toks[i].Text.Contains(matchMarker)
						&& (list.Count == 0 || list[list.Count - 1] != tokens))
					{
						// The group is added by reference, so verse text tokens appended after
						// this point still appear in the listed verse.
						list.Add(tokens);
					}
				}
			}
			return list;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Determines whether the cells within a row have the same value.
		/// Terms will override this and return true if the word list has something that needs
		/// to be marked for reviewer's attention.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="otherSources">The other data sources that make up the complete
		/// set of data for the book.</param>
		/// <returns><c>true</c> if all cells have the same value; otherwise, <c>false</c>.</returns>
		/// ------------------------------------------------------------------------------------
		protected override bool HasSameValue(CLRow row, List<CLDataSource> otherSources)
		{
			//this is counting highlighting tokens
			int count = -1;
			// Counts the highlighted items in each cell. The result is true only when every cell
			// has the same count: 2 and 2 match, but 2 and 1 do not. A row with zero or one cell
			// is always true.
			foreach (var cellCount in row.Cells.Select(cell => cell.Paragraphs.SelectMany(p => p.Items).Count(r =>
				r is CLText &&
				((CLText) r).Marker == matchMarkerStr)))
			{
				if (count == -1)
					count = cellCount;
				else if (count != cellCount)
					return false;
			}
			return true;
		}

		protected override void PostProcessParagraph(CLCell owningCell, VerseRef verseRef, CLParagraph paragraph)
		{
			// Walks backwards so that items inserted after index i are never visited again.
			for (int i = paragraph.Items.Count - 1; i >= 0; i--)
			{
				var paraItem = paragraph.Items[i] as CLText;
				if (paraItem != null)
				{
					var text = paraItem.Text;
					int matchIndex;
					bool insertedTokens = false;
					// Each pass splits from the last marker and inserts at i + 1, so earlier
					// pieces land before later ones and the order is kept. For example, "a
					// ||m3tchx|| b ||m3tchy|| c" becomes "a ", x (marked), " b ", y (marked), "
					// c".
					while (text.Length > 0 && (matchIndex = text.LastIndexOf(matchMarker)) != -1)
					{
						insertedTokens = true;
						// Found a manual marker that indicates highlighting.  Replace with the actual marker
						var textToModify = text.Substring(matchIndex);
						var tokensFromString = textToModify.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
						List<CLText> textTokens = new List<CLText>();
						foreach (var tf in tokensFromString)
						{
							if (tf.StartsWith(matchMarkerStr, StringComparison.Ordinal))
							{
								textTokens.Add(new CLText(tf.Substring(matchMarkerStr.Length), matchMarkerStr)); // Remove the marker prefix
							}
							else
							{
								textTokens.Add(new CLText(tf));
							}
						}
						paragraph.Items.InsertRange(i + 1, textTokens);
						text = text.Substring(0, matchIndex);
					}
					if (insertedTokens)
					{
						// Leftover text before the first marker becomes its own item, and an empty
						// prefix is dropped. Only then is the original item removed.
						if (text.Length > 0)
							paragraph.Items.Insert(i+1, new CLText(text));
						paragraph.Items.RemoveAt(i); 
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Adds the verse text (token) to the specified verse tokens,
		/// creating a new paragraph tokens instance when necessary (i.e., when verseTokens is null).
		/// </summary>
		/// <param name="state">State for all books from scripture text.</param>
		/// <param name="tokenToAdd">The usfm token containing the verse text to add.</param>
		/// <param name="verseTokens">The paragraph tokens instance to which to add the specified
		/// usfm token. A new one will be created and assigned to this variable if necessary.</param>
		private static void AddVerseTextToken(ScrParserState state, UsfmToken tokenToAdd,
			ref CLParagraphTokens verseTokens)
		{
			if (verseTokens == null)
			{
				// A group takes the paragraph marker of its first token, or a localized "No para"
				// label when there is no paragraph.
				verseTokens = new CLParagraphTokens(
					new VerseRef(state.VerseRef), state.ParaTag != null ? state.ParaTag.Marker : Localizer.Str("CLTermDataSource_1", "No para"));
			}

			verseTokens.Tokens.Add(tokenToAdd);
		}
	}

	#endregion

}
