/*
 * Shows a modal dialog in which the user picks one installed lexicon plugin, or None, for a
 * project's associated lexical project. The public constructor adds one radio button per plugin
 * reported by LexiconPluginManager.Default. It pre-checks the button whose ID matches the
 * project's current valid association. When OK is clicked, the checked plugin is asked to choose a
 * project, and the result is exposed through ChosenProject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Linguistics
{
	/// <summary>
	/// This simple form lets the user choose a linguistic lexicon to associate with the project.
	/// </summary>
	public class ChooseLexicalProviderForm : Form
	{
		#region Member Variables

		/// <summary>
		/// Holds only the plugin buttons, not rdoNone, so the OK handler can find the checked
		/// plugin and read its ID from Tag.
		/// </summary>
		private readonly List<RadioButton> radioButtons;
		private IContainer components;
		private RadioButton rdoNone;
		private Button btnOk;
		private Button btnCancel;
		private FlowLayoutPanel lexiconTypePanel;
		private FlowLayoutPanel flowLayoutPanel2;
		private ThemeExtender theme;

		#endregion

		#region Constructor

		private ChooseLexicalProviderForm()
		{
			InitializeComponent();

			radioButtons = new List<RadioButton>();
		}

		/// <summary>Initializes an instance of the <see cref="ChooseLexicalProviderForm"/> class.</summary>
		/// <param name="settings">The project settings.</param>
		public ChooseLexicalProviderForm(ProjectSettings settings) : this()
		{
			AssociatedLexicalProject current = settings.AssociatedLexicalProject;

			// None starts checked only when the project has no valid association; otherwise the
			// matching plugin button below is checked.
			rdoNone.Checked = !current.IsValid;

			// rdoNone keeps tab index 0, so plugin buttons are numbered from 1 and the OK and
			// Cancel buttons follow the last plugin.
			int tabIndex = 1;
			foreach (LexiconPluginInfo info in LexiconPluginManager.Default.LexiconPluginInfos)
			{
				RadioButton rdo = new RadioButton
				{
					Text = info.DisplayName,
					Tag = info.ID,
					Checked = current.IsValid && current.ApplicationType == info.ID,
					AutoSize = true,
					TabStop = true,
					TabIndex = tabIndex++
				};
				lexiconTypePanel.Controls.Add(rdo);
				radioButtons.Add(rdo);
				if (rdo.Checked)
					rdo.Select();
			}

			// Make sure the Buttons are tabbed through last.
			btnOk.TabIndex = tabIndex++;
			btnCancel.TabIndex = tabIndex;
		}

		#endregion

		#region Public Properties

		/// <summary>Gets the associated lexical project chosen by the user or <c>null</c>.</summary>
		/// <value>The chosen project.</value>
		public AssociatedLexicalProject ChosenProject { get; private set; }

		#endregion

		#region Event Handlers

		private void btnOk_Click(object sender, EventArgs e)
		{
			if(rdoNone.Checked)
			{
				ChosenProject = null;
				return;
			}

			foreach (RadioButton radioButton in radioButtons)
			{
				if(!radioButton.Checked)
					continue;
				
				string plugTypeID = (string)radioButton.Tag;
				var lexicon = LexiconPluginManager.Default.GetLexiconPluginV2(plugTypeID);
				// The plugin shows its own project chooser. ChosenProject is set only when that
				// chooser succeeds, and the OK button's DialogResult then closes the dialog with
				// OK.
				if (lexicon.ChooseLexicalProject(out var projectId))
				{
					ChosenProject = new AssociatedLexicalProject(plugTypeID, projectId);
					return;
				}
				// Overriding the OK button's result makes the dialog close as cancelled when the
				// plugin's chooser is declined.
				DialogResult = DialogResult.Cancel;
				return;
			}
		}

		#endregion

		#region Designer

		/// <summary>Clean up any resources being used.</summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			rdoNone = new RadioButton();
			btnOk = new Button();
			btnCancel = new Button();
			lexiconTypePanel = new FlowLayoutPanel();
			flowLayoutPanel2 = new FlowLayoutPanel();
			theme = new ThemeExtender();
			lexiconTypePanel.SuspendLayout();
			flowLayoutPanel2.SuspendLayout();
			((ISupportInitialize)theme).BeginInit();
			SuspendLayout();

			// rdoNone
			rdoNone.AutoSize = true;
			rdoNone.Location = new Point(6, 6);
			rdoNone.Name = "rdoNone";
			rdoNone.Size = new Size(51, 17);
			rdoNone.TabIndex = 0;
			rdoNone.TabStop = true;
			rdoNone.Text = "&None";
			theme.SetThemeForeColor(rdoNone, "text_normal");
			rdoNone.UseVisualStyleBackColor = true;

			// btnOk
			btnOk.Anchor = AnchorStyles.None;
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Location = new Point(107, 3);
			btnOk.Name = "btnOk";
			btnOk.Size = new Size(75, 23);
			btnOk.TabIndex = 3;
			btnOk.Text = "OK";
			theme.SetThemeForeColor(btnOk, "text_normal");
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += btnOk_Click;

			// btnCancel
			btnCancel.Anchor = AnchorStyles.None;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(188, 3);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 4;
			btnCancel.Text = "Cancel";
			theme.SetThemeForeColor(btnCancel, "text_normal");
			btnCancel.UseVisualStyleBackColor = true;

			// lexiconTypePanel
			lexiconTypePanel.Controls.Add(rdoNone);
			lexiconTypePanel.Dock = DockStyle.Fill;
			lexiconTypePanel.FlowDirection = FlowDirection.TopDown;
			lexiconTypePanel.Location = new Point(0, 0);
			lexiconTypePanel.Name = "lexiconTypePanel";
			lexiconTypePanel.Padding = new Padding(3);
			lexiconTypePanel.Size = new Size(266, 120);
			lexiconTypePanel.TabIndex = 0;
			theme.SetThemeForeColor(lexiconTypePanel, "text_normal");

			// flowLayoutPanel2
			flowLayoutPanel2.Controls.Add(btnCancel);
			flowLayoutPanel2.Controls.Add(btnOk);
			flowLayoutPanel2.Dock = DockStyle.Bottom;
			flowLayoutPanel2.FlowDirection = FlowDirection.RightToLeft;
			flowLayoutPanel2.Location = new Point(0, 86);
			flowLayoutPanel2.Name = "flowLayoutPanel2";
			flowLayoutPanel2.Size = new Size(266, 34);
			flowLayoutPanel2.TabIndex = 1;
			theme.SetThemeForeColor(flowLayoutPanel2, "text_normal");

			// ChooseLexicalProviderForm
			AcceptButton = btnOk;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			CancelButton = btnCancel;
			ClientSize = new Size(266, 120);
			Controls.Add(flowLayoutPanel2);
			Controls.Add(lexiconTypePanel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ChooseLexicalProviderForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Choose Associated Lexical Project";
			lexiconTypePanel.ResumeLayout(false);
			lexiconTypePanel.PerformLayout();
			flowLayoutPanel2.ResumeLayout(false);
			((ISupportInitialize)theme).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
