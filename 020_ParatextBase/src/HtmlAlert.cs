/*
 * Shows a modal, themed dialog whose body is formatted label spans and whose bottom row holds an
 * accept button and an optional cancel button. The static Show builds and disposes a private
 * instance on the UI thread. ShowInternal fills the controls and runs ShowDialog, and btn_Click
 * maps whichever button closed the form to the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes.HtmlUI;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Base
{
	/// <summary>
	/// View class for simple formatted text dialog boxes with some number of buttons at the bottom.
	/// </summary>
	public class HtmlAlert : Form
	{
		#region Constructor
		/// <summary>
		/// Private so callers go through Show, which disposes each instance with a using block.
		/// </summary>
		private HtmlAlert()
		{
			InitializeComponent();
			// Called after InitializeComponent, once the designer-created controls exist.
			ParatextLocalizer.Ctrl(this);
		} 
		#endregion

		#region Public methods
		/// <summary>
		/// Displays this dialog. Only works with buttons on a single row.
		/// </summary>
		public static AlertResult Show(IWin32Window owner,
			IEnumerable<ILabelSpan> spans, string acceptButtonText, string cancelButtonText,
			string caption = null, bool requireInternetAccessForLink = true,
			Action<string> linkClickHandler = null)
		{
			// Result if the dialog never reports OK; it is overwritten from inside the UI-thread
			// delegate.
			var retVal = AlertResult.Cancel;
			ProgressUtils.InvokeOnUIThread(() => {
				using (var dlg = new HtmlAlert())
				{
					retVal = dlg.ShowInternal(owner, spans, acceptButtonText, cancelButtonText,
						linkClickHandler, caption, requireInternetAccessForLink);
				}
			});
			return retVal;
		} 
		#endregion

		#region Private methods
		private void btn_Click(object sender, EventArgs e)
		{
			// Only btnOk yields OK; btnCancel, or any other sender, yields Cancel.
			DialogResult = sender == btnOk ? DialogResult.OK : DialogResult.Cancel;
			Close();
		}

		private AlertResult ShowInternal(IWin32Window owner, IEnumerable<ILabelSpan> spans,
			string acceptButtonText, string cancelButtonText, Action<string> linkClickHandler,
			string caption, bool requireInternetAccessForLink)
		{
			btnOk.Text = acceptButtonText;
			// A null or empty cancel text hides the cancel button and gives a single-button alert.
			if (string.IsNullOrEmpty(cancelButtonText))
				btnCancel.Visible = false;
			else
				btnCancel.Text = cancelButtonText;

			if (linkClickHandler != null)
			{
				// Attached to this instance's label only; each Show creates a new HtmlAlert, so
				// handlers do not pile up across calls.
				htmlFormattedLabel.LinkClicked += delegate(string target) {
					// When internet access is required but the status is not Enabled, an
					// explanatory alert is shown and the caller's handler is not invoked.
					if (requireInternetAccessForLink &&
						Data.InternetAccess.Status != Data.InternetUse.Enabled)
					{
						Alert.Show(this,
							Localizer.Str("HtmlAlert_1", "This action requires access to the internet, which is currently disabled in 'Paratext > Paratext settings'."));
						return;
					}
					linkClickHandler(target);
				};
			}
			htmlFormattedLabel.SetSpans(spans);
			// A null caption falls back to the localized product name; an empty string is kept as
			// given.
			Text = caption ?? Localizer.Str("HtmlAlert_2", "Paratext");

			// Closing through the title bar leaves DialogResult as Cancel, so only an OK click
			// maps to AlertResult.OK.
			return ShowDialog(owner) == DialogResult.OK ? AlertResult.OK : AlertResult.Cancel;
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private Themes.HtmlUI.HtmlFormattedLabel htmlFormattedLabel;
		/// <summary>
		/// Applies the named theme colors, such as text_normal, to the controls registered in
		/// InitializeComponent.
		/// </summary>
		private Themes.ThemeExtender theme;
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.htmlFormattedLabel = new Paratext.Base.Themes.HtmlUI.HtmlFormattedLabel();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.Controls.Add(this.btnCancel, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.btnOk, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.htmlFormattedLabel, 0, 0);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 2;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.Size = new System.Drawing.Size(359, 72);
			this.tableLayoutPanel.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel, "text_normal");
			// 
			// btnCancel
			// 
			this.btnCancel.AutoSize = true;
			this.btnCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnCancel.Location = new System.Drawing.Point(219, 46);
			this.btnCancel.MinimumSize = new System.Drawing.Size(75, 23);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(137, 23);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "#Replace! (don't localize)";
			this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btn_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnOk.AutoSize = true;
			this.btnOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnOk.Location = new System.Drawing.Point(76, 46);
			this.btnOk.MinimumSize = new System.Drawing.Size(75, 23);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(137, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "#Replace! (don't localize)";
			this.theme.SetThemeForeColor(this.btnOk, "text_normal");
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btn_Click);
			// 
			// htmlFormattedLabel
			// 
			this.htmlFormattedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.htmlFormattedLabel.AutoSize = true;
			this.htmlFormattedLabel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.htmlFormattedLabel.BackColorName = null;
			this.tableLayoutPanel.SetColumnSpan(this.htmlFormattedLabel, 2);
			this.htmlFormattedLabel.LabelPadding = new System.Windows.Forms.Padding(3);
			this.htmlFormattedLabel.LinkUnderlineColor = null;
			this.htmlFormattedLabel.Location = new System.Drawing.Point(3, 3);
			this.htmlFormattedLabel.Name = "htmlFormattedLabel";
			this.htmlFormattedLabel.Size = new System.Drawing.Size(353, 37);
			this.htmlFormattedLabel.TabIndex = 2;
			this.theme.SetThemeForeColor(this.htmlFormattedLabel, "text_normal");
			// 
			// HtmlAlert
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(359, 72);
			this.Controls.Add(this.tableLayoutPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 100);
			this.Name = "HtmlAlert";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Paratext";
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
