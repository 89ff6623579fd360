using System;
using System.Collections;
using System.Linq;
using NetLoc;

namespace Paratext.Base.ProjectProgress
{
	/// <summary>
	/// Fills a language combo box with the user interface languages, those in the highlight list (e.g. languages that
	/// already have a text) first and marked with '*', and tells when the user chooses another.
	/// </summary>
	public class LocLanguageSelectionAdapter
	{
		private readonly LanguageComboBox comboBox;
		private readonly Func<IList> getHighlightLanguages;

		/// <param name="comboBox">the combo box to fill</param>
		/// <param name="initialLanguageId">language to select first; null for the current interface language</param>
		/// <param name="getHighlightLanguages">gives the ids of the languages to highlight</param>
		public LocLanguageSelectionAdapter(LanguageComboBox comboBox, string initialLanguageId, Func<IList> getHighlightLanguages)
		{
			this.comboBox = comboBox;
			this.getHighlightLanguages = getHighlightLanguages;
			RefreshHighlightLanguages(initialLanguageId ?? Localizer.Default?.LocLanguage?.Id);
			comboBox.SelectedIndexChanged += (s, e) => SelectedLanguageChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler SelectedLanguageChanged;

		public LocLanguage SelectedLanguage => (comboBox.SelectedItem as LanguageItem)?.Language;

		/// <summary>Fills the list again (the highlighted languages may have changed), keeping the selection.</summary>
		public void RefreshHighlightLanguages()
		{
			RefreshHighlightLanguages(SelectedLanguage?.Id);
		}

		private void RefreshHighlightLanguages(string selectId)
		{
			var highlight = (getHighlightLanguages?.Invoke() ?? new string[0]).Cast<object>().Select(o => o?.ToString()).ToList();
			var languages = (Localizer.Default as ParatextLocalizer)?.Languages ?? Enumerable.Empty<LocLanguage>();
			var items = languages.Select(l => new LanguageItem(l, highlight.Contains(l.Id)))
				.OrderBy(i => i.Highlighted ? 0 : 1).ThenBy(i => i.Language.CombinedName).ToArray();
			comboBox.BeginUpdate();
			comboBox.DisplayMember = comboBox.ValueMember = "";
			comboBox.Items.Clear();
			comboBox.Items.AddRange(items);
			comboBox.SelectedItem = items.FirstOrDefault(i => i.Language.Id == selectId);
			comboBox.EndUpdate();
		}

		private class LanguageItem
		{
			public LanguageItem(LocLanguage language, bool highlighted)
			{
				Language = language;
				Highlighted = highlighted;
			}

			public LocLanguage Language { get; }
			public bool Highlighted { get; }

			public override string ToString() => (Highlighted ? "* " : "") + Language.CombinedName;
		}
	}
}
