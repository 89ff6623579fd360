using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base.SBMerger
{
    public class SBFragment : IComparable<SBFragment>
    {
        private static readonly Dictionary<string, Regex> reCache = new Dictionary<string, Regex>();

        private bool isReplacedCalculated;

        private bool isReplaced;

        private SBMerger sbMerger;

        public int Offset;
        public int OriginalOffset;
        public string Text;
        public VerseRef VerseRef;

        public string Error = "";

        public virtual bool IsReplaced {
            get
            {
                if (VerseRef.ChapterNum == 0)
                {
                    // If VerseRef is 0:0 then it doesn't have an associated verse so it
                    // should be replaced rather than inserted.
                    return true;
                }

                // The result is cached on first use, so changing Text afterwards does not change
                // IsReplaced.
                if (!isReplacedCalculated)
                {
                    // The first line must be a section heading or reference marker, optionally
                    // followed by more heading, reference or intro lines; such material goes at a
                    // paragraph break rather than at quoted text.
                    isReplaced = Matches(@"^(\\(z?m?s\d?|r) .*\r\n)(\\(z?m?s\d?|z?m?r|z?s?r|i\w+)\b.*\r\n)*");
                    isReplacedCalculated = true;
                }

                return isReplaced;
            }
        }

        public string Marker
        {
            get
            {
                var markers = Text.Split();
                if (markers.Length < 1)
                    return null;
                if (!StringUtils.StartsWith(markers[0], '\\'))
                    return null;
                return markers[0].Substring(1);
            }
        }

        public void FindMatchingOffset(SBText baseText, SBMerger sbMerger, List<string> paragraphMarkers, ScrText scrText)
        {
            this.sbMerger = sbMerger;

            // find the match point in the base text:
            int nextVerseOffset;
            int verseOffset = baseText.GetVerseOffset(VerseRef, out nextVerseOffset);
            if (verseOffset == -1)
            {
                string fmt = NetLoc.Localizer.Str("SBFragment_1", "*** Notes project ({0}) contains verse {1} but this verse is not found in main project ({2})");
                Error = string.Format(fmt, scrText.Settings.NotesTextName, VerseRef, scrText.Name) + ": " + (Text.Length < 50 ? Text : Text.Substring(0, 50));
                return;
            }

            if (IsReplaced)
            {
                //If the note is a intro/heading match only the verse without the quoted Text
                Offset = GetParagraphBreakOffset(baseText, verseOffset, nextVerseOffset, paragraphMarkers);
                if (Offset == -1)
                {
                    string fmt = NetLoc.Localizer.Str("SBFragment_2", "*** Notes project ({0}) contains material that needs to be in inserted in verse {1} but the main project ({2}) does not have a paragraph break in this verse");
                    Error = string.Format(fmt, scrText.Settings.NotesTextName, VerseRef, scrText.Name) + ": " + (Text.Length < 50? Text : Text.Substring(0, 50));
                }
                return;
            }

            // See if we can find a \fq marker or some earlier text that we can match against:
            string quotedText = "";
            if (Marker == "ef")
                quotedText = GetQuotedTextFromExtendedFootnote();

            // no quote text anywhere? then just match the verse start:
            if (!scrText.Settings.PlaceNotesAtQuotedText || quotedText == "")
            {
                Offset = verseOffset;
                return;
            }

            Offset = GetMatchOffset(quotedText, baseText, verseOffset, nextVerseOffset);
            if (Offset == -1)
            {
                string fmt = NetLoc.Localizer.Str("SBFragment_3", "Notes project ({0}) contains quoted text that is not found in the main project ({1})");
                Error = string.Format(fmt, scrText.Settings.NotesTextName, scrText.Name) + ": " + quotedText;
            }
        }

        private int GetParagraphBreakOffset(SBText baseText, int verseOffset, int nextVerseOffset, List<string> paragraphMarkers)
        {
            // Only the span of this verse is searched, so a paragraph break in a later verse is
            // never used.
            string text = baseText.Text.Substring(verseOffset, nextVerseOffset - verseOffset);

            // Find the next "\ms " or "\m " etc:
            string pattern = @"\\(" + string.Join("|", paragraphMarkers) + @")\s";
            string[] parts = Regex.Split(text, pattern);
            // One part means no paragraph marker was found in the verse, and -1 signals failure to
            // the caller.
            if (parts.Length <= 1)
                return -1;

            // Return its match location:
            return verseOffset + parts[0].Length;
        }

        public void FindMatchingOffsetForSidebar(SBText baseText, SBMerger sbMerger, List<string> paragraphMarkers, ScrText scrText)
        {
            this.sbMerger = sbMerger;

            // find the match point in the base text:
            int nextVerseOffset;
            int verseOffset = baseText.GetVerseOffset(VerseRef, out nextVerseOffset);
            if (verseOffset == -1)
            {
                string fmt = NetLoc.Localizer.Str("SBFragment_4", "*** Sidebars project [{0}] contains verse {1} but this verse is not found in main project [{2}]");
                Error = string.Format(fmt, scrText.Settings.SidebarsTextName, VerseRef, scrText.Name);
                return;
            }

            // Find the next "\ms " or "\m " etc:
            string text = baseText.Text.Substring(verseOffset);
            string pattern = @"\\(" + string.Join("|", paragraphMarkers) + @")\s";
            string[] parts = Regex.Split(text, pattern);

            // Return its match location:
            Offset = verseOffset + parts[0].Length;
        }

        private string GetQuotedTextFromExtendedFootnote()
        {
            Match m;
            string quotedText;

            // \fk is preferred over \fq; the quote ends at the next \fs, \ft or \cat, and a
            // footnote with neither marker gives no quote.
            if ((m = Regex.Match(Text, @"\\fk (.*?)(?=\\fs|\\ft|\\cat)")).Success)
                quotedText = m.Groups[1].Value.Trim();
            else if ((m = Regex.Match(Text, @"\\fq (.*?)(?=\\fs|\\ft|\\cat)")).Success)
                quotedText = m.Groups[1].Value.Trim();
            else
                return "";

            // cleanup characters:
            quotedText = Regex.Replace(quotedText, @"\\\S+?\*", ""); // closing markers
            quotedText = Regex.Replace(quotedText, @"\\\S+\s?", ""); // character markup
            quotedText = Regex.Replace(quotedText, @"\s\s+", " ");  // multi-whitespace

            // Strip out ignore characters:
            foreach (string ignoreInQuotedText in sbMerger.IgnoreInQuotedText)
                quotedText = Regex.Replace(quotedText, ignoreInQuotedText, "");

            return quotedText;
        }

        private static int EllipsisStart(string textToMatch)
        {
            // encode all variations of ellipsis first:
            // using FIND instead of REGEX because we want a specific location and we don't really know how the user is structuring their ellipsis
            string quotedText = textToMatch;
            // The longest form is tried first so that "..." is not found as "..", and the Arabic
            // full-stop pair and the single ellipsis character are the fallbacks.
            int i = quotedText.IndexOf("...", StringComparison.Ordinal);
            if (i == -1)
                i = quotedText.IndexOf("..", StringComparison.Ordinal);
            if (i == -1)
                i = quotedText.IndexOf("۔۔", StringComparison.Ordinal);
            if (i == -1)
                i = quotedText.IndexOf('…');

            return i;
        }

        private static int EllipsisEnd(string textToMatch)
        {
            // Return index after the ellipsis end
            // encode all variations of ellipsis first:
            // using FIND instead of REGEX because we want a specific location and we don't really know how the user is structuring their ellipsis
            int i = textToMatch.LastIndexOf("...", StringComparison.Ordinal);
            if (i != -1)
                return i + 3;
            
            i = textToMatch.LastIndexOf("..", StringComparison.Ordinal);
            if (i != -1)
                return i + 2;
            
            i = textToMatch.LastIndexOf("۔۔", StringComparison.Ordinal);
            if (i != -1)
                return i + 2;
            
            i = textToMatch.LastIndexOf('…');
            if (i != -1)
                return i + 1;

            return -1;
        }

        private int GetMatchOffset(string quotedText, SBText baseText, int verseOffset, int nextVerseOffset)
        {
            // find the match point between verseOffset and nextVerseOffset:
            Regex reMatch = new Regex(MakePattern(quotedText), RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match m = reMatch.Match(baseText.Text, verseOffset, baseText.Text.Length - verseOffset);
            if (!m.Success)
                return -1;

            // is it not in this verse? then return failure
            // Match's Index is the start of the match, where the matched text begins.
            // nextVerseOffset is the start of the next verse - it's the \ve character.
            if (m.Index + 1 >= nextVerseOffset)
                return -1;

            // found a match? but where should we put the note?
            int offset;
            if (sbMerger.PlaceNotesAtEndOfQuotedText)
                offset = m.Index + m.Length;
            else
            {
                offset = m.Index;
                // Group 1 is the word-start group, holding either nothing or one non-word
                // character; skipping it places the note on the first letter of the quote.
                if (sbMerger.WordsAreSeparated && m.Groups[1].Value != "")
                    offset += m.Groups[1].Value.Length;
            }
            return offset;
        }

        private string MakePattern(string quotedText)
        {
            // Escape turns a space into "\ ", so this swaps every escaped space for one or more
            // whitespace characters.
            Regex reSpaces = new Regex(@"\\\s");
            int i = EllipsisStart(quotedText);

            // no ellipsis? then just return this text with "any number of whitespaces"
            if (i == -1)
                return WordStart() + reSpaces.Replace(Escape(quotedText), @"\s+") + WordEnd();

            // quotedText has an ellipsis
            string textBeforeEllipsis = quotedText.Substring(0, i).Trim();
            string textAfterEllipsis = quotedText.Substring(EllipsisEnd(quotedText)).Trim();

            // abc...def => abc\s+def
            return WordStart() + reSpaces.Replace(Escape(textBeforeEllipsis), @"\s+") + WordEnd()
                + @".*?" +
                WordStart() + reSpaces.Replace(Escape(textAfterEllipsis), @"\s+") + WordEnd();
        }

        private string Escape(string text)
        {
            StringBuilder textOut = new StringBuilder();

            // Without ignore characters, the character class after Arabic letters holds only the
            // diacritics and tatweel.
            bool noIgnoreInText = !sbMerger.IgnoreInText.Any();
            bool inMarker = false;
            string sIgnoreInText = noIgnoreInText ? string.Empty : string.Join(string.Empty, sbMerger.IgnoreInText);

            foreach (char cc in text)
            {
                if (IsArabic(cc))
                {
                    if(!noIgnoreInText)
                        inMarker = AppendIgnoreInTextPattern(textOut, cc, sbMerger.IgnoreInText, inMarker);
                    // Any alif variant in the base text will match a plain alif in the quote.
                    if (cc == 'ا') // alif
                        textOut.Append(@"[اآأإٱٲٳٵ]"); // allow for differences in alif characters
                    else
                        textOut.Append(cc);
                    // Diacritics and tatweel in the base text are allowed after every Arabic
                    // letter, so the quote matches with or without them.
                    textOut.Append(@"[ـۤٴًٌٍَُِّْٰ" + sIgnoreInText + @"]*");
                }
                else
                {
                    textOut.Append(Regex.Escape(cc.ToString()));
                    if(!noIgnoreInText)
                        inMarker = AppendIgnoreInTextPattern(textOut, cc, sbMerger.IgnoreInText, inMarker);
                }
            }

            if(!noIgnoreInText)
                AppendIgnoreInTextPatternHelper(textOut, sbMerger.IgnoreInText);

            return textOut.ToString();
        }

        private static void AppendIgnoreInTextPatternHelper(StringBuilder textOut, List<string> ignoreInText)
        {
            foreach (var ignorePattern in ignoreInText)
                textOut.Append(@"[" + ignorePattern + @"]*");
        }

        /// <summary>
        /// Returns the new inMarker state: a backslash starts a marker, and the marker lasts until
        /// the next whitespace, so no optional ignore characters are inserted inside it.
        /// </summary>
        private static bool AppendIgnoreInTextPattern(StringBuilder textOut, char cc, List<string> ignoreInText, bool inMarker)
        {
            // Add an optional character from ignoreInText after each character (such as *+[] characters added by Logos).
            // But not for characters in a USFM marker.
            if (inMarker)
            {
                if (!Char.IsWhiteSpace(cc))
                {
                    return true;
                }
            }
            if (cc == '\\')
            {
                return true;
            }
            AppendIgnoreInTextPatternHelper(textOut, ignoreInText);
            return false;
         }

        private bool IsArabic(char cc)
        {
            // Covers the block U+0600 to U+06FF only, so Arabic supplement and presentation forms
            // count as non-Arabic.
            return (cc & 0xff00) == 0x0600;
        }

        private string WordStart()
        {
            if (!sbMerger.WordsAreSeparated)
                return "";
            // The preceding non-word character is captured so GetMatchOffset can step past it.
            return @"(^|\W)";
        }

        private string WordEnd()
        {
            if (!sbMerger.WordsAreSeparated)
                return "";
            return @"(?=$|\W)";
        }

        public override string ToString()
        {
            return $"{VerseRef}: {Text}";
        }

        public bool Matches(string rePattern)
        {
            // Patterns are cached in a static dictionary that is not synchronized and never evicts
            // entries.
            if (!reCache.TryGetValue(rePattern, out var re))
            {
                re = new Regex(rePattern);
                reCache[rePattern] = re;
            }

            Match m = re.Match(Text);
            return m.Success;
        }

        #region IComparable<SBFragment> Members

        /// <summary>
        /// CompareTo compares Offset, then OriginalOffset when the Offsets are equal.
        /// </summary>
        /// <param name="other"></param>
        /// <returns>positive if this sorts after other, negative if before, 0 if in the same position</returns>
        public int CompareTo(SBFragment other)
        {
            // When two fragments share an Offset, OriginalOffset decides their order, so fragments
            // inserted at the same point keep their original order.
            if (Offset != other.Offset)
                return Offset.CompareTo(other.Offset);
            return OriginalOffset.CompareTo(other.OriginalOffset);
        }

        #endregion
    }
}
