/*
 * Connects a toolbar button to the biblical terms grid so the user can look up related words in
 * the project's associated lexicon and add one as a rendering. Selection changes decide whether
 * the button is shown and enabled. A click gathers related lexemes, passes them to the registered
 * lexical functions' chooser, and hands any returned choice to the grid logic as a new rendering.
 */
using NetLoc;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.Data.Terms;
using Paratext.Terms.Internal.UI;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using System;
using System.Windows.Forms;
using Paratext.LexicalContracts;
using System.Linq;

namespace Paratext.Terms.Internal
{
	internal class TranslationSuggestionAdapter
	{
		private readonly BiblicalTermsGridControlLogic btGridLogic;
		private readonly BiblicalTermsGridControl btGrid;
		private readonly ToolStripButton button;

		public TranslationSuggestionAdapter(ToolStripButton button, BiblicalTermsGridControl btGrid,
			BiblicalTermsGridControlLogic btGridLogic)
		{
			this.button = button;
			this.btGrid = btGrid;
			this.btGridLogic = btGridLogic;
			button.Click += button_Click;
			btGrid.SelectedTermChanged += btGrid_SelectedTermChanged;
		}

		private void btGrid_SelectedTermChanged()
		{
			if (btGrid == null || btGrid.IsDisposed || btGridLogic.ScrText == null)
				return;

			var lex = btGridLogic.ScrText.Settings.AssociatedLexicalProject;
			// The button is hidden entirely when the project has no valid associated lexical
			// project.
			if (!lex.IsValid)
			{
				button.Visible = false;
				return;
			}

			button.Visible = true;
			var selectedTerm = btGrid.SelectedTerm;
			// The button is enabled only when a term is selected and the lexicon database is
			// available for the project's language.
			button.Enabled = selectedTerm != null && LexiconManager.IsAvailableDB(lex, btGridLogic.ScrText.Settings.LanguageID.Id);
		}

		private void button_Click(object sender, EventArgs e)
		{
			var selectedTerm = btGrid.SelectedTerm;
			if (selectedTerm == null)
				return;
			var badForm = selectedTerm.ToString();
			var language = selectedTerm.Language;
			var vernacular = btGridLogic.ScrText.Settings.LanguageID.Id;
			// With transliteration on, the transliterated form is looked up. The empty language
			// makes GetBiblicalTermLanguage return the transliteration tag.
			if (btGridLogic.TransliterateLemmas)
			{
				badForm = selectedTerm.Transliteration;
				language = "";
			}

			LexiconV2 lexicon;
			RelatedLexeme[] relatedLexemes;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				lexicon = LexiconManager.GetAssociatedLexicon(btGridLogic.ScrText);
				if (lexicon == null)
					return;
				relatedLexemes = lexicon.GetRelatedLexemes(selectedTerm).ToArray();
			}
			finally
			{
				// The cursor is reset even when no lexicon is found and the method returns early,
				// or when the lookup throws.
				Cursor.Current = Cursors.Default;
			}
			// When nothing is related, the user gets a message and no chooser opens.
			if (relatedLexemes.Length == 0)
			{
				Alert.Show(Localizer.Str("TranslationSuggestionAdapter_1", "There are no related words to display"),
					Localizer.Str("TranslationSuggestionAdapter_2", "Translation Suggestions"));
				return;
			}

			const string descriptionLine1 = @"Click a translation suggestion to select it and enable possible actions for that word.";
			var descriptionLine2 = @"Clicking ""Insert"" will insert the word as a rendering for the selected term.";
			var descriptionLine3 = @"Clicking ""Copy"" will put the selected related word on the clipboard so you can paste it where you want.";
			var translationSuggestions = DependencyLookup.Get<ILexicalFunctions>().SelectRelatedLexeme(lexicon, badForm, relatedLexemes,
				GetBiblicalTermLanguage(language), vernacular, false, "Translation Suggestions", descriptionLine1 + Environment.NewLine + Environment.NewLine
					+ descriptionLine2 + Environment.NewLine + Environment.NewLine
					+ descriptionLine3, true);
			// Only a non-null result from the chooser is added as a rendering.
			if (translationSuggestions != null)
				btGridLogic.AddRendering(selectedTerm, translationSuggestions, btGridLogic.ScrText, false);
		}

		/// <summary>
		/// The match ignores case, so "greek" gives "biblicalTermGreek". Any language other than
		/// Greek or Hebrew, including the empty string, falls back to the transliteration tag.
		/// </summary>
		private static string GetBiblicalTermLanguage(string language)
		{
			if (language.Equals("Greek", StringComparison.InvariantCultureIgnoreCase))
				return "biblicalTermGreek";
			if (language.Equals("Hebrew", StringComparison.InvariantCultureIgnoreCase))
				return "biblicalTermHebrew";
			return "biblicalTermTransliteration";
		}
	}
}
