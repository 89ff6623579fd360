/*
 * Zooms an HTML editor's content in response to Ctrl+key presses and Ctrl+mouse-wheel events. The
 * helper subscribes to the editor's ready-state changes and registers itself as the edit designer
 * once loading is complete. The key and wheel handlers turn events into a zoom action, scale the
 * IZoomable's Zoom, and raise ZoomChanged.
 */
using System;
using System.Windows.Forms;
using Adaptor;
using PtxUtils;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using quavitra;

namespace quavitra
{
	/// <summary>
	/// Zooms the editor display in and out with ctrl+scrollwheel
	/// </summary>
	public class HtmlZoomHelper : IHTMLEditDesigner
	{
		private readonly IZoomable zoomable;
		private readonly IHtmlEditorAdaptor _htmlEditor;

		/// <summary>
		/// Sets up zooming on the supplied html editor with default style
		/// </summary>
		public static HtmlZoomHelper Setup(IHtmlEditorAdaptor htmlEditor)
		{
			// The editor doubles as the zoom target, so its own Zoom value is scaled.
			return new HtmlZoomHelper(htmlEditor, htmlEditor);
		}

		/// <summary>
		/// Setup up zooming on an editor using external style
		/// </summary>
		public static HtmlZoomHelper Setup(IHtmlEditorAdaptor htmlEditor, IZoomable zoomable)
		{
			return new HtmlZoomHelper(htmlEditor, zoomable);
		}

		private HtmlZoomHelper(IHtmlEditorAdaptor htmlEditor, IZoomable zoomable)
		{
			this.zoomable = zoomable;
			_htmlEditor = htmlEditor;
			// Registration as edit designer waits until the document reports "complete" (see
			// htmlEditor_ReadyStateChanged).
			htmlEditor.ReadyStateChanged += htmlEditor_ReadyStateChanged;
		}

		/// <summary>
		/// Starts with an empty delegate, so ZoomAction can raise it with no null check.
		/// </summary>
		public event EventHandler ZoomChanged = delegate { };
		public bool Enabled { get; set; } = true;

		public static void SetZoomHelper(IHtmlEditorAdaptor editor, ref HtmlZoomHelper zoomHelper)
		{
			EventHandler scrollDisplayToSelectionAfterZoom = delegate
				{
					ErrorUtils.IgnoreErrors("Scrolling selection is not critical", editor.ScrollSelectionIntoView);
				};
			// The first call creates the helper and attaches the scroll handler. Later calls only
			// re-register the existing helper, so no second handler is added.
			if (zoomHelper == null)
			{
				zoomHelper = HtmlZoomHelper.Setup(editor);
				zoomHelper.ZoomChanged += scrollDisplayToSelectionAfterZoom;
			}
			else
			{
				editor.SetEditDesigner(zoomHelper);
			}
		}

		#region Implementation of IHTMLEditDesigner

		public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			// translate keyDown events here if desired
			if (Enabled && e.EventType == "keydown" && e.CtrlKey && !e.AltKey)
				return ZoomAction(FormZoomer.InterpretKeyCode((Keys)e.keyCode));
			// Returning 1 leaves the event to the editor's normal handling; ZoomAction returns 0
			// when it consumes one.
			return 1;
		}

		public int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// translate mouse events here if desired
			if (!Enabled || e.EventType != "mousewheel" || !e.CtrlKey)
				return 1;
			int scroll = ((IHTMLEventObj4)e).wheelDelta;
			// A wheelDelta of zero or below counts as zooming out.
			return ZoomAction(scroll > 0 ? FormZoomer.ZoomAction.IncreaseZoom : FormZoomer.ZoomAction.DecreaseZoom);
		}

		public virtual int PostHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			return 1;
		}

		public virtual int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e)
		{
			return 1;
		}

		

		#endregion

		private void htmlEditor_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			if (e.ReadyState != "complete")
			{
				return;
			}
			_htmlEditor.SetEditDesigner(this); 
		}
		private int ZoomAction(FormZoomer.ZoomAction action)
		{
			switch (action)
			{
				case FormZoomer.ZoomAction.IncreaseZoom:
					// Steps are multiplicative: 1.0 becomes 1.1, then 1.21, and each decrease
					// divides by 1.1.
					zoomable.Zoom *= 1.1;
					ZoomChanged(this, EventArgs.Empty);
					// Suppress browser zoom
					return 0;
				case FormZoomer.ZoomAction.DecreaseZoom:
					zoomable.Zoom /= 1.1;
					ZoomChanged(this, EventArgs.Empty);
					return 0;
				case FormZoomer.ZoomAction.ResetZoom:
					zoomable.Zoom = 1.0;
					ZoomChanged(this, EventArgs.Empty);
					return 0;
				default:
					return 1;
			}
		}
	}
}
