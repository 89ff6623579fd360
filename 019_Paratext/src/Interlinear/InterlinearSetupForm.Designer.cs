namespace Paratext.Interlinear
{
	partial class InterlinearSetupForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblModel = new System.Windows.Forms.Label();
			this.cmbModel = new Paratext.Base.ScrTextComboBox();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.txtLanguage = new System.Windows.Forms.TextBox();
			this.chkRelatedLanguages = new System.Windows.Forms.CheckBox();
			this.lblExport = new System.Windows.Forms.Label();
			this.cmbExport = new Paratext.Base.ScrTextComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.lblModel, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.cmbModel, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblLanguage, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.txtLanguage, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.chkRelatedLanguages, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblExport, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.cmbExport, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.btnOK, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 4);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			// 
			// lblModel
			// 
			this.lblModel.AutoSize = true;
			this.lblModel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblModel.Name = "lblModel";
			this.lblModel.Text = "Model text:";
			// 
			// cmbModel
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.cmbModel, 2);
			this.cmbModel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmbModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbModel.Name = "cmbModel";
			this.cmbModel.SelectedIndexChanged += new System.EventHandler(this.cmbModel_SelectedIndexChanged);
			// 
			// lblLanguage
			// 
			this.lblLanguage.AutoSize = true;
			this.lblLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Text = "Gloss language:";
			// 
			// txtLanguage
			// 
			this.txtLanguage.Name = "txtLanguage";
			// 
			// chkRelatedLanguages
			// 
			this.chkRelatedLanguages.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.chkRelatedLanguages, 2);
			this.chkRelatedLanguages.Name = "chkRelatedLanguages";
			this.chkRelatedLanguages.Text = "Guess glosses from related languages";
			// 
			// lblExport
			// 
			this.lblExport.AutoSize = true;
			this.lblExport.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblExport.Name = "lblExport";
			this.lblExport.Text = "Output glosses to:";
			// 
			// cmbExport
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.cmbExport, 2);
			this.cmbExport.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmbExport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbExport.Name = "cmbExport";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Text = "Cancel";
			// 
			// InterlinearSetupForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(420, 170);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InterlinearSetupForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Interlinearizer setup:";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label lblModel;
		private Paratext.Base.ScrTextComboBox cmbModel;
		private System.Windows.Forms.Label lblLanguage;
		private System.Windows.Forms.TextBox txtLanguage;
		private System.Windows.Forms.CheckBox chkRelatedLanguages;
		private System.Windows.Forms.Label lblExport;
		private Paratext.Base.ScrTextComboBox cmbExport;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
	}
}
