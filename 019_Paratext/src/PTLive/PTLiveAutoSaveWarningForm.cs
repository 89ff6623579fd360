/*
 * A small fixed dialog built in code, with no designer, showing localized text, an OK button and a
 * checkbox; the caller reads DontShowAgain after the dialog closes to decide whether to show it
 * again.
 */
using System.Windows.Forms;
using NetLoc;

namespace Paratext.PTLive
{
	/// <summary>Tells the user that a Paratext Live session turns on saving changes automatically.</summary>
	public class PTLiveAutoSaveWarningForm : Form
	{
		private readonly CheckBox dontShowAgainCheckBox;

		public PTLiveAutoSaveWarningForm()
		{
			Text = Localizer.Str("PTLiveAutoSaveWarningForm_1", "Paratext Live");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new System.Drawing.Size(400, 130);
			var label = new Label
			{
				Text = Localizer.Str("PTLiveAutoSaveWarningForm_2", "Paratext Live saves your changes automatically while a " +
					"session runs, so \"Auto save changes\" is now turned on. It is turned off again when the last session ends."),
				Bounds = new System.Drawing.Rectangle(12, 12, 376, 60)
			};
			dontShowAgainCheckBox = new CheckBox
			{
				Text = Localizer.Str("PTLiveAutoSaveWarningForm_3", "Don't show this again"),
				Bounds = new System.Drawing.Rectangle(12, 90, 250, 24)
			};
			// Setting DialogResult lets the button close a dialog shown with ShowDialog, and
			// AcceptButton below lets Enter do the same.
			var okButton = new Button { Text = Localizer.Str("OK"), DialogResult = DialogResult.OK, Bounds = new System.Drawing.Rectangle(313, 90, 75, 26) };
			Controls.AddRange(new Control[] { label, dontShowAgainCheckBox, okButton });
			AcceptButton = okButton;
		}

		/// <summary>
		/// Reflects the checkbox as it was left when the dialog closed, however it was closed.
		/// </summary>
		public bool DontShowAgain => dontShowAgainCheckBox.Checked;
	}
}
