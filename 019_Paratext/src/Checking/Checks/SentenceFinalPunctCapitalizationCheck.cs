/*
 * Finds punctuation that is followed, after any further punctuation, by a lowercase letter before
 * any uppercase letter or digit, and Run records each such punctuation substring that IsValid
 * rejects. GetReferencesInternal splits the tokens into two streams. Note and Other tokens go to
 * noteProcessor, which is flushed at each note start and whenever body text resumes. Verse,
 * section and non-verse text go to mainProcessor, which is flushed only at the end, so a sentence
 * may carry on across tokens and paragraphs. Each processor turns characters into a flat list of
 * typed entries, then FinalizeResult scans and clears that list. With ShowCombinations on, the
 * check looks at whole runs of punctuation; otherwise it looks only at word-final punctuation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using PtxUtils;
using Paratext.ToolsMenu;

namespace Paratext.Checking.Checks
{
    /// <summary>
    /// Check for sentence-final punctuation without a following capital
    /// </summary>
    public class SentenceFinalPunctCapitalizationCheck : ScriptureInventoryBase
    {
        /// <summary>
        /// Public names of the parameters that hold the valid and invalid punctuation lists.
        /// </summary>
        public const string validItemsParameter = "ValidSentenceFinalPunctCapitalization";
        public const string invalidItemsParameter = "InvalidSentenceFinalPunctCapitalization";

        public override Enum<CheckType> Type => CheckType.Capitalization;

        public override CheckDataFormat NeededFormat => CheckDataFormat.TextTokens;

        public override string CheckMarkSettingsKey => "";

        public override string GetLocalizedCheckName(ChecksDataSource source)
        {
            // ShowCombinations also puts both processors into sequence mode in
            // GetReferencesInternal, so the name matches what is reported.
            if (source != null && source.ShowCombinations)
                return Localizer.Str("Punctuation followed by lowercase letter (Sequences)");
            return Localizer.Str("Punctuation followed by lowercase letter");
        }

        public override string LocalizedSetupCommand => Localizer.Str("'Tools > Checking inventories > Punctuation followed by lowercase'");

        public override void Initialize(ChecksDataSource source)
        {
            base.Initialize(source);
            // Applies the defaults of InventoryOptions to the source before the processors read
            // the Abbreviations parameter.
            source.SetDefaultParameterValues(InventoryOptions);
        }

        public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
        {
            List<TextTokenSubstring> references = GetReferences(source.TextTokens, "");
            // The inventory text is wrapped in || marks before it is put into the message.
            string message = Localizer.Str("Missing capital after sentence final punctuation: {0}");
            foreach (TextTokenSubstring tts in references.Where(tts => !IsValid(tts.InventoryText)))
            {
                recordError.RecordError(tts.Token, tts.Offset, tts.Length, this,
                    string.Format(message, "||" + tts.InventoryText + "||"),
                    MessageId.FinalPuncSent_CapitalMissingAfterSent, VerseListItemType.Error);
            }
        }

        public override List<CMSOption> InventoryOptions
        {
            get
            {
                var options = new List<CMSOption>();
                // The list is split on single spaces in ProcessSentenceFinalPunct. Each entry's
                // last character is blanked out, which is why every entry must end with a period.
                var option = new CMSOption("Abbreviations", Localizer.Str("Abbreviations"),
                    Localizer.Str("Enter a list of abbreviations---these will prevent the check complaining about lower case letters after abbreviation. Each abbreviation in the list must end with a period."),
                    "");
                option.AllowAutoCorrect = true;
                options.Add(option);

                // Hidden option with a default of three punctuation/underscore pairs.
                option = new CMSOption("ValidPunctuation", "Punctuation that comes at the end of a word.",
                    "Punctuation should have an underscore after the punctuation character, with spaces between the punctuation/underscore combo",
                    "._ !_ ?_");
                option.Hide = true;
                options.Add(option);
                return options;
            }
        }

        protected override string ValidItemsParameterName => validItemsParameter;

        protected override string InvalidItemsParameterName => invalidItemsParameter;

        public override string CheckName => "No Capital after Punctuation";

        public override string InventoryColumnHeader => Localizer.Str("Punctuation");

        protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
        {
            bool isAdvanced = checksDataSource.ShowCombinations;
            var mainProcessor = new ProcessSentenceFinalPunct(checksDataSource, isAdvanced);
            var noteProcessor = new ProcessSentenceFinalPunct(checksDataSource, isAdvanced);
            var result = new List<TextTokenSubstring>();

            foreach (ITextToken token in tokens)
            {
                // Notes and Other text share noteProcessor; a note start first flushes the
                // previous note, so a letter in one note is never compared with punctuation from
                // another.
                if (token.TextType == TextType.NoteText || token.TextType == TextType.Other)
                {
                    if (token.IsNoteStart)
                        noteProcessor.FinalizeResult(desiredKey, result);
                    noteProcessor.ProcessToken(token);
                }

                // Body text first flushes the pending note, so punctuation ending a note is never
                // compared with a body letter; the note's final punctuation then has nothing after
                // it and is not flagged.
                if (token.TextType == TextType.VerseText || token.TextType == TextType.Section || token.TextType == TextType.NonVerseText)
                {
                    noteProcessor.FinalizeResult(desiredKey, result);
                    mainProcessor.ProcessToken(token);
                }
            }

            // Whatever is still pending in either processor is judged at the end of the book.
            noteProcessor.FinalizeResult(desiredKey, result);
            mainProcessor.FinalizeResult(desiredKey, result);
            return result;
        }

        /// <summary>
        /// nonLowerCaseLetter is only recorded for IsUpper characters; title-case letters get no
        /// entry at all.
        /// </summary>
        private enum SentenceFinalPunctTokenType
        {
            punctuation,
            lowerCaseLetter,
            nonLowerCaseLetter,
            digit
        }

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

        private class ProcessSentenceFinalPunct
        {
            private readonly CharacterCategorizer categorizer;
            // list of abbreviation (to strip them out of the check
            private readonly string[] abbreviations;
            /// <summary>
            /// The characters counted as word-final punctuation in simple mode.
            /// </summary>
            private readonly List<char> wordFinalPuncts;
            /// <summary>
            /// iterate through the text, keeping track of what letters we've seen and what sentence final punctuation we've seen most
            /// recently. Keep track of pairs of markers that we've seen so that we have the start of the range, and when we come across
            /// another sentence final punct we want to save both ranges of punctuation.
            /// </summary>
            public ProcessSentenceFinalPunct(ChecksDataSource checksDataSource, bool isAdvanced)
            {
                // If the language lists either of these characters as a caseless letter, it is
                // excluded from the letter entries, so the next real letter decides whether the
                // punctuation is flagged.
                if (PtxUtils.StringUtils.Contains(checksDataSource.LanguageCharacters.NoCaseLetters, 'ꞌ'))
                    glottalStops.Add('ꞌ');

                if (PtxUtils.StringUtils.Contains(checksDataSource.LanguageCharacters.NoCaseLetters, 'ʼ'))
                    glottalStops.Add('ʼ');

                categorizer = checksDataSource.CharacterCategorizer;
                // Extra spaces give empty entries, which RemoveAbbreviations skips.
                abbreviations = checksDataSource.GetParameterValue("Abbreviations").Split(' ');
                wordFinalPuncts = ParagraphFinalPunctuationCheck.ValidFinalPunctuation(checksDataSource);
                this.isAdvanced = isAdvanced;
            }

            private readonly List<char> glottalStops = new List<char>();
            private readonly List<SentenceFinalPunctToken> sentenceFinalPuncts = new List<SentenceFinalPunctToken>();
            private readonly bool isAdvanced;

            public void ProcessToken(ITextToken tok)
            {
                // Abbreviation removal keeps the text the same length, so index i is still a valid
                // offset into tok.
                string text = RemoveAbbreviations(tok);
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    if (categorizer.IsPunctuation(c))
                    {
                        if (isAdvanced)
                        {
                            // Sequence mode moves i past the whole run, so the outer loop
                            // continues after it.
                            ProcessPunctSequence(tok, text, ref i);
                        }
                        // For simple checks, only look for punctation at the end of words
                        else if (IsWordFinalPunctuation(c))
                        {
                            // Moves i to the last word-final mark of a run that may include
                            // whitespace, so the run is recorded once. For example, in "a.! b" i
                            // moves from '.' to '!', the space is skipped, 'b' stops the loop, and
                            // only '!' is recorded.
                            for (int j = i + 1; j < text.Length; j++)
                            {
                                if (IsWordFinalPunctuation(text[j]))
                                {
                                    i = j;
                                    continue;
                                }

                                if (char.IsWhiteSpace(text[j]))
                                    continue;

                                break;
                            }

                            ProcessCharacter(tok, i, SentenceFinalPunctTokenType.punctuation);
                        }
                    }

                    // A digit counts as a stop, so a chapter, verse or footnote number after
                    // punctuation clears it.
                    if (char.IsDigit(c))
                    {
                        ProcessCharacter(tok, i, SentenceFinalPunctTokenType.digit);
                    }
                    // Only cased word-forming letters add entries; other letters are skipped, so
                    // the next cased letter decides.
                    if (categorizer.IsWordFormingCharacter(c) && !glottalStops.Contains(c))
                    {
                        if (categorizer.IsLower(c) || categorizer.IsUpper(c))
                        {
                            if (categorizer.IsLower(c))
                            {
                                ProcessCharacter(tok, i, SentenceFinalPunctTokenType.lowerCaseLetter);
                            }
                            else if (categorizer.IsUpper(c))
                            {
                                ProcessCharacter(tok, i, SentenceFinalPunctTokenType.nonLowerCaseLetter);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Processes a sequence of punctuation panned by unicode whitespace for advanced punctuation
            /// checks
            /// </summary>
            /// <param name="tok"></param>
            /// <param name="tokenText"></param>
            /// <param name="i"></param>
            private void ProcessPunctSequence(ITextToken tok, string tokenText, ref int i)
            {
                // Extends i over punctuation and spaces, while endSeq marks the last punctuation.
                // For example, in "so?» next" the run "?»" is recorded with length 2. A run at the
                // very end of the token is not recorded, since the plain space after endSeq is
                // required.
                int startSeq = i;
                int endSeq = i;
                while (i + 1 < tokenText.Length && categorizer.IsPunctuationOrSpace(tokenText[i + 1]))
                {
                    i++;
                    if (categorizer.IsPunctuation(tokenText[i]))
                    {
                        endSeq = i;
                    }
                }
                if (endSeq < tokenText.Length - 1 && tokenText[endSeq + 1] == ' ')
                {
                    var tts = new TextTokenSubstring(tok, startSeq, endSeq - startSeq + 1);
                    var t = new SentenceFinalPunctToken(SentenceFinalPunctTokenType.punctuation, tts);

                    sentenceFinalPuncts.Add(t);
                }
            }

            /// <summary>
            /// Each occurrence of an abbreviation's last character within the abbreviation is
            /// replaced by a space. For example, "e.g." becomes "e g ", so neither period is seen
            /// as punctuation.
            /// </summary>
            private string RemoveAbbreviations(ITextToken tok)
            {
                string text = tok.Text;
                foreach (string abbreviation in abbreviations)
                {
                    if (abbreviation == "")
                        continue;
                    string abbrRest = abbreviation.Replace(abbreviation[abbreviation.Length - 1], ' ');
                    text = text.Replace(abbreviation, abbrRest);
                }
                return text;
            }

            private bool IsWordFinalPunctuation(char cc)
            {
                return wordFinalPuncts.IndexOf(cc) >= 0;
            }

            private void ProcessCharacter(ITextToken tok, int i, SentenceFinalPunctTokenType tokenType)
            {
                var substring = new TextTokenSubstring(tok, i, 1);
                var t = new SentenceFinalPunctToken(tokenType, substring);
                sentenceFinalPuncts.Add(t);
            }

            /// <summary>
            /// finalize the results list with the results we have gathered.
            /// Clear out the list of sentence-final-punctuation marks
            /// </summary>
            public void FinalizeResult(string desiredKey, List<TextTokenSubstring> result)
            {
                // Each punctuation entry is judged from the entry after it, so in ". . a" both
                // marks are flagged. Clearing the list at the end lets noteProcessor start fresh
                // for the next note.
                for (int i = 0; i < sentenceFinalPuncts.Count; i++)
                {
                    SentenceFinalPunctToken t = sentenceFinalPuncts[i];
                    if (t.TokenType == SentenceFinalPunctTokenType.punctuation)
                    {
                        bool isBad = IsLetterAfterPunctLower(i + 1);

                        if (isBad)
                        {
                            if (desiredKey == "" || desiredKey == t.Tts.InventoryText)
                            {
                                result.Add(t.Tts);
                            }
                        }
                    }
                }
                sentenceFinalPuncts.Clear();
            }

            /// <summary>
            /// See if the characters following the punctuation mark are lower case or not.
            /// Skip upper/title case since that is expected.
            /// Skip numbers since those might be numbers for a chapter/verse/footnote break
            /// after the punctuation, which is also OK.
            /// Return true if a lower case letter is found.
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            private bool IsLetterAfterPunctLower(int index)
            {
                // Later punctuation is skipped and the first letter or digit decides. If none
                // follows, the result is false, so punctuation at the end of a note or of the book
                // is never flagged.
                for (int i = index; i < sentenceFinalPuncts.Count; i++)
                {
                    SentenceFinalPunctToken t = sentenceFinalPuncts[i];
                    if (t.TokenType == SentenceFinalPunctTokenType.punctuation)
                    {
                        continue;
                    }
                    if (t.TokenType == SentenceFinalPunctTokenType.lowerCaseLetter)
                    {
                        return true;
                    }
                    if (t.TokenType == SentenceFinalPunctTokenType.nonLowerCaseLetter)
                    {
                        return false;
                    }
                    if (t.TokenType == SentenceFinalPunctTokenType.digit)
                    {
                        return false;
                    }
                }
                return false;
            }
        }
    }
}
