/*
 * Shows a fixed-size dialog in which the user picks Count or Extract mode and toggles sort,
 * unique, digit-combining, non-marker-text combining and reference options. The controls are
 * internal fields, so the calling code reads their Checked state after the dialog closes with OK.
 * Enter triggers OK through AcceptButton and Escape triggers Cancel through CancelButton. The
 * checkbox names match the scope variables that RegExMatchingEngine.StartRunCountExtract sets.
 */
using System;
using System.Windows.Forms;
using Paratext.Base.Themes;

namespace Paratext.RegExPal
{
	/// <summary>
	/// Summary description for FrmCountExtract.
	/// </summary>
	public class FrmCountExtract : Form
	{
		#region Control Events
		private void cmdOK_Click(object sender, EventArgs e)
		{
			// Setting DialogResult on a modal form closes it, and ShowDialog returns this value to
			// the caller.
			DialogResult = DialogResult.OK;
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public FrmCountExtract()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the designer container, which owns any components added to it, before the base
		/// form releases its controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkSort = new System.Windows.Forms.CheckBox();
			this.chkUnique = new System.Windows.Forms.CheckBox();
			this.chkCombineDigits = new System.Windows.Forms.CheckBox();
			this.chkCombineNonMarkerText = new System.Windows.Forms.CheckBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.rdoCount = new System.Windows.Forms.RadioButton();
			this.rdoExtract = new System.Windows.Forms.RadioButton();
			this.chkIncludeReferences = new System.Windows.Forms.CheckBox();
			this.theme = new ThemeExtender();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			//
			// chkSort
			//
			this.chkSort.AutoSize = true;
			this.chkSort.Location = new System.Drawing.Point(19, 49);
			this.chkSort.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkSort.Name = "chkSort";
			this.chkSort.Size = new System.Drawing.Size(51, 20);
			this.chkSort.TabIndex = 1;
			this.chkSort.Text = "Sort";
			this.theme.SetThemeForeColor(this.chkSort, "text_normal");
			this.chkSort.UseVisualStyleBackColor = true;
			//
			// chkUnique
			//
			this.chkUnique.AutoSize = true;
			this.chkUnique.Location = new System.Drawing.Point(19, 76);
			this.chkUnique.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkUnique.Name = "chkUnique";
			this.chkUnique.Size = new System.Drawing.Size(70, 20);
			this.chkUnique.TabIndex = 2;
			this.chkUnique.Text = "Unique";
			this.theme.SetThemeForeColor(this.chkUnique, "text_normal");
			this.chkUnique.UseVisualStyleBackColor = true;
			//
			// chkCombineDigits
			//
			this.chkCombineDigits.AutoSize = true;
			this.chkCombineDigits.Location = new System.Drawing.Point(19, 103);
			this.chkCombineDigits.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkCombineDigits.Name = "chkCombineDigits";
			this.chkCombineDigits.Size = new System.Drawing.Size(118, 20);
			this.chkCombineDigits.TabIndex = 3;
			this.chkCombineDigits.Text = "Combine Digits";
			this.theme.SetThemeForeColor(this.chkCombineDigits, "text_normal");
			this.chkCombineDigits.UseVisualStyleBackColor = true;
			//
			// chkCombineNonMarkerText
			//
			this.chkCombineNonMarkerText.AutoSize = true;
			this.chkCombineNonMarkerText.Location = new System.Drawing.Point(19, 130);
			this.chkCombineNonMarkerText.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkCombineNonMarkerText.Name = "chkCombineNonMarkerText";
			this.chkCombineNonMarkerText.Size = new System.Drawing.Size(184, 20);
			this.chkCombineNonMarkerText.TabIndex = 5;
			this.chkCombineNonMarkerText.Text = "Combine Non-Marker Text";
			this.theme.SetThemeForeColor(this.chkCombineNonMarkerText, "text_normal");
			this.chkCombineNonMarkerText.UseVisualStyleBackColor = true;
			//
			// cmdOK
			//
			this.cmdOK.Location = new System.Drawing.Point(84, 202);
			this.cmdOK.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(81, 28);
			this.cmdOK.TabIndex = 6;
			this.cmdOK.Text = "&OK";
			this.theme.SetThemeForeColor(this.cmdOK, "text_normal");
			this.cmdOK.UseVisualStyleBackColor = true;
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			//
			// cmdCancel
			//
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(175, 202);
			this.cmdCancel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(81, 28);
			this.cmdCancel.TabIndex = 7;
			this.cmdCancel.Text = "&Cancel";
			this.theme.SetThemeForeColor(this.cmdCancel, "text_normal");
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			//
			// rdoCount
			//
			this.rdoCount.AutoSize = true;
			this.rdoCount.Location = new System.Drawing.Point(19, 14);
			this.rdoCount.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.rdoCount.Name = "rdoCount";
			this.rdoCount.Size = new System.Drawing.Size(60, 20);
			this.rdoCount.TabIndex = 8;
			this.rdoCount.TabStop = true;
			this.rdoCount.Text = "Count";
			this.theme.SetThemeForeColor(this.rdoCount, "text_normal");
			this.rdoCount.UseVisualStyleBackColor = true;
			//
			// rdoExtract
			//
			this.rdoExtract.AutoSize = true;
			this.rdoExtract.Location = new System.Drawing.Point(96, 14);
			this.rdoExtract.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.rdoExtract.Name = "rdoExtract";
			this.rdoExtract.Size = new System.Drawing.Size(66, 20);
			this.rdoExtract.TabIndex = 9;
			this.rdoExtract.TabStop = true;
			this.rdoExtract.Text = "Extract";
			this.theme.SetThemeForeColor(this.rdoExtract, "text_normal");
			this.rdoExtract.UseVisualStyleBackColor = true;
			//
			// chkIncludeReferences
			//
			this.chkIncludeReferences.AutoSize = true;
			this.chkIncludeReferences.Location = new System.Drawing.Point(19, 158);
			this.chkIncludeReferences.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.chkIncludeReferences.Name = "chkIncludeReferences";
			this.chkIncludeReferences.Size = new System.Drawing.Size(143, 20);
			this.chkIncludeReferences.TabIndex = 10;
			this.chkIncludeReferences.Text = "Include References";
			this.theme.SetThemeForeColor(this.chkIncludeReferences, "text_normal");
			this.chkIncludeReferences.UseVisualStyleBackColor = true;
			//
			// FrmCountExtract
			//
			this.AcceptButton = this.cmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(263, 238);
			this.Controls.Add(this.chkIncludeReferences);
			this.Controls.Add(this.rdoExtract);
			this.Controls.Add(this.rdoCount);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.chkCombineNonMarkerText);
			this.Controls.Add(this.chkCombineDigits);
			this.Controls.Add(this.chkUnique);
			this.Controls.Add(this.chkSort);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.Name = "FrmCountExtract";
			this.Text = "Count/Extract";
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#region Control Fields
		/// <summary>
		/// Internal rather than private so the caller can read each control's Checked value after
		/// ShowDialog.
		/// </summary>
		internal System.Windows.Forms.CheckBox chkSort;
		internal System.Windows.Forms.CheckBox chkUnique;
		internal System.Windows.Forms.CheckBox chkCombineDigits;
		internal System.Windows.Forms.CheckBox chkCombineNonMarkerText;
		internal System.Windows.Forms.Button cmdOK;
		internal System.Windows.Forms.Button cmdCancel;
		internal System.Windows.Forms.RadioButton rdoCount;
		internal System.Windows.Forms.RadioButton rdoExtract;
		internal System.Windows.Forms.CheckBox chkIncludeReferences;
		private ThemeExtender theme;
		#endregion
	}
}
