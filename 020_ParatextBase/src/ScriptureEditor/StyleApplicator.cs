using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Paratext.Data;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Applies a style to a USFM selection: a paragraph style replaces the marker of the paragraph the selection is
	/// in; a character style replaces the character styles of the selected text (the styles open around it are
	/// closed before it and opened again after it); the empty tag only removes them.
	/// </summary>
	public class StyleApplicator
	{
		private static readonly Regex markerRegex = new Regex(@"\\\+?(\w+)(\*| ?)");
		private readonly ScrStylesheet scrStylesheet;

		public StyleApplicator(ScrText scrText, ScrStylesheet scrStylesheet)
		{
			this.scrStylesheet = scrStylesheet;
		}

		public UsfmSelection ApplyStyle(UsfmSelection selection, ScrTag tag)
		{
			if (tag.Marker != "" && tag.StyleType == ScrStyleType.Paragraph)
				return ApplyParagraphStyle(selection, tag);

			List<string> open = OpenCharacterStyles(selection.Before);
			string before = selection.Before + string.Concat(Enumerable.Reverse(open).Select(m => "\\" + m + "*"));
			string after = string.Concat(open.Select(m => "\\" + m + " ")) + selection.After;
			string selected = markerRegex.Replace(selection.Selection,
				m => IsCharacterStyle(m.Groups[1].Value) ? "" : m.Value);
			if (tag.Marker != "")
				selected = "\\" + tag.Marker + " " + selected + "\\" + tag.Marker + "*";
			return new UsfmSelection(RemoveEmptyStyles(before), selected, RemoveEmptyStyles(after));
		}

		private UsfmSelection ApplyParagraphStyle(UsfmSelection selection, ScrTag tag)
		{
			Match paragraph = markerRegex.Matches(selection.Before).Cast<Match>().LastOrDefault(m =>
				m.Groups[2].Value != "*" && m.Groups[1].Value != "id" && m.Groups[1].Value != "c" &&
				scrStylesheet.GetTag(m.Groups[1].Value).StyleType == ScrStyleType.Paragraph);
			if (paragraph == null)
				return selection;
			Group marker = paragraph.Groups[1];
			string before = selection.Before.Substring(0, marker.Index) + tag.Marker +
				selection.Before.Substring(marker.Index + marker.Length);
			return new UsfmSelection(before, selection.Selection, selection.After);
		}

		/// <summary>The character styles open at the end of the text (outermost first).</summary>
		private List<string> OpenCharacterStyles(string usfm)
		{
			var open = new List<string>();
			foreach (UsfmToken token in UsfmToken.Tokenize(scrStylesheet, usfm))
			{
				switch (token.Type)
				{
					case UsfmTokenType.Book:
					case UsfmTokenType.Chapter:
					case UsfmTokenType.Paragraph:
					case UsfmTokenType.Note:
						open.Clear();
						break;
					case UsfmTokenType.Character:
						open.Add(token.Marker);
						break;
					case UsfmTokenType.End:
						int index = open.FindLastIndex(m => m + "*" == token.Marker);
						if (index >= 0)
							open.RemoveRange(index, open.Count - index);
						break;
				}
			}
			return open;
		}

		private bool IsCharacterStyle(string marker)
		{
			return scrStylesheet.GetTag(marker).StyleType == ScrStyleType.Character;
		}

		/// <summary>A style closed right after it was opened ("\bd \bd*") is left out.</summary>
		private static string RemoveEmptyStyles(string usfm)
		{
			return Regex.Replace(usfm, @"\\(\+?\w+) \\\1\*", "");
		}
	}
}
