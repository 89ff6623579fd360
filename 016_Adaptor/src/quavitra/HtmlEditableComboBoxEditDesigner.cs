/*
 * Intercepts keyboard and context-menu events from the HTML editor that hosts the combo box and
 * routes them to combo box actions. Each handler returns S_OK to consume an event or S_FALSE to
 * leave it to the editor's default handling.
 */
using PtxUtils.UI.Winforms;
using System.Windows.Forms;

namespace quavitra
{
	public class HtmlEditableComboBoxEditDesigner : IHTMLEditDesigner
	{
		private const int S_OK = 0;
		private const int S_FALSE = 1;

		private readonly HtmlEditableComboBox _comboBox;

		public HtmlEditableComboBoxEditDesigner(HtmlEditableComboBox htmlTextBox)
		{
			_comboBox = htmlTextBox;
		}

		public int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// Shows the combo box's own context menu in place of the editor's.
			if (e.EventType == "contextmenu")
			{
				_comboBox.ShowContextMenu();
				return S_OK;
			}
			return S_FALSE;
		}

		public int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			return S_FALSE;
		}

		public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType == "keydown")
			{
				// Zoom keys count only with Ctrl held and Alt released. A key that maps to no zoom
				// action falls through to the checks below.
				if (e.CtrlKey && !e.AltKey)
				{
					switch(FormZoomer.InterpretKeyCode((Keys)e.keyCode))
					{
						case FormZoomer.ZoomAction.ZoomIn:
							_comboBox.ZoomLarger();
							return S_OK;
						case FormZoomer.ZoomAction.ZoomOut:
							_comboBox.ZoomSmaller();
							return S_OK;
						case FormZoomer.ZoomAction.ZoomReset:
							_comboBox.ZoomActual();
							return S_OK;
					}
				}

				if(!e.CtrlKey && !e.AltKey && e.keyCode == (int)Keys.Tab)
				{
					// Passes false when Shift is held, so Shift+Tab and Tab call the same method
					// with opposite flags.
					_comboBox.Tab(!e.ShiftKey);
					return S_OK;
				}

				if(e.AltKey && !e.CtrlKey && e.keyCode == (int)Keys.X)
				{
					_comboBox.AltX();
					return S_OK;
				}

				// Enter is consumed only when EnterPressed returns true; otherwise the editor
				// handles the key itself.
				if(e.keyCode == (int)Keys.Enter && _comboBox.EnterPressed())
				{
					return S_OK;
				}

				if (e.CtrlKey && !e.AltKey && e.keyCode == (int)Keys.F)
				{
					// Prevent Gecko from doing its own find
					return S_OK;
				}
			}
			return S_FALSE;
		}


		public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj)
		{
			return S_FALSE;
		}
	}
}
