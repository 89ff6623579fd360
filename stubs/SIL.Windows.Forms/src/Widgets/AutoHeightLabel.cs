// Stand-in for SIL.Windows.Forms.Widgets.AutoHeightLabel of the SIL Windows Forms library: a label
// that keeps its width and grows or shrinks in height to show all of its wrapped text.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SIL.Windows.Forms.Widgets
{
	public class AutoHeightLabel : Label
	{
		public AutoHeightLabel()
		{
			AutoSize = false;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			AdjustHeight();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			AdjustHeight();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			AdjustHeight();
		}

		private void AdjustHeight()
		{
			int width = Math.Max(1, ClientSize.Width - Padding.Horizontal);
			Size textSize = TextRenderer.MeasureText(Text, Font, new Size(width, int.MaxValue),
				TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
			int height = textSize.Height + Padding.Vertical + (Height - ClientSize.Height);
			if (height != Height)
				Height = height;
		}
	}
}
