using System.Drawing;
using System.Windows.Forms;

namespace CBUtilities
{
	/// <summary>
	/// A tool tip drawn in a font of its own (that of the control it belongs to).
	/// </summary>
	public class CustomToolTip : ToolTip
	{
		public Font Font { get; set; } = SystemFonts.DefaultFont;

		public CustomToolTip()
		{
			OwnerDraw = true;
			Popup += OnPopup;
			Draw += OnDraw;
		}

		private void OnPopup(object sender, PopupEventArgs e)
		{
			Size size = TextRenderer.MeasureText(GetToolTip(e.AssociatedControl), Font);
			e.ToolTipSize = new Size(size.Width + 6, size.Height + 4);
		}

		private void OnDraw(object sender, DrawToolTipEventArgs e)
		{
			e.DrawBackground();
			e.DrawBorder();
			TextRenderer.DrawText(e.Graphics, e.ToolTipText, Font, new Point(e.Bounds.X + 3, e.Bounds.Y + 2), SystemColors.InfoText);
		}
	}
}
