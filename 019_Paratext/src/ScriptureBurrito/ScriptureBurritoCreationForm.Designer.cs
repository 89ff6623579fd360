using System;
using System.Windows.Forms;

namespace Paratext.ScriptureBurrito
{
    public partial class ScriptureBurritoCreationForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.chkBxLoadMetadataFromRegistry = new System.Windows.Forms.CheckBox();
            this.lblInfo = new Base.Themes.HtmlUI.HtmlFormattedLabel();
            this.btnCreateSB = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.chkBxLoadMetadataFromRegistry, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.lblInfo, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnCreateSB, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.btnCancel, 1, 2);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(473, 100);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // chkBxLoadMetadataFromRegistry
            // 
            this.chkBxLoadMetadataFromRegistry.AutoSize = true;
            this.tableLayoutPanel2.SetColumnSpan(this.chkBxLoadMetadataFromRegistry, 2);
            this.chkBxLoadMetadataFromRegistry.Location = new System.Drawing.Point(8, 29);
            this.chkBxLoadMetadataFromRegistry.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            this.chkBxLoadMetadataFromRegistry.Name = "chkBxLoadMetadataFromRegistry";
            this.chkBxLoadMetadataFromRegistry.Size = new System.Drawing.Size(312, 17);
            this.chkBxLoadMetadataFromRegistry.TabIndex = 3;
            this.chkBxLoadMetadataFromRegistry.Text = "Include available project metadata from the Paratext Registry";
            this.chkBxLoadMetadataFromRegistry.UseVisualStyleBackColor = true;
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
            this.lblInfo.AutoSize = true;
            this.lblInfo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.SetColumnSpan(this.lblInfo, 2);
            this.lblInfo.LabelPadding = new System.Windows.Forms.Padding(3);
            this.lblInfo.LinkUnderlineColor = "";
            this.lblInfo.Location = new System.Drawing.Point(5, 3);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(465, 20);
            this.lblInfo.TabIndex = 5;
            this.lblInfo.LinkClicked += new System.Action<string>(this.lblInfo_LinkClicked);
            // 
            // btnCreateSB
            // 
            this.btnCreateSB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreateSB.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCreateSB.Location = new System.Drawing.Point(241, 74);
            this.btnCreateSB.Name = "btnCreateSB";
            this.btnCreateSB.Size = new System.Drawing.Size(169, 23);
            this.btnCreateSB.TabIndex = 1;
            this.btnCreateSB.Text = "Create Scripture Burrito";
            this.btnCreateSB.UseVisualStyleBackColor = true;
            this.btnCreateSB.Click += new System.EventHandler(this.btnCreateSB_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(415, 73);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(56, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ScriptureBurritoCreationForm
            // 
            this.AcceptButton = this.btnCreateSB;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(473, 100);
            this.Controls.Add(this.tableLayoutPanel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScriptureBurritoCreationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Wrap (export) project in a Scripture Burrito: {0}";
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel tableLayoutPanel2;
        private Button btnCreateSB;
        private CheckBox chkBxLoadMetadataFromRegistry;
        private Base.Themes.HtmlUI.HtmlFormattedLabel lblInfo;
        private Button btnCancel;
    }
}
