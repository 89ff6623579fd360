using System.Collections.Generic;
using System.Linq;



namespace PtxUtils
{
    /// <summary>
    /// A class used to determine the script to which a particular text string belongs based upon Unicode character ranges.
    /// </summary>
    public class TTFScriptRange
    {
        /// <summary>
        /// Four-letter script tag as listed in the table below, or "lao"/"yi" where the table uses
        /// a shorter tag.
        /// </summary>
        public string ScriptName;
        /// <summary>
        /// Either "rtl" or "ltr"; GetScriptInfo passes it through unchanged.
        /// </summary>
        public string ScriptDir;
        /// <summary>
        /// Empty when the table gives no default language for the script.
        /// </summary>
        public string LangID;
        /// <summary>
        /// StartChar and EndChar are both inclusive, so a character equal to either bound matches.
        /// </summary>
        public char StartChar;
        public char EndChar;

        public TTFScriptRange(string scriptName, string scriptDir, string langID, char startChar, char endChar)
        {
            ScriptName = scriptName;
            ScriptDir = scriptDir;
            LangID = langID;
            StartChar = startChar;
            EndChar = endChar;
        }

    }

    /// <summary>
    /// A utility class used to determine the script to which a particular text string belongs.
    /// </summary>
    public static class TTFScriptNameFinder
    {
        /// <summary>
        /// Filled once by the static constructor and never changed afterwards, so lookups need no
        /// locking.
        /// </summary>
        private static readonly List<TTFScriptRange> scripts = new List<TTFScriptRange>();

        /// <summary>
        /// Populate the collection of TTF script ranges.
        /// </summary>
        static TTFScriptNameFinder()
        {
            // These are all the scripts supported in the currently latest version of the spec:
            //  Syriac, Arabic, Armenian, Bengali, Bopomofo, Canadian Aboriginal, Cherokee, CJK, Cyrillic, Devanagari, Ethiopic, Georgian, Greek, Gujarati, Gurmukhi, Hangul, Hebrew, Kana, Kannada,
            //  Khmer, Lao, Malayalam, Mongolian, Myanmar, Oriya, Sinhala, Tamil, Telugu, Thaana, Thai, Tibetan, Yi, and what they are calling "Default" (Roman).
            //  There are disagrements about the official abbreviated names, either 3 or 4 letter long:
            //      Ethiopic: ethi/ethp     Hangul: hang/hngl
            //      Malayalam: mlym/mlmp    Myanmar: mymr/mymr
            //      Telugu: telu/tely       Thaana: thaa/thna
            //      Tibetan: tibt/tibt      Yi: yi/yiii
            //      Default: latn/dflt
            // These scripts don't seem to be supported in the latest version of the specification (some possibly in previous versions?):
            //      Linear B (0x10000-0x1007F), Kharoshthi (0x10A00-0x10A5F), Tai Le (0x1950-0x197F), and Unified Canadian Syllabics (0x1400-0x167f)
            //      also Deseret and various Coptic

            // Order scripts by where they are generally found in the Unicode encoding...
            scripts.Add(new TTFScriptRange("syrc", "rtl", "", '\u0700', '\u074f'));
            // Special or extended Arabic character codepoints are sprinkled in several additional Unicode ranges.
            scripts.Add(new TTFScriptRange("arab", "rtl", "ar", '\u0600', '\u06ff'));
            // Armenian and Hebrew follow Arabic here but sit below it in Unicode; only list order
            // decides which range wins.
            scripts.Add(new TTFScriptRange("armn", "ltr", "hy", '\u0530', '\u058f'));
            scripts.Add(new TTFScriptRange("beng", "ltr", "bn", '\u0980', '\u09ff'));
            scripts.Add(new TTFScriptRange("bopo", "ltr", "", '\u3100', '\u312f'));
            // Overlaps no other entry here, so its place in the list does not affect results.
            scripts.Add(new TTFScriptRange("cans", "ltr", "", '\u1400', '\u167f'));
            scripts.Add(new TTFScriptRange("cher", "ltr", "", '\u13a0', '\u13ff'));
            scripts.Add(new TTFScriptRange("hani", "ltr", "zh", '\u4e00', '\u9fbf'));
            scripts.Add(new TTFScriptRange("cyrl", "ltr", "ru", '\u0400', '\u04ff'));
            scripts.Add(new TTFScriptRange("deva", "ltr", "hi", '\u0900', '\u097f'));
            scripts.Add(new TTFScriptRange("ethi", "ltr", "am", '\u1200', '\u137f'));
            scripts.Add(new TTFScriptRange("geor", "ltr", "ka", '\u10a0', '\u10ff'));
            scripts.Add(new TTFScriptRange("grek", "ltr", "el", '\u0370', '\u03ff'));
            scripts.Add(new TTFScriptRange("gujr", "ltr", "gu", '\u0a80', '\u0aff'));
            scripts.Add(new TTFScriptRange("guru", "ltr", "", '\u0a00', '\u0a7f'));
                // Hangul Jamo: Start of Hangul, main section
            scripts.Add(new TTFScriptRange("jamo", "ltr", "ko", '\u1100', '\u11ff'));
            scripts.Add(new TTFScriptRange("hang", "ltr", "ko", '\uac00', '\ud7af'));
            // Covers the whole Hebrew block.
            scripts.Add(new TTFScriptRange("hebr", "rtl", "he", '\u0590', '\u05ff'));
                // Additional CJK
            scripts.Add(new TTFScriptRange("kana", "ltr", "ja", '\u3040', '\u309f'));
            scripts.Add(new TTFScriptRange("knda", "ltr", "kn", '\u0c80', '\u0cff'));
            // A second "kana" entry for the next block; both blocks resolve to the same tag and
            // language.
            scripts.Add(new TTFScriptRange("kana", "ltr", "ja", '\u30a0', '\u30ff'));
            scripts.Add(new TTFScriptRange("khmr", "ltr", "km", '\u1780', '\u17ff'));
            scripts.Add(new TTFScriptRange("lao", "ltr", "lo", '\u0e80', '\u0eff'));
            scripts.Add(new TTFScriptRange("mlym", "ltr", "ml", '\u0d00', '\u0d7f'));
            scripts.Add(new TTFScriptRange("mong", "ltr", "mn", '\u1800', '\u18af'));
            scripts.Add(new TTFScriptRange("mymr", "ltr", "my", '\u1000', '\u109f'));
            scripts.Add(new TTFScriptRange("orya", "ltr", "or", '\u0b00', '\u0b7f'));
            scripts.Add(new TTFScriptRange("sinh", "ltr", "si", '\u0d80', '\u0dff'));
            scripts.Add(new TTFScriptRange("taml", "ltr", "ta", '\u0b80', '\u0bff'));
            scripts.Add(new TTFScriptRange("telu", "ltr", "te", '\u0c00', '\u0c7f'));
            scripts.Add(new TTFScriptRange("thaa", "ltr", "", '\u0780', '\u07bf'));
            scripts.Add(new TTFScriptRange("thai", "ltr", "th", '\u0e00', '\u0e7f'));
            scripts.Add(new TTFScriptRange("tibt", "ltr", "bo", '\u0f00', '\u0fff'));
            scripts.Add(new TTFScriptRange("yi", "ltr", "ii", '\ua000', '\uaf8f'));
            // Spans 'A' through 'z', so the six punctuation characters between 'Z' and 'a' also
            // count as Latin. This entry is last, so any other script in the text wins over Latin.
            scripts.Add(new TTFScriptRange("latn", "ltr", "", '\u0041', '\u007a'));
        }

        /// <summary>
        /// Get and return the first script range that contains any character of the specified text.
        /// </summary>
        /// <param name="text">The string with text to identify.</param>
        private static TTFScriptRange GetScriptRange(string text)
        {
            // Scripts are tried in list order and the first with any match wins, so mixed text
            // gets the earliest listed script, not the most common one. For "Hello שלום", "hebr"
            // beats "latn". A null text throws; empty text matches nothing.
            return scripts.FirstOrDefault(scriptRange => text.Any(cc => cc >= scriptRange.StartChar && cc <= scriptRange.EndChar));
        }

        /// <summary>
        /// Get and return the name of the first script that contains any character of the specified text.
        /// </summary>
        /// <param name="text">The string with text to identify.</param>
        public static string GetScriptName(string text)
        {
            TTFScriptRange scriptRange = GetScriptRange(text);
            // Returns an empty string, not null, when no character falls in any range.
            return (scriptRange == null) ? "" : scriptRange.ScriptName;
        }

        /// <summary>
        /// Get and return the language ID of the first script that contains any character of the specified text.
        /// </summary>
        /// <param name="text">The string with text to identify.</param>
        public static string GetLangID(string text)
        {
            TTFScriptRange scriptRange = GetScriptRange(text);
            return (scriptRange == null) ? "" : scriptRange.LangID;
        }

        /// <summary>
        /// Get and return an array containing the script name, direction and language ID of the first script that contains any character of the specified text.
        /// </summary>
        /// <param name="text">The string with text to identify.</param>
        public static string[] GetScriptInfo(string text)
        {
            TTFScriptRange scriptRange = GetScriptRange(text);
            // Unlike the other getters, unmatched or empty text falls back to Latin left-to-right
            // with no language.
            return (scriptRange == null) ? new[] { "latn", "ltr", "" } : new[] { scriptRange.ScriptName, scriptRange.ScriptDir, scriptRange.LangID };
        }
    }
}
