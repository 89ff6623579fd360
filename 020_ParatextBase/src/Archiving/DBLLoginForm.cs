using System;
using System.Windows.Forms;
using NetLoc;
using PtxUtils;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Logs the user in to the DBL with e-mail and password (kept in the internet settings once the login worked).
	/// OK only closes the window when the DBL server accepts the login.
	/// </summary>
	public class DBLLoginForm : Form
	{
		private readonly TextBox txtEmail = new TextBox { Dock = DockStyle.Fill };
		private readonly TextBox txtPassword = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };

		public DBLLoginForm(DBLUser user)
		{
			User = user;
			Text = Localizer.Str("DBLLoginForm_1", "Log in to the Digital Bible Library");
			Size = new System.Drawing.Size(420, 160);
			StartPosition = FormStartPosition.CenterParent;
			txtEmail.Text = user.Username;
			txtPassword.Text = user.Password;

			var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3, Padding = new Padding(8) };
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			layout.Controls.Add(new Label { Text = Localizer.Str("DBLLoginForm_2", "E-mail:"), AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
			layout.Controls.Add(txtEmail, 1, 0);
			layout.Controls.Add(new Label { Text = Localizer.Str("DBLLoginForm_3", "Password:"), AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
			layout.Controls.Add(txtPassword, 1, 1);
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			var btnCancel = new Button { Text = Localizer.Str("DBLLoginForm_4", "Cancel"), DialogResult = DialogResult.Cancel };
			var btnOK = new Button { Text = Localizer.Str("DBLLoginForm_5", "Log in") };
			btnOK.Click += btnOK_Click;
			buttons.Controls.Add(btnCancel);
			buttons.Controls.Add(btnOK);
			layout.Controls.Add(buttons, 0, 2);
			layout.SetColumnSpan(buttons, 2);
			Controls.Add(layout);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		/// <summary>The user logging in (with the DBL key and token once logged in)</summary>
		public DBLUser User { get; }

		private void btnOK_Click(object sender, EventArgs e)
		{
			User.Username = txtEmail.Text.Trim();
			User.Password = txtPassword.Text;
			if (!User.CheckLoginNoUIAndSetAuthTokens(out string message))
			{
				Alert.Show(string.IsNullOrEmpty(message) ? Localizer.Str("DBLLoginForm_6", "Enter your DBL e-mail and password.") : message, Text);
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>Logs the user in with the saved login, asking for it when that fails; false when not logged in</summary>
		public static bool CheckLoginAndSetAuthTokens(DBLUser user)
		{
			if (user.CheckLoginNoUIAndSetAuthTokens(out _))
				return true;
			using (var form = new DBLLoginForm(user))
				return form.ShowDialog() == DialogResult.OK;
		}
	}
}
