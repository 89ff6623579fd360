namespace Paratext.SourceLanguageTools
{
    public partial class dictionarysearch : System.Windows.Forms.Form
    {
        //Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components is object)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            OK_Button = new System.Windows.Forms.Button();
            Cancel_Button = new System.Windows.Forms.Button();
            txtDomain1 = new System.Windows.Forms.TextBox();
            btnLEX = new System.Windows.Forms.Button();
            btnCON = new System.Windows.Forms.Button();
            txtDomain2 = new System.Windows.Forms.TextBox();
            TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            lblLEX = new System.Windows.Forms.Label();
            lblCON = new System.Windows.Forms.Label();
            TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            cmbLanguage = new System.Windows.Forms.ComboBox();
            cmbField = new System.Windows.Forms.ComboBox();
            lblLanguageField = new System.Windows.Forms.Label();
            lblString = new System.Windows.Forms.Label();
            txtString = new Paratext.Base.ScriptureEditor.HtmlScrTextBox();
            theme = new Paratext.Base.Themes.ThemeExtender();
            TableLayoutPanel.SuspendLayout();
            TableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)txtString).BeginInit();
            ((System.ComponentModel.ISupportInitialize)theme).BeginInit();
            SuspendLayout();
            // 
            // OK_Button
            // 
            OK_Button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            OK_Button.Location = new System.Drawing.Point(407, 90);
            OK_Button.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            OK_Button.Name = "OK_Button";
            OK_Button.Size = new System.Drawing.Size(64, 23);
            OK_Button.TabIndex = 8;
            OK_Button.Text = "OK";
            theme.SetThemeForeColor(OK_Button, "text_normal");
            OK_Button.Click += new System.EventHandler(OK_Button_Click);
            // 
            // Cancel_Button
            // 
            Cancel_Button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Cancel_Button.Location = new System.Drawing.Point(407, 61);
            Cancel_Button.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            Cancel_Button.Name = "Cancel_Button";
            Cancel_Button.Size = new System.Drawing.Size(64, 23);
            Cancel_Button.TabIndex = 7;
            Cancel_Button.Text = "Cancel";
            theme.SetThemeForeColor(Cancel_Button, "text_normal");
            Cancel_Button.Click += new System.EventHandler(Cancel_Button_Click);
            // 
            // txtDomain1
            // 
            txtDomain1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            txtDomain1.Location = new System.Drawing.Point(108, 3);
            txtDomain1.Name = "txtDomain1";
            txtDomain1.Size = new System.Drawing.Size(290, 20);
            txtDomain1.TabIndex = 0;
            theme.SetThemeForeColor(txtDomain1, "text_normal");
            // 
            // btnLEX
            // 
            btnLEX.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            btnLEX.Location = new System.Drawing.Point(407, 3);
            btnLEX.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            btnLEX.Name = "btnLEX";
            btnLEX.Size = new System.Drawing.Size(64, 23);
            btnLEX.TabIndex = 1;
            btnLEX.Text = "&Select";
            theme.SetThemeForeColor(btnLEX, "text_normal");
            btnLEX.UseVisualStyleBackColor = true;
            btnLEX.Click += new System.EventHandler(btnLEX_Click);
            // 
            // btnCON
            // 
            btnCON.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            btnCON.Location = new System.Drawing.Point(407, 32);
            btnCON.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            btnCON.Name = "btnCON";
            btnCON.Size = new System.Drawing.Size(64, 23);
            btnCON.TabIndex = 3;
            btnCON.Text = "Se&lect";
            theme.SetThemeForeColor(btnCON, "text_normal");
            btnCON.UseVisualStyleBackColor = true;
            btnCON.Click += new System.EventHandler(btnCON_Click);
            // 
            // txtDomain2
            // 
            txtDomain2.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            txtDomain2.Location = new System.Drawing.Point(108, 32);
            txtDomain2.Name = "txtDomain2";
            txtDomain2.Size = new System.Drawing.Size(290, 20);
            txtDomain2.TabIndex = 2;
            theme.SetThemeForeColor(txtDomain2, "text_normal");
            // 
            // TableLayoutPanel
            // 
            TableLayoutPanel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            TableLayoutPanel.ColumnCount = 3;
            TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 105.0f));
            TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0f));
            TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 73.0f));
            TableLayoutPanel.Controls.Add(txtDomain2, 1, 1);
            TableLayoutPanel.Controls.Add(Cancel_Button, 2, 2);
            TableLayoutPanel.Controls.Add(txtDomain1, 1, 0);
            TableLayoutPanel.Controls.Add(lblLEX, 0, 0);
            TableLayoutPanel.Controls.Add(btnLEX, 2, 0);
            TableLayoutPanel.Controls.Add(btnCON, 2, 1);
            TableLayoutPanel.Controls.Add(lblCON, 0, 1);
            TableLayoutPanel.Controls.Add(TableLayoutPanel2, 1, 2);
            TableLayoutPanel.Controls.Add(lblLanguageField, 0, 2);
            TableLayoutPanel.Controls.Add(lblString, 0, 3);
            TableLayoutPanel.Controls.Add(OK_Button, 2, 3);
            TableLayoutPanel.Controls.Add(txtString, 1, 3);
            TableLayoutPanel.Location = new System.Drawing.Point(12, 12);
            TableLayoutPanel.Name = "TableLayoutPanel";
            TableLayoutPanel.RowCount = 4;
            TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            TableLayoutPanel.Size = new System.Drawing.Size(474, 123);
            TableLayoutPanel.TabIndex = 4;
            theme.SetThemeForeColor(TableLayoutPanel, "text_normal");
            // 
            // lblLEX
            // 
            lblLEX.AutoSize = true;
            lblLEX.Location = new System.Drawing.Point(3, 0);
            lblLEX.Name = "lblLEX";
            lblLEX.Size = new System.Drawing.Size(59, 13);
            lblLEX.TabIndex = 3;
            lblLEX.Text = "Domain #1";
            theme.SetThemeForeColor(lblLEX, "text_normal");
            // 
            // lblCON
            // 
            lblCON.AutoSize = true;
            lblCON.Location = new System.Drawing.Point(3, 29);
            lblCON.Name = "lblCON";
            lblCON.Size = new System.Drawing.Size(59, 13);
            lblCON.TabIndex = 4;
            lblCON.Text = "Domain #2";
            theme.SetThemeForeColor(lblCON, "text_normal");
            // 
            // TableLayoutPanel2
            // 
            TableLayoutPanel2.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            TableLayoutPanel2.ColumnCount = 2;
            TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40.0f));
            TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60.0f));
            TableLayoutPanel2.Controls.Add(cmbLanguage, 0, 0);
            TableLayoutPanel2.Controls.Add(cmbField, 1, 0);
            TableLayoutPanel2.Location = new System.Drawing.Point(107, 60);
            TableLayoutPanel2.Margin = new System.Windows.Forms.Padding(2);
            TableLayoutPanel2.Name = "TableLayoutPanel2";
            TableLayoutPanel2.RowCount = 1;
            TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25.0f));
            TableLayoutPanel2.Size = new System.Drawing.Size(292, 25);
            TableLayoutPanel2.TabIndex = 8;
            theme.SetThemeForeColor(TableLayoutPanel2, "text_normal");
            // 
            // cmbLanguage
            // 
            cmbLanguage.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            cmbLanguage.FormattingEnabled = true;
            cmbLanguage.Location = new System.Drawing.Point(0, 0);
            cmbLanguage.Margin = new System.Windows.Forms.Padding(0);
            cmbLanguage.Name = "cmbLanguage";
            cmbLanguage.Size = new System.Drawing.Size(116, 21);
            cmbLanguage.TabIndex = 4;
            theme.SetThemeForeColor(cmbLanguage, "text_normal");
            cmbLanguage.SelectedIndexChanged += new System.EventHandler(cmbLanguage_SelectedIndexChanged);
            // 
            // cmbField
            // 
            cmbField.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            cmbField.FormattingEnabled = true;
            cmbField.Location = new System.Drawing.Point(116, 0);
            cmbField.Margin = new System.Windows.Forms.Padding(0);
            cmbField.Name = "cmbField";
            cmbField.Size = new System.Drawing.Size(176, 21);
            cmbField.TabIndex = 5;
            theme.SetThemeForeColor(cmbField, "text_normal");
            cmbField.SelectedIndexChanged += new System.EventHandler(cmbField_SelectedIndexChanged);
            // 
            // lblLanguageField
            // 
            lblLanguageField.AutoSize = true;
            lblLanguageField.Location = new System.Drawing.Point(3, 58);
            lblLanguageField.Name = "lblLanguageField";
            lblLanguageField.Size = new System.Drawing.Size(88, 13);
            lblLanguageField.TabIndex = 5;
            lblLanguageField.Text = "Language / Field";
            theme.SetThemeForeColor(lblLanguageField, "text_normal");
            // 
            // lblString
            // 
            lblString.AutoSize = true;
            lblString.Location = new System.Drawing.Point(3, 87);
            lblString.Name = "lblString";
            lblString.Size = new System.Drawing.Size(71, 13);
            lblString.TabIndex = 9;
            lblString.Text = "Search String";
            theme.SetThemeForeColor(lblString, "text_normal");
            // 
            // txtString
            // 
            txtString.AcceptsReturn = false;
            txtString.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            txtString.FontFeatures = null;
            txtString.IsTextWrapped = true;
            txtString.Location = new System.Drawing.Point(107, 89);
            txtString.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            txtString.MaxLength = int.MaxValue;
            txtString.Multiline = false;
            txtString.Name = "txtString";
            txtString.ReadOnly = false;
            txtString.ScrollBars = System.Windows.Forms.ScrollBars.None;
            txtString.SelectionLength = 0;
            txtString.SelectionStart = 0;
            txtString.Size = new System.Drawing.Size(292, 18);
            txtString.TabIndex = 6;
            theme.SetThemeForeColor(txtString, "text_normal");
            txtString.Title = null;
            // 
            // dictionarysearch
            // 
            AcceptButton = OK_Button;
            AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            CancelButton = Cancel_Button;
            ClientSize = new System.Drawing.Size(498, 147);
            Controls.Add(TableLayoutPanel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "dictionarysearch";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Search Dictionary";
            TableLayoutPanel.ResumeLayout(false);
            TableLayoutPanel.PerformLayout();
            TableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)txtString).EndInit();
            ((System.ComponentModel.ISupportInitialize)theme).EndInit();
            ResumeLayout(false);
        }

        internal System.Windows.Forms.Button OK_Button;
        internal System.Windows.Forms.Button Cancel_Button;
        internal System.Windows.Forms.TextBox txtDomain1;
        internal System.Windows.Forms.Button btnLEX;
        internal System.Windows.Forms.Button btnCON;
        internal System.Windows.Forms.TextBox txtDomain2;
        internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel;
        internal System.Windows.Forms.Label lblLEX;
        internal System.Windows.Forms.Label lblCON;
        internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel2;
        internal System.Windows.Forms.ComboBox cmbLanguage;
        internal System.Windows.Forms.ComboBox cmbField;
        internal System.Windows.Forms.Label lblLanguageField;
        internal System.Windows.Forms.Label lblString;
        internal Paratext.Base.ScriptureEditor.HtmlScrTextBox txtString;
        private Base.Themes.ThemeExtender theme;
    }
}
