/*
 * A custom tool strip renderer that draws the text of the item named DisconnectedIconsButton as a
 * small rounded badge in the theme's dark orange colour. Every other item is left to the
 * professional renderer. OnRenderItemText sizes the badge to the text, then calls
 * DrawRoundedRectangle to build and paint the rounded path before drawing the text centred on top.
 */
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Data.Themes;

namespace Paratext
{
	public class StudyBibleToolStripCustomRender : ToolStripProfessionalRenderer
	{
		/// ------------------------------------------------------------------------------------
		protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
		{
			if (e.Item.Name == "DisconnectedIconsButton")
			{
				Color warningBorderColor = Theme.Current.GetColor("background_dark_orange");

				// The badge spans two thirds of the item, starting just before its first third; an
				// item 60 by 30 gives a rectangle at (16, 2) sized 40 by 16.
				Rectangle textRectangle = new Rectangle(e.Item.Width / 3 - 4, 2, e.Item.Width / 3 * 2, e.Item.Height / 3 * 2 - 4);
				using (SolidBrush brush = new SolidBrush(e.TextColor))
				using (Font boldFont = new Font(e.TextFont.FontFamily, e.TextFont.Size - 1.2f, FontStyle.Regular))
				{
					StringFormat format = new StringFormat();
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					var textSize = e.Graphics.MeasureString(e.Text, boldFont);
					// Shrinks the badge to the measured text width plus 4 px. Text 20 px wide in a
					// 40 px badge gives diff 16 and width 24, while text 36 px or wider keeps the
					// full width.
					int diff = (int)(textRectangle.Width - textSize.Width) - 4;
					if (diff > 0)
					{
						textRectangle.Width = textRectangle.Width - diff;
					}
					using (Pen rectangleBorder = new Pen(warningBorderColor))
					{
						// Border and fill use the same colour, so the badge appears as one solid
						// shape with the text drawn over it.
						DrawRoundedRectangle(e.Graphics, textRectangle, 4, rectangleBorder, warningBorderColor);
					}

					Rectangle offsetTextRectangle = textRectangle;
					offsetTextRectangle.Y += 1;

					e.Graphics.DrawString(e.Text, boldFont, brush, offsetTextRectangle, format);
				}
			}
			else
			{
				base.OnRenderItemText(e);
			}
		}


		/// ------------------------------------------------------------------------------------
		private void DrawRoundedRectangle(Graphics gfx, Rectangle bounds,
			int cornerRadius, Pen drawPen, Color fillColor)
		{
			// The bounds shrink inward by the pen width rounded up, so the stroke stays inside the
			// given rectangle.
			int strokeOffset = System.Convert.ToInt32(System.Math.Ceiling(drawPen.Width));
			bounds = Rectangle.Inflate(bounds, -strokeOffset, -strokeOffset);
			drawPen.StartCap = drawPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

			using (System.Drawing.Drawing2D.GraphicsPath gfxPath = new System.Drawing.Drawing2D.GraphicsPath())
			{
				// Each arc's bounding square is cornerRadius wide, so the visible corner radius is
				// half of it. The four arcs run clockwise from top-left, and CloseAllFigures adds
				// the straight edges between them.
				gfxPath.AddArc(bounds.X, bounds.Y, cornerRadius, cornerRadius, 180, 90);
				gfxPath.AddArc(bounds.X + bounds.Width - cornerRadius, bounds.Y, cornerRadius, cornerRadius, 270, 90);
				gfxPath.AddArc(bounds.X + bounds.Width - cornerRadius, bounds.Y + bounds.Height - cornerRadius, cornerRadius, cornerRadius, 0, 90);
				gfxPath.AddArc(bounds.X, bounds.Y + bounds.Height - cornerRadius, cornerRadius, cornerRadius, 90, 90);
				gfxPath.CloseAllFigures();

				// Filling before drawing keeps the outline on top of the fill.
				gfx.FillPath(new SolidBrush(fillColor), gfxPath);
				gfx.DrawPath(drawPen, gfxPath);
			}
		}
	}
}
