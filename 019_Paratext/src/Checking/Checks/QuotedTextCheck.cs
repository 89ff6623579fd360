/*
 * Verifies that quoted text in footnotes and cross references (fk, fq, xk, xq) occurs in the verse
 * it refers to. Run feeds the book's USFM tokens through a parser whose sink reacts to note text:
 * an fr or xr origin naming a verse range or sequence sets the target verse, each new note clears
 * it, and each quoted span is matched against that verse's text, or the current verse when no
 * target is set. Initialize must run first because it creates the sink that Run uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Checking.Checks
{
    class QuotedTextCheck : ScriptureCheckBase
    {
        private ScrText scrText;

        /// <summary>
        /// Holds targetRef between text callbacks within one note; StartNote clears it.
        /// </summary>
        private class QuotedTextCheckMarkerSink : UsfmParserSink
        {
            private ScrText scrText;
            private static readonly string[] quotedTextMarkers = { "fk", "fq", "xk", "xq" };
            /// <summary>
            /// Runs of ellipsis characters, two or more dots, or two or more hyphens, en dashes or
            /// em dashes mark omitted text in a quotation.
            /// </summary>
            private static readonly Regex regexGaps = new Regex("(…+)|(\\.\\.+)|(--+)|(––+)|(——+)", RegexOptions.Compiled);
            private VerseRef? targetRef;
            private string[] verseRangeSeparators;
            private string[] verseSequenceSepartors;
            private readonly string errMissingQuotedText = Localizer.Str("Quoted text not found in verse: {0}");

            internal QuotedTextCheckMarkerSink(ScrText scrText)
            {
                this.scrText = scrText;
                verseRangeSeparators = scrText.Settings.VerseRangeSeparator.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                verseSequenceSepartors = scrText.Settings.VerseSequenceSeparator.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            }

            public IRecordCheckError RecordError { private get; set; }

            /// <summary>
            /// Only text inside a character style within a note is handled.
            /// </summary>
            public override void Text(UsfmParserState state, string text)
            {
                if (state.NoteTag == null || state.CharTag == null)
                    return;
                if (state.CharTag.Marker == "fr" || state.CharTag.Marker == "xr")
                {
                    const string cte = "1";
                    const string hyphen = "-";
                    const string comma = ",";
                    string chapterVerse, rep;
                    // Example with ':' as separator and '-' as a range separator: "3:16-18" gives
                    // chapter "3" and verses "16-18". A one-part reference is accepted only in a
                    // one-chapter book, where the chapter is "1"; a single verse such as "3:16"
                    // has no separator and leaves targetRef unset.
                    string[] cv = text.Trim().Split(new string[] { (string)scrText.Settings.ChapterVerseSeparator }, StringSplitOptions.None);
                    if (cv.Length > 2 || (cv.Length == 1 && state.VerseRef.LastChapter != 1))
                        return;
                    string currentChapter = cv.Length == 2 ? cv[0] : cte;
                    string verses = cv[cv.Length - 1];
                    string vSegSep = verseSequenceSepartors.FirstOrDefault(vls => verses.Contains(vls));
                    string vRngSep = verseRangeSeparators.FirstOrDefault(vrs => verses.Contains(vrs));
                    if (vRngSep == null && vSegSep == null)
                        return;
                    // Spaces are removed and the project separators replaced with '-' and ','
                    // before the VerseRef is built.
                    chapterVerse = verses.Replace(" ", "");
                    if (vRngSep != null)
                    {
                        chapterVerse = chapterVerse.Replace(vRngSep, hyphen);
                    }
                    if (vSegSep != null)
                    {
                        rep = chapterVerse.Replace(vSegSep, comma);
                        chapterVerse = rep;
                    }
                    targetRef = new VerseRef(state.VerseRef.Book, currentChapter, chapterVerse, scrText.Settings.Versification);
                    return;
                }

                if (!quotedTextMarkers.Contains(state.CharTag.Marker))
                    return;

                // Both sides are lowercased and cleared of spaces between single-character-word
                // characters or punctuation; the quote also loses trailing punctuation, so "the
                // word." matches verse text containing "the word,".
                string verseText = RemoveUnwantedSpaces(
                    scrText.Parser.GetVerseTextSafe(targetRef ?? state.VerseRef).ToLowerInvariant());
                text = RemoveUnwantedSpaces(text.Trim());
                string pattern = CreateTextPattern(
                    StringUtils.TrimEnd(text,
                        c => scrText.CharacterCategorizer.IsPunctuation(c)).ToLowerInvariant());
                if (!Regex.IsMatch(verseText, pattern))
                {
                    RecordError.RecordError(state.VerseRef.Clone(),
                        text,
                        state.VerseOffset,
                        string.Format(errMissingQuotedText, "||" + text + "||"),
                        CheckType.QuotedText,
                        Paratext.Data.Checking.MessageId.QuotText_QuoteNotInVerse,
                        Paratext.Data.Find.VerseListItemType.Standard);
                }
            }

            /// <summary>
            /// Clears the target so an origin reference from an earlier note is not applied to this
            /// one.
            /// </summary>
            public override void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed)
            {
                targetRef = null;
            }


            /// <summary>
            /// Regex.Split keeps the captured gap runs in its output; they are dropped here, and
            /// the remaining pieces are escaped and joined with ".*". Example: "in the
            /// beginning…the word" matches "in the beginning" followed anywhere later by "the
            /// word".
            /// </summary>
            private string CreateTextPattern(string text)
            {
                StringBuilder sb = new StringBuilder();
                var splitted = regexGaps.Split(text);
                foreach (string segment in splitted)
                {
                    if (!regexGaps.IsMatch(segment))
                    {
                        if (sb.Length != 0)
                            sb.Append(".*");
                        sb.Append(Regex.Escape(segment));
                    }
                }
                return sb.ToString();
            }

            /// <summary>
            /// Drops a space only when both neighbours are single-character-word characters or
            /// punctuation; the first and last characters are always kept, and strings shorter than
            /// three are returned unchanged.
            /// </summary>
            private string RemoveUnwantedSpaces(string text)
            {
                if (text.Length < 3)
                    return text;
                StringBuilder bldr = new StringBuilder(text.Length);
                bldr.Append(text[0]);
                for (int i = 1; i < text.Length - 1; i++)
                {
                    if (text[i] != ' ' || !ChineseTextOrPunctuation(text[i - 1]) ||
                        !ChineseTextOrPunctuation(text[i + 1]))
                    {
                        bldr.Append(text[i]);
                    }
                }
                bldr.Append(text[text.Length - 1]);
                return bldr.ToString();
            }

            private bool ChineseTextOrPunctuation(char c)
            {
                return CharacterCategorizer.IsSingleCharacterWordStatic(c) || scrText.CharacterCategorizer.IsPunctuation(c);
            }
        }

        public override Enum<CheckType> Type
        {
            get { return CheckType.QuotedText; }
        }

        public override CheckDataFormat NeededFormat
        {
            get { return CheckDataFormat.UsfmTokens; }
        }

        public override string CheckMarkSettingsKey
        {
            get { return "Check_QuotedText"; }
        }

        public override bool SetupComplete
        {
            get { return true; }
        }

        public override string LocalizedSetupCommand
        {
            get { return ""; }
        }

        /// <summary>
        /// Creates the sink once; each Run reuses it.
        /// </summary>
        public override void Initialize(ChecksDataSource source)
        {
            scrText = source.ScrText;
            quotedTextSink = new QuotedTextCheckMarkerSink(scrText);
        }

        public override void Run(int bookNum, ChecksDataSource source,
            IRecordCheckError recordError)
        {
            VerseRef bookRef = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
            List<UsfmToken> usfmTokens = source.UsfmTokens;
            // Replaced on each run so errors go to the current run's recorder.
            quotedTextSink.RecordError = recordError;
            UsfmParser parser = new UsfmParser(scrText.ScrStylesheet(bookNum), usfmTokens, bookRef, quotedTextSink);
            parser.ProcessTokens();
        }

        /// <summary>
        /// Created in Initialize and shared by every later Run.
        /// </summary>
        private QuotedTextCheckMarkerSink quotedTextSink;
    }
}
