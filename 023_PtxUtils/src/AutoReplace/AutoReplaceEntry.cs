using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using NetLoc;
using PtxUtils.CSS;
using UnicodeHelper;

namespace PtxUtils.AutoReplace
{
	/// <summary>
	/// A white space or invisible character that can be typed through an autoreplace sequence (ReplaceVal), and
	/// is shown with a visible mark where the text would otherwise show nothing.
	/// </summary>
	public class AutoReplaceEntry
	{
		/// <summary>The characters offered, by Code, with their default sequences (new entries each time: a user's own
		/// sequence, set on an entry, leaves the default).</summary>
		public static IReadOnlyDictionary<string, AutoReplaceEntry> DefaultEntries => new[]
		{
			new AutoReplaceEntry("emsp", "Em Space", 0x2003, "\u2423\u2423", ""),
			new AutoReplaceEntry("ensp", "En Space", 0x2002, "\u2423", ""),
			new AutoReplaceEntry("sp", "Simple Space", 0x0020, "\u00B7", null),
			new AutoReplaceEntry("nbsp", "No-Break Space", 0x00A0, "\u00B0", "~"),
			new AutoReplaceEntry("nnbsp", "Narrow No-Break Space", 0x202F, "\u02DA", ""),
			new AutoReplaceEntry("thinsp", "Thin Space", 0x2009, "\u02D1", ""),
			new AutoReplaceEntry("hairsp", "Hair Space", 0x200A, "\u02D9", ""),
			new AutoReplaceEntry("ideosp", "Ideographic Space (CJK)", 0x3000, "\u2423\u2423", ""),
			new AutoReplaceEntry("zwsp", "Zero Width Space", 0x200B, "\u00A6", ""),
			new AutoReplaceEntry("zwnj", "Zero Width Non-Joiner", 0x200C, "\u2E20", ""),
			new AutoReplaceEntry("zwj", "Zero Width Joiner", 0x200D, "\u2E21", ""),
			new AutoReplaceEntry("wj", "Word Joiner", 0x2060, "\u2040", ""),
			new AutoReplaceEntry("lrm", "Left-To-Right Mark", 0x200E, "\u2192", ""),
			new AutoReplaceEntry("rlm", "Right-To-Left Mark", 0x200F, "\u2190", ""),
		}.ToDictionary(e => e.Code);

		private string englishName;
		private string symbol;

		public AutoReplaceEntry()
		{
		}

		/// <param name="replaceVal">The sequence typed to get the character; null when it may have none.</param>
		private AutoReplaceEntry(string code, string englishName, int codepoint, string symbol, string replaceVal)
		{
			Code = code;
			this.englishName = englishName;
			UnicodeValue = codepoint;
			this.symbol = symbol;
			ReplaceVal = replaceVal ?? "";
			CanHaveShortcut = replaceVal != null;
		}

		/// <summary>Identifies the entry (in links, element ids and settings).</summary>
		[XmlAttribute]
		public string Code { get; set; }

		/// <summary>The typed sequence that is replaced by the character.</summary>
		[XmlAttribute]
		public string ReplaceVal { get; set; }

		[XmlIgnore]
		public bool CanHaveShortcut { get; private set; }

		[XmlIgnore]
		public int UnicodeValue { get; private set; }

		[XmlIgnore]
		public UCodepoint UnicodeChar => new UCodepoint(UnicodeValue);

		/// <summary>The code, as "U+00A0".</summary>
		[XmlIgnore]
		public string Unicode => "U+" + UnicodeValue.ToString("X4");

		/// <summary>The character's name in the current language.</summary>
		[XmlIgnore]
		public string Name => GetLocalizedName(EnglishName);

		/// <summary>The visible mark that stands for the character in HTML.</summary>
		[XmlIgnore]
		public string HtmlChar => "<span class='" + StringBuilderUtils.WhitespaceClass + "' title='" +
			WebUtility.HtmlEncode(Name) + "'>" + Symbol + "</span>";

		private string EnglishName => englishName ?? (Code != null && DefaultEntries.TryGetValue(Code, out var d) ? d.englishName : Code);

		private string Symbol => symbol ?? (Code != null && DefaultEntries.TryGetValue(Code, out var d) ? d.symbol : "?");

		/// <summary>The name (one of the English names of the entries) in the current language.</summary>
		public static string GetLocalizedName(string englishName)
		{
			return Localizer.Str("AutoReplaceEntry_" + englishName.Replace(' ', '_'), englishName);
		}

		/// <summary>
		/// The text with each of the characters (the default entries when none are given) replaced by its visible
		/// mark. With escapeText the rest of the text is escaped for HTML; simple spaces are marked only with
		/// markSimpleSpaces.
		/// </summary>
		public static string MarkWhiteSpaceInText(string text, bool escapeText = false,
			IDictionary<UCodepoint, AutoReplaceEntry> entries = null, bool markSimpleSpaces = true)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			var byChar = entries ?? DefaultEntries.Values.ToDictionary(e => e.UnicodeChar);
			var sb = new StringBuilder(text.Length * 2);
			foreach (var codepoint in text.Codepoints())
			{
				if (byChar.TryGetValue(codepoint, out var entry) && (markSimpleSpaces || codepoint.Value != 0x0020))
					sb.Append(entry.HtmlChar);
				else if (escapeText)
					sb.Append(WebUtility.HtmlEncode(codepoint.ToString()));
				else
					sb.Append(codepoint.ToString());
			}
			return sb.ToString();
		}
	}
}
