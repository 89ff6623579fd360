using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Users;
using PtxUtils;

namespace Paratext
{
	/// <summary>
	/// Registers the user of this computer: name, registration code and email address. A registration is
	/// kept only when the registry server confirms it; otherwise the one held before stays (none on a
	/// first start) and the form stays open. Closing the form without a confirmed registration leaves
	/// RegistrationInfo.DefaultUser invalid, which ends the start.
	/// </summary>
	internal sealed class RegistrationForm : Form
	{
		private readonly bool emailRequired;
		private readonly TextBox uiName;
		private readonly TextBox uiCode;
		private readonly TextBox uiEmail;

		/// <param name="changeRegistration">the user changes an existing registration (else registers for the first time)</param>
		/// <param name="emailRequired">an email address must be given (the live server needs one)</param>
		public RegistrationForm(bool changeRegistration, bool emailRequired)
		{
			this.emailRequired = emailRequired;
			RegistrationInfo user = RegistrationInfo.DefaultUser;

			Label message = new Label
			{
				Text = changeRegistration
					? Localizer.Str("Enter the new registration for this computer:")
					: Localizer.Str("Paratext is not registered on this computer. Enter your name and registration code:"),
				Location = new Point(12, 12),
				Size = new Size(400, 32)
			};
			uiName = AddField(Localizer.Str("Name:"), user.Name, 52);
			uiCode = AddField(Localizer.Str("Registration code:"), user.Code, 82);
			uiEmail = AddField(Localizer.Str("Email address:"), user.EmailAddress, 112);
			Button okButton = new Button
			{
				Text = Localizer.Str("OK"),
				Location = new Point(256, 150)
			};
			okButton.Click += okButton_Click;
			Button cancelButton = new Button
			{
				Text = Localizer.Str("Cancel"),
				DialogResult = DialogResult.Cancel,
				Location = new Point(337, 150)
			};
			Controls.AddRange(new Control[] { message, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			ClientSize = new Size(424, 185);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Localizer.Str("Paratext registration");
		}

		private TextBox AddField(string label, string value, int top)
		{
			Controls.Add(new Label { Text = label, Location = new Point(12, top + 3), Size = new Size(130, 20) });
			TextBox textBox = new TextBox { Text = value, Location = new Point(148, top), Size = new Size(264, 20) };
			Controls.Add(textBox);
			return textBox;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			string name = uiName.Text.Trim();
			string code = uiCode.Text.Trim();
			string email = uiEmail.Text.Trim();
			if (name == "" || code == "" || (emailRequired && email == ""))
			{
				Alert.Show(emailRequired ? Localizer.Str("Please enter your name, registration code and email address.")
					: Localizer.Str("Please enter your name and registration code."), Text, icon: AlertLevel.Warning);
				return;
			}

			if (Register(name, code, email))
			{
				DialogResult = DialogResult.OK;
				Close();
				return;
			}
			Alert.Show(Localizer.Str("The registry server did not confirm this registration. Check your name and registration code, and your internet connection."),
				Text, icon: AlertLevel.Warning);
		}

		/// <summary>
		/// Stores the registration in the place RegistrationInfo reads it from and asks the registry server
		/// about it; a registration the server does not confirm is taken back out again.
		/// </summary>
		/// <returns>true if the server confirmed the registration</returns>
		internal static bool Register(string name, string code, string email)
		{
			string path = Path.Combine(ParatextInfo.AppDataFolder, "RegistrationInfo.xml");
			string previous = File.Exists(path) ? File.ReadAllText(path) : null;

			RegistrationInfo.DeleteRegistration();
			Directory.CreateDirectory(ParatextInfo.AppDataFolder);
			new XElement("RegistrationInfo",
				new XElement("Name", name),
				new XElement("Code", code),
				new XElement("Email", email)).Save(path);
			if (RegistrationInfo.DefaultUser.IsValid)
				return true;

			RegistrationInfo.DeleteRegistration();
			if (previous != null)
				File.WriteAllText(path, previous);
			return false;
		}
	}
}
