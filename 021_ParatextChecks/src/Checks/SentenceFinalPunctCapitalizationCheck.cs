/*
 * Reports places where word-final punctuation is followed, after any further punctuation, by a
 * lowercase letter before any uppercase letter or digit. GetReferencesInternal feeds tokens to
 * ProcessSentenceFinalPunct, which sorts each character of interest into an ordered list of
 * entries: punctuation, lowercase, non-lowercase and digit. FinalizeResult pairs each punctuation
 * entry with the first later letter or digit in that list, then clears the list. Verse text and
 * note or figure text use separate processors, so punctuation in one is never paired with a letter
 * in the other. Run reports each item found that the user has not marked valid in the inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Checks.CMS;
using NetLoc;
using Paratext.Data.Find;
using Paratext.Data.Languages;
using UnicodeHelper;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Text occurring after paragraph-final punctuation should be capitalized.
	/// </summary>
	public class SentenceFinalPunctCapitalizationCheck : ScriptureInventoryBase
	{
		/// <summary>
		/// Parameter names under which the inventory stores the items the user marked valid or
		/// invalid; the two overrides below return them.
		/// </summary>
		public const string validItemsParameter = "ValidSentenceFinalPunctCapitalization";
		public const string invalidItemsParameter = "InvalidSentenceFinalPunctCapitalization";

		#region Overrides of CheckBase<TextTokenSubstring>

		public override PtxUtils.Enum<CheckType> Type
		{
			get { return CheckType.SentenceFinalCapitalization; }
		}

		public override CheckDataFormat NeededFormat
		{
			get { return CheckDataFormat.TextTokens; }
		}

		public override string CheckMarkSettingsKey
		{
			get { return ""; }
		}

		public override string GetLocalizedCheckName(ChecksDataSource source)
		{
			// ShowCombinations also switches GetReferencesInternal into the mode that groups
			// punctuation sequences, so the name matches what the inventory lists.
			if (source != null && source.ShowCombinations)
				return Localizer.Str("SentenceFinalPunctCapitalizationCheck_1", "Punctuation followed by lowercase letter (sequences)");

			return Localizer.Str("SentenceFinalPunctCapitalizationCheck_2", "Punctuation followed by lowercase letter");
		}

		public override string LocalizedSetupCommand
		{
			get { return Localizer.Str("SentenceFinalPunctCapitalizationCheck_3", "'Tools > Checking inventories > Punctuation followed by lowercase'"); }
		}

		public override void Initialize(ChecksDataSource source)
		{
			base.Initialize(source);
			// Seeds the Abbreviations and ValidPunctuation parameters with the defaults from
			// InventoryOptions; ProcessSentenceFinalPunct reads Abbreviations later.
			source.SetDefaultParameterValues(InventoryOptions);
		}

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			// An empty key collects every occurrence. IsValid then drops those the user accepted,
			// and each remaining one is reported with its text wrapped in ||.
			List<TextTokenSubstring> capTTS = GetReferences(source.TextTokens, "");
			string errorMsg = Localizer.Str("SentenceFinalPunctCapitalizationCheck_4", "Missing capital after sentence final punctuation: {0}");
			foreach (TextTokenSubstring tts in capTTS)
			{
				if (IsValid(tts))
					continue;
				recordError.RecordError(tts.Token, tts.Offset, tts.Length, Type, string.Format(errorMsg, "||" + tts.InventoryText + "||"),
					MessageId.FinalPuncSent_CapitalMissingAfterSent, VerseListItemType.Context);
			}

		}
		#endregion

		#region Overrides of ScriptureInventoryBase

		/// <summary>
		/// The list of options available when customizing the inventory.
		/// </summary>
		public override List<CMSOption> InventoryOptions
		{
			get
			{
				List<CMSOption> options = new List<CMSOption>();
				// The abbreviation list is stored as one parameter string, which
				// ProcessSentenceFinalPunct splits on single spaces.
				CMSOption abbreviationsOption = new CMSOption("Abbreviations", Localizer.Str("SentenceFinalPunctCapitalizationCheck_5", "Abbreviations"),
					Localizer.Str("SentenceFinalPunctCapitalizationCheck_6", "Enter a list of abbreviations---these will prevent the check complaining about lower case letters after abbreviation. Each abbreviation in the list must end with a period."), "");
				abbreviationsOption.AllowAutoCorrect = true;
				options.Add(abbreviationsOption);

				// Hidden option whose default lists period, exclamation mark and question mark,
				// each followed by an underscore and separated by spaces.
				CMSOption punctOption = new CMSOption("ValidPunctuation", "Punctuation that comes at the end of a word.",
					"Punctuation should have an underscore after the punctuation character, with spaces between the punctuation/underscore combo",
					"._ !_ ?_");
				punctOption.Hide = true;
				options.Add(punctOption);
				
				return options;
			}
		}

		protected override string ValidItemsParameterName
		{
			get { return validItemsParameter; }
		}

		protected override string InvalidItemsParameterName
		{
			get { return invalidItemsParameter; }
		}

		/// <summary>
		/// This is used when the inventory is saved to the project.
		/// </summary>
		public override string CheckName
		{
			get { return "No Capital after Punctuation"; }
		}

		/// <summary>
		/// This is used for spelling inventory.
		/// </summary>
		public override string InventoryColumnHeader
		{
			get { return Localizer.Str("SentenceFinalPunctCapitalizationCheck_9", "Punctuation"); }
		}

		/// <summary>
		/// Override this to collect the references corresponding to the specific token or multigraph.
		/// This is only called if the desiredKey is non-empty.
		/// </summary>
		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			// Two processors keep separate entry lists, one for main text and one for notes and
			// figures.
			bool isAdvanced = checksDataSource.ShowCombinations;
			var capProcess = new ProcessSentenceFinalPunct(checksDataSource, isAdvanced);
			var noteCapProcessor = new ProcessSentenceFinalPunct(checksDataSource, isAdvanced);
			var result = new List<TextTokenSubstring>();
			foreach (var tok in tokens)
			{
				// A new note start first flushes the previous note, so punctuation ending one note
				// is not compared with the start of the next.
				if (tok.TextType == TextType.Note || tok.TextType == TextType.Figure)
				{
					if (tok.IsNoteStart)
						noteCapProcessor.FinalizeResult(desiredKey, result);
					noteCapProcessor.ProcessToken(tok);
				}
				// Any main-text token flushes pending note entries, closing the note where verse
				// text resumes. Verse and chapter numbers are processed too, so their digits stop
				// the search: "word. \v 12 and" gives a digit after the period and no error.
				if (tok.TextType == TextType.VerseText || tok.TextType == TextType.ChapterNumber || tok.TextType == TextType.VerseNumber)
				{
					noteCapProcessor.FinalizeResult(desiredKey, result);
					capProcess.ProcessToken(tok);
				}
			}
			// Both lists are flushed at the end; punctuation with no later letter or digit in its
			// own list is never reported.
			noteCapProcessor.FinalizeResult(desiredKey, result);
			capProcess.FinalizeResult(desiredKey, result);
			return result;
		}
		#endregion

		#region SentenceFinalPunctToken nested class
		/// <summary>
		/// One classified entry: its kind and the span of token text it covers, which becomes the
		/// reported reference.
		/// </summary>
		private class SentenceFinalPunctToken
		{
			public SentenceFinalPunctTokenType TokenType;
			public TextTokenSubstring Tts;

			public SentenceFinalPunctToken(SentenceFinalPunctTokenType tokenType, TextTokenSubstring tts)
			{
				TokenType = tokenType;
				Tts = tts;
			}

			public override string ToString()
			{
				return Tts.Text;
			}
		}
		#endregion

		#region Nested ProcessSentenceFinalPunct class
		/// <summary>
		/// nonLowerCaseLetter covers uppercase letters and uppercase multigraphs.
		/// </summary>
		private enum SentenceFinalPunctTokenType
		{
			punctuation,
			lowerCaseLetter,
			nonLowerCaseLetter,
			digit
		}

		/// <summary>
		/// Keeps its entries across calls to ProcessToken until FinalizeResult evaluates and clears
		/// them, so punctuation at the end of one token can be linked to a letter in a later token.
		/// </summary>
		private class ProcessSentenceFinalPunct
		{
			private readonly List<UCodepoint> glottalStops = new List<UCodepoint>();
			private readonly CharacterCategorizer categorizer;
			private readonly LanguageCharacters characters;
			private readonly string[] abbreviations;
			private readonly List<SentenceFinalPunctToken> sentenceFinalPuncts = new List<SentenceFinalPunctToken>();
			private readonly List<char> wordFinalPuncts;
			private readonly bool isAdvanced;

			public ProcessSentenceFinalPunct(ChecksDataSource checksDataSource, bool isAdvanced)
			{
				// When the language lists these apostrophe-like marks as caseless letters they get
				// no entry, so a word that starts with one is judged by the letter after it.
				if (checksDataSource.LanguageCharacters.NoCaseLetters.Contains('ꞌ'))
					glottalStops.Add('ꞌ');
				if (checksDataSource.LanguageCharacters.NoCaseLetters.Contains('ʼ'))
					glottalStops.Add('ʼ');
				categorizer = checksDataSource.CharacterCategorizer;
				characters = checksDataSource.LanguageCharacters;
				// Splitting on single spaces gives empty entries wherever spaces repeat;
				// RemoveAbbreviations skips them.
				abbreviations = checksDataSource.GetParameterValue("Abbreviations").Split(' ');
				// The word-final punctuation set comes from ParagraphFinalPunctuationCheck.
				wordFinalPuncts = ParagraphFinalPunctuationCheck.ValidFinalPunctuation(checksDataSource);
				this.isAdvanced = isAdvanced;
			}

			public void ProcessToken(ITextToken tok)
			{
				// Abbreviation removal keeps the text length unchanged, so positions found here
				// still map into tok.Text.
				UString tokenText = new UString(RemoveAbbreviations(tok));
				for (int i = 0; i < tokenText.Length; i++)
				{
					UCodepoint cc = tokenText[i];
					if (categorizer.IsPunctuation(cc))
					{
						// In advanced mode a run of punctuation and spaces becomes one entry.
						// Otherwise only word-final punctuation creates entries, and any other
						// punctuation is ignored.
						if (isAdvanced)
							ProcessPunctSequence(tok, tokenText, ref i);
						else if (IsWordFinalPunctuation(cc))
						{
							// -- check for word final punctuation sequences
							for (int j = i + 1; j < tokenText.Length; j++)
							{
								// For "?! x" starting at "?", i moves to "!", and the
								// one-character entry covers only that last mark; the outer loop
								// resumes after it.
								if (IsWordFinalPunctuation(tokenText[j]))
									i = j;
								else if (!UCodepoint.IsWhiteSpace(tokenText[j]))
									break; // - it was something punctuation like "," then space then word-final punct.
							}

							// -- it is a word-final punctuation
							ProcessCharacter(tok, tokenText.GetDotNetStringIndex(i), SentenceFinalPunctTokenType.punctuation);
						}
					}

					if (UCodepoint.IsDigit(cc))
						ProcessCharacter(tok, i, SentenceFinalPunctTokenType.digit);

					// Multigraphs are looked up in lowercased text so that uppercase forms also
					// match. The matched length is then taken from the original text to learn its
					// case, and i skips the rest of the multigraph's code points.
					var multigraph = characters.GetMultigraph(categorizer.ToLower(tokenText), i);
					if (multigraph != null && characters.IsCasedMultigraph(multigraph))
					{
						multigraph = tokenText.SubString(i, multigraph.Length);	// it might have been an upper case version
						SentenceFinalPunctTokenType tokenType = !characters.IsUpperMultigraph(multigraph) ? SentenceFinalPunctTokenType.lowerCaseLetter : SentenceFinalPunctTokenType.nonLowerCaseLetter;
						ProcessCharacter(tok, tokenText.GetDotNetStringIndex(i),
							tokenType, tokenText.SubString(i, multigraph.Length).CharLength);
						i += multigraph.Length - 1;
					}
					else if (categorizer.IsWordFormingCharacter(cc, true) && !glottalStops.Contains(cc))
					{
						// Word-forming characters that are neither lower nor upper case add no
						// entry, so they neither trigger nor stop the check.
						if (categorizer.IsLower(cc) || categorizer.IsUpper(cc))
						{
							SentenceFinalPunctTokenType tokenType = categorizer.IsLower(cc) ?
								SentenceFinalPunctTokenType.lowerCaseLetter : SentenceFinalPunctTokenType.nonLowerCaseLetter;
							ProcessCharacter(tok, tokenText.GetDotNetStringIndex(i), tokenType, tokenText.SubString(i, 1).CharLength);
						}
					}
				}
			}

			/// <summary>
			/// Moves i over the following punctuation and spaces, but endIndex moves only on
			/// punctuation, so trailing spaces stay out of the span. The outer loop resumes after
			/// the run. The run is kept only if it holds a word-final mark, so a lone "," adds
			/// nothing.
			/// </summary>
			private void ProcessPunctSequence(ITextToken tok, UString tokenText, ref int i)
			{
				int startIndex = i;
				int endIndex = i;
				// get the endIndex of the punct sequence
				while ((i + 1 < tokenText.Length) && (categorizer.IsPunctuationOrSpace(tokenText[i + 1])))
				{
					i++;
					if (categorizer.IsPunctuation(tokenText[i]))
						endIndex = i;
				}
				// We need the .NET string indexes; not the 32-bit extended string indexes.
				startIndex = tokenText.GetDotNetStringIndex(startIndex);
				endIndex = tokenText.GetDotNetStringIndex(endIndex);
				// set the TextTokenSubstring from start to end
				var tts = new TextTokenSubstring(tok, startIndex, endIndex - startIndex + 1);

				if (tts.InventoryText.Any(c => IsWordFinalPunctuation(c)))
				{
					SentenceFinalPunctToken sentencePunct = new SentenceFinalPunctToken(SentenceFinalPunctTokenType.punctuation, tts);
					sentenceFinalPuncts.Add(sentencePunct);
				}
			}

			private string RemoveAbbreviations(ITextToken tok)
			{
				string result = tok.Text;
				foreach (string abbr in abbreviations)
				{
					if (abbr == "")
						continue;
					// Every occurrence of the abbreviation's last character becomes a space:
					// "e.g." is replaced by "e g ", so neither period is seen as punctuation.
					string sub = abbr.Replace(abbr[abbr.Length - 1], ' ');	// Substute a space for the final period.
					result = result.Replace(abbr, sub);
				}
				return result;
			}

			private bool IsWordFinalPunctuation(UCodepoint cc)
			{
				// The code point is narrowed to a single char for the lookup in the word-final
				// list.
				return wordFinalPuncts.IndexOf((char)cc) >= 0;
			}

			/// <summary>
			/// Length is counted in .NET chars; the letter branches pass CharLength so that
			/// multigraphs are covered in full.
			/// </summary>
			private void ProcessCharacter(ITextToken tok, int i, SentenceFinalPunctTokenType tokenType, int length = 1)
			{
				TextTokenSubstring tts = new TextTokenSubstring(tok, i, length);
				SentenceFinalPunctToken sentencePunct = new SentenceFinalPunctToken(tokenType, tts);
				sentenceFinalPuncts.Add(sentencePunct);
			}

			/// <summary>
			/// An empty desiredKey accepts every hit; otherwise only entries whose inventory text
			/// equals the key are kept. Clearing afterwards means each call sees only the entries
			/// added since the previous one.
			/// </summary>
			public void FinalizeResult(string desiredKey, List<TextTokenSubstring> result)
			{
				for (int i = 0; i < sentenceFinalPuncts.Count; i++)
				{
					SentenceFinalPunctToken sentencePunct = sentenceFinalPuncts[i];

					if ((sentencePunct.TokenType == SentenceFinalPunctTokenType.punctuation) && IsLetterAfterPunctLower(i + 1))
					{
						if (desiredKey == "" || desiredKey == sentencePunct.Tts.InventoryText)
							result.Add(sentencePunct.Tts);
					}
				}

				sentenceFinalPuncts.Clear();
			}

			/// <summary>
			/// Skips further punctuation entries and lets the first letter or digit decide: ". and"
			/// gives true, while ". And" and ". 3" give false. Reaching the end of the list also
			/// gives false.
			/// </summary>
			private bool IsLetterAfterPunctLower(int index)
			{
				for (int j = index; j < sentenceFinalPuncts.Count; j++)
				{
					SentenceFinalPunctToken sentencePunct = sentenceFinalPuncts[j];

					if (sentencePunct.TokenType == SentenceFinalPunctTokenType.punctuation)
						continue;

					if (sentencePunct.TokenType == SentenceFinalPunctTokenType.lowerCaseLetter)
						return true;

					if (sentencePunct.TokenType == SentenceFinalPunctTokenType.nonLowerCaseLetter)
						return false;

					if (sentencePunct.TokenType == SentenceFinalPunctTokenType.digit)
						return false;
				}
				return false;
			}
		}
		#endregion
	}
}
