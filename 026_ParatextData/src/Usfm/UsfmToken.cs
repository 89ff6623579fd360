using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PtxUtils;

namespace Paratext.Data
{
	/// <summary>
	/// One token of USFM text: a marker (with its number, caller or attributes) or a run of text.
	/// </summary>
	public partial class UsfmToken
	{
		private static readonly Regex whitespaceRegex = new Regex(@"[ \t\r\n\u000B\u000C]+", RegexOptions.Compiled);

		public UsfmToken(UsfmTokenType type, string marker, string text, string endMarker = null, string data = null)
		{
			Type = type;
			Marker = marker;
			Text = text;
			EndMarker = endMarker;
			Data = data;
		}

		public UsfmTokenType Type { get; set; }

		/// <summary>The marker without its backslash ("p", "+w", "f*"), null for text</summary>
		public string Marker { get; set; }

		public string Text { get; set; }

		/// <summary>The marker that closes this one ("f*", "+w*"), or null</summary>
		public string EndMarker { get; set; }

		/// <summary>Book code of \id, number of \c and \v, caller of a note</summary>
		public string Data { get; set; }

		/// <summary>Attributes of a character marker, milestone or attribute token</summary>
		public NamedAttribute[] Attributes { get; set; }

		public bool HasData => !string.IsNullOrEmpty(Data);

		public bool HasAttributes => Attributes != null && Attributes.Length > 0;

		/// <summary>The marker without the '+' of a nested character marker</summary>
		public string NestlessMarker => Marker != null && Marker.StartsWith("+") ? Marker.Substring(1) : Marker;

		/// <summary>
		/// The value of the named attribute, or an empty string
		/// </summary>
		public static string GetAttribute(NamedAttribute[] attributes, Enum<AttributeName> name)
		{
			return attributes?.FirstOrDefault(a => a.Name == name)?.Value ?? "";
		}

		public string GetAttribute(Enum<AttributeName> name)
		{
			return GetAttribute(Attributes, name);
		}

		/// <summary>
		/// Offset of the value of the named attribute from the '|' that starts the attributes, or -1
		/// </summary>
		public int GetAttributeOffset(Enum<AttributeName> name)
		{
			NamedAttribute attribute = Attributes?.FirstOrDefault(a => a.Name == name);
			return attribute == null ? -1 : attribute.Offset + 1;
		}

		public string ToAttributeString()
		{
			return HasAttributes ? NamedAttribute.ToAttributeString(Attributes) : Text ?? "";
		}

		/// <summary>
		/// A copy of a nested character marker or end marker ("+w", "+w*") as a plain one ("w", "w*")
		/// </summary>
		public UsfmToken CreateUnnestedCharacterMarker()
		{
			return new UsfmToken(Type, NestlessMarker, Text, EndMarker != null && EndMarker.StartsWith("+") ? EndMarker.Substring(1) : EndMarker, Data)
			{
				Attributes = Attributes
			};
		}

		public UsfmToken Clone()
		{
			return (UsfmToken)MemberwiseClone();
		}

		/// <summary>
		/// The glosses of a ruby gloss attribute (gloss="a:b:c"): one for each base character, or one for the whole base text
		/// </summary>
		/// <param name="glossText">the value of the attribute</param>
		/// <param name="htmlEncode">the glosses go into HTML</param>
		public static string[] ParseRubyGlosses(string glossText, bool htmlEncode)
		{
			if (string.IsNullOrEmpty(glossText))
				return new string[0];
			return glossText.Split(':').Select(g => htmlEncode ? System.Net.WebUtility.HtmlEncode(g.Trim()) : g.Trim()).ToArray();
		}

		/// <summary>
		/// Replace each run of whitespace by one space
		/// </summary>
		public static string RegularizeSpaces(string text)
		{
			return whitespaceRegex.Replace(text, " ");
		}

		/// <summary>
		/// USFM of this token.
		/// </summary>
		/// <param name="includeNewlines">start chapter, paragraph and verse markers on a new line (a book marker begins the
		/// text of its book)</param>
		/// <param name="addSpaces">write the space that separates a marker (and its number or caller) from what follows</param>
		/// <param name="useText">write the text of a text token</param>
		/// <param name="withPua">write the text as it is held (no replacement of the characters USFM gives a meaning)</param>
		public string ToUsfm(bool includeNewlines = false, bool addSpaces = true, bool useText = true, bool withPua = false)
		{
			string separator = addSpaces ? " " : "";
			string newline = includeNewlines && StartsLine && Type != UsfmTokenType.Book ? "\r\n" : "";
			switch (Type)
			{
				case UsfmTokenType.Text:
					return useText ? Text ?? "" : "";
				case UsfmTokenType.Attribute:
					return "|" + ToAttributeString();
				case UsfmTokenType.End:
					return "\\" + Marker;
				case UsfmTokenType.MilestoneEnd:
					return "\\*";
				case UsfmTokenType.Milestone:
					return "\\" + Marker + (HasAttributes ? " " : "");
				case UsfmTokenType.Book:
				case UsfmTokenType.Chapter:
				case UsfmTokenType.Verse:
				case UsfmTokenType.Note:
					return newline + "\\" + Marker + (HasData ? " " + Data : "") + separator;
				default:
					return newline + "\\" + Marker + separator;
			}
		}

		/// <summary>The token's USFM: for a text token, its text</summary>
		public override string ToString()
		{
			return ToUsfm();
		}

		/// <summary>Length of the token's USFM</summary>
		public int GetLength(bool addSpaces = true)
		{
			return ToUsfm(false, addSpaces).Length;
		}

		private bool StartsLine => Type == UsfmTokenType.Book || Type == UsfmTokenType.Chapter ||
			Type == UsfmTokenType.Paragraph || Type == UsfmTokenType.Verse;

		/// <summary>
		/// USFM of a list of tokens, with book, chapter, paragraph and verse markers on their own lines
		/// </summary>
		public static string ToUsfm(IEnumerable<UsfmToken> tokens)
		{
			return Join(tokens, true);
		}

		/// <summary>
		/// USFM of a list of tokens
		/// </summary>
		/// <param name="tokens">the tokens</param>
		/// <param name="includeNewlines">start book, chapter, paragraph and verse markers on a new line</param>
		public static string Join(IEnumerable<UsfmToken> tokens, bool includeNewlines)
		{
			var sb = new StringBuilder();
			foreach (UsfmToken token in tokens)
			{
				string usfm = token.ToUsfm(includeNewlines && sb.Length > 0, true);
				if (usfm.StartsWith("\r\n"))
				{
					// No trailing space before a line break
					while (sb.Length > 0 && sb[sb.Length - 1] == ' ')
						sb.Length--;
				}
				else if (token.StartsLine && sb.Length > 0 && !char.IsWhiteSpace(sb[sb.Length - 1]))
				{
					// A space stands for the line break
					sb.Append(' ');
				}
				sb.Append(usfm);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Normalized USFM: tokenized and written back with markers on their own lines
		/// </summary>
		public static string NormalizeUsfm(ScrStylesheet scrStylesheet, string usfm, bool preserveWhitespace)
		{
			string result = Join(Tokenize(scrStylesheet, usfm, preserveWhitespace), true);
			return result.Length > 0 && !result.EndsWith("\n") ? result + "\r\n" : result;
		}

		/// <summary>
		/// Split USFM text into tokens
		/// </summary>
		/// <param name="scrStylesheet">style sheet that tells the kind of each marker</param>
		/// <param name="usfm">the text</param>
		/// <param name="preserveWhitespace">keep line breaks and runs of spaces in text (otherwise each run of whitespace is one space)</param>
		public static List<UsfmToken> Tokenize(ScrStylesheet scrStylesheet, string usfm, bool preserveWhitespace = false)
		{
			var tokens = new List<UsfmToken>();
			usfm = usfm ?? "";
			int index = 0;
			while (index < usfm.Length)
			{
				int nextMarker = usfm.IndexOf('\\', index);
				if (nextMarker < 0)
					nextMarker = usfm.Length;
				if (nextMarker > index)
				{
					AddText(tokens, usfm.Substring(index, nextMarker - index), preserveWhitespace);
					index = nextMarker;
					continue;
				}

				int end = index + 1;
				while (end < usfm.Length && !char.IsWhiteSpace(usfm[end]) && usfm[end] != '\\' && usfm[end] != '*' &&
					usfm[end] != '|')
					end++;
				if (end < usfm.Length && usfm[end] == '*')
					end++;
				string marker = usfm.Substring(index + 1, end - index - 1);
				index = end;

				if (marker.EndsWith("*"))
				{
					AddEndMarker(scrStylesheet, tokens, marker);
					continue;
				}

				ScrTag tag = scrStylesheet.GetTag(marker);
				UsfmToken token;
				if (marker == "id")
				{
					token = new UsfmToken(UsfmTokenType.Book, marker, null, null, ReadWord(usfm, ref index));
				}
				else if (tag.TextType == ScrTextType.ChapterNumber || marker == "c")
				{
					token = new UsfmToken(UsfmTokenType.Chapter, marker, null, null, ReadWord(usfm, ref index));
				}
				else if (tag.TextType == ScrTextType.VerseNumber || marker == "v")
				{
					token = new UsfmToken(UsfmTokenType.Verse, marker, null, null, ReadWord(usfm, ref index));
				}
				else
				{
					string endMarker = tag.Endmarker.Length > 0 ? (marker.StartsWith("+") ? "+" : "") + tag.Endmarker : null;
					switch (tag.StyleType)
					{
						case ScrStyleType.Paragraph:
							token = new UsfmToken(UsfmTokenType.Paragraph, marker, null);
							break;
						case ScrStyleType.Character:
							token = new UsfmToken(UsfmTokenType.Character, marker, null, endMarker);
							break;
						case ScrStyleType.Note:
							token = new UsfmToken(UsfmTokenType.Note, marker, null, endMarker, ReadWord(usfm, ref index));
							break;
						case ScrStyleType.Milestone:
							token = new UsfmToken(UsfmTokenType.Milestone, marker, null, endMarker);
							break;
						default:
							token = new UsfmToken(UsfmTokenType.Unknown, marker, null);
							break;
					}
				}

				// Text ends with the line before a book, chapter or paragraph marker
				if (!preserveWhitespace && (token.Type == UsfmTokenType.Book || token.Type == UsfmTokenType.Chapter ||
					token.Type == UsfmTokenType.Paragraph) && tokens.Count > 0 && tokens[tokens.Count - 1].Type == UsfmTokenType.Text)
				{
					UsfmToken last = tokens[tokens.Count - 1];
					last.Text = last.Text.TrimEnd(' ');
					if (last.Text.Length == 0)
						tokens.RemoveAt(tokens.Count - 1);
				}
				tokens.Add(token);

				// The whitespace after a marker separates it from what follows
				if (index < usfm.Length && char.IsWhiteSpace(usfm[index]) && token.Type != UsfmTokenType.Milestone)
				{
					if (usfm[index] == '\r' && index + 1 < usfm.Length && usfm[index + 1] == '\n')
						index++;
					index++;
				}
			}

			// The text ends with the line
			if (!preserveWhitespace && tokens.Count > 0 && tokens[tokens.Count - 1].Type == UsfmTokenType.Text)
			{
				UsfmToken last = tokens[tokens.Count - 1];
				last.Text = last.Text.TrimEnd(' ');
				if (last.Text.Length == 0)
					tokens.RemoveAt(tokens.Count - 1);
			}
			return tokens;
		}

		private static string ReadWord(string usfm, ref int index)
		{
			while (index < usfm.Length && char.IsWhiteSpace(usfm[index]))
				index++;
			int start = index;
			while (index < usfm.Length && !char.IsWhiteSpace(usfm[index]) && usfm[index] != '\\')
				index++;
			return usfm.Substring(start, index - start);
		}

		private static void AddText(List<UsfmToken> tokens, string text, bool preserveWhitespace)
		{
			if (!preserveWhitespace)
			{
				text = RegularizeSpaces(text);
				UsfmToken last = tokens.Count > 0 ? tokens[tokens.Count - 1] : null;
				// No leading space at the start of the text or after the space that ends a marker
				if (last == null || last.Type != UsfmTokenType.Text && last.Type != UsfmTokenType.End &&
					last.Type != UsfmTokenType.Attribute && last.Type != UsfmTokenType.MilestoneEnd)
					text = text.TrimStart(' ');
			}
			if (text.Length > 0)
				tokens.Add(new UsfmToken(UsfmTokenType.Text, null, text));
		}

		/// <summary>
		/// Add an end marker ("f*", "+w*", or "*" closing a milestone). Attributes written before it ("|lemma=...") become an
		/// attribute token and are given to the marker they close.
		/// </summary>
		private static void AddEndMarker(ScrStylesheet scrStylesheet, List<UsfmToken> tokens, string marker)
		{
			bool milestoneEnd = marker == "*";
			string startMarker = milestoneEnd ? null : marker.Substring(0, marker.Length - 1);
			UsfmToken start = null;
			for (int i = tokens.Count - 1; i >= 0; i--)
			{
				UsfmToken t = tokens[i];
				if (milestoneEnd ? t.Type == UsfmTokenType.Milestone : t.EndMarker == marker || t.Marker == startMarker)
				{
					start = t;
					break;
				}
				if (milestoneEnd && t.Type != UsfmTokenType.Text)
					break;
			}

			UsfmToken last = tokens.Count > 0 ? tokens[tokens.Count - 1] : null;
			if (start != null && last != null && last.Type == UsfmTokenType.Text && last.Text.Contains("|"))
			{
				int bar = last.Text.LastIndexOf('|');
				string defaultAttribute = scrStylesheet.GetTag(start.Marker).DefaultAttribute;
				NamedAttribute[] attributes = NamedAttribute.Parse(last.Text.Substring(bar + 1), defaultAttribute);
				if (attributes != null)
				{
					last.Text = last.Text.Substring(0, bar);
					if (last.Text.Trim().Length == 0 && milestoneEnd || last.Text.Length == 0)
						tokens.RemoveAt(tokens.Count - 1);
					start.Attributes = attributes;
					tokens.Add(new UsfmToken(UsfmTokenType.Attribute, start.Marker, null) { Attributes = attributes });
				}
			}
			tokens.Add(milestoneEnd ? new UsfmToken(UsfmTokenType.MilestoneEnd, marker, null) :
				new UsfmToken(UsfmTokenType.End, marker, null));
		}
	}
}
