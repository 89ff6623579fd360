using Paratext.Base.MegaMenu;

namespace Paratext.EditMenu
{
	partial class ListForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Paratext.EditMenu.ListForm));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addToListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeFromListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openSharedWithListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveTextsInListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.printListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.printTextsInListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyReferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyTextsInListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.denyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeDenialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.findInProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.addToProjectBiblicalTermsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sortByToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.referenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.messageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.quickReferenceModeToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.deniedMessagesToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.openFileDialog = new PtxUtils.UI.OpenFileDialogAdapter();
			this.saveFileDialog = new PtxUtils.UI.SaveFileDialogAdapter();
			this.lblHeader = new quavitra.HtmlLabel();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.btnRerunChecks = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.verseList = new Paratext.EditMenu.VerseListControl();
			this.showInvisibleChars = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.menuStrip1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.AllowMerge = false;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileStripMenuItem,
            this.editStripMenuItem,
            this.viewToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(276, 24);
			this.menuStrip1.TabIndex = 4;
			this.menuStrip1.Text = "menuStrip1";
			this.menuStrip1.Visible = false;
			// 
			// fileStripMenuItem
			// 
            this.fileStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.addToListToolStripMenuItem,
            this.removeFromListToolStripMenuItem,
            this.openSharedWithListToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveTextsInListToolStripMenuItem,
            this.toolStripMenuItem5,
            this.printListToolStripMenuItem,
            this.printTextsInListToolStripMenuItem});
			this.fileStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.fileStripMenuItem.MergeIndex = 0;
			this.fileStripMenuItem.Name = "fileStripMenuItem";
			this.fileStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileStripMenuItem.Text = "&List";
			this.fileStripMenuItem.Click += new System.EventHandler(this.fileStripMenuItem_Click);
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.openToolStripMenuItem.Text = "Open list...";
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// addToListToolStripMenuItem
			// 
			this.addToListToolStripMenuItem.Name = "addToListToolStripMenuItem";
			this.addToListToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.addToListToolStripMenuItem.Text = "Open (add to list)...";
			this.addToListToolStripMenuItem.Click += new System.EventHandler(this.addToListToolStripMenuItem_Click);
			// 
			// removeFromListToolStripMenuItem
			// 
			this.removeFromListToolStripMenuItem.Name = "removeFromListToolStripMenuItem";
			this.removeFromListToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.removeFromListToolStripMenuItem.Text = "Open (remove from list)...";
			this.removeFromListToolStripMenuItem.Click += new System.EventHandler(this.removeFromListToolStripMenuItem_Click);
			// 
			// openSharedWithListToolStripMenuItem
			// 
			this.openSharedWithListToolStripMenuItem.Name = "openSharedWithListToolStripMenuItem";
			this.openSharedWithListToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.openSharedWithListToolStripMenuItem.Text = "Open (shared with list)...";
			this.openSharedWithListToolStripMenuItem.Click += new System.EventHandler(this.openSharedWithListToolStripMenuItem_Click);
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.saveToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.saveToolStripMenuItem.Text = "Save list as...";
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
			// 
			// saveTextsInListToolStripMenuItem
			// 
			this.saveTextsInListToolStripMenuItem.Name = "saveTextsInListToolStripMenuItem";
			this.saveTextsInListToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.saveTextsInListToolStripMenuItem.Text = "Save texts in list...";
			this.saveTextsInListToolStripMenuItem.Click += new System.EventHandler(this.saveTextsInListToolStripMenuItem_Click);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			this.toolStripMenuItem5.Size = new System.Drawing.Size(207, 6);
			// 
			// printListToolStripMenuItem
			// 
			this.printListToolStripMenuItem.Name = "printListToolStripMenuItem";
			this.printListToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.printListToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.printListToolStripMenuItem.Text = "Print list...";
			this.printListToolStripMenuItem.Click += new System.EventHandler(this.printListToolStripMenuItem_Click);
			// 
			// printTextsInListToolStripMenuItem
			// 
			this.printTextsInListToolStripMenuItem.Name = "printTextsInListToolStripMenuItem";
			this.printTextsInListToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.printTextsInListToolStripMenuItem.Text = "Print texts in list...";
			this.printTextsInListToolStripMenuItem.Click += new System.EventHandler(this.printTextsInListToolStripMenuItem_Click);
			// 
			// editStripMenuItem
			// 
            this.editStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.copyReferencesToolStripMenuItem,
            this.copyTextsInListToolStripMenuItem,
            this.insertToolStripMenuItem,
            this.toolStripMenuItem4,
            this.denyToolStripMenuItem,
            this.removeDenialToolStripMenuItem,
            this.toolStripSeparator1,
            this.findInProjectToolStripMenuItem,
            this.toolStripSeparator2,
            this.addToProjectBiblicalTermsToolStripMenuItem});
			this.editStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.editStripMenuItem.MergeIndex = 1;
			this.editStripMenuItem.Name = "editStripMenuItem";
			this.editStripMenuItem.Size = new System.Drawing.Size(39, 20);
			this.editStripMenuItem.Text = "&Edit";
			// 
			// cutToolStripMenuItem
			// 
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			this.cutToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
			this.cutToolStripMenuItem.Text = "Cut";
			this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
			this.copyToolStripMenuItem.Text = "Copy";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// copyReferencesToolStripMenuItem
			// 
			this.copyReferencesToolStripMenuItem.Name = "copyReferencesToolStripMenuItem";
			this.copyReferencesToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
			this.copyReferencesToolStripMenuItem.Text = "Copy references";
			this.copyReferencesToolStripMenuItem.Click += new System.EventHandler(this.copyReferencesToolStripMenuItem_Click);
			// 
			// copyTextsInListToolStripMenuItem
			// 
			this.copyTextsInListToolStripMenuItem.Name = "copyTextsInListToolStripMenuItem";
			this.copyTextsInListToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
			this.copyTextsInListToolStripMenuItem.Text = "Copy texts in list";
			this.copyTextsInListToolStripMenuItem.Click += new System.EventHandler(this.copyTextsInListToolStripMenuItem_Click);
			// 
			// insertToolStripMenuItem
			// 
			this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
			this.insertToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
			this.insertToolStripMenuItem.Text = "Insert";
			this.insertToolStripMenuItem.Click += new System.EventHandler(this.insertToolStripMenuItem_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(221, 6);
			// 
			// denyToolStripMenuItem
			// 
			this.denyToolStripMenuItem.Name = "denyToolStripMenuItem";
			this.denyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
			this.denyToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
			this.denyToolStripMenuItem.Text = "Deny";
			this.denyToolStripMenuItem.Click += new System.EventHandler(this.denyToolStripMenuItem_Click);
			// 
			// removeDenialToolStripMenuItem
			// 
			this.removeDenialToolStripMenuItem.Name = "removeDenialToolStripMenuItem";
			this.removeDenialToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
			this.removeDenialToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
			this.removeDenialToolStripMenuItem.Text = "Remove denial";
			this.removeDenialToolStripMenuItem.Click += new System.EventHandler(this.removeDenialToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(221, 6);
			// 
			// findInProjectToolStripMenuItem
			// 
			this.findInProjectToolStripMenuItem.Name = "findInProjectToolStripMenuItem";
			this.findInProjectToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+F";
			this.findInProjectToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
			this.findInProjectToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
			this.findInProjectToolStripMenuItem.Text = "Find in project";
			this.findInProjectToolStripMenuItem.Click += new System.EventHandler(this.findInProjectToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(221, 6);
			// 
			// addToProjectBiblicalTermsToolStripMenuItem
			// 
			this.addToProjectBiblicalTermsToolStripMenuItem.Name = "addToProjectBiblicalTermsToolStripMenuItem";
			this.addToProjectBiblicalTermsToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
			this.addToProjectBiblicalTermsToolStripMenuItem.Text = "Add to project biblical terms";
			// 
			// viewToolStripMenuItem
			// 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sortByToolStripMenuItem,
            this.quickReferenceModeToolStripMenuItem,
            this.toolStripMenuItem2,
            this.deniedMessagesToolStripMenuItem,
            this.showInvisibleChars});
			this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.viewToolStripMenuItem.MergeIndex = 2;
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.viewToolStripMenuItem.Text = "&View";
			// 
			// sortByToolStripMenuItem
			// 
            this.sortByToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.referenceToolStripMenuItem,
            this.messageToolStripMenuItem});
			this.sortByToolStripMenuItem.Name = "sortByToolStripMenuItem";
			this.sortByToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
			this.sortByToolStripMenuItem.Text = "Sort by";
			// 
			// referenceToolStripMenuItem
			// 
			this.referenceToolStripMenuItem.Checked = true;
			this.referenceToolStripMenuItem.CheckOnClick = true;
			this.referenceToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.referenceToolStripMenuItem.Name = "referenceToolStripMenuItem";
			this.referenceToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
			this.referenceToolStripMenuItem.Text = "Reference";
			this.referenceToolStripMenuItem.Click += new System.EventHandler(this.referenceToolStripMenuItem_Click);
			// 
			// messageToolStripMenuItem
			// 
			this.messageToolStripMenuItem.CheckOnClick = true;
			this.messageToolStripMenuItem.Name = "messageToolStripMenuItem";
			this.messageToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
			this.messageToolStripMenuItem.Text = "Message";
			this.messageToolStripMenuItem.Click += new System.EventHandler(this.messageToolStripMenuItem_Click);
			// 
			// quickReferenceModeToolStripMenuItem
			// 
			this.quickReferenceModeToolStripMenuItem.Name = "quickReferenceModeToolStripMenuItem";
			this.quickReferenceModeToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
			this.quickReferenceModeToolStripMenuItem.Text = "Quick reference mode";
			this.quickReferenceModeToolStripMenuItem.Click += new System.EventHandler(this.quickReferenceModeToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(188, 6);
			// 
			// deniedMessagesToolStripMenuItem
			// 
			this.deniedMessagesToolStripMenuItem.Name = "deniedMessagesToolStripMenuItem";
			this.deniedMessagesToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
			this.deniedMessagesToolStripMenuItem.Text = "Denied messages";
			this.deniedMessagesToolStripMenuItem.Click += new System.EventHandler(this.deniedMessagesToolStripMenuItem_Click);
			// 
			// openFileDialog
			// 
			this.openFileDialog.AddExtension = true;
			this.openFileDialog.CheckFileExists = true;
			this.openFileDialog.CheckPathExists = true;
			this.openFileDialog.DefaultExt = "";
			this.openFileDialog.DereferenceLinks = true;
			this.openFileDialog.FileName = "openFileDialog1";
			this.openFileDialog.Filter = "";
			this.openFileDialog.FilterIndex = 1;
			this.openFileDialog.InitialDirectory = "";
			this.openFileDialog.Location = new System.Drawing.Point(0, 0);
			this.openFileDialog.Multiselect = false;
			this.openFileDialog.Name = "openFileDialog";
			this.openFileDialog.OverwritePrompt = false;
			this.openFileDialog.ReadOnlyChecked = false;
			this.openFileDialog.RestoreDirectory = false;
			this.openFileDialog.ShowHelp = false;
			this.openFileDialog.ShowReadOnly = false;
			this.openFileDialog.Size = new System.Drawing.Size(0, 0);
			this.openFileDialog.SupportMultiDottedExtensions = false;
			this.openFileDialog.TabIndex = 0;
			this.openFileDialog.Title = "";
			this.openFileDialog.ValidateNames = true;
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.AddExtension = true;
			this.saveFileDialog.CheckFileExists = false;
			this.saveFileDialog.CheckPathExists = true;
			this.saveFileDialog.DefaultExt = "";
			this.saveFileDialog.DereferenceLinks = true;
			this.saveFileDialog.FileName = "";
			this.saveFileDialog.Filter = "";
			this.saveFileDialog.FilterIndex = 1;
			this.saveFileDialog.InitialDirectory = "";
			this.saveFileDialog.Location = new System.Drawing.Point(0, 0);
			this.saveFileDialog.Name = "saveFileDialog";
			this.saveFileDialog.OverwritePrompt = true;
			this.saveFileDialog.ReadOnlyChecked = false;
			this.saveFileDialog.RestoreDirectory = false;
			this.saveFileDialog.ShowHelp = false;
			this.saveFileDialog.ShowReadOnly = false;
			this.saveFileDialog.Size = new System.Drawing.Size(0, 0);
			this.saveFileDialog.SupportMultiDottedExtensions = false;
			this.saveFileDialog.TabIndex = 0;
			this.saveFileDialog.Title = "";
			this.saveFileDialog.ValidateNames = true;
			// 
			// lblHeader
			// 
			this.lblHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblHeader.AutoEllipsis = true;
			this.lblHeader.Location = new System.Drawing.Point(84, 3);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(189, 24);
			this.lblHeader.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblHeader.ShowWhitespace = false;
			this.lblHeader.TabIndex = 1;
			this.lblHeader.Text = "#";
			this.lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblHeader.Visible = false;
			// 
			// btnRerunChecks
			// 
			this.btnRerunChecks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRerunChecks.Location = new System.Drawing.Point(3, 3);
			this.btnRerunChecks.Name = "btnRerunChecks";
			this.btnRerunChecks.Size = new System.Drawing.Size(75, 23);
			this.btnRerunChecks.TabIndex = 2;
			this.btnRerunChecks.Text = "Rerun";
			this.btnRerunChecks.UseVisualStyleBackColor = false;
			this.btnRerunChecks.Click += new System.EventHandler(this.btnRerunChecks_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.btnRerunChecks, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblHeader, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.verseList, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 24);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(276, 241);
			this.tableLayoutPanel1.TabIndex = 5;
			// 
			// verseList
			// 
			this.verseList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.verseList, 2);
			this.verseList.Location = new System.Drawing.Point(2, 32);
			this.verseList.Margin = new System.Windows.Forms.Padding(2);
			this.verseList.Name = "verseList";
            this.verseList.Size = new System.Drawing.Size(272, 207);
			this.verseList.TabIndex = 0;
			// 
			// showInvisibleChars
			// 
			this.showInvisibleChars.ExtraCSSClass = "invisibleChars";
			this.showInvisibleChars.CheckOnClick = true;
			this.showInvisibleChars.Image = ((System.Drawing.Image)(resources.GetObject("showInvisibleChars.Image")));
			this.showInvisibleChars.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.showInvisibleChars.Name = "showInvisibleChars";
			this.showInvisibleChars.Size = new System.Drawing.Size(252, 22);
			this.showInvisibleChars.Text = "Show spaces and invisible characters";
			this.showInvisibleChars.Click += new System.EventHandler(this.showInvisibleCharsMenuItem_Click);
			// 
			// ListForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(276, 265);
            this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ListForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Results list";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private Paratext.EditMenu.VerseListControl verseList;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem editStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fileStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
		private System.Windows.Forms.ToolStripMenuItem printListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem printTextsInListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyReferencesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem denyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem removeDenialToolStripMenuItem;
		private Paratext.Base.MegaMenu.BinaryMenuItem quickReferenceModeToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private Paratext.Base.MegaMenu.BinaryMenuItem deniedMessagesToolStripMenuItem;
		private PtxUtils.UI.OpenFileDialogAdapter openFileDialog;
		private PtxUtils.UI.SaveFileDialogAdapter saveFileDialog;
		private System.Windows.Forms.ToolStripMenuItem addToListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem removeFromListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openSharedWithListToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem addToProjectBiblicalTermsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveTextsInListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyTextsInListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem findInProjectToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private quavitra.HtmlLabel lblHeader;
		private System.Windows.Forms.Button btnRerunChecks;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ToolStripMenuItem sortByToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem referenceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem messageToolStripMenuItem;
		private System.Windows.Forms.ToolTip toolTip;
		private Paratext.Base.MegaMenu.BinaryMenuItem showInvisibleChars;
	}
}
