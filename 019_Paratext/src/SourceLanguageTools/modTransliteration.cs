/*
 * Converts Hebrew and Greek text into a Latin transliteration. HebrewTrans removes cantillation
 * marks, trims verse-end marks and splits the word at each maqqef. Each piece then goes through
 * HebrewTransPiece, which maps letters and points through an ordered table and then applies a
 * fixed chain of rewrites: furtive patah, qamets read as o, doubled-letter reduction, shewa, the
 * divine name and long vowels. GreekTrans strips b/i tags, normalizes to NFC, rewrites
 * rough-breathing diphthongs and nasal gamma, and then maps the string one character at a time.
 * Both paths share RegexReplace, which caches one compiled Regex per pattern.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using PtxUtils;

namespace Paratext.SourceLanguageTools
{
	/// These routines handle the conversion of the traditional
	/// Hebrew and Greek accents to a simplified transliteration format.
	public static class modTransliteration
	{
		#region Transliteration

		#region String arrays

		// Be sure that the Hebrew characters below are using Unicode NFC normalization form so that they can be consistently compared with modTransliteration.RemoveHebrewAccents.
		private static readonly string[] hebrewTransLookup = {
			"שְּׁ", "ššְ",
			"שִּׁ", "ššִ",
			"שֶּׁ", "ššֶ",
			"שַּׁ", "ššַ",
			"שָּׁ", "ššָ",
			"שֹּׁ", "ššֹ",
			"שֻּׁ", "ššֻ",
			"שָּׂ", "śśָ",
			"שָּׂ", "śśָ",
			"שֹּׂ", "śśֹ",
			"שּׂ", "śś",
			"שּׂ", "śś",
			"שּׁ", "šš",
			"שּׁ", "šš",
			"שְׂ", "śְ",
			"שִׂ", "śִ",
			"שֵׂ", "śֵ",
			"שֶׂ", "śֶ",
			"שַׂ", "śַ",

			"שָׂ", "śָ",
			"שֹׂ", "śֹ",
			"שֻׂ", "śֻ",
			"שְׁ", "šְ",
			"שִׁ", "šִ",
			"שֵׁ", "šֵ",
			"שֶׁ", "šֶ",
			"שַׁ", "šַ",
			"שָׁ", "šָ",
			"שֹׁ", "šֹ",
			"שֻׁ", "šֻ",
			"בּ", "bb",
			"גּ", "gg",
			"דּ", "dd",
			"הּ", "h",
			"וּ", "ww",
			"זּ", "zz",
			"טּ", "ṭṭ",
			"יּ", "yy",
			"ךּ", "kk",
			"כּ", "kk",
			"לּ", "ll",
			"מּ", "mm",
			"נּ", "nn",
			"סּ", "ss",
			"פּ", "pp",
			"צּ", "ṣṣ",
			"קּ", "qq",
			"רּ", "rr",
			"שׂ", "ś",
			"שׁ", "š",
			"תּ", "tt",
			"־", "@", // Temporary replacement for hyphen
			"ֽ", "!",

			"א", "ʾ",
			"ב", "b",
			"ג", "g",
			"ד", "d",
			"ה", "h",
			"ו", "w",
			"ז", "z",
			"ח", "ḥ",
			"ט", "ṭ",
			"י", "y",
			"ך", "k",
			"כ", "k",
			"ל", "l",
			"ם", "m",
			"מ", "m",
			"ן", "n",
			"נ", "n",
			"ס", "s",
			"ע", "ʿ",
			"ף", "p",
			"פ", "p",
			"ץ", "ṣ",
			"צ", "ṣ",
			"ק", "q",
			"ר", "r",
			"ש", "",
			"ת", "t",
			"ְ", "%", // Change so we don't have to deal with complicated "replace" patterns
			"ֱ", "ĕ",
			"ֲ", "ă",
			"ֳ", "ŏ",
			"ִ", "i",
			"ֵ", "ē",
			"ֶ", "e",
			"ַ", "a",
			"ָ", "ā",
			"ֹ", "o",
			"ֻ", "u",
			"ֺ", "O",
			"~", " ",
			"_", " "
		};

		/// <summary>
		/// Characters copied unchanged without a trace warning when greekTransLookup has no entry
		/// for them. The Latin letters here are the ones that GreekTrans's earlier replacements
		/// ("hai", "Heu", "ng", "nch", "nx", "nk") put into the string. A repeated entry such as
		/// 'h' is simply ignored by the HashSet.
		/// </summary>
		private static readonly HashSet<char> greekCopyChars = new HashSet<char>
			(
					new char[] {
						' ',
						'\u2003',
						'-',
						',',
						'1', '2', '3', '4', '5', '6', '7', '8', '9', '0',
						'(',
						'D',
						'C',
						')',
						'…',
						'[',
						']',
						'H',
						'h',
						'a',
						'i',
						'e',
						'u',
						'n',
						'g',
						'c',
						'h',
						'x',
						'k'
					}
				);

		/// <summary>
		/// Keys are single precomposed characters, which is why GreekTrans normalizes to NFC first.
		/// A rough breathing adds a leading h/H, and iota-subscript forms map like their base
		/// vowel; for example, 'ᾧ' gives "hō".
		/// </summary>
		private static readonly Dictionary<char, string> greekTransLookup = new Dictionary<char, string>
		{
			{ 'Α', "A" },
			{ 'Ἀ', "A" },
			{ 'Ἄ', "A" },
			{ 'Ἆ', "A" },
			{ 'Ἁ', "Ha" },
			{ 'Ἃ', "Ha" },
			{ 'Ἅ', "Ha" },
			{ 'α', "a" },
			{ 'ά', "a" },
			{ 'ὰ', "a" },
			{ 'ἀ', "a" },
			{ 'ἂ', "a" },
			{ 'ἄ', "a" },
			{ 'ᾳ', "a" },
			{ 'ᾴ', "a" },
			{ 'ᾶ', "a" },
			{ 'ᾷ', "a" },
			{ 'ἆ', "a" },
			{ 'ἁ', "ha" },
			{ 'ἃ', "ha" },
			{ 'ἅ', "ha" },
			{ 'ᾅ', "ha" },
			{ 'Β', "B" }, { 'β', "b" },
			{ 'Γ', "G" }, { 'γ', "g" },
			{ 'Δ', "D" }, { 'δ', "d" },
			{ 'Ε', "E" },
			{ 'Ἑ', "He" },
			{ 'Ἓ', "He" },
			{ 'Ἕ', "He" },
			{ 'ε', "e" },
			{ 'ἑ', "he" },
			{ 'ἕ', "he" },
			{ 'ἓ', "he" },
			{ 'Ἐ', "E" },
			{ 'Ἔ', "E" },
			{ 'ἐ', "e" },
			{ 'ὲ', "e" },
			{ 'έ', "e" },
			{ 'ἔ', "e" },
			{ 'Ζ', "Z" }, { 'ζ', "z" },
			{ 'Η', "Ē" },
			{ 'Ἤ', "Ē" },
			{ 'Ἠ', "Ē" },
			{ 'Ἢ', "Ē" },
			{ 'Ἦ', "Ē" },
			{ 'Ἥ', "Hē" },
			{ 'Ἡ', "Hē" },
			{ 'η', "ē" },
			{ 'ή', "ē" },
			{ 'ὴ', "ē" },
			{ 'ἢ', "ē" },
			{ 'ἤ', "ē" },
			{ 'ἠ', "ē" },
			{ 'ᾐ', "ē" },
			{ 'ᾔ', "ē" },
			{ 'ῆ', "ē" },
			{ 'ἦ', "ē" },
			{ 'ᾖ', "ē" },
			{ 'ῇ', "ē" },
			{ 'ῃ', "ē" },
			{ 'ῄ', "ē" },
			{ 'ἡ', "hē" },
			{ 'ἣ', "hē" },
			{ 'ἧ', "hē" },
			{ 'ᾗ', "hē" },
			{ 'ἥ', "hē" },
			{ 'Θ', "Th" }, { 'θ', "th" },
			{ 'Ι', "I" },
			{ 'Ἰ', "I" },
			{ 'Ἴ', "I" },
			{ 'Ἵ', "Hi" },
			{ 'ι', "i" },
			{ 'ί', "i" },
			{ 'ὶ', "i" },
			{ 'ἰ', "i" },
			{ 'ϊ', "i" },
			{ 'ῒ', "i" },
			{ 'ἴ', "i" },
			{ 'ΐ', "i" },
			{ 'ῖ', "i" },
			{ 'ἶ', "i" },
			{ 'ἳ', "hi" },
			{ 'ἵ', "hi" },
			{ 'ἷ', "hi" },
			{ 'Ἱ', "Hi" },
			{ 'ἱ', "hi" },
			{ 'Κ', "K" }, { 'κ', "k" },
			{ 'Λ', "L" }, { 'λ', "l" },
			{ 'Μ', "M" }, { 'μ', "m" },
			{ 'Ν', "N" }, { 'ν', "n" },
			{ 'Ξ', "X" }, { 'ξ', "x" },
			{ 'Ο', "O" },
			{ 'Ὀ', "O" },
			{ 'Ὄ', "O" },
			{ 'Ὁ', "Ho" },
			{ 'Ὃ', "Ho" },
			{ 'Ὅ', "Ho" },
			{ 'ο', "o" }, { 'o', "o" },
			{ 'ό', "o" },
			{ 'ὸ', "o" },
			{ 'ὀ', "o" },
			{ 'ὄ', "o" },
			{ 'ὁ', "ho" },
			{ 'ὅ', "ho" },
			{ 'ὃ', "ho" },
			{ 'Π', "P" }, { 'π', "p" },
			{ 'Ρ', "R" },
			{ 'Ῥ', "R" },
			{ 'ρ', "r" },
			{ 'ῥ', "r" },
			{ 'Σ', "S" }, { 'σ', "s" }, { 'ς', "s" },
			{ 'Τ', "T" }, { 'τ', "t" },
			{ 'Υ', "U" },
			{ 'Ὕ', "U" },
			{ 'Ὑ', "Hu" },
			{ 'υ', "u" },
			{ 'ύ', "u" },
			{ 'ὐ', "u" },
			{ 'ὔ', "u" },
			{ 'ὒ', "u" },
			{ 'ΰ', "u" },
			{ 'ῦ', "u" },
			{ 'ὖ', "u" },
			{ 'ϋ', "u" },
			{ 'ὺ', "u" },
			{ 'ὑ', "hu" },
			{ 'ὓ', "hu" },
			{ 'ὕ', "hu" },
			{ 'ὗ', "hu" },
			{ 'Φ', "Ph" }, { 'φ', "ph" },
			{ 'Χ', "Ch" }, { 'χ', "ch" },
			{ 'Ψ', "Ps" }, { 'ψ', "ps" },
			{ 'Ω', "Ō" },
			{ 'Ὦ', "Ō" },
			{ 'Ὥ', "Hō" },
			{ 'Ὧ', "Hō" },
			{ 'Ὡ', "Hō" },
			{ 'ω', "ō" },
			{ 'ώ', "ō" },
			{ 'ὤ', "ō" },
			{ 'ῳ', "ō" },
			{ 'ῴ', "ō" },
			{ 'ὼ', "ō" },
			{ 'ὠ', "ō" },
			{ 'ὢ', "ō" },
			{ 'ᾠ', "ō" },
			{ 'ῶ', "ō" },
			{ 'ὦ', "ō" },
			{ 'ῷ', "ō" },
			{ 'ᾧ', "hō" },
			{ 'ὧ', "hō" },
			{ 'ὥ', "hō" },
			{ 'ὡ', "hō" },
			{ ',', " " },
			{ '᾽', "'" }
		};

		#endregion

		// Second, transliterate Hebrew (usually with accents removed already) strings.
		public static string HebrewTrans(string hebString, bool dataFromETCBC = false)
		{
			// Null or empty input returns "" before any processing.
			if (string.IsNullOrEmpty(hebString))
				return "";
			// Accents and meteg go first, so the lookup table's keys, which carry only vowel
			// points, dagesh and shin/sin dots, can match.
			hebString = RemoveHebrewAccents(hebString ?? "");
			// Only trailing sof pasuq, paseq and no-break spaces are trimmed; the same marks in
			// the middle are kept.
			hebString = hebString.TrimEnd(new[] { '׃', '׀', '\u00A0' });
			var displayString = "";
			// A leading maqqef becomes a leading "-" in the output. For example, "־X" yields "-"
			// followed by X's transliteration.
			if (hebString.Length > 0 && hebString[0] == '\u05be') // maqqef
			{
				displayString = "-";
				hebString = hebString.Substring(1);
			}

			// The pieces are joined with "-", and maqqefAfter is true for every piece but the
			// last. An empty piece, from adjacent maqqefs, contributes only its hyphen.
			var transPieces = hebString.Split(new[] { '־' });      // The text may contain maqqef. Split/process/merge
			for (var iPiece = 0; iPiece < transPieces.Length; iPiece++)
			{
				if (iPiece > 0)
					displayString = displayString + "-";
				if (transPieces[iPiece].Length > 0)
					displayString = displayString + HebrewTransPiece(transPieces[iPiece], iPiece + 1 < transPieces.Length, dataFromETCBC);
			}
			return displayString;
		}

		private static string HebrewTransPiece(string tString, bool maqqefAfter, bool dataFromETCBC)
		{
			var prefixString = "";

			// One or two leading asterisks are held aside and put back in front of the finished
			// result.
			if (tString[0] == '*')  // Highlighted word
			{
				if (tString[1] == '*')
				{
					prefixString = "**";
					tString = tString.Substring(2);
				}
				else
				{
					prefixString = "*";
					tString = tString.Substring(1);
				}
			}
			// Moves a dagesh written after a vowel so that it sits right after its letter (letter,
			// vowel, dagesh becomes letter, dagesh, vowel), which is the order the table keys use.
			tString = RegexReplace(tString, "([־|ֽ|א|ב|ג|ד|ה|ו|ז|ח|ט|י|ך|כ|ל|ם|מ|ן|נ|ס|ע|ף|פ|ץ|צ|ק|ר|ת])([ְ|ֱ|ֲ|ֳ|ִ|ֵ|ֶ|ַ|ָ|ֹ|ֻ])ּ", "$1ּ$2");
			if (dataFromETCBC)
				tString = StringUtils.NormalizeHebrew(tString);

			// Pairs are applied in table order, so the longer shin and dagesh combinations are
			// replaced before the bare letters; moving an entry changes the results. A dagesh
			// letter becomes a doubled Latin letter, shewa becomes "%" and meteg becomes "!".
			for (var iString = 0; iString < hebrewTransLookup.Length; iString += 2)
				tString = tString.Replace(hebrewTransLookup[iString], hebrewTransLookup[iString + 1]);

			// Furtive patah under a final ayin or het comes out after the consonant and is swapped
			// before it. For example, רוּחַ gives "rwwḥa", then "rwwaḥ" at the next line, then
			// "rûaḥ" at the ww rule.
			tString = RegexReplace(tString, "ʿa$|ʿa(?=-\\d+$)", "aʿ");
			tString = RegexReplace(tString, "\\u1e25a$|\\u1e25a(?=-\\d+$)", "aḥ");

			// Holem after a consonant and waw becomes ô. Waw with U+05BA ("O") is turned back to a
			// consonantal "wo".
			tString = RegexReplace(tString, "([ʾbgdhwzḥṭklmnsʿpṣqrśšty])wo", "$1ô");
			tString = RegexReplace(tString, "wO", "wo");
			tString = RegexReplace(tString, "([ʾbgdhwzḥṭklmnsʿpṣqrśšty])ww", "$1û");

			// Qamets before a doubled (dagesh) consonant is read as o; for example, "kāll" becomes
			// "koll".
			tString = tString.Replace("ābb", "obb");
			tString = tString.Replace("āgg", "ogg");
			tString = tString.Replace("ādd", "odd");
			tString = tString.Replace("āzz", "ozz");
			tString = tString.Replace("āṭṭ", "oṭṭ");
			tString = tString.Replace("āyy", "oyy");
			tString = tString.Replace("ākk", "okk");
			tString = tString.Replace("āll", "oll");
			tString = tString.Replace("āmm", "omm");
			tString = tString.Replace("ānn", "onn");
			tString = tString.Replace("āss", "oss");
			tString = tString.Replace("āpp", "opp");
			tString = tString.Replace("āṣṣ", "oṣṣ");
			tString = tString.Replace("āqq", "oqq");
			tString = tString.Replace("āśś", "ośś");
			tString = tString.Replace("āšš", "ošš");
			tString = tString.Replace("ātt", "ott");

			// Qamets followed by a consonant, a shewa and a dagesh b/g/d/k/p/t becomes o, and the
			// shewa and the doubling both drop.
			tString = RegexReplace(tString, "ā([ʾbgdhwzḥṭklmnsʿpṣqrśšty])%bb", "o$1b");
			tString = RegexReplace(tString, "ā([ʾbgdhwzḥṭklmnsʿpṣqrśšty])%gg", "o$1g");
			tString = RegexReplace(tString, "ā([ʾbgdhwzḥṭklmnsʿpṣqrśšty])%dd", "o$1d");
			tString = RegexReplace(tString, "ā([ʾbgdhwzḥṭklmnsʿpṣqrśšty])%kk", "o$1k");
			tString = RegexReplace(tString, "ā([ʾbgdhwzḥṭklmnsʿpṣqrśšty])%pp", "o$1p");
			tString = RegexReplace(tString, "ā([ʾbgdhwzḥṭklmnsʿpṣqrśšty])%tt", "o$1t");

			// In a piece followed by maqqef, a qamets in a final closed syllable becomes o. For
			// example, כָּל־ gives "kkāl", then "kkol", and after the doubled-letter step "kol".
			if (maqqefAfter)
				tString = RegexReplace(tString, "ā([ʾbgdhwzḥṭklmnsʿpṣqrśšty])%?$", "o$1");
			tString = RegexReplace(tString, "ā([ʾbgdhwzḥṭklmnsʿpṣqrśšty])%([ʾ|h|w|z|ḥ|ṭ|y|l|m|n|s|ʿ|ṣ|q|r|ś|š])", "o$1$2");
			// Qamets before a consonant carrying hatef qamets (ŏ) also becomes o.
			tString = RegexReplace(tString, "ā([ʾbgdhwzḥṭklmnsʿpṣqrśšty])ŏ", "o$1ŏ");

			// Remove duplicated letters 
			tString = tString.Replace("!", "");
			// A doubled letter is reduced to one at the start of the piece or after "@", a space
			// or a no-break space. For b, g, d, k, p and t, "%" (shewa) also counts, so only these
			// six are undoubled after a shewa; for example, "bbārā" becomes "bārā".
			tString = RegexReplace(tString, $"(?<=[@% {'\u00A0'}])bb|^bb", "b");
			tString = RegexReplace(tString, $"(?<=[@% {'\u00A0'}])gg|^gg", "g");
			tString = RegexReplace(tString, $"(?<=[@% {'\u00A0'}])dd|^dd", "d");
			tString = RegexReplace(tString, $"(?<=[@% {'\u00A0'}])kk|^kk", "k");
			tString = RegexReplace(tString, $"(?<=[@% {'\u00A0'}])pp|^pp", "p");
			tString = RegexReplace(tString, $"(?<=[@% {'\u00A0'}])tt|^tt", "t");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])ll|^ll", "l");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])mm|^mm", "m");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])nn|^nn", "n");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])qq|^qq", "q");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])rr|^rr", "r");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])ss|^ss", "s");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])śś|^śś", "ś");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])šš|^šš", "š");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])ṭṭ|^ṭṭ", "ṭ");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])ṣṣ|^ṣṣ", "ṣ");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])ww|^ww", "w");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])yy|^yy", "y");
			tString = RegexReplace(tString, $"(?<=[@ {'\u00A0'}])zz|^zz", "z");

			// A shewa that closes a syllable, meaning it follows a vowel and consonant and comes
			// before a consonant, is silent and removed; for example, "yiš%mor" becomes "yišmor".
			tString = RegexReplace(tString,
				"([aeiouāēêîôû][ʾbgdhwzḥṭklmnsʿpṣqrśšty])%([ʾbgdhwzḥṭklmnsʿpṣqrśšty])",
				"$1$2");

			// A shewa at the end of the piece, before a trailing "-digits" or before spaces is
			// dropped too.
			tString = RegexReplace(tString, "%$|%(?=-\\d+$)|%(?= +)", "");     // Remove shewa at end of word

			// Any shewa still left is vocal and shown as ǝ.
			tString = tString.Replace("%", "ǝ"); // Shwa reinserted if needed

			// A word-initial waw directly followed by a consonant becomes û. For example, וּמֶלֶךְ
			// gives "wwmelek", then "wmelek" after the ^ww rule, then "ûmelek".
			tString = RegexReplace(tString,
				$"((?<=[@ {'\u00A0'}])w|^w)([{"ʾbgdhwzḥṭklmnsʿpṣqrśšty"}])",
				"û$2");

			// Applies only when the first vowel in the piece comes after position 0: an initial y
			// followed directly by a consonant gets ǝ inserted.
			if (tString.IndexOfAny("aeiouāēêîôû".ToCharArray()) > 0)
				tString = RegexReplace(tString, "^y([ʾbgdhwzḥṭklmnsʿpṣqrśšty])", "yǝ$1");

			// A single-word exception, applied before the divine-name handling.
			tString = tString.Replace("yāṭbātāh", "yoṭbātāh");
			// Do YHWH next
			var yYHWH = RegexReplace(tString, "y[ăǝĕ]?ho?w[āi]h", "yhwh");
			// A shorter result means the divine-name pattern matched and was collapsed to "yhwh".
			// When more than those four letters remain, the vowel after each consonant anywhere in
			// the piece is dropped.
			if (yYHWH.Length < tString.Length)
			{   // Found YHWH in its several representations
				if (yYHWH.Length > 4 && yYHWH.Length < tString.Length) // Entire word may have been "YHWH"
																	   // Remove vowels inside of YHWH
					yYHWH = RegexReplace(yYHWH, "([ʾbgdhwzḥṭklmnsʿpṣqrśšty])([aeiouāēêîôû])", "$1");
				tString = yYHWH;
			}
			// Hireq or tsere followed by a yod and a consonant becomes î or ê; for example, "šiyr"
			// becomes "šîr".
			tString = RegexReplace(tString, "ēy([ʾbgdhwzḥṭklmnsʿpṣqrśšt])", "ê$1");
			tString = RegexReplace(tString,
				"iy([ʾbgdhwzḥṭklmnsʿpṣqrśšt])",
				"î$1");
			// Handles the same yod before a final furtive-patah guttural, and at the end of the
			// piece or before a "-digits" suffix.
			tString = RegexReplace(tString, "ēy(a[ʿhḥ])$", "ê$1");
			tString = RegexReplace(tString, "iy(a[ʿhḥ])$", "î$1");
			tString = RegexReplace(tString, "\\u0113y$|\\u0113y(?=-\\d+$)", "ê");
			tString = RegexReplace(tString, "iy$|iy(?=-\\d+$)", "î");
			// Turns "@" back into a real hyphen in the output.
			tString = tString.Replace("@", "-");
			if (prefixString.Length > 0)
				tString = prefixString + tString;

			return tString;
		}

		// Third, transliterate Greek strings.
		public static string GreekTrans(string tString)
		{
			// Null becomes "", and bold and italic tags are removed so their Latin letters are not
			// copied into the result.
			tString = (tString ?? "").Replace("<b>", "");
			tString = tString.Replace("</b>", "");
			tString = tString.Replace("<i>", "");
			tString = tString.Replace("</i>", "");

			// NFC makes precomposed letters match single-character keys; decomposed input would
			// otherwise leave combining marks that are copied and warned about one by one.
			tString = tString.Normalize(NormalizationForm.FormC);


			// A rough breathing on the second vowel of a diphthong moves its h to the front: "αἱ"
			// becomes "hai" rather than the "ahi" the per-character lookup would give.
			tString = RegexReplace(tString, "(α)(ἱ|ἷ|ἳ)", "hai");
			tString = RegexReplace(tString, "(ε)(ἱ|ἷ|ἳ)", "hei");
			tString = RegexReplace(tString, "(ο)(ἱ|ἷ|ἳ)", "hoi");
			tString = tString.Replace("υἱ", "hui");
			tString = tString.Replace("οὓ", "hou");
			tString = tString.Replace("Εὕ", "Heu");
			tString = tString.Replace("οὗ", "hou");
			tString = tString.Replace("εἵ", "hei");
			tString = tString.Replace("Αἱ", "Hai");
			tString = tString.Replace("Οἱ", "Hoi");
			tString = tString.Replace("Υἱ", "Hui");

			// Gamma before γ, χ, ξ or κ is nasal; for example, "ἄγγελος" becomes "ἄngελος" and
			// then "angelos".
			tString = tString.Replace("γγ", "ng");
			tString = tString.Replace("γχ", "nch");
			tString = tString.Replace("γξ", "nx");
			tString = tString.Replace("γκ", "nk");
			// Gamma at the end of the string, before a "-digits" suffix or before spaces also
			// becomes n.
			tString = RegexReplace(tString, "γ$|γ(?=-\\d+$)|γ(?= +)", "n");
			// A hyphen between two non-digits becomes a space, while a hyphen next to a digit,
			// such as a "-3" suffix, is kept.
			tString = RegexReplace(tString, "(\\D)-(\\D)", "$1 $2");

			var sb = new StringBuilder();
			if (!string.IsNullOrEmpty(tString))
			{
				for (var gc = 0; gc <= tString.Length - 1; gc++)
				{
					var c = tString[gc];
					// A character in the map is replaced by its mapping. Any other character is
					// copied as is, and a warning is traced unless it is in greekCopyChars.
					if (greekTransLookup.TryGetValue(c, out var trans))
					{
						sb.Append(trans);
					}
					else
					{
						if (!greekCopyChars.Contains(c))
							Trace.TraceWarning($"{tString}: [{c}] is not in the Greek-Latin mapping");
						sb.Append(c);
					}
				}
			}

			return sb.ToString();
		}
		#endregion

		/// <summary>
		/// Removes cantillation marks U+0591 to U+05AF and meteg U+05BD, but keeps vowel points
		/// from U+05B0 on, dagesh and the shin/sin dots.
		/// </summary>
		public static string RemoveHebrewAccents(string tString)
		{
			var hebText = "";

			for (var iTString = 0; iTString <= tString.Length - 1; iTString++)
			{
				var tChar = tString[iTString];
				// Meteg is never appended. A combining grapheme joiner right after it is skipped
				// as well by moving the index forward one extra step.
				if (tChar == '\u05BD')
				{ // Meteg
					if (iTString < tString.Length - 1 && tString[iTString + 1] == '\u034F')
						iTString += 1; // Remove grapheme joiner, too
				}
				else
				{
					if (tChar >= '\u0591' && tChar <= '\u05AF')
						continue;
					hebText += tChar;
				}
			}

			return hebText;
		}

		/// <summary>
		/// Caches compiled patterns by their text. Every call in this class passes a constant
		/// pattern, so the cache stays bounded.
		/// </summary>
		private static readonly Dictionary<string, Regex> compiledRegexes
			= new Dictionary<string, Regex>();

		/// <summary>
		/// The lock guards only the dictionary lookup and insert. Replace runs outside the lock on
		/// the shared Regex instance.
		/// </summary>
		private static string RegexReplace(string text, string pattern, string replacement)
		{
			Regex re;
			lock (compiledRegexes)
			{
				if (!compiledRegexes.TryGetValue(pattern, out re))
					compiledRegexes[pattern] = re = new Regex(pattern, RegexOptions.Compiled);
			}
			return re.Replace(text, replacement);
		}
	}
}
