namespace Paratext.Linguistics
{
	partial class FindLexemeForm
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
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.langComboBox = new System.Windows.Forms.ComboBox();
			this.criteriaPanel = new System.Windows.Forms.Panel();
			this.findTextBox = new quavitra.HtmlTextBox();
			this.btnCreate = new System.Windows.Forms.Button();
			this.resultsPanel = new System.Windows.Forms.Panel();
			this.resultsList = new Paratext.Base.HtmlVirtualListControl();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.helpBoxControl1 = new Paratext.Base.Help.HelpBoxControlProxy();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.criteriaPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.findTextBox)).BeginInit();
			this.resultsPanel.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Enabled = false;
			this.okButton.Location = new System.Drawing.Point(345, 309);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "&Go To";
			this.theme.SetThemeForeColor(this.okButton, "text_normal");
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(507, 309);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			this.theme.SetThemeForeColor(this.cancelButton, "text_normal");
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(7, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(30, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "&Find:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.theme.SetThemeForeColor(this.label1, "text_normal");
			// 
			// langComboBox
			// 
			this.langComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.langComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.langComboBox.FormattingEnabled = true;
			this.langComboBox.Location = new System.Drawing.Point(313, 11);
			this.langComboBox.Name = "langComboBox";
			this.langComboBox.Size = new System.Drawing.Size(121, 21);
			this.langComboBox.TabIndex = 1;
			this.theme.SetThemeForeColor(this.langComboBox, "text_normal");
			this.langComboBox.SelectedIndexChanged += new System.EventHandler(this.langComboBox_SelectedIndexChanged);
			// 
			// criteriaPanel
			// 
			this.criteriaPanel.AutoSize = true;
			this.criteriaPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.criteriaPanel, 3);
			this.criteriaPanel.Controls.Add(this.findTextBox);
			this.criteriaPanel.Controls.Add(this.label1);
			this.criteriaPanel.Controls.Add(this.langComboBox);
			this.criteriaPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.criteriaPanel.Location = new System.Drawing.Point(3, 3);
			this.criteriaPanel.Name = "criteriaPanel";
			this.criteriaPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
			this.criteriaPanel.Size = new System.Drawing.Size(579, 47);
			this.criteriaPanel.TabIndex = 0;
			this.theme.SetThemeForeColor(this.criteriaPanel, "text_normal");
			// 
			// findTextBox
			// 
			this.findTextBox.AcceptsReturn = false;
			this.findTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.findTextBox.FontFeatures = null;
			this.findTextBox.IsTextWrapped = true;
			this.findTextBox.Location = new System.Drawing.Point(43, 11);
			this.findTextBox.MaxLength = int.MaxValue;
			this.findTextBox.Multiline = false;
			this.findTextBox.Name = "findTextBox";
			this.findTextBox.ReadOnly = false;
			this.findTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.findTextBox.SelectionLength = 0;
			this.findTextBox.SelectionStart = 0;
			this.findTextBox.Size = new System.Drawing.Size(264, 23);
			this.findTextBox.TabIndex = 0;
			this.theme.SetThemeForeColor(this.findTextBox, "text_normal");
			this.findTextBox.Title = null;
			this.findTextBox.TextChanged += new System.EventHandler(this.findTextBox_TextChanged);
			// 
			// btnCreate
			// 
			this.btnCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnCreate.Enabled = false;
			this.btnCreate.Location = new System.Drawing.Point(426, 309);
			this.btnCreate.Name = "btnCreate";
			this.btnCreate.Size = new System.Drawing.Size(75, 23);
			this.btnCreate.TabIndex = 5;
			this.btnCreate.Text = "Create";
			this.theme.SetThemeForeColor(this.btnCreate, "text_normal");
			this.btnCreate.UseVisualStyleBackColor = true;
			this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
			// 
			// resultsPanel
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.resultsPanel, 3);
			this.resultsPanel.Controls.Add(this.resultsList);
			this.resultsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.resultsPanel.Location = new System.Drawing.Point(3, 56);
			this.resultsPanel.Name = "resultsPanel";
			this.resultsPanel.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.resultsPanel.Size = new System.Drawing.Size(579, 247);
			this.resultsPanel.TabIndex = 10;
			this.theme.SetThemeForeColor(this.resultsPanel, "text_normal");
			// 
			// resultsList
			// 
			this.resultsList.BackColor = System.Drawing.Color.White;
			this.resultsList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.resultsList.HeaderHtml = "";
			this.resultsList.Location = new System.Drawing.Point(10, 0);
			this.resultsList.Margin = new System.Windows.Forms.Padding(2);
			this.resultsList.Name = "resultsList";
			this.resultsList.Size = new System.Drawing.Size(559, 247);
			this.resultsList.TabIndex = 2;
			this.resultsList.SelectedIndexChanged += new System.EventHandler<Paratext.Base.SelectedIndexChangedEventArgs>(this.resultsList_SelectedIndexChanged);
			this.resultsList.ItemChosen += new System.EventHandler(this.resultsList_ItemChosen);
			this.resultsList.RenderItem += new System.EventHandler<Paratext.Base.HtmlVirtualListItemRenderEventArgs>(this.resultsList_RenderItem);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.cancelButton, 2, 2);
			this.tableLayoutPanel1.Controls.Add(this.btnCreate, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.criteriaPanel, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.resultsPanel, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.okButton, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.helpBoxControl1, 0, 3);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 80F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(585, 399);
			this.tableLayoutPanel1.TabIndex = 11;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// helpBoxControl1
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.helpBoxControl1, 3);
			this.helpBoxControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpBoxControl1.Text = "If the word does not exist in the dictionary, click Create to open the New Entry " +
    "dialog and add the word to the dictionary. Then, you can enter information for t" +
    "he word.";
			this.helpBoxControl1.Hidden = false;
			this.helpBoxControl1.Location = new System.Drawing.Point(2, 337);
			this.helpBoxControl1.Margin = new System.Windows.Forms.Padding(2);
			this.helpBoxControl1.Name = "helpBoxControl1";
			this.helpBoxControl1.Size = new System.Drawing.Size(581, 60);
			this.helpBoxControl1.TabIndex = 11;
			// 
			// FindLexemeForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(585, 399);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindLexemeForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find in dictionary";
			this.criteriaPanel.ResumeLayout(false);
			this.criteriaPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.findTextBox)).EndInit();
			this.resultsPanel.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox langComboBox;
		private quavitra.HtmlTextBox findTextBox;
		private Base.HtmlVirtualListControl resultsList;
		private System.Windows.Forms.Panel criteriaPanel;
		private System.Windows.Forms.Panel resultsPanel;
		private System.Windows.Forms.Button btnCreate;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private Base.Help.HelpBoxControlProxy helpBoxControl1;
		private Base.Themes.ThemeExtender theme;
	}
}
