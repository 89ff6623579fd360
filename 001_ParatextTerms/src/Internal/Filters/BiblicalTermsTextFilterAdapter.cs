/*
 * Couples a filter-type combo box with a text box that filters biblical terms. Choosing a type
 * sets the box's font, text direction, autocorrect and prompt, and clears the typed text unless
 * the choice came from code. Typing runs autocorrect and then raises FilterTextChanged. Setup
 * supplies the project and the Greek and Hebrew fonts and rebuilds the list. Two flags,
 * ignoreTextFilterChange and restoringPreviousSelection, are set around selections made in code so
 * the handlers keep the typed text.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Keyboarding;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.AutoCorrect;
using Paratext.Data.Languages;
using Paratext.Data.Terms;
using Paratext.Data.Themes;
using PtxUtils.UI;
using quavitra;

namespace Paratext.Terms.Internal.Filters
{
	class BiblicalTermsTextFilterAdapter
	{
		#region Events

		/// <summary>
		/// Raised with the text as it stands after autocorrect. It is not raised while
		/// ignoreTextFilterChange is set.
		/// </summary>
		public delegate void FilterTextChangedDelegate (string newFilterText);
		public event FilterTextChangedDelegate FilterTextChanged;

		#endregion

		#region Member data

		private readonly ComboBox cboTextFilter;
		private readonly HtmlScrTextBox txtTextFilter;
		private readonly BiblicalTermsGridControlLogic logic;
		private ScrText scrText;
		private AutoCorrectAdapter autoCorrect;
		/// <summary>
		/// While true, TextChanged neither autocorrects nor raises the event, and a selection
		/// change keeps the text and focus.
		/// </summary>
		private bool ignoreTextFilterChange;
		private Font greekFont;
		private Font hebrewFont;
		private readonly Font glossFont = new Font("Arial", 10f);
		private bool transliterateLemmas;
		/// <summary>
		/// Set only while UpdateSelectCombo reselects the item that was selected before the list
		/// was rebuilt.
		/// </summary>
		private bool restoringPreviousSelection;

		#endregion

		#region Constructor

		/// <summary>
		/// Unwraps the tool strip hosts. The cast throws if the hosted control is not an
		/// HtmlScrTextBox.
		/// </summary>
		public BiblicalTermsTextFilterAdapter (ToolStripComboBox cboTextFilter, ToolStripControlHost txtTextFilter, BiblicalTermsGridControlLogic logic) :
			this (cboTextFilter.ComboBox, (HtmlScrTextBox)txtTextFilter.Control, logic)
		{
		}

		public BiblicalTermsTextFilterAdapter (ComboBox cboTextFilter, HtmlScrTextBox txtTextFilter, BiblicalTermsGridControlLogic logic)
		{
			this.cboTextFilter = cboTextFilter;
			this.txtTextFilter = txtTextFilter;
			this.logic = logic;

			// Subscribed before UpdateSelectCombo, so the first selection of Gloss already runs
			// the handler and sets the gloss font and prompt.
			cboTextFilter.SelectedIndexChanged += cboTextFilter_SelectedIndexChanged;
			txtTextFilter.TextChanged += txtTextFilter_TextChanged;

			PromptHelper.CreatePrompt (txtTextFilter, "", Theme.Current.GetColor("text_dimmed"), Theme.Current.GetColor("background_window"), ContentAlignment.MiddleLeft,
				true, false, false);

			// Picks the keyboard from the current filter type each time the box gets focus, so it
			// follows later changes of type.
			txtTextFilter.GotFocus += (sender, args) =>
			{
				var filterType = ((FilterTypeItem)cboTextFilter.SelectedItem).FilterType;
				switch (filterType)
				{
					case TextFilterType.ProjectSentence:
					case TextFilterType.Project:
						KeyboardHelper.ActivateKeyboard(KeyboardHelper.GetKeyboard(scrText, false));
						break;
					case TextFilterType.GlossSentence:
						KeyboardHelper.ActivateKeyboard(KeyboardHelper.GetKeyboard(scrText, true));
						break;
					default:
						KeyboardHelper.ActivateDefaultKeyboard(scrText);
						break;
				}
			};

			// Runs with scrText still null, so the project items are listed with an empty name
			// until Setup supplies a project.
			UpdateSelectCombo();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Relies on an item being selected. Gloss is always in the list and is chosen when nothing
		/// else matches, so after construction one is selected.
		/// </summary>
		public TextFilterType FilterType => ((FilterTypeItem)cboTextFilter.SelectedItem).FilterType;

		public LanguageId FilterLanguageId => ((FilterTypeItem)cboTextFilter.SelectedItem).LanguageId;

		public string FilterText
		{
			get => txtTextFilter.Text;
			set => txtTextFilter.Text = value;
		}

		public Color FilterTextBackColor
		{
			get => txtTextFilter.BackColor;
			set => txtTextFilter.BackColor = value;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Rebuilds the list because the project item's name and presence depend on the project.
		/// Reselecting the previous item runs the change handler again, which applies the new
		/// fonts.
		/// </summary>
		public void Setup (ScrText newScrText, Font newGreekFont, Font newHebrewFont, bool newTransliterateLemmas)
		{
			scrText = newScrText;
			greekFont = newGreekFont;
			hebrewFont = newHebrewFont;
			transliterateLemmas = newTransliterateLemmas;

			UpdateSelectCombo ();
		}

		/// <summary>
		/// Clearing first, while the flag is off, raises FilterTextChanged with an empty string.
		/// The prompt is updated here because the handler returns early for selections made in
		/// code.
		/// </summary>
		public void Reset ()
		{
			txtTextFilter.Text = "";
			SelectFilterItem (TextFilterType.Gloss);
			UpdateSelectTextBox ();
		}

		/// <summary>
		/// If no item matches both the type and the language, the selection is left as it was. A
		/// null language matches only items without one.
		/// </summary>
		public void SelectFilterItem (TextFilterType filterType, LanguageId languageId = null)
		{
			ignoreTextFilterChange = true;
			SelectFilterItemInternal (filterType, languageId);
			ignoreTextFilterChange = false;
		}

		#endregion

		#region Event handler

		private void cboTextFilter_SelectedIndexChanged (object sender, EventArgs e)
		{
			var selectedFilterType = (FilterTypeItem)cboTextFilter.SelectedItem;
			switch (selectedFilterType.FilterType)
			{
				case TextFilterType.Greek:
					txtTextFilter.Font = greekFont;
					txtTextFilter.RightToLeft = RightToLeft.No;
					break;

				case TextFilterType.Hebrew:
					txtTextFilter.Font = hebrewFont;
					// Hebrew runs right to left unless lemmas are shown transliterated.
					txtTextFilter.RightToLeft = transliterateLemmas ? RightToLeft.No : RightToLeft.Yes;
					break;

				case TextFilterType.ScriptureReference:
				case TextFilterType.Gloss:
				case TextFilterType.GlossWords:
				case TextFilterType.GlossSentence:
					txtTextFilter.Font = glossFont;
					txtTextFilter.RightToLeft = RightToLeft.No;
					break;

				case TextFilterType.Project:
				case TextFilterType.ProjectSentence:
					// Without a project, the font and direction keep their previous values.
					if (scrText != null)
					{
						txtTextFilter.Font = new Font(scrText.Language.FontName, scrText.Language.FontSize);
						txtTextFilter.RightToLeft = scrText.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
					}
					break;
			}

			UpdateAutoCorrect ();

			// When the selection is made from code through SelectFilterItem, the font and
			// autocorrect still follow the new type, but the typed text is kept and focus stays
			// where it is. The same holds when the old item is put back after the items are rebuilt.
			if (ignoreTextFilterChange || restoringPreviousSelection)
				return;

			// Clearing fires TextChanged, so FilterTextChanged gets an empty string. The check
			// avoids a redundant event when the box is already empty.
			if (txtTextFilter.Text != "")
				txtTextFilter.Text = "";
			UpdateSelectTextBox ();
			txtTextFilter.Focus ();
		}

		private void txtTextFilter_TextChanged (object sender, EventArgs e)
		{
			if (ignoreTextFilterChange)
				return;

			// Writing the corrected text re-enters this handler. The flag stops it from
			// autocorrecting or raising the event twice, and the caret is placed after the write
			// because assigning Text moves it.
			if (autoCorrect != null && autoCorrect.AutoCorrect(txtTextFilter.Text, txtTextFilter.SelectionStart, out var newText, out var caretPosition))
			{
				ignoreTextFilterChange = true;
				txtTextFilter.Text = newText;
				ignoreTextFilterChange = false;
				txtTextFilter.Select(caretPosition, 0);
			}

			FilterTextChanged?.Invoke(txtTextFilter.Text);
		}

		#endregion

		#region Private methods and classes

		// This class is only used so that the elements of the filter type combo box can contain more than just a TextFilterType value.
		private sealed class FilterTypeItem
		{
			private readonly string description;

			public FilterTypeItem (TextFilterType filterType, LanguageId languageId = null, string description = null)
			{
				// Without a given description, the label is the localized name of the filter type.
				this.description = description ?? filterType.LocalizedString();
				FilterType = filterType;
				LanguageId = languageId;
			}

			public TextFilterType FilterType { get; }

			public LanguageId LanguageId { get; }

			public override string ToString () => description;
		}

		/// <summary>
		/// Order is Greek, Hebrew, reference, Gloss, one GlossWords item per additional gloss
		/// language, then Project, GlossSentence and ProjectSentence. The last three appear only
		/// when there is no project or the project is a Scripture type. For example, two additional
		/// languages and a Scripture project give 9 items.
		/// </summary>
		private void UpdateSelectCombo ()
		{
			var previousItem = (FilterTypeItem)cboTextFilter.SelectedItem;

			// Holds off redrawing while the items are cleared and added again.
			cboTextFilter.BeginUpdate();

			cboTextFilter.Items.Clear ();
			cboTextFilter.Items.Add (new FilterTypeItem (TextFilterType.Greek));
			cboTextFilter.Items.Add (new FilterTypeItem (TextFilterType.Hebrew));
			cboTextFilter.Items.Add (new FilterTypeItem (TextFilterType.ScriptureReference));
			cboTextFilter.Items.Add (new FilterTypeItem (TextFilterType.Gloss, null, TermLocalizations.Localizations.Language));
			foreach (var languageId in logic.AdditionalGlossLanguages)
				cboTextFilter.Items.Add(new FilterTypeItem(TextFilterType.GlossWords, languageId, LanguageIdHelper.GetUILanguageName(languageId)));
			if (scrText == null || scrText.Settings.TranslationInfo.Type.IsScripture ())
			{
				cboTextFilter.Items.Add(new FilterTypeItem(TextFilterType.Project, null, scrText?.Name ?? ""));
				cboTextFilter.Items.Add (new FilterTypeItem (TextFilterType.GlossSentence));
				cboTextFilter.Items.Add (new FilterTypeItem (TextFilterType.ProjectSentence));
			}

			// If the old item is no longer in the rebuilt list, nothing matches and the Gloss
			// item is selected instead.
			if (previousItem != null)
			{
				// Reselecting the old item after the list is rebuilt must not clear the typed
				// text or move focus, so the change handler only updates the font, direction and
				// autocorrect while this flag is set.
				restoringPreviousSelection = true;
				SelectFilterItemInternal (previousItem.FilterType, previousItem.LanguageId);
				restoringPreviousSelection = false;
			}
			// Gloss is always added, so this fallback always finds an item.
			if (cboTextFilter.SelectedItem == null)
			{
				SelectFilterItemInternal(TextFilterType.Gloss);
			}
			
			cboTextFilter.EndUpdate();
		}

		/// <summary>
		/// Linear search on both type and language; the first match wins. The static Equals treats
		/// two null languages as equal.
		/// </summary>
		private void SelectFilterItemInternal (TextFilterType filterType, LanguageId languageId = null)
		{
			for (var i = 0; i < cboTextFilter.Items.Count; i++)
			{
				var entry = (FilterTypeItem)cboTextFilter.Items[i];
				if (entry.FilterType == filterType && Equals(entry.LanguageId, languageId))
				{
					cboTextFilter.SelectedIndex = i;
					return;
				}
			}
		}

		private void UpdateSelectTextBox ()
		{
			// The item's ToString supplies the description, so the prompt names the selected
			// filter.
			var template = Localizer.Str ("BiblicalTermsTextFilterAdapter_1", "Type {0}");
			var selectFilterItem = (FilterTypeItem)cboTextFilter.SelectedItem;
			var text = string.Format (template, selectFilterItem);
			PromptHelper.ChangePromptLabelText (txtTextFilter, text);
		}

		/// <summary>
		/// Greek and Hebrew get their own adapters, and the project types use the project's. With a
		/// project type but no project, the previous adapter stays in place. Every other type turns
		/// autocorrect off.
		/// </summary>
		private void UpdateAutoCorrect ()
		{
			var selected = (FilterTypeItem)cboTextFilter.SelectedItem;
			switch (selected.FilterType)
			{
				case TextFilterType.Greek:
					autoCorrect = AutoCorrectAdapter.Greek;
					break;
				case TextFilterType.Hebrew:
					autoCorrect = AutoCorrectAdapter.Hebrew;
					break;
				case TextFilterType.Project:
				case TextFilterType.ProjectSentence:
					if (scrText != null)
						autoCorrect = scrText.AutoCorrect;
					break;
				default:
					autoCorrect = null;
					break;
			}
		}

		#endregion
	}
}
