using System;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Adaptor;
using Paratext.Data;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// When the footnote/cross reference caller is clicked, scroll to the relevant note text
	/// and show it in the bottom pane.
	/// </summary>
	internal class CallerClickedEditHandler : BasicEditHandler
	{
		private readonly ScriptureEditorControl owningEditorControl;
		private readonly EditHandlerContext context;
		private readonly Action<Guid> openSidebar;

		/// <summary>
		///  Construct an instance of the edit handler in the context of the main editor.
		/// </summary>
		public CallerClickedEditHandler(ScriptureEditorControl owningEditorControl, Control editorControl,
			IHtmlEditorAdaptor htmlEditor, EditHandlerContext context, Action<Guid> openSidebar = null)
			: base(editorControl, htmlEditor)
		{
			this.owningEditorControl = owningEditorControl;
			this.context = context;
			this.openSidebar = openSidebar;
		}

		/// <summary>
		/// Instead of adding text into the editor, show it in the bottom pane.  By the use
		/// of the validHtmlTags in the core tokenizer, the text should still be valid USFM.
		/// However, we may be losing translatable text (e.g., \tr) that won't be shown in
		/// the edit view.
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType.Equals("mouseup") && e.Button == 1) // left mouse button
			{
				var calloutEl = UsfmHtmlUtilitiesUI.GetCallerElement(e.SrcElement);
				if (calloutEl == null)
					return 1;
				// Sidebar callers open the sidebar instead; the id is assumed to carry the guid
				// from its eighth character onward.
				if (calloutEl.className.Contains("sidebar"))
				{
					if (owningEditorControl == null || openSidebar == null)
						return 1;
					Guid attachmentGuid;
					if (!Guid.TryParse(calloutEl.id.Substring(7), out attachmentGuid))
						return 1;
					// Deferred to the UI thread so the mouse event finishes first; the event is
					// never consumed.
					ProgressUtils.InvokeLaterOnUIThread(() => openSidebar?.Invoke(attachmentGuid));
					return 1;
				}
				var verseEl = VerseRefHtmlUtilities.FindVerseRefElement(HtmlUtilities.GetStartPointer(calloutEl));
				if (verseEl == null)
					return 1;
				var verseRef = VerseRefHtmlUtilities.GetReferenceForElement(
					verseEl, context.Reference.Book, context.ScriptureText.Settings.Versification);
				// A default reference means the verse could not be resolved, so nothing is shown.
				if (verseRef.IsDefault)
					return 1;

				string usfmBefore = UsfmHtmlUtilitiesUI.GetUsfmAfter(
					HtmlUtilities.GetStartPointer(verseEl),
					HtmlUtilities.GetStartPointer(calloutEl),
					context.PostProcessUsfm,
					null);
				string usfmNote = UsfmHtmlUtilitiesUI.GetUsfmAfter(
					HtmlUtilities.GetStartPointer(calloutEl),
					HtmlUtilities.GetEndPointer(calloutEl),
					context.PostProcessUsfm,
					null);
				var tokens = UsfmToken.Tokenize(context.ScriptureText, context.Reference.BookNum, usfmNote);
				if (tokens.Count == 0)
					return 1;

				int pos = 0;
				string marker = null;
				// The last token is skipped. pos adds up USFM lengths until the first paragraph
				// marker other than esb or ms, and marker is the last note marker seen up to then.
				foreach (var tok in tokens.Take(tokens.Count - 1))
				{
					pos += tok.ToUsfm(withPua: true).Length;
					if (tok.Type == UsfmTokenType.Note)
						marker = tok.Marker;
					if (tok.Type == UsfmTokenType.Paragraph && tok.Marker != @"esb" && tok.Marker != @"ms")
						break;
				}
				var showNotes = GetShowNotesForMarker(marker);

				// Scroll notes into view in the secondary pane
				if (owningEditorControl != null && showNotes != ShowNotes.None)
				{
					// The pane is reconfigured only when this note type is hidden or every type is
					// shown.
					if ((owningEditorControl.ShowNotes & showNotes) == ShowNotes.None ||
						owningEditorControl.ShowNotes == ShowNotes.All)
					{
						if (owningEditorControl.IsSecondaryViewShowing(SecondaryViewCategories.Footnotes))
						{
							// Changing the note filter of a showing pane needs unsaved edits saved
							// first; if the user declines, the click is abandoned.
							if (!owningEditorControl.PromptAndSave())
								return 1;
							owningEditorControl.ShowNotes |= showNotes;
						}
						else
						{
							owningEditorControl.ShowNotes = ShowNotes.All;
							owningEditorControl.SetSecondaryView(SecondaryViewCategories.Footnotes, true);
						}
						// The reload is deferred until the current event has finished.
						ProgressUtils.InvokeLaterOnUIThread(() => owningEditorControl.ReloadSecondaryPane(SecondaryViewCategories.Footnotes));
					}
				}

				// Select the note but do not set the focus there
				var r = HtmlUtilities.GetRangeFromPointers(
					HtmlUtilities.GetStartPointer(calloutEl), HtmlUtilities.GetStartPointer(calloutEl));
				// An empty range at the caller start moves the caret without taking focus.
				r.select();

				// Offset example: 40 characters of USFM before the caller plus pos 10 gives offset
				// 50 within the verse.
				ProgressUtils.InvokeLaterOnUIThread(() => context.GotoScriptureSelection(
					new ScriptureSelection(verseRef, "", usfmBefore.Length + pos)));
			}

			if (e.EventType.Equals("mousemove") && UsfmHtmlUtilitiesUI.GetCallerElement(e.SrcElement) != null)
			{
				editorControl.Cursor = Cursors.Hand;
			}

			return 1;
		}

		private static ShowNotes GetShowNotesForMarker(string marker)
		{
			switch (marker)
			{
				case @"f": return ShowNotes.Footnotes;
				case @"x": return ShowNotes.CrossReferences;
				case @"ef": return ShowNotes.ExtendedFootnotes;
				case @"ex": return ShowNotes.ExtendedCrossReferences;
				default: return ShowNotes.None;
			}
		}
	}
}
