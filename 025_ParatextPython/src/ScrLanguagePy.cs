/*
 * Gives Python scripts one Paratext language's text rules: footnote callers, string comparison,
 * character categories, and case and diacritic conversion. The constructor looks the language up
 * by name once and keeps it. Compare builds a collator from that language on first use and reuses
 * it afterwards.
 */
using Paratext.Data;
using Paratext.Data.Languages;
using PtxUtils;
using System;
using System.Collections.Generic;
using UnicodeHelper;

namespace Paratext.Python
{
    public sealed class ScrLanguagePy
    {
        readonly ScrLanguage language;
        /// <summary>
        /// Null until the first Compare call, which creates the collator and caches it here.
        /// </summary>
        private IComparer<string> comparer;

        public ScrLanguagePy(string languageName)
        {
            language = ScrTextCollection.GetLanguage(languageName, false, true, null);
        }

        public string FootnoteCallers { get { return language.FootnoteCallers; } }

        public int Compare(string s1, string s2, int ignoreCase)
        {
            if (comparer == null)
                comparer = ParatextStringCollator.CreateStringCollator(language, false);
            // Any nonzero value means ignore case. Both strings are lowered with invariant rules
            // before the collator sees them, so "Abc" and "abc" compare equal.
            if (ignoreCase != 0)
            {
                s1 = s1.ToLowerInvariant();
                s2 = s2.ToLowerInvariant();
            }
            return comparer.Compare(s1, s2);
        }

        public int GeneralCategory(int ch)
        {
            // Word-medial punctuation gives 100, which lies outside the UnicodeCategory numbers (0
            // to 29), so callers can tell it apart. The int is cast to char first, so code points
            // above U+FFFF lose their high bits.
            if (language.CharacterCategorizer.IsWordMedialPunctuation((UCodepoint)(char)ch))
                return 100;
            return (int)Char.GetUnicodeCategory((char)ch);
        }

        public string ToBase(string text)
        {
            return text.RemoveDiacritics();
        }

        public string ToLower(string text)
        {
            return language.CharacterCategorizer.ToLower(text);
        }

        public string ToUpper(string text)
        {
            return language.CharacterCategorizer.ToUpper(text);
        }
    }
}
