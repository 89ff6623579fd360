using System.Drawing;
using System.Windows.Forms;

namespace Paratext.Base.Themes
{
	/// <summary>A drop down button that can be drawn on its own back colour (set from the theme) rather than on the
	/// tool strip's.</summary>
	public class ToolStripThemeDropDownButton : ToolStripDropDownButton
	{
		public bool UseThemeBackColor { get; set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			if (UseThemeBackColor)
			{
				using (var brush = new SolidBrush(BackColor))
					e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, Size));
			}
			base.OnPaint(e);
		}
	}
}
