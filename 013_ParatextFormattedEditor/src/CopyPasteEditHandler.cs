/*
 * Intercepts the Ctrl+C, Ctrl+X and Ctrl+V key-downs in the editor. It runs the copy, cut or paste
 * action that was supplied instead of letting the browser handle the key.
 */
namespace Paratext.FormattedEditor
{
    using System;
    using System.Windows.Forms;
    using Adaptor;
    using quavitra;

    public class CopyPasteEditHandler : BasicEditHandler
    {
        #region Variables
        private readonly Action copyAction;
        private readonly Action cutAction;
        private readonly Action pasteAction;
        #endregion

        #region Constructors
        public CopyPasteEditHandler (IHtmlEditorAdaptor htmlEditor, Action copyAction, Action cutAction, Action pasteAction) :
            base (null, htmlEditor)
        {
            // The actions are called without a null check, so each one must be non-null if its
            // shortcut can be pressed.
            this.copyAction = copyAction;
            this.cutAction = cutAction;
            this.pasteAction = pasteAction;
        }
        #endregion

        #region EditHandler implementation
        public override int TranslateAccelerator (int inEvtDispId, IHTMLEventObj e) 
        {
            if (e.EventType == "keydown")
            {
                // Alt must be released, so Ctrl+Alt+C falls through to the browser. Shift is not
                // tested, so Ctrl+Shift+C also copies.
                if (e.keyCode == (int) Keys.C && e.CtrlKey && ! e.AltKey)
                {
                    copyAction();
                    // HTML_ED_HANDLED tells the browser the key has been dealt with, so it does
                    // not run its own clipboard command.
                    return (int)HTML_ED_RETVAL.HTML_ED_HANDLED;
                }

                if (e.keyCode == (int) Keys.X && e.CtrlKey && ! e.AltKey)
                {
                    cutAction();
                    return (int)HTML_ED_RETVAL.HTML_ED_HANDLED;
                }

                if (e.keyCode == (int) Keys.V && e.CtrlKey && ! e.AltKey)
                {
                    pasteAction();
                    return (int)HTML_ED_RETVAL.HTML_ED_HANDLED;
                }
            }
            
            return (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
        }
        #endregion
    }
}
