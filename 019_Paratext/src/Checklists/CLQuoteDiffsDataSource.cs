using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using SIL.Scripture;
using static Paratext.Checks.QuoteMessages;

namespace Paratext.Checklists
{
	#region CLQuoteDiffsDataSource class
	/// <summary>
	/// This class is used to show the differences in quotes and quote level
	/// </summary>
	internal class CLQuoteDiffsDataSource : CLVerseCellsDataSource
	{
		#region Data members
		/// <summary>
		/// Stays false until ValidateSourceSettings runs and finds the quotation check set up.
		/// </summary>
		bool isSourceValid = false;
		QuotationCheck quotationCheck;
		ChecksDataSource checkSource;
		List<QuotationRelatedToken> topLevelQuotes;
		QuotationMarkInfo quoteInfo;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor for the data source for the given scripture text.
		/// </summary>
		/// <param name="scrText">The Scripture Text instance.</param>
		internal CLQuoteDiffsDataSource(ScrText scrText, ChecklistType checklistType) :
			base(scrText, checklistType)
		{
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Gets whether the quotation settings of the scripture text are set up for checking.
		/// </summary>
		protected override bool IsSourceValid => isSourceValid;

		/// <summary>
		/// Should scripture verses from all texts be merged together in processing?
		/// </summary>
		protected override bool MergeVerses => true;

		/// <summary>
		/// If the quote settings throw, the user is alerted and quoteInfo keeps its previous value.
		/// It may be null, and GetTokensForBook then returns no tokens.
		/// </summary>
		protected override void InitForColumn()
		{
			try
			{
				quoteInfo = scrText.QuotationMarkInfo;
			}
			catch (InvalidQuoteSettingsException exception)
			{
				Alert.Show(
					exception.Message,
					Localizer.Str("CLQuoteDiffsDataSource_1", "Paratext"));
			}
		}

		/// <summary>
		/// Validates quote marks for the scripture text.
		/// </summary>
		protected override void ValidateSourceSettings()
		{
			// The check only counts quotes here. The custom processor collects every token the
			// check traces as a top-level opener into topLevelQuotes.
			quotationCheck = new QuotationCheck();
			quotationCheck.RecordMainProblemsOnly = true;
			topLevelQuotes = new List<QuotationRelatedToken>();
			quotationCheck.MainQuotationProcessorFactory = (src, charCat,
				qtinfo, results)
				=> new QuoteDifferencesProcessor(src, charCat,
				qtinfo, results,
				topLevelQuotes);
			// checkSource is kept because GetTokensForBook has to load each chapter's text into it
			// before the counts are read.
			checkSource = new ChecksDataSource(scrText);
			quotationCheck.Initialize(checkSource);
			// The alert covers missing quote info as well as an incomplete setup. Validity depends
			// only on SetupComplete, so a source can be valid while quoteInfo is null.
			if ((quoteInfo == null) || (!quotationCheck.SetupComplete))
			{
				Alert.Show(string.Format(
					RunBasicChecks.setupNeeded,
					quotationCheck.GetLocalizedCheckName(checkSource),
					quotationCheck.LocalizedSetupCommand),
					Localizer.Str("CLQuoteDiffsDataSource_2", "Paratext"),
					AlertButtons.Ok, AlertLevel.Warning);
			}

			isSourceValid = quotationCheck.SetupComplete;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the tokens to search.
		/// </summary>
		/// <param name="vref">The verse reference indicating the book.</param>
		/// <returns>list of tokens</returns>
		/// ------------------------------------------------------------------------------------
		protected override List<CLParagraphTokens> GetTokensForBook(VerseRef vref)
		{
			vref = vref.Clone();
			// The reference is cloned and converted to this text's versification, so the caller's
			// reference is not changed and lookups use this text's own verse numbering.
			vref.ChangeVersification(scrText.Settings.Versification);
			var chapterToken = new List<CLParagraphTokens>();
			if (quoteInfo == null) return chapterToken; // Invalid quote marks

			List<CLParagraphTokens> tokens = base.GetTokensForBook(vref);
			// Loading the text runs the quotation check through the custom processor, which fills
			// topLevelQuotes for the whole book before it is counted below.
			checkSource.GetText(vref.BookNum, 0, CheckDataFormat.Plain);
			chapterToken.Capacity = tokens.Count;

			// Verse 0 starts the parser before the first verse, so text before verse 1 has a valid
			// state.
			vref.VerseNum = 0;
			var state = new ScrParserState(scrText, vref);
			// All paragraphs are joined into one list so the parser state carries across paragraph
			// breaks. The index i converts each paragraph's local positions into positions in that
			// list.
			var allTokens = new List<UsfmToken>(tokens.SelectMany(t => t.Tokens));
			int i = 0;
			foreach (CLParagraphTokens t in tokens)
			{
				ScrParserState startState = null;
				for (int tokenIndex = i; tokenIndex < i + t.Tokens.Count; tokenIndex++)
				{
					state.UpdateState(allTokens, tokenIndex, false);
					// The state after the paragraph's first token marks where the paragraph
					// starts, and the state after its last token marks where it ends.
					if (tokenIndex == i)
						startState = (ScrParserState)state.Clone();
				}

				// The length of the last token extends the end offset to cover that token's text,
				// because the end state's offset points to where that token starts.
				int lastTokenLength = t.Tokens.Last().GetLength(addSpaces: true);
				// The error message is always empty, so a cell only shows an error if one is
				// merged in from elsewhere.
				chapterToken.Add(new CLQuoteParagraphTokens(t,
					this.GetNumberQuotes(startState, state, lastTokenLength), ""));
				i += t.Tokens.Count;
			}

			return chapterToken;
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
			// A row with any error is always kept, so errors are shown even when the counts agree.
			if (cells.Exists(cell => cell.HasError))
				return false;

			// Cell i is counted with the quote marks of otherSources[i - 1], so the other sources
			// must be in the same order as cells 1 onward.
			int quoteCount = cells[0] is CLQuoteCell firstQuoteCell ? NumQuotes(firstQuoteCell, quoteInfo) : 0;
			for (int i = 1; i < cells.Count; i++)
			{
				int otherQuoteCount = cells[i] is CLQuoteCell quoteCell ? NumQuotes(quoteCell, otherSources[i - 1].scrText.QuotationMarkInfo) : 0;
				if (otherQuoteCount != quoteCount) { return false; }
			}

			return true;
		}

		/// <inheritdoc />
		protected override CLCell CreateCell(VerseRef vref, string languageName, CLParagraphTokens paragraphTokens)
		{
			var qParaTokens = (CLQuoteParagraphTokens) paragraphTokens;
			return new CLQuoteCell(vref, scrText.Name, languageName, qParaTokens.TopLevelQuoteCount, qParaTokens.LastErrorMessage);
		}

		/// <inheritdoc />
		protected override void PostProcessRows(CLData checklist)
		{
			// Cells with no quote marks from their own text get a message. Rows where no cell has
			// quote marks are set to null and removed afterwards.
			string qmiMissingMessage = Localizer.Str("CLQuoteDiffsDataSource_3", "No valid quote marks in verse");
			var checklistRows = checklist.Rows;
			for (int i = 0; i < checklistRows.Count; i++)
			{
				bool hasContentInRow = false;
				var cellsInRow = checklistRows[i].Cells;
				for (int j = 0; j < cellsInRow.Count; j++)
				{
					bool hasQuoteMarksInText = false;
					var parasInCell = cellsInRow[j].Paragraphs;
					for (int k = 0; k < parasInCell.Count; k++)
					{
						string text = parasInCell[k].ToString();
						// Each column uses the quote settings of its own text, so column j must
						// match ScrTexts[j].
						if (!string.IsNullOrEmpty(text) && HasQuotes(text, checklist.ScrTexts[j].QuotationMarkInfo))
						{
							hasQuoteMarksInText = true;
							break;
						}
					}

					if (!hasQuoteMarksInText)
						cellsInRow[j].Message = new CLCellMessage(qmiMissingMessage, "");
					else
						hasContentInRow = true;
				}

				if (!hasContentInRow)
					checklistRows[i].Cells = null;
			}

			// Remove rows where all the cells don't have any content or quote marks in them
			for (int i = checklistRows.Count; i > 0; i--)
			{
				var row = checklistRows[i - 1];
				if (row.Cells == null)
					checklistRows.RemoveAt(i - 1);
			}
		}

		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Get error message between token range,
		/// </summary>
		/// <returns>last message within verse range of paragraph cell or null</returns>
		/// --------------------------------------------------------------------------------------------
		private string GetErrorMessage(ScrParserState startState, ScrParserState endState,
			int lastTokenLength, List<TextTokenSubstring> quoteProblems)
		{
			// The last problem in the range is returned, so when a paragraph has several problems
			// only the latest one is shown.
			var tts = quoteProblems.LastOrDefault(qp =>
				IsTokenInRange(qp.Token, qp.Offset, startState, endState,
					lastTokenLength));
			return tts?.Message.Text;
		}

		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Get total quotes in the range given
		/// </summary>
		/// <returns>Number of quotes in the range</returns>
		/// --------------------------------------------------------------------------------------------
		private int GetNumberQuotes(ScrParserState startState, ScrParserState endState,
			int lastTokenLength)
		{
			var quotes = topLevelQuotes.Count(tlq =>
				IsTokenInRange(tlq.Tts.Token, tlq.Tts.Offset, startState, endState,
					lastTokenLength));
			return quotes;
		}

		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Check if token offset is in an string range to start and ending verse references
		/// </summary>
		/// <returns>true if token in range</returns>
		/// --------------------------------------------------------------------------------------------
		private bool IsTokenInRange(ITextToken token, int startOffset,
			ScrParserState startState, ScrParserState endState, int lastTokenLength)
		{
			if (!(token is ParatextTextToken textTok))
				return false;
			// A token is in range if it comes after the start position and at or before the end
			// position. The start is exclusive and the end is inclusive. Positions compare the
			// verse first, then the offset within that verse.
			if ((textTok.VerseRef.Equals(startState.VerseRef) &&
				 startOffset > startState.VerseOffset) || textTok.VerseRef > startState.VerseRef)
			{
				if ((textTok.VerseRef.Equals(endState.VerseRef) &&
					 startOffset <= endState.VerseOffset + lastTokenLength) ||
					textTok.VerseRef < endState.VerseRef)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Verify if quote information contains a specific char in and of its classifications.
		/// </summary>
		/// <returns>true if text has quotemark. false otherwise.</returns>
		private bool HasQuotes(string text, QuotationMarkInfo quoteData)
		{
			// An empty or null setting is skipped, because every string contains the empty string.
			if ((!string.IsNullOrEmpty(quoteData.Quotes.Begin) && text.Contains(quoteData.Quotes.Begin)) ||
				(!string.IsNullOrEmpty(quoteData.Quotes.AltBegin) && text.Contains(quoteData.Quotes.AltBegin)) ||
				(!string.IsNullOrEmpty(quoteData.Quotes.End) && text.Contains(quoteData.Quotes.End)) ||
				(!string.IsNullOrEmpty(quoteData.Quotes.AltEnd) && text.Contains(quoteData.Quotes.AltEnd)) ||
				(!string.IsNullOrEmpty(quoteData.Continuer.Continuer) && text.Contains(quoteData.Continuer.Continuer)) ||
				(!string.IsNullOrEmpty(quoteData.Continuer.AltContinuer) && text.Contains(quoteData.Continuer.AltContinuer)) ||
				(!string.IsNullOrEmpty(quoteData.InnerQuotes.Begin) && text.Contains(quoteData.InnerQuotes.Begin)) ||
				(!string.IsNullOrEmpty(quoteData.InnerQuotes.AltBegin) && text.Contains(quoteData.InnerQuotes.AltBegin)) ||
				(!string.IsNullOrEmpty(quoteData.InnerQuotes.End) && text.Contains(quoteData.InnerQuotes.End)) ||
				(!string.IsNullOrEmpty(quoteData.InnerQuotes.AltEnd) && text.Contains(quoteData.InnerQuotes.AltEnd)) ||
				(!string.IsNullOrEmpty(quoteData.InnerContinuer.Continuer) && text.Contains(quoteData.InnerContinuer.Continuer)) ||
				(!string.IsNullOrEmpty(quoteData.InnerContinuer.AltContinuer) && text.Contains(quoteData.InnerContinuer.AltContinuer)) ||
				(!string.IsNullOrEmpty(quoteData.InnerInnerQuotes.Begin) && text.Contains(quoteData.InnerInnerQuotes.Begin)) ||
				(!string.IsNullOrEmpty(quoteData.InnerInnerQuotes.AltBegin) && text.Contains(quoteData.InnerInnerQuotes.AltBegin)) ||
				(!string.IsNullOrEmpty(quoteData.InnerInnerQuotes.End) && text.Contains(quoteData.InnerInnerQuotes.End)) ||
				(!string.IsNullOrEmpty(quoteData.InnerInnerQuotes.AltEnd) && text.Contains(quoteData.InnerInnerQuotes.AltEnd)) ||
				(!string.IsNullOrEmpty(quoteData.InnerInnerContinuer.Continuer) && text.Contains(quoteData.InnerInnerContinuer.Continuer)) ||
				(!string.IsNullOrEmpty(quoteData.InnerInnerContinuer.AltContinuer) && text.Contains(quoteData.InnerInnerContinuer.AltContinuer)))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Get number of quotes in text.
		/// </summary>
		/// <returns>number of quote marks in sample paragraph</returns>
		private int NumQuotes(CLQuoteCell cell, QuotationMarkInfo quoteData)
		{
			int quoteCount = 0;
			string text = cell.ToString();
			for (int i = 0; i < text.Length; i++)
			{
				int matchLength;
				// At each position, outer marks are tried first, then inner, then inner-inner. If
				// two levels share a mark, it counts once, for the first level that matches.
				if (IsQuote(text.Substring(i), quoteData.Quotes.Begin, quoteData.Quotes.AltBegin,
					quoteData.Continuer.Continuer, quoteData.Continuer.AltContinuer,
					quoteData.Quotes.End, quoteData.Quotes.AltEnd, out matchLength))
				{
					// The whole matched mark is skipped, so a mark of several characters counts
					// once. The loop then adds 1, so the next check starts right after the mark.
					i += matchLength - 1;
					quoteCount++;
				}
				else if (IsQuote(text.Substring(i), quoteData.InnerQuotes.Begin,
					quoteData.InnerQuotes.AltBegin,
					quoteData.InnerContinuer.Continuer, quoteData.InnerContinuer.AltContinuer,
					quoteData.InnerQuotes.End, quoteData.InnerQuotes.AltEnd, out matchLength))
				{
					i += matchLength - 1;
					quoteCount++;
				}
				else if (IsQuote(text.Substring(i), quoteData.InnerInnerQuotes.Begin,
					quoteData.InnerInnerQuotes.AltBegin,
					quoteData.InnerInnerContinuer.Continuer, quoteData.InnerInnerContinuer.AltContinuer,
					quoteData.InnerInnerQuotes.End, quoteData.InnerInnerQuotes.AltEnd, out matchLength))
				{
					i += matchLength - 1;
					quoteCount++;
				}
			}

			return quoteCount;
		}

		/// <summary>
		/// Returns whether the specified text is a quote mark based on the specified set of
		/// quote marks.
		/// </summary>
		/// <param name="text">The specified text to check for being a quote mark. </param>
		/// <param name="opener">The specified character to check against the openers.</param>
		/// <param name="altOpener">The alternate quote open mark to check.</param>
		/// <param name="continuer">The character to check against the continuer.</param>
		/// <param name="altContinuer">The alternate quote continuing mark to check.</param>
		/// <param name="end">The character to check against the closers.</param>
		/// <param name="altEnd">The alternate quote close mark to check.</param>
		/// <param name="matchLength">length of the matching quote mark in the string</param>
		/// <returns>True is the specified text is a quote mark and false if it is not.</returns>
		private bool IsQuote(string text, string opener, string altOpener, string continuer,
			string altContinuer, string end, string altEnd, out int matchLength)
		{
			bool isQuote = false;
			matchLength = 0;
			// Openers are tried before continuers and closers. A mark that is set as both opener
			// and closer is matched as an opener.
			if (!string.IsNullOrEmpty(opener) && text.StartsWith(opener))
			{
				isQuote = true;
				matchLength = opener.Length;
			}
			else if (!string.IsNullOrEmpty(altOpener) && text.StartsWith(altOpener))

			{
				isQuote = true;
				matchLength = altOpener.Length;
			}
			else if (!string.IsNullOrEmpty(continuer) && !continuer.Equals(opener) &&
					 text.StartsWith(continuer))
			{
				isQuote = true;
				matchLength = continuer.Length;
			}
			else if (!string.IsNullOrEmpty(altContinuer) && !altContinuer.Equals(altOpener) &&
					 text.StartsWith(altContinuer))
			{
				isQuote = true;
				matchLength = altContinuer.Length;
			}
			else if (!string.IsNullOrEmpty(end) && text.StartsWith(end))
			{
				isQuote = true;
				matchLength = end.Length;
			}
			else if (!string.IsNullOrEmpty(altEnd) && text.StartsWith(altEnd))
			{
				isQuote = true;
				matchLength = altEnd.Length;
			}

			return isQuote;
		}
		#endregion
	}
	#endregion

	#region CLQuoteParagraphTokens class
	/// --------------------------------------------------------------------------------------------
	/// <summary>
	/// This is a subclass of CLParagraphTokens specific to the quote differences data source. It 
	/// contains an additional integer property that counts the number of top level quotes in
	/// this paragraph.
	/// </summary>
	/// --------------------------------------------------------------------------------------------
	class CLQuoteParagraphTokens : CLParagraphTokens
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="paraTokens">The CLParagraphTokens we want to hold additional info on</param>
		/// <param name="topLevelQuoteCount">Number of top level quotes in the paragraphs</param>
		/// <param name="errorMessage">message for paragraphs having problems</param>
		public CLQuoteParagraphTokens(CLParagraphTokens paraTokens, int topLevelQuoteCount, string errorMessage)
			: base(paraTokens.VerseRefStart, paraTokens.Marker)
		{
			// The tokens are copied into this object's own list. The paragraph's start reference
			// and marker are kept.
			Tokens.AddRange(paraTokens.Tokens);
			TopLevelQuoteCount = topLevelQuoteCount;
			LastErrorMessage = errorMessage;
		}

		/// <summary>
		/// Gets the number of top level quotes in this paragraph.
		/// </summary>
		public int TopLevelQuoteCount { get; }

		/// <summary>
		/// Gets the message for paragraphs having quote differencces.
		/// </summary>
		public string LastErrorMessage { get; }
	}
	#endregion

	#region CLQuoteCell class
	/// --------------------------------------------------------------------------------------------
	/// <summary>
	/// This is a cell specific to the Quote Error checklist. Besides the standard cell
	/// information it contains the number of top level quotes in the scripture text.
	/// </summary>
	/// --------------------------------------------------------------------------------------------
	[System.Serializable]
	public class CLQuoteCell : CLCell
	{
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CLQuoteCell"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public CLQuoteCell()
		{
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CLQuoteCell"/> class.
		/// </summary>
		/// <param name="vref">The verse reference.</param>
		/// <param name="scrTextName">Name of the Scripture text.</param>
		/// <param name="language">Name of scripture language.</param>
		/// <param name="hasQuote">Number of top level quotes in the text.</param>
		/// <param name="errorMessage">error message reported during quotation mark checking</param>
		/// ------------------------------------------------------------------------------------
		public CLQuoteCell(VerseRef vref, string scrTextName, string language, int hasQuote, string errorMessage)
			: base(vref, scrTextName, language)
		{
			// The count is only stored here. The HasSameValue check counts the marks again from
			// the cell text.
			TopLevelQuoteCount = hasQuote;
			// A null or empty message leaves the cell without an error.
			if (!string.IsNullOrEmpty(errorMessage))
				Error = new CLCellError(errorMessage, errorMessage);
		}

		/// <summary>
		/// This method takes another CLCell with the same VerseRef and
		/// ScrText and adds it's Paragraphs to this one's
		/// </summary>
		/// <param name="cell">The other CLCell</param>
		public override void MergeWithCell(CLCell cell)
		{
			// The merged cell's count replaces this one's, so after merging the count belongs to
			// the last cell merged.
			base.MergeWithCell(cell);
			if (!(cell is CLQuoteCell qCell))
				return;

			TopLevelQuoteCount = qCell.TopLevelQuoteCount;
			// An existing error is kept unless the merged cell has its own error, which then
			// replaces it.
			if (qCell.HasError)
				Error = qCell.Error;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the number of top level quotes in the scripture text.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		[System.Xml.Serialization.XmlIgnore]
		public int TopLevelQuoteCount { get; set; }
	}
	#endregion

	#region QuoteDifferencesProcessor class
	/// <summary>
	/// Passes t =&gt; true and false to the base processor, and turns its trace output into the
	/// list of quote tokens the checklist counts.
	/// </summary>
	class QuoteDifferencesProcessor : QuotationCheckProcessor
	{
		private readonly List<QuotationRelatedToken> topLevelQuotes;

		public QuoteDifferencesProcessor(ChecksDataSource source,
			CharacterCategorizer characterCategorizer,
			QuotationMarkInfo quotationCategorizer,
			List<TextTokenSubstring> problemReports,
			List<QuotationRelatedToken> topLevelQuotes) :
			base(source, characterCategorizer, quotationCategorizer,
				t => true, problemReports, false)
		{
			this.topLevelQuotes = topLevelQuotes;
		}

		protected override void PrintTrace(QuotationRelatedToken qrTok, Msg message)
		{
			// Only top-level opener traces are kept. The list belongs to the data source and is
			// counted there per paragraph.
			if (message == Msg.Trace_Opener)
				topLevelQuotes.Add(qrTok);
		}
	}
	#endregion
}
