using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PtxUtils;

namespace Paratext.Data
{
	/// <summary>
	/// A language as an earlier version (7) defined it, in its language file "&lt;name&gt;.lds" (an INI file):
	/// [General] name, font, size, fontFeatures, htmlLang, RTL (T/F); [Characters] characters (letter forms, the
	/// cases of a letter joined by the separator, e.g. "a/A b/B"), separator, icuRules (T/F: characters holds ICU
	/// collation rules), medialPunctuation, footnoteCallers, crossReferenceCallers, verseSegments, diacritics and
	/// wordBreakChars (lists parted by spaces).
	/// </summary>
	public class LegacyLanguage
	{
		private const string general = "General";
		private const string characters = "Characters";

		public LegacyLanguage(string ldsFilePath)
		{
			var file = new IniFile(ldsFilePath);
			file.Load();
			Name = file.Read(general, "name", Path.GetFileNameWithoutExtension(ldsFilePath));
			FontName = file.Read(general, "font", "");
			float size;
			FontSize = float.TryParse(file.Read(general, "size", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out size) ? size : 12;
			FontFeatureSettings = file.Read(general, "fontFeatures", "");
			HtmlLang = file.Read(general, "htmlLang", "");
			RightToLeft = IsTrue(file.Read(general, "RTL", "F"));
			CharacterStr = file.Read(characters, "characters", "");
			string separator = file.Read(characters, "separator", "/");
			Separator = separator.Length > 0 ? separator[0] : '/';
			CharactersDefinedByIcuRules = IsTrue(file.Read(characters, "icuRules", "F"));
			MedialPunctuation = file.Read(characters, "medialPunctuation", "");
			FootnoteCallers = file.Read(characters, "footnoteCallers", "");
			CrossReferenceCallers = file.Read(characters, "crossReferenceCallers", "");
			VerseSegmentList = file.Read(characters, "verseSegments", "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Diacritics = file.Read(characters, "diacritics", "");
			WordBreakChars = file.Read(characters, "wordBreakChars", "");
			Characters = new CharacterList(CharacterStr, CharactersDefinedByIcuRules ? "&<=,; " : " " + Separator);
		}

		private static bool IsTrue(string value)
		{
			return value.StartsWith("T", StringComparison.OrdinalIgnoreCase) || value == "1";
		}

		public string Name { get; }
		public string FontName { get; }
		public float FontSize { get; }
		public string FontFeatureSettings { get; }
		public string HtmlLang { get; }
		public bool RightToLeft { get; }

		/// <summary>The characters as written in the file (letter forms or ICU rules)</summary>
		public string CharacterStr { get; }
		/// <summary>Joins the cases of one letter in CharacterStr</summary>
		public char Separator { get; }
		public bool CharactersDefinedByIcuRules { get; }
		public CharacterList Characters { get; }
		public string MedialPunctuation { get; }
		public string FootnoteCallers { get; }
		public string CrossReferenceCallers { get; }
		public IEnumerable<string> VerseSegmentList { get; }
		public string Diacritics { get; }
		public string WordBreakChars { get; }

		/// <summary>The letter forms of the language</summary>
		public class CharacterList
		{
			public CharacterList(string characterStr, string delimiters)
			{
				AllCharacters = characterStr.Split(delimiters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
			}

			/// <summary>Every letter form (both cases), each once</summary>
			public IEnumerable<string> AllCharacters { get; }
		}
	}
}
