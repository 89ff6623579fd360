using System.Drawing;
using System.Windows.Forms;

namespace Paratext.Base
{
	/// <summary>
	/// A split button that shows an on/off state (Checked: its button part drawn pressed, switched by a click on it),
	/// with a tool tip for each state.
	/// </summary>
	public class ToolStripSplitButtonCheckable : ToolStripSplitButton
	{
		private bool isChecked;
		private string toolTipTextChecked;
		private string toolTipTextUnchecked;

		public bool Checked
		{
			get { return isChecked; }
			set
			{
				isChecked = value;
				UpdateToolTip();
				Invalidate();
			}
		}

		public string ToolTipTextChecked
		{
			get { return toolTipTextChecked; }
			set { toolTipTextChecked = value; UpdateToolTip(); }
		}

		public string ToolTipTextUnchecked
		{
			get { return toolTipTextUnchecked; }
			set { toolTipTextUnchecked = value; UpdateToolTip(); }
		}

		/// <summary>A click on the button part switches the state.</summary>
		protected override void OnButtonClick(System.EventArgs e)
		{
			Checked = !Checked;
			base.OnButtonClick(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (isChecked)
			{
				Rectangle bounds = ButtonBounds;
				e.Graphics.DrawRectangle(SystemPens.Highlight, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			}
		}

		private void UpdateToolTip()
		{
			string text = isChecked ? toolTipTextChecked : toolTipTextUnchecked;
			if (text != null)
				ToolTipText = text;
		}
	}
}
