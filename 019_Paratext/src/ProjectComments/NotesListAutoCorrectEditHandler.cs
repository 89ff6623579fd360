/*
 * Runs the selected thread's project autocorrect on the notes editor when Space is pressed and
 * whenever content changes after a key other than Backspace. Bind and Unbind attach and detach the
 * content-change handler alongside the base bindings.
 */
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.AutoCorrect;
using Paratext.Data.ProjectComments;
using Paratext.FormattedEditor;

namespace Paratext.ProjectComments;

public class NotesListAutoCorrectEditHandler(Adaptor.IHtmlEditorAdaptor htmlEditor, CommentListForm listForm)
	: BasicEditHandler(null /* no more accepts dropped files on this form.*/, htmlEditor)
{
	private readonly CommentListForm listForm = listForm;
	private bool lastKeyPressWasBackspace;

	public override void Bind()
	{
		htmlEditor.ContentChanged += HtmlEditor_OnContentChanged;
		base.Bind();
	}

	public override void Unbind()
	{
		htmlEditor.ContentChanged -= HtmlEditor_OnContentChanged;
		base.Unbind();
	}

	// this is the first event to be called for each keypress before Replace() takes effect
	public override int PreHandleEvent(int inEvtDispId, quavitra.IHTMLEventObj e)
	{
		if (e.EventType != "keydown" || e.keyCode != (int) Keys.Space)
			return 1;
		ApplyCorrections();
		return 1;
	}

	public override int PostEditorEventNotify(int inEvtDispId, quavitra.IHTMLEventObj e)
	{
		if (e.EventType == "startComposition" || e.EventType == "endComposition")
		{
			// Composition and keypress events record whether the key was Backspace, which
			// HtmlEditor_OnContentChanged reads to skip correcting after deletions.
			lastKeyPressWasBackspace = e.keyCode == (int) Keys.Back;
			return 1;
		}
		if (e.EventType == "keypress")
			lastKeyPressWasBackspace = e.keyCode == (int) Keys.Back;
		return 1;
	}

	private void ApplyCorrections()
	{
		var threadId = listForm.SelectedThreadId;
		if (string.IsNullOrEmpty(threadId))
			return;
		// The first comment manager that finds the selected thread supplies it; with no selected
		// id, no thread or no project, nothing is corrected.
		var thread = listForm.CommentManagers
			.Select(m => m.FindThread(threadId))
			.FirstOrDefault(t => t != null);
		if (thread?.ScrText == null)
			return;
		quavitra.IHTMLTxtRange SelectionAccessor() =>
			HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);

		// The accessor fetches the editor selection when the corrector calls it, not at this
		// point.
		AutoCorrectAdapterUI.Correct(thread.ScrText.AutoCorrect, SelectionAccessor);
	}

	private void HtmlEditor_OnContentChanged(object sender, System.EventArgs args)
	{
		if (!lastKeyPressWasBackspace)
			ApplyCorrections();
	}
}
