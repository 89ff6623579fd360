using Paratext.Data.StudyBible;
using SIL.Scripture;

namespace Paratext.Data.ProjectComments
{
	/// <summary>Text for resolving a conflict note by editing.</summary>
	public static class CommentEditHelper
	{
		/// <summary>
		/// The USFM of the note's verse with the change the note offers (its accepted study Bible addition) made in the
		/// text as it is now; null when the note offers no change or the change no longer fits the verse.
		/// </summary>
		public static string GetMergedUsfm(CommentThread thread)
		{
			UsfmModify change = thread.Comments.Count > 0 ? thread.Comments[0].AcceptedUsfmModify : null;
			if (change == null)
				return null;
			ScrText scrText = thread.ScrText;
			ScrText textScrText = scrText.Settings.TranslationInfo.BaseScrText ?? scrText;
			VerseRef verseRef = change.Attachment.GetVerseRef(scrText);
			string verseUsfm = textScrText.Parser.GetVerseUsfm(verseRef)?.Usfm;
			if (verseUsfm == null)
				return null;
			var modifier = new UsfmModifier(scrText, new[] { change })
			{
				AddUsfm = true,
				AddSidebar = true,
				AddParagraph = true,
				HideParagraph = true,
				ReplaceParagraph = true,
				ReplaceNote = true,
				HideNote = true
			};
			modifier.Failure += (UsfmModify modify, VerseTokens tokens, string errorString, ref bool handled, ref bool success) => handled = true;
			string merged = modifier.Apply(verseUsfm, verseRef.BookNum, true);
			return merged == verseUsfm ? null : merged;
		}
	}
}
