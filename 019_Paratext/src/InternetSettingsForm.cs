using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;

namespace Paratext
{
	/// <summary>
	/// Asked after a first registration: how this computer may use the internet. OK gives the choice in
	/// ChosenInternetUse; Cancel leaves it unchosen.
	/// </summary>
	internal sealed class InternetSettingsForm : Form
	{
		private readonly RadioButton uiUnrestricted;
		private readonly RadioButton uiRestricted;
		private readonly RadioButton uiNever;

		public InternetSettingsForm()
		{
			Label message = new Label
			{
				Text = Localizer.Str("How may Paratext use the internet on this computer?"),
				Location = new Point(12, 12),
				Size = new Size(400, 20)
			};
			uiUnrestricted = new RadioButton
			{
				Text = Localizer.Str("Use the internet (Send/Receive, resources, updates, help)"),
				Location = new Point(24, 40),
				Size = new Size(388, 22),
				Checked = InternetAccess.RawStatus != InternetUse.Restricted && InternetAccess.RawStatus != InternetUse.Never
			};
			uiRestricted = new RadioButton
			{
				Text = Localizer.Str("Use only the Paratext servers"),
				Location = new Point(24, 66),
				Size = new Size(388, 22),
				Checked = InternetAccess.RawStatus == InternetUse.Restricted
			};
			uiNever = new RadioButton
			{
				Text = Localizer.Str("Do not use the internet"),
				Location = new Point(24, 92),
				Size = new Size(388, 22),
				Checked = InternetAccess.RawStatus == InternetUse.Never
			};
			Button okButton = new Button
			{
				Text = Localizer.Str("OK"),
				DialogResult = DialogResult.OK,
				Location = new Point(256, 128)
			};
			Button cancelButton = new Button
			{
				Text = Localizer.Str("Cancel"),
				DialogResult = DialogResult.Cancel,
				Location = new Point(337, 128)
			};
			Controls.AddRange(new Control[] { message, uiUnrestricted, uiRestricted, uiNever, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(424, 163);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = Localizer.Str("Internet settings");
		}

		/// <summary>The internet use chosen on the form</summary>
		public InternetUse ChosenInternetUse
		{
			get
			{
				if (uiNever.Checked)
					return InternetUse.Never;
				return uiRestricted.Checked ? InternetUse.Restricted : InternetUse.Unrestricted;
			}
		}
	}
}
