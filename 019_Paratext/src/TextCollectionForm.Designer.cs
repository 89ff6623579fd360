namespace Paratext
{
    partial class TextCollectionForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private Paratext.Base.MegaMenu.ZoomMenuItem zoomToolStripMenuItem;
        private Paratext.Base.MegaMenu.BinaryMenuItem twoPanesToolStripMenuItem;
        private Paratext.Base.TextCollection.TextCollectionControl uiTextCollectionControl;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem findToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem previewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unformattedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem standardToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private Paratext.Base.MegaMenu.BinaryMenuItem highlightBiblicalTermsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;
        private Paratext.Base.MegaMenu.DisplayOptionsMenuItem showConsultantNotesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private Paratext.Base.MegaMenu.BinaryMenuItem showFootnotesToolStripMenuItem;
        private Paratext.Base.MegaMenu.BinaryMenuItem highlightGuessedRenderingsToolStripMenuItem;
        private Paratext.Base.Themes.ThemeExtender themeExtender1;
        private System.Windows.Forms.ToolStripMenuItem insertNoteToolStripMenuItem;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem modifyTextCollectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem textCollectionsToolStripMenuItem;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextCollectionForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.modifyTextCollectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertNoteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomToolStripMenuItem = new Paratext.Base.MegaMenu.ZoomMenuItem();
            this.twoPanesToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.highlightBiblicalTermsToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
            this.highlightGuessedRenderingsToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
            this.showConsultantNotesToolStripMenuItem = new Paratext.Base.MegaMenu.DisplayOptionsMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.previewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unformattedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.standardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.showFootnotesToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
            this.textCollectionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uiTextCollectionControl = new Paratext.Base.TextCollection.TextCollectionControl();
            this.themeExtender1 = new Paratext.Base.Themes.ThemeExtender();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.insertToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(787, 24);
            this.menuStrip1.TabIndex = 6;
            this.menuStrip1.Text = "menuStrip1";
            this.themeExtender1.SetThemeForeColor(this.menuStrip1, "text_normal");
            this.menuStrip1.Visible = false;
            //
            // editToolStripMenuItem
            //
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.modifyTextCollectionToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.findToolStripMenuItem,
            this.insertNoteToolStripMenuItem});
            this.editToolStripMenuItem.Enabled = false;
            this.editToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.editToolStripMenuItem.MergeIndex = 1;
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "&Edit";
            this.themeExtender1.SetThemeForeColor(this.editToolStripMenuItem, "text_normal");
            this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            //
            // modifyTextCollectionToolStripMenuItem
            //
            this.modifyTextCollectionToolStripMenuItem.Name = "modifyTextCollectionToolStripMenuItem";
            this.modifyTextCollectionToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.modifyTextCollectionToolStripMenuItem.Text = "Modify text collection...";
            this.themeExtender1.SetThemeForeColor(this.modifyTextCollectionToolStripMenuItem, "text_normal");
            this.modifyTextCollectionToolStripMenuItem.Click += new System.EventHandler(this.modifyTextCollectionToolStripMenuItem_Click);
            //
            // copyToolStripMenuItem
            //
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.themeExtender1.SetThemeForeColor(this.copyToolStripMenuItem, "text_normal");
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            //
            // findToolStripMenuItem
            //
            this.findToolStripMenuItem.Name = "findToolStripMenuItem";
            this.findToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.findToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.findToolStripMenuItem.Text = "Find...";
            this.themeExtender1.SetThemeForeColor(this.findToolStripMenuItem, "text_normal");
            this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
            //
            // insertNoteToolStripMenuItem
            //
            this.insertNoteToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("insertNoteToolStripMenuItem.Image")));
            this.insertNoteToolStripMenuItem.Name = "insertNoteToolStripMenuItem";
            this.insertNoteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.I)));
            this.insertNoteToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.insertNoteToolStripMenuItem.Text = "Insert consultant note...";
            this.themeExtender1.SetThemeForeColor(this.insertNoteToolStripMenuItem, "text_normal");
            this.insertNoteToolStripMenuItem.Click += new System.EventHandler(this.insertNoteToolStripMenuItem_Click);
            //
            // viewToolStripMenuItem
            //
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zoomToolStripMenuItem,
            this.twoPanesToolStripMenuItem,
            this.toolStripSeparator1,
            this.highlightBiblicalTermsToolStripMenuItem,
            this.highlightGuessedRenderingsToolStripMenuItem,
            this.showConsultantNotesToolStripMenuItem,
            this.toolStripMenuItem1,
            this.previewToolStripMenuItem,
            this.unformattedToolStripMenuItem,
            this.standardToolStripMenuItem,
            this.toolStripSeparator2,
            this.showFootnotesToolStripMenuItem,
            this.textCollectionsToolStripMenuItem});
            this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.viewToolStripMenuItem.MergeIndex = 2;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "&View";
            this.themeExtender1.SetThemeForeColor(this.viewToolStripMenuItem, "text_normal");
            //
            // zoomToolStripMenuItem
            //
            this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
            this.zoomToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.zoomToolStripMenuItem.Text = "Zoom";
            this.zoomToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl + Plus/Minus/Zero";
            this.themeExtender1.SetThemeForeColor(this.zoomToolStripMenuItem, "text_normal");
            //
            // twoPanesToolStripMenuItem
            //
            this.twoPanesToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.twoPanesToolStripMenuItem.Name = "twoPanesToolStripMenuItem";
            this.twoPanesToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.twoPanesToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.twoPanesToolStripMenuItem.Text = "Two panes";
            this.themeExtender1.SetThemeForeColor(this.twoPanesToolStripMenuItem, "text_normal");
            this.themeExtender1.SetThemeImage(this.twoPanesToolStripMenuItem, "twopanes");
            this.twoPanesToolStripMenuItem.Click += new System.EventHandler(this.twoPanesToolStripMenuItem_Click);
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(249, 6);
            //
            // highlightBiblicalTermsToolStripMenuItem
            //
            this.highlightBiblicalTermsToolStripMenuItem.CheckOnClick = true;
            this.highlightBiblicalTermsToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("highlightBiblicalTermsToolStripMenuItem.Image")));
            this.highlightBiblicalTermsToolStripMenuItem.Name = "highlightBiblicalTermsToolStripMenuItem";
            this.highlightBiblicalTermsToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.highlightBiblicalTermsToolStripMenuItem.Text = "Highlight biblical term renderings";
            this.themeExtender1.SetThemeForeColor(this.highlightBiblicalTermsToolStripMenuItem, "text_normal");
            this.highlightBiblicalTermsToolStripMenuItem.Click += new System.EventHandler(this.highlightBiblicalTermsToolStripMenuItem_Click);
            //
            // highlightGuessedRenderingsToolStripMenuItem
            //
            this.highlightGuessedRenderingsToolStripMenuItem.CheckOnClick = true;
            this.highlightGuessedRenderingsToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("highlightGuessedRenderingsToolStripMenuItem.Image")));
            this.highlightGuessedRenderingsToolStripMenuItem.Name = "highlightGuessedRenderingsToolStripMenuItem";
            this.highlightGuessedRenderingsToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.highlightGuessedRenderingsToolStripMenuItem.Text = "Highlight guessed renderings";
            this.themeExtender1.SetThemeForeColor(this.highlightGuessedRenderingsToolStripMenuItem, "text_normal");
            this.highlightGuessedRenderingsToolStripMenuItem.Click += new System.EventHandler(this.highlightGuessedRenderingsToolStripMenuItem_Click);
            //
            // showConsultantNotesToolStripMenuItem
            //
            this.showConsultantNotesToolStripMenuItem.InstantlyChange = false;
            this.showConsultantNotesToolStripMenuItem.Name = "showConsultantNotesToolStripMenuItem";
            this.showConsultantNotesToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.showConsultantNotesToolStripMenuItem.Text = "Show consultant notes";
            this.themeExtender1.SetThemeForeColor(this.showConsultantNotesToolStripMenuItem, "text_normal");
            //
            // textCollectionsToolStripMenuItem
            //
            this.textCollectionsToolStripMenuItem.Name = "textCollectionsToolStripMenuItem";
            this.textCollectionsToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.textCollectionsToolStripMenuItem.Text = "Text Collections";
            this.themeExtender1.SetThemeForeColor(this.textCollectionsToolStripMenuItem, "text_normal");
            //
            // toolStripMenuItem1
            //
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(249, 6);
            //
            // previewToolStripMenuItem
            //
            this.previewToolStripMenuItem.Name = "previewToolStripMenuItem";
            this.previewToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.previewToolStripMenuItem.Text = "Preview";
            this.themeExtender1.SetThemeForeColor(this.previewToolStripMenuItem, "text_normal");
            this.previewToolStripMenuItem.Click += new System.EventHandler(this.previewToolStripMenuItem_Click);
            //
            // unformattedToolStripMenuItem
            //
            this.unformattedToolStripMenuItem.Name = "unformattedToolStripMenuItem";
            this.unformattedToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.unformattedToolStripMenuItem.Text = "Unformatted";
            this.themeExtender1.SetThemeForeColor(this.unformattedToolStripMenuItem, "text_normal");
            this.unformattedToolStripMenuItem.Click += new System.EventHandler(this.unformattedToolStripMenuItem_Click);
            //
            // standardToolStripMenuItem
            //
            this.standardToolStripMenuItem.Name = "standardToolStripMenuItem";
            this.standardToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.standardToolStripMenuItem.Text = "Standard";
            this.themeExtender1.SetThemeForeColor(this.standardToolStripMenuItem, "text_normal");
            this.standardToolStripMenuItem.Click += new System.EventHandler(this.standardToolStripMenuItem_Click);
            //
            // toolStripSeparator2
            //
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(249, 6);
            //
            // showFootnotesToolStripMenuItem
            //
            this.showFootnotesToolStripMenuItem.Name = "showFootnotesToolStripMenuItem";
            this.showFootnotesToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F7;
            this.showFootnotesToolStripMenuItem.Size = new System.Drawing.Size(252, 22);
            this.showFootnotesToolStripMenuItem.Text = "Show Footnotes";
            this.themeExtender1.SetThemeForeColor(this.showFootnotesToolStripMenuItem, "text_normal");
            this.showFootnotesToolStripMenuItem.Click += new System.EventHandler(this.showFootnotesToolStripMenuItem_Click);
            //
            // insertToolStripMenuItem
            //
            this.insertToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.insertToolStripMenuItem.MergeIndex = 3;
            this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            this.insertToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.insertToolStripMenuItem.Text = "&Insert";
            this.themeExtender1.SetThemeForeColor(this.insertToolStripMenuItem, "text_normal");
            //
            // uiTextCollectionControl
            //
            this.uiTextCollectionControl.AutoSize = true;
            this.uiTextCollectionControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.uiTextCollectionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiTextCollectionControl.FocusedPaneZoom = 1D;
            this.uiTextCollectionControl.Location = new System.Drawing.Point(2, 2);
            this.uiTextCollectionControl.Margin = new System.Windows.Forms.Padding(2);
            this.uiTextCollectionControl.Name = "uiTextCollectionControl";
            this.uiTextCollectionControl.Size = new System.Drawing.Size(783, 617);
            this.uiTextCollectionControl.TabIndex = 7;
            this.uiTextCollectionControl.Zoom = 1D;
            this.uiTextCollectionControl.CurItemChanged += new System.EventHandler(this.uiTextCollectionControl_CurItemChanged);
            this.uiTextCollectionControl.ReferenceChanged += new System.EventHandler(this.uiTextCollectionControl_ReferenceChanged);
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.uiTextCollectionControl, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 24);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(787, 621);
            this.tableLayoutPanel1.TabIndex = 8;
            this.themeExtender1.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            //
            // TextCollectionForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(787, 645);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "TextCollectionForm";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
