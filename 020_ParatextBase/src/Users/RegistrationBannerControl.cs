/*
 * A warning banner that is visible only while a project is unregistered. Its message carries a
 * link, and clicking that link opens the project's properties. Initialize must be called after
 * construction, because IsRegistered reads the project stored there.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ParatextBase;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data.Users;
using NetLoc;
using Paratext.Data;

namespace Paratext.Base.Users
{
	public class RegistrationBannerControl : UserControl
	{
		private ScrText scrText;
		private bool allowResources;
		private IContainer components;
		private RibbonWarningMessage rbnUnregisteredWarning;

		public RegistrationBannerControl()
		{
			InitializeComponent();
			// Localization runs after InitializeComponent so that the child controls already
			// exist.
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		public void Initialize(ScrText scr, bool allowResources = false)
		{
			scrText = scr;
			this.allowResources = allowResources;
			rbnUnregisteredWarning.UnderlineLinksWhenHoverOverLabel = true;
			rbnUnregisteredWarning.SetMessage(
				new LabelTextSpan(
					string.Format(Localizer.Str("RegistrationBannerControl_1", "This feature requires project registration. For full Paratext functionality, please register project {0} via"), scr.Name) + " ", null, null),
				new KeepTogetherSpan(
					new LabelLinkSpan("project:properties",
						new LabelTextSpan(Localizer.Str("RegistrationBannerControl_2", "Project properties..."), null,
							new TextStyle(true, false, false, null, TextAlign.None, null, null)))));
			// The control and its inner ribbon are both hidden once the project counts as
			// registered.
			Visible = rbnUnregisteredWarning.Visible = !IsRegistered;
		}

		/// <summary>
		/// Resource projects count as registered only when the caller passed allowResources as
		/// true.
		/// </summary>
		public bool IsRegistered => (allowResources && scrText.IsResourceProject)
			|| scrText.Permissions.LicenseType.IsValidRegisteredProject();

		private void RbnInfoOnLinkClicked(string s)
		{
			// The link string is ignored, so any link in the message opens the properties.
			MainWindow.ShowProjectProperties(scrText, 0);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.rbnUnregisteredWarning = new RibbonWarningMessage();
			this.SuspendLayout();
			// 
			// rbnUnregisteredWarning
			// 
			this.rbnUnregisteredWarning.AutoDismissMilliseconds = 0u;
			this.rbnUnregisteredWarning.AutoSize = true;
			this.rbnUnregisteredWarning.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.rbnUnregisteredWarning.Dock = DockStyle.Fill;
			this.rbnUnregisteredWarning.Location = new Point(0, 0);
			this.rbnUnregisteredWarning.Margin = new Padding(0);
			this.rbnUnregisteredWarning.Name = "rbnUnregisteredWarning";
			this.rbnUnregisteredWarning.ShowDismissButton = false;
			this.rbnUnregisteredWarning.Icon = RibbonIconType.Error;
			this.rbnUnregisteredWarning.Size = new Size(36, 26);
			this.rbnUnregisteredWarning.TabIndex = 0;
			this.rbnUnregisteredWarning.Visible = false;
			this.rbnUnregisteredWarning.LinkClicked += new Action<string>(this.RbnInfoOnLinkClicked);
			// 
			// RegistrationBannerControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.rbnUnregisteredWarning);
			this.Name = "RegistrationBannerControl";
			this.Size = new Size(36, 26);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
