/*
 * Holds a list of edit handlers and attaches them once the editor's document has loaded. It
 * follows the ready state and requires "loading" followed by "complete". It then calls Bind and
 * Register on every handler in the order they were added. The flags are never reset, so every
 * later "complete" binds and registers all the handlers again. Clear calls Unbind only after a
 * load has completed.
 */
namespace Paratext.FormattedEditor
{
    using System.Collections.Generic;
    using quavitra;
    using Adaptor;

    public sealed class EditHandlerManager
    {
        #region Variables
        private readonly IHtmlEditorAdaptor _htmlEditor;
        private readonly List<EditHandler> _editHandlers = new List<EditHandler>();
        private bool _loadingStarted;
        private bool _loadingComplate;
        #endregion

        #region Constructors
        public EditHandlerManager (IHtmlEditorAdaptor htmlEditor)
        {
            _htmlEditor = htmlEditor;
            htmlEditor.ReadyStateChanged += htmlEditor_ReadyStateChanged;
        }
        #endregion

        #region Methods
        public void Add (EditHandler handler)
        {
            _editHandlers.Add (handler);
        }

        public void AddRange (IEnumerable<EditHandler> handlers)
        {
            _editHandlers.AddRange (handlers);
        }

        public void Clear()
        {
            // Before the first completed load no handler has been bound, so unbinding is skipped.
            if (_loadingComplate)
                foreach (EditHandler item in _editHandlers)
                    item.Unbind();
            _editHandlers.Clear();
        }
        #endregion

        #region Private event handlers
        private void htmlEditor_ReadyStateChanged (object sender, quavitra.ReadyStateChangedEventArgs e)
        {
            // Note, I didn't use 'interactive' here as IE can unhook the edit functionality
            // if scripts are running in user code (and messing about with the doc).
            
            if (_htmlEditor.HtmlDocument2 == null)
                return;

            if (e.ReadyState == "loading")
            {
                // Get the editing enhancements in 
                _loadingStarted = true;
                return;
            }
			
            if (! _loadingStarted || e.ReadyState != "complete")
                return;
	
            // Once this is set it stays true, so Clear unbinds from then on.
            _loadingComplate = true;
			
            if (_editHandlers != null)
            {
                foreach (var t in _editHandlers)
                {
                    t.Bind();
                    t.Register();
                }
            }
        }
        #endregion
    }
}
