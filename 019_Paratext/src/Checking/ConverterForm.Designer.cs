namespace Paratext.Checking
{
	partial class ConverterForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConverterForm));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.convertBookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.convertProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.testWordsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.testFormsProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyTestFormsToRulesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.approveTestFormsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.addCharactersFromProjectToRulesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.markAsFollowingCharacterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.markAsPrecedingCharacterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.unmarkCharacterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.convertHexCharacterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ToCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.FromCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.uiGrid = new System.Windows.Forms.DataGridView();
			this.tabTest = new System.Windows.Forms.TabPage();
			this.txtFormRE = new System.Windows.Forms.TextBox();
			this.uiTestGrid = new System.Windows.Forms.DataGridView();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.uiTabControl = new Paratext.Base.ParatextTabControl();
			this.tabRegexs = new System.Windows.Forms.TabPage();
			this.uiRegexs = new System.Windows.Forms.TextBox();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uiGrid)).BeginInit();
			this.tabTest.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uiTestGrid)).BeginInit();
			this.uiTabControl.SuspendLayout();
			this.tabRegexs.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.editToolStripMenuItem,
			this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
			this.menuStrip1.Size = new System.Drawing.Size(902, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			this.theme.SetThemeForeColor(this.menuStrip1, "text_normal");
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.convertBookToolStripMenuItem,
			this.convertProjectToolStripMenuItem,
			this.toolStripSeparator2,
			this.testWordsToolStripMenuItem,
			this.testFormsProjectToolStripMenuItem,
			this.toolStripSeparator1,
			this.saveToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "&File";
			this.theme.SetThemeForeColor(this.fileToolStripMenuItem, "text_normal");
			// 
			// convertBookToolStripMenuItem
			// 
			this.convertBookToolStripMenuItem.Name = "convertBookToolStripMenuItem";
			this.convertBookToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.K)));
			this.convertBookToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.convertBookToolStripMenuItem.Text = "Convert Book";
			this.theme.SetThemeForeColor(this.convertBookToolStripMenuItem, "text_normal");
			this.convertBookToolStripMenuItem.Click += new System.EventHandler(this.convertBookToolStripMenuItem_Click);
			// 
			// convertProjectToolStripMenuItem
			// 
			this.convertProjectToolStripMenuItem.Name = "convertProjectToolStripMenuItem";
			this.convertProjectToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.convertProjectToolStripMenuItem.Text = "Convert Project";
			this.theme.SetThemeForeColor(this.convertProjectToolStripMenuItem, "text_normal");
			this.convertProjectToolStripMenuItem.Click += new System.EventHandler(this.convertProjectToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(252, 6);
			// 
			// testWordsToolStripMenuItem
			// 
			this.testWordsToolStripMenuItem.Name = "testWordsToolStripMenuItem";
			this.testWordsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
			this.testWordsToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.testWordsToolStripMenuItem.Text = "Test Forms in Book";
			this.theme.SetThemeForeColor(this.testWordsToolStripMenuItem, "text_normal");
			this.testWordsToolStripMenuItem.ToolTipText = "Do test conversion of all character forms in current book of original project. Show result in Test table. Hide any conversions that have already been approved.";
			this.testWordsToolStripMenuItem.Click += new System.EventHandler(this.testWordsToolStripMenuItem_Click);
			// 
			// testFormsProjectToolStripMenuItem
			// 
			this.testFormsProjectToolStripMenuItem.Name = "testFormsProjectToolStripMenuItem";
			this.testFormsProjectToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
			| System.Windows.Forms.Keys.T)));
			this.testFormsProjectToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.testFormsProjectToolStripMenuItem.Text = "Test Forms in Project";
			this.theme.SetThemeForeColor(this.testFormsProjectToolStripMenuItem, "text_normal");
			this.testFormsProjectToolStripMenuItem.ToolTipText = "Do test conversion of all character forms in original project. Show result in Test table. Hide any conversions that have already been approved.";
			this.testFormsProjectToolStripMenuItem.Click += new System.EventHandler(this.testFormsProjectToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(252, 6);
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.saveToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
			this.saveToolStripMenuItem.Text = "&Save Rules";
			this.theme.SetThemeForeColor(this.saveToolStripMenuItem, "text_normal");
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.addRuleToolStripMenuItem,
			this.deleteRuleToolStripMenuItem,
			this.copyTestFormsToRulesToolStripMenuItem,
			this.toolStripMenuItem1,
			this.approveTestFormsToolStripMenuItem,
			this.toolStripSeparator4,
			this.addCharactersFromProjectToRulesToolStripMenuItem,
			this.toolStripSeparator3,
			this.markAsFollowingCharacterToolStripMenuItem,
			this.markAsPrecedingCharacterToolStripMenuItem,
			this.unmarkCharacterToolStripMenuItem,
			this.convertHexCharacterToolStripMenuItem});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
			this.editToolStripMenuItem.Text = "&Edit";
			this.theme.SetThemeForeColor(this.editToolStripMenuItem, "text_normal");
			this.editToolStripMenuItem.DropDownOpening += new System.EventHandler(this.editToolStripMenuItem_DropDownOpening);
			// 
			// addRuleToolStripMenuItem
			// 
			this.addRuleToolStripMenuItem.Name = "addRuleToolStripMenuItem";
			this.addRuleToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
			this.addRuleToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
			this.addRuleToolStripMenuItem.Text = "&Add Rule";
			this.theme.SetThemeForeColor(this.addRuleToolStripMenuItem, "text_normal");
			this.addRuleToolStripMenuItem.Click += new System.EventHandler(this.addRuleToolStripMenuItem_Click);
			// 
			// deleteRuleToolStripMenuItem
			// 
			this.deleteRuleToolStripMenuItem.Name = "deleteRuleToolStripMenuItem";
			this.deleteRuleToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
			this.deleteRuleToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
			this.deleteRuleToolStripMenuItem.Text = "&Delete Rule";
			this.theme.SetThemeForeColor(this.deleteRuleToolStripMenuItem, "text_normal");
			this.deleteRuleToolStripMenuItem.Click += new System.EventHandler(this.deleteRuleToolStripMenuItem_Click);
			// 
			// copyTestFormsToRulesToolStripMenuItem
			// 
			this.copyTestFormsToRulesToolStripMenuItem.Name = "copyTestFormsToRulesToolStripMenuItem";
			this.copyTestFormsToRulesToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.J)));
			this.copyTestFormsToRulesToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
			this.copyTestFormsToRulesToolStripMenuItem.Text = "Copy Test Form(s) to Rules";
			this.theme.SetThemeForeColor(this.copyTestFormsToRulesToolStripMenuItem, "text_normal");
			this.copyTestFormsToRulesToolStripMenuItem.ToolTipText = "Copy \"From Form\" of selected Tests to start of Rules so that a conversions for these forms can be specified there.";
			this.copyTestFormsToRulesToolStripMenuItem.Click += new System.EventHandler(this.copyTestFormsToRulesToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(266, 6);
			// 
			// approveTestFormsToolStripMenuItem
			// 
			this.approveTestFormsToolStripMenuItem.Name = "approveTestFormsToolStripMenuItem";
			this.approveTestFormsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
			this.approveTestFormsToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
			this.approveTestFormsToolStripMenuItem.Text = "Approve Test Form(s)";
			this.theme.SetThemeForeColor(this.approveTestFormsToolStripMenuItem, "text_normal");
			this.approveTestFormsToolStripMenuItem.ToolTipText = "Approve the conversion of selected Test \"From Forms/To Forms\". Hide these converted forms so they don't have to be rechecked in the future.";
			this.approveTestFormsToolStripMenuItem.Click += new System.EventHandler(this.approveTestFormsToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(266, 6);
			// 
			// addCharactersFromProjectToRulesToolStripMenuItem
			// 
			this.addCharactersFromProjectToRulesToolStripMenuItem.Name = "addCharactersFromProjectToRulesToolStripMenuItem";
			this.addCharactersFromProjectToRulesToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
			this.addCharactersFromProjectToRulesToolStripMenuItem.Text = "Add Characters from Project to Rules";
			this.theme.SetThemeForeColor(this.addCharactersFromProjectToRulesToolStripMenuItem, "text_normal");
			this.addCharactersFromProjectToRulesToolStripMenuItem.ToolTipText = "Seach the unconverterd project and add new Rules for any characters found which don't already have their own rule.";
			this.addCharactersFromProjectToRulesToolStripMenuItem.Click += new System.EventHandler(this.addCharactersFromProjectToRulesToolStripMenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(266, 6);
			// 
			// markAsFollowingCharacterToolStripMenuItem
			// 
			this.markAsFollowingCharacterToolStripMenuItem.Name = "markAsFollowingCharacterToolStripMenuItem";
			this.markAsFollowingCharacterToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
			this.markAsFollowingCharacterToolStripMenuItem.Text = "Mark as Following Character(s)";
			this.theme.SetThemeForeColor(this.markAsFollowingCharacterToolStripMenuItem, "text_normal");
			this.markAsFollowingCharacterToolStripMenuItem.ToolTipText = "Mark the selected Rule \"From Form\" characters as characters which follow the character they modify. These characters will be grouped with the preceding character when you use File > Test Forms.";
			this.markAsFollowingCharacterToolStripMenuItem.Click += new System.EventHandler(this.markAsFollowingCharacterToolStripMenuItem_Click);
			// 
			// markAsPrecedingCharacterToolStripMenuItem
			// 
			this.markAsPrecedingCharacterToolStripMenuItem.Name = "markAsPrecedingCharacterToolStripMenuItem";
			this.markAsPrecedingCharacterToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
			this.markAsPrecedingCharacterToolStripMenuItem.Text = "Mark as Preceding Character(s)";
			this.theme.SetThemeForeColor(this.markAsPrecedingCharacterToolStripMenuItem, "text_normal");
			this.markAsPrecedingCharacterToolStripMenuItem.ToolTipText = "Mark the selected Rule \"From Form\" characters as characters which precede the character they modify. These characters will be grouped with the following character when you use File > Test Forms.";
			this.markAsPrecedingCharacterToolStripMenuItem.Click += new System.EventHandler(this.markAsPrecedingCharacterToolStripMenuItem_Click);
			// 
			// unmarkCharacterToolStripMenuItem
			// 
			this.unmarkCharacterToolStripMenuItem.Name = "unmarkCharacterToolStripMenuItem";
			this.unmarkCharacterToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
			this.unmarkCharacterToolStripMenuItem.Text = "Unmark Character(s)";
			this.theme.SetThemeForeColor(this.unmarkCharacterToolStripMenuItem, "text_normal");
			this.unmarkCharacterToolStripMenuItem.ToolTipText = "Remove marking done by previous two menu items.";
			this.unmarkCharacterToolStripMenuItem.Click += new System.EventHandler(this.unmarkCharacterToolStripMenuItem_Click);
			// 
			// convertHexCharacterToolStripMenuItem
			// 
			this.convertHexCharacterToolStripMenuItem.Name = "convertHexCharacterToolStripMenuItem";
			this.convertHexCharacterToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.X)));
			this.convertHexCharacterToolStripMenuItem.Size = new System.Drawing.Size(269, 22);
			this.convertHexCharacterToolStripMenuItem.Text = "Convert Hex Character";
			this.theme.SetThemeForeColor(this.convertHexCharacterToolStripMenuItem, "text_normal");
			this.convertHexCharacterToolStripMenuItem.Click += new System.EventHandler(this.convertHexCharacterToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			this.theme.SetThemeForeColor(this.helpToolStripMenuItem, "text_normal");
			// 
			// ToCol
			// 
			this.ToCol.HeaderText = "To";
			this.ToCol.Name = "ToCol";
			this.ToCol.Width = 200;
			// 
			// FromCol
			// 
			this.FromCol.HeaderText = "From";
			this.FromCol.Name = "FromCol";
			this.FromCol.Width = 200;
			// 
			// uiGrid
			// 
			this.uiGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left)));
			this.uiGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.uiGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.uiGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.FromCol,
			this.ToCol});
			this.uiGrid.Location = new System.Drawing.Point(6, 33);
			this.uiGrid.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.uiGrid.Name = "uiGrid";
			this.uiGrid.RowTemplate.Height = 24;
			this.uiGrid.Size = new System.Drawing.Size(349, 505);
			this.uiGrid.TabIndex = 1;
			this.uiGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.uiGrid_CellFormatting);
			this.uiGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uiGrid_CellValueChanged);
			this.uiGrid.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.uiGrid_UserAddedRow);
			// 
			// tabTest
			// 
			this.tabTest.Controls.Add(this.txtFormRE);
			this.tabTest.Controls.Add(this.uiTestGrid);
			this.tabTest.Location = new System.Drawing.Point(4, 22);
			this.tabTest.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabTest.Name = "tabTest";
			this.tabTest.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabTest.Size = new System.Drawing.Size(512, 478);
			this.tabTest.TabIndex = 0;
			this.tabTest.Text = "Test";
			this.theme.SetThemeForeColor(this.tabTest, "text_normal");
			this.tabTest.UseVisualStyleBackColor = true;
			// 
			// txtFormRE
			// 
			this.txtFormRE.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtFormRE.Location = new System.Drawing.Point(4, 460);
			this.txtFormRE.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.txtFormRE.Name = "txtFormRE";
			this.txtFormRE.Size = new System.Drawing.Size(506, 20);
			this.txtFormRE.TabIndex = 4;
			this.theme.SetThemeForeColor(this.txtFormRE, "text_normal");
			// 
			// uiTestGrid
			// 
			this.uiTestGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uiTestGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.uiTestGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.uiTestGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.dataGridViewTextBoxColumn1,
			this.dataGridViewTextBoxColumn2});
			this.uiTestGrid.Location = new System.Drawing.Point(4, 5);
			this.uiTestGrid.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.uiTestGrid.Name = "uiTestGrid";
			this.uiTestGrid.RowTemplate.Height = 24;
			this.uiTestGrid.Size = new System.Drawing.Size(505, 448);
			this.uiTestGrid.TabIndex = 3;
			this.uiTestGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.uiTestGrid_CellFormatting);
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.HeaderText = "From Form";
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.Width = 300;
			// 
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.HeaderText = "To Form";
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			this.dataGridViewTextBoxColumn2.Width = 300;
			// 
			// uiTabControl
			// 
			this.uiTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uiTabControl.Controls.Add(this.tabTest);
			this.uiTabControl.Controls.Add(this.tabRegexs);
			this.uiTabControl.Location = new System.Drawing.Point(374, 33);
			this.uiTabControl.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.uiTabControl.Name = "uiTabControl";
			this.uiTabControl.SelectedIndex = 0;
			this.uiTabControl.Size = new System.Drawing.Size(520, 504);
			this.uiTabControl.TabIndex = 4;
			// 
			// tabRegexs
			// 
			this.tabRegexs.Controls.Add(this.uiRegexs);
			this.tabRegexs.Location = new System.Drawing.Point(4, 22);
			this.tabRegexs.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabRegexs.Name = "tabRegexs";
			this.tabRegexs.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabRegexs.Size = new System.Drawing.Size(512, 478);
			this.tabRegexs.TabIndex = 1;
			this.tabRegexs.Text = "Regexs";
			this.theme.SetThemeForeColor(this.tabRegexs, "text_normal");
			this.tabRegexs.UseVisualStyleBackColor = true;
			// 
			// uiRegexs
			// 
			this.uiRegexs.AcceptsReturn = true;
			this.uiRegexs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uiRegexs.Location = new System.Drawing.Point(15, 12);
			this.uiRegexs.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.uiRegexs.Multiline = true;
			this.uiRegexs.Name = "uiRegexs";
			this.uiRegexs.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.uiRegexs.Size = new System.Drawing.Size(485, 457);
			this.uiRegexs.TabIndex = 0;
			this.theme.SetThemeForeColor(this.uiRegexs, "text_normal");
			this.uiRegexs.TextChanged += new System.EventHandler(this.uiRegexs_TextChanged);
			// 
			// ConverterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(902, 543);
			this.Controls.Add(this.uiTabControl);
			this.Controls.Add(this.uiGrid);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.Name = "ConverterForm";
			this.Text = "Converter";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.uiGrid)).EndInit();
			this.tabTest.ResumeLayout(false);
			this.tabTest.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.uiTestGrid)).EndInit();
			this.uiTabControl.ResumeLayout(false);
			this.tabRegexs.ResumeLayout(false);
			this.tabRegexs.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem convertBookToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem convertProjectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addRuleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteRuleToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem testWordsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem copyTestFormsToRulesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem approveTestFormsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem testFormsProjectToolStripMenuItem;
		private System.Windows.Forms.DataGridViewTextBoxColumn ToCol;
		private System.Windows.Forms.DataGridViewTextBoxColumn FromCol;
		private System.Windows.Forms.DataGridView uiGrid;
		private System.Windows.Forms.ToolStripMenuItem addCharactersFromProjectToRulesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem markAsFollowingCharacterToolStripMenuItem;
		private System.Windows.Forms.TabPage tabTest;
		private System.Windows.Forms.TextBox txtFormRE;
		private System.Windows.Forms.DataGridView uiTestGrid;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private Paratext.Base.ParatextTabControl uiTabControl;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem markAsPrecedingCharacterToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem unmarkCharacterToolStripMenuItem;
		private System.Windows.Forms.TabPage tabRegexs;
		private System.Windows.Forms.TextBox uiRegexs;
		private System.Windows.Forms.ToolStripMenuItem convertHexCharacterToolStripMenuItem;
		private Paratext.Base.Themes.ThemeExtender theme;
	}
}
