/*
 * Dialog that shows the project's word-medial punctuation read-only and lets the user choose
 * between hiding word combinations already marked correct and showing them all. The ScrText
 * constructor chains to the parameterless one, so the designer controls exist and are localized
 * before the text box is filled and given the project font. The choice is read back through
 * HideOccurrencesSpelledCorrectly, which reports the radio button's current state.
 */
namespace Paratext.WordList
{
    using System;
    using System.Windows.Forms;
    using NetLoc;
    using Paratext.Data;

    /// <summary>
    /// Allow the user set options for the checking Similar Joined Word configuration.
    /// </summary>
    public class SimilarJoinedWordsSetupForm : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimilarJoinedWordsSetupForm"/> class.
        /// </summary>
        public SimilarJoinedWordsSetupForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that every designer control already exists when
            // the form is handed over.
            ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimilarJoinedWordsSetupForm"/> class.
        /// </summary>
        public SimilarJoinedWordsSetupForm(ScrText scrText) : this()
        {
            // Direction follows the localizer's UI language; RightToLeftLayout also mirrors the
            // layout so the controls are placed right to left.
            RightToLeft = Localizer.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
            RightToLeftLayout = Localizer.RightToLeft;
            // The box is read-only, so this only displays the project's medial punctuation.
            txtWordMedial.Text = scrText.Language.MedialPunctuation;
            // With no font name configured the box keeps its designer font.
            if (string.IsNullOrEmpty(scrText.Language.FontName))
                return;
            try
            {
                // An ArgumentException from the Font constructor, for example for a non-positive
                // size, is swallowed and the designer font stays in place.
                txtWordMedial.Font = new System.Drawing.Font(scrText.Language.FontName,
                    scrText.Language.FontSize);
            }
            catch (ArgumentException)
            {
                // Can't change font.
            }
        }

        /// <summary>
        /// Gets a value indicating whether a user has specified that we should show all occurrences, or just the ones not marked as correct.
        /// </summary>
        public bool HideOccurrencesSpelledCorrectly
        {
            // The designer checks this button, so the value is true unless the user picks the
            // show-all option.
            get { return rbtnHideCorrectSpelling.Checked; }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip, so disposing it releases the tooltip with the form.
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.rbtnHideCorrectSpelling = new System.Windows.Forms.RadioButton();
            this.rbtnShowAll = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblWordMedial = new System.Windows.Forms.Label();
            this.txtWordMedial = new System.Windows.Forms.TextBox();
            this.helpBoxControl1 = new Paratext.Base.Help.HelpBoxControlProxy();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.rbtnHideCorrectSpelling, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.rbtnShowAll, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.btnOk, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.lblWordMedial, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtWordMedial, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.helpBoxControl1, 0, 4);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(375, 167);
            this.tableLayoutPanel1.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 141);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // rbtnHideCorrectSpelling
            // 
            this.rbtnHideCorrectSpelling.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.rbtnHideCorrectSpelling.AutoSize = true;
            this.rbtnHideCorrectSpelling.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.rbtnHideCorrectSpelling.Checked = true;
            this.tableLayoutPanel1.SetColumnSpan(this.rbtnHideCorrectSpelling, 3);
            this.rbtnHideCorrectSpelling.Location = new System.Drawing.Point(3, 42);
            this.rbtnHideCorrectSpelling.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
            this.rbtnHideCorrectSpelling.Name = "rbtnHideCorrectSpelling";
            this.rbtnHideCorrectSpelling.Size = new System.Drawing.Size(369, 17);
            this.rbtnHideCorrectSpelling.TabIndex = 0;
            this.rbtnHideCorrectSpelling.TabStop = true;
            this.rbtnHideCorrectSpelling.Text = "Hide word combinations that have already been marked as correct.";
            this.rbtnHideCorrectSpelling.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.theme.SetThemeForeColor(this.rbtnHideCorrectSpelling, "text_normal");
            this.rbtnHideCorrectSpelling.UseVisualStyleBackColor = true;
            // 
            // rbtnShowAll
            // 
            this.rbtnShowAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.rbtnShowAll.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.rbtnShowAll, 3);
            this.rbtnShowAll.Location = new System.Drawing.Point(3, 65);
            this.rbtnShowAll.Name = "rbtnShowAll";
            this.rbtnShowAll.Size = new System.Drawing.Size(369, 17);
            this.rbtnShowAll.TabIndex = 1;
            this.rbtnShowAll.Text = "Show all word combinations.";
            this.theme.SetThemeForeColor(this.rbtnShowAll, "text_normal");
            this.rbtnShowAll.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(216, 141);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.theme.SetThemeForeColor(this.btnOk, "text_normal");
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // lblWordMedial
            // 
            this.lblWordMedial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWordMedial.AutoSize = true;
            this.lblWordMedial.Location = new System.Drawing.Point(3, 14);
            this.lblWordMedial.Name = "lblWordMedial";
            this.lblWordMedial.Size = new System.Drawing.Size(162, 13);
            this.lblWordMedial.TabIndex = 4;
            this.lblWordMedial.Text = "Current word medial punctuation:\r\n";
            this.theme.SetThemeForeColor(this.lblWordMedial, "text_normal");
            // 
            // txtWordMedial
            // 
            this.txtWordMedial.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanel1.SetColumnSpan(this.txtWordMedial, 2);
            this.txtWordMedial.Location = new System.Drawing.Point(171, 11);
            this.txtWordMedial.Name = "txtWordMedial";
            this.txtWordMedial.ReadOnly = true;
            this.txtWordMedial.Size = new System.Drawing.Size(175, 20);
            this.txtWordMedial.TabIndex = 5;
            this.theme.SetThemeForeColor(this.txtWordMedial, "text_normal");
            this.toolTip1.SetToolTip(this.txtWordMedial, "Non-alphabetic characters, such as hyphen and apostrophe,\r\nwhich are commonly used within words.");
            // 
            // helpBoxControl1
            // 
            this.helpBoxControl1.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.helpBoxControl1, 3);
            this.helpBoxControl1.Text = "Find words which may have become incorrectly joined together, split by punctuatio" +
    "n or separated by a space.";
            this.helpBoxControl1.Hidden = false;
            this.helpBoxControl1.Location = new System.Drawing.Point(2, 87);
            this.helpBoxControl1.Margin = new System.Windows.Forms.Padding(2);
            this.helpBoxControl1.Name = "helpBoxControl1";
            this.helpBoxControl1.Size = new System.Drawing.Size(361, 49);
            this.helpBoxControl1.TabIndex = 6;
            // 
            // SimilarJoinedWordsSetupForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(375, 167);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimilarJoinedWordsSetupForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Find Incorrectly Joined or Split Words";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #endregion

        /// <summary>
        /// Container that the ToolTip is created in; it is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.RadioButton rbtnHideCorrectSpelling;
        private System.Windows.Forms.RadioButton rbtnShowAll;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lblWordMedial;
        private System.Windows.Forms.TextBox txtWordMedial;

        private Paratext.Base.Help.HelpBoxControlProxy helpBoxControl1;
        private System.Windows.Forms.ToolTip toolTip1;
        private Paratext.Base.Themes.ThemeExtender theme;

    }
}
