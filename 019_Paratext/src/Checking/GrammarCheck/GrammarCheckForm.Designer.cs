namespace Paratext.Checking.GrammarCheck
{
	partial class GrammarCheckForm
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

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GrammarCheckForm));
			this.uiGo = new System.Windows.Forms.Button();
			this.uiNumClasses = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.helpBoxControl1 = new Paratext.Base.Help.HelpBoxControlProxy();
			this.label2 = new System.Windows.Forms.Label();
			this.uiNumSlots = new System.Windows.Forms.NumericUpDown();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			((System.ComponentModel.ISupportInitialize)(this.uiNumClasses)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.uiNumSlots)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// uiGo
			// 
			this.uiGo.Location = new System.Drawing.Point(12, 12);
			this.uiGo.Name = "uiGo";
			this.uiGo.Size = new System.Drawing.Size(75, 23);
			this.uiGo.TabIndex = 0;
			this.uiGo.Text = "Go";
			this.theme.SetThemeForeColor(this.uiGo, "text_normal");
			this.uiGo.UseVisualStyleBackColor = true;
			this.uiGo.Click += new System.EventHandler(this.uiGo_Click);
			// 
			// uiNumClasses
			// 
			this.uiNumClasses.Location = new System.Drawing.Point(113, 57);
			this.uiNumClasses.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
			this.uiNumClasses.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
			this.uiNumClasses.Name = "uiNumClasses";
			this.uiNumClasses.Size = new System.Drawing.Size(73, 20);
			this.uiNumClasses.TabIndex = 2;
			this.uiNumClasses.Value = new decimal(new int[] { 5, 0, 0, 0 });
			this.uiNumClasses.ValueChanged += new System.EventHandler(this.uiNumClasses_ValueChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 59);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(43, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "Classes";
			this.theme.SetThemeForeColor(this.label1, "text_normal");
			// 
			// helpBoxControl1
			// 
			this.helpBoxControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.helpBoxControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.helpBoxControl1.Text = resources.GetString("helpBoxControl1.HelpText");
			this.helpBoxControl1.Hidden = false;
			this.helpBoxControl1.Location = new System.Drawing.Point(11, 132);
			this.helpBoxControl1.Margin = new System.Windows.Forms.Padding(2);
			this.helpBoxControl1.Name = "helpBoxControl1";
			this.helpBoxControl1.Size = new System.Drawing.Size(512, 110);
			this.helpBoxControl1.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(9, 87);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(30, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "Slots";
			this.theme.SetThemeForeColor(this.label2, "text_normal");
			// 
			// uiNumSlots
			// 
			this.uiNumSlots.Location = new System.Drawing.Point(113, 85);
			this.uiNumSlots.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
			this.uiNumSlots.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
			this.uiNumSlots.Name = "uiNumSlots";
			this.uiNumSlots.Size = new System.Drawing.Size(73, 20);
			this.uiNumSlots.TabIndex = 5;
			this.uiNumSlots.Value = new decimal(new int[] { 3, 0, 0, 0 });
			this.uiNumSlots.ValueChanged += new System.EventHandler(this.uiNumClasses_ValueChanged);
			// 
			// GrammarCheckForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(534, 253);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.uiNumSlots);
			this.Controls.Add(this.helpBoxControl1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.uiNumClasses);
			this.Controls.Add(this.uiGo);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(550, 288);
			this.Name = "GrammarCheckForm";
			this.Text = "Grammar Check";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GrammarCheckForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.uiNumClasses)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.uiNumSlots)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button uiGo;
		private System.Windows.Forms.NumericUpDown uiNumClasses;
		private System.Windows.Forms.Label label1;
		private Paratext.Base.Help.HelpBoxControlProxy helpBoxControl1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown uiNumSlots;
		private Paratext.Base.Themes.ThemeExtender theme;
	}
}
