using System.Windows.Forms;

namespace quavitra
{
	/// <summary>What a control built on the HTML editor does for the keys and clicks its edit designer passes on.</summary>
	public interface IHtmlControlEditDesignerTarget
	{
		void ShowContextMenu();
		bool EnterPressed();
		void EscapePressed();
		void Tab(bool forward);
		void AltX();
		bool KeyPressed(IHTMLEventObj e);
		void MouseClicked(IHTMLEventObj e);
		void ZoomLarger();
		void ZoomSmaller();
		void ZoomActual();
	}

	/// <summary>
	/// Edit designer of the HTML controls: passes the context menu, clicks, zoom keys, Tab, Alt+X, Enter and Escape to
	/// its control, and keeps the editor from acting on those it handles.
	/// </summary>
	public class HtmlControlEditDesigner : IHTMLEditDesigner
	{
		private const int S_OK = 0;
		private const int S_FALSE = 1;

		private readonly IHtmlControlEditDesignerTarget _target;

		public HtmlControlEditDesigner(IHtmlControlEditDesignerTarget target)
		{
			_target = target;
		}

		public int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			switch (e.EventType)
			{
				case "contextmenu":
					_target.ShowContextMenu();
					return S_OK;
				case "click":
					_target.MouseClicked(e);
					return S_FALSE;
				case "keypress":
					return _target.KeyPressed(e) ? S_OK : S_FALSE;
			}
			return S_FALSE;
		}

		public int PostHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			return S_FALSE;
		}

		public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType != "keydown")
				return S_FALSE;
			if (e.CtrlKey && !e.AltKey)
			{
				switch (PtxUtils.UI.Winforms.FormZoomer.InterpretKeyCode((Keys)e.keyCode))
				{
					case PtxUtils.UI.Winforms.FormZoomer.ZoomAction.Larger:
						_target.ZoomLarger();
						return S_OK;
					case PtxUtils.UI.Winforms.FormZoomer.ZoomAction.Smaller:
						_target.ZoomSmaller();
						return S_OK;
					case PtxUtils.UI.Winforms.FormZoomer.ZoomAction.Actual:
						_target.ZoomActual();
						return S_OK;
				}
			}
			if (!e.CtrlKey && !e.AltKey && e.keyCode == (int)Keys.Tab)
			{
				_target.Tab(!e.ShiftKey);
				return S_OK;
			}
			if (e.AltKey && !e.CtrlKey && e.keyCode == (int)Keys.X)
			{
				_target.AltX();
				return S_OK;
			}
			if (e.keyCode == (int)Keys.Enter)
				return _target.EnterPressed() ? S_OK : S_FALSE;
			if (e.keyCode == (int)Keys.Escape)
			{
				_target.EscapePressed();
				return S_OK;
			}
			return S_FALSE;
		}

		public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e)
		{
			return S_FALSE;
		}
	}
}
