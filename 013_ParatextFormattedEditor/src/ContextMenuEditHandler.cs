/*
 * Replaces the browser's context menu with a WinForms ContextMenuStrip that subscribers of
 * CreateContextMenu fill in. On each request the previous strip is disposed and a new empty one is
 * offered to the subscribers. Separators are then trimmed from both ends and collapsed where they
 * repeat, the menu is reported to usage tracking, and it is shown at the mouse position. A strip
 * that ends up empty is not shown. Unbind disposes the last strip.
 */
namespace Paratext.FormattedEditor
{
    using System;
    using System.Windows.Forms;
    using Adaptor;
    using quavitra;

    public class ContextMenuEditHandler : BasicEditHandler
    {
        #region Variables
        /// <summary>
        /// Holds the most recently built strip, so it can be disposed when the next one is created
        /// or on Unbind.
        /// </summary>
        protected ContextMenuStrip _menu;
        #endregion

        public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu;

        #region Constructors
        public ContextMenuEditHandler (IHtmlEditorAdaptor htmlEditor, bool enabled) :
            base (null, htmlEditor)
        {
            Enabled = enabled;
        }
		#endregion

		#region IHTMLEditDesigner implementation
		public override void Unbind () 
		{ 
			if (_menu != null)
				_menu.Dispose();
            
			base.Unbind ();
		}
		#endregion

		#region Properties
		/// <summary>
		/// This is checked on every event. When it is false, the browser's own context menu is left
		/// alone.
		/// </summary>
		public bool Enabled { private get; set; }
		#endregion

        #region EditHandler implementation
        public override int PreHandleEvent (int inEvtDispId, IHTMLEventObj e) 
		{ 
			if (! Enabled)
				return (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
            
			if (e.EventType == "contextmenu") 
			{
                CreateCustomContextMenu (e);
                // The browser's menu is cancelled even when the subscribers add nothing, so in
                // that case no menu appears at all.
                return (int)HTML_ED_RETVAL.HTML_ED_CANCEL_BROWSE;
			}
			
			return (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;		
		}
		#endregion

        #region Methods
        public void CreateCustomContextMenu (IHTMLEventObj e)
        {
            if (_menu != null)
                _menu.Dispose();
            _menu = new ContextMenuStrip();
            var args = new CreateContextMenuEventArgs (_menu, e);
            CreateContextMenu?.Invoke (this, args);
            if (_menu.Items.Count == 0)
                return;
            // Worked example: the items [sep, A, sep, sep, B, sep] become [A, sep, sep, B, sep]
            // after the leading separator is removed. Removing the trailing one gives [A, sep,
            // sep, B], and the loop below reduces that to [A, sep, B].
            if (_menu.Items[0] is ToolStripSeparator)
                _menu.Items.RemoveAt (0);
            if (_menu.Items.Count == 0)
                return;
            if (_menu.Items[_menu.Items.Count-1] is ToolStripSeparator)
                _menu.Items.RemoveAt (_menu.Items.Count-1);
            for (var i = 0; i < _menu.Items.Count - 1; i++)
            {
                if (_menu.Items[i] is ToolStripSeparator && _menu.Items[i+1] is ToolStripSeparator)
                {
                    _menu.Items.RemoveAt (i);
                    // Stepping back makes the item that moved into slot i get compared again with
                    // its new neighbour, so runs of three or more separators collapse to one.
                    i--;
                }
            }
            // editorControl is null for this handler, so it is the adaptor's Control that gets
            // reported.
            PtxUtils.UsageTrackingCallbacks.ContextMenuUsage (editorControl ?? htmlEditor?.Control, _menu);
            ShowContextMenu();
        }

        /// <summary>
        /// Builds the menu in the same way without an HTML event, so subscribers receive a null
        /// HtmlEvent and must handle that case.
        /// </summary>
        public void CreateCustomContextMenu ()
        {
            if (_menu != null)
                _menu.Dispose();
            _menu = new ContextMenuStrip();
            var args = new CreateContextMenuEventArgs (_menu, null);
            CreateContextMenu?.Invoke (this, args);
            if (_menu.Items.Count == 0)
                return;
            if (_menu.Items[0] is ToolStripSeparator)
                _menu.Items.RemoveAt (0);
            if (_menu.Items.Count == 0)
                return;
            if (_menu.Items[_menu.Items.Count-1] is ToolStripSeparator)
                _menu.Items.RemoveAt (_menu.Items.Count-1);
            for (var i = 0; i < _menu.Items.Count - 1; i++)
            {
                if (_menu.Items[i] is ToolStripSeparator && _menu.Items[i+1] is ToolStripSeparator)
                {
                    _menu.Items.RemoveAt (i);
                    i--;
                }
            }
            PtxUtils.UsageTrackingCallbacks.ContextMenuUsage (editorControl ?? htmlEditor?.Control, _menu);
            ShowContextMenu();
        }
        #endregion

        #region Protected methods
        protected virtual void ShowContextMenu()
        {
            ((Control)htmlEditor).ContextMenuStrip = _menu;
            _menu.Show (Control.MousePosition);
        }
		#endregion
    }
}
