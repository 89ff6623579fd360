using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Paratext.Data.StudyBible
{
	/// <summary>Helpers the study Bible editor uses on the markers and USFM of additions.</summary>
	public static partial class StudyBibleUtils
	{
		private const string SidebarStart = @"\esb";
		private const string SidebarEnd = @"\esbe";

		/// <summary>True for a paragraph style (of section heads only, with sectionParasOnly) additions can attach to.</summary>
		public static bool CheckParaType(ScrTag tag, bool sectionParasOnly)
		{
			return tag != null && tag.StyleType == ScrStyleType.Paragraph && !IsExcludedMarker(tag.Marker) &&
				(!sectionParasOnly || tag.TextType == ScrTextType.Section);
		}

		/// <summary>Paragraph markers no addition attaches to: the book's identification and heading lines.</summary>
		public static bool IsExcludedMarker(string marker)
		{
			return marker != null && Regex.IsMatch(marker, @"^(id|ide|h\d*|toc\d*|toca\d*|rem|sts|usfm|c|cl|cp|cd)$");
		}

		/// <summary>True for a paragraph marker token an added paragraph may attach to.</summary>
		public static bool IsValidForAddParagraph(UsfmToken token)
		{
			return token.Type == UsfmTokenType.Paragraph && token.Marker != null && !IsExcludedMarker(token.Marker);
		}

		/// <summary>The marker (with its backslash) the text after an insertion point begins with; "" when none.</summary>
		public static string GetMarkerFromAfterStr(string after)
		{
			return Regex.Match(after ?? "", @"^\s*(\\[^\s\\*]+)").Groups[1].Value;
		}

		/// <summary>True when the USFM is an extended footnote or cross reference (\ef, \ex).</summary>
		public static bool IsUsfmForExtendedFootnote(string usfm)
		{
			string marker = Regex.Match(usfm ?? "", @"^\s*\\([^\s\\*]+)").Groups[1].Value;
			return IsExtendedFootnoteMarker(marker);
		}

		/// <summary>True when a sidebar holds nothing but its own markers.</summary>
		public static bool IsEmptySidebar(string usfm)
		{
			string content = (usfm ?? "").Trim();
			if (content.EndsWith(SidebarEnd))
				content = content.Substring(0, content.Length - SidebarEnd.Length).Trim();
			if (content.StartsWith(SidebarStart))
				content = content.Substring(SidebarStart.Length);
			return content.Trim().Length == 0;
		}

		/// <summary>Adds the sidebar's start (\esb) and end (\esbe) markers where they are missing.</summary>
		public static void EnsureSidebarMarkersPresent(ref string usfm)
		{
			usfm = (usfm ?? "").Trim();
			if (!usfm.StartsWith(SidebarStart))
				usfm = SidebarStart + " " + usfm;
			if (!usfm.EndsWith(SidebarEnd))
				usfm = usfm + " " + SidebarEnd;
		}

		/// <summary>Puts newAddition in place of oldAddition (by default the addition with its id), or adds it.</summary>
		public static void Replace(List<UsfmModify> additions, UsfmModify newAddition, UsfmModify oldAddition = null)
		{
			Guid id = (oldAddition ?? newAddition).Guid;
			int index = additions.FindIndex(a => a.Guid == id);
			if (index >= 0)
				additions[index] = newAddition;
			else
				additions.Add(newAddition);
		}

		/// <summary>
		/// The note (\f, \fe, \ef, \x or \ex up to its end marker) that starts at footnoteOffset in the USFM of an
		/// addition; null when no note starts there or it has no end.
		/// </summary>
		public static string ExtractFootnoteText(string usfm, int footnoteOffset)
		{
			int length = EmbeddedFootnoteLength(usfm, footnoteOffset);
			return length < 0 ? null : usfm.Substring(footnoteOffset, length);
		}

		/// <summary>The USFM without the note that starts at footnoteOffset; false (and usfm unchanged) when none does.</summary>
		public static bool RemoveEmbeddedFootnote(string usfm, int footnoteOffset, out string newUsfm)
		{
			newUsfm = usfm;
			int length = EmbeddedFootnoteLength(usfm, footnoteOffset);
			if (length < 0)
				return false;
			newUsfm = usfm.Remove(footnoteOffset, length);
			return true;
		}

		private static int EmbeddedFootnoteLength(string usfm, int footnoteOffset)
		{
			if (usfm == null || footnoteOffset < 0 || footnoteOffset >= usfm.Length)
				return -1;
			Match start = new Regex(@"\\(f|fe|ef|x|ex)\s").Match(usfm, footnoteOffset);
			if (!start.Success || start.Index != footnoteOffset)
				return -1;
			string endMarker = "\\" + start.Groups[1].Value + "*";
			int end = usfm.IndexOf(endMarker, footnoteOffset, StringComparison.Ordinal);
			return end < 0 ? -1 : end + endMarker.Length - footnoteOffset;
		}
	}

	public partial class UsfmModify
	{
		public bool IsSidebar()
		{
			return Type == ModificationType.AddSidebar;
		}

		/// <summary>The USFM of the addition as stored, set as it is (not normalized).</summary>
		public string UsfmContentInternal
		{
			get { return UsfmContent; }
			set { UsfmContent = value ?? ""; }
		}
	}
}
