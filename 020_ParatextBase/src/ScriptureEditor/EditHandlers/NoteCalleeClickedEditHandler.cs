using System.Linq;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Adaptor;
using Paratext.Data;
using Paratext.Data.BooksAndScriptLoc;
using Paratext.FormattedEditor;
using Paratext.InternalShared;
using Paratext.InternalShared.Notes;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// This edit handler is for note callers in the main editor. It shows NOTE-specific dialog
	/// that the user can use to update the caller (or optionally, they can cancel this edit and
	/// use the "normal" caller dialog that has more options to tailor the caller to their
	/// needs).
	/// </summary>
	/// <seealso cref="NoteCallerForm"/>
	internal class NoteCalleeClickedEditHandler : BasicEditHandler
	{
		private readonly EditHandlerContext _context;
		private readonly ScrText _scrText;

		/// <summary>
		/// Construct an instance of the edit handler.
		/// </summary>
		public NoteCalleeClickedEditHandler(Control editor, IHtmlEditorAdaptor htmlEditor,
			EditHandlerContext context, ScrText scrText)
			: base(editor, htmlEditor)
		{
			_context = context;
			_scrText = scrText;
		}

		/// <summary>
		/// This ensures that the selection will be repositioned after the usfm is modified
		/// on the client side.
		/// </summary>
		/// <param name="inEvtDispId">Current Event</param>
		/// <param name="e">Event Parameters Object</param>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType == "mouseup")
			{
				// If image clicked, can't find comment, so no action
				if ((e.SrcElement == null) || (e.SrcElement.className == null) || !e.SrcElement.className.Contains("notecallee"))
					return 1;
				// The caller USFM is read from the first comment node after the element; null
				// means it is not a usfm: caller.
				var callerUSFM = GetCallerUSFM(GetCallerUSFMNode(e.SrcElement));
				if (callerUSFM == null)
					return 1;
				var point = HtmlUtilities.GetEndPointer(e.SrcElement);
				var range = HtmlUtilities.GetRangeFromPointers(point, point);
				if (range == null)
					return 1;
				var selection = VerseRefHtmlUtilities.ConvertRangeToScriptureSelection(
					_context.Reference, range, _context.PostProcessUsfm);

				// position at end of note
				int callerEndPos = selection.ContextAfter.IndexOf("\\x*", System.StringComparison.Ordinal);
				if (callerEndPos == -1)
					callerEndPos = selection.ContextAfter.IndexOf("\\f*", System.StringComparison.Ordinal);
				if (callerEndPos != -1)
				{
					selection.StartPosition += callerEndPos;
					selection.ContextBefore += selection.ContextAfter.Substring(0, callerEndPos);
					selection.ContextAfter = selection.ContextAfter.Substring(callerEndPos);
				}

				// For read-only or observers no NoteCallerForm appears, but we still need to
				// position the cursor in the footnote after the caller click.
				var callerIsReadOnly = !_scrText.Permissions.HaveRoleNotObserver;
				if (callerIsReadOnly)
				{
					_context.GotoScriptureSelection(selection);
				}
				else
				{
					using (var dlg = new NoteCallerForm(callerUSFM[1]))
					{
						// This next bit is in response to UNT-187 so that the needed mpTypeIn
						// will be accepted and mpNaviChanged occurs on return to the Scripture text
						var parentForm = ((ContainerControl) editorControl).ParentForm;
						if (parentForm != null)
							parentForm.ActiveControl = editorControl;

						dlg.StartPosition = FormStartPosition.CenterParent;
						dlg.ShowDialog(((ContainerControl) editorControl).ActiveControl);
						if (dlg.DialogResult == DialogResult.OK)
						{
							ModifyNoteCaller(e.SrcElement, dlg.CallerText);
							// The chosen caller also becomes the default for that note marker,
							// with the "usfm:\" prefix removed.
							DefaultCallerMapper.SetDefaultCaller(_scrText, callerUSFM[0].Replace("usfm:\\", string.Empty), dlg.CallerText);
						}
					}
					_context.GotoScriptureSelection(selection);
				}
				// The mouseup is consumed so the editor does not move the selection itself.
				return 0;
			}
			if (e.EventType.Equals("mousemove"))
			{
				// If image clicked, can't find comment, so no action
				if ((e.SrcElement == null) || (e.SrcElement.className == null) || !e.SrcElement.className.Contains("notecallee"))
					return 1;
				if (e.EventType.Equals("mousemove"))
				{
					editorControl.Cursor = Cursors.Hand;
				}
			}
			return 1;
		}

		private IHTMLDOMNode GetCallerUSFMNode(IHTMLElement element)
		{
			var domElement = element as IHTMLDOMNode;
			// Node type 8 is a comment node.
			return HtmlUtilities.ForwardDOM(domElement, false).FirstOrDefault(node => node.nodeType == 8);
		}

		private string[] GetCallerUSFM(IHTMLDOMNode callerUSFMNode)
		{
			var callerUSFM = callerUSFMNode.nodeValue.ToString().UnescapeComment().Trim().Split(' ');
			// The comment must hold at least a marker and a caller, e.g. "usfm:\f +".
			if (callerUSFM.Count() < 2 || !callerUSFM[0].StartsWith(@"usfm:\", System.StringComparison.Ordinal))
				return null;
			return callerUSFM;
		}

		private void ModifyNoteCaller(IHTMLElement element, string callerText)
		{
			var commentToModify = GetCallerUSFMNode(element);
			var callerUSFM = GetCallerUSFM(commentToModify);
			if (callerUSFM == null)
				return;
			// The comment is rebuilt from the marker and the new caller, then reformatted so
			// callers are renumbered.
			commentToModify.nodeValue = "usfm:" + (callerUSFM[0].Substring(5) + " " + callerText + " ").EscapeComment();
			// Get the caller caller to update the call number.
			_context.ReformatNow();
		}
	}
}
