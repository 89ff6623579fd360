/*
 * Builds a fixed-size modal dialog in code and checks the typed password through the help manager
 * when OK is pressed, staying open with a reason shown after each failed try.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HelpEditor
{
	/// <summary>
	/// Asks for the help database password before the help editor opens; closes with OK only once the help
	/// manager has connected with it and read the help topics (EditorHelpManager.TryConnectionPassword).
	/// </summary>
	internal class HelpEditorPasswordForm : Form
	{
		private readonly EditorHelpManager helpManager;
		private readonly TextBox uiPassword;
		private readonly Label uiMessage;

		public HelpEditorPasswordForm(EditorHelpManager helpManager)
		{
			this.helpManager = helpManager;
			Text = "Help Editor";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 130);

			var uiPrompt = new Label { Text = "Password for the help database:", Location = new Point(12, 12), AutoSize = true };
			uiPassword = new TextBox { Location = new Point(12, 34), Width = 336, UseSystemPasswordChar = true };
			uiMessage = new Label { Location = new Point(12, 62), Size = new Size(336, 30), ForeColor = Color.DarkRed };
			var uiOk = new Button { Text = "OK", Location = new Point(192, 96), Size = new Size(75, 23) };
			// Cancel carries DialogResult.Cancel and closes the dialog by itself, while OK has
			// none, so the dialog stays open until uiOk_Click sets a result.
			var uiCancel = new Button { Text = "Cancel", Location = new Point(273, 96), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			uiOk.Click += uiOk_Click;
			Controls.AddRange(new Control[] { uiPrompt, uiPassword, uiMessage, uiOk, uiCancel });
			AcceptButton = uiOk;
			CancelButton = uiCancel;
		}

		private void uiOk_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			// The check runs synchronously on the UI thread, so the wait cursor is the only
			// feedback while it connects.
			HelpEditorPasswordResult result = helpManager.TryConnectionPassword(uiPassword.Text);
			Cursor = Cursors.Default;
			if (result == HelpEditorPasswordResult.Success)
			{
				// Setting DialogResult on a modal form closes it with that result.
				DialogResult = DialogResult.OK;
				return;
			}

			uiMessage.Text = MessageFor(result);
			// Selecting the text lets the next typed password replace the failed one.
			uiPassword.SelectAll();
			uiPassword.Focus();
		}

		private static string MessageFor(HelpEditorPasswordResult result)
		{
			switch (result)
			{
				case HelpEditorPasswordResult.PasswordEmpty: return "Enter the password.";
				case HelpEditorPasswordResult.DecryptionFailed: return "This is not a valid help database password.";
				case HelpEditorPasswordResult.PasswordIncorrect: return "The help database refused the password.";
				case HelpEditorPasswordResult.ServerTimeOut: return "The help database server could not be reached.";
				// Any result not listed above gets this generic message.
				default: return "The help database could not be opened.";
			}
		}
	}
}
