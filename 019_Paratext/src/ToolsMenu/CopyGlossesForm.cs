/*
 * Copies glosses in one chosen language from one project's lexicon into another project's lexicon.
 * Any non-protected project can be a source; only editable projects where the user is an
 * administrator can be destinations. Picking a source fills the language list with that lexicon's
 * glossing languages, most used first. OK warns about mismatched project languages or a
 * destination that has glosses only in other languages, then adds each source lexeme whose type
 * and form are absent from the destination, keeping only glosses in the chosen language. The
 * lexicon is saved only if something was added, and the count is shown before the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.Data.Repository;

using PtxUtils;
using PtxUtils.Progress;

using Paratext.LexicalContracts;

namespace Paratext.ToolsMenu
{
	public class CopyGlossesForm : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblFromProject;
		private System.Windows.Forms.Label lblGlossLanguage;
		private System.Windows.Forms.Label lblToProject;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;
		private ScrTextComboBox scrTextComboBoxFrom;
		private ScrTextComboBox scrTextComboBoxTo;
		private ComboBox cmbLanguages;
		private Paratext.Base.Themes.ThemeExtender theme;

		public CopyGlossesForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			scrTextComboBoxFrom.LoadNonProtectedTexts();
			scrTextComboBoxTo.Load(
				scrText => scrText.Settings.Editable && scrText.Permissions.AmAdministrator);
			// Nothing is selected yet, so this leaves OK disabled until a source, destination and
			// language exist.
			EnableDisableButtons();
		}

		private void scrTextComboBoxFrom_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A null source empties the language list, which in turn disables OK.
			if (scrTextComboBoxFrom.ScrText != null)
			{
				Cursor = Cursors.WaitCursor;
				var glossingLanguages = GetGlossingLanguagesUsedInProject(scrTextComboBoxFrom.ScrText);
				cmbLanguages.Items.Clear();
				cmbLanguages.Items.AddRange(glossingLanguages);
				if (glossingLanguages.Length > 0)
					cmbLanguages.SelectedIndex = 0;
				Cursor = Cursors.Default;
			}
			else
				cmbLanguages.Items.Clear();
			EnableDisableButtons();
		}

		private void cmdOk_Click(object sender, EventArgs e)
		{
			// A language mismatch is only a warning; choosing anything other than OK aborts the
			// whole copy.
			if (scrTextComboBoxFrom.ScrText.Settings.LanguageID.Id != scrTextComboBoxTo.ScrText.Settings.LanguageID.Id)
			{
				string message = Localizer.Str(
					"CopyGlossesForm_1",
					"Language of {0} is {1} and language of {2} is {3}.\n\nContinue?");
				message = string.Format(message,
					scrTextComboBoxFrom.ScrText.Settings.FullName,
					scrTextComboBoxFrom.ScrText.Settings.LanguageID.DisplayId,
					scrTextComboBoxTo.ScrText.Settings.FullName,
					scrTextComboBoxTo.ScrText.Settings.LanguageID.DisplayId);
				var ans = Alert.Show(message, Localizer.Str("CopyGlossesForm_2", "Paratext"),
					AlertButtons.OkCancel, AlertLevel.Warning);
				if (ans != AlertResult.OK)
					return;
			}
			var existingLanguages = GetGlossingLanguagesUsedInProject(scrTextComboBoxTo.ScrText);
			// An empty destination lexicon skips this warning, since any language is then
			// acceptable.
			if (existingLanguages.Length > 0 && !(existingLanguages.Contains(cmbLanguages.Text)))
			{
				string message = Localizer.Str(
					"CopyGlossesForm_3",
					"Project {0} currently has glosses for other languages ({1}), but not the selected language. Continue?");
				message = string.Format(message,
					scrTextComboBoxTo.ScrText.Settings.FullName,
					String.Join(", ", existingLanguages));
				var ans = Alert.Show(message, Localizer.Str("CopyGlossesForm_4", "Paratext"),
					AlertButtons.OkCancel, AlertLevel.Warning);
				if (ans != AlertResult.OK)
					return;
			}

			Cursor = Cursors.WaitCursor;
			// Keys are "Type:Form", so a source lexeme with the same type and form as a
			// destination one is skipped entirely, even if it lacks glosses in the chosen
			// language.
			var existingLexemes = new HashSet<string>();
			var toLexicon = LexiconManager.GetFileLexicon(scrTextComboBoxTo.ScrText);
			foreach (var lexeme in toLexicon.Lexemes)
			{
				var key = lexeme.Type.ToString() + ':' + lexeme.LexicalForm;
				existingLexemes.Add(key);
			}
			
			int entriesCopied = 0;
			var fromLexicon = LexiconManager.GetFileLexicon(scrTextComboBoxFrom.ScrText);
			foreach (var lexeme in fromLexicon.Lexemes)
			{
				var key = lexeme.Type.ToString() + ':' + lexeme.LexicalForm;
				if (!existingLexemes.Contains(key))
				{
					// Created lazily on the first matching gloss, so source lexemes with no gloss
					// in the chosen language add nothing; entriesCopied counts lexemes, not
					// glosses.
					Lexeme newLexeme = null;
					foreach (var existingSense in lexeme.Senses)
					{
						// One new sense per source sense that has a matching gloss, so sense
						// grouping is kept while senses without one are dropped.
						LexiconSense newSense = null;
						foreach (var gloss in existingSense.Glosses)
						{
							if (gloss.Language == cmbLanguages.Text)
							{
								if (newLexeme == null)
								{
									newLexeme = toLexicon.CreateLexeme(
										lexeme.Type, lexeme.LexicalForm);
									toLexicon.AddLexeme(newLexeme);
									++entriesCopied;
								}

								if (newSense == null)
									newSense = newLexeme.AddSense();
								newSense.AddGloss(gloss.Language, gloss.Text);
							}
						}
					}
				}
			}
			
			// With zero entries copied the lexicon file is left untouched, though the result
			// message still reports 0.
			if (entriesCopied > 0)
				toLexicon.Save();
				
			Cursor = Cursors.Default;
			string text = String.Format(
				Localizer.Str("CopyGlossesForm_5", "Copied {0} entries from project {1} to {2}."),
				entriesCopied, scrTextComboBoxFrom.ScrText.Settings.FullName,
				scrTextComboBoxTo.ScrText.Settings.FullName);
			Alert.Show(text, Localizer.Str("CopyGlossesForm_6", "Paratext"));
			Close();
		}

		/// <summary>
		/// Counts every gloss's language and sorts by frequency; glosses in en, en, fr give ["en",
		/// "fr"], and index 0 becomes the default selection.
		/// </summary>
		private string[] GetGlossingLanguagesUsedInProject(ScrText scrText)
		{
			LexiconV2 lexicon = LexiconManager.GetFileLexicon(scrText);
			string[] existingLanguages = lexicon.Lexemes.
				SelectMany(l => l.Senses).
				SelectMany(s => s.Glosses).Select(g => g.Language).
			GroupBy(lang => lang).OrderByDescending(g => g.Count()).Select(g => g.Key).ToArray();
			return existingLanguages;
		}

		/// <summary>
		/// OK needs a source, a destination and a selected language; the same project may be both
		/// source and destination.
		/// </summary>
		private void EnableDisableButtons()
		{
			cmdOk.Enabled = (scrTextComboBoxFrom.ScrText != null) 
				&& (scrTextComboBoxTo.ScrText != null) && (cmbLanguages.SelectedIndex >= 0);   
		}

		private void scrTextComboBoxTo_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableDisableButtons();   
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblFromProject = new System.Windows.Forms.Label();
			this.lblGlossLanguage = new System.Windows.Forms.Label();
			this.lblToProject = new System.Windows.Forms.Label();
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.scrTextComboBoxFrom = new Paratext.Base.ScrTextComboBox();
			this.scrTextComboBoxTo = new Paratext.Base.ScrTextComboBox();
			this.cmbLanguages = new System.Windows.Forms.ComboBox();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// lblFromProject
			// 
			this.lblFromProject.AutoSize = true;
			this.lblFromProject.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblFromProject.Location = new System.Drawing.Point(15, 15);
			this.lblFromProject.Name = "lblFromProject";
			this.lblFromProject.Size = new System.Drawing.Size(70, 14);
			this.lblFromProject.TabIndex = 5;
			this.lblFromProject.Text = "From Project:";
			this.theme.SetThemeForeColor(this.lblFromProject, "text_normal");
			// 
			// lblGlossLanguage
			// 
			this.lblGlossLanguage.AutoSize = true;
			this.lblGlossLanguage.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblGlossLanguage.Location = new System.Drawing.Point(15, 74);
			this.lblGlossLanguage.Name = "lblGlossLanguage";
			this.lblGlossLanguage.Size = new System.Drawing.Size(89, 14);
			this.lblGlossLanguage.TabIndex = 7;
			this.lblGlossLanguage.Text = "Gloss Language:";
			this.theme.SetThemeForeColor(this.lblGlossLanguage, "text_normal");
			// 
			// lblToProject
			// 
			this.lblToProject.AutoSize = true;
			this.lblToProject.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblToProject.Location = new System.Drawing.Point(15, 44);
			this.lblToProject.Name = "lblToProject";
			this.lblToProject.Size = new System.Drawing.Size(57, 14);
			this.lblToProject.TabIndex = 6;
			this.lblToProject.Text = "To Project:";
			this.theme.SetThemeForeColor(this.lblToProject, "text_normal");
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOk.Location = new System.Drawing.Point(109, 153);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(75, 23);
			this.cmdOk.TabIndex = 3;
			this.cmdOk.Text = "Ok";
			this.theme.SetThemeForeColor(this.cmdOk, "text_normal");
			this.cmdOk.UseVisualStyleBackColor = true;
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(197, 153);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 4;
			this.cmdCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.cmdCancel, "text_normal");
			this.cmdCancel.UseVisualStyleBackColor = true;
			// 
			// scrTextComboBoxFrom
			// 
			this.scrTextComboBoxFrom.AllowNone = false;
			this.scrTextComboBoxFrom.FormattingEnabled = true;
			this.scrTextComboBoxFrom.Location = new System.Drawing.Point(118, 12);
			this.scrTextComboBoxFrom.Name = "scrTextComboBoxFrom";
			this.scrTextComboBoxFrom.Size = new System.Drawing.Size(121, 21);
			this.scrTextComboBoxFrom.TabIndex = 0;
			this.theme.SetThemeForeColor(this.scrTextComboBoxFrom, "text_normal");
			this.scrTextComboBoxFrom.SelectedIndexChanged += new System.EventHandler(this.scrTextComboBoxFrom_SelectedIndexChanged);
			// 
			// scrTextComboBoxTo
			// 
			this.scrTextComboBoxTo.AllowNone = false;
			this.scrTextComboBoxTo.FormattingEnabled = true;
			this.scrTextComboBoxTo.Location = new System.Drawing.Point(118, 41);
			this.scrTextComboBoxTo.Name = "scrTextComboBoxTo";
			this.scrTextComboBoxTo.Size = new System.Drawing.Size(121, 21);
			this.scrTextComboBoxTo.TabIndex = 1;
			this.theme.SetThemeForeColor(this.scrTextComboBoxTo, "text_normal");
			this.scrTextComboBoxTo.SelectedIndexChanged += new System.EventHandler(this.scrTextComboBoxTo_SelectedIndexChanged);
			// 
			// cmbLanguages
			// 
			this.cmbLanguages.FormattingEnabled = true;
			this.cmbLanguages.Location = new System.Drawing.Point(118, 71);
			this.cmbLanguages.Name = "cmbLanguages";
			this.cmbLanguages.Size = new System.Drawing.Size(121, 21);
			this.cmbLanguages.TabIndex = 2;
			this.theme.SetThemeForeColor(this.cmbLanguages, "text_normal");
			// 
			// CopyGlossesForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(284, 195);
			this.Controls.Add(this.cmbLanguages);
			this.Controls.Add(this.scrTextComboBoxTo);
			this.Controls.Add(this.scrTextComboBoxFrom);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOk);
			this.Controls.Add(this.lblToProject);
			this.Controls.Add(this.lblGlossLanguage);
			this.Controls.Add(this.lblFromProject);
			this.Name = "CopyGlossesForm";
			this.Text = "Copy Glosses To Project";
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
