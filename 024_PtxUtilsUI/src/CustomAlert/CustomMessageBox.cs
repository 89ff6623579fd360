/*
 * Shows a modal dialog in place of the standard message box, with button captions taken from the
 * static Label fields, so callers can set those captions before showing a box. Show builds a
 * MessageForm. Its constructor asks ResultsFor which DialogResult values the button set yields,
 * makes one Button per result with a caption from LabelFor and that result as its DialogResult,
 * and adds the picture from IconFor when there is one. Clicking a button closes the modal form
 * with that button's result, which ShowDialog hands back to the caller.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PtxUtils.UI.CustomAlert
{
	/// <summary>
	/// A message box like the standard one, whose button labels can be localized (the Label* texts).
	/// </summary>
	public static class CustomMessageBox
	{
		/// <summary>
		/// Read each time a form is built, so changing a label affects only boxes shown after the
		/// change, for every caller at once.
		/// </summary>
		public static string LabelOk = "OK";
		public static string LabelCancel = "Cancel";
		public static string LabelAbort = "Abort";
		public static string LabelRetry = "Retry";
		public static string LabelIgnore = "Ignore";
		public static string LabelYes = "Yes";
		public static string LabelNo = "No";

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// No owner window, the first button as default and no options.
			return Show(null, text, caption, buttons, icon, MessageBoxDefaultButton.Button1, 0);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
			MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
		{
			// The using block disposes the form and its controls after ShowDialog returns, because
			// a form shown modally is only hidden, not disposed, when it closes.
			using (var form = new MessageForm(text, caption, buttons, icon, defaultButton, options))
				return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
		}

		/// <summary>
		/// Results come in the order the buttons read left to right. OK and any value not listed
		/// here fall to the single OK button.
		/// </summary>
		private static DialogResult[] ResultsFor(MessageBoxButtons buttons)
		{
			switch (buttons)
			{
				case MessageBoxButtons.OKCancel:
					return new[] { DialogResult.OK, DialogResult.Cancel };
				case MessageBoxButtons.AbortRetryIgnore:
					return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
				case MessageBoxButtons.YesNoCancel:
					return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
				case MessageBoxButtons.YesNo:
					return new[] { DialogResult.Yes, DialogResult.No };
				case MessageBoxButtons.RetryCancel:
					return new[] { DialogResult.Retry, DialogResult.Cancel };
				default:
					return new[] { DialogResult.OK };
			}
		}

		/// <summary>
		/// OK, and any result not listed such as None, get LabelOk.
		/// </summary>
		private static string LabelFor(DialogResult result)
		{
			switch (result)
			{
				case DialogResult.Cancel: return LabelCancel;
				case DialogResult.Abort: return LabelAbort;
				case DialogResult.Retry: return LabelRetry;
				case DialogResult.Ignore: return LabelIgnore;
				case DialogResult.Yes: return LabelYes;
				case DialogResult.No: return LabelNo;
				default: return LabelOk;
			}
		}

		/// <summary>
		/// Hand, Stop, Exclamation and Asterisk share values with Error, Warning and Information,
		/// so they map too. None gives null, and the form then leaves out the picture.
		/// </summary>
		private static Icon IconFor(MessageBoxIcon icon)
		{
			switch (icon)
			{
				case MessageBoxIcon.Error: return SystemIcons.Error;
				case MessageBoxIcon.Question: return SystemIcons.Question;
				case MessageBoxIcon.Warning: return SystemIcons.Warning;
				case MessageBoxIcon.Information: return SystemIcons.Information;
				default: return null;
			}
		}

		private sealed class MessageForm : Form
		{
			public MessageForm(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
				MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
			{
				Text = caption;
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MinimizeBox = MaximizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				AutoSize = true;
				AutoSizeMode = AutoSizeMode.GrowAndShrink;
				// RightAlign and RtlReading both just set RightToLeft on the form.
				if ((options & MessageBoxOptions.RightAlign) != 0 || (options & MessageBoxOptions.RtlReading) != 0)
					RightToLeft = RightToLeft.Yes;

				// Icon and text sit in row 0 and the buttons in row 1. Because the form also
				// auto-sizes, this panel's size decides the dialog's size.
				var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 2, Padding = new Padding(12) };
				var image = IconFor(icon);
				if (image != null)
					layout.Controls.Add(new PictureBox { Image = image.ToBitmap(), Size = new Size(32, 32), Margin = new Padding(0, 0, 12, 0) }, 0, 0);
				// A MaximumSize height of 0 caps only the width at 500 pixels, so long text wraps
				// and the height grows as needed.
				layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(500, 0) }, 1, 0);

				var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
				var results = ResultsFor(buttons);
				var buttonControls = results.Select(r => new Button { Text = LabelFor(r), DialogResult = r, AutoSize = true }).ToArray();
				// Right-to-left flow places the first control added at the right edge, so adding
				// in reverse keeps the ResultsFor order from left to right. For YesNoCancel,
				// Cancel is added first at the right, then No, then Yes at the left.
				foreach (var button in buttonControls.Reverse())
					buttonPanel.Controls.Add(button);
				layout.Controls.Add(buttonPanel, 0, 1);
				layout.SetColumnSpan(buttonPanel, 2);
				Controls.Add(layout);

				// Button1 and any other value give index 0.
				int defaultIndex = defaultButton == MessageBoxDefaultButton.Button2 ? 1 : defaultButton == MessageBoxDefaultButton.Button3 ? 2 : 0;
				// Clamped to the last button: Button3 on a YesNo box gives min(2, 1) = 1, the No
				// button.
				AcceptButton = buttonControls[Math.Min(defaultIndex, buttonControls.Length - 1)];
				// Focus starts on the default button, so Enter acts on it at once.
				ActiveControl = (Control)AcceptButton;
				// Closing the box counts as Cancel when there is one, otherwise as the only (OK) button.
				CancelButton = buttonControls.FirstOrDefault(b => b.DialogResult == DialogResult.Cancel) ??
					(buttonControls.Length == 1 ? buttonControls[0] : null);
			}
		}
	}
}
