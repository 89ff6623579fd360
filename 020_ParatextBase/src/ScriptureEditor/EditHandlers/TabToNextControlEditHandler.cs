using System.Windows.Forms;
using quavitra;
using Paratext.FormattedEditor;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// The TabToNextControlEditHandler class allows tab selecting from the text area to go to the next
	/// control instead of inserting a tab.
	///
	/// This class is adapted from
	/// https://social.msdn.microsoft.com/Forums/en-US/5b466bce-ae1f-4088-97c3-f72f4ff1e108/webbrowser-and-tab-order?forum=winforms
	/// </summary>
	public class TabToNextControlEditHandler : BasicEditHandler
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TabToNextControlEditHandler(Control editorControl, Adaptor.IHtmlEditorAdaptor htmlEditor)
			: base(editorControl, htmlEditor)
		{ }

		/// <summary>
		/// We have to intercept the key event before the editor can insert the tab. Since
		/// PreHandleEvent is only called after the editor has inserted it, we need to do keys
		/// pressed instead.
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// Key code 9 is Tab. Ctrl or Alt with Tab is left to the editor, so only plain Tab and
			// Shift+Tab move focus.
			if ((e.EventType == "keydown") &&
				!e.CtrlKey &&
				!e.AltKey &&
				(e.keyCode == 9))
			{
				var form = editorControl.FindForm();
				if (form != null)
				{
					// Shift reverses the direction; nested controls are included, only tab-stop
					// controls are chosen and the search wraps around.
					form.SelectNextControl(editorControl,
						!(bool)e.ShiftKey, true, true, true);
					// Without a parent form nothing is consumed and the editor inserts the tab as
					// usual.
					return 0;	// consumed
				}
			}
			return 1;
		}
	}
}
