/*
 * A dialog that edits one term's rendering entries, notes and glossary entry for a project,
 * writing them to the TermRendering object on OK. The constructor fills the boxes and shows the
 * lemma with its gloss in a top label, which TransliterateLemmas rebuilds when changed. Ok_Click
 * checks every entry's syntax first and only then changes the rendering, inside an update lock and
 * a change watcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Terms;
using PtxUtils;
using Paratext.SubsystemInterfaces;
using PtxUtils.UI.Winforms;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Edits how a project renders one biblical term: its rendering entries (one a line; '*' for affixes,
	/// a note in parentheses at the end), notes and glossary entry. A change of the entries is kept in the
	/// term's change history. In preview (the renderings belong to another project) nothing can be changed.
	/// </summary>
	internal sealed class EditRenderingsForm : Form, IModalWindow
	{
		private readonly TermRenderings renderings;
		private readonly TermRendering rendering;
		private readonly Term term;
		private readonly Label termLabel = new Label { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(4) };
		private readonly TextBox renderingsBox = NewBox(120);
		private readonly TextBox notesBox = NewBox(60);
		private readonly TextBox glossaryBox = NewBox(40);

		/// <summary>
		/// The entries box is filled from renderingsEntries, not from rendering.RenderingsEntries,
		/// while the notes and glossary come from rendering. showGlossaryTab only puts the focus in
		/// the glossary box.
		/// </summary>
		public EditRenderingsForm(TermRenderings renderings, Term term, IEnumerable<string> renderingsEntries, TermRendering rendering,
			BiblicalTerms biblicalTerms, ScrText scrText, TermLocalization localization, bool showGlossaryTab, bool preview)
		{
			this.renderings = renderings;
			this.rendering = rendering;
			this.term = term;
			Text = string.Format(Localizer.Str("EditRenderingsForm_1", "Renderings for {0}"), term.Id);
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(420, 380);
			MinimizeBox = MaximizeBox = false;

			var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, Padding = new Padding(8) };
			table.Controls.Add(new Label { AutoSize = true, Text = Localizer.Str("EditRenderingsForm_2", "Renderings (one a line):") });
			table.Controls.Add(renderingsBox);
			table.Controls.Add(new Label { AutoSize = true, Text = Localizer.Str("EditRenderingsForm_3", "Notes:") });
			table.Controls.Add(notesBox);
			table.Controls.Add(new Label { AutoSize = true, Text = Localizer.Str("EditRenderingsForm_4", "Glossary entry:") });
			table.Controls.Add(glossaryBox);

			var ok = new Button { Text = Localizer.Str("EditRenderingsForm_5", "OK"), Enabled = !preview };
			ok.Click += Ok_Click;
			var cancel = new Button { Text = Localizer.Str("EditRenderingsForm_6", "Cancel"), DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(table);
			Controls.Add(termLabel);
			Controls.Add(buttons);
			CancelButton = cancel;

			// A non-empty localized gloss wins, then the term's local gloss, then its standard
			// gloss. The result is kept in the label's Tag so UpdateTermLabel can rebuild the text
			// when the transliteration choice changes.
			string gloss = !string.IsNullOrEmpty(localization?.Gloss) ? localization.Gloss : term.LocalGloss ?? term.Gloss;
			termLabel.Tag = gloss;
			UpdateTermLabel();
			renderingsBox.Lines = renderingsEntries.ToArray();
			notesBox.Text = rendering.Notes ?? "";
			glossaryBox.Text = rendering.Glossary ?? "";
			renderingsBox.ReadOnly = notesBox.ReadOnly = glossaryBox.ReadOnly = preview;
			if (showGlossaryTab)
				ActiveControl = glossaryBox;
		}

		/// <summary>Show the lemma transliterated</summary>
		public bool TransliterateLemmas
		{
			get { return transliterateLemmas; }
			set
			{
				transliterateLemmas = value;
				UpdateTermLabel();
			}
		}
		private bool transliterateLemmas;

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void UpdateTermLabel()
		{
			termLabel.Text = term.LemmaText(transliterateLemmas) + "  " + termLabel.Tag;
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			// Entries are trimmed and blank lines dropped, so the lines '  x ', '' and ' y' give
			// [x, y].
			List<string> entries = renderingsBox.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
			try
			{
				// This loop only validates: RemoveNotesFromRenderingEntry throws ArgumentException
				// on a malformed entry and its result is discarded. Because every entry is checked
				// before the lock, a bad entry leaves the rendering untouched.
				foreach (string entry in entries)
					TermRendering.RemoveNotesFromRenderingEntry(entry, out _);
			}
			catch (ArgumentException ex)
			{
				Alert.Show(this, ex.Message, Text, AlertButtons.OK, AlertLevel.Warning);
				return;
			}

			// the watcher keeps a change of the entries in the term's history and tells the windows (their counts)
			using (renderings.UpdateLock(true))
			using (new RenderingChangeWatcher(renderings, Localizer.Str("EditRenderingsForm_7", "Edit Renderings"), rendering))
			{
				// Entries are reassigned only when they differ in content or order, so an
				// unchanged list is not written back.
				if (!entries.SequenceEqual(rendering.RenderingsEntries))
					rendering.RenderingsEntries = entries;
				// Saving through this dialog always marks the rendering as not a guess, even when
				// the entries are unchanged.
				rendering.Guess = false;
				rendering.Notes = notesBox.Text.Trim();
				rendering.Glossary = glossaryBox.Text.Trim();
			}
			DialogResult = DialogResult.OK;
		}

		private static TextBox NewBox(int height)
		{
			return new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, Height = height, AcceptsReturn = true };
		}
	}
}
