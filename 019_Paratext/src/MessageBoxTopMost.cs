using System.Drawing;
using System.Windows.Forms;
using NetLoc;

namespace Paratext
{
	/// <summary>
	/// Asked at start when the Shift key is held down: whether to reset the user's settings. It stays on
	/// top because no other window of the program is shown yet. Yes resets.
	/// </summary>
	internal sealed class MessageBoxTopMost : Form
	{
		public MessageBoxTopMost()
		{
			Label message = new Label
			{
				Text = Localizer.Str("Paratext was started with the Shift key held down.\r\n\r\nDo you want to reset your Paratext settings?"),
				Location = new Point(12, 12),
				Size = new Size(360, 60)
			};
			Button yesButton = new Button
			{
				Text = Localizer.Str("Yes"),
				DialogResult = DialogResult.Yes,
				Location = new Point(216, 84)
			};
			Button noButton = new Button
			{
				Text = Localizer.Str("No"),
				DialogResult = DialogResult.No,
				Location = new Point(297, 84)
			};
			Controls.AddRange(new Control[] { message, yesButton, noButton });
			AcceptButton = noButton;
			CancelButton = noButton;
			ClientSize = new Size(384, 119);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = true;
			StartPosition = FormStartPosition.CenterScreen;
			Text = Localizer.Str("Paratext");
			TopMost = true;
		}
	}
}
