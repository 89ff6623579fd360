namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	using Adaptor;
	using FormattedEditor;
	using quavitra;

	/// <summary>
	/// Event handling for Ctrl+Up and Ctrl+Down to move to the previous or next verse
	/// </summary>
	internal class NextPrevVerseEditHandler : BasicEditHandler
	{
		public NextPrevVerseEditHandler(IHtmlEditorAdaptor htmlEditor)
			: base(null, htmlEditor)
		{
		}

		/// <summary>
		/// Ctrl+Up and Ctrl+Down return 0 so the editor does not act on them, leaving verse
		/// movement to the scripture pane.
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType.Equals("keydown"))
			{
				// These will be captured at the ScripturePane level
				if (e.keyCode == (int)System.Windows.Forms.Keys.Up && e.CtrlKey && !e.ShiftKey && !e.AltKey)
				{
					return 0;
				}

				if (e.keyCode == (int)System.Windows.Forms.Keys.Down && e.CtrlKey && !e.ShiftKey && !e.AltKey)
				{
					return 0;
				}
			}
			return 1;
		}
	}
}
