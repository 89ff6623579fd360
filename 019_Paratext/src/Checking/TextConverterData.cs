/*
 * Converts the text of one project into another by applying user-edited conversion settings kept
 * as text files under shared in the source project, and helps the user build and approve those
 * settings. ReadAll loads rules, syllable pre and post characters, approved conversions and regex
 * sections. ConvertText keeps markers as they are and sends each piece of text between them
 * through the initial regexes, then the plain-text rules in list order, then the final regexes.
 * AddTestForms cuts text into syllables with a pattern built from the pre and post characters,
 * converts each one, and queues those not already approved with the same output. SaveAll writes
 * the settings back and publishes the approved conversions as a REP book in the target project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Checking;
using Paratext.Checks;
using Paratext.Data;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Extensions;
using SIL.Scripture;


namespace Paratext.Checking
{
    /// <summary>
    /// Settings and state for converting a project into the project it is handed as the target.
    /// Conversion runs the initial regexes, then the character rules, then the final regexes on
    /// text outside markers.
    /// </summary>
    public class TextConverterData
    {
        /// <summary>
        /// Characters that may come before the core character of a syllable; GetCategories turns
        /// them into the optional leading class of the [:s:] pattern.
        /// </summary>
        public HexCharsList PreChars;
        /// <summary>
        /// Characters that may follow the core character of a syllable, used as the optional
        /// trailing class of the [:s:] pattern.
        /// </summary>
        public HexCharsList PostChars;
        /// <summary>
        /// Plain text replacements applied one after another, so each rule sees the output of the
        /// rules before it; SortRules and GatherMissingCharacters change this order.
        /// </summary>
        public List<TextConverterRule> Rules;
        Dictionary<string, string> approvedConversionsDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Candidate syllable conversions gathered by AddTestForms for the user to approve.
        /// </summary>
        public List<TextConverterRule> NotYetApprovedConversions;
        List<TextConverterRule> approvedConversions;
        /// <summary>
        /// Keys are the from part and converted part joined by a space, so a syllable with the same
        /// output is queued only once, while a new output for it is queued again.
        /// </summary>
        Dictionary<string, string> notYetApprovedConversionsDictionary;
        /// <summary>
        /// Maps the [:s:] placeholder to the syllable pattern; rebuilt by GetCategories before use
        /// so changes to PreChars or PostChars take effect.
        /// </summary>
        Dictionary<string, string> categories = new Dictionary<string, string>();

        /// <summary>
        /// The text starts with a separator line, so the Regexs setter splits it into an empty
        /// first section and a second section: no initial regexes, and both patterns become final
        /// regexes that run after the rules.
        /// </summary>
        const string defaultRegexs = @"
=======
# User has converted some vowels and preceded them with a % in order
# to indicate they need to be moved to the end of the syllable.
# Find all dependent vowels preceded by a %
# move them after all following consonants and halants.
%(\p{IM})(\p{IC}(\p{IH}\p{IC})+) $2$1

# User has converted some consonants and preceded them with a % in order
# to indicate that they need to be moved to the start of the syllable.
# Move these (optionally followed by a halant) before all preceding consonants, halants, and 
# dependent vowels.
# This is commonly used to move a Repha produced from a diacritic to the start of the syllable.
(\p{IC})%(\p{IC}\p{IH}?) $2$1";
        string regexs;

        /// <summary>
        /// Reads nothing here; ReadAll must run before conversion or saving, because it sets Rules,
        /// the regex lists and the file paths.
        /// </summary>
        public TextConverterData(ScrText scrTextFrom, ScrText scrTextTo)
        {
            this.scrTextFrom = scrTextFrom;
            this.scrTextTo = scrTextTo;
        }

        /// <summary>
        /// Builds state without any project: empty character lists, the default regexes and an
        /// empty approved list.
        /// </summary>
        public TextConverterData() // for testing
        {
            PreChars = new HexCharsList("");
            PostChars = new HexCharsList("");
            GetCategories();
            Regexs = defaultRegexs;
            approvedConversions = new List<TextConverterRule>();
        }

        // we have two copies of the list of approved conversions.
        // approvedConversionsDictionary is used to do quick lookups in ConvertText
        // approvedConversions is used to preserve order in the UI
        // After ReadAll and AddApprovedConversion are the only ways these should get changed.
        public void ReadAll()
        {
            // Each Read method also sets the path that SaveAll writes to, so SaveAll relies on
            // ReadAll having run first.
            ReadRules();
            ReadPreChars();
            ReadPostChars();
            ReadApprovedConversions();
            ReadRegexs();
        }

        private void ReadApprovedConversions()
        {
            // approvedConversionsDictionary is the important one
            approvedConversionsDictionary = new Dictionary<string, string>();
            // NotApprovedConversions is built each time Convert in PreviewAndEdit is called
            // so we don't read that.
            approvedConversions = new List<TextConverterRule>();
            approvedConversionsPath = Path.Combine("shared", "approvedConversions.txt");
            // A missing file leaves both approved collections empty.
            if (!scrTextFrom.FileManager.Exists(approvedConversionsPath))
            {
                return;
            }
            foreach (var line in scrTextFrom.FileManager.ReadAllLines(approvedConversionsPath))
            {
                string ln = line.Trim();
                if (ln == "")
                {
                    continue;
                }
                // Split with no arguments splits on any whitespace; only the first two words are
                // used, a lone word maps to an empty string, and a repeated from part keeps its
                // last mapping in the dictionary while the list keeps every line.
                string[] parts = ln.Split();
                string ToPart = parts.Length > 1 ? parts[1] : "";
                approvedConversionsDictionary[parts[0]] = ToPart;
                approvedConversions.Add(new TextConverterRule() { FromPart = parts[0], ToPart = ToPart});
            }
        }

        void ReadPreChars()
        {
            PreChars = new HexCharsList("");
            preCharsPath = Path.Combine("shared", "preChars.txt");
            if (!scrTextFrom.FileManager.Exists(preCharsPath))
            {
                return;
            }
            // The file holds one hexadecimal code per line, which HexCharsList parses.
            PreChars = new HexCharsList(scrTextFrom.FileManager.ReadAllText(preCharsPath));
        }

        void ReadPostChars()
        {
            PostChars = new HexCharsList("");
            postCharsPath = Path.Combine("shared", "postChars.txt");
            if (!scrTextFrom.FileManager.Exists(postCharsPath))
            {
                return;
            }
            PostChars = new HexCharsList(scrTextFrom.FileManager.ReadAllText(postCharsPath));
        }

        string rulesPath;
        string preCharsPath;
        string postCharsPath;
        string approvedConversionsPath;
        string regexsPath;
        readonly ScrText scrTextFrom;
        readonly ScrText scrTextTo;
        void ReadRegexs()
        {
            regexsPath = Path.Combine("shared", "converterRegexs.txt");
            if (!scrTextFrom.FileManager.Exists(regexsPath))
            {
                // Without a saved file the default regexes are used.
                Regexs = defaultRegexs;
                return;
            }
            Regexs = scrTextFrom.FileManager.ReadAllText(regexsPath);
        }

        void ReadRules()
        {
            rulesPath = Path.Combine("shared", "converterRules.txt");
            Rules = new List<TextConverterRule>();
            if (!scrTextFrom.FileManager.Exists(rulesPath))
            {
                return;
            }
            foreach (var line in scrTextFrom.FileManager.ReadAllLines(rulesPath))
            {
                if (line.Trim() == "")
                {
                    continue;
                }
                // Only the first space or tab separates the parts, so "ab x y" gives from part
                // "ab" and to part "x y"; the to part is trimmed but the from part is not.
                string[] parts = line.Split(new char[] { ' ', '\t' }, 2);
                if (parts.Length == 0)
                {
                    continue;
                }
                string toPart = parts.Length > 1 ? parts[1].Trim() : "";
                Rules.Add(new TextConverterRule() { FromPart = parts[0], ToPart = toPart });
            }
        }

        public string Regexs
        {
            get
            {
                return regexs;
            }
            set
            {
                // Validity is reset for each new text and set to false by ExtractRegexs when a
                // pattern fails to build, so it describes only the latest text.
                regexsValid = true;
                regexs = value;
                // A line of four or more equals signs separates sections. With one section every
                // line is a final regex and none is initial; with three or more sections, those
                // between the first and the last are ignored.
                string[] sections = Regex.Split(regexs, @"====*\s+");
                ExtractRegexs(sections.Length > 1 ? sections[0] : "", out initialRegexsLeftHandSides, out initialRegexsRightHandSides);
                ExtractRegexs(sections[sections.Length - 1], out finalRegexsLeftHandSides, out finalRegexsRightHandSides);
            }
        }

        List<Regex> initialRegexsLeftHandSides;
        List<string> initialRegexsRightHandSides;
        List<Regex> finalRegexsLeftHandSides;
        List<string> finalRegexsRightHandSides;
        bool regexsValid;
        public bool RegexsValid
        {
            get
            {
                return regexsValid;
            }
        }

        private void ExtractRegexs(string text, out List<Regex> regexsLeftHandSides, out List<string> regexsRightHandSides)
        {
            regexsLeftHandSides = new List<Regex>();
            regexsRightHandSides = new List<string>();
            foreach (var line0 in text.Split('\n'))
            {
                string line = line0.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (StringUtils.StartsWith(line, '#'))
                {
                    continue;
                }
                // Splitting on whitespace means a pattern cannot contain spaces; the first word is
                // the pattern, the second the replacement, and any further words are ignored.
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

                try
                {
                    // If the pattern fails to build, the whole line is dropped and RegexsValid
                    // becomes false; its replacement is not added either, which keeps the two
                    // lists aligned by index.
                    regexsLeftHandSides.Add(new ExtendedRegex(parts[0]));
                }
                catch (Exception)
                {
                    regexsValid = false;
                    continue;
                }

                regexsRightHandSides.Add(parts.Length > 1 ? ConvertUnicodeLiterals(parts[1]) : "");
            }
        }

        private string ConvertUnicodeLiterals(string toRE)
        {
            var ps = Regex.Split(toRE, @"(\\u....)");
            if (ps.Length <= 1)
            {
                return toRE;
            }

            for (int i = 1; i < ps.Length; i += 2)
            {
                int UTF16 = int.Parse(ps[i].Substring(2),
                        System.Globalization.NumberStyles.HexNumber);
                ps[i] = ((char)UTF16).ToString();
            }
            return string.Concat(ps);
        }

        public void SaveAll()
        {
            string ruleString = "";
            for (int i = 0; i < Rules.Count; i++)
            {
                // Each rule is written as the from part, a space, then the to part, which is the
                // layout ReadRules splits apart again.
                ruleString += Rules[i].FromPart + " " + Rules[i].ToPart + "\r\n";
            }
            scrTextFrom.FileManager.CreateDirIfNotExist("shared");
            scrTextFrom.FileManager.WriteAllText(rulesPath, ruleString);
            scrTextFrom.FileManager.WriteAllText(preCharsPath, PreChars.ToString());
            scrTextFrom.FileManager.WriteAllText(postCharsPath, PostChars.ToString());
            scrTextFrom.FileManager.WriteAllText(regexsPath, Regexs);

            // approvedConversions.txt is written from the dictionary, so each from part appears
            // once with its latest mapping.
            using (var textWriter = scrTextFrom.FileManager.OpenFileForWrite(approvedConversionsPath, null))
            {
                foreach (var key in approvedConversionsDictionary.Keys)
                {
                    textWriter.Write(key + " " + approvedConversionsDictionary[key] + "\r\n");
                }
            }
            WriteApprovedConversions();
        }

        public void ConvertBook(int bookNum)
        {
            string text = scrTextFrom.GetText(bookNum);
            // A book that is empty or only whitespace is skipped, and the target book is left
            // unchanged.
            if (text.Trim() == "")
            {
                return;
            }

            text = ConvertText(text);

            scrTextTo.PutText(bookNum, 0, false, text, null);
        }

        public string ConvertText(string text)
        {
            GetCategories();
            // markersRegex is a single capture group, so Regex.Split puts text at even indices and
            // markers at odd ones; only even entries are converted, which leaves markers, chapter
            // and verse numbers and the id, ide and rem lines untouched.
            string[] partsEvenMarkersOdd = Regex.Split(text, markersRegex);
            using (var progressSession = Progress.Mgr.StartTask(0, partsEvenMarkersOdd.Length))
            {
                for (int i = 0; i < partsEvenMarkersOdd.Length; i += 2)
                {
                    Progress.Mgr.EndProgressIfCancelled();
                    partsEvenMarkersOdd[i] = ConvertNonMarkerText(partsEvenMarkersOdd[i]);
                    // Progress moves by two per step because the total is the full array length
                    // and odd entries are skipped.
                    progressSession.Incr(2);
                }
            }
            return string.Concat(partsEvenMarkersOdd);
        }

        private string ConvertNonMarkerText(string text)
        {
            string output = text;
            // Order matters: initial regexes see the raw text, rules see their output, and final
            // regexes see the output of the rules, such as the % marks the default final regexes
            // look for.
            for (int i = 0; i < initialRegexsLeftHandSides.Count; i++)
            {
                output = initialRegexsLeftHandSides[i].Replace(output, initialRegexsRightHandSides[i]);
            }
            for (int i = 0; i < Rules.Count; i++)
            {
                output = RunRule(output, Rules[i].FromPart, Rules[i].ToPart);
            }
            for (int i = 0; i < finalRegexsLeftHandSides.Count; i++)
            {
                output = finalRegexsLeftHandSides[i].Replace(output, finalRegexsRightHandSides[i]);
            }
            return output;
        }

        private string RunRule(string text, string fromRule, string toRule)
        {
            // A null, empty or identity rule leaves the text unchanged, so the identity rules
            // added by GatherMissingCharacters have no effect on the output.
            if (fromRule == null || toRule == null || fromRule == toRule || fromRule.Length == 0)
            {
                return text;
            }
            // Rules are plain text replacements, so one character rules such as a [ or a ]
            // are not treated as regular expressions.
            return text.Replace(fromRule, toRule);
        }

        /// <summary>
        /// Renumbers \cn markers. Each one becomes \c followed by one more than the last chapter
        /// number seen, while a \c with a numeric argument resets the count; for example \c 5, \cn,
        /// \cn gives \c 5, \c 6, \c 7. The whole match, including the token after \cn and the
        /// trailing whitespace, is replaced by the new marker and a line break.
        /// </summary>
        public static string InsertChapterNumbers(string text)
        {
            int chapterNumber = 0;
            string[] parts = Regex.Split(text, @"(\\cn?\s+[^\s\\]*\s*)");
            for (int i = 1; i < parts.Length; i += 2)
            {
                var markerAndText = parts[i].Trim().Split();
                if (markerAndText[0] == "\\cn")
                {
                    chapterNumber++;
                    parts[i] = "\\c " + chapterNumber + "\r\n";
                    continue;
                }
                int newChapterNumber;
                if (markerAndText.Length > 1 && int.TryParse(markerAndText[1], out newChapterNumber))
                {
                    chapterNumber = newChapterNumber;
                }
            }
            return string.Concat(parts);
        }

        /// <summary>
        /// The id, ide and rem alternatives take the rest of their line, because . does not match a
        /// newline; \c takes the token after it and \v only a run of digits.
        /// </summary>
        const string markersRegex = @"(\\id .*|\\ide .*|\\rem .*|\\c \S+|\\v \d+|\\[^\s\\\*]+\*?)";
        public void ClearUnapprovedConversions()
        {
            // Must run before AddTestForms, which adds to this list and dictionary but does not
            // create them.
            NotYetApprovedConversions = new List<TextConverterRule>();
            notYetApprovedConversionsDictionary = new Dictionary<string, string>();
        }

        public void AddTestFormsForBook(int bookNum, string regex)
        {
            var text = scrTextFrom.GetText(bookNum);
            if (text.Trim() == "")
            {
                return;
            }

            AddTestForms(text, regex);
        }

        public void AddTestForms(string text, string regex)
        {
            GetCategories();
            List<string> unconvertedSyllables;
            try
            {
                unconvertedSyllables = GetUnconvertedSyllables(text, regex);
            }
            catch (Exception e)
            {
                Alert.Show(e.Message);
                return;
            }

            for (int i = 0; i < unconvertedSyllables.Count; i++)
            {
                var fromPart = unconvertedSyllables[i];
                if (fromPart.Trim() == "")
                {
                    continue;
                }
                string convertedPart = ConvertNonMarkerText(fromPart);
                string currentConversion;
                // A syllable already approved with exactly this output is skipped; one approved
                // with a different output is queued again.
                if (approvedConversionsDictionary.TryGetValue(fromPart, out currentConversion) && convertedPart == currentConversion)
                {
                    continue;
                }
                if (notYetApprovedConversionsDictionary.ContainsKey(fromPart + " " + convertedPart))
                {
                    continue;
                }
                notYetApprovedConversionsDictionary[fromPart + " " + convertedPart] = "";
                NotYetApprovedConversions.Add(new TextConverterRule() { FromPart = fromPart, ToPart = convertedPart });
            }
        }
        private List<string> GetUnconvertedSyllables(string text, string regex)
        {
            string[] markersAndNotMarkers = Regex.Split(text, markersRegex);

            // when there are two instances of the same syllable
            // we only need to incldue the syllable once.
            // Dictionary prevents duplication.
            var syllablesDictionary = new Dictionary<string, int>();

            for (int i = 0; i < markersAndNotMarkers.Length; i += 2)
            {
                var syllables = GetSyllablesFromNonMarkerText(markersAndNotMarkers[i], regex);
                foreach (var syllable in syllables)
                {
                    syllablesDictionary[syllable] = 1;
                }
            }
            return syllablesDictionary.Keys.ToList();
        }

        private List<string> GetSyllablesFromNonMarkerText(string text, string regex)
        {
            // An empty pattern falls back to the [:s:] syllable category.
            if (regex.Trim() == "")
            {
                regex = "[:s:]";
            }
            // Wrapping the pattern in a group makes Regex.Split return each match at an odd index,
            // which the last line keeps; the placeholder is expanded after wrapping.
            regex = "(" + regex + ")";
            foreach (var cat in categories.Keys)
            {
                regex = regex.Replace(cat, categories[cat]);
            }
            // Note text.Split(new char[] {' '}) removes the space!
            var wordAndOneSeparatorArray = Regex.Split(text, regex);
            // throw away odd items which are non matches
            return wordAndOneSeparatorArray.ToList().Where((c, i) => i % 2 != 0).Select(word => word.Trim()).ToList();
        }

        public void AddApprovedConversion(string fromPart, string toPart)
        {
            // Updates both copies; a repeated from part replaces its dictionary mapping while the
            // list gains another entry.
            approvedConversions.Add(new TextConverterRule() { FromPart = fromPart, ToPart = toPart });
            approvedConversionsDictionary[fromPart] = toPart;
        }

        public void GatherMissingCharacters(int bookNum)
        {
            string allText = scrTextFrom.GetText(bookNum);
            // Markers are removed first so that their letters do not turn into rules.
            allText = Regex.Replace(allText, markersRegex, "");
            if (allText.Trim() == "")
            {
                return;
            }

            var allChars = allText.ToList().Distinct()
                .ToDictionary(ch => ch.ToString(), ch => true);

            var existingRuleCharacters = Rules.Select(rule => rule.FromPart)
                .Where(fromPart => fromPart.Length == 1)
                .Distinct()
                .ToDictionary(fromPart => fromPart, fromPart => true);

            // Each character without a single-character rule gets an identity rule at the front,
            // so new rules come before older ones, in reverse order of first appearance;
            // whitespace characters count as well.
            foreach (var ch in allChars.Keys.Where(ch => !existingRuleCharacters.ContainsKey(ch)))
            {
                Rules.Insert(0, new TextConverterRule() { FromPart = ch, ToPart = ch });
            }
        }

        void GetCategories()
        {
            categories = new Dictionary<string, string>();

            string preCharsRegexString = PreChars.ToRegexString();
            string postCharsRegexString = PostChars.ToRegexString();

            string syllableRegex = "";
            if (preCharsRegexString != "")
            {
                syllableRegex += @"[" + preCharsRegexString + "]*";
            }
            if (preCharsRegexString + postCharsRegexString != "")
            {
                syllableRegex += @"[^" + preCharsRegexString + postCharsRegexString + "]";
            }
            else
            {
                syllableRegex += ".";
            }
            if (postCharsRegexString != "")
            {
                syllableRegex += @"[" + postCharsRegexString + "]*";
            }
            categories["[:s:]"] = syllableRegex;
        }

        void WriteApprovedConversions()
        {
            var textBuilder = new StringBuilder();
            // The approved pairs are published in the target project as book REP, one paragraph
            // per pair, with the from part inside \old markers and the pairs sorted by from part.
            textBuilder.Append(@"\id REP" + "\r\n");
            textBuilder.Append(@"\c 1" + "\r\n");
            foreach (var key in approvedConversionsDictionary.Keys.OrderBy(x => x))
            {
                textBuilder.Append(@"\p \old " + key + @"\old* " + approvedConversionsDictionary[key] + "\r\n");
            }
            scrTextTo.PutText(Canon.BookIdToNumber("REP"), 0, false, textBuilder.ToString(), null);
        }

        public void SortRules()
        {
            Rules.Sort(CompareRule);
        }

        private static int CompareRule(TextConverterRule rule1, TextConverterRule rule2)
        {
            // Rules whose from part contains % come first, then longer from parts before shorter
            // ones, then ordinary string order; with rules a and ab, ab is applied before a can
            // consume its a.
            bool rule1HasPercent = rule1.FromPart.Contains("%");
            bool rule2HasPercent = rule2.FromPart.Contains("%");
            if (rule1HasPercent && !rule2HasPercent)
            {
                return -1;
            }
            else if (!rule1HasPercent && rule2HasPercent)
            {
                return 1;
            }
            // Negated so that the longer from part sorts earlier.
            int compareLength = -rule1.FromPart.Length.CompareTo(rule2.FromPart.Length);
            if (compareLength != 0)
            {
                return compareLength;
            }
            return rule1.FromPart.CompareTo(rule2.FromPart);
        }

    }

    /// <summary>
    /// A list of characters read from text with one hexadecimal code per line, used for the
    /// syllable pre and post characters.
    /// </summary>
    public class HexCharsList : List<char>
    {

        public HexCharsList(string text)
        {
            foreach (var line0 in text.Split('\n'))
            {
                string line = line0.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                int UTF16;
                try
                {
                    // A line that is not valid hexadecimal is reported and skipped, and the read
                    // goes on with the next line.
                    UTF16 = int.Parse(line,
                        System.Globalization.NumberStyles.HexNumber);
                }
                catch (Exception)
                {
                    Alert.Show("Could not convert value, ignored: " + line);
                    continue;
                }
                Add((char)UTF16);
            }
        }

        /// <summary>
        /// Appends only characters not already present, then sorts the whole list by code.
        /// </summary>
        public void AddDistinct(List<char> newChars)
        {
            foreach (char ch in newChars)
            {
                if (!Contains(ch))
                {
                    Add(ch);
                }
            }
            Sort();
        }

        public string ToRegexString()
        {
            return string.Concat(this.Select(chr => @"\u" + ((int)chr).ToString("X4")).ToArray());
        }

        public override string ToString()
        {
            // Writes one four-digit hex code per line, the format the constructor reads back.
            return string.Concat(this.Select(chr => ((int)chr).ToString("X4") + "\r\n").ToArray());
        }
    }

    /// <summary>
    /// A from and to pair, used both for conversion rules and for approved or pending syllable
    /// conversions.
    /// </summary>
    public class TextConverterRule
    {
        public string FromPart = "";
        public string ToPart = "";

        public override string ToString()
        {
            return FromPart + "/" + ToPart;
        }
    }

}
