namespace ConcordanceTool.CutStrings
{
	partial class ManualCutControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ManualCutControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.DoubleBuffered = true;
			this.Name = "ManualCutControl";
			this.Size = new System.Drawing.Size(583, 256);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ManualCutControl_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ManualCutControl_MouseMove);
			this.Resize += new System.EventHandler(this.ManualCutControl_Resize);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ManualCutControl_Paint);
			this.MouseLeave += new System.EventHandler(this.ManualCutControl_MouseLeave);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
