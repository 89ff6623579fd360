/*
 * Dialog of four radio buttons for how the program may use the internet, plus proxy host, port,
 * user name and password boxes, all placed at fixed positions. The constructor preselects the
 * button that matches InternetAccess.RawStatus and fills the boxes from the stored proxy values.
 * ChosenInternetUse maps the checked button back to an InternetUse. The form itself writes only
 * the proxy details, and only when it closes with OK while the proxy button is chosen.
 */
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;

namespace Paratext
{
	/// <summary>
	/// Asked after a first registration, and by Paratext > Settings...: how this computer may use the internet
	/// (through a proxy, which OK saves). OK gives the choice in ChosenInternetUse; Cancel leaves it unchosen.
	/// </summary>
	internal sealed class InternetSettingsForm : Form
	{
		private readonly RadioButton uiUnrestricted;
		private readonly RadioButton uiRestricted;
		private readonly RadioButton uiNever;
		private readonly RadioButton uiProxy;
		private readonly TextBox uiProxyHost, uiProxyPort, uiProxyUsername, uiProxyPassword;

		public InternetSettingsForm()
		{
			Label message = new Label
			{
				Text = Localizer.Str("How may Paratext use the internet on this computer?"),
				Location = new Point(12, 12),
				Size = new Size(400, 20)
			};
			// Unrestricted is the fallback: any status other than Restricted, Never or Manual
			// preselects this button, so exactly one of the four starts checked.
			uiUnrestricted = new RadioButton
			{
				Text = Localizer.Str("Use the internet (Send/Receive, resources, updates, help)"),
				Location = new Point(24, 40),
				Size = new Size(388, 22),
				Checked = InternetAccess.RawStatus != InternetUse.Restricted && InternetAccess.RawStatus != InternetUse.Never &&
					InternetAccess.RawStatus != InternetUse.Manual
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
			uiProxy = new RadioButton
			{
				Name = "uiProxy",
				Text = Localizer.Str("Use this proxy (host, port, user name, password):"),
				Location = new Point(24, 118),
				Size = new Size(388, 22),
				Checked = InternetAccess.RawStatus == InternetUse.Manual
			};
			uiProxyHost = new TextBox { Name = "uiProxyHost", Text = InternetAccess.ProxyHost, Location = new Point(40, 144), Size = new Size(160, 20) };
			uiProxyPort = new TextBox { Name = "uiProxyPort", Text = InternetAccess.ProxyPort.ToString(), Location = new Point(204, 144), Size = new Size(50, 20) };
			uiProxyUsername = new TextBox { Name = "uiProxyUsername", Text = InternetAccess.ProxyUsername, Location = new Point(258, 144), Size = new Size(75, 20) };
			uiProxyPassword = new TextBox { Name = "uiProxyPassword", Text = InternetAccess.ProxyPassword, Location = new Point(337, 144), Size = new Size(75, 20), UseSystemPasswordChar = true };
			Button okButton = new Button
			{
				Text = Localizer.Str("OK"),
				DialogResult = DialogResult.OK,
				Location = new Point(256, 180)
			};
			Button cancelButton = new Button
			{
				Text = Localizer.Str("Cancel"),
				DialogResult = DialogResult.Cancel,
				Location = new Point(337, 180)
			};
			// All four radio buttons share the form as container, so Windows Forms keeps only one
			// of them checked.
			Controls.AddRange(new Control[] { message, uiUnrestricted, uiRestricted, uiNever, uiProxy, uiProxyHost, uiProxyPort,
				uiProxyUsername, uiProxyPassword, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(424, 215);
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
				// Buttons are tested in the order Never, proxy, Restricted, with Unrestricted as
				// the result when none of them is checked.
				if (uiNever.Checked)
					return InternetUse.Never;
				if (uiProxy.Checked)
					return InternetUse.Manual;
				return uiRestricted.Checked ? InternetUse.Restricted : InternetUse.Unrestricted;
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Runs after closing, so the proxy is saved only if the user left with OK; Cancel or
			// the close box leave the stored proxy as it was.
			base.OnFormClosed(e);
			if (DialogResult == DialogResult.OK && uiProxy.Checked)
				InternetAccess.SetProxy(uiProxyHost.Text, int.TryParse(uiProxyPort.Text, out int port) ? port : 0,
					uiProxyUsername.Text, uiProxyPassword.Text, "Http");
		}
	}
}
