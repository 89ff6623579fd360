/*
 * Shows a drop-down under a tool-strip-hosted control that mirrors its text in a read-only
 * HtmlTextBox with whitespace made visible. It appears only while the hosted control has focus and
 * its text contains at least one code point rendered as whitespace by the show-whitespace view.
 * The constructor builds the popup and calls SetUp, which subscribes either to an inner
 * HtmlEditorAdaptor's HTML events or to the host's focus and mouse events. Those events funnel
 * into UpdateState, which shows or closes the popup and positions it through UpdatePopupBounds.
 * The host's Disposed event closes and disposes the popup.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using quavitra;
using PtxUtils.Progress;
using UnicodeHelper;

namespace Paratext.Base
{
	/// <summary>
	/// This class attaches to a control hosted in a ToolStripControlHost. When the parent
	/// control gets focus, we display a 'whitespace preview' that shows the control's content,
	/// with whitespace highlighted, in an HtmlTextBox. This makes it easy for a user to see that
	/// a control contains invalid whitespace (that is not easily seen with standard rendering).
	/// </summary>
	public sealed class WhitespacePreviewPopup : ToolStripDropDown
	{
		#region Member data
		/// <summary>
		/// Floor for the popup and text box heights, so an empty preview still keeps a few pixels
		/// of height.
		/// </summary>
		private const int minimumHeight = 5;
		private readonly HtmlTextBox htmlTextBox;
		private readonly ToolStripControlHost parentControl;
		/// <summary>
		/// Focus flag for the hosted control; written by the focus handlers and the deferred HTML
		/// focus events, read by UpdateState.
		/// </summary>
		private bool textboxHasFocus;
		#endregion

		#region Constructors
		/// <summary>
		/// Private because AddPopup is the entry point; the instance stays reachable through the
		/// handlers SetUp attaches to the host.
		/// </summary>
		private WhitespacePreviewPopup(ToolStripControlHost parentControl)
		{
			// We should never get a null value here, and that's what we should be testing.
			this.parentControl = parentControl ?? throw new ArgumentNullException(nameof(parentControl));

			// SetUp reads parentControl.Control right away, so the hosted control must exist
			// before construction.
			if (parentControl.Control == null)
				throw new ArgumentException(@"Control host must already have a control.", nameof(parentControl));

			htmlTextBox = new NonSelectableHtmlTextBox {
				Dock = DockStyle.Fill,
				AutoSize = true,
				ReadOnly = true,
				IsTextWrapped = false,
				SupportsShowWhitespace = true,
				ShowWhitespace = true,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				BackColor = Themes.ThemeEx.GetColor(Data.Themes.Theme.Current, "background_gray"),
			};
			htmlTextBox.SizeChanged += htmlTextBox_SizeChanged;

			// The panel supplies the one-pixel border, and GrowAndShrink lets it follow the text
			// box's size.
			var panel = new Panel {
				AutoScroll = false,
				BorderStyle = BorderStyle.FixedSingle,
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
			};

			panel.Controls.Add(htmlTextBox);

			var item = new ToolStripControlHost(panel) {
				AutoSize = true,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
			};

			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoSize = true;
			// The drop-down does not close itself on outside clicks or focus changes; UpdateState,
			// item_MouseDown and the Disposed handler close it.
			AutoClose = false;
			Items.Add(item);

			SizeChanged += whitespacePreviewPopup_SizeChanged;
			SetUp();
		}
		#endregion

		#region Static methods
		public static void AddPopup(ToolStripControlHost parentComponent)
		{
			// The instance is neither returned nor stored; the host's event subscriptions keep it
			// alive until parentControl_Disposed ends it.
			new WhitespacePreviewPopup(parentComponent);
		}
		#endregion

		#region Event handlers
		private void parentControl_LocationChanged(object sender, EventArgs e)
		{
			UpdatePopupBounds();
		}

		private void parentControl_TextChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		private void parentControl_FontChanged(object sender, EventArgs e)
		{
			htmlTextBox.Font = parentControl.Control.Font;
		}

		private void parentControl_LostFocus(object sender, EventArgs e)
		{
			textboxHasFocus = false;
			UpdateState();
		}

		private void parentControl_GotFocus(object sender, EventArgs e)
		{
			textboxHasFocus = true;
			UpdateState();
		}

		private void parentControl_OwnerChanged(object sender, EventArgs e)
		{
			// Unsubscribes first, so the owner's items are hooked on the first owner change only.
			parentControl.OwnerChanged -= parentControl_OwnerChanged;
			HookUpToolStripEvents();
		}

		private void parentControl_MouseDown(object sender, MouseEventArgs e)
		{
			UpdateState();
		}

		private void parentControl_Disposed(object sender, EventArgs e)
		{
			Close();
			Dispose();
		}

		private void htmlEditorAdaptor_HtmlEvent(object s, HtmlEventArgs e)
		{
			// A mousedown re-evaluates with the current focus flag, while focus events recompute
			// the flag later.
			if (e.Event.EventType == "mousedown")
				UpdateState();
			else if (e.Event.EventType == "focusin" || e.Event.EventType == "focusout")
			{
				// I added this InvokeLaterOnUIThread to work around an apparent timing problem
				// with the HtmlEditor control. When encountering a control that has focus in
				// a tabbed dialog, the check for focus seems to return the last-focused control
				// just before the tab switch, not after the tab switch.
				ProgressUtils.InvokeLaterOnUIThread(() => {
					// The deferred callback can run after the host is gone, so it stops then.
					if (parentControl.IsDisposed)
						return;
					// A focusout always clears the flag; a focusin sets it only if the hosted
					// control still contains focus when the callback runs.
					textboxHasFocus = e.Event.EventType == "focusin" &&
						parentControl.Control.ContainsFocus;
					UpdateState();
				});
			}
		}

		private void item_MouseDown(object sender, MouseEventArgs e)
		{
			// Clicking any item on the owning tool strip closes the popup; the next UpdateState
			// that finds it should be visible reopens it.
			Close();
		}

		private void whitespacePreviewPopup_SizeChanged(object sender, EventArgs e)
		{
			// Subtracting 2 leaves room for the panel's FixedSingle border, one pixel on each
			// side; a 200-pixel popup gives a 198-pixel text box.
			htmlTextBox.MinimumSize = new Size(Size.Width - 2, minimumHeight);
			htmlTextBox.MaximumSize = new Size(Size.Width - 2, 10000);
		}

		private void htmlTextBox_SizeChanged(object sender, EventArgs e)
		{
			// Height is the text box plus one pixel, never below 5; the resize is deferred and
			// skipped if the host is disposed by then.
			var height = Math.Max(htmlTextBox.Height + 1, minimumHeight);
			ProgressUtils.InvokeLaterOnUIThread(() => {
				if (parentControl.IsDisposed)
					return;
				Size = new Size(Size.Width, height);
			});
		}
		#endregion

		#region Private Methods
		private void SetUp()
		{
			// Controls wrapping an HtmlEditorAdaptor report focus and clicks through HTML events;
			// other controls use the host's focus and mouse events, with the font copied from the
			// host.
			HtmlEditorAdaptor htmlEditorAdaptor = FindHtmlEditorAdaptor(parentControl.Control);
			if (htmlEditorAdaptor != null)
				htmlEditorAdaptor.HtmlEvent += htmlEditorAdaptor_HtmlEvent;
			else
			{
				htmlTextBox.Font = parentControl.Font;
				parentControl.GotFocus += parentControl_GotFocus;
				parentControl.LostFocus += parentControl_LostFocus;
				parentControl.Control.MouseDown += parentControl_MouseDown;
			}

			Control control = parentControl.Control;
			if (control is HtmlTextBox parentTextBox)
			{
				parentTextBox.TextChanged += parentControl_TextChanged;
				// For an HtmlTextBox the font is copied inside the adaptor's Perform; with no
				// adaptor found, this copy is skipped.
				htmlEditorAdaptor?.Perform(() => {
					htmlTextBox.Font = parentTextBox.Font;
				});
			}
			else
			{
				parentControl.TextChanged += parentControl_TextChanged;
			}
			parentControl.Control.FontChanged += parentControl_FontChanged;

			parentControl.LocationChanged += parentControl_LocationChanged;
			parentControl.Disposed += parentControl_Disposed;

			// Tool strip items can be hooked only once the host has an owner; until then this
			// waits for OwnerChanged.
			if (parentControl.Owner != null)
			{
				HookUpToolStripEvents();
			}
			else
				parentControl.OwnerChanged += parentControl_OwnerChanged;
		}

		private void HookUpToolStripEvents()
		{
			ToolStrip owner = parentControl.Owner;
			if (owner == null)
				return;
			foreach (ToolStripItem item in owner.Items)
				item.MouseDown += item_MouseDown;
		}

		/// <summary>
		/// Depth-first search of the control tree that returns the first adaptor found, or null.
		/// </summary>
		private static HtmlEditorAdaptor FindHtmlEditorAdaptor(Control ctrl)
		{
			foreach (Control child in ctrl.Controls)
			{
				if (child is HtmlEditorAdaptor htmlEditorAdaptor)
					return htmlEditorAdaptor;
				HtmlEditorAdaptor result = FindHtmlEditorAdaptor(child);
				if (result != null)
					return result;
			}

			return null;
		}

		private void UpdatePopupBounds()
		{
			Rectangle parentBounds = parentControl.Bounds;

			// Items on the strip convert owner-relative bounds to screen coordinates; overflow
			// items are offset by the location of their current parent instead.
			if (parentControl.Placement != ToolStripItemPlacement.Overflow)
			{
				ToolStrip parent = parentControl.Owner;
				parentBounds = parent?.RectangleToScreen(parentBounds) ?? parentBounds;
			}
			else
			{
				var parentLoc = parentControl.GetCurrentParent().Bounds.Location;
				parentBounds = new Rectangle(parentLoc.X + parentBounds.X,
					parentLoc.Y + parentBounds.Y,
					parentBounds.Width, parentBounds.Height);
			}

			// The popup sits directly below the host, left-aligned and as wide as it; a host at
			// screen (100,40) sized 150x22 gives location (100,62) and width 150.
			Location = new Point(parentBounds.X, parentBounds.Bottom);
			MinimumSize = new Size(parentBounds.Width, minimumHeight);
			MaximumSize = new Size(parentBounds.Width, 10000);
		}

		private void UpdateState()
		{
			var text = parentControl.Text ?? String.Empty;
			// Both focus and at least one matching code point are needed; null text counts as
			// empty and hides the popup.
			var shouldBeVisible = textboxHasFocus && text.Codepoints().Any(cp => cp.IsRenderedAsWhitespaceInShowWhitespace());
			if (!shouldBeVisible)
			{
				if (Visible)
				{
					Close();
				}
				return;
			}
			if (!Visible)
			{
				// Shown first, then moved under the host and given the current text on every call
				// that keeps it visible.
				Show();
			}

			UpdatePopupBounds();
			htmlTextBox.Text = text;
		}
		#endregion
	}
}
