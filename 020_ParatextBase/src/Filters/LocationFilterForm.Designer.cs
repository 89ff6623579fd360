namespace Paratext.Base.Filters
{
	partial class LocationFilterForm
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
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tabControl1 = new ParatextTabControl();
			this.tabBooks = new System.Windows.Forms.TabPage();
			this.bookChooserCtrl = new BookChooserControl();
			this.tabPriorities = new System.Windows.Forms.TabPage();
			this.pscPriorities = new Paratext.Base.CommonForms.PrioritySelectionControl();
			this.tabRange = new System.Windows.Forms.TabPage();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.lblFrom = new System.Windows.Forms.Label();
			this.verseTo = new SIL.Windows.Forms.Scripture.VerseControl();
			this.verseFrom = new SIL.Windows.Forms.Scripture.VerseControl();
			this.lblTo = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.settingSaver = new SettingSaverControl();
			this.lblUnsavedChanges = new System.Windows.Forms.Label();
			this.btnDefinePriorities = new System.Windows.Forms.Button();
			this.helpBoxControl1 = new Paratext.Base.Help.HelpBoxControlProxy();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabBooks.SuspendLayout();
			this.tabPriorities.SuspendLayout();
			this.tabRange.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.tabControl1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.btnOk, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 3);
			this.tableLayoutPanel1.Controls.Add(this.settingSaver, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblUnsavedChanges, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnDefinePriorities, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.helpBoxControl1, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(640, 469);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.tabControl1, 3);
			this.tabControl1.Controls.Add(this.tabBooks);
			this.tabControl1.Controls.Add(this.tabPriorities);
			this.tabControl1.Controls.Add(this.tabRange);
			this.tabControl1.Location = new System.Drawing.Point(3, 39);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(634, 334);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.UpdateState);
			// 
			// tabBooks
			// 
			this.tabBooks.Controls.Add(this.bookChooserCtrl);
			this.tabBooks.Location = new System.Drawing.Point(4, 22);
			this.tabBooks.Name = "tabBooks";
			this.tabBooks.Padding = new System.Windows.Forms.Padding(3);
			this.tabBooks.Size = new System.Drawing.Size(626, 308);
			this.tabBooks.TabIndex = 0;
			this.tabBooks.Text = "Books";
			this.theme.SetThemeForeColor(this.tabBooks, "text_normal");
			this.tabBooks.UseVisualStyleBackColor = true;
			// 
			// bookChooserCtrl
			// 
			this.bookChooserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.bookChooserCtrl.Location = new System.Drawing.Point(3, 3);
			this.bookChooserCtrl.Margin = new System.Windows.Forms.Padding(4);
			this.bookChooserCtrl.Name = "bookChooserCtrl";
			this.bookChooserCtrl.Size = new System.Drawing.Size(620, 302);
			this.bookChooserCtrl.TabIndex = 0;
			this.bookChooserCtrl.BooksChanged += new System.EventHandler<System.EventArgs>(this.bookChooserCtrl_BooksChanged);
			// 
			// tabPriorities
			// 
			this.tabPriorities.Controls.Add(this.pscPriorities);
			this.tabPriorities.Location = new System.Drawing.Point(4, 22);
			this.tabPriorities.Margin = new System.Windows.Forms.Padding(2);
			this.tabPriorities.Name = "tabPriorities";
			this.tabPriorities.Padding = new System.Windows.Forms.Padding(2);
			this.tabPriorities.Size = new System.Drawing.Size(626, 272);
			this.tabPriorities.TabIndex = 2;
			this.tabPriorities.Text = "Priority";
			this.theme.SetThemeForeColor(this.tabPriorities, "text_normal");
			this.tabPriorities.UseVisualStyleBackColor = true;
			// 
			// pscPriorities
			// 
			this.pscPriorities.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pscPriorities.Location = new System.Drawing.Point(2, 2);
			this.pscPriorities.Margin = new System.Windows.Forms.Padding(2);
			this.pscPriorities.Name = "pscPriorities";
			this.pscPriorities.Size = new System.Drawing.Size(622, 268);
			this.pscPriorities.TabIndex = 0;
			this.pscPriorities.PrioritiesChanged += new System.EventHandler(this.UpdateState);
			// 
			// tabRange
			// 
			this.tabRange.Controls.Add(this.tableLayoutPanel2);
			this.tabRange.Location = new System.Drawing.Point(4, 22);
			this.tabRange.Name = "tabRange";
			this.tabRange.Padding = new System.Windows.Forms.Padding(3);
			this.tabRange.Size = new System.Drawing.Size(626, 272);
			this.tabRange.TabIndex = 1;
			this.tabRange.Text = "Range";
			this.theme.SetThemeForeColor(this.tabRange, "text_normal");
			this.tabRange.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel2.Controls.Add(this.lblFrom, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.verseTo, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.verseFrom, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.lblTo, 0, 1);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 3;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(620, 266);
			this.tableLayoutPanel2.TabIndex = 4;
			this.theme.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
			// 
			// lblFrom
			// 
			this.lblFrom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblFrom.AutoSize = true;
			this.lblFrom.Location = new System.Drawing.Point(5, 10);
			this.lblFrom.Margin = new System.Windows.Forms.Padding(5);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(33, 13);
			this.lblFrom.TabIndex = 2;
			this.lblFrom.Text = "From:";
			this.theme.SetThemeForeColor(this.lblFrom, "text_normal");
			// 
			// verseTo
			// 
			this.verseTo.AdvanceToEnd = false;
			this.verseTo.AllowVerseSegments = true;
			this.verseTo.AutoSize = true;
			this.verseTo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.verseTo.BackColor = System.Drawing.SystemColors.Control;
			this.verseTo.EmptyBooksColor = System.Drawing.SystemColors.GrayText;
			this.verseTo.EmptyBooksFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.verseTo.Location = new System.Drawing.Point(48, 39);
			this.verseTo.Margin = new System.Windows.Forms.Padding(5);
			this.verseTo.Name = "verseTo";
			this.verseTo.ShowEmptyBooks = true;
			this.verseTo.Size = new System.Drawing.Size(191, 24);
			this.verseTo.TabIndex = 1;
			this.theme.SetThemeForeColor(this.verseTo, "text_normal");
			this.verseTo.Validating += new System.ComponentModel.CancelEventHandler(this.verseTo_Validating);
			// 
			// verseFrom
			// 
			this.verseFrom.AdvanceToEnd = false;
			this.verseFrom.AllowVerseSegments = true;
			this.verseFrom.AutoSize = true;
			this.verseFrom.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.verseFrom.BackColor = System.Drawing.SystemColors.Control;
			this.verseFrom.EmptyBooksColor = System.Drawing.SystemColors.GrayText;
			this.verseFrom.EmptyBooksFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.verseFrom.Location = new System.Drawing.Point(48, 5);
			this.verseFrom.Margin = new System.Windows.Forms.Padding(5);
			this.verseFrom.Name = "verseFrom";
			this.verseFrom.ShowEmptyBooks = true;
			this.verseFrom.Size = new System.Drawing.Size(191, 24);
			this.verseFrom.TabIndex = 0;
			this.theme.SetThemeForeColor(this.verseFrom, "text_normal");
			this.verseFrom.Validating += new System.ComponentModel.CancelEventHandler(this.verseFrom_Validating);
			// 
			// lblTo
			// 
			this.lblTo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblTo.AutoSize = true;
			this.lblTo.Location = new System.Drawing.Point(5, 44);
			this.lblTo.Margin = new System.Windows.Forms.Padding(5);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(33, 13);
			this.lblTo.TabIndex = 3;
			this.lblTo.Text = "To:";
			this.theme.SetThemeForeColor(this.lblTo, "text_normal");
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(481, 443);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "OK";
			this.theme.SetThemeForeColor(this.btnOk, "text_normal");
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(562, 443);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// settingSaver
			// 
			this.settingSaver.AutoSize = true;
			this.settingSaver.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.settingSaver.ComboWidth = 122;
			this.settingSaver.Location = new System.Drawing.Point(4, 4);
			this.settingSaver.Margin = new System.Windows.Forms.Padding(4);
			this.settingSaver.MaxItemNameChars = 20;
			this.settingSaver.Name = "settingSaver";
			this.settingSaver.Size = new System.Drawing.Size(176, 28);
			this.settingSaver.TabIndex = 1;
			this.settingSaver.ItemDeleted += new System.EventHandler(this.settingSaver_ItemDeleted);
			this.settingSaver.ItemSelected += new System.EventHandler(this.settingSaver_ItemSelected);
			this.settingSaver.ItemSave += new System.EventHandler(this.settingSaver_ItemSave);
			// 
			// lblUnsavedChanges
			// 
			this.lblUnsavedChanges.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblUnsavedChanges.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblUnsavedChanges, 2);
			this.lblUnsavedChanges.Location = new System.Drawing.Point(187, 11);
			this.lblUnsavedChanges.Name = "lblUnsavedChanges";
			this.lblUnsavedChanges.Size = new System.Drawing.Size(450, 13);
			this.lblUnsavedChanges.TabIndex = 4;
			this.lblUnsavedChanges.Text = "# Replace me (Don't localize)";
			this.theme.SetThemeForeColor(this.lblUnsavedChanges, "text_normal");
			// 
			// btnDefinePriorities
			// 
			this.btnDefinePriorities.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnDefinePriorities.Location = new System.Drawing.Point(2, 443);
			this.btnDefinePriorities.Margin = new System.Windows.Forms.Padding(2);
			this.btnDefinePriorities.Name = "btnDefinePriorities";
			this.btnDefinePriorities.Size = new System.Drawing.Size(135, 23);
			this.btnDefinePriorities.TabIndex = 5;
			this.btnDefinePriorities.Text = "Define Priorities";
			this.theme.SetThemeForeColor(this.btnDefinePriorities, "text_normal");
			this.btnDefinePriorities.UseVisualStyleBackColor = true;
			this.btnDefinePriorities.Click += new System.EventHandler(this.btnDefinePriorities_Click);
			// 
			// helpBoxControl1
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.helpBoxControl1, 3);
			this.helpBoxControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpBoxControl1.Hidden = false;
			this.helpBoxControl1.Location = new System.Drawing.Point(2, 378);
			this.helpBoxControl1.Margin = new System.Windows.Forms.Padding(2);
			this.helpBoxControl1.Name = "helpBoxControl1";
			this.helpBoxControl1.Size = new System.Drawing.Size(636, 60);
			this.helpBoxControl1.TabIndex = 6;
			// 
			// LocationFilterForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(640, 469);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(469, 380);
			this.Name = "LocationFilterForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Choose";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabBooks.ResumeLayout(false);
			this.tabPriorities.ResumeLayout(false);
			this.tabRange.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private ParatextTabControl tabControl1;
		private System.Windows.Forms.TabPage tabBooks;
		private System.Windows.Forms.TabPage tabRange;
		private SettingSaverControl settingSaver;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private BookChooserControl bookChooserCtrl;
		private SIL.Windows.Forms.Scripture.VerseControl verseFrom;
		private SIL.Windows.Forms.Scripture.VerseControl verseTo;
		private System.Windows.Forms.Label lblFrom;
		private System.Windows.Forms.Label lblTo;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Label lblUnsavedChanges;
		private System.Windows.Forms.TabPage tabPriorities;
		private Paratext.Base.CommonForms.PrioritySelectionControl pscPriorities;
		private System.Windows.Forms.Button btnDefinePriorities;
		private Paratext.Base.Themes.ThemeExtender theme;
		private Paratext.Base.Help.HelpBoxControlProxy helpBoxControl1;
	}
}
