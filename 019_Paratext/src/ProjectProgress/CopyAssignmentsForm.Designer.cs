using System;

namespace Paratext.ProjectProgress
{
	partial class CopyAssignmentsForm
	{
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyAssignmentsForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblCopyFrom = new System.Windows.Forms.Label();
			this.lblCopyTo = new System.Windows.Forms.Label();
			this.lblCurrentSelection = new System.Windows.Forms.Label();
			this.btnAssignTasks = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.rbnMultipleAssignments = new Paratext.Base.RibbonWarningMessage();
			this.btnChooseBooks = new System.Windows.Forms.Button();
			this.cmbSourceBook = new PtxUtils.UI.SafeComboBox();
			this.lblSelectedBooks = new Paratext.Base.Themes.HtmlUI.HtmlFormattedLabel();
			this.rbnUnassignedChapters = new Paratext.Base.RibbonWarningMessage();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			//
			// tableLayoutPanel1
			//
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 4;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.lblCopyFrom, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblCopyTo, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.lblCurrentSelection, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.btnAssignTasks, 2, 6);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 3, 6);
			this.tableLayoutPanel1.Controls.Add(this.rbnMultipleAssignments, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnChooseBooks, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.cmbSourceBook, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblSelectedBooks, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this.rbnUnassignedChapters, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 7;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(514, 216);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			//
			// lblCopyFrom
			//
			this.lblCopyFrom.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.lblCopyFrom.AutoSize = true;
			this.lblCopyFrom.Location = new System.Drawing.Point(3, 59);
			this.lblCopyFrom.Name = "lblCopyFrom";
			this.lblCopyFrom.Size = new System.Drawing.Size(118, 13);
			this.lblCopyFrom.TabIndex = 0;
			this.lblCopyFrom.Text = "Copy assignments from:";
			this.lblCopyFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.theme.SetThemeForeColor(this.lblCopyFrom, "text_normal");
			//
			// lblCopyTo
			//
			this.lblCopyTo.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.lblCopyTo.AutoSize = true;
			this.lblCopyTo.Location = new System.Drawing.Point(14, 87);
			this.lblCopyTo.Name = "lblCopyTo";
			this.lblCopyTo.Size = new System.Drawing.Size(107, 13);
			this.lblCopyTo.TabIndex = 1;
			this.lblCopyTo.Text = "Copy assignments to:";
			this.lblCopyTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.theme.SetThemeForeColor(this.lblCopyTo, "text_normal");
			//
			// lblCurrentSelection
			//
			this.lblCurrentSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblCurrentSelection.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblCurrentSelection, 3);
			this.errorProvider.SetIconAlignment(this.lblCurrentSelection, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
			this.lblCurrentSelection.Location = new System.Drawing.Point(127, 108);
			this.lblCurrentSelection.Name = "lblCurrentSelection";
			this.lblCurrentSelection.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.lblCurrentSelection.Size = new System.Drawing.Size(384, 23);
			this.lblCurrentSelection.TabIndex = 2;
			this.lblCurrentSelection.Text = "Current selection:";
			this.lblCurrentSelection.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.theme.SetThemeForeColor(this.lblCurrentSelection, "text_normal");
			//
			// btnAssignTasks
			//
			this.btnAssignTasks.AutoSize = true;
			this.btnAssignTasks.Location = new System.Drawing.Point(254, 183);
			this.btnAssignTasks.Margin = new System.Windows.Forms.Padding(3, 26, 3, 3);
			this.btnAssignTasks.MinimumSize = new System.Drawing.Size(120, 0);
			this.btnAssignTasks.Name = "btnAssignTasks";
			this.btnAssignTasks.Size = new System.Drawing.Size(120, 26);
			this.btnAssignTasks.TabIndex = 3;
			this.btnAssignTasks.Text = "Assign";
			this.theme.SetThemeForeColor(this.btnAssignTasks, "text_normal");
			this.btnAssignTasks.UseVisualStyleBackColor = true;
			this.btnAssignTasks.Click += new System.EventHandler(this.btnAssignTasks_Click);
			//
			// btnCancel
			//
			this.btnCancel.AutoSize = true;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(380, 183);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 26, 3, 3);
			this.btnCancel.MinimumSize = new System.Drawing.Size(120, 0);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(120, 26);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
			this.btnCancel.UseVisualStyleBackColor = true;
			//
			// rbnMultipleAssignments
			//
			this.rbnMultipleAssignments.AutoDismissMilliseconds = ((uint)(0u));
			this.rbnMultipleAssignments.AutoSize = true;
			this.rbnMultipleAssignments.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.rbnMultipleAssignments, 4);
			this.rbnMultipleAssignments.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rbnMultipleAssignments.Icon = Paratext.Base.RibbonIconType.Warning;
			this.rbnMultipleAssignments.Location = new System.Drawing.Point(0, 0);
			this.rbnMultipleAssignments.MessageType = Paratext.Base.RibbonMessageType.Warning;
			this.rbnMultipleAssignments.Name = "rbnMultipleAssignments";
			this.rbnMultipleAssignments.Size = new System.Drawing.Size(514, 26);
			this.rbnMultipleAssignments.TabIndex = 5;
			//
			// btnChooseBooks
			//
			this.btnChooseBooks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.btnChooseBooks.AutoSize = true;
			this.btnChooseBooks.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnChooseBooks.Location = new System.Drawing.Point(127, 82);
			this.btnChooseBooks.MinimumSize = new System.Drawing.Size(120, 0);
			this.btnChooseBooks.Name = "btnChooseBooks";
			this.btnChooseBooks.Size = new System.Drawing.Size(121, 23);
			this.btnChooseBooks.TabIndex = 6;
			this.btnChooseBooks.Text = "Choose...";
			this.theme.SetThemeForeColor(this.btnChooseBooks, "text_normal");
			this.btnChooseBooks.UseVisualStyleBackColor = true;
			this.btnChooseBooks.Click += new System.EventHandler(this.btnChooseBooks_Click);
			//
			// cmbSourceBook
			//
			this.cmbSourceBook.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSourceBook.FormattingEnabled = true;
			this.cmbSourceBook.Location = new System.Drawing.Point(127, 55);
			this.cmbSourceBook.Name = "cmbSourceBook";
			this.cmbSourceBook.Size = new System.Drawing.Size(121, 21);
			this.cmbSourceBook.TabIndex = 8;
			this.theme.SetThemeForeColor(this.cmbSourceBook, "text_normal");
			this.cmbSourceBook.SelectedIndexChanged += new System.EventHandler(this.cmbSourceBook_SelectedIndexChanged);
			//
			// lblSelectedBooks
			//
			this.lblSelectedBooks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
|	System.Windows.Forms.AnchorStyles.Left)
|	System.Windows.Forms.AnchorStyles.Right)));
			this.lblSelectedBooks.AutoSize = true;
			this.lblSelectedBooks.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.lblSelectedBooks, 3);
			this.lblSelectedBooks.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.errorProvider.SetIconAlignment(this.lblSelectedBooks, System.Windows.Forms.ErrorIconAlignment.TopLeft);
			this.lblSelectedBooks.LabelPadding = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.lblSelectedBooks.LinkUnderlineColor = null;
			this.lblSelectedBooks.Location = new System.Drawing.Point(127, 134);
			this.lblSelectedBooks.Name = "lblSelectedBooks";
			this.lblSelectedBooks.Padding = new System.Windows.Forms.Padding(0, 0, 20, 0);
			this.lblSelectedBooks.Size = new System.Drawing.Size(384, 20);
			this.lblSelectedBooks.TabIndex = 9;
			this.theme.SetThemeForeColor(this.lblSelectedBooks, "text_normal");
			this.lblSelectedBooks.LinkClicked += this.lblSelectedBooks_LinkClicked;
			//
			// rbnUnassignedChapters
			//
			this.rbnUnassignedChapters.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.rbnUnassignedChapters.AutoDismissMilliseconds = ((uint)(0u));
			this.rbnUnassignedChapters.AutoSize = true;
			this.rbnUnassignedChapters.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.rbnUnassignedChapters, 4);
			this.rbnUnassignedChapters.Icon = Paratext.Base.RibbonIconType.Warning;
			this.rbnUnassignedChapters.Location = new System.Drawing.Point(0, 26);
			this.rbnUnassignedChapters.MessageType = Paratext.Base.RibbonMessageType.Warning;
			this.rbnUnassignedChapters.Name = "rbnUnassignedChapters";
			this.rbnUnassignedChapters.Size = new System.Drawing.Size(514, 26);
			this.rbnUnassignedChapters.TabIndex = 10;
			//
			// errorProvider
			//
			this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorProvider.ContainerControl = this;
			this.errorProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("errorProvider.Icon")));
			//
			// CopyAssignmentsForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(514, 216);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(800, 600);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(480, 100);
			this.Name = "CopyAssignmentsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Copy assignments";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label lblCopyFrom;
		private System.Windows.Forms.Label lblCopyTo;
		private System.Windows.Forms.Label lblCurrentSelection;
		private System.Windows.Forms.Button btnAssignTasks;
		private System.Windows.Forms.Button btnCancel;
		private Paratext.Base.RibbonWarningMessage rbnMultipleAssignments;
		private System.Windows.Forms.Button btnChooseBooks;
		private PtxUtils.UI.SafeComboBox cmbSourceBook;
		private Paratext.Base.Themes.HtmlUI.HtmlFormattedLabel lblSelectedBooks;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private Paratext.Base.RibbonWarningMessage rbnUnassignedChapters;
		private Paratext.Base.Themes.ThemeExtender theme;
	}
}
