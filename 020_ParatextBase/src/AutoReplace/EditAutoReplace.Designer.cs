using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.Themes;

namespace Paratext.Base.AutoReplace
{
    partial class EditAutoReplace
    {
        private IContainer components;
        private TextBox txtReplaceVal;
        private Button btnRestoreDefault;
        private Button btnCancel;
        private Button btnOk;
        private ErrorProvider errorProvider1;
        private ThemeExtender theme;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            txtReplaceVal = new TextBox();
            btnRestoreDefault = new Button();
            btnCancel = new Button();
            btnOk = new Button();
            errorProvider1 = new ErrorProvider(components);
            theme = new ThemeExtender();
            ((ISupportInitialize)errorProvider1).BeginInit();
            ((ISupportInitialize)theme).BeginInit();
            SuspendLayout();
            // 
            // txtReplaceVal
            // 
            txtReplaceVal.Location = new Point(13, 13);
            txtReplaceVal.Name = "txtReplaceVal";
            txtReplaceVal.Size = new Size(257, 20);
            txtReplaceVal.TabIndex = 0;
            theme.SetThemeForeColor(txtReplaceVal, "text_normal");
            txtReplaceVal.TextChanged += txtReplaceVal_TextChanged;
            // 
            // btnRestoreDefault
            // 
            btnRestoreDefault.Location = new Point(13, 56);
            btnRestoreDefault.Name = "btnRestoreDefault";
            btnRestoreDefault.Size = new Size(100, 23);
            btnRestoreDefault.TabIndex = 1;
            btnRestoreDefault.Text = "Restore default";
            theme.SetThemeForeColor(btnRestoreDefault, "text_normal");
            btnRestoreDefault.UseVisualStyleBackColor = true;
            btnRestoreDefault.Click += btnRestoreDefault_Click;
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(238, 55);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            theme.SetThemeForeColor(btnCancel, "text_normal");
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOk
            // 
            btnOk.Location = new Point(157, 55);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 23);
            btnOk.TabIndex = 3;
            btnOk.Text = "OK";
            theme.SetThemeForeColor(btnOk, "text_normal");
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // EditAutoReplace
            // 
            AcceptButton = btnOk;
            ClientSize = new Size(335, 125);
            ControlBox = false;
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            Controls.Add(btnRestoreDefault);
            Controls.Add(txtReplaceVal);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximumSize = new Size(335, 125);
            Name = "EditAutoReplace";
            StartPosition = FormStartPosition.Manual;
            Text = "Edit autoReplace";
            ((ISupportInitialize)errorProvider1).EndInit();
            ((ISupportInitialize)theme).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
