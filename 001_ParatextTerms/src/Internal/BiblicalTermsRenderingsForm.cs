/*
 * Shows a biblical terms grid limited to a single verse that follows the window's reference.
 * ChangeProject builds a term filter adapter for the project and sets up the grid. Each reference
 * change then passes the new verse to the grid logic and to the verse filter, and reloads the
 * list. The memento records the grid's layout, options and filter. SetState restores them only
 * after ChangeProject has made the adapter that the restored filter is put on. Pending changes are
 * saved by Save and before closing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.SubsystemInterfaces;
using Paratext.Terms.Internal.UI;
using SIL.Scripture;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// The renderings of the biblical terms of the current verse: a terms grid that follows the reference of its
	/// scrolling group (and the lexical data window, which focuses it on a lemma).
	/// </summary>
	internal sealed class BiblicalTermsRenderingsForm : ParatextWindow, IBiblicalTermsRenderingsWindow
	{
		private readonly BiblicalTermsGridControlLogic btGridLogic = new BiblicalTermsGridControlLogic();
		private readonly BiblicalTermsGridControl btGrid = new BiblicalTermsGridControl { Dock = DockStyle.Fill };
		private TermFilterSelectionAdapter filterSelectionAdapter;
		private ScrText scrText;
		// The grid's lemma and category columns are shown as restored (the grid doesn't tell).
		private bool showLemmaColumn = true;
		private bool showCategoryColumn = true;

		public BiblicalTermsRenderingsForm()
		{
			btGrid.Initialize(btGridLogic);
			// Filtering by reference is forced on, so the grid lists just the terms of the verse
			// the window follows.
			btGridLogic.ForceFilterByReference = true;
			Controls.Add(btGrid);
		}

		public override ScrText ScriptureText => scrText;

		public override WindowCategory WindowCategory => WindowCategory.Tool;

		/// <summary>Shows the renderings of the project's terms list in the verse.</summary>
		public override void ChangeProject(ScrText newScrText)
		{
			scrText = newScrText;
			filterSelectionAdapter = new TermFilterSelectionAdapter(scrText, null);
			// Start and end are the same reference, so the range is one verse: JHN 3:16 gives JHN
			// 3:16 to JHN 3:16.
			filterSelectionAdapter.UpdateVerseRangeFilter(Reference, Reference);
			btGrid.Setup(scrText, filterSelectionAdapter, Reference);
			UpdateWindowTitle();
		}

		/// <summary>Selects the term of the lemma in the verse (the verse becomes the window's reference).</summary>
		public void FocusOnTerm(string lemma, VerseRef reference, string targetLinks, bool userGeneratedUpdate)
		{
			Reference = reference;
			// Nothing is selected when the grid logic has no terms list yet or no term matches the
			// lemma in that verse.
			Term term = btGridLogic.BiblicalTerms?.GetMatchingTerm(lemma, reference, out _, true);
			if (term != null)
				btGrid.TrySelectTermById(term.Id);
		}

		protected override void OnReferenceChanged(VerseRef oldReference, VerseRef newReference)
		{
			base.OnReferenceChanged(oldReference, newReference);
			btGridLogic.Reference = newReference;
			// The adapter is null until ChangeProject runs, so a reference change before a project
			// is set only updates the grid logic.
			filterSelectionAdapter?.UpdateVerseRangeFilter(newReference, newReference);
			btGridLogic.ReloadList(true);
		}

		public override void Save()
		{
			btGridLogic.SaveChanges();
		}

		public override bool PrepareToClose()
		{
			btGridLogic.SaveChanges();
			// Closing is never held back; changes are saved first.
			return true;
		}

		public override void UpdateWindowTitle()
		{
			Text = string.Format(Localizer.Str("BiblicalTermsRenderingsFormMemento_1", "Biblical Terms Renderings for {0}"), scrText?.Name);
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			// Widths and display orders are stored by column index, and SetState pairs them with
			// the grid's columns by that same index.
			return new BiblicalTermsRenderingsFormMemento
			{
				ScrTextName = scrText?.Name,
				Reference = Reference,
				ScrollingGroup = ScrollingGroup,
				ColumnWidths = btGrid.Columns.Cast<DataGridViewColumn>().Select(c => c.Width).ToList(),
				ColumnOrder = btGrid.Columns.Cast<DataGridViewColumn>().Select(c => c.DisplayIndex).ToList(),
				ShowLemmaColumn = showLemmaColumn,
				ShowGlossColumn = btGrid.ShowGlossColumn,
				ShowCategoryColumn = showCategoryColumn,
				Zoom = btGrid.Zoom,
				Transliterate = btGridLogic.TransliterateLemmas,
				Filter = filterSelectionAdapter?.CompoundFilterState,
				AdditionalGlosses = btGrid.AdditionalGlossColumns.Select(id => id.Id).ToList()
			};
		}

		/// <summary>
		/// Nothing is read here; SetState does all the restoring.
		/// </summary>
		protected override void LoadMemento(ParatextWindowMemento memento)
		{
		}

		/// <summary>Shows the memento's project at the window's reference, as the memento's grid showed it.</summary>
		protected override void SetState(ParatextWindowMemento memento)
		{
			scrText = ScrTextCollection.Find(memento.ScrTextName);
			// A memento whose project no longer exists cannot be restored.
			if (scrText == null)
				throw new RestoreMementoException();
			var state = (BiblicalTermsRenderingsFormMemento)memento;
			// This runs before the filter is applied because ChangeProject replaces the adapter
			// and would drop a filter set earlier.
			ChangeProject(scrText);
			if (state.Filter != null)
				filterSelectionAdapter.CompoundFilterState = state.Filter;
			// Both the grid and the field get the value, so the next memento saves what was
			// restored.
			btGrid.ShowLemmaColumn = showLemmaColumn = state.ShowLemmaColumn;
			btGrid.ShowGlossColumn = state.ShowGlossColumn;
			btGrid.ShowCategoryColumn = showCategoryColumn = state.ShowCategoryColumn;
			btGrid.Zoom = state.Zoom;
			btGridLogic.TransliterateLemmas = state.Transliterate;
			if (state.AdditionalGlosses != null)
				btGrid.AdditionalGlossColumns = state.AdditionalGlosses.Select(LanguageId.FromEthnologueCode);
			// The loop stops at the shorter of the stored widths and the grid's columns: 5 widths
			// and 7 columns set columns 0 to 4. ColumnOrder is read at the same index, which
			// matches the equal-length lists CreateMementoInternal writes.
			for (int i = 0; state.ColumnWidths != null && i < state.ColumnWidths.Count && i < btGrid.Columns.Count; i++)
			{
				btGrid.Columns[i].Width = state.ColumnWidths[i];
				btGrid.Columns[i].DisplayIndex = state.ColumnOrder[i];
			}
		}
	}
}
