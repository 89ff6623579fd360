using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SIL.Scripture;

namespace Paratext.Data.StudyBible
{
	/// <summary>Raised when an addition can't be put into the text (its verse is not there); set handled to go on.</summary>
	public delegate void UsfmModifyFailureHandler(UsfmModify modify, VerseTokens tokens, string errorString, ref bool handled, ref bool success);

	/// <summary>Raised when an addition whose place in its verse is gone was put at the end of the verse instead.</summary>
	public delegate void InsertedDisconnectedItemHandler(ScrText scrText, UsfmModify usfmModify, VerseRef insertedAt);

	/// <summary>
	/// Applies study Bible additions to the USFM of a book or chapter of the base text. Each kind of change is only made
	/// when its flag is set.
	/// </summary>
	public class UsfmModifier
	{
		private static readonly Regex chapterOrVerse = new Regex(@"\\(c|v)\s+(\d+)(?:-(\d+))?[a-z]?\s?", RegexOptions.Compiled);
		private static readonly Regex paragraphStart = new Regex(@"(?:^|\n)\\(?!v\s|f\s|x\s|ef\s|ex\s)(\w+)\s?", RegexOptions.Compiled);
		private static readonly Regex note = new Regex(@"\\(f|x|fe|ef|ex)\s.*?\\\1\*", RegexOptions.Compiled | RegexOptions.Singleline);

		private static readonly Regex trailingBreaks = new Regex(@"(?:\s|\\(?!v\s)\w+\s*(?=\n|$))*$", RegexOptions.Compiled);

		private readonly ScrText scrText;
		private readonly IEnumerable<UsfmModify> additions;

		public UsfmModifier(ScrText scrText, IEnumerable<UsfmModify> additions)
		{
			this.scrText = scrText;
			this.additions = additions;
		}

		public bool ApplyDisconnectedItems { get; set; }
		public bool AddUsfm { get; set; }
		public bool AddSidebar { get; set; }
		public bool AddParagraph { get; set; }
		public bool HideParagraph { get; set; }
		public bool ReplaceParagraph { get; set; }
		public bool ReplaceNote { get; set; }
		public bool HideNote { get; set; }
		public bool MarkAddedReplacedParagraphs { get; set; }

		/// <summary>Told the new place of an addition put at another place than its attachment names.</summary>
		public Action<UsfmModify, Action<Attachment>> UpdateDisconnectEntryHandler { get; set; }

		public event UsfmModifyFailureHandler Failure;
		public event InsertedDisconnectedItemHandler InsertedDisconnectedItem;

		private class Edit
		{
			public int Index;
			public int Length;
			public string Text;
			public int Order;
		}

		private bool Enabled(ModificationType type)
		{
			switch (type)
			{
				case ModificationType.AddUsfm: return AddUsfm;
				case ModificationType.AddSidebar: return AddSidebar;
				case ModificationType.AddParagraph: return AddParagraph;
				case ModificationType.HideParagraph: return HideParagraph;
				case ModificationType.ReplaceParagraph: return ReplaceParagraph;
				case ModificationType.HideNote: return HideNote;
				case ModificationType.ReplaceNote: return ReplaceNote;
			}
			return false;
		}

		/// <summary>
		/// The USFM with the additions of the book applied. With verseRangeContext the text is one chapter, otherwise a
		/// whole book.
		/// </summary>
		public string Apply(string usfm, int bookNum, bool verseRangeContext)
		{
			var edits = new List<Edit>();
			int order = 0;
			foreach (UsfmModify modify in additions.Where(a => !a.Deleted && a.Attachment.BookNum == bookNum && Enabled(a.Type)))
			{
				VerseRef vref = modify.Attachment.GetVerseRef(scrText);
				int verseStart, verseEnd;
				if (!FindVerse(usfm, vref, out verseStart, out verseEnd))
				{
					if (verseRangeContext && !ChapterPresent(usfm, vref))
						continue; // another chapter's addition
					bool handled = false, success = false;
					string error = "Verse " + vref + " not found for addition " + modify.Guid;
					Failure?.Invoke(modify, new VerseTokens(vref), error, ref handled, ref success);
					if (!handled)
						throw new InvalidOperationException(error);
					continue;
				}

				Edit edit = PlaceEdit(usfm, verseStart, verseEnd, modify);
				if (edit == null)
				{
					if (!ApplyDisconnectedItems)
						continue;
					int at = TextEnd(usfm, verseStart, verseEnd);
					edit = new Edit { Index = at, Text = ContentFor(usfm, at, modify) };
					VerseRef insertedAt = vref;
					UpdateDisconnectEntryHandler?.Invoke(modify, newLocation => newLocation.VerseRefStr = insertedAt.ToString());
					InsertedDisconnectedItem?.Invoke(scrText, modify, vref);
				}
				edit.Order = order++;
				edits.Add(edit);
			}

			// From the end of the text backwards so the places found stay right; additions at one place keep their order.
			foreach (Edit edit in edits.OrderByDescending(e => e.Index).ThenByDescending(e => e.Order))
				usfm = usfm.Substring(0, edit.Index) + edit.Text + usfm.Substring(edit.Index + edit.Length);
			return usfm;
		}

		/// <summary>True when the USFM holds the verse of the addition and, in it, the place the addition attaches to.</summary>
		internal static bool FindsPlace(ScrText scrText, string usfm, UsfmModify modify)
		{
			int verseStart, verseEnd;
			return FindVerse(usfm, modify.Attachment.GetVerseRef(scrText), out verseStart, out verseEnd) &&
				PlaceEdit(usfm, verseStart, verseEnd, modify) != null;
		}

		/// <summary>The change an addition makes inside its verse; null when its place is not in the verse.</summary>
		private static Edit PlaceEdit(string usfm, int verseStart, int verseEnd, UsfmModify modify)
		{
			Attachment attachment = modify.Attachment;
			string verse = usfm.Substring(verseStart, verseEnd - verseStart);
			switch (attachment.Type)
			{
				case AttachmentType.Unspecified:
				case AttachmentType.VerseStart:
					return new Edit { Index = verseStart, Text = ContentFor(usfm, verseStart, modify) };
				case AttachmentType.VerseEnd:
				{
					int at = TextEnd(usfm, verseStart, verseEnd);
					return new Edit { Index = at, Text = ContentFor(usfm, at, modify) };
				}
				case AttachmentType.Word:
				case AttachmentType.Selection:
				{
					int index = FindSelection(verse, attachment);
					if (index < 0)
						return null;
					int at = verseStart + index + (attachment.PlaceCallerBeforeSelection == true ? 0 : attachment.SelectedText.Length);
					return new Edit { Index = at, Text = ContentFor(usfm, at, modify) };
				}
				case AttachmentType.Paragraph:
				{
					string marker = attachment.UsfmMarker;
					StudyBibleUtils.GetMarkers(ref marker);
					Match para = paragraphStart.Matches(verse).Cast<Match>()
						.Where(m => marker == null || m.Groups[1].Value == marker).ElementAtOrDefault((int)attachment.DuplicatesIndex);
					if (para == null)
						return null;
					int start = verseStart + para.Index + (verse[para.Index] == '\n' ? 1 : 0);
					Match next = paragraphStart.Match(usfm, start + 1);
					int end = next.Success ? next.Index : usfm.Length;
					if (end > verseEnd && usfm[verseEnd - 1] != '\n')
						end = Math.Max(verseEnd, end);
					if (modify.Type == ModificationType.HideParagraph)
						return new Edit { Index = start, Length = end - start, Text = "" };
					if (modify.Type == ModificationType.ReplaceParagraph)
						return new Edit { Index = start, Length = end - start, Text = EndLine(modify.UsfmContent) };
					return new Edit { Index = end, Text = ContentFor(usfm, end, modify) };
				}
				case AttachmentType.Note:
				{
					Match found = note.Matches(verse).Cast<Match>()
						.Where(m => string.IsNullOrEmpty(attachment.UsfmMarker) || m.Groups[1].Value == attachment.UsfmMarker)
						.ElementAtOrDefault((int)attachment.DuplicatesIndex);
					if (found == null)
						return null;
					int start = verseStart + found.Index;
					if (modify.Type == ModificationType.HideNote)
						return new Edit { Index = start, Length = found.Length, Text = "" };
					if (modify.Type == ModificationType.ReplaceNote)
						return new Edit { Index = start, Length = found.Length, Text = modify.UsfmContent };
					return new Edit { Index = start + found.Length, Text = modify.UsfmContent };
				}
			}
			return null;
		}

		/// <summary>Index in the verse of the selected text that has the context around it, the DuplicatesIndex'th.</summary>
		internal static int FindSelection(string verse, Attachment attachment)
		{
			if (string.IsNullOrEmpty(attachment.SelectedText))
				return -1;
			int found = 0;
			for (int index = verse.IndexOf(attachment.SelectedText, StringComparison.Ordinal); index >= 0;
				index = verse.IndexOf(attachment.SelectedText, index + 1, StringComparison.Ordinal))
			{
				if (!string.IsNullOrEmpty(attachment.BeforeContext) && !verse.Substring(0, index).EndsWith(attachment.BeforeContext, StringComparison.Ordinal))
					continue;
				if (!string.IsNullOrEmpty(attachment.AfterContext) &&
					string.CompareOrdinal(verse, index + attachment.SelectedText.Length, attachment.AfterContext, 0, attachment.AfterContext.Length) != 0)
					continue;
				if (found++ == attachment.DuplicatesIndex)
					return index;
			}
			return -1;
		}

		/// <summary>Paragraphs and sidebars start on a line of their own.</summary>
		private static string ContentFor(string usfm, int index, UsfmModify modify)
		{
			if (modify.Type != ModificationType.AddParagraph && modify.Type != ModificationType.AddSidebar &&
				modify.Type != ModificationType.ReplaceParagraph)
				return modify.UsfmContent;
			string text = modify.UsfmContent.TrimEnd('\n');
			if (index > 0 && usfm[index - 1] != '\n')
				text = "\n" + text;
			return index < usfm.Length && usfm[index] == '\n' ? text : text + "\n";
		}

		private static string EndLine(string text)
		{
			return text.EndsWith("\n") ? text : text + "\n";
		}

		/// <summary>End of the verse's text: before the line ends and the paragraph markers that start the next verse.</summary>
		private static int TextEnd(string usfm, int start, int end)
		{
			Match trailing = trailingBreaks.Match(usfm.Substring(start, end - start));
			return start + trailing.Index;
		}

		private static bool ChapterPresent(string usfm, VerseRef vref)
		{
			return vref.ChapterNum <= 1 && !usfm.Contains("\\c ") ||
				chapterOrVerse.Matches(usfm).Cast<Match>().Any(m => m.Groups[1].Value == "c" && int.Parse(m.Groups[2].Value) == vref.ChapterNum);
		}

		/// <summary>The text of the verse in the USFM (null when it is not there).</summary>
		internal static string VerseText(string usfm, VerseRef vref)
		{
			int start, end;
			return FindVerse(usfm, vref, out start, out end) ? usfm.Substring(start, end - start) : null;
		}

		/// <summary>The text of a verse: after its \v number up to the next verse or chapter (bridged verses count).</summary>
		private static bool FindVerse(string usfm, VerseRef vref, out int start, out int end)
		{
			start = end = -1;
			int chapter = usfm.Contains("\\c ") ? 0 : vref.ChapterNum;
			foreach (Match match in chapterOrVerse.Matches(usfm))
			{
				int number = int.Parse(match.Groups[2].Value);
				if (start >= 0)
				{
					end = match.Index;
					return true;
				}
				if (match.Groups[1].Value == "c")
				{
					chapter = number;
					continue;
				}
				int last = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : number;
				if (chapter == vref.ChapterNum && number <= vref.VerseNum && vref.VerseNum <= last)
					start = match.Index + match.Length;
			}
			if (start < 0)
				return false;
			end = usfm.Length;
			return true;
		}
	}
}
