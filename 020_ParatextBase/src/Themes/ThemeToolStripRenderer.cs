using System.Drawing;
using System.Windows.Forms;
using Paratext.Data.Themes;

namespace Paratext.Base.Themes
{
	/// <summary>Draws a tool strip in the colours of the current theme: its background in the control colour and
	/// no border line; drop downs as usual.</summary>
	public class ThemeToolStripRenderer : ToolStripProfessionalRenderer
	{
		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			if (e.ToolStrip.IsDropDown)
			{
				base.OnRenderToolStripBackground(e);
				return;
			}
			using (var brush = new SolidBrush(ThemeEx.GetColor(Theme.Current, "background_control")))
				e.Graphics.FillRectangle(brush, e.AffectedBounds);
		}

		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
			if (e.ToolStrip.IsDropDown)
				base.OnRenderToolStripBorder(e);
		}
	}
}
