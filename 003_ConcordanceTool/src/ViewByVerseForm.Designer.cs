namespace ConcordanceTool
{
	partial class ViewByVerseForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewByVerseForm));
			this.uiClose = new System.Windows.Forms.Button();
			this.uiDoubleClickLabel = new System.Windows.Forms.Label();
			this.uiToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.uiVersePopup = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.uiVersePopupPhrase = new System.Windows.Forms.ToolStripMenuItem();
			this.uiVersePopupGoto = new System.Windows.Forms.ToolStripMenuItem();
			this.uiVerseGroupBox = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.uiIndexedUnder = new System.Windows.Forms.TextBox();
			this.uiIndexedLabel = new System.Windows.Forms.Label();
			this.uiVerse = new CBUtilities.RichTextBoxEx();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.uiHelpBoxControl = new Paratext.Base.Help.HelpBoxControlProxy();
			this.uiVerseControl = new SIL.Windows.Forms.Scripture.VerseControl();
			this.uiVersePopup.SuspendLayout();
			this.uiVerseGroupBox.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiClose
			// 
			this.uiClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiClose.AutoSize = true;
			this.uiClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.uiClose.Location = new System.Drawing.Point(368, 381);
			this.uiClose.Margin = new System.Windows.Forms.Padding(2);
			this.uiClose.Name = "uiClose";
			this.uiClose.Size = new System.Drawing.Size(75, 23);
			this.uiClose.TabIndex = 2;
			this.uiClose.Text = "Close";
			this.uiClose.UseVisualStyleBackColor = true;
			// 
			// uiDoubleClickLabel
			// 
			this.uiDoubleClickLabel.AutoSize = true;
			this.uiDoubleClickLabel.Location = new System.Drawing.Point(2, 221);
			this.uiDoubleClickLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.uiDoubleClickLabel.Name = "uiDoubleClickLabel";
			this.uiDoubleClickLabel.Size = new System.Drawing.Size(140, 13);
			this.uiDoubleClickLabel.TabIndex = 3;
			this.uiDoubleClickLabel.Text = "Double-click word to index it";
			// 
			// uiVersePopup
			// 
			this.uiVersePopup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uiVersePopupPhrase,
            this.uiVersePopupGoto});
			this.uiVersePopup.Name = "uiVersePopup";
			this.uiVersePopup.Size = new System.Drawing.Size(183, 48);
			// 
			// uiVersePopupPhrase
			// 
			this.uiVersePopupPhrase.Name = "uiVersePopupPhrase";
			this.uiVersePopupPhrase.Size = new System.Drawing.Size(182, 22);
			this.uiVersePopupPhrase.Text = "Index phrase...";
			this.uiVersePopupPhrase.Click += new System.EventHandler(this.uiVersePopupPhrase_Click);
			// 
			// uiVersePopupGoto
			// 
			this.uiVersePopupGoto.Name = "uiVersePopupGoto";
			this.uiVersePopupGoto.Size = new System.Drawing.Size(182, 22);
			this.uiVersePopupGoto.Text = "View Selected Heading";
			this.uiVersePopupGoto.Click += new System.EventHandler(this.uiVersePopupGoto_Click);
			// 
			// uiVerseGroupBox
			// 
			this.uiVerseGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uiVerseGroupBox.Controls.Add(this.tableLayoutPanel1);
			this.uiVerseGroupBox.Location = new System.Drawing.Point(2, 25);
			this.uiVerseGroupBox.Margin = new System.Windows.Forms.Padding(2);
			this.uiVerseGroupBox.Name = "uiVerseGroupBox";
			this.uiVerseGroupBox.Padding = new System.Windows.Forms.Padding(2);
			this.uiVerseGroupBox.Size = new System.Drawing.Size(441, 251);
			this.uiVerseGroupBox.TabIndex = 4;
			this.uiVerseGroupBox.TabStop = false;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.uiDoubleClickLabel, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.uiIndexedUnder, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiIndexedLabel, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiVerse, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 15);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(437, 234);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// uiIndexedUnder
			// 
			this.uiIndexedUnder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiIndexedUnder.Enabled = false;
			this.uiIndexedUnder.Location = new System.Drawing.Point(146, 2);
			this.uiIndexedUnder.Margin = new System.Windows.Forms.Padding(2);
			this.uiIndexedUnder.Name = "uiIndexedUnder";
			this.uiIndexedUnder.ReadOnly = true;
			this.uiIndexedUnder.Size = new System.Drawing.Size(289, 20);
			this.uiIndexedUnder.TabIndex = 3;
			// 
			// uiIndexedLabel
			// 
			this.uiIndexedLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.uiIndexedLabel.AutoSize = true;
			this.uiIndexedLabel.Enabled = false;
			this.uiIndexedLabel.Location = new System.Drawing.Point(2, 5);
			this.uiIndexedLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.uiIndexedLabel.Name = "uiIndexedLabel";
			this.uiIndexedLabel.Size = new System.Drawing.Size(119, 13);
			this.uiIndexedLabel.TabIndex = 2;
			this.uiIndexedLabel.Text = "Indexed under heading:";
			// 
			// uiVerse
			// 
			this.uiVerse.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uiVerse.BackColor = System.Drawing.Color.White;
			this.uiVerse.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tableLayoutPanel1.SetColumnSpan(this.uiVerse, 2);
			this.uiVerse.Location = new System.Drawing.Point(2, 26);
			this.uiVerse.Margin = new System.Windows.Forms.Padding(2);
			this.uiVerse.Name = "uiVerse";
			this.uiVerse.ReadOnly = true;
			this.uiVerse.Size = new System.Drawing.Size(433, 193);
			this.uiVerse.TabIndex = 4;
			this.uiVerse.Text = "";
			this.uiVerse.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.uiVerse_MouseDoubleClick);
			this.uiVerse.MouseMove += new System.Windows.Forms.MouseEventHandler(this.uiVerse_MouseMove);
			this.uiVerse.MouseDown += new System.Windows.Forms.MouseEventHandler(this.uiVerse_MouseDown);
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Controls.Add(this.uiVerseGroupBox, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.uiClose, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.uiHelpBoxControl, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.uiVerseControl, 0, 0);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(9, 10);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 4;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(445, 406);
			this.tableLayoutPanel2.TabIndex = 5;
			// 
			// uiHelpBoxControl
			// 
			this.uiHelpBoxControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uiHelpBoxControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiHelpBoxControl.Text = resources.GetString("uiHelpBoxControl.HelpText");
			this.uiHelpBoxControl.Location = new System.Drawing.Point(2, 280);
			this.uiHelpBoxControl.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.uiHelpBoxControl.Name = "uiHelpBoxControl";
			this.uiHelpBoxControl.Size = new System.Drawing.Size(441, 97);
			this.uiHelpBoxControl.TabIndex = 5;
			// 
			// uiVerseControl
			// 
			this.uiVerseControl.AdvanceToEnd = false;
			this.uiVerseControl.AutoSize = true;
			this.uiVerseControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.uiVerseControl.BackColor = System.Drawing.SystemColors.Control;
			this.uiVerseControl.EmptyBooksColor = System.Drawing.SystemColors.GrayText;
			this.uiVerseControl.EmptyBooksFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiVerseControl.Location = new System.Drawing.Point(0, 0);
			this.uiVerseControl.Margin = new System.Windows.Forms.Padding(0);
			this.uiVerseControl.Name = "uiVerseControl";
			this.uiVerseControl.ShowEmptyBooks = true;
			this.uiVerseControl.Size = new System.Drawing.Size(191, 23);
			this.uiVerseControl.TabIndex = 6;
			this.uiVerseControl.VerseRefChanged += new System.ComponentModel.PropertyChangedEventHandler(this.uiVerseControl_VerseRefChanged);
			// 
			// ViewByVerseForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(463, 425);
			this.Controls.Add(this.tableLayoutPanel2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ViewByVerseForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "View this Verse";
			this.uiVersePopup.ResumeLayout(false);
			this.uiVerseGroupBox.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button uiClose;
		private System.Windows.Forms.Label uiDoubleClickLabel;
		private System.Windows.Forms.ToolTip uiToolTip;
		private System.Windows.Forms.ContextMenuStrip uiVersePopup;
		private System.Windows.Forms.ToolStripMenuItem uiVersePopupGoto;
		private System.Windows.Forms.GroupBox uiVerseGroupBox;
		private System.Windows.Forms.ToolStripMenuItem uiVersePopupPhrase;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label uiIndexedLabel;
		private System.Windows.Forms.TextBox uiIndexedUnder;
		private CBUtilities.RichTextBoxEx uiVerse;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private Paratext.Base.Help.HelpBoxControlProxy uiHelpBoxControl;
		private SIL.Windows.Forms.Scripture.VerseControl uiVerseControl;
	}
}
