using System;
using System.Windows.Forms;
using NetLoc;
using System.Diagnostics;

namespace Paratext
{
	/// <summary>Invites the user to a survey: its text and a link to it; the user may ask not to be shown it again.</summary>
	public class SurveyPromptForm : Form
	{
		private readonly string link;

		public SurveyPromptForm(string surveyId, string title, string content, string link)
		{
			SurveyId = surveyId;
			this.link = link;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = title;
			lblContent.Text = content;
		}

		/// <summary>Id of the survey shown.</summary>
		public string SurveyId { get; }

		/// <summary>The user asked not to be shown this survey again.</summary>
		public bool DoNotShowAgain => chkDoNotShowAgain.Checked;

		private void lnkSurvey_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ProcessExtensions.OpenLinkInSystemBrowser(link);
			Close();
		}

		#region Windows Form Designer generated code

		private Label lblContent;
		private CheckBox chkDoNotShowAgain;

		private void InitializeComponent()
		{
			lblContent = new Label { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(360, 80) };
			var lnkSurvey = new LinkLabel { Text = "Take the survey", Location = new System.Drawing.Point(12, 100), AutoSize = true };
			lnkSurvey.LinkClicked += lnkSurvey_LinkClicked;
			chkDoNotShowAgain = new CheckBox { Text = "Do not show this again", Location = new System.Drawing.Point(12, 128), AutoSize = true };
			var btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(297, 124) };
			btnClose.Click += (s, e) => Close();
			ClientSize = new System.Drawing.Size(384, 160);
			Controls.AddRange(new Control[] { lblContent, lnkSurvey, chkDoNotShowAgain, btnClose });
			CancelButton = btnClose;
			StartPosition = FormStartPosition.CenterScreen;
			TopMost = true;
		}

		#endregion
	}
}
