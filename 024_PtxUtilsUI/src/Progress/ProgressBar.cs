/*
 * Paints a custom progress bar in layers: a background, a horizontal gradient filled in proportion
 * to Value within the MinValue..MaxValue range, a soft glow band that slides across the filled
 * part, an optional light band on the top half, a border, and centered text. A timer runs only
 * while the control is visible; it moves the glow 4 pixels every 30 ms and repaints. The range
 * setters keep MinValue below MaxValue and clamp Value again after every change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PtxUtils.UI.Progress
{
	/// <summary>
	/// A progress bar drawn with a color gradient, a moving glow and a text written across it.
	/// </summary>
	public class ProgressBar : Control
	{
		private int value;
		private int minValue;
		private int maxValue = 100;
		/// <summary>
		/// At -300 the 100-pixel glow band starts well left of the control and slides in from
		/// off-screen.
		/// </summary>
		private int glowPosition = -300;
		private string barText = "";
		private readonly Timer glowTimer;

		public ProgressBar()
		{
			// Double buffering with user painting avoids flicker from the roughly 33 repaints per
			// second the timer causes. ResizeRedraw repaints everything on resize, because the
			// fill width depends on Width.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			glowTimer = new Timer { Interval = 30 };
			glowTimer.Tick += (sender, e) =>
			{
				glowPosition += 4;
				// Once the band's left edge passes the right edge it wraps to -300. It then needs
				// 50 ticks (about 1.5 s) to reach -100, where the band starts to show again.
				if (glowPosition > Width)
					glowPosition = -300;
				Invalidate();
			};
		}

		/// <summary>Progress, from <see cref="MinValue"/> to <see cref="MaxValue"/>.</summary>
		[DefaultValue(0)]
		public int Value
		{
			get { return value; }
			set
			{
				// Clamped into range: with 0..100, setting 150 stores 100 and setting -5 stores 0.
				this.value = Math.Max(minValue, Math.Min(value, maxValue));
				Invalidate();
			}
		}

		[DefaultValue(0)]
		public int MinValue
		{
			get { return minValue; }
			set
			{
				// Kept at least one below maxValue, so the paint divisor maxValue - minValue is
				// never zero. Value is then set again to clamp it into the new range.
				minValue = Math.Min(value, maxValue - 1);
				Value = this.value;
			}
		}

		[DefaultValue(100)]
		public int MaxValue
		{
			get { return maxValue; }
			set
			{
				// Kept at least minValue + 1: with MinValue 10, setting 5 stores 11.
				maxValue = Math.Max(minValue + 1, value);
				Value = this.value;
			}
		}

		/// <summary>Text written across the bar.</summary>
		public string BarText
		{
			get { return barText; }
			set
			{
				barText = value ?? "";
				Invalidate();
			}
		}

		/// <summary>Left edge (in pixels) of the glow that moves along the filled part.</summary>
		public int GlowPosition
		{
			get { return glowPosition; }
			// Causes no repaint itself; the new position shows at the next paint, such as the next
			// timer tick.
			set { glowPosition = value; }
		}

		public Color StartColor { get; set; } = Color.FromArgb(0, 211, 40);

		public Color EndColor { get; set; } = Color.FromArgb(0, 211, 40);

		public Color GlowColor { get; set; } = Color.FromArgb(120, 255, 255, 255);

		public Color BackgroundColor { get; set; } = Color.Silver;

		/// <summary>Draws a light band on the top half, so the bar looks raised.</summary>
		[DefaultValue(true)]
		public bool Show3dEffect { get; set; } = true;

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// The glow timer runs only while the control is visible.
			glowTimer.Enabled = Visible;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;
			// One pixel smaller on the right and bottom, because DrawRectangle's outline reaches
			// one pixel beyond the rectangle's width and height.
			var bounds = new Rectangle(0, 0, Width - 1, Height - 1);
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			using (var background = new SolidBrush(BackgroundColor))
				g.FillRectangle(background, bounds);

			// Multiplied as long before dividing, so a wide bar with a large range cannot overflow
			// int. Width 199, range 0..100 and value 50 give 199 * 50 / 100 = 99 pixels.
			int filled = (int)((long)bounds.Width * (value - minValue) / (maxValue - minValue));
			if (filled > 0)
			{
				var bar = new Rectangle(0, 0, filled, bounds.Height);
				// The gradient spans the whole bar, not only the filled part, so each color stays
				// in place and more of the gradient shows as progress grows.
				using (var brush = new LinearGradientBrush(new Rectangle(0, 0, bounds.Width, bounds.Height), StartColor, EndColor, LinearGradientMode.Horizontal))
					g.FillRectangle(brush, bar);
				var glow = new Rectangle(glowPosition, 0, 100, bounds.Height);
				// Clipped to the filled part, so the glow never appears over the empty background.
				glow.Intersect(bar);
				if (glow.Width > 0)
				{
					// The brush uses the unclipped band, so the blend stays centered on the band
					// even where the clipped glow is narrower.
					using (var brush = new LinearGradientBrush(new Rectangle(glowPosition, 0, 100, bounds.Height), Color.Transparent, GlowColor, LinearGradientMode.Horizontal))
					{
						// Transparent at both ends and full GlowColor in the middle, which softens
						// both edges of the band.
						var blend = new ColorBlend { Colors = new[] { Color.Transparent, GlowColor, Color.Transparent }, Positions = new[] { 0f, 0.5f, 1f } };
						brush.InterpolationColors = blend;
						g.FillRectangle(brush, glow);
					}
				}
			}
			if (Show3dEffect)
			{
				using (var shine = new SolidBrush(Color.FromArgb(60, Color.White)))
					g.FillRectangle(shine, 0, 0, bounds.Width, bounds.Height / 2);
			}
			using (var pen = new Pen(Color.FromArgb(120, Color.Black)))
				g.DrawRectangle(pen, bounds);
			TextRenderer.DrawText(g, barText, Font, bounds, ForeColor,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}

		protected override void Dispose(bool disposing)
		{
			// The timer belongs to this control and is disposed with it.
			if (disposing)
				glowTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
