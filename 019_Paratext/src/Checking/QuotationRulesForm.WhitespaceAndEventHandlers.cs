/*
 * This code configures and drives a quotation rules dialog: it adds per-level whitespace combos,
 * validates quote-mark and whitespace input, previews the example text and handles saving and
 * closing. Whitespace combo positions map by index onto SpaceCharacters, where position 8 means no
 * space and 9 means spaces optional. Edits run ValidateFields, then alternate the example box
 * between a view computed for the changed combo and the full example on exampleTimer. The flags
 * initializing, combosReady, isProgmaticChange and restoringQuoteCheckingSelections make handlers
 * ignore changes made by code. clearedForClosing and userNeedsClosingExplanation decide whether
 * closing prompts to save.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GlyssenCharacters;
using NetLoc;
using Paratext.Base;
using Paratext.Base.AutoReplace;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.ToolsMenu;
using PtxUtils;
using PtxUtils.AutoReplace;
using PtxUtils.Progress;
using PtxUtils.UI;

namespace Paratext.Checking
{
	public sealed partial class QuotationRulesForm : Form
	{
		private void AddWhitespaceSupportControl()
		{
			// The extra whitespace column is added only when the project allows invisible
			// characters. The three combos go beside quote rows 2, 4 and 6, with label4 as their
			// header in row 0.
			if (scrText.Settings.AllowInvisibleChars)
			{
				tableLayoutPanelExample.Controls.Add(toolStrip1, 0, 0);
				visibleTableLayoutPanel.ColumnCount++;
				visibleTableLayoutPanel.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 26);
				visibleTableLayoutPanel.ColumnStyles[2] = new ColumnStyle(SizeType.Percent, 26);
				visibleTableLayoutPanel.ColumnStyles[3] = new ColumnStyle(SizeType.Percent, 26);
				visibleTableLayoutPanel.ColumnStyles.Insert(4, new ColumnStyle(SizeType.Percent, 30));
				visibleTableLayoutPanel.Controls.Add(whitespaceCbx[0], 4, 2);
				visibleTableLayoutPanel.Controls.Add(whitespaceCbx[1], 4, 4);
				visibleTableLayoutPanel.Controls.Add(whitespaceCbx[2], 4, 6);
				visibleTableLayoutPanel.Controls.Add(label4, 4, 0);
				// txtContinueAt spans four columns so it reaches across the new column.
				visibleTableLayoutPanel.SetColumnSpan(txtContinueAt, 4);
				label4.BackColor = label1.BackColor;
				MinimumSize = new Size(750, MinimumSize.Height);
				LoadSpaceCombo(whitespaceCbx);
			}
			// Auto-replace button actions are set up even when invisible characters are not
			// allowed. Non-administrators get a read-only view. The change handler is attached
			// before the two show/allow values are assigned.
			autoReplaceActions = new AutoReplaceButtonActions(showSpacesButton, null, null, true);
			autoReplaceActions.CharactersToShow = CharacterTypes.InvisibleRegular;
			autoReplaceActions.ForceReadOnly = !scrText.Permissions.AmAdministrator;
			autoReplaceActions.HideAutoReplaceColumn = true; // Not bothering with Auto-replace for now
			autoReplaceActions.ShowInvisibleCharactersChanged += autoReplaceActions_ShowInvisibleCharactersChanged;
			autoReplaceActions.AllowInvisibleCharacters = scrText.Settings.AllowInvisibleChars;
			autoReplaceActions.ShowInvisibleCharacters = AutoReplaceSetting.Get(this, scrText);
		}

		/// <summary>
		/// Each combo gets ten entries in a fixed order: eight named spaces at 0–7, "Space not
		/// allowed" at 8 after a separator, and "Spaces optional" at 9. SetSpaceComboIndex and
		/// GetSpaceCharacter depend on these positions. Items are cleared first, so reloading adds
		/// no duplicates.
		/// </summary>
		private void LoadSpaceCombo(params SeparatorComboBox[] spaceCombos)
		{
			foreach (SeparatorComboBox combo in spaceCombos)
			{
				combo.Items.Clear();
				combo.AddString(AutoReplaceEntry.GetLocalizedName("Em Space"));
				combo.AddString(AutoReplaceEntry.GetLocalizedName("En Space"));
				combo.AddString(AutoReplaceEntry.GetLocalizedName("Simple Space"));
				combo.AddString(AutoReplaceEntry.GetLocalizedName("No-Break Space"));
				combo.AddString(AutoReplaceEntry.GetLocalizedName("Narrow No-Break Space"));
				combo.AddString(AutoReplaceEntry.GetLocalizedName("Thin Space"));
				combo.AddString(AutoReplaceEntry.GetLocalizedName("Hair Space"));
				combo.AddString(AutoReplaceEntry.GetLocalizedName("Ideographic Space (CJK)"));
				combo.AddStringWithSeparator(Localizer.Str("QuotationRulesForm_SpaceNotAllowed", "Space not allowed"));
				combo.AddString(Localizer.Str("QuotationRulesForm_SpacesOptional", "Spaces optional"));

				// The drop-down is made tall enough to show every entry without scrolling. For
				// example, 10 items at item height 15 gives 155. It grows but is never reduced.
				var calculatedHeight = combo.Items.Count * combo.ItemHeight + 5;
				if (calculatedHeight > combo.DropDownHeight)
					combo.DropDownHeight = calculatedHeight;
			}
		}

		private void SetSpaceComboIndex(ComboBox spaceCombo, string character)
		{
			// A character not found in SpaceCharacters falls back to 9 (optional) when any quote
			// mark is multi-character, and otherwise to 8 (none).
			var index = Array.IndexOf(SpaceCharacters, character);
			index = index >= 0 ? index : (HasMultipleCharQuoteMarks() ? /*ANY*/ 9 : /*NONE*/ 8);
			spaceCombo.SelectedIndex = index;
		}

		private string GetSpaceCharacter(ComboBox spaceCombox, bool forExamples = false)
		{
			// A selection of -1 or past the end of SpaceCharacters returns "????". For examples,
			// "ANY" becomes an empty string, so the preview inserts no space.
			int index = spaceCombox.SelectedIndex;
			if (index >= 0 && index < SpaceCharacters.Length)
			{
				var space = SpaceCharacters[index];
				return forExamples && space == "ANY" ? "" : space;
			}
			return "????";
		}

		private bool HasMultipleCharQuoteMarks()
		{
			// A mark counts as multi-character when it has no bar and is longer than one
			// character, as with "<<". It also counts when it has text on both sides of a bar and
			// either side is longer than one, as with "<<|>>". "«|»" does not count, and a bar at
			// either end, as in "|»", is ignored. Empty text and none are skipped.
			foreach (var c in comboHtmlEditableComboBoxes)
			{
				if (!string.IsNullOrEmpty(c.Text) && c.Text != none)
				{
					if(c.Text.Length > 1 && !c.Text.Contains('|'))
						return true;
					int barIndex = c.Text.IndexOf('|');
					if (barIndex > 0 && barIndex < c.Text.Length - 1)
					{
						string opening = c.Text.Substring(0, barIndex);
						string closing = c.Text.Substring(barIndex + 1);
						if (opening.Length > 1 || closing.Length > 1)
							return true;
					}
				}
			}
			return false;
		}

		private bool ValidateSpacesOptionalConsistency()
		{
			var errorMsg = Localizer.Str("QuotationRulesForm_ConsistentSpacesOptional",
				"When one quote level is set to Spaces optional, the other quote levels must be set to Spaces optional as well.");
			// If any level is set to optional, every used level must be optional too.
			var anySpacesOptional = whitespaceCbx.Any(cbx => cbx.SelectedIndex == iOptional);
			var hasError = false;

			// The first three quote combos pair by index with the three whitespace combos. Levels
			// whose quote is none are skipped.
			for (int i = 0; i < 3; i++)
			{
				var quoteCombo = comboHtmlEditableComboBoxes[i];
				if (quoteCombo.Text == none)
					continue;
				var whitespaceCombo = whitespaceCbx[i];
				// An error already on a whitespace combo is left as it is rather than overwritten.
				if (!string.IsNullOrEmpty(errorProvider1.GetError(whitespaceCombo)))
					continue;
				// A consistent level gets a null error, which clears any earlier consistency
				// message.
				var setError = (anySpacesOptional && whitespaceCombo.SelectedIndex != iOptional) ? errorMsg : null;
				errorProvider1.SetError(whitespaceCombo, setError);
				hasError |= setError != null;
			}
			return !hasError;
		}

		private void ValidateSpacesOptionalQuotes()
		{
			var anySpacesOptional = whitespaceCbx.Any(cbx => cbx.SelectedIndex == iOptional);
			// The warning shows only when "Spaces optional" is chosen and no quote mark is
			// multi-character.
			if (anySpacesOptional && !HasMultipleCharQuoteMarks())
			{
				rbnSpacesOptionalWarning.SetMessage(new ILabelSpan[]
				{
					new LabelTextSpan(Localizer.Str("QuotationRulesForm_OptionalSpaceWarning1",
						"The \"Spaces optional\" setting is strongly discouraged unless your project uses multi-character quote marks such as << to represent «.")),
					new LabelNewLineSpan(),
					new LabelTextSpan(Localizer.Str("QuotationRulesForm_OptionalSpaceWarning2",
						"See the Guide for further information."))
				});
				rbnSpacesOptionalWarning.Visible = true;
			}
			else
			{
				rbnSpacesOptionalWarning.Visible = false;
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			UpdateLocalizedStrings();
		}

		private void HandleComboTextChanged(object sender, EventArgs e)
		{
			// The selection is cleared before the guards, so it also happens during
			// initialization.
			RemoveSelection(sender, e);
			// The handler ignores changes made during setup, before the combos are ready, or by
			// the code itself.
			if (initializing || !combosReady || isProgmaticChange)
			{
				return;
			}

			var combo = (HtmlScrComboBox)sender;

			// Whitespace and U+XXXX escapes are stripped from the text. Input is flagged as an
			// error only when it is blank or when such a character follows the bar, in the closing
			// part.
			if (combo.Text.Any(Char.IsWhiteSpace) || Regex.IsMatch(combo.Text, @"[Uu]\+[0-9A-Fa-f]{4}"))
			{
				if (String.IsNullOrWhiteSpace(combo.Text) || Regex.IsMatch(combo.Text, @"\|\s") || Regex.IsMatch(combo.Text, @"\|[Uu]\+[0-9A-Fa-f]{4}"))
				{
					errorProvider1.SetError(combo, Localizer.Str("QuotationRulesForm_InvalidInput", "Whitespace is not allowed; please enter a valid quotation mark."));
					cmdOK.Enabled = false;
					hasErrorOnQuote = true;
				}
				// The flag makes the Text assignment below return early when it re-enters this
				// handler. It is cleared later on the UI thread.
				isProgmaticChange = true;
				// Escapes are removed before whitespace. For example, "U+00AB «" becomes " «" and
				// then "«", with no error raised.
				combo.Text = Regex.Replace(Regex.Replace(combo.Text, @"[Uu]\+[0-9A-Fa-f]{4}", ""), @"\s+", ""); 
				// The deferred step shows the full example at once, with no alternating preview.
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					isProgmaticChange = false;
					exampleTimer.Stop();
					textExample.Text = CalculateExampleText();
					textExample.Refresh();
				});
			}
			else
			{
				ValidateFields(combo);
				SetQuoteOptionsCheckboxStates();
				exampleTimer.Stop();
				// exampleTimer_Tick alternates between these two texts, starting from the one
				// computed for this combo.
				textExamples[0] = CalculateExampleText(combo);
				textExamples[1] = CalculateExampleText();
				textExampleIndex = 0;
				exampleTimer.Start();

				// For closing combos, the marks in all closers are split on '|'. If any mark
				// appears more than once, for example "»" used by two levels, "closes all levels"
				// is disabled and unchecked.
				if (combo.Enabled && combo.Name.EndsWith("End", StringComparison.Ordinal))
				{
					chkQuoteClosesAllQuoteLevels.Enabled = !closersComboBoxes.SelectMany(c => c.Text.Split('|')).GroupBy(s => s).Any(g => g.Count() > 1);
					if (!chkQuoteClosesAllQuoteLevels.Enabled)
						chkQuoteClosesAllQuoteLevels.Checked = false;
				}
			}
		}

		private void HandleWhiteSpaceIndexChanged(object sender, EventArgs e)
		{
			// Errors are reset and the optional-space warning is refreshed even during
			// initialization.
			ResetWhitespaceErrors(whitespaceCbx);
			ValidateSpacesOptionalQuotes();
			if (initializing)
				return;
			var whitespaceCombo = (SeparatorComboBox)sender;
			// Checks run in order and stop at the first failure. Full field validation runs only
			// when both whitespace checks pass.
			if (!ValidateSpacesOptionalConsistency())
				cmdOK.Enabled = false;
			else if (!ValidateConsistentWhitespace(null, whitespaceCombo))
				cmdOK.Enabled = false;
			else
				ValidateFields(null);
			exampleTimer.Stop();
			// The example is previewed with this whitespace combo, then alternates with the full
			// example.
			textExamples[0] = CalculateExampleText(null, (SeparatorComboBox)sender);
			textExamples[1] = CalculateExampleText();
			textExampleIndex = 0;
			exampleTimer.Start();
		}

		private void cmdCopyRules_Click(object sender, EventArgs e)
		{
			// The dialog title depends on the selected tab.
			string windowTitle = ReferenceEquals(tabCtrlQuotationRules.SelectedTab, tabQuoteMarks)
				? Localizer.Str("QuotationRulesForm_17", "Copy quote mark settings")
				: Localizer.Str("QuotationRulesForm_18", "Copy quotation type settings");
			string instructions = Localizer.Str("QuotationRulesForm_19", "Select project to copy from.");
			using (ProjectSelectionForm form = new ProjectSelectionForm(windowTitle, instructions))
			{
				DialogResult result = form.ShowDialog();
				// Cancelling or picking no project leaves the settings unchanged.
				if (result == DialogResult.Cancel || form.ScrText == null)
					return;
				GetValuesFromScrText(form.ScrText, true);
			}
			// Fields are revalidated after a copy to refresh errors and the OK button.
			ValidateFields(null);
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// Settings are saved and the form closed only when validation passes.
			if (ValidateFields(null))
			{
				SetValuesIntoScrText();
				// The flag stops the FormClosing handler from prompting again.
				clearedForClosing = true;
				Close();
			}
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			// Setting the flag closes the form without saving or prompting.
			clearedForClosing = true;
			Close();
		}

		private void QuotationRulesForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The timer is stopped and the full example shown, so closing never leaves a partial
			// preview.
			exampleTimer.Stop();
			textExample.Text = CalculateExampleText();
			textExample.Refresh();
			AlreadyDisplayed = false;

			// The form closes without a prompt once cleared, or when the project cannot be
			// written.
			if (clearedForClosing || !scrText.FileManager.IsWritable)
				return;

			// A prompt applies only to an administrator with unsaved changes.
			if (scrText.Permissions.AmAdministrator && scrText.FileManager.IsWritable && ValuesHaveChanged())
			{
				// While userNeedsClosingExplanation is false, no alert is shown. The flag is set
				// and the close cancelled, so the next attempt prompts.
				if (userNeedsClosingExplanation)
				{
					AlertResult result = Alert.Show(
						String.Format(Localizer.Str("QuotationRulesForm_20", "You have changed the quotation rules for the {0} project.  Do you wish to save these changes?"), scrText.Name),
						Localizer.Str("QuotationRulesForm_21", "Paratext"),
						AlertButtons.YesNoCancel, AlertLevel.Warning, AlertDefaultButton.Button1, false);
					// Button1 saves and lets the close go ahead, but only if the fields are valid.
					// Otherwise an error is shown and the close is cancelled.
					if (result == AlertResult.Button1)
					{
						if (ValidateFields(null))
						{
							SetValuesIntoScrText();
							return;
						}
						else
						{
							Alert.Show(Localizer.Str("QuotationRulesForm_22", "There are errors in the dialog box that you must fix."),
								Localizer.Str("QuotationRulesForm_23", "Paratext"), AlertButtons.OK, AlertLevel.Warning, AlertDefaultButton.Button1, false);
						}
					}
					// Button2 closes without saving. Button3 falls through and cancels the close.
					if (result == AlertResult.Button2)
						return;
				}

				userNeedsClosingExplanation = true;

				// The form is brought forward and restored so the user can see why the close was
				// refused.
				Activate();

				if (WindowState == FormWindowState.Minimized)
					WindowState = FormWindowState.Normal;
				e.Cancel = true;
			}
		}

		private void exampleTimer_Tick(object sender, EventArgs e)
		{
			// Four ticks show texts 0, 1, 0 and 1. The index then reaches 4 and the timer stops,
			// ending on the full example.
			textExample.Text = textExamples[textExampleIndex++ % 2];
			textExample.Refresh();

			if (textExampleIndex == 4)
			{
				exampleTimer.Stop();
			}
		}

		private void comboQuoteContinuer_SelectedIndexChanged(object sender, EventArgs e)
		{
			HandleComboTextChanged(sender, e);
			// With no level-1 continuer, levels 2 and 3 are cleared and disabled. Otherwise only
			// level 2 is enabled, and level 3 follows level 2's handler.
			if (comboQuoteContinuer.Text == none)
			{
				comboQuoteInQuoteContinuer.Text = none;
				comboQuoteInQuoteContinuer.Enabled = false;
				comboQuoteInQuoteInQuoteContinuer.Text = none;
				comboQuoteInQuoteInQuoteContinuer.Enabled = false;
			}
			else
				comboQuoteInQuoteContinuer.Enabled = true;
		}

		private void comboQuoteInQuoteContinuer_SelectedIndexChanged(object sender, EventArgs e)
		{
			HandleComboTextChanged(sender, e);
			if (comboQuoteInQuoteContinuer.Text == none)
				comboQuoteInQuoteInQuoteContinuer.Text = none;
			// Level 3 is enabled only when level 2 has a continuer.
			comboQuoteInQuoteInQuoteContinuer.Enabled = comboQuoteInQuoteContinuer.Text != none;
		}

		private void txtContinueAt_TextChanged(object sender, EventArgs e)
		{
			if (!initializing)
				ValidateFields(null);
		}

		private void chkShowAlternateExample_CheckedChanged(object sender, EventArgs e)
		{
			if (initializing) return;

			textExample.Text = CalculateExampleText();
			textExample.Refresh();
		}

		private void comboQuoteInQuoteInQuoteEnd_AfterControlReady(object sender, EventArgs e)
		{
			RemoveSelection(sender, e);
			// Until this is set, HandleComboTextChanged ignores every text change.
			combosReady = true;
		}

		private void LanguageSettingsLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			using (var languageSettingsDlg = new LanguageSettingsForm(scrText.Language, scrText, true, (LanguageId)null, (string)null, false, true, (ScrText)null))
			{
				languageSettingsDlg.SetSelectedTabPage("other");
				// Fields are revalidated only when the language settings dialog is accepted.
				if (languageSettingsDlg.ShowDialog() == DialogResult.OK)
					ValidateFields(null);
			}
		}

		private void tabCtrlQuotationRules_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ReferenceEquals(tabCtrlQuotationRules.SelectedTab, tabQuoteLocations))
			{
				cmdCopyRules.Text = Localizer.Str("QuotationRulesForm_24", "Copy quotation type settings...");
				// On the quote locations tab, copying needs administrator rights and enabled quote
				// types. Other tabs need administrator rights only.
				cmdCopyRules.Enabled = scrText.Permissions.AmAdministrator && chkEnableQuoteTypes.Checked;
			}
			else
			{
				cmdCopyRules.Text = this.defaultCopyRulesText;
				cmdCopyRules.Enabled = scrText.Permissions.AmAdministrator;
			}
			SetHelpControlBoxText();
		}

		private void HandleRecommendedSettingsCheckedChanged(object sender, EventArgs e)
		{
			// Radio buttons raise this event on uncheck as well, so only the newly checked one
			// acts.
			if (!rdoRecommendedSettings.Checked) return;

			SetRecommendedSetting();
		}

		private void HandleCustomSettingsCheckedChanged(object sender, EventArgs e)
		{
			if (!rdoCustomSettings.Checked) return;

			// Saved custom selections, if any, are restored under the guard so they are not
			// recorded as user edits.
			if (customQuoteTypeSettings != null)
				RestoreQuoteCheckingSelections(() => customQuoteTypeSettings.RestoreSettings());
		}

		private void RestoreQuoteCheckingSelections(Action action)
		{
			// The flag is reset in finally, so a failing action cannot leave quote-type edits
			// ignored.
			restoringQuoteCheckingSelections = true;
			try
			{
				action();
			}
			finally
			{
				restoringQuoteCheckingSelections = false;
			}
		}

		private void QuoteTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (restoringQuoteCheckingSelections)
				return;

			var combo = (ComboBox)sender;

			// A user edit under recommended settings discards the saved custom settings before
			// checking the custom radio. If HandleCustomSettingsCheckedChanged runs, it then has
			// nothing to restore.
			if (rdoRecommendedSettings.Checked)
			{
				customQuoteTypeSettings = null;
				rdoCustomSettings.Checked = true;
			}

			// The first edit snapshots all quote-type combos. Later edits record only the changed
			// combo.
			if (customQuoteTypeSettings == null)
			{
				customQuoteTypeSettings =
					new QuoteTypeSettings(quoteTypeComboBoxes);
			}
			else
			{
				customQuoteTypeSettings.SetComboSelection(combo);
			}
		}

		private void SetRecommendedSetting()
		{
			RestoreQuoteCheckingSelections(() => {
				// Each combo is reset to its default under the guard, so the custom settings stay
				// untouched.
				foreach (var combo in quoteTypeComboBoxes)
				{
					combo.SelectedIndex = GetDefaultSelectedIndex(combo);
				}
			});
		}

		private static int GetDefaultSelectedIndex(ComboBox combo)
		{
			// The combo's Tag must hold a QuoteType. Any value not listed throws.
			switch ((QuoteType)combo.Tag)
			{
				// Speech and quotations are expected to be marked, indirect and implicit speech not, the rest may be.
				case QuoteType.NormalOrDialogue:
				case QuoteType.Quotation:
				case QuoteType.Hypothetical:
				case QuoteType.Unknown:
					return kAlways;
				case QuoteType.Implicit:
				case QuoteType.Indirect:
					return kNever;
				case QuoteType.ImplicitWithPotentialSelfQuote:
				case QuoteType.Potential:
					return kOptional;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void ResizeSeparatorLine(object sender, EventArgs e)
		{
			// The separator line is widened to reach the right edge of comboNormalOrDialogue.
			this.lblSeparatorLine.Size = new Size(comboNormalOrDialogue.Width + comboNormalOrDialogue.Location.X, lblSeparatorLine.Size.Height);
		}

		private void RemoveSelection(object sender, EventArgs e)
		{
			((HtmlScrComboBox)sender).SelectionLength = 0;
		}

		/// <summary>
		/// A disabled checkbox raises no mouse events of its own, so moves over its parent decide
		/// when to show the tooltip. The flag keeps the tooltip from being shown again on every
		/// move, and hides it once the pointer leaves.
		/// </summary>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException",
			Justification = "Dislike ReSharper's suggestions. Doesn't understand the Control.GetChildAtPoint method and always thinks that text and parent can never be null.")]
		private void HandleMouseMove(object sender, MouseEventArgs e)
		{
			if (!chkQuoteClosesAllQuoteLevels.Enabled && ((Control)sender).GetChildAtPoint(e.Location) == chkQuoteClosesAllQuoteLevels)
			{
				if (!displayingToolTipForDisabledCheckbox)
				{
					string tip = Localizer.Str("QuotationRulesForm_25", "Disabled because different levels of quotes use the same closing quote mark");
					// The point is converted through the checkbox's parent into form coordinates
					// for the tooltip.
					var loc = PointToClient(chkQuoteClosesAllQuoteLevels.Parent.PointToScreen(e.Location));
					toolTip1.Show(tip, this, loc);
					displayingToolTipForDisabledCheckbox = true;
				}
			}
			else if (displayingToolTipForDisabledCheckbox)
			{
				toolTip1.Hide(chkQuoteClosesAllQuoteLevels);
				displayingToolTipForDisabledCheckbox = false;
			}
		}

		private void chkEnableQuoteTypes_CheckedChanged(object sender, EventArgs e)
		{
			// Only administrators can toggle quote-type controls and the copy button.
			if (scrText.Permissions.AmAdministrator)
			{
				SetQuoteTypeEnabledStates(chkEnableQuoteTypes.Checked);
				cmdCopyRules.Enabled = chkEnableQuoteTypes.Checked;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void autoReplaceActions_ShowInvisibleCharactersChanged(bool newValue)
		{
			// Whitespace markers in the example follow the show-invisible setting, and the example
			// is redrawn.
			textExample.ReplaceWhitespaceMarker = newValue;
			textExample.Text = CalculateExampleText();
			textExample.Refresh();
		}
	}
}
