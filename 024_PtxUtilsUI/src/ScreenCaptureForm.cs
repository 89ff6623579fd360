/*
 * A small, always-on-top tool window with a checkbox and a button. Clicking the button asks for a
 * PNG file name, then passes the target form's window handle to ScreenCapture.CaptureWindowToFile,
 * with the checkbox deciding whether the title bar is included.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace PtxUtils.UI
{
	/// <summary>
	/// Small window that saves a picture of another window to a PNG file (e.g. for documentation).
	/// </summary>
	public class ScreenCaptureForm : Form
	{
		private readonly Form target;
		private readonly CheckBox includeTitleBar;

		public ScreenCaptureForm(Form target)
		{
			this.target = target;
			Text = "Screen capture";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			StartPosition = FormStartPosition.CenterScreen;
			TopMost = true;

			var panel = new FlowLayoutPanel { AutoSize = true, Padding = new Padding(8) };
			includeTitleBar = new CheckBox { Text = "Include title bar", Checked = true, AutoSize = true };
			var capture = new Button { Text = "Capture...", AutoSize = true };
			capture.Click += Capture_Click;
			panel.Controls.Add(includeTitleBar);
			panel.Controls.Add(capture);
			Controls.Add(panel);
		}

		private void Capture_Click(object sender, EventArgs e)
		{
			// The target may have closed since this window opened. With nothing left to capture,
			// this window closes as well.
			if (target.IsDisposed)
			{
				Close();
				return;
			}
			using (var dialog = new SaveFileDialog())
			{
				dialog.Filter = "PNG (*.png)|*.png";
				// The suggested name is the form's Name, or its type name when Name is empty, e.g.
				// MainForm.png.
				dialog.FileName = (string.IsNullOrEmpty(target.Name) ? target.GetType().Name : target.Name) + ".png";
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				ScreenCapture.CaptureWindowToFile(target.Handle, dialog.FileName, ImageFormat.Png, includeTitleBar.Checked);
			}
		}
	}
}
