namespace ConcordanceTool
{
    partial class ConcFormatControl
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConcFormatControl));
            this.label1 = new System.Windows.Forms.Label();
            this.uiEntryFontName = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.uiEntryFontSize = new System.Windows.Forms.NumericUpDown();
            this.uiColumnWidthLabel = new System.Windows.Forms.Label();
            this.uiColumnWidth = new System.Windows.Forms.NumericUpDown();
            this.uiWidthUnit = new System.Windows.Forms.ComboBox();
            this.uiEditFormatData = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.uiPercentWidth = new System.Windows.Forms.Label();
            this.uiBookNameFormat = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.uiToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.uiChapterVerseDivider = new System.Windows.Forms.ComboBox();
            this.uiTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.label4 = new System.Windows.Forms.Label();
            this.uiRepeatBookNames = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.uiSelectionStyle = new System.Windows.Forms.ComboBox();
            this.uiHelpBoxControl = new Paratext.Base.Help.HelpBoxControlProxy();
            this.uiChapterBold = new System.Windows.Forms.CheckBox();
            this.uiSample = new System.Windows.Forms.RichTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.uiEntryFontSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiColumnWidth)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.uiTableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 13);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Font name:";
            // 
            // uiEntryFontName
            // 
            this.uiEntryFontName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.uiEntryFontName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uiEntryFontName.FormattingEnabled = true;
            this.uiEntryFontName.Location = new System.Drawing.Point(2, 28);
            this.uiEntryFontName.Margin = new System.Windows.Forms.Padding(2);
            this.uiEntryFontName.Name = "uiEntryFontName";
            this.uiEntryFontName.Size = new System.Drawing.Size(188, 21);
            this.uiEntryFontName.TabIndex = 1;
            this.uiEntryFontName.SelectedIndexChanged += new System.EventHandler(this.uiEntryFontName_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.uiTableLayout.SetColumnSpan(this.label2, 2);
            this.label2.Location = new System.Drawing.Point(194, 13);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(98, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Font size of verses:";
            // 
            // uiEntryFontSize
            // 
            this.uiEntryFontSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.uiEntryFontSize.DecimalPlaces = 2;
            this.uiEntryFontSize.Location = new System.Drawing.Point(194, 28);
            this.uiEntryFontSize.Margin = new System.Windows.Forms.Padding(2);
            this.uiEntryFontSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.uiEntryFontSize.Name = "uiEntryFontSize";
            this.uiEntryFontSize.Size = new System.Drawing.Size(112, 20);
            this.uiEntryFontSize.TabIndex = 3;
            this.uiEntryFontSize.Value = new decimal(new int[] { 8, 0, 0, 0 });
            this.uiEntryFontSize.ValueChanged += new System.EventHandler(this.uiEntryFontSize_ValueChanged);
            // 
            // uiColumnWidthLabel
            // 
            this.uiColumnWidthLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.uiColumnWidthLabel.AutoSize = true;
            this.uiColumnWidthLabel.Location = new System.Drawing.Point(2, 6);
            this.uiColumnWidthLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.uiColumnWidthLabel.Name = "uiColumnWidthLabel";
            this.uiColumnWidthLabel.Size = new System.Drawing.Size(73, 13);
            this.uiColumnWidthLabel.TabIndex = 5;
            this.uiColumnWidthLabel.Text = "Column width:";
            // 
            // uiColumnWidth
            // 
            this.uiColumnWidth.DecimalPlaces = 3;
            this.uiColumnWidth.Location = new System.Drawing.Point(79, 2);
            this.uiColumnWidth.Margin = new System.Windows.Forms.Padding(2);
            this.uiColumnWidth.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.uiColumnWidth.Name = "uiColumnWidth";
            this.uiColumnWidth.Size = new System.Drawing.Size(92, 20);
            this.uiColumnWidth.TabIndex = 6;
            this.uiToolTip.SetToolTip(this.uiColumnWidth, "Width of the page available for each column of the concordance.");
            this.uiColumnWidth.ValueChanged += new System.EventHandler(this.uiColumnWidth_ValueChanged);
            // 
            // uiWidthUnit
            // 
            this.uiWidthUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uiWidthUnit.FormattingEnabled = true;
            this.uiWidthUnit.Items.AddRange(new object[] {
            "points",
            "inches",
            "millimetres",
            "centimetres"});
            this.uiWidthUnit.Location = new System.Drawing.Point(175, 2);
            this.uiWidthUnit.Margin = new System.Windows.Forms.Padding(2);
            this.uiWidthUnit.Name = "uiWidthUnit";
            this.uiWidthUnit.Size = new System.Drawing.Size(134, 21);
            this.uiWidthUnit.TabIndex = 7;
            this.uiWidthUnit.SelectedIndexChanged += new System.EventHandler(this.uiWidthUnit_SelectedIndexChanged);
            // 
            // uiEditFormatData
            // 
            this.uiEditFormatData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.uiEditFormatData.AutoSize = true;
            this.uiEditFormatData.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.uiEditFormatData.Location = new System.Drawing.Point(4, 378);
            this.uiEditFormatData.Margin = new System.Windows.Forms.Padding(2);
            this.uiEditFormatData.Name = "uiEditFormatData";
            this.uiEditFormatData.Size = new System.Drawing.Size(141, 23);
            this.uiEditFormatData.TabIndex = 12;
            this.uiEditFormatData.Text = "Edit Typesetting Options...";
            this.uiEditFormatData.UseVisualStyleBackColor = true;
            this.uiEditFormatData.Click += new System.EventHandler(this.uiEditFormatData_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.AutoSize = true;
            this.uiTableLayout.SetColumnSpan(this.groupBox1, 3);
            this.groupBox1.Controls.Add(this.tableLayoutPanel1);
            this.groupBox1.Location = new System.Drawing.Point(2, 192);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(621, 55);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Column Information";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.uiColumnWidthLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiColumnWidth, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiWidthUnit, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiPercentWidth, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 15);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(617, 38);
            this.tableLayoutPanel1.TabIndex = 23;
            // 
            // uiPercentWidth
            // 
            this.uiPercentWidth.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.uiPercentWidth, 3);
            this.uiPercentWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiPercentWidth.Location = new System.Drawing.Point(2, 25);
            this.uiPercentWidth.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.uiPercentWidth.Name = "uiPercentWidth";
            this.uiPercentWidth.Size = new System.Drawing.Size(11, 13);
            this.uiPercentWidth.TabIndex = 8;
            this.uiPercentWidth.Text = " ";
            // 
            // uiBookNameFormat
            // 
            this.uiBookNameFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.uiBookNameFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uiBookNameFormat.FormattingEnabled = true;
            this.uiBookNameFormat.Items.AddRange(new object[] {
            "Short (\\toc3)",
            "Medium (\\toc2)",
            "BRIRITOR abbreviations"});
            this.uiBookNameFormat.Location = new System.Drawing.Point(2, 66);
            this.uiBookNameFormat.Margin = new System.Windows.Forms.Padding(2);
            this.uiBookNameFormat.Name = "uiBookNameFormat";
            this.uiBookNameFormat.Size = new System.Drawing.Size(188, 21);
            this.uiBookNameFormat.TabIndex = 14;
            this.uiBookNameFormat.SelectedIndexChanged += new System.EventHandler(this.uiBookNameFormat_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(2, 51);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(96, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "Book name format:";
            // 
            // label8
            // 
            this.label8.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(194, 51);
            this.label8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(112, 13);
            this.label8.TabIndex = 20;
            this.label8.Text = "Chapter/verse divider:";
            // 
            // uiChapterVerseDivider
            // 
            this.uiChapterVerseDivider.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.uiChapterVerseDivider.FormattingEnabled = true;
            this.uiChapterVerseDivider.Items.AddRange(new object[] {
            ":",
            ".",
            ",",
            "v"});
            this.uiChapterVerseDivider.Location = new System.Drawing.Point(194, 66);
            this.uiChapterVerseDivider.Margin = new System.Windows.Forms.Padding(2);
            this.uiChapterVerseDivider.Name = "uiChapterVerseDivider";
            this.uiChapterVerseDivider.Size = new System.Drawing.Size(112, 21);
            this.uiChapterVerseDivider.TabIndex = 39;
            this.uiChapterVerseDivider.SelectedIndexChanged += new System.EventHandler(this.uiChapterVerseDivider_SelectedIndexChanged);
            this.uiChapterVerseDivider.TextChanged += new System.EventHandler(this.uiChapterVerseDivider_TextChanged);
            // 
            // uiTableLayout
            // 
            this.uiTableLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uiTableLayout.ColumnCount = 3;
            this.uiTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.uiTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.uiTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.uiTableLayout.Controls.Add(this.groupBox1, 0, 10);
            this.uiTableLayout.Controls.Add(this.label1, 0, 1);
            this.uiTableLayout.Controls.Add(this.label2, 1, 1);
            this.uiTableLayout.Controls.Add(this.uiBookNameFormat, 0, 4);
            this.uiTableLayout.Controls.Add(this.label6, 0, 3);
            this.uiTableLayout.Controls.Add(this.uiEntryFontName, 0, 2);
            this.uiTableLayout.Controls.Add(this.uiEntryFontSize, 1, 2);
            this.uiTableLayout.Controls.Add(this.label8, 1, 3);
            this.uiTableLayout.Controls.Add(this.uiChapterVerseDivider, 1, 4);
            this.uiTableLayout.Controls.Add(this.label4, 0, 7);
            this.uiTableLayout.Controls.Add(this.uiRepeatBookNames, 2, 4);
            this.uiTableLayout.Controls.Add(this.label5, 0, 0);
            this.uiTableLayout.Controls.Add(this.label3, 0, 5);
            this.uiTableLayout.Controls.Add(this.uiSelectionStyle, 0, 6);
            this.uiTableLayout.Controls.Add(this.uiHelpBoxControl, 0, 11);
            this.uiTableLayout.Controls.Add(this.uiSample, 0, 8);
            this.uiTableLayout.Controls.Add(this.uiChapterBold, 2, 6);
            this.uiTableLayout.Location = new System.Drawing.Point(0, 2);
            this.uiTableLayout.Margin = new System.Windows.Forms.Padding(2);
            this.uiTableLayout.Name = "uiTableLayout";
            this.uiTableLayout.RowCount = 12;
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.uiTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.uiTableLayout.Size = new System.Drawing.Size(625, 364);
            this.uiTableLayout.TabIndex = 24;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(2, 127);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 13);
            this.label4.TabIndex = 40;
            this.label4.Text = "Sample Entry:";
            // 
            // uiRepeatBookNames
            // 
            this.uiRepeatBookNames.AutoSize = true;
            this.uiRepeatBookNames.Location = new System.Drawing.Point(310, 66);
            this.uiRepeatBookNames.Margin = new System.Windows.Forms.Padding(2);
            this.uiRepeatBookNames.Name = "uiRepeatBookNames";
            this.uiRepeatBookNames.Size = new System.Drawing.Size(162, 17);
            this.uiRepeatBookNames.TabIndex = 45;
            this.uiRepeatBookNames.Text = "Vertically repeat book names";
            this.uiRepeatBookNames.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.uiTableLayout.SetColumnSpan(this.label5, 3);
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(2, 0);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(279, 13);
            this.label5.TabIndex = 46;
            this.label5.Text = "Details which apply to the printed concordance:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(2, 89);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(98, 13);
            this.label3.TabIndex = 43;
            this.label3.Text = "Indexed word style:";
            // 
            // uiSelectionStyle
            // 
            this.uiSelectionStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.uiSelectionStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uiSelectionStyle.FormattingEnabled = true;
            this.uiSelectionStyle.Items.AddRange(new object[] {
            "Bold",
            "Italic",
            "Plain"});
            this.uiSelectionStyle.Location = new System.Drawing.Point(2, 104);
            this.uiSelectionStyle.Margin = new System.Windows.Forms.Padding(2);
            this.uiSelectionStyle.Name = "uiSelectionStyle";
            this.uiSelectionStyle.Size = new System.Drawing.Size(188, 21);
            this.uiSelectionStyle.TabIndex = 44;
            this.uiSelectionStyle.SelectedIndexChanged += new System.EventHandler(this.uiSelectionStyle_SelectedIndexChanged);
            // 
            // uiHelpBoxControl
            // 
            this.uiHelpBoxControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uiHelpBoxControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.uiTableLayout.SetColumnSpan(this.uiHelpBoxControl, 3);
            this.uiHelpBoxControl.Text = resources.GetString("uiHelpBoxControl.HelpText");
            this.uiHelpBoxControl.Location = new System.Drawing.Point(2, 251);
            this.uiHelpBoxControl.Margin = new System.Windows.Forms.Padding(2);
            this.uiHelpBoxControl.Name = "uiHelpBoxControl";
            this.uiHelpBoxControl.OverrideFormName = "ConcFormatControl";
            this.uiHelpBoxControl.PollVisibility = true;
            this.uiHelpBoxControl.Size = new System.Drawing.Size(621, 111);
            this.uiHelpBoxControl.TabIndex = 47;
            // 
            // uiChapterBold
            // 
            this.uiChapterBold.AutoSize = true;
            this.uiChapterBold.Location = new System.Drawing.Point(311, 105);
            this.uiChapterBold.Name = "uiChapterBold";
            this.uiChapterBold.Size = new System.Drawing.Size(248, 17);
            this.uiChapterBold.TabIndex = 48;
            this.uiChapterBold.Text = "Chapter number bold (only visible when printed)";
            this.uiChapterBold.UseVisualStyleBackColor = true;
            this.uiChapterBold.CheckedChanged += new System.EventHandler(this.uiChapterBold_CheckedChanged);
            // 
            // uiSample
            // 
            this.uiSample.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uiTableLayout.SetColumnSpan(this.uiSample, 3);
            this.uiSample.Location = new System.Drawing.Point(3, 143);
            this.uiSample.Name = "uiSample";
            this.uiSample.ReadOnly = true;
            this.uiSample.Size = new System.Drawing.Size(619, 44);
            this.uiSample.TabIndex = 49;
            this.uiSample.Text = "";
            // 
            // ConcFormatControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uiTableLayout);
            this.Controls.Add(this.uiEditFormatData);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ConcFormatControl";
            this.Size = new System.Drawing.Size(625, 404);
            ((System.ComponentModel.ISupportInitialize)(this.uiEntryFontSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiColumnWidth)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.uiTableLayout.ResumeLayout(false);
            this.uiTableLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox uiEntryFontName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown uiEntryFontSize;
        private System.Windows.Forms.Label uiColumnWidthLabel;
        private System.Windows.Forms.NumericUpDown uiColumnWidth;
        private System.Windows.Forms.ComboBox uiWidthUnit;
        private System.Windows.Forms.Button uiEditFormatData;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox uiBookNameFormat;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ToolTip uiToolTip;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ComboBox uiChapterVerseDivider;
        private System.Windows.Forms.TableLayoutPanel uiTableLayout;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label uiPercentWidth;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox uiSelectionStyle;
        private System.Windows.Forms.CheckBox uiRepeatBookNames;
        private System.Windows.Forms.Label label5;
        private Paratext.Base.Help.HelpBoxControlProxy uiHelpBoxControl;
        private System.Windows.Forms.CheckBox uiChapterBold;
        private System.Windows.Forms.RichTextBox uiSample;
    }
}
