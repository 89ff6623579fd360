/*
 * Suspends reformatting of the editor control while an input-method composition is in progress and
 * turns it back on when the composition ends. The event is never consumed.
 */
namespace Paratext.FormattedEditor
{
	using System.Windows.Forms;
    using Adaptor;
    using quavitra;

	public class CompositionEditHandler : BasicEditHandler
	{
		#region Constructors
		public CompositionEditHandler (Control editorControl, IHtmlEditorAdaptor htmlEditor) :
			base (editorControl, htmlEditor) {}
		#endregion

		#region EditHandler implementation
		public override int PreHandleEvent (int inEvtDispId, IHTMLEventObj e) 
		{
            // The cast requires editorControl to implement IReformatable. A control of another
            // type throws here, and a null control throws when the method is called.
            if (e.EventType == "startComposition")
				((IReformatable)editorControl).DisableReformat();
			
            if (e.EventType == "endComposition")
				((IReformatable)editorControl).EnableReformat();
			
            return (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
		}
		#endregion
	}
}
