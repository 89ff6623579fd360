namespace Paratext.Checking
{
	partial class InventoryForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				filterAdapter?.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.listItems = new System.Windows.Forms.ListView();
			this.colItem = new System.Windows.Forms.ColumnHeader();
			this.colStatus = new System.Windows.Forms.ColumnHeader();
			this.colCount = new System.Windows.Forms.ColumnHeader();
			this.listOccurrences = new System.Windows.Forms.ListView();
			this.colReference = new System.Windows.Forms.ColumnHeader();
			this.colText = new System.Windows.Forms.ColumnHeader();
			this.buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.btnValid = new System.Windows.Forms.Button();
			this.btnInvalid = new System.Windows.Forms.Button();
			this.btnUnknown = new System.Windows.Forms.Button();
			this.btnUndo = new System.Windows.Forms.Button();
			this.btnRedo = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.cbTextType = new System.Windows.Forms.ComboBox();
			this.btnHelp = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// splitContainer
			//
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer.Panel1.Controls.Add(this.listItems);
			this.splitContainer.Panel2.Controls.Add(this.listOccurrences);
			this.splitContainer.Size = new System.Drawing.Size(600, 420);
			this.splitContainer.SplitterDistance = 220;
			//
			// listItems
			//
			this.listItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colItem, this.colStatus, this.colCount });
			this.listItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listItems.FullRowSelect = true;
			this.listItems.HideSelection = false;
			this.listItems.Name = "listItems";
			this.listItems.View = System.Windows.Forms.View.Details;
			this.listItems.SelectedIndexChanged += new System.EventHandler(this.listItems_SelectedIndexChanged);
			this.colItem.Text = "Item";
			this.colItem.Width = 200;
			this.colStatus.Text = "Status";
			this.colStatus.Width = 100;
			this.colCount.Text = "Count";
			this.colCount.Width = 80;
			//
			// listOccurrences
			//
			this.listOccurrences.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colReference, this.colText });
			this.listOccurrences.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listOccurrences.FullRowSelect = true;
			this.listOccurrences.MultiSelect = false;
			this.listOccurrences.Name = "listOccurrences";
			this.listOccurrences.View = System.Windows.Forms.View.Details;
			this.listOccurrences.DoubleClick += new System.EventHandler(this.listOccurrences_DoubleClick);
			this.colReference.Text = "Reference";
			this.colReference.Width = 100;
			this.colText.Text = "Text";
			this.colText.Width = 460;
			//
			// buttonPanel
			//
			this.buttonPanel.AutoSize = true;
			this.buttonPanel.Controls.Add(this.btnValid);
			this.buttonPanel.Controls.Add(this.btnInvalid);
			this.buttonPanel.Controls.Add(this.btnUnknown);
			this.buttonPanel.Controls.Add(this.btnUndo);
			this.buttonPanel.Controls.Add(this.btnRedo);
			this.buttonPanel.Controls.Add(this.btnRefresh);
			this.buttonPanel.Controls.Add(this.cbTextType);
			this.buttonPanel.Controls.Add(this.btnHelp);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Name = "buttonPanel";
			this.btnValid.Name = "btnValid";
			this.btnValid.Text = "&Valid";
			this.btnValid.Click += new System.EventHandler(this.btnValid_Click);
			this.btnInvalid.Name = "btnInvalid";
			this.btnInvalid.Text = "&Invalid";
			this.btnInvalid.Click += new System.EventHandler(this.btnInvalid_Click);
			this.btnUnknown.Name = "btnUnknown";
			this.btnUnknown.Text = "&Clear";
			this.btnUnknown.Click += new System.EventHandler(this.btnUnknown_Click);
			this.btnUndo.Name = "btnUndo";
			this.btnUndo.Text = "&Undo";
			this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
			this.btnRedo.Name = "btnRedo";
			this.btnRedo.Text = "&Redo";
			this.btnRedo.Click += new System.EventHandler(this.btnRedo_Click);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Text = "R&efresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			this.cbTextType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTextType.Name = "cbTextType";
			this.cbTextType.Width = 140;
			this.cbTextType.SelectionChangeCommitted += new System.EventHandler(this.cbTextType_SelectionChangeCommitted);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			//
			// InventoryForm
			//
			this.ClientSize = new System.Drawing.Size(600, 460);
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.buttonPanel);
			this.Name = "InventoryForm";
			this.Text = "Inventory";
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.ListView listItems;
		private System.Windows.Forms.ColumnHeader colItem;
		private System.Windows.Forms.ColumnHeader colStatus;
		private System.Windows.Forms.ColumnHeader colCount;
		private System.Windows.Forms.ListView listOccurrences;
		private System.Windows.Forms.ColumnHeader colReference;
		private System.Windows.Forms.ColumnHeader colText;
		private System.Windows.Forms.FlowLayoutPanel buttonPanel;
		private System.Windows.Forms.Button btnValid;
		private System.Windows.Forms.Button btnInvalid;
		private System.Windows.Forms.Button btnUnknown;
		private System.Windows.Forms.Button btnUndo;
		private System.Windows.Forms.Button btnRedo;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.ComboBox cbTextType;
		private System.Windows.Forms.Button btnHelp;
	}
}
