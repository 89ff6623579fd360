/*
 * A dialog that creates a new term in a biblical terms list or edits an existing one, using five
 * text boxes filled from the term and written back on OK. Ok_Click checks the references, then the
 * lemma, then uniqueness, and stops at the first failure with a warning. When all checks pass it
 * updates the term, adds it to the list if new, saves the list and closes with OK. The OK button
 * is disabled when the list is not editable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data.Terms;
using PtxUtils;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Adds a term to an editable (project) biblical terms list, or edits one: its lemma, transliteration,
	/// gloss, categories and the verses it occurs in (one reference a line). The list is saved on OK.
	/// </summary>
	internal sealed class EditBiblicalTermForm : Form, ITermEditWindow
	{
		private readonly bool isNew;
		private readonly Term term;
		private readonly BiblicalTerms list;
		private readonly TextBox lemmaBox = NewBox(false);
		private readonly TextBox transliterationBox = NewBox(false);
		private readonly TextBox glossBox = NewBox(false);
		private readonly TextBox categoriesBox = NewBox(false);
		private readonly TextBox referencesBox = NewBox(true);

		/// <summary>
		/// term may be null for a new term. A non-null term with isNew true acts as a template: its
		/// fields prefill the boxes and the new term takes its Language.
		/// </summary>
		public EditBiblicalTermForm(bool isNew, string gloss, Term term, BiblicalTerms list)
		{
			this.isNew = isNew;
			this.term = term;
			this.list = list;
			Text = isNew ? Localizer.Str("EditBiblicalTermForm_1", "Add Biblical Term") : Localizer.Str("EditBiblicalTermForm_2", "Edit Biblical Term");
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(420, 340);
			MinimizeBox = MaximizeBox = false;

			var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			AddRow(table, Localizer.Str("EditBiblicalTermForm_3", "Lemma:"), lemmaBox);
			AddRow(table, Localizer.Str("EditBiblicalTermForm_4", "Transliteration:"), transliterationBox);
			AddRow(table, Localizer.Str("EditBiblicalTermForm_5", "Gloss:"), glossBox);
			AddRow(table, Localizer.Str("EditBiblicalTermForm_6", "Categories:"), categoriesBox);
			AddRow(table, Localizer.Str("EditBiblicalTermForm_7", "References:"), referencesBox);

			var ok = new Button { Text = Localizer.Str("EditBiblicalTermForm_8", "OK"), Enabled = list.IsEditable };
			ok.Click += Ok_Click;
			var cancel = new Button { Text = Localizer.Str("EditBiblicalTermForm_9", "Cancel"), DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(table);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;

			glossBox.Text = gloss ?? "";
			if (term != null)
			{
				lemmaBox.Text = term.Id;
				// The lemma is the term's Id, so it is fixed once the term exists; only a new term
				// can take a new lemma.
				lemmaBox.ReadOnly = !isNew;
				transliterationBox.Text = term.Transliteration ?? "";
				// A local gloss wins over the standard gloss, and when both are empty the gloss
				// passed in is kept.
				if (!string.IsNullOrEmpty(term.LocalGloss ?? term.Gloss))
					glossBox.Text = term.LocalGloss ?? term.Gloss;
				categoriesBox.Text = string.Join(", ", term.CategoryIds);
				References = term.VerseRefs().ToList();
			}
		}

		/// <summary>The verses the term occurs in</summary>
		public IEnumerable<VerseRef> References
		{
			get { return ParseReferences(); }
			set { referencesBox.Lines = value.Select(v => v.ToString()).ToArray(); }
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			string lemma = lemmaBox.Text.Trim();
			List<VerseRef> references;
			try
			{
				// References are parsed first, so a bad reference line is reported even when the
				// lemma is also missing. VerseRefException becomes a warning and keeps the dialog
				// open.
				references = ParseReferences();
			}
			catch (VerseRefException ex)
			{
				Alert.Show(this, ex.Message, Text, AlertButtons.OK, AlertLevel.Warning);
				return;
			}
			if (lemma.Length == 0)
			{
				Alert.Show(this, Localizer.Str("EditBiblicalTermForm_10", "Please enter the lemma of the term."), Text, AlertButtons.OK, AlertLevel.Warning);
				return;
			}
			// Only a new term is checked for a duplicate lemma; an edited term keeps its own Id.
			if (isNew && list.GetIfPresent(lemma) != null)
			{
				Alert.Show(this, string.Format(Localizer.Str("EditBiblicalTermForm_11", "The list already holds the term {0}."), lemma), Text, AlertButtons.OK, AlertLevel.Warning);
				return;
			}

			Term edited = isNew ? new Term { Id = lemma, Language = term?.Language } : term;
			edited.Transliteration = transliterationBox.Text.Trim();
			edited.LocalGloss = glossBox.Text.Trim();
			// Categories may be separated by commas, spaces or both: 'a, b  c' gives [a, b, c],
			// and an empty box gives an empty list.
			edited.CategoryIds = categoriesBox.Text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			edited.References = references.Select(v => new Data.Terms.Verse(v)).ToList();
			if (isNew)
				list.Add(edited);
			// The list is saved for both new and edited terms; an edited term is the object passed
			// in, so only a new one is added.
			list.Save();
			DialogResult = DialogResult.OK;
		}

		private List<VerseRef> ParseReferences()
		{
			// Blank lines are skipped and each other line is trimmed and read in the list's
			// versification, so the References getter can throw VerseRefException too.
			return referencesBox.Lines.Where(l => l.Trim().Length > 0).Select(l => new VerseRef(l.Trim(), list.Versification)).ToList();
		}

		private static TextBox NewBox(bool multiline)
		{
			return new TextBox { Dock = DockStyle.Fill, Multiline = multiline, ScrollBars = multiline ? ScrollBars.Vertical : ScrollBars.None, Height = multiline ? 140 : 20 };
		}

		private static void AddRow(TableLayoutPanel table, string label, Control box)
		{
			table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
			table.Controls.Add(box);
		}
	}
}
