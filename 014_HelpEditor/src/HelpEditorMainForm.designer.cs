namespace HelpEditor
{
    partial class HelpEditorMainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windowsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moreWindowsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem topicListToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newHelpTopicToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSepsratorMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem undoTabCloseToolStripMenuItem;
        private Paratext.Base.Themes.ThemeExtender theme;
        private System.Windows.Forms.ToolStripMenuItem openRecentToolStripMenuItem;

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.newHelpTopicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openRecentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.topicListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moreWindowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSepsratorMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.undoTabCloseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.windowsToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(284, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            this.theme.SetThemeForeColor(this.menuStrip1, "text_normal");
            this.menuStrip1.Visible = false;
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newHelpTopicToolStripMenuItem,
            this.openRecentToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
            this.toolStripMenuItem1.Text = "File";
            this.theme.SetThemeForeColor(this.toolStripMenuItem1, "text_normal");
            // 
            // newHelpTopicToolStripMenuItem
            // 
            this.newHelpTopicToolStripMenuItem.Name = "newHelpTopicToolStripMenuItem";
            this.newHelpTopicToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.newHelpTopicToolStripMenuItem.Text = "New topic";
            this.theme.SetThemeForeColor(this.newHelpTopicToolStripMenuItem, "text_normal");
            this.newHelpTopicToolStripMenuItem.Click += new System.EventHandler(this.newHelpTopicToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.theme.SetThemeForeColor(this.exitToolStripMenuItem, "text_normal");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // openRecentToolStripMenuItem
            // 
            this.openRecentToolStripMenuItem.Name = "openRecentToolStripMenuItem";
            this.openRecentToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.openRecentToolStripMenuItem.Text = "Open recent";
            this.theme.SetThemeForeColor(this.openRecentToolStripMenuItem, "text_normal");
            // 
            // windowsToolStripMenuItem
            // 
            this.windowsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoTabCloseToolStripMenuItem,
            this.toolStripSeparatorMenuItem1,
            this.topicListToolStripMenuItem,
            this.moreWindowsToolStripMenuItem,
            this.toolStripSepsratorMenuItem2,
            this.closeAllToolStripMenuItem});
            this.windowsToolStripMenuItem.Name = "windowsToolStripMenuItem";
            this.windowsToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            this.windowsToolStripMenuItem.Text = "Window";
            this.theme.SetThemeForeColor(this.windowsToolStripMenuItem, "text_normal");
            // 
            // topicListToolStripMenuItem
            // 
            this.topicListToolStripMenuItem.Name = "topicListToolStripMenuItem";
            this.topicListToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.topicListToolStripMenuItem.Text = "Topic List";
            this.theme.SetThemeForeColor(this.topicListToolStripMenuItem, "text_normal");
            this.topicListToolStripMenuItem.Click += new System.EventHandler(this.topicListToolStripMenuItem_Click);
            // 
            // closeAllToolStripMenuItem
            // 
            this.closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
            this.closeAllToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.closeAllToolStripMenuItem.Text = "Close all";
            this.theme.SetThemeForeColor(this.closeAllToolStripMenuItem, "text_normal");
            this.closeAllToolStripMenuItem.Click += new System.EventHandler(this.closeAllToolStripMenuItem_Click);
            // 
            // moreWindowsToolStripMenuItem
            // 
            this.moreWindowsToolStripMenuItem.Name = "moreWindowsToolStripMenuItem";
            this.moreWindowsToolStripMenuItem.Size = new System.Drawing.Size(303, 22);
            this.moreWindowsToolStripMenuItem.Text = "More windows";
            this.theme.SetThemeForeColor(this.moreWindowsToolStripMenuItem, "text_normal");
            // 
            // toolStripSeparatorMenuItem1
            // 
            this.toolStripSeparatorMenuItem1.Name = "toolStripSeparatorMenuItem1";
            this.toolStripSeparatorMenuItem1.Size = new System.Drawing.Size(300, 6);
            // 
            // toolStripSepsratorMenuItem2
            // 
            this.toolStripSepsratorMenuItem2.Name = "toolStripSepsratorMenuItem2";
            this.toolStripSepsratorMenuItem2.Size = new System.Drawing.Size(300, 6);
            // 
            // undoTabCloseToolStripMenuItem
            // 
            this.undoTabCloseToolStripMenuItem.Name = "undoTabCloseToolStripMenuItem";
            this.undoTabCloseToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.undoTabCloseToolStripMenuItem.Text = "Undo tab close";
            this.theme.SetThemeForeColor(this.undoTabCloseToolStripMenuItem, "text_normal");
            this.undoTabCloseToolStripMenuItem.Click += new System.EventHandler(this.undoTabCloseToolStripMenuItem_Click);
            // 
            // HelpEditorMainForm
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "HelpEditorMainForm";
            this.ShowIcon = false;
            this.Text = "Help Editor";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
