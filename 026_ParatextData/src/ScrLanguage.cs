using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data.Languages;
using Paratext.Data.ProjectSettingsAccess;
using SIL.WritingSystems;

namespace Paratext.Data
{
	/// <summary>
	/// The language of a project as the program uses it: its writing system (tag, direction, font), kept in the
	/// project's language file (<see cref="ProjectSettings.LdmlFileName"/>), and the project's note callers and
	/// verse segments. A project without a language file takes its font from its settings.
	/// </summary>
	public class ScrLanguage
	{
		private const string defaultFootnoteCallers = "a b c d e f g h i j k l m n o p q r s t u v w x y z";
		private ScrText scrText;

		public ScrLanguage(WritingSystemDefinition writingSystem, ProjectNormalization normalization, ScrText scrText = null)
		{
			WritingSystem = writingSystem;
			Normalization = normalization;
			this.scrText = scrText;
		}

		/// <summary>The language of a project: read from its language file, or made from its settings.</summary>
		public ScrLanguage(ScrText scrText)
			: this(LoadWritingSystem(scrText), scrText.Settings.NormalizationForm, scrText)
		{
		}

		private static WritingSystemDefinition LoadWritingSystem(ScrText scrText)
		{
			string path = scrText.Directory == null ? null : Path.Combine(scrText.Directory, scrText.Settings.LdmlFileName);
			if (path != null && File.Exists(path))
				return WritingSystemDefinition.Load(path);
			var writingSystem = new WritingSystemDefinition(scrText.Settings.LanguageID?.Id ?? "");
			writingSystem.DefaultFont = new FontDefinition(scrText.Settings.DefaultFont);
			writingSystem.DefaultFontSize = scrText.Settings.DefaultFontSize;
			return writingSystem;
		}

		public WritingSystemDefinition WritingSystem { get; }

		public ScrText ScrText
		{
			get { return scrText; }
		}

		public ProjectNormalization Normalization { get; set; }

		/// <summary>The language tag.</summary>
		public string Id
		{
			get { return WritingSystem.Id; }
		}

		public LanguageId LanguageId
		{
			get { return LanguageId.FromEthnologueCode(WritingSystem.Id); }
		}

		public string LanguageTag
		{
			get { return WritingSystem.LanguageTag; }
		}

		/// <summary>The tag for the lang attribute of HTML.</summary>
		public string HtmlLang
		{
			get { return WritingSystem.Id; }
		}

		public bool RightToLeft
		{
			get { return WritingSystem.RightToLeftScript; }
			set { WritingSystem.RightToLeftScript = value; }
		}

		public string FontName
		{
			get { return WritingSystem.DefaultFont?.Name; }
			set { Font.Name = value; }
		}

		public int FontSize
		{
			get { return (int)WritingSystem.DefaultFontSize; }
			set { WritingSystem.DefaultFontSize = value; }
		}

		public string FontFeatures
		{
			get { return WritingSystem.DefaultFont?.Features ?? ""; }
			set { Font.Features = value; }
		}

		private FontDefinition Font
		{
			get { return WritingSystem.DefaultFont ?? (WritingSystem.DefaultFont = new FontDefinition("")); }
		}

		/// <summary>The callers of footnotes, in turn, separated by spaces.</summary>
		public string FootnoteCallers
		{
			get { return scrText?.Settings.GetSetting("FootnoteCallers", defaultFootnoteCallers) ?? defaultFootnoteCallers; }
		}

		/// <summary>The callers of cross references, separated by spaces (empty: the footnote callers are used).</summary>
		public string CrossReferenceCallers
		{
			get { return scrText?.Settings.GetSetting("CrossReferenceCallers", "") ?? ""; }
		}

		/// <summary>The letters that mark the segments of a verse (e.g. "a b c"), separated by spaces.</summary>
		public string VerseSegments
		{
			get { return scrText?.Settings.GetSetting(Setting.VerseSegments, "") ?? ""; }
			set { scrText?.Settings.SetSetting(Setting.VerseSegments, value); }
		}

		public string[] VerseSegmentList
		{
			get { return VerseSegments.Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries); }
		}

		/// <summary>The letters of the language by case, and its multigraphs.</summary>
		public LanguageCharacters Characters
		{
			get { return new LanguageCharacters(WritingSystem); }
		}

		/// <summary>Punctuation (space separated) that joins letters within a word, e.g. an apostrophe.</summary>
		public string MedialPunctuation
		{
			get { return scrText?.Settings.GetSetting("MedialPunctuation", "") ?? ""; }
		}

		/// <summary>Which characters of the language form words: Unicode letters, the language's own letters (its main
		/// character set) and the medial punctuation.</summary>
		public CharacterCategorizer CharacterCategorizer
		{
			get
			{
				string letters = WritingSystem.CharacterSets.Contains("main")
					? string.Join(" ", WritingSystem.CharacterSets["main"].Characters)
					: "";
				return characterCategorizer ?? (characterCategorizer = new CharacterCategorizer(letters, MedialPunctuation));
			}
		}

		private CharacterCategorizer characterCategorizer;

		/// <summary>Pattern matching one verse segment letter (empty when the project has no verse segments).</summary>
		public string VerseSegRegexPattern
		{
			get
			{
				string[] segments = VerseSegmentList;
				return segments.Length == 0 ? "" : "(?:" + string.Join("|", segments.Select(Regex.Escape)) + ")";
			}
		}

		/// <summary>Pattern matching a verse number, with an optional verse segment.</summary>
		public string VerseRegexPattern
		{
			get
			{
				string segment = VerseSegRegexPattern;
				return segment == "" ? @"\d+" : @"\d+" + segment + "?";
			}
		}

		/// <summary>
		/// The characters of a text in order, each with what joins it (a surrogate pair as one character); with
		/// showCombinations a character and the combining marks after it are one sequence
		/// </summary>
		public System.Collections.Generic.IEnumerable<string> CharacterSequences(string text, bool showCombinations)
		{
			if (showCombinations)
			{
				System.Globalization.TextElementEnumerator elements = System.Globalization.StringInfo.GetTextElementEnumerator(text);
				while (elements.MoveNext())
					yield return elements.GetTextElement();
				yield break;
			}
			for (int i = 0; i < text.Length; i++)
			{
				int length = char.IsSurrogatePair(text, i) ? 2 : 1;
				yield return text.Substring(i, length);
				i += length - 1;
			}
		}

		/// <summary>
		/// RTF of a piece of text in the language's font and direction with its middle part bold (a found string shown in
		/// its context).
		/// </summary>
		public string EmphasizeMiddleString(string before, string middle, string after)
		{
			var rtf = new StringBuilder();
			rtf.Append(@"{\rtf1\ansi{\fonttbl{\f0 ").Append(EscapeRtf(FontName ?? "Arial")).Append(";}}");
			rtf.Append(RightToLeft ? @"\rtlpar\rtlch" : @"\ltrpar").Append(@"\f0\fs").Append(Math.Max(FontSize, 1) * 2).Append(' ');
			rtf.Append(EscapeRtf(before)).Append(@"{\b ").Append(EscapeRtf(middle)).Append('}').Append(EscapeRtf(after)).Append('}');
			return rtf.ToString();
		}

		/// <summary>The found part of a text (start, length) in RTF, bold, with up to contextLength characters around it.</summary>
		public string StringInContext(string text, int start, int length, int contextLength)
		{
			int beforeStart = Math.Max(0, start - contextLength);
			int afterEnd = Math.Min(text.Length, start + length + contextLength);
			return EmphasizeMiddleString(text.Substring(beforeStart, start - beforeStart), text.Substring(start, length),
				text.Substring(start + length, afterEnd - start - length));
		}

		private static string EscapeRtf(string text)
		{
			var sb = new StringBuilder();
			foreach (char c in text ?? "")
			{
				if (c == '\\' || c == '{' || c == '}')
					sb.Append('\\').Append(c);
				else if (c > 127)
					sb.Append(@"\u").Append((short)c).Append('?');
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>The combining marks of the language (its "diacritics" character set), separated by spaces.</summary>
		public string Diacritics
		{
			get
			{
				return WritingSystem.CharacterSets.Contains("diacritics")
					? string.Join(" ", WritingSystem.CharacterSets["diacritics"].Characters)
					: "";
			}
		}

		/// <summary>
		/// For each word-break character of the language (its "wordBreaks" character set), the non-breaking character
		/// that is shown for it, so the editor does not break a line there: a zero-width break becomes a word joiner,
		/// a narrow space a narrow no-break space, any other space a no-break space.
		/// </summary>
		public System.Collections.Generic.Dictionary<char, char> WordBreakCharMapping
		{
			get
			{
				var mapping = new System.Collections.Generic.Dictionary<char, char>();
				if (!WritingSystem.CharacterSets.Contains("wordBreaks"))
					return mapping;
				foreach (string chars in WritingSystem.CharacterSets["wordBreaks"].Characters)
				{
					if (chars.Length != 1)
						continue;
					char c = chars[0];
					if (c == '\u200B')
						mapping[c] = '\u2060';
					else if (c == '\u2009' || c == '\u200A')
						mapping[c] = '\u202F';
					else if (char.IsWhiteSpace(c) && c != '\u00A0' && c != '\u202F')
						mapping[c] = '\u00A0';
				}
				return mapping;
			}
		}

		/// <summary>True when diacritics follow the letter they go with (as in Unicode), false when they come before it.</summary>
		public bool DiacriticsFollow
		{
			get { return scrText?.Settings.GetSetting("DiacriticsFollow", "T") != "F"; }
		}

		/// <summary>Reads the project's language again (after its language file was written).</summary>
		public void Reload(ScrText scrText)
		{
			scrText.OnSettingsChanged();
		}

		/// <summary>Writes the writing system as the project's language file (an existing one only when overwrite is set).</summary>
		public static void WriteLdmlFile(ScrText scrText, WritingSystemDefinition writingSystem, bool overwrite)
		{
			string path = Path.Combine(scrText.Directory, scrText.Settings.LdmlFileName);
			if (!overwrite && File.Exists(path))
				return;
			writingSystem.Save(path);
			scrText.OnSettingsChanged();
		}

		/// <summary>Writes the language file of the given project (which takes this language).</summary>
		public void Save(ScrText scrText)
		{
			this.scrText = scrText;
			Save();
		}

		/// <summary>Writes the language file of the project.</summary>
		public void Save()
		{
			WritingSystem.Save(Path.Combine(scrText.Directory, scrText.Settings.LdmlFileName));
		}
	}
}
