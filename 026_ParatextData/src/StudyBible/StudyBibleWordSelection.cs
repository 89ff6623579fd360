using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Paratext.Data.StudyBible
{
	/// <summary>A selection in the USFM of a verse, with the verse's tokens, that a new addition is attached to.</summary>
	public class StudyBibleWordSelection
	{
		public StudyBibleWordSelection(CharacterCategorizer categorizer, ScrStylesheet stylesheet, string verseUsfm,
			ScriptureSelection selection)
		{
			Categorizer = categorizer;
			VerseUsfm = verseUsfm ?? "";
			Selection = selection;
			UsfmVerseTokens = UsfmToken.Tokenize(stylesheet, VerseUsfm);
		}

		public CharacterCategorizer Categorizer { get; }
		public string VerseUsfm { get; }
		public ScriptureSelection Selection { get; }
		public List<UsfmToken> UsfmVerseTokens { get; }
	}

	public static partial class StudyBibleUtils
	{
		/// <summary>
		/// A new addition of the given type and USFM attached at the selection: to its verse, its selected text (with
		/// the text around it when withSelectionContext and attached to a selection) or, for a paragraph attachment,
		/// to the paragraph markers (which of the equal ones in the verse the selection is at). Null when a paragraph
		/// attachment has no paragraph.
		/// </summary>
		public static UsfmModify CreateUsfmModify(ScrText scrText, StudyBibleWordSelection wordSelection, string usfm,
			AttachmentType attachmentType, ModificationType modificationType, bool withSelectionContext,
			IEnumerable<ScrTag> paraStyles = null)
		{
			ScriptureSelection selection = wordSelection.Selection;
			var addition = new UsfmModify { Type = modificationType };
			Attachment attachment = addition.Attachment;
			attachment.Type = attachmentType;
			attachment.VerseRefStr = selection.VerseRef.ToString();
			attachment.VerseUsfmAtCreation = wordSelection.VerseUsfm;
			attachment.StartPosition = selection.StartPosition;
			attachment.InsertPosition = attachmentType == AttachmentType.VerseEnd ? wordSelection.VerseUsfm.Length
				: attachmentType == AttachmentType.VerseStart ? 0 : selection.StartPosition;

			if (attachmentType == AttachmentType.Paragraph)
			{
				string[] markers = (paraStyles ?? Enumerable.Empty<ScrTag>()).Select(t => t.Marker).ToArray();
				if (markers.Length == 0)
					return null;
				string before = wordSelection.VerseUsfm.Substring(0, System.Math.Min(selection.StartPosition, wordSelection.VerseUsfm.Length));
				attachment.UsfmMarker = string.Join(" ", markers);
				attachment.DuplicatesIndexs = string.Join(" ", markers.Select(m => MarkerCount(before, m)));
				attachment.DuplicatesTotals = string.Join(" ", markers.Select(m => System.Math.Max(1, MarkerCount(wordSelection.VerseUsfm, m))));
			}
			else if (attachmentType == AttachmentType.Selection || attachmentType == AttachmentType.Word)
			{
				attachment.SelectedText = selection.SelectedText;
				if (withSelectionContext && attachmentType == AttachmentType.Selection)
				{
					attachment.BeforeContext = selection.ContextBefore;
					attachment.AfterContext = selection.ContextAfter;
				}
			}

			addition.SetUsfmContent(usfm, scrText, attachment.BookNum);
			return addition;
		}

		private static int MarkerCount(string usfm, string marker)
		{
			return Regex.Matches(usfm, @"\\" + Regex.Escape(marker) + @"(?=\s|$)").Count;
		}

		/// <summary>The quoted text (\fq, \xq) of an extended note addition becomes the selected text.</summary>
		public static void UpdateExFootnoteQuote(ScrText scrText, ScrStylesheet stylesheet, UsfmModify addition, string selectedText)
		{
			if (!IsUsfmForExtendedFootnote(addition.UsfmContent) || string.IsNullOrEmpty(selectedText))
				return;
			string usfm = new Regex(@"(\\(?:fq|xq) )[^\\]*").Replace(addition.UsfmContent,
				m => m.Groups[1].Value + selectedText.Trim() + " ", 1);
			addition.SetUsfmContent(usfm, scrText, addition.Attachment.BookNum);
		}
	}
}
