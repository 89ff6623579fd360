/*
 * Edits the replacement text of one autoreplace entry. The constructor places the form at the
 * given screen position and loads the entry's current value. Every text change runs
 * UpdateErrorProvider, which checks the trimmed text, shows an error icon and disables OK when the
 * text is invalid. OK runs the same checks again and closes only when they pass. The caller then
 * reads AutoReplaceValue. Restore default puts back the built-in value for the entry's code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.AutoCorrect;
using NetLoc;
using Paratext.Base.Themes;
using PtxUtils.AutoReplace;

namespace Paratext.Base.AutoReplace
{
    public partial class EditAutoReplace : Form
    {
        private readonly IEnumerable<AutoReplaceEntry> _entries;
        private readonly AutoReplaceEntry _entry;
        private readonly ScrText loadedScrText;

        /// <summary>
        /// Trimmed the same way as in validation, so "  x " is returned as "x".
        /// </summary>
        public string AutoReplaceValue
        {
            get
            {
                return txtReplaceVal.Text.Trim();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EditAutoReplace"/> class.
        /// </summary>
        /// <param name="positionX">Position of the dialog box</param>
        /// <param name="positionY">Position of the dialog box</param>
        /// <param name="entry">AutoReplace entry</param>
        /// <param name="entries">All existing autoReplace key-values</param>
        public EditAutoReplace(int positionX, int positionY, AutoReplaceEntry entry, IEnumerable<AutoReplaceEntry> entries, ScrText scrText)
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
            // These coordinates take effect because the designer sets StartPosition to Manual.
            Left = positionX;
            Top = positionY;
            _entries = entries;
            // Both fields must be set before the text box is filled, because setting Text raises
            // TextChanged and its handler reads them.
            _entry = entry;
            txtReplaceVal.Text = _entry.ReplaceVal;
            Text = @"Edit autoreplace: " + entry.Name;

            loadedScrText = scrText;
        }

        private void btnRestoreDefault_Click(object sender, EventArgs e)
        {
            // First throws InvalidOperationException if no default entry shares this entry's code.
            txtReplaceVal.Text = AutoReplaceEntry.DefaultEntries.Values.First(ent => ent.Code == _entry.Code).ReplaceVal;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string replaceVal = txtReplaceVal.Text.Trim();
            if (String.Equals(_entry.ReplaceVal, replaceVal, StringComparison.OrdinalIgnoreCase))
            {
                DialogResult = DialogResult.Cancel;
            }
            // If the checks fail, the dialog stays open with the error shown and the handler
            // returns without closing.
            if (!UpdateErrorProvider())
            {
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void txtReplaceVal_TextChanged(object sender, EventArgs e)
        {
            // Only the valid case is handled here; on failure UpdateErrorProvider has already
            // disabled OK and set the error.
            if (UpdateErrorProvider())
            {
                btnOk.Enabled = true;
                errorProvider1.Clear();
            }
        }

        /// <summary>
        /// Checks run in order and the first failure sets the message, disables OK and returns
        /// false. An unchanged value passes at once, but the comparison is case-sensitive, so "Ab"
        /// changed to "ab" goes on to the later checks.
        /// </summary>
        private bool UpdateErrorProvider()
        {
            string replaceVal = txtReplaceVal.Text.Trim();
            if (string.Equals(_entry.ReplaceVal, replaceVal, StringComparison.Ordinal))
            {
                // if the text remains unchanged from the original then no more validation is required
                return true;
            }
            if (String.IsNullOrWhiteSpace(replaceVal))
            {
                errorProvider1.SetError(txtReplaceVal, Localizer.Str("EditAutoReplace_1", "Autoreplace text cannot be empty"));
                btnOk.Enabled = false;
                return false;
            }
            if (replaceVal.Contains(@"\"))
            {
                errorProvider1.SetError(txtReplaceVal, Localizer.Str("EditAutoReplace_3", "Autoreplace cannot contain the \\ character"));
                btnOk.Enabled = false;
                return false;
            }
            // Matching is ordinal, so a value differing from an existing one only in case is not
            // counted as a duplicate.
            if (_entries.Any(entry => String.Equals(entry.ReplaceVal, replaceVal, StringComparison.Ordinal)))
            {
                errorProvider1.SetError(txtReplaceVal, Localizer.Str("EditAutoReplace_2", "Autoreplace text cannot be duplicated"));
                btnOk.Enabled = false;
                return false;
            }

            // With no project loaded, the check against the project's AutoCorrect replacements is
            // skipped and the value is accepted.
            if (loadedScrText != null)
            {
                IEnumerable<string> allACEntryReplaceVals = loadedScrText.AutoCorrect.Entries.Select(acEntry => acEntry.Replacement);
                foreach (string acReplaceVal in allACEntryReplaceVals)
                {
                    if (string.Equals(replaceVal, acReplaceVal, StringComparison.Ordinal))
                    {
                        errorProvider1.SetError(txtReplaceVal, Localizer.Str("EditAutoReplace_4", "Autoreplace text is already defined in project directory"));
                        btnOk.Enabled = false;
                        return false;
                    }
                }
            }
            
            return true;
        }
    }
}
