namespace Paratext.PTLive
{
	partial class PTLiveDedicatedServerForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label uiStatusLabel;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem registrationInformationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem enableAutomaticUpdatesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem aboutParatextToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem uiHelpAdvancedToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewTraceLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.Button uiRefreshButton;
		private System.Windows.Forms.ToolStripMenuItem reportAProblemToolStripMenuItem;
		private System.Windows.Forms.Timer userListTimer;
		private Paratext.Base.Themes.ThemeExtender theme;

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
			this.components = new System.ComponentModel.Container();
			this.uiStatusLabel = new System.Windows.Forms.Label();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.registrationInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reportAProblemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.enableAutomaticUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutParatextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.uiHelpAdvancedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewTraceLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.uiRefreshButton = new System.Windows.Forms.Button();
			this.userListTimer = new System.Windows.Forms.Timer(this.components);
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// uiStatusLabel
			// 
			this.uiStatusLabel.AutoSize = true;
			this.uiStatusLabel.Location = new System.Drawing.Point(18, 35);
			this.uiStatusLabel.Name = "uiStatusLabel";
			this.uiStatusLabel.Size = new System.Drawing.Size(107, 13);
			this.uiStatusLabel.TabIndex = 0;
			this.uiStatusLabel.Text = "Status (don't localize)";
			this.theme.SetThemeForeColor(this.uiStatusLabel, "text_normal");
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.toolsToolStripMenuItem,
			this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(648, 24);
			this.menuStrip1.TabIndex = 3;
			this.menuStrip1.Text = "menuStrip1";
			this.theme.SetThemeForeColor(this.menuStrip1, "text_normal");
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "&File";
			this.theme.SetThemeForeColor(this.fileToolStripMenuItem, "text_normal");
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
			this.exitToolStripMenuItem.Text = "E&xit";
			this.theme.SetThemeForeColor(this.exitToolStripMenuItem, "text_normal");
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// toolsToolStripMenuItem
			// 
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.registrationInformationToolStripMenuItem});
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Size = new System.Drawing.Size(46, 20);
			this.toolsToolStripMenuItem.Text = "&Tools";
			this.theme.SetThemeForeColor(this.toolsToolStripMenuItem, "text_normal");
			// 
			// registrationInformationToolStripMenuItem
			// 
			this.registrationInformationToolStripMenuItem.Name = "registrationInformationToolStripMenuItem";
			this.registrationInformationToolStripMenuItem.Size = new System.Drawing.Size(212, 22);
			this.registrationInformationToolStripMenuItem.Text = "Registration Information...";
			this.theme.SetThemeForeColor(this.registrationInformationToolStripMenuItem, "text_normal");
			this.registrationInformationToolStripMenuItem.Click += new System.EventHandler(this.registrationInformationToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.reportAProblemToolStripMenuItem,
			this.enableAutomaticUpdatesToolStripMenuItem,
			this.checkForUpdatesToolStripMenuItem,
			this.toolStripSeparator1,
			this.aboutParatextToolStripMenuItem,
			this.uiHelpAdvancedToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			this.theme.SetThemeForeColor(this.helpToolStripMenuItem, "text_normal");
			this.helpToolStripMenuItem.DropDownOpening += new System.EventHandler(this.helpToolStripMenuItem_DropDownOpening);
			// 
			// reportAProblemToolStripMenuItem
			// 
			this.reportAProblemToolStripMenuItem.Name = "reportAProblemToolStripMenuItem";
			this.reportAProblemToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.reportAProblemToolStripMenuItem.Text = "Report a Problem...";
			this.theme.SetThemeForeColor(this.reportAProblemToolStripMenuItem, "text_normal");
			this.reportAProblemToolStripMenuItem.Click += new System.EventHandler(this.reportAProblemToolStripMenuItem_Click);
			// 
			// enableAutomaticUpdatesToolStripMenuItem
			// 
			this.enableAutomaticUpdatesToolStripMenuItem.Name = "enableAutomaticUpdatesToolStripMenuItem";
			this.enableAutomaticUpdatesToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.enableAutomaticUpdatesToolStripMenuItem.Text = "Automatically Update Paratext";
			this.theme.SetThemeForeColor(this.enableAutomaticUpdatesToolStripMenuItem, "text_normal");
			// 
			// checkForUpdatesToolStripMenuItem
			// 
			this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
			this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.checkForUpdatesToolStripMenuItem.Text = "Check for Updates...";
			this.theme.SetThemeForeColor(this.checkForUpdatesToolStripMenuItem, "text_normal");
			this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(232, 6);
			// 
			// aboutParatextToolStripMenuItem
			// 
			this.aboutParatextToolStripMenuItem.Name = "aboutParatextToolStripMenuItem";
			this.aboutParatextToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.aboutParatextToolStripMenuItem.Text = "About Paratext...";
			this.theme.SetThemeForeColor(this.aboutParatextToolStripMenuItem, "text_normal");
			this.aboutParatextToolStripMenuItem.Click += new System.EventHandler(this.aboutParatextToolStripMenuItem_Click);
			// 
			// uiHelpAdvancedToolStripMenuItem
			// 
			this.uiHelpAdvancedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.viewTraceLogToolStripMenuItem});
			this.uiHelpAdvancedToolStripMenuItem.Name = "uiHelpAdvancedToolStripMenuItem";
			this.uiHelpAdvancedToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.uiHelpAdvancedToolStripMenuItem.Text = "Advanced";
			this.theme.SetThemeForeColor(this.uiHelpAdvancedToolStripMenuItem, "text_normal");
			this.uiHelpAdvancedToolStripMenuItem.Visible = false;
			// 
			// viewTraceLogToolStripMenuItem
			// 
			this.viewTraceLogToolStripMenuItem.Name = "viewTraceLogToolStripMenuItem";
			this.viewTraceLogToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.viewTraceLogToolStripMenuItem.Text = "View Trace Log";
			this.theme.SetThemeForeColor(this.viewTraceLogToolStripMenuItem, "text_normal");
			this.viewTraceLogToolStripMenuItem.Click += new System.EventHandler(this.viewTraceLogToolStripMenuItem_Click);
			// 
			// uiRefreshButton
			// 
			this.uiRefreshButton.Location = new System.Drawing.Point(21, 290);
			this.uiRefreshButton.Name = "uiRefreshButton";
			this.uiRefreshButton.Size = new System.Drawing.Size(97, 32);
			this.uiRefreshButton.TabIndex = 5;
			this.uiRefreshButton.Text = "Refresh";
			this.theme.SetThemeForeColor(this.uiRefreshButton, "text_normal");
			this.uiRefreshButton.UseVisualStyleBackColor = true;
			this.uiRefreshButton.Click += new System.EventHandler(this.uiRefreshButton_Click);
			// 
			// userListTimer
			// 
			this.userListTimer.Interval = 20000;
			this.userListTimer.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// PTLiveDedicatedServerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(648, 354);
			this.Controls.Add(this.uiRefreshButton);
			this.Controls.Add(this.uiStatusLabel);
			this.Controls.Add(this.menuStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "PTLiveDedicatedServerForm";
			this.Text = "Dedicated Paratext Live Server";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PTLiveServerForm_FormClosing);
			this.Load += new System.EventHandler(this.PTLiveServerForm_Load);
			this.Shown += new System.EventHandler(this.PTLiveServerForm_Shown);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
