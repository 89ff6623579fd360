using System.Windows.Forms;
using quavitra;
using Adaptor;
using Paratext.FormattedEditor;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Displays the custom context menu on a left click on the gloss text,
	/// unless the view is the ruby glossing view.
	/// </summary>
	class RubyGlossClickedEditHandler : BasicEditHandler
	{
		readonly string viewName;

		public RubyGlossClickedEditHandler(FormattedEditorControl editorControl, IHtmlEditorAdaptor htmlEditor, string viewName)
			: base(editorControl, htmlEditor)
		{
			this.viewName = viewName;
		}

		/// <summary>
		/// Pre-handle the event
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// Only a left-button release counts; other events and buttons pass through.
			if (e.EventType.Equals("mouseup") && e.Button == 1) //left click only
			{
				// Clicks on "RT" gloss text open the custom menu, except in the "Ruby Glossing"
				// view.
				if (e.SrcElement?.tagName == "RT" && viewName != "Ruby Glossing")
				{
					((FormattedEditorControl)editorControl).ContextMenuEditHandler.CreateCustomContextMenu(e);
				}
			}

			// Returns 1 in every case, including after opening the menu.
			return 1;
		}
	}
}
