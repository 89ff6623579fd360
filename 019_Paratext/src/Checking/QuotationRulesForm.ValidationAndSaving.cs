using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GlyssenCharacters;
using Microsoft.Scripting.Utils;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.AutoReplace;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.LexicalContracts;
using Paratext.ToolsMenu;
using PtxUtils;
using PtxUtils.UI;
using SIL.Extensions;
using SIL.Windows.Forms.Scripture;
using static Paratext.Checking.QuotationMarkAnalyzer;

namespace Paratext.Checking
{
	public sealed partial class QuotationRulesForm : Form
	{
        /// ------------------------------------------------------------------------------------
		private bool ValuesHaveChanged()
		{
            // Compares every control against the saved settings, so this stays true until the
            // form's values match what was last saved; the spacing combos count only when
            // invisible characters are allowed, since they are neither shown nor saved otherwise.
            return scrText.Settings.Quotes.BeginWithAlt != GetQuoteFromCombo(comboQuoteBegin) ||
                scrText.Settings.Quotes.EndWithAlt != GetQuoteFromCombo(comboQuoteEnd) ||
                scrText.Settings.InnerQuotes.BeginWithAlt != GetQuoteFromCombo(comboQuoteInQuoteBegin) ||
                scrText.Settings.InnerQuotes.EndWithAlt != GetQuoteFromCombo(comboQuoteInQuoteEnd) ||
                scrText.Settings.InnerInnerQuotes.BeginWithAlt != GetQuoteFromCombo(comboQuoteInQuoteInQuoteBegin) ||
                scrText.Settings.InnerInnerQuotes.EndWithAlt != GetQuoteFromCombo(comboQuoteInQuoteInQuoteEnd) ||
                scrText.Settings.Continuer.ToString() != GetQuoteFromCombo(comboQuoteContinuer) ||
                scrText.Settings.InnerContinuer.ToString() != GetQuoteFromCombo(comboQuoteInQuoteContinuer) ||
                scrText.Settings.InnerInnerContinuer.ToString() != GetQuoteFromCombo(comboQuoteInQuoteInQuoteContinuer) ||
                scrText.Settings.ContinueAt != txtContinueAt.Text ||
                scrText.Settings.VerboseQuotes != chkFlagAllQuotes.Checked ||
                scrText.Settings.QuoteClosesAllQuoteLevels != chkQuoteClosesAllQuoteLevels.Checked ||
                scrText.Settings.QuotationTypesOption != QuotationTypesOptionBasedOnRadioButtons ||
                scrText.Settings.ApplyQuoteRulesInFootnoteCitations != chkFootnoteCitations.Checked ||
                (autoReplaceActions.AllowInvisibleCharacters && (
                    scrText.Settings.QuoteFirstLevelSpace != GetSpaceCharacter(cbxFirstLevelSpace) ||
                    scrText.Settings.QuoteSecondLevelSpace != GetSpaceCharacter(cbxSecondLevelSpace) ||
                    scrText.Settings.QuoteThirdLevelSpace != GetSpaceCharacter(cbxThirdLevelSpace))) ||
                DidQuoteTypeSelectionsChange();
		}

        private void ResetAllErrors()
		{
			ResetErrors(comboQuoteBegin, comboQuoteContinuer, comboQuoteEnd);
			ResetErrors(comboQuoteInQuoteBegin, comboQuoteInQuoteContinuer, comboQuoteInQuoteEnd);
			ResetErrors(comboQuoteInQuoteInQuoteBegin, comboQuoteInQuoteInQuoteContinuer, comboQuoteInQuoteInQuoteEnd);
			ResetWhitespaceErrors(whitespaceCbx);
			errorProvider1.SetError(txtContinueAt, null);
			warningProvider.SetError(txtContinueAt, null);
		}

		private void ResetErrors(HtmlEditableComboBox comboBegin,
			HtmlEditableComboBox comboContinuer,
			HtmlEditableComboBox comboEnd)
		{
			errorProvider1.SetError(comboBegin, null);
			warningProvider.SetError(comboBegin, null);
			errorProvider1.SetError(comboContinuer, null);
			warningProvider.SetError(comboContinuer, null);
			errorProvider1.SetError(comboEnd, null);
			warningProvider.SetError(comboEnd, null);
		}

		/// <summary>
		/// Clears the error/warning icons (if any) associated with whitespace.
		/// </summary>
		private void ResetWhitespaceErrors(params SeparatorComboBox[] spaceCombos)
		{
			foreach (SeparatorComboBox cbx in spaceCombos)
			{
				errorProvider1.SetError(cbx, null);
				warningProvider.SetError(cbx, null);
			}
		}

        /// ------------------------------------------------------------------------------------
		/// <summary>
		/// Validate a quote Level (i.e. a quote, continuer and terminator) according to the
		/// following rules:
		/// 1. The begining quote maybe be empty only if the other two are also empty.
		/// 2. If the beginning quote is specified, so also the terminator.
		/// 3. The beginning quote may not be blank if the continuer and terminator are specified.
		/// </summary>
		/// <param name="comboBegin">The combo box for the beginning quote.</param>
		/// <param name="comboContinuer">The combo box for the continuer.</param>
		/// <param name="comboEnd">The combo box for the terminal quote.</param>
		/// <param name="showLinkBegin">begining quote link language settings</param>
		/// <param name="showLinkContinuer">continuer quote link language settings</param>
		/// <param name="showLinkEnd">ending quote link language settings</param>
		/// <returns>true if the validation passes, or false if it doesn't</returns>
        /// <remarks>
        /// Any changes to this code should also be made to the corresponding code in FormattedEditor\AutoReplace\QuotationMarkAnalyzer.cs.
        /// </remarks>
        /// ------------------------------------------------------------------------------------
		private bool ValidateQuoteLevel(HtmlEditableComboBox comboBegin,
			HtmlEditableComboBox comboContinuer, HtmlEditableComboBox comboEnd,
			out bool showLinkBegin, out bool showLinkContinuer, out bool showLinkEnd)
		{
			showLinkBegin = showLinkContinuer = showLinkEnd = false;

			string beginQuote = GetQuoteFromCombo(comboBegin);
			string endQuote = GetQuoteFromCombo(comboEnd);
			string contQuote = GetQuoteFromCombo(comboContinuer);

            // Find out how many quote levels have been defined to get the index of the whitespace combo box to be used in the setting of an error.
            // We get the index corresponding to the comboBegin value in the comboHtmlEditableComboBoxes array.
            int numberOfQuoteLevels = comboHtmlEditableComboBoxes.FindIndex(x => x == comboBegin);

            // Clears only the warning on this level's spacing combo; spacing errors belong to
            // ValidateConsistentWhitespace and must survive a re-check of a single level.
            warningProvider.SetError(whitespaceCbx[numberOfQuoteLevels], null);
			ResetErrors(comboBegin, comboContinuer, comboEnd);
            if (numberOfQuoteLevels == 0)
                errorProvider1.SetError(txtContinueAt, null);

            // The rules are checked in a fixed order and the first failure returns, so each level
            // shows at most one error icon at a time.
            bool contQuoteEmptyWhenOthersAreNot = beginQuote == "" && endQuote != "";
            // A continuer needs both a begin and an end mark; e.g. begin "«", end "" and continuer
            // "»" fails here once the end check has not already returned.
            bool contQuoteNotEmptyWhenOthersAreEmpty = (beginQuote == "" || endQuote == "") && contQuote != "";
            const string contQuoteErrorMsg = "Continuation quotation marks can not be specified without a begin and end quotation mark specified.";

            if (contQuoteEmptyWhenOthersAreNot)
            {
                errorProvider1.SetError(comboBegin, Localizer.Str("QuotationRulesForm_4",
                    "Starting quotation marks must be specified when ending quotation marks are specified."));
                return false;
            }

			if (endQuote == "" && beginQuote != "")
			{
				errorProvider1.SetError(comboEnd, Localizer.Str("QuotationRulesForm_5",
					"Ending quotation marks must be specified when starting quotation marks are specified."));
					return false;
			}
            if (contQuoteNotEmptyWhenOthersAreEmpty)
            {
                errorProvider1.SetError(comboContinuer, Localizer.Str("QuotationRulesForm_6", contQuoteErrorMsg));
                return false;
            }

            // The continue-at text is shared by all three levels, so one continuer at any level
            // makes it required.
            if (contQuote != "" && txtContinueAt.Text.Trim() == "")
            {
                errorProvider1.SetError(txtContinueAt, Localizer.Str("QuotationRulesForm_7",
                    "Cannot be blank if any Quote Continuer is specified."));
                return false;
            }

			// If all three quote characters do not have an alternate character, then there cannot
			// be a pair of quote characters where one has an alternate and the other does not.
			if (beginQuote.IndexOf('|') < 0)
			{
				if (endQuote.IndexOf('|') >= 0 || contQuote.IndexOf('|') >= 0)
				{
					errorProvider1.SetError(comboBegin,
						Localizer.Str("QuotationRulesForm_8",
						"Alternate quote must be specified for beginning quote if it is specified for other values."));
					return false;
				}
			}

			// Medial punctuation checking is only applicable when book is not 'Extra Materials'
			var language = scrText.Settings.DelegatedText && scrText.Settings.TranslationInfo.BaseScrText != null ?
				scrText.Settings.TranslationInfo.BaseScrText.Language :
				scrText.GetJoinedText(1).Language;

			// Determine if we want to show a hyperlink to the language settings form
			if (!string.IsNullOrEmpty(language.MedialPunctuation))
			{
				// The link to language settings is offered only when a quote character here is
				// also used in the text and that form is not already open.
				showLinkBegin = IsQuoteCharacterUsedInText(beginQuote, comboBegin) && !LanguageSettingsForm.AlreadyDisplayed;
				showLinkContinuer = IsQuoteCharacterUsedInText(contQuote, comboContinuer) && !LanguageSettingsForm.AlreadyDisplayed;
				showLinkEnd = IsQuoteCharacterUsedInText(endQuote, comboEnd) && !LanguageSettingsForm.AlreadyDisplayed;
			}

			// Alternates are checked for each combo only after the level-wide rules pass, so only
			// the first failing combo is marked.
			if (HasInvalidAlternates(comboBegin, true) || HasInvalidAlternates(comboContinuer, false) || HasInvalidAlternates(comboEnd, false))
				return false;

            // If any quote mark at this level has more than one character, recommend the optional-space setting
            if ((beginQuote.Length > 1 || contQuote.Length > 1 || endQuote.Length > 1) &&
                autoReplaceActions.AllowInvisibleCharacters && whitespaceCbx[numberOfQuoteLevels].SelectedIndex != iOptional)
            {
                warningProvider.SetError(whitespaceCbx[numberOfQuoteLevels], Localizer.Str("QuotationRulesForm_UseOptionalSpaceWarning",
                    "You have selected a multi-character quote mark.\nTo prevent unhelpful checking errors, we recommend selecting the " + '"' + "Spaces optional" + '"' + " setting."));
            }

			return true;
		}

        private bool ValidateConsistentWhitespace(HtmlScrComboBox combo = null, SeparatorComboBox cbx = null)
        {
            if (!autoReplaceActions.AllowInvisibleCharacters)
                return true;

            // Disable this until cbx has a value so that we aren't triggering an invalid index exception
            int index = (combo == null) ? -1 : Array.IndexOf(comboHtmlEditableComboBoxes, combo) % 3;

            if (cbx == null && index >= 0)
                cbx = whitespaceCbx[index];

            bool valid = true;

            // Walks comboHtmlEditableComboBoxes three entries at a time, one group per pass, for
            // at most three groups and nine combos.
            for (int attempted = 0, comboIndex = 0;
                 attempted < 3 && comboIndex < 9;
                 attempted++)
            {
                string beginQuote = GetQuoteFromCombo(comboHtmlEditableComboBoxes[comboIndex++]);
                string endQuote = GetQuoteFromCombo(comboHtmlEditableComboBoxes[comboIndex++]);
                string contQuote = GetQuoteFromCombo(comboHtmlEditableComboBoxes[comboIndex++]);
                string errorMsg = Localizer.Str("QuotationRulesForm_ConsistentWhitespace",
                    "When quote marks at different levels are the same, the whitespace must also be the same.");
                // Quote marks that are the same at different levels must use the same whitespace setting.
                valid &= CheckWhitespaceConsistency(beginQuote, endQuote, cbxFirstLevelSpace, cbxSecondLevelSpace, cbx ?? whitespaceCbx[attempted], errorMsg) &&
                        CheckWhitespaceConsistency(beginQuote, contQuote, cbxFirstLevelSpace, cbxThirdLevelSpace, cbx ?? whitespaceCbx[attempted], errorMsg) &&
                        CheckWhitespaceConsistency(endQuote, contQuote, cbxSecondLevelSpace, cbxThirdLevelSpace, cbx ?? whitespaceCbx[attempted], errorMsg);
            }

            return valid;
        }

        private bool CheckWhitespaceConsistency(string quote1, string quote2, SeparatorComboBox lev1Space, SeparatorComboBox lev2Space,
            SeparatorComboBox cbx, string errorMsg)
        {
            // Two empty marks are never a conflict, whatever spacing is selected.
            if (quote1 == quote2 && !string.IsNullOrEmpty(quote1) && lev1Space.SelectedIndex != lev2Space.SelectedIndex)
            {
                errorProvider1.SetError(lev1Space, errorMsg);
                errorProvider1.SetError(lev2Space, errorMsg);
                return false;
            }
            return true;
        }

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Validates the alternates according to the following rules:
		/// 1. If an alternate is specified, then the regular value is required.
		/// 2. If an alternate is specified, then one and only one alternate character is allowed.
		/// 3. An alternate specified for a beginning quote cannot be blank.
		/// </summary>
		/// <param name="combo">The combo containing the value to be validated.</param>
		/// <param name="beginningQuote">True to indicate that the value is for a beginning quote;
		/// othewise, false if the value is for a continuer or terminator quote.</param>
		/// <returns>
		/// true = failed validation
		/// false = passed validation
		/// </returns>
		/// ------------------------------------------------------------------------------------
		private bool HasInvalidAlternates(HtmlEditableComboBox combo, bool beginningQuote)
		{
			string val = combo.Text;
			int pos = val.IndexOf('|');

			// IndexOf and LastIndexOf differ only when '|' appears at least twice; with no '|'
			// both are -1.
			if (pos != val.LastIndexOf('|'))
			{
				errorProvider1.SetError(combo, Localizer.Str("QuotationRulesForm_11",
					"Only one alternate value can be specified."));
				return true;
			}

			// "|»" or " |»" fails: an alternate needs a non-blank primary before it.
			if (pos >= 0 && val.Substring(0, pos).Trim() == "")
			{
				errorProvider1.SetError(combo, Localizer.Str("QuotationRulesForm_12",
					"Primary value cannot be blank."));
				return true;
			}
			// For a begin mark, a trailing '|' means a blank alternate; for continuers and end
			// marks it is allowed.
			if (beginningQuote && pos >= 0 && pos == val.Length - 1)
			{
				errorProvider1.SetError(combo, Localizer.Str("QuotationRulesForm_13",
					"Alternate value for beginning quote cannot be blank."));
				return true;
			}
			return false;
		}

		/// ------------------------------------------------------------------------------------
		private static string GetQuoteFromCombo(HtmlEditableComboBox comboBegin)
		{
			// The none entry in the list counts as no mark, so callers compare against "" only.
			string val = comboBegin.Text.Trim();

			return (val == none) ? "" : val;
		}

        /// ------------------------------------------------------------------------------------
        private void InitializeComboBoxesFont()
		{
			InitializeComboBoxFont(comboQuoteBegin);
			InitializeComboBoxFont(comboQuoteContinuer);
			InitializeComboBoxFont(comboQuoteEnd);
			InitializeComboBoxFont(comboQuoteInQuoteBegin);
			InitializeComboBoxFont(comboQuoteInQuoteContinuer);
			InitializeComboBoxFont(comboQuoteInQuoteEnd);
			InitializeComboBoxFont(comboQuoteInQuoteInQuoteBegin);
			InitializeComboBoxFont(comboQuoteInQuoteInQuoteContinuer);
			InitializeComboBoxFont(comboQuoteInQuoteInQuoteEnd);
		}

        /// ------------------------------------------------------------------------------------
        private void InitializeComboBoxFont(HtmlEditableComboBox comboBox)
		{
			// The selection font isn't the same as the font for the drop-down list,
			// so we need to create the font for the drop-down list ourselves.
			comboBox.Font = FontForControls();
		}

		private Font FontForControls()
		{
			// The combos use the project font, 20% larger but capped at 22 points; e.g. 12 gives
			// 14.4, 20 gives 22.
			float size = Math.Min(scrText.Language.FontSize * 1.2f, 22);
			return new Font(scrText.Language.FontName, size);
		}

        /// ------------------------------------------------------------------------------------
		/// <summary>
		/// Validates all of the fields on the form according to the following rules:
		/// 1. The begining quote maybe be empty only if the other two are also empty.
		/// 2. If the beginning quote is specified, so also the terminator.
		/// 3. The beginning quote may not be blank if the continuer and terminator are specified.
		/// </summary>
		/// <returns>
		/// true = passed validation
		/// false = failed validation
		/// </returns>
		/// ------------------------------------------------------------------------------------
		private bool ValidateFields(HtmlScrComboBox combo = null)
		{
			// Setting the first-level begin mark to none clears every level and counts as valid,
			// so saving with no quotation rules is always possible for an editor.
			if (comboQuoteBegin.Text.Trim() == none)
			{
				cmdOK.Enabled = canEdit;
				SetAllFieldsToNone();
				ResetAllErrors();
				hasErrorOnQuote = false;
				return true;
			}

			// The whitespace issue is a bit different, so we don't want to reset that here
			ResetWhitespaceErrors(whitespaceCbx);

			bool valid, linkBegin, linkContinuer, linkEnd;
			valid = ValidateQuoteLevel(comboQuoteBegin, comboQuoteContinuer, comboQuoteEnd,
				out linkBegin, out linkContinuer, out linkEnd);

			linkLanguageSettings1.Visible = linkBegin;
			linkLanguageSettings2.Visible = linkContinuer;
			linkLanguageSettings3.Visible = linkEnd;

			// &= still runs every level, so each level's links and errors are refreshed even after
			// an earlier level fails.
			valid &= ValidateQuoteLevel(comboQuoteInQuoteBegin, comboQuoteInQuoteContinuer, comboQuoteInQuoteEnd,
				out linkBegin, out linkContinuer, out linkEnd);

			linkLanguageSettings4.Visible = linkBegin;
			linkLanguageSettings5.Visible = linkContinuer;
			linkLanguageSettings6.Visible = linkEnd;

			valid &= ValidateQuoteLevel(comboQuoteInQuoteInQuoteBegin, comboQuoteInQuoteInQuoteContinuer,
				comboQuoteInQuoteInQuoteEnd, out linkBegin, out linkContinuer, out linkEnd);

			linkLanguageSettings7.Visible = linkBegin;
			linkLanguageSettings8.Visible = linkContinuer;
			linkLanguageSettings9.Visible = linkEnd;

			// hasErrorOnQuote reflects only the mark rules; spacing errors below disable OK but do
			// not set it.
			hasErrorOnQuote = !valid;

			valid &= ValidateConsistentWhitespace(combo);
			valid &= ValidateSpacesOptionalConsistency();
			ValidateSpacesOptionalQuotes();

			if (!valid)
			{
				cmdOK.Enabled = false;
				return false;
			}

			// The third level may be set only if the second level is; this runs last, after the
			// other checks pass.
			if (comboQuoteInQuoteBegin.Text.Trim() == none && comboQuoteInQuoteInQuoteBegin.Text.Trim() != none)
			{
				errorProvider1.SetError(comboQuoteInQuoteInQuoteBegin,
					Localizer.Str("QuotationRulesForm_14",
					"If you specify quotation marks for Quotes in Quotes in Quotes you must also specify quotation marks for Quotes in Quotes."));
				hasErrorOnQuote = true;
				cmdOK.Enabled = false;
				return false;
			}

			cmdOK.Enabled = canEdit;
			hasErrorOnQuote = false;
			return true;
		}

        private void SetAllFieldsToNone()
        {
            // Raised while the combos are filled so their change handlers do not treat the reset
            // as an edit.
            initializing = true; // so that the change doesn't count as having values changed

            comboQuoteBegin.Text = none;  // not "None"
            comboQuoteContinuer.Text = none;  // not "None"
            comboQuoteEnd.Text = none;
            comboQuoteInQuoteBegin.Text = none;
            comboQuoteInQuoteContinuer.Text = none;
            comboQuoteInQuoteEnd.Text = none;
            comboQuoteInQuoteInQuoteBegin.Text = none;
            comboQuoteInQuoteInQuoteContinuer.Text = none;
            comboQuoteInQuoteInQuoteEnd.Text = none;
            if (autoReplaceActions.AllowInvisibleCharacters)
                cbxFirstLevelSpace.SelectedIndex = cbxSecondLevelSpace.SelectedIndex = cbxThirdLevelSpace.SelectedIndex = iNotAllowed;
            chkFlagAllQuotes.Checked = false;
            chkQuoteClosesAllQuoteLevels.Checked = false;
            chkShowAlternateExample.Checked = false;
            txtContinueAt.Text = "";

            initializing = false;
        }

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Sets values for quotation marks into the ScrText as well as the checkboxes.
		/// </summary>
		/// ------------------------------------------------------------------------------------
        private void SetValuesIntoScrText()
        {
            // Begin and end marks, alternates included, are stored as entered; the continuer's
            // second part is always saved empty.
            scrText.Settings.Quotes = new QuoteMarks(GetQuoteFromCombo(comboQuoteBegin), GetQuoteFromCombo(comboQuoteEnd));
            scrText.Settings.InnerQuotes = new QuoteMarks(GetQuoteFromCombo(comboQuoteInQuoteBegin), GetQuoteFromCombo(comboQuoteInQuoteEnd));
            scrText.Settings.InnerInnerQuotes = new QuoteMarks(GetQuoteFromCombo(comboQuoteInQuoteInQuoteBegin), GetQuoteFromCombo(comboQuoteInQuoteInQuoteEnd));

            scrText.Settings.Continuer = new ContinuerMarks(GetQuoteFromCombo(comboQuoteContinuer), "");
            scrText.Settings.InnerContinuer = new ContinuerMarks(GetQuoteFromCombo(comboQuoteInQuoteContinuer), "");
            scrText.Settings.InnerInnerContinuer = new ContinuerMarks(GetQuoteFromCombo(comboQuoteInQuoteInQuoteContinuer), "");

            if (autoReplaceActions.AllowInvisibleCharacters)
            {
                scrText.Settings.QuoteFirstLevelSpace = GetSpaceCharacter(cbxFirstLevelSpace);
                scrText.Settings.QuoteSecondLevelSpace = GetSpaceCharacter(cbxSecondLevelSpace);
                scrText.Settings.QuoteThirdLevelSpace = GetSpaceCharacter(cbxThirdLevelSpace);
                // Spacing settings are written only when invisible characters are allowed,
                // matching ValuesHaveChanged.
                AutoReplaceSetting.Set(this, scrText, autoReplaceActions.ShowInvisibleCharacters);
            }

            scrText.Settings.VerboseQuotes = chkFlagAllQuotes.Checked;
            scrText.Settings.QuoteClosesAllQuoteLevels = chkQuoteClosesAllQuoteLevels.Checked;

            scrText.Settings.ContinueAt = txtContinueAt.Text;
            scrText.Settings.QuotationTypesOption = QuotationTypesOptionBasedOnRadioButtons;
            // Recommended settings clear both type lists so no custom choices are stored alongside
            // them.
            if (rdoRecommendedSettings.Checked)
                scrText.Settings.ExpectedQuoteTypes = scrText.Settings.UnexpectedQuoteTypes = null;
            else
                SaveQuoteTypeSelections(scrText.Settings);
            scrText.Settings.QuoteTypesCheckEnabled = chkEnableQuoteTypes.Checked;

            scrText.Settings.ApplyQuoteRulesInFootnoteCitations = chkFootnoteCitations.Checked;

            // All settings above are assigned first so this single save writes them together.
            scrText.Settings.Save(true);
        }

        private QuotationTypesSettingsOption QuotationTypesOptionBasedOnRadioButtons
        {
            get { return rdoRecommendedSettings.Checked ? QuotationTypesSettingsOption.RecommendedSettings :
                QuotationTypesSettingsOption.CustomSettings; }
        }

        private void SaveQuoteTypeSelections(ProjectSettings settings)
        {
            StringBuilder expectedQuoteTypes = new StringBuilder();
            StringBuilder unexpectedQuoteTypes = new StringBuilder();
            // Index 0 means expected, 1 unexpected and 2 neither; entries at index 2 go in neither
            // list.
            foreach (ComboBox quoteTypeComboBox in quoteTypeComboBoxes.Where(c => c.SelectedIndex != kOptional))
            {
                var expected = quoteTypeComboBox.SelectedIndex == kAlways;
                var attrPairs = expected ? expectedQuoteTypes : unexpectedQuoteTypes;
                AddType(attrPairs, quoteTypeComboBox);
            }

            settings.ExpectedQuoteTypes = expectedQuoteTypes.ToString();
            settings.UnexpectedQuoteTypes = unexpectedQuoteTypes.ToString();
        }

        void AddType(StringBuilder sb, ComboBox combo)
        {
            // Builds a comma-separated list, e.g. two expected types give "A,B" with no trailing
            // comma.
            if (sb.Length > 0)
                sb.Append(",");
            sb.Append((QuoteType)combo.Tag);
        }

        private bool DidQuoteTypeSelectionsChange()
        {
            // Each matching type is removed from the prior lists, so anything still left means a
            // type was dropped or moved to "neither".
            var priorExpecteds = scrText.Settings.ExpectedQuoteTypes.GetQuoteTypes();
            var priorUnexpecteds = scrText.Settings.UnexpectedQuoteTypes.GetQuoteTypes();
            foreach (var control in tableLayoutPanelQuoteTypes.Controls.OfType<ComboBox>())
            {
                var quoteType = (QuoteType) control.Tag;
                if (control.SelectedIndex == kAlways)
                {
                    if (!priorExpecteds.Contains(quoteType))
                        return true;
                    priorExpecteds.Remove(quoteType);
                }
                else if (control.SelectedIndex == kNever)
                {
                    if (!priorUnexpecteds.Contains(quoteType))
                        return true;
                    priorUnexpecteds.Remove(quoteType);
                }
            }
            return priorExpecteds.Any() || priorUnexpecteds.Any();
        }

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Sets the enabled state of all controls
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void SetEnabledStates()
		{
			// First check the options specific to the quote options group
			SetQuoteOptionsCheckboxStates();

			// Only an administrator on a writable project keeps the controls enabled; everyone
			// else falls through to the read-only setup below.
			if (scrText.Permissions.AmAdministrator && scrText.FileManager.IsWritable)
			{
				if (scrText.Settings.IsStudyBibleAdditions)
				{
					chkEnableQuoteTypes.Enabled = false;
					// Study Bible additions always have the quote-type check turned off, and that
					// value is saved with the settings.
					scrText.Settings.QuoteTypesCheckEnabled = false;
				}
				if (!scrText.Settings.QuoteTypesCheckEnabled)
					SetQuoteTypeEnabledStates(false);
				return;
			}

            // canEdit stays false so later validation never re-enables OK.
            canEdit = false;
			cmdOK.Enabled = false;

			// We are here because we don't have permission to edit the settings.
			comboQuoteBegin.Enabled = false;
			comboQuoteContinuer.Enabled = false;
			comboQuoteEnd.Enabled = false;
			comboQuoteInQuoteBegin.Enabled = false;
			comboQuoteInQuoteContinuer.Enabled = false;
			comboQuoteInQuoteEnd.Enabled = false;
			comboQuoteInQuoteInQuoteBegin.Enabled = false;
			comboQuoteInQuoteInQuoteContinuer.Enabled = false;
			comboQuoteInQuoteInQuoteEnd.Enabled = false;
			cbxFirstLevelSpace.Enabled = false;
			cbxSecondLevelSpace.Enabled = false;
			cbxThirdLevelSpace.Enabled = false;
			txtContinueAt.Enabled = false;
			chkFlagAllQuotes.Enabled = false;
			chkQuoteClosesAllQuoteLevels.Enabled = false;
			cmdCopyRules.Enabled = false;
			chkEnableQuoteTypes.Enabled = false;
            chkFootnoteCitations.Enabled = false;
			SetQuoteTypeEnabledStates(false);
		}

        private void SetQuoteTypeEnabledStates(bool enabled)
        {
            rdoCustomSettings.Enabled = enabled;
            rdoRecommendedSettings.Enabled = enabled;
            comboNormalOrDialogue.Enabled = enabled;
            comboQuotation.Enabled = enabled;
            comboImplicitWithPotentialSelfQuote.Enabled = enabled;
            comboImplicit.Enabled = enabled;
            comboPotential.Enabled = enabled;
            comboIndirect.Enabled = enabled;
            comboHypothetical.Enabled = enabled;
        }

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Sets the quote options check box enabled states, according to the following rules
		/// 1. "Show quote alternate as example" is only enabled, if at least one alternate
		/// value is being used.
		/// 2. "Quote closes all quote levels" is only disabled, if the ending quote is in use
		/// at a different level (i.e. the same value for ending quote used for all three
		/// quote levels). If this is disabled, then it is also unchecked.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void SetQuoteOptionsCheckboxStates()
		{
			ConditionallyEnableCheckbox(chkShowAlternateExample, HasAlternateValues());
			ConditionallyEnableCheckbox(chkQuoteClosesAllQuoteLevels, !HasSameClosingQuoteAtDifferentLevels());
		}

        private void ConditionallyEnableCheckbox(CheckBox chk, bool enable)
        {
            if (enable)
            {
                chk.Enabled = true;
            }
            else
            {
                chk.Enabled = false;
                // A disabled box is also unchecked so a setting that cannot apply is never saved
                // as on.
                chk.Checked = false;
            }
        }

		private bool HasAlternateValues()
		{
			return comboQuoteBegin.Text.Contains('|') ||
				comboQuoteContinuer.Text.Contains('|') ||
				comboQuoteEnd.Text.Contains('|') ||
				comboQuoteInQuoteBegin.Text.Contains('|') ||
				comboQuoteInQuoteContinuer.Text.Contains('|') ||
				comboQuoteInQuoteEnd.Text.Contains('|') ||
				comboQuoteInQuoteInQuoteBegin.Text.Contains('|') ||
				comboQuoteInQuoteInQuoteContinuer.Text.Contains('|') ||
				comboQuoteInQuoteInQuoteEnd.Text.Contains('|');
		}

        /// <summary>
        /// The end quotes need to delmited uniquely at all three levels to support PT's quotation-rule checks,
        /// but some existing projects in the field are using the same end quote mark at two levels.
        /// This function provides a hint about whether or not an existing project is using this alternative
        /// set of quotation rules so that the "Quote closes all quote levels" checkbox can be disabled.
        /// </summary>
		private bool HasSameClosingQuoteAtDifferentLevels()
		{
            string endQuote = GetQuoteFromCombo(comboQuoteEnd);
            string endQuoteNestedAt2ndLevel = GetQuoteFromCombo(comboQuoteInQuoteEnd);
            string endQuoteNestedAt3rdLevel = GetQuoteFromCombo(comboQuoteInQuoteInQuoteEnd);
			// True when any two levels share the same non-empty end mark; two empty end marks do
			// not count.
			return (endQuote != "" && (endQuoteNestedAt2ndLevel == endQuote || endQuoteNestedAt3rdLevel == endQuote)) ||
				(endQuoteNestedAt2ndLevel != "" && endQuoteNestedAt3rdLevel == endQuoteNestedAt2ndLevel);
		}

		/// <summary>
		/// Sets the help text for the selected tab
		/// </summary>
		private void SetHelpControlBoxText()
		{
			// The third tab is the only remaining one, so it gets the footnote citation help by
			// default.
			if (tabCtrlQuotationRules.SelectedTab == tabQuoteMarks)
				helpBoxControl1.Text = Localizer.Str("QuotationRulesForm_15",
					"Specify how quotations are marked with punctuation. " +
						"Hover mouse over each label for a description of that field.");
			else if (tabCtrlQuotationRules.SelectedTab == tabQuoteLocations)
				helpBoxControl1.Text = Localizer.Str("QuotationRulesForm_16",
								  "Only a project administrator can enable this tab." + "\n\n" +
					"Specify whether Paratext should report an error:" + "\n" +
					"- when quote marks are missing from verses where they should be used; and/or" + "\n" +
					"- when quote marks appear in verses where they should not be used.");
			else
				helpBoxControl1.Text = Localizer.Str("QuotationRulesForm_TextAssociatedWithFqFqaOrXqMayOccasionallyIncludeAPartial" +
					"Quotation", "Text associated with \\fq, \\fqa, or \\xq may occasionally include a partial quotation with an " +
					"unmatched opening or closing quote mark, such as \\fq Jesus said, “Forgive them, Father... " +
					"Tick the checkbox if you want the Quotations check to report this as an error, or untick the checkbox to " +
					"exclude \\fq, \\fqa and \\xq content from the Quotation check.");
		}
	}
}
