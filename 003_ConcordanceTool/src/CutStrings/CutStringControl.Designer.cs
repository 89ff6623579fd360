namespace ConcordanceTool.CutStrings
{
	partial class CutStringControl
	{
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.uiPopup = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.uiPopupDisplayOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.uiPopupChangeCutStringColor = new System.Windows.Forms.ToolStripMenuItem();
			this.uiPopupUnselect = new System.Windows.Forms.ToolStripMenuItem();
			this.uiPopupRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.uiPopupShowEntireVerse = new System.Windows.Forms.ToolStripMenuItem();
			this.uiPopupSort = new System.Windows.Forms.ToolStripMenuItem();
			this.uiPopupSortConc = new System.Windows.Forms.ToolStripMenuItem();
			this.uiPopupSortWorstQuot = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.uiPopupShowUncut = new System.Windows.Forms.ToolStripMenuItem();
			this.uiPopupShowAll = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.uiManualCutGroupBox = new System.Windows.Forms.GroupBox();
			this.uiManualCutControl = new ManualCutControl();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.uiEntryList = new ConcEntryListBox();
			this.uiPageControl = new CBUtilities.VCRControl();
			this.uiVersesCount = new System.Windows.Forms.Label();
			this.uiColorDialog = new System.Windows.Forms.ColorDialog();
			this.uiHelpBoxControl = new Paratext.Base.Help.HelpBoxControlProxy();
			this.uiPopup.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.uiManualCutGroupBox.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiPopup
			// 
			this.uiPopup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.uiPopupDisplayOptions,
			this.uiPopupChangeCutStringColor,
			this.uiPopupUnselect,
			this.uiPopupRefresh,
			this.uiPopupShowEntireVerse,
			this.uiPopupSort,
			this.toolStripSeparator1,
			this.uiPopupShowUncut,
			this.uiPopupShowAll});
			this.uiPopup.Name = "uiPopup";
			this.uiPopup.Size = new System.Drawing.Size(233, 186);
			this.uiPopup.Opening += new System.ComponentModel.CancelEventHandler(this.uiPopup_Opening);
			// 
			// uiPopupDisplayOptions
			// 
			this.uiPopupDisplayOptions.Name = "uiPopupDisplayOptions";
			this.uiPopupDisplayOptions.Size = new System.Drawing.Size(232, 22);
			this.uiPopupDisplayOptions.Text = "Display Options...";
			this.uiPopupDisplayOptions.Click += new System.EventHandler(this.uiPopupDisplayOptions_Click);
			// 
			// uiPopupChangeCutStringColor
			// 
			this.uiPopupChangeCutStringColor.Name = "uiPopupChangeCutStringColor";
			this.uiPopupChangeCutStringColor.Size = new System.Drawing.Size(232, 22);
			this.uiPopupChangeCutStringColor.Text = "Change Quotation Color...";
			this.uiPopupChangeCutStringColor.Click += new System.EventHandler(this.uiPopupChangeCutStringColor_Click);
			// 
			// uiPopupUnselect
			// 
			this.uiPopupUnselect.Name = "uiPopupUnselect";
			this.uiPopupUnselect.Size = new System.Drawing.Size(232, 22);
			this.uiPopupUnselect.Text = "Unselect Quotation";
			this.uiPopupUnselect.Click += new System.EventHandler(this.uiPopupUnselect_Click);
			// 
			// uiPopupRefresh
			// 
			this.uiPopupRefresh.Name = "uiPopupRefresh";
			this.uiPopupRefresh.Size = new System.Drawing.Size(232, 22);
			this.uiPopupRefresh.Text = "Refresh";
			this.uiPopupRefresh.Click += new System.EventHandler(this.uiPopupRefresh_Click);
			// 
			// uiPopupShowEntireVerse
			// 
			this.uiPopupShowEntireVerse.CheckOnClick = true;
			this.uiPopupShowEntireVerse.Name = "uiPopupShowEntireVerse";
			this.uiPopupShowEntireVerse.Size = new System.Drawing.Size(232, 22);
			this.uiPopupShowEntireVerse.Text = "Show Entire Verses";
			this.uiPopupShowEntireVerse.Visible = false;
			this.uiPopupShowEntireVerse.Click += new System.EventHandler(this.uiPopupShowEntireVerse_Click);
			// 
			// uiPopupSort
			// 
			this.uiPopupSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.uiPopupSortConc,
			this.uiPopupSortWorstQuot});
			this.uiPopupSort.Name = "uiPopupSort";
			this.uiPopupSort.Size = new System.Drawing.Size(232, 22);
			this.uiPopupSort.Text = "Sort Display of Verses";
			this.uiPopupSort.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.uiPopupSort_DropDownItemClicked);
			// 
			// uiPopupSortConc
			// 
			this.uiPopupSortConc.Name = "uiPopupSortConc";
			this.uiPopupSortConc.Size = new System.Drawing.Size(183, 22);
			this.uiPopupSortConc.Text = "As in Concordance";
			// 
			// uiPopupSortWorstQuot
			// 
			this.uiPopupSortWorstQuot.Checked = true;
			this.uiPopupSortWorstQuot.CheckState = System.Windows.Forms.CheckState.Checked;
			this.uiPopupSortWorstQuot.Name = "uiPopupSortWorstQuot";
			this.uiPopupSortWorstQuot.Size = new System.Drawing.Size(183, 22);
			this.uiPopupSortWorstQuot.Text = "Worst Quotations First";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(229, 6);
			// 
			// uiPopupShowUncut
			// 
			this.uiPopupShowUncut.Name = "uiPopupShowUncut";
			this.uiPopupShowUncut.Size = new System.Drawing.Size(232, 22);
			this.uiPopupShowUncut.Text = "Show Verses Without Quotations";
			this.uiPopupShowUncut.Click += new System.EventHandler(this.uiPopupShowUncut_Click);
			// 
			// uiPopupShowAll
			// 
			this.uiPopupShowAll.Checked = true;
			this.uiPopupShowAll.CheckState = System.Windows.Forms.CheckState.Checked;
			this.uiPopupShowAll.Name = "uiPopupShowAll";
			this.uiPopupShowAll.Size = new System.Drawing.Size(232, 22);
			this.uiPopupShowAll.Text = "Show All Verses";
			this.uiPopupShowAll.Click += new System.EventHandler(this.uiPopupShowAll_Click);
			// 
			// splitContainer1
			// 
			this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Margin = new System.Windows.Forms.Padding(2);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.uiManualCutGroupBox);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
			this.splitContainer1.Size = new System.Drawing.Size(517, 398);
			this.splitContainer1.SplitterDistance = 151;
			this.splitContainer1.SplitterWidth = 5;
			this.splitContainer1.TabIndex = 23;
			// 
			// uiManualCutGroupBox
			// 
			this.uiManualCutGroupBox.Controls.Add(this.uiManualCutControl);
			this.uiManualCutGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiManualCutGroupBox.Location = new System.Drawing.Point(0, 0);
			this.uiManualCutGroupBox.Margin = new System.Windows.Forms.Padding(2);
			this.uiManualCutGroupBox.Name = "uiManualCutGroupBox";
			this.uiManualCutGroupBox.Padding = new System.Windows.Forms.Padding(2);
			this.uiManualCutGroupBox.Size = new System.Drawing.Size(513, 147);
			this.uiManualCutGroupBox.TabIndex = 13;
			this.uiManualCutGroupBox.TabStop = false;
			// 
			// uiManualCutControl
			// 
			this.uiManualCutControl.AutoSize = true;
			this.uiManualCutControl.BackColor = System.Drawing.SystemColors.Window;
			this.uiManualCutControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiManualCutControl.ContextMenuStrip = this.uiPopup;
			this.uiManualCutControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiManualCutControl.Location = new System.Drawing.Point(2, 15);
			this.uiManualCutControl.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.uiManualCutControl.Name = "uiManualCutControl";
			this.uiManualCutControl.Size = new System.Drawing.Size(509, 130);
			this.uiManualCutControl.TabIndex = 12;
			this.uiManualCutControl.CutChanged += new System.EventHandler(this.uiManualCutControl_CutChanged);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.uiEntryList, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiPageControl, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiVersesCount, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiHelpBoxControl, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(513, 238);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// uiEntryList
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.uiEntryList, 2);
			this.uiEntryList.ContextMenuStrip = this.uiPopup;
			this.uiEntryList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiEntryList.Location = new System.Drawing.Point(2, 2);
			this.uiEntryList.Margin = new System.Windows.Forms.Padding(2);
			this.uiEntryList.Name = "uiEntryList";
			this.uiEntryList.SelectedIndex = -1;
			this.uiEntryList.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.uiEntryList.ShowCuts = true;
			this.uiEntryList.ShowModelHeading = false;
			this.uiEntryList.Size = new System.Drawing.Size(509, 135);
			this.uiEntryList.SortBy = ConcEntryListBox.SortBys.VerseRef;
			this.uiEntryList.TabIndex = 14;
			this.uiEntryList.TrimVerses = false;
			this.uiEntryList.VerseFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiEntryList.SelectedEntriesChanged += new System.EventHandler(this.uiEntryList_SelectedEntriesChanged);
			// 
			// uiPageControl
			// 
			this.uiPageControl.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.uiPageControl.AutoSize = true;
			this.uiPageControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.uiPageControl.Location = new System.Drawing.Point(2, 141);
			this.uiPageControl.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.uiPageControl.Name = "uiPageControl";
			this.uiPageControl.Size = new System.Drawing.Size(222, 26);
			this.uiPageControl.TabIndex = 15;
			this.uiPageControl.Value = 0;
			this.uiPageControl.ValueChanged += new System.ComponentModel.PropertyChangedEventHandler(this.uiPageControl_ValueChanged);
			// 
			// uiVersesCount
			// 
			this.uiVersesCount.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.uiVersesCount.AutoSize = true;
			this.uiVersesCount.Location = new System.Drawing.Point(476, 147);
			this.uiVersesCount.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.uiVersesCount.Name = "uiVersesCount";
			this.uiVersesCount.Size = new System.Drawing.Size(35, 13);
			this.uiVersesCount.TabIndex = 16;
			this.uiVersesCount.Text = "label1";
			// 
			// uiHelpBoxControl
			// 
			this.uiHelpBoxControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uiHelpBoxControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tableLayoutPanel1.SetColumnSpan(this.uiHelpBoxControl, 2);
			this.uiHelpBoxControl.Text = "Select or improve quotations for as many of the items as you wish. Any items without quotations selected will not be exported. The verses are sorted from the worst automatic selections to the best.";
			this.uiHelpBoxControl.Location = new System.Drawing.Point(2, 171);
			this.uiHelpBoxControl.Margin = new System.Windows.Forms.Padding(2);
			this.uiHelpBoxControl.Name = "uiHelpBoxControl";
			this.uiHelpBoxControl.OverrideFormName = "CutStringControl";
			this.uiHelpBoxControl.PollVisibility = true;
			this.uiHelpBoxControl.Size = new System.Drawing.Size(509, 65);
			this.uiHelpBoxControl.TabIndex = 17;
			// 
			// CutStringControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "CutStringControl";
			this.Size = new System.Drawing.Size(517, 398);
			this.uiPopup.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.uiManualCutGroupBox.ResumeLayout(false);
			this.uiManualCutGroupBox.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		private ManualCutControl uiManualCutControl;
		private ConcEntryListBox uiEntryList;
		private System.Windows.Forms.ContextMenuStrip uiPopup;
		private System.Windows.Forms.ToolStripMenuItem uiPopupDisplayOptions;
		private System.Windows.Forms.ToolStripMenuItem uiPopupUnselect;
		private System.Windows.Forms.ToolStripMenuItem uiPopupRefresh;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.GroupBox uiManualCutGroupBox;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem uiPopupShowUncut;
		private System.Windows.Forms.ToolStripMenuItem uiPopupShowAll;
		private System.Windows.Forms.ToolStripMenuItem uiPopupShowEntireVerse;
		private System.Windows.Forms.ToolStripMenuItem uiPopupSort;
		private System.Windows.Forms.ToolStripMenuItem uiPopupSortConc;
		private System.Windows.Forms.ToolStripMenuItem uiPopupSortWorstQuot;
		private System.Windows.Forms.ToolStripMenuItem uiPopupChangeCutStringColor;
		private System.Windows.Forms.ColorDialog uiColorDialog;
		private CBUtilities.VCRControl uiPageControl;
		private System.Windows.Forms.Label uiVersesCount;
		private Paratext.Base.Help.HelpBoxControlProxy uiHelpBoxControl;
	}
}
