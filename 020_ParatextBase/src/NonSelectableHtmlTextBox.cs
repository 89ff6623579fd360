using System.Windows.Forms;
using quavitra;

namespace Paratext.Base
{
	/// <summary>
	/// An HtmlTextBox that never takes focus: it shows text (e.g. the whitespace preview) without
	/// taking focus from the control it belongs to.
	/// </summary>
	public class NonSelectableHtmlTextBox : HtmlTextBox
	{
		public NonSelectableHtmlTextBox()
		{
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
		}
	}
}
