using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Repository
{
	/// <summary>
	/// Reminds the user that the scheduled Send/Receive of projects is due (and whether the last one failed); the user
	/// sends and receives them now or later.
	/// </summary>
	public class SendReceiveReminderForm : Form
	{
		private readonly Action sendReceive;

		/// <param name="lastSendReceiveSuccessful">false: the user is told the last scheduled Send/Receive failed</param>
		/// <param name="projectNames">the projects due</param>
		/// <param name="sendReceive">sends and receives the projects</param>
		public SendReceiveReminderForm(bool lastSendReceiveSuccessful, List<string> projectNames, Action sendReceive)
		{
			this.sendReceive = sendReceive;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			lblMessage.Text = (lastSendReceiveSuccessful ? "" : Localizer.Str("The last scheduled Send/Receive failed.") + "\n") +
				string.Format(lblMessage.Text, string.Join(", ", projectNames));
		}

		private void btnSendReceive_Click(object sender, EventArgs e)
		{
			Close();
			sendReceive();
		}

		#region Windows Form Designer generated code

		private Label lblMessage;

		private void InitializeComponent()
		{
			lblMessage = new Label { Text = "It is time to Send/Receive {0}.", Location = new System.Drawing.Point(12, 12),
				Size = new System.Drawing.Size(348, 60) };
			var btnSendReceive = new Button { Text = "Send/Receive now", Location = new System.Drawing.Point(150, 80), Width = 120 };
			btnSendReceive.Click += btnSendReceive_Click;
			var btnLater = new Button { Text = "Later", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(285, 80) };
			btnLater.Click += (s, e) => Close();
			ClientSize = new System.Drawing.Size(372, 115);
			Controls.AddRange(new Control[] { lblMessage, btnSendReceive, btnLater });
			AcceptButton = btnSendReceive;
			CancelButton = btnLater;
			Text = "Send/Receive";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MinimizeBox = MaximizeBox = false;
			TopMost = true;
		}

		#endregion
	}
}
