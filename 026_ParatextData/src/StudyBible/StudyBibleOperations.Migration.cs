using System;
using System.Linq;

namespace Paratext.Data.StudyBible
{
	/// <summary>Updates of the additions' attachments to the format that keeps the order of additions at one place.</summary>
	public partial class StudyBibleOperations
	{
		/// <summary>Characters of the verse text kept on each side of a selection to tell it from equal ones.</summary>
		private const int selectionContextLength = 10;

		/// <summary>
		/// Additions attached to a word become attached to a selection: the word with the text around it in the base
		/// text's verse, so each keeps to its one place. Where the word is not found in the base text, the addition gets
		/// no context.
		/// </summary>
		public static void UpdateWordAttachedNotesToSelectionAttachments(ScrText scrText)
		{
			ScrText baseText = scrText.Settings.TranslationInfo.BaseScrText;
			foreach (Attachment attachment in scrText.StudyBibleOperations.AllAdditions.Select(a => a.Attachment)
				.Where(a => a.Type == AttachmentType.Word))
			{
				attachment.Type = AttachmentType.Selection;
				string verse = baseText == null ? null :
					UsfmModifier.VerseText(baseText.GetText(attachment.GetVerseRef(scrText), true, true), attachment.GetVerseRef(scrText));
				int index = verse == null ? -1 : UsfmModifier.FindSelection(verse, attachment);
				if (index < 0)
					continue;
				int before = Math.Max(0, index - selectionContextLength);
				int end = index + attachment.SelectedText.Length;
				attachment.BeforeContext = verse.Substring(before, index - before);
				attachment.AfterContext = verse.Substring(end, Math.Min(selectionContextLength, verse.Length - end));
				// which of the places with this context it is
				attachment.DuplicatesIndex = 0;
				while (UsfmModifier.FindSelection(verse, attachment) != index)
					attachment.DuplicatesIndex++;
			}
			scrText.StudyBibleOperations.Save(-1, true);
		}

		/// <summary>Notes added at the same place get their order there (the order they were kept in).</summary>
		public static void UpdateNoteAttachments(ScrText scrText)
		{
			NumberAdjacentAdditions(scrText, ModificationType.AddUsfm);
		}

		/// <summary>Sidebars added at the same place get their order there (the order they were kept in).</summary>
		public static void UpdateSidebarAttachments(ScrText scrText)
		{
			NumberAdjacentAdditions(scrText, ModificationType.AddSidebar);
		}

		private static void NumberAdjacentAdditions(ScrText scrText, ModificationType type)
		{
			var places = scrText.StudyBibleOperations.AllAdditions.Where(a => !a.Deleted && a.Type == type)
				.GroupBy(a => new { a.Attachment.Type, a.Attachment.VerseRefStr, a.Attachment.UsfmMarker, a.Attachment.SelectedText,
					a.Attachment.BeforeContext, a.Attachment.AfterContext, a.Attachment.DuplicatesIndexs });
			foreach (var place in places)
			{
				int index = 0, count = place.Count();
				foreach (UsfmModify addition in place)
				{
					addition.Attachment.AdjacentIndex = index++;
					addition.Attachment.AdjacentCount = count;
				}
			}
			scrText.StudyBibleOperations.Save(-1, true);
		}
	}
}
