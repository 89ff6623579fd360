using System;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	/// <summary>
	/// A text box that selects all its text when it is entered, so typing replaces it.
	/// </summary>
	public class EnterTextBox : TextBox
	{
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			// Selecting now would be undone by the mouse click that gave the focus, so it waits for that.
			if (IsHandleCreated)
				BeginInvoke((MethodInvoker)SelectAll);
		}
	}
}
