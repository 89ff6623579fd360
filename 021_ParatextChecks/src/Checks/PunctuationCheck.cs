/*
 * Builds a punctuation inventory from text tokens and reports the punctuation that the inventory
 * marks invalid. GetReferencesInternal streams tokens into two ProcessPunctuationTokens buffers,
 * one for note text and one for everything else. Each buffer collects punctuation, whitespace and
 * digit markers until a letter, a digit or a structural boundary flushes it into
 * TextTokenSubstring results keyed by an InventoryText pattern. The ShowCombinations setting
 * chooses between basic mode, with one entry per punctuation mark, and advanced mode, with one
 * entry per whole sequence. Run first runs the paragraph-final punctuation check, then records
 * each invalid entry as a single-mark error or a combination error. Initialize must run before Run
 * or GetReferencesInternal, since it sets the categorizer and the inner check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using UnicodeHelper;

namespace Paratext.Checks.Checks
{
	public class PunctuationCheck : ScriptureInventoryBase
	{
		public const string validItemsParameter = "ValidPunctuation";
		public const string invalidItemsParameter = "InvalidPunctuation";

		private CharacterCategorizer characterCategorizer;
		private ParagraphFinalPunctuationCheck paragraphFinalPunctuationCheck;
		/// <summary>
		/// lastToken and maxAllowedGlossaryEntrySeparators hold the running state of
		/// IsGlossaryEntrySeparator. They persist across calls and reset only when a different
		/// token is seen.
		/// </summary>
		private ITextToken lastToken;
		private int maxAllowedGlossaryEntrySeparators;

		/// <summary>
		/// Set by GetQuotationCategorizer. It is true when the quotation settings load; otherwise
		/// it takes the settings exception's QuotesNotInUse value. SetupComplete requires it.
		/// </summary>
		public bool QuotationSetupComplete { get; private set; }

		public bool ShowWhitespaceBetweenQuotes
		{
			// Reads false when no data source is set. The setter dereferences the data source
			// directly, so it needs Initialize to have run first.
			get { return checksDataSource?.ScrText.Settings.PunctuationShowWhitespaceBetweenQuotes ?? false; }
			set { checksDataSource.ScrText.Settings.PunctuationShowWhitespaceBetweenQuotes = value; }
		}

		enum PunctuationTokenType
		{
			whitespace,
			punctuation,
			number
		};

		/// <summary>
		/// One buffered item of a punctuation run. Only punctuation items carry a substring;
		/// whitespace and number items have a null Tts.
		/// </summary>
		private sealed class PunctuationToken
		{
			public readonly PunctuationTokenType TokenType;
			public readonly TextTokenSubstring Tts;
			public readonly bool IsInitial;
			public readonly bool IsFinal;

			public PunctuationToken(PunctuationTokenType tokenType, TextTokenSubstring tts, bool isInitial, bool isFinal)
			{
				TokenType = tokenType;
				Tts = tts;
				IsInitial = isInitial;
				IsFinal = isFinal;
			}

			public bool IsPunctuation
			{
				get { return TokenType == PunctuationTokenType.punctuation; }
			}

			/// <summary>
			/// Renders the item into an InventoryText pattern: whitespace as '_', a number as
			/// nothing, and punctuation as its own character. For example, whitespace, comma,
			/// whitespace renders as "_,_".
			/// </summary>
			public override string ToString()
			{
				if (TokenType == PunctuationTokenType.whitespace)
					return "_";

				if (TokenType == PunctuationTokenType.number)
					return "";

				return Tts.Text;
			}
		}

		/// <summary>
		/// Buffers the marks of one token stream between flushes. puncts holds the current run and
		/// is cleared after every FinalizeResult. finalizedWithNumber remembers whether the last
		/// flush ended on a digit, so that a lone mark between digits can be dropped.
		/// </summary>
		private class ProcessPunctuationTokens
		{
			private readonly List<PunctuationToken> puncts = new List<PunctuationToken>();
			private readonly CharacterCategorizer categorizer;
			private readonly QuotationMarkInfo quotationCategorizer;
			private readonly bool isAdvanced;
			private readonly bool showWhitespaceBetweenQuotes;

			private bool finalizedWithNumber;

			public ProcessPunctuationTokens(CharacterCategorizer categorizer,
				QuotationMarkInfo quotationCategorizer,
				bool isAdvanced, bool showWhitespaceBetweenQuotes)
			{
				this.categorizer = categorizer;
				this.quotationCategorizer = quotationCategorizer;
				this.isAdvanced = isAdvanced;
				this.showWhitespaceBetweenQuotes = showWhitespaceBetweenQuotes;
			}

			/// <summary>
			/// Paragraph, cell, figure, chapter and verse boundaries flush the run with a trailing
			/// whitespace marker. A note start only adds whitespace and does not flush. Chapter and
			/// verse numbers contribute no characters.
			/// </summary>
			public void ProcessToken(ITextToken tok, string desiredKey, List<TextTokenSubstring> result)
			{
				if (tok.IsParagraphStart || tok.IsCellStart ||
						tok.StyleName == "fig" ||
						tok.TextType == TextType.ChapterNumber ||
						tok.TextType == TextType.VerseNumber)
				{
					FinalizeResult(desiredKey, result, true);
				}

				if (tok.IsParagraphStart || tok.IsNoteStart || tok.IsCellStart ||
						tok.StyleName == "fig" ||
						tok.TextType == TextType.ChapterNumber ||
						tok.TextType == TextType.VerseNumber)
				{
					// Starting the next run with whitespace gives leading punctuation a '_'
					// prefix. For example, a paragraph opening with "(" followed by a letter
					// yields "_(".
					ProcessWhitespaceOrParagraph();
				}

				if (tok.TextType == TextType.ChapterNumber ||
						tok.TextType == TextType.VerseNumber)
				{
					return;
				}

				for (int i = 0; i < tok.Text.Length; i++)
				{
					char c = tok.Text[i];

					// This one code point is skipped entirely; it neither breaks nor extends the
					// run.
					if (c == '\x200f')
						continue;

					// A double slash counts as a single whitespace, and both characters are
					// consumed.
					if (c == '/' && i + 1 < tok.Text.Length && tok.Text[i + 1] == '/')
					{
						ProcessWhitespaceOrParagraph(c);
						i++;
					}
					else if (categorizer.IsPunctuation(c))
					{
						ProcessPunctuation(tok, i);
					}
					else if (char.IsDigit(c))
					{
						// Trace of "1,5": '1' is buffered and flushed, which sets
						// finalizedWithNumber and clears the buffer because it holds no
						// punctuation. ',' is then buffered alone. When '5' arrives, that lone
						// comma is cleared, so a mark between digits is never inventoried.
						if (finalizedWithNumber && puncts.Count == 1 && puncts[0].TokenType == PunctuationTokenType.punctuation)
							puncts.Clear();
						else
						{
							puncts.Add(new PunctuationToken(PunctuationTokenType.number, null, false, false));
							FinalizeResult(desiredKey, result, false);
						}
					}
					else if (char.IsWhiteSpace(c))
					{
						ProcessWhitespaceOrParagraph(c);
					}
					else
					{
						// Any other character, such as a letter, ends the run without a trailing
						// whitespace marker. So in "word, next" the comma is inventoried as ",_".
						FinalizeResult(desiredKey, result, false);
					}
				}
			}

			/// <summary>
			/// Opening and closing quote marks are flagged only when the quotation settings loaded.
			/// With a null categorizer no mark is flagged, and whitespace between quotes is never
			/// collapsed.
			/// </summary>
			private void ProcessPunctuation(ITextToken tok, int i)
			{
				TextTokenSubstring tts = new TextTokenSubstring(tok, i, 1);

				bool isInitial = false;
				if (quotationCategorizer != null)
					isInitial = quotationCategorizer.IsBeginQuote(tts.Text);

				bool isFinal = false;
				if (quotationCategorizer != null)
					isFinal = quotationCategorizer.IsEndQuote(tts.Text);

				puncts.Add(new PunctuationToken(PunctuationTokenType.punctuation, tts, isInitial, isFinal));

				if (isAdvanced && showWhitespaceBetweenQuotes)
					return;

				// Whitespace between two opening quotes, or between two closing quotes, is
				// removed, so the run opening quote, space, opening quote is inventoried without
				// the '_'. Advanced mode with ShowWhitespaceBetweenQuotes turned on keeps the
				// whitespace.
				if (puncts.Count >= 3 && puncts[puncts.Count - 2].TokenType == PunctuationTokenType.whitespace
					&& puncts[puncts.Count - 3].TokenType == PunctuationTokenType.punctuation)
				{
					if ((puncts[puncts.Count - 3].IsInitial && puncts[puncts.Count - 1].IsInitial) ||
						(puncts[puncts.Count - 3].IsFinal && puncts[puncts.Count - 1].IsFinal))
					{
						puncts.RemoveAt(puncts.Count - 2);
					}
				}
			}

			public void FinalizeResult(string desiredKey, List<TextTokenSubstring> result, bool addWhitespace)
			{
				// This is computed before the empty-run check, so the digit rule in ProcessToken
				// sees it even when the run holds no punctuation.
				finalizedWithNumber = puncts.Count > 0 && puncts[puncts.Count - 1].TokenType == PunctuationTokenType.number;
				PunctuationToken firstPunctToken = null;

				// if there is no punctuation, don't process
				foreach (var p in puncts)
				{
					if (p.TokenType == PunctuationTokenType.punctuation)
					{
						firstPunctToken = p;
						break;
					}
				}

				// A run without punctuation, such as one holding only whitespace and numbers, is
				// discarded and produces no result.
				if (firstPunctToken == null)
				{
					puncts.Clear();
					return;
				}

				// The whitespace is added only when the run contains punctuation. For example, a
				// paragraph boundary right after "end." gives "._".
				if (addWhitespace)
					ProcessWhitespaceOrParagraph();

				if (isAdvanced)
					AdvancedFinalize(firstPunctToken, desiredKey, result);
				else
					BasicFinalize(desiredKey, result);

				puncts.Clear();
			}

			private void ProcessWhitespaceOrParagraph(char cc)
			{
				if (cc >= '\x2000' && cc <= '\x200B')
					return;

				ProcessWhitespaceOrParagraph();
			}

			private void ProcessWhitespaceOrParagraph()
			{
				if (puncts.Count > 0 && puncts[puncts.Count - 1].TokenType == PunctuationTokenType.whitespace)
					return;

				puncts.Add(new PunctuationToken(PunctuationTokenType.whitespace, null, false, false));
			}

			/// <summary>
			/// Concatenates the whole run into one pattern attached to the first mark's substring.
			/// For example, whitespace, comma, quote, whitespace gives the single entry "_,'_". An
			/// entry is added only if it matches desiredKey, or always when desiredKey is empty.
			/// </summary>
			private void AdvancedFinalize(PunctuationToken pTok, string desiredKey, List<TextTokenSubstring> result)
			{
				// compose the InventoryText from the punctuation and whitespace tokens
				string inventoryText = "";
				foreach (var p in puncts)
					inventoryText += p.ToString();
				pTok.Tts.InventoryText = inventoryText;
				if ((desiredKey == "") || desiredKey == pTok.Tts.InventoryText)
					result.Add(pTok.Tts);
			}

			/// <summary>
			/// Reports each mark separately, wrapped by the nearest non-punctuation item on each
			/// side. For the run whitespace, comma, quote, whitespace, the comma gives "_,_" and
			/// the quote gives "_'_". Consecutive periods stay together, so whitespace, three
			/// periods, whitespace gives one "_..._" entry.
			/// </summary>
			private void BasicFinalize(string desiredKey, List<TextTokenSubstring> result)
			{
				for (int pInd = 0; pInd < puncts.Count; pInd++)
				{
					PunctuationToken pTok = puncts[pInd];
					// another substring is created for the first punctuation character of a non-punctuation character sequence
					if (pTok.TokenType == PunctuationTokenType.punctuation)
					{
						int nextPInd = pInd;
						// for a single punctuation character sequence, the following loops do nothing
						// for a multiple punctuation character sequence, these condtions result in moving to the end of the sequence before creating the substring
						while ((puncts[pInd].ToString() == ".") && ((nextPInd + 1 < puncts.Count) && (puncts[nextPInd + 1].ToString() == ".")))
						{
							nextPInd++;
							continue;
						}

						// create the "span" prefix to be inserted before the found pattern
						string ptnInTokPrefix = PunctuationSequencePatternPrefix(pInd);

						// insert any additional characters added to create a "span" around the found pattern
						for (int ptnInd = pInd; ptnInd <= nextPInd; ptnInd++)
							ptnInTokPrefix += puncts[ptnInd].ToString();

						// create the "span" suffix to be appended after the found pattern
						ptnInTokPrefix += PunctuationSequencePatternSuffix(nextPInd);

						// update the Tts.InventoryText to be used in storing and fetching
						pTok.Tts.InventoryText = ptnInTokPrefix;
						if ((desiredKey == "") || desiredKey == pTok.Tts.InventoryText)
							result.Add(pTok.Tts);

						// update the index variable to allow looking for further Tts results
						pInd = nextPInd;
					}
				}
			}

			private string PunctuationSequencePatternPrefix(int index)
			{
				// look backwards to the next non-punctuation character in the puncts
				for (int nextInd = index - 1; nextInd >= 0; nextInd--)
					if (!puncts[nextInd].IsPunctuation)
						return puncts[nextInd].ToString();

				// all preceding token parts are punctuation
				return "";
			}

			/// <summary>
			/// The search starts at index itself, which is a punctuation item when called from
			/// BasicFinalize, so in practice it begins with the following item.
			/// </summary>
			private string PunctuationSequencePatternSuffix(int index)
			{
				// look forwards to the next non-punctuation character in the puncts
				for (int nextInd = index; nextInd < puncts.Count; nextInd++)
					if (!puncts[nextInd].IsPunctuation)
						return puncts[nextInd].ToString();

				// all following token parts are punctuation
				return "";
			}
		};

		public override Enum<CheckType> Type
		{
			get { return CheckType.Punctuation; }
		}

		public override CheckDataFormat NeededFormat
		{
			get { return CheckDataFormat.TextTokens; }
		}

		public override string CheckMarkSettingsKey
		{
			get { return "Check_Punctuation"; }
		}

		[System.Runtime.CompilerServices.MethodImpl(
		System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetLocalizedCheckName(ChecksDataSource source)
		{
			// ShowCombinations is the same flag that selects advanced mode in
			// GetReferencesInternal.
			if (source != null && source.ShowCombinations)
			{
				return NetLoc.Localizer.Str("PunctuationCheck_1", "Punctuation (sequences)");
			}

			return base.GetLocalizedCheckName(source);
		}

		public override string LocalizedSetupCommand
		{
			get
			{
				return NetLoc.Localizer.Str("PunctuationCheck_2",
					"'Tools > Checking inventories > Punctuation inventory' and 'Project > Project settings > Quotation rules'");
			}
		}

		public override void Initialize(ChecksDataSource source)
		{
			base.Initialize(source);
			characterCategorizer = checksDataSource.CharacterCategorizer;
			// Called here only to set QuotationSetupComplete; the categorizer is fetched again on
			// each reference pass.
			GetQuotationCategorizer();
			paragraphFinalPunctuationCheck = new ParagraphFinalPunctuationCheck();
			paragraphFinalPunctuationCheck.Initialize(source);
		}

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			paragraphFinalPunctuationCheck.Run(bookNum, source, recordError);

			List<TextTokenSubstring> references = GetReferences(source.TextTokens, "");
			InventoryMessage invalidPunctMessage = new InventoryMessage
				(NetLoc.Localizer.Str("PunctuationCheck_3", "Invalid or unknown punctuation: {0}"),
					MessageId.Punc_Invalid, null);
			InventoryMessage invalidComboMessage = new InventoryMessage
				(NetLoc.Localizer.Str("PunctuationCheck_4", "Invalid or unknown punctuation combination: {0}"),
					MessageId.Punc_ComboInvalid, null);

			// An entry with more than one non-'_' character is a combination. For example, "_..._"
			// has three such characters and is reported as a combination spanning the pattern's
			// length. "_,_" has one and is reported over the substring's own length.
			foreach (TextTokenSubstring tts in references.Where(ps => !IsValid(ps)))
			{
				if (tts.InventoryText.Count(c => c != '_') > 1)
				{
					// invalid combination
					recordError.RecordError(tts.Token, tts.Offset, tts.InventoryText.Length, Type,
						string.Format(invalidComboMessage.Text, "||" + tts.InventoryText + "||"),
						invalidComboMessage.Id, VerseListItemType.Error);
				}
				else
				{
					recordError.RecordError(tts.Token, tts.Offset, tts.Length, Type,
						string.Format(invalidPunctMessage.Text, "||" + tts.InventoryText + "||"),
						invalidPunctMessage.Id, VerseListItemType.Error);
				}
			}
		}

		public override bool SupportsSeparateInventories
		{
			get { return true; }
		}

		public override bool? SetVerseAndNonVerseSeparately
		{
			get
			{
				if (checksDataSource == null)
					return false;

				return checksDataSource.ScrText.Settings.PunctuationCheckSetSeparately;
			}

			set
			{
				if (checksDataSource == null)
					return;

				checksDataSource.ScrText.Settings.PunctuationCheckSetSeparately = value;
			}
		}

		public override List<CMSOption> InventoryOptions
		{
			get { return null; }
		}

		protected override string ValidItemsParameterName
		{
			get { return validItemsParameter; }
		}

		protected override string InvalidItemsParameterName
		{
			get { return invalidItemsParameter; }
		}

		public override IEnumerable<string> AlwaysValidItems
		{
			get { return checksDataSource.ScrText.CharacterCategorizer.WordMedialPunctuation; }
		}

		public override string InventoryColumnHeader
		{
			[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return NetLoc.Localizer.Str("PunctuationCheck_5", "Punctuation");
			}
		}

		public override string CheckName
		{
			get { return "Punctuation"; }
		}

		public override bool SetupComplete
		{
			get
			{
				return QuotationSetupComplete && base.SetupComplete;
			}
		}

		/// <summary>
		/// Within one token styled "w", the first entry whose pattern is "|" after '_' is trimmed
		/// is skipped as a separator, and later ones are kept. For example, with two such entries
		/// the counter goes from 1 to 0 (skipped), then to -1 (kept). Other entries in the same
		/// token do not reset the counter.
		/// </summary>
		bool IsGlossaryEntrySeparator(TextTokenSubstring ps)
		{
			if (ps.Token == null)
				return false;

			if (ps.Token.StyleName != "w")
				return false;

			if (lastToken != ps.Token)
				maxAllowedGlossaryEntrySeparators = 1;

			lastToken = ps.Token;

			if (ps.InventoryText.Trim('_') == "|")
				return --maxAllowedGlossaryEntrySeparators >= 0;

			return false;
		}

		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			// Separate processors keep note text from splitting or joining the runs of the main
			// text, because each has its own buffer.
			bool isAdvanced = checksDataSource.ShowCombinations;
			QuotationMarkInfo quotationCategorizer = GetQuotationCategorizer();
			ProcessPunctuationTokens processTextPuncts = new ProcessPunctuationTokens(characterCategorizer, quotationCategorizer,
				isAdvanced, ShowWhitespaceBetweenQuotes);
			ProcessPunctuationTokens processNotePuncts = new ProcessPunctuationTokens(characterCategorizer, quotationCategorizer,
				isAdvanced, ShowWhitespaceBetweenQuotes);
			var result = new List<TextTokenSubstring>();

			foreach (var tok in tokens)
			{
				// footnote text that matters
				if (tok.TextType == TextType.NoteText || tok.TextType == TextType.NoteChars)
				{
					// A new note flushes whatever the previous note left before its own text is
					// buffered.
					if (tok.IsNoteStart)
						processNotePuncts.FinalizeResult(desiredKey, result, true);

					processNotePuncts.ProcessToken(tok, desiredKey, result);
				}

				// when hitting the next footnote or scripture text token, check the footnote text for left-overs
				if (tok.TextType == TextType.ScriptureText || tok.TextType == TextType.Section || tok.TextType == TextType.Other ||
					tok.TextType == TextType.VerseNumber || tok.TextType == TextType.ChapterNumber)
				{
					// Any main-text, section, other, verse or chapter token ends the pending note
					// run before the main text continues.
					processNotePuncts.FinalizeResult(desiredKey, result, true);
					processTextPuncts.ProcessToken(tok, desiredKey, result);
				}
			}
			// need to check remains in buffer after processing
			processNotePuncts.FinalizeResult(desiredKey, result, true);
			processTextPuncts.FinalizeResult(desiredKey, result, true);

			// Skip TextTokenSubstring results matching glossary entry separators
			return result
				.Where(ps => !IsGlossaryEntrySeparator(ps))
				.ToList();
		}

		/// <summary>
		/// Returns null when the quote settings throw. QuotationSetupComplete then takes the
		/// exception's QuotesNotInUse value, so a project that does not use quotes still counts as
		/// set up.
		/// </summary>
		private QuotationMarkInfo GetQuotationCategorizer()
		{
			QuotationMarkInfo quotationCategorizer;
			try
			{
				quotationCategorizer = checksDataSource.ScrText.QuotationMarkInfo;
				QuotationSetupComplete = true;
			}
			catch (InvalidQuoteSettingsException e)
			{
				quotationCategorizer = null;
				QuotationSetupComplete = e.QuotesNotInUse;
			}

			return quotationCategorizer;
		}
	}
}
