/*
 * Base class for editor event handlers. It stores the host control and the HTML editor adaptor,
 * and it registers itself with the adaptor as the edit designer. Each designer hook returns
 * HTML_ED_CONTINUE_BROWSE by default, so the browser processes every event normally until a
 * subclass overrides the hook it needs.
 */
namespace Paratext.FormattedEditor
{
	using System.Windows.Forms;
	using Adaptor;
	using quavitra;

	public abstract class BasicEditHandler : EditHandler, IHTMLEditDesigner
	{
		#region Variables
		/// <summary>
		/// This may be null, because the context-menu and copy/paste handlers pass null here.
		/// </summary>
		protected readonly Control editorControl;
		protected readonly IHtmlEditorAdaptor htmlEditor;
		#endregion

		#region Constructor
		protected BasicEditHandler (Control editorControl, IHtmlEditorAdaptor htmlEditor) :
			base () 
		{
			this.editorControl = editorControl;
			this.htmlEditor = htmlEditor;
		}
		#endregion

		#region EditHandler implementation
		public virtual void Bind () {}

		public virtual void Unbind () {}

		/// <summary>
		/// EditHandlerManager calls this right after Bind, once the document has finished loading.
		/// It makes the adaptor route its events to this object's hooks.
		/// </summary>
		public virtual void Register()  
		{
			this.htmlEditor.SetEditDesigner(this);
		}

		public virtual int PreHandleEvent (int inEvtDispId, IHTMLEventObj e) 
		{ 
			return (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
		}

		public virtual int PostHandleEvent (int inEvtDispId, IHTMLEventObj e) 
		{ 
			return (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
		}

        public virtual int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
        { 
            return (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
        }

        public virtual int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e)
        { 
            return (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
        }
		#endregion
	}
}
