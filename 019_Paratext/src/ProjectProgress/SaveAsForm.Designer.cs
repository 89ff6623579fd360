namespace Paratext.ProjectProgress
{
    partial class SaveAsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.rdoNewVersion = new System.Windows.Forms.RadioButton();
            this.rdoReplace = new System.Windows.Forms.RadioButton();
            this.rdoNewPlan = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtbxPlanName = new System.Windows.Forms.TextBox();
            this.txtbxVersionNum = new System.Windows.Forms.TextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.rdoNewVersion, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.rdoReplace, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.rdoNewPlan, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.btnOk, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.txtbxPlanName, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.txtbxVersionNum, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(372, 127);
            this.tableLayoutPanel1.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.label1, 3);
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(366, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "A plan with this name already exists. Do you want to:";
            this.theme.SetThemeForeColor(this.label1, "text_normal");
            // 
            // rdoNewVersion
            // 
            this.rdoNewVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.rdoNewVersion.AutoSize = true;
            this.rdoNewVersion.Checked = true;
            this.rdoNewVersion.Location = new System.Drawing.Point(3, 23);
            this.rdoNewVersion.Name = "rdoNewVersion";
            this.rdoNewVersion.Size = new System.Drawing.Size(170, 17);
            this.rdoNewVersion.TabIndex = 1;
            this.rdoNewVersion.TabStop = true;
            this.rdoNewVersion.Text = "Save with new version number";
            this.theme.SetThemeForeColor(this.rdoNewVersion, "text_normal");
            this.rdoNewVersion.UseVisualStyleBackColor = true;
            this.rdoNewVersion.CheckedChanged += new System.EventHandler(this.rdoButton_CheckedChanged);
            // 
            // rdoReplace
            // 
            this.rdoReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.rdoReplace.AutoSize = true;
            this.rdoReplace.Location = new System.Drawing.Point(3, 48);
            this.rdoReplace.Name = "rdoReplace";
            this.rdoReplace.Size = new System.Drawing.Size(170, 17);
            this.rdoReplace.TabIndex = 2;
            this.rdoReplace.Text = "Replace existing plan";
            this.theme.SetThemeForeColor(this.rdoReplace, "text_normal");
            this.rdoReplace.UseVisualStyleBackColor = true;
            this.rdoReplace.CheckedChanged += new System.EventHandler(this.rdoButton_CheckedChanged);
            // 
            // rdoNewPlan
            // 
            this.rdoNewPlan.AutoSize = true;
            this.rdoNewPlan.Location = new System.Drawing.Point(3, 71);
            this.rdoNewPlan.Name = "rdoNewPlan";
            this.rdoNewPlan.Size = new System.Drawing.Size(110, 17);
            this.rdoNewPlan.TabIndex = 3;
            this.rdoNewPlan.Text = "Save as new plan";
            this.theme.SetThemeForeColor(this.rdoNewPlan, "text_normal");
            this.rdoNewPlan.UseVisualStyleBackColor = true;
            this.rdoNewPlan.CheckedChanged += new System.EventHandler(this.rdoButton_CheckedChanged);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(213, 97);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.theme.SetThemeForeColor(this.btnOk, "text_normal");
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(294, 97);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // txtbxPlanName
            // 
            this.txtbxPlanName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.txtbxPlanName, 2);
            this.errorProvider.SetIconAlignment(this.txtbxPlanName, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
            this.txtbxPlanName.Location = new System.Drawing.Point(179, 71);
            this.txtbxPlanName.MaxLength = 50;
            this.txtbxPlanName.Name = "txtbxPlanName";
            this.txtbxPlanName.Size = new System.Drawing.Size(190, 20);
            this.txtbxPlanName.TabIndex = 6;
            this.theme.SetThemeForeColor(this.txtbxPlanName, "text_normal");
            this.txtbxPlanName.TextChanged += new System.EventHandler(this.txtbxPlanName_TextChanged);
            // 
            // txtbxVersionNum
            // 
            this.txtbxVersionNum.Location = new System.Drawing.Point(179, 22);
            this.txtbxVersionNum.MaxLength = 7;
            this.txtbxVersionNum.Name = "txtbxVersionNum";
            this.txtbxVersionNum.Size = new System.Drawing.Size(50, 20);
            this.txtbxVersionNum.TabIndex = 7;
            this.theme.SetThemeForeColor(this.txtbxVersionNum, "text_normal");
            this.txtbxVersionNum.TextChanged += new System.EventHandler(this.txtbxVersionNum_TextChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // SaveAsForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(372, 127);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveAsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save as...";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rdoNewVersion;
        private System.Windows.Forms.RadioButton rdoReplace;
        private System.Windows.Forms.RadioButton rdoNewPlan;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TextBox txtbxPlanName;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.TextBox txtbxVersionNum;
        private Paratext.Base.Themes.ThemeExtender theme;
    }
}
