/*
 * Provides a themed message bar that becomes visible when SetMessage gets spans and hides itself
 * when the message is empty, dismissed or timed out. The appearance setters recolour the bar and
 * swap its icon through UpdateAppearance, and EnableBorder has OnPaint draw a border with matching
 * padding. Visibility drives the auto-dismiss timer: each time the bar becomes visible,
 * OnVisibleChanged restarts it. Dismiss, whether from the × button or the timer, stops it, hides
 * the bar and raises MessageDismissed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data.Themes;

namespace Paratext.Base
{
	/// <summary>
	/// The message bar shown at the top of a window or form: an icon, a formatted message (its links reported by
	/// LinkClicked) and an optional dismiss button. A message is hidden again after AutoDismissMilliseconds
	/// (0: it stays until dismissed).
	/// </summary>
	public class RibbonWarningMessage : UserControl
	{
		private readonly PictureBox iconBox;
		private readonly HtmlFormattedLabel label;
		private readonly Button dismissButton;
		private readonly Timer dismissTimer;
		private RibbonMessageType messageType = RibbonMessageType.Plain;
		private RibbonIconType icon = RibbonIconType.Warning;
		private Color borderColor;
		private int borderWidth;
		private bool showDismissButton = true;

		/// <summary>A link of the message was clicked (its target).</summary>
		public event Action<string> LinkClicked = delegate { };

		/// <summary>The message was dismissed, by the user or by the timer.</summary>
		public event EventHandler MessageDismissed = delegate { };

		public RibbonWarningMessage()
		{
			iconBox = new PictureBox { Dock = DockStyle.Left, Size = new Size(20, 20), SizeMode = PictureBoxSizeMode.CenterImage };
			label = new HtmlFormattedLabel { Dock = DockStyle.Fill };
			// Link clicks of the label are passed on; since LinkClicked starts as an empty
			// delegate, the call never needs a null check.
			label.LinkClicked += target => LinkClicked(target);
			dismissButton = new Button { Dock = DockStyle.Right, Size = new Size(20, 20), Text = "×", FlatStyle = FlatStyle.Flat };
			dismissButton.FlatAppearance.BorderSize = 0;
			dismissButton.Click += (s, e) => Dismiss();
			dismissTimer = new Timer();
			dismissTimer.Tick += (s, e) => Dismiss();
			// The fill-docked label is added first so it takes the space left after the button
			// docks right and the icon docks left.
			Controls.Add(label);
			Controls.Add(iconBox);
			Controls.Add(dismissButton);
			// Hidden until SetMessage gets spans; UpdateAppearance runs here so the default Plain
			// colour and Warning icon apply before any setter is used.
			Visible = false;
			UpdateAppearance();
		}

		[DefaultValue(RibbonMessageType.Plain)]
		public RibbonMessageType MessageType
		{
			get { return messageType; }
			set { messageType = value; UpdateAppearance(); }
		}

		[DefaultValue(RibbonIconType.Warning)]
		public RibbonIconType Icon
		{
			get { return icon; }
			set { icon = value; UpdateAppearance(); }
		}

		/// <summary>Time after which a shown message hides itself; 0 keeps it until dismissed.</summary>
		[DefaultValue(0u)]
		public uint AutoDismissMilliseconds { get; set; }

		[DefaultValue(true)]
		public bool ShowDismissButton
		{
			get { return showDismissButton; }
			set { showDismissButton = value; dismissButton.Visible = value; }
		}

		[DefaultValue(false)]
		public bool UnderlineLinksWhenHoverOverLabel
		{
			get { return label.UnderlineLinksWhenHoverOverLabel; }
			set { label.UnderlineLinksWhenHoverOverLabel = value; }
		}

		public Padding MessagePadding
		{
			get { return label.LabelPadding; }
			set { label.LabelPadding = value; }
		}

		/// <summary>Shows the given message (hides the ribbon when there is none).</summary>
		public void SetMessage(params ILabelSpan[] spans)
		{
			SetMessage(spans.AsEnumerable());
		}

		public void SetMessage(IEnumerable<ILabelSpan> spans)
		{
			// The spans are made into a list once, so the same list can be given to the label and
			// counted; an empty sequence hides the bar, which through OnVisibleChanged also stops
			// the timer.
			List<ILabelSpan> list = spans.ToList();
			label.SetSpans(list);
			Visible = list.Count > 0;
		}

		public void EnableBorder(Color color, int width = 1)
		{
			borderColor = color;
			borderWidth = width;
			// Padding of the border width on every side keeps the child controls off the border
			// that OnPaint draws at the outer edge.
			Padding = new Padding(width);
			Invalidate();
		}

		public void DisableBorder()
		{
			// OnPaint checks only the width, so the stored colour is left as it is.
			borderWidth = 0;
			Padding = Padding.Empty;
			Invalidate();
		}

		/// <summary>Hides the message and reports it dismissed.</summary>
		protected virtual void Dismiss()
		{
			dismissTimer.Stop();
			Visible = false;
			MessageDismissed(this, EventArgs.Empty);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Stopping first makes a message shown again wait the full interval instead of the old
			// countdown, and hiding always leaves the timer stopped.
			dismissTimer.Stop();
			if (Visible && AutoDismissMilliseconds > 0)
			{
				// E.g. 5000 hides the bar five seconds after it appears.
				dismissTimer.Interval = (int)AutoDismissMilliseconds;
				dismissTimer.Start();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Width - 1 and Height - 1 keep the right and bottom edges of the rectangle inside the
			// control.
			if (borderWidth > 0)
				using (var pen = new Pen(borderColor, borderWidth))
					e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
		}

		private void UpdateAppearance()
		{
			string backColorName;
			// Maps the message type to a theme colour name; any value not listed, Plain included,
			// falls back to light gray.
			switch (messageType)
			{
				case RibbonMessageType.Information: backColorName = "background_bluer"; break;
				case RibbonMessageType.Warning: backColorName = "background_light_yellow"; break;
				case RibbonMessageType.Error: backColorName = "background_light_red"; break;
				case RibbonMessageType.DialogBlend: backColorName = "background_dark_gray"; break;
				default: backColorName = "background_light_gray"; break;
			}
			// The label is given the colour name, and the bar the resolved colour, so both use the
			// same theme entry.
			label.BackColorName = backColorName;
			BackColor = ThemeEx.GetColor(Theme.Current, backColorName);
			iconBox.Visible = icon != RibbonIconType.None;
			// Icons come from the system icon set; any other icon type leaves the image null,
			// though the box stays visible unless the type is None.
			iconBox.Image = icon == RibbonIconType.Error ? SystemIcons.Error.ToBitmap()
				: icon == RibbonIconType.Warning ? SystemIcons.Warning.ToBitmap()
				: icon == RibbonIconType.INFO ? SystemIcons.Information.ToBitmap()
				: icon == RibbonIconType.QuestionIcon ? SystemIcons.Question.ToBitmap() : null;
		}

		protected override void Dispose(bool disposing)
		{
			// The timer is not in Controls, so it is disposed here by hand.
			if (disposing)
				dismissTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
