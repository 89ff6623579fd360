using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;
using Paratext.Base.Themes.HtmlUI;

namespace Paratext.Base
{
	/// <summary>
	/// This class implements a popup based on RibbonWarningMessage.
	///
	/// The popup is an alternative to RibbonWarningMessage, for contexts where the flashing
	/// popup bar that RibbonWarningMessage normally displays isn't suitable.
	/// </summary>
	public class FloatingRibbonMessagePopup : ToolStripDropDown
	{
		#region Member Data
		private const int minimumHeight = 5;
		private readonly RibbonWarningMessage rbnMessage;
		#endregion

		#region Constructor
		public FloatingRibbonMessagePopup()
		{
			SizeChanged += floatingRibbonMessagePopup_SizeChanged;

			rbnMessage = new RibbonWarningMessage {
				AutoDismissMilliseconds = 5000,
				Dock = DockStyle.Fill,
				Visible = true,
				MessagePadding = new Padding(0, 1, 0, 1),
			};
			rbnMessage.EnableBorder(Color.Black, 1);
			rbnMessage.SizeChanged += rbnMessage_SizeChanged;
			rbnMessage.MessageDismissed += rbnMessage_MessageDismissed;

			var item = new ToolStripControlHost(rbnMessage) {
				AutoSize = true,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
			};

			Margin = Padding.Empty;
			Padding = Padding.Empty;
			Items.Add(item);
			AutoSize = true;
		}
		#endregion

		#region Public Properties
		public uint AutoDismissMilliseconds
		{
			get { return rbnMessage.AutoDismissMilliseconds; }
			set { rbnMessage.AutoDismissMilliseconds = value; }
		}

		/// <summary>
		/// Gets or sets the minimum width of this popup WARNING: it doesn't include the border color added below.
		///
		/// Note: Popup doesn't generally respect any vertical size constraints you
		/// set here.
		/// </summary>
		public int MessageWidth
		{
			get { return MinimumSize.Width; }
			// The vertical minimum is always reset to minimumHeight.
			set { MinimumSize = new Size(value, minimumHeight); }
		}

		/// <summary>
		/// Gets or sets the icon that is displayed in the bar.
		/// </summary>
		public RibbonIconType MessageIcon
		{
			get { return rbnMessage.Icon; }
			set { rbnMessage.Icon = value; }
		}

		/// <summary>
		/// Gets or sets the type of this message.
		/// </summary>
		public RibbonMessageType MessageType
		{
			get { return rbnMessage.MessageType; }
			set { rbnMessage.MessageType = value; }
		}
		#endregion

		#region Public Methods
		public void SetMessage(params ILabelSpan[] spans)
		{
			rbnMessage.SetMessage(spans);
		}

		/// <summary>
		/// This method shows the message with its midpoint centered to a certain component.
		/// </summary>
		/// <param name="centeredControl">The component to center a message around.</param>
		/// <param name="alignment">The direction from the component we show the message.
		/// E.g. if we center around a control to our left, we want to use Right alignment.
		/// Allows the client to specify an alignment based on its position in the window
		/// (e.g. WindowRelative).</param>
		/// <param name="padding">A padding from the center we should show the message; will not
		/// be applied in an Overflow placement context.</param>
		public void ShowCentered(Component centeredControl, RibbonAlignment alignment, int padding = 0)
		{
			// This handler stays attached, so every later resize re-centres the popup. Each call
			// adds another one.
			SizeChanged += (s, e) => {
				//recenter on resize
				var loc = CalculateBestLocation(centeredControl, alignment, padding);
				SetBounds(loc.X, loc.Y, Width, Height);
			};

			var bestLocation = CalculateBestLocation(centeredControl, alignment, padding);
			Show(bestLocation);
		}
		#endregion

		#region Private methods
		private void floatingRibbonMessagePopup_SizeChanged(object sender, EventArgs e)
		{
			// The message is kept one pixel narrower than the popup. rbnMessage_SizeChanged makes
			// the popup one pixel taller than the message.
			rbnMessage.MinimumSize = new Size(Size.Width - 1, 0);
			rbnMessage.MaximumSize = new Size(Size.Width - 1, 10000);
		}

		private void rbnMessage_SizeChanged(object sender, EventArgs e)
		{
			// A change in message height drives the popup height, which in turn re-applies the
			// width limits above.
			Size = new Size(Size.Width, rbnMessage.Height + 1);
		}

		/// <summary>
		/// This also runs on auto-dismiss, 5000 ms unless changed.
		/// </summary>
		private void rbnMessage_MessageDismissed(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Finds the position on the screen where we should show this popup. It should be
		/// sufficiently padded from the passed component and entirely visible at the intended
		/// alignment (or closer to the window center if WindowRelative)
		/// </summary>
		private Point CalculateBestLocation(Component centeredComponent,
			RibbonAlignment alignment, int padding)
		{
			var screenCenter = FindScreenCenter(centeredComponent);

			if (alignment == RibbonAlignment.WindowRelative)
			{
				var topLevelComponent = FindTopLevelControl(centeredComponent);
				var windowCenter = topLevelComponent.Bounds.Center();
				// Shows the popup on the side facing the window centre. A component left of the
				// centre gets Right alignment.
				alignment = ( (screenCenter.X < windowCenter.X) ? RibbonAlignment.Right
					: RibbonAlignment.Left );
			}

			switch (alignment)
			{
				case RibbonAlignment.Left:
					// The right edge sits padding pixels left of the centre, and the popup is
					// vertically centred. Example: centre (500,300), size 200×40, padding 10 gives
					// (290,280).
					return new Point(screenCenter.X - Width - padding,
						screenCenter.Y - Height / 2);
				case RibbonAlignment.Right:
					return new Point(screenCenter.X + padding,
						screenCenter.Y - Height / 2);
				case RibbonAlignment.Center:
					return new Point(screenCenter.X - Width / 2, screenCenter.Y - Height / 2);
			}

			// Reached for any alignment not handled above.
			throw new ArgumentOutOfRangeException(nameof(alignment), alignment, @"Unexpected alignment value.");
		}

		private static Control FindTopLevelControl(Component component)
		{
			switch (component)
			{
				case ToolStripItem item:
					// Item bounds are relative to the owner, so the owner must be set.
					return item.Owner.TopLevelControl;
				case Control c:
					return c.TopLevelControl;
				default:
					throw new ArgumentException(@"Component is of unexpected type " +
						component.GetType(), nameof(component));
			}
		}

		private static Point FindScreenCenter(Component component)
		{
			switch (component)
			{
				case ToolStripItem item:
					{
						var screenBounds = item.Owner.RectangleToScreen(item.Bounds);
						return screenBounds.Center();
					}
				case Control c:
					{
						// With no parent, Bounds are used as they are.
						if (c.Parent == null)
							return c.Bounds.Center();
						//the bounds of c are relative to its parent
						var screenBounds = c.Parent.RectangleToScreen(c.Bounds);
						return screenBounds.Center();
					}
				default:
					throw new ArgumentException(@"Component is of unexpected type " +
						component.GetType(), nameof(component));
			}
		}
		#endregion
	}
}
