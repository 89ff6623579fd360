using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.ToolsMenu;
using PtxUtils;
using Paratext.Checks;

namespace Paratext.Checking
{
    /// <summary>
    /// Repository lets you get an existing form, or create a new one.
    /// The same form is returned for a project and check as long as it is still open:
    /// it keeps a strong reference to the form and drops it when the form is closing.
    /// </summary>
    public static class InventoryFormRepository
    {
        /// <summary>
        /// Two keys are equal when they have the same check name and project, even if the data
        /// source or check instances differ.
        /// </summary>
        class EqualityComparer : IEqualityComparer<KeyValuePair<ChecksDataSource, ScriptureInventoryBase>>
        {
            public bool Equals(KeyValuePair<ChecksDataSource, ScriptureInventoryBase> x, 
                KeyValuePair<ChecksDataSource, ScriptureInventoryBase> y)
            {
                // Throws when a check has a null CheckName or a data source has a null ScrText.
                return x.Value.CheckName.Equals(y.Value.CheckName) && x.Key.ScrText.Equals(y.Key.ScrText);
            }

            public int GetHashCode(KeyValuePair<ChecksDataSource, ScriptureInventoryBase> obj)
            {
                return obj.Value.CheckName.GetHashCode() ^ obj.Key.ScrText.GetHashCode();
            }
        }

        /// <summary>
        /// This acts like a weak reference. When we close the dialog,
        /// we remove it and its ProjectAndCheck from here, so we don't keep references to things running checks.
        /// </summary>
        static readonly Dictionary<KeyValuePair<ChecksDataSource, ScriptureInventoryBase>, InventoryForm> runningInventoryForms =
            new Dictionary<KeyValuePair<ChecksDataSource, ScriptureInventoryBase>, InventoryForm>(new EqualityComparer());

        /// <summary>
        /// Get or create the desired InventoryForm for the project and the check.
        /// </summary>
        /// <param name="scrText">Project to run the inventory on</param>
        /// <param name="check">Check we are using for the inventory</param>
        /// <returns>Opened inventory form</returns>
        internal static InventoryForm Get(ScrText scrText, ScriptureInventoryBase check)
        {
            // A new data source is created and the check is initialized on every call, even when
            // an open form is reused; that form keeps its original source and check.
            ChecksDataSource checksDataSource = new ChecksDataSource(scrText);
            check.Initialize(checksDataSource);
            var key = new KeyValuePair<ChecksDataSource, ScriptureInventoryBase>(checksDataSource, check);

            if (!runningInventoryForms.TryGetValue(key, out InventoryForm frm))
            {
                // The form's help text is set only once, when the form is created.
                runningInventoryForms[key] = frm = new InventoryForm(scrText, checksDataSource, check);
                frm.HelpText = GetHelpText(check.Type);

                // not interested in WeakReferences. Remove the strong references if the form closes.
                frm.FormClosing += (sender, args) =>
                {
                    // we don't want a strong reference to this form.
                    runningInventoryForms.Remove(key);
                };
            }

            return frm;
        }

        /// <summary>
        /// Disposes every open form and then empties the map; FormClosing handlers are not relied
        /// on here.
        /// </summary>
        internal static void ClearRunningForms()
        {
            foreach (InventoryForm form in runningInventoryForms.Values)
                form.Dispose();
            runningInventoryForms.Clear();
        }

        /// <summary>
        /// Get or create the desired InventoryForm for the project and the check.
        /// If the form exists, bring it to the top.
        /// </summary>
        /// <param name="scrText">Project to run the inventory on</param>
        /// <param name="check">Check we are using for the inventory</param>
        /// <returns>Shown inventory form</returns>
        public static InventoryForm Show(ScrText scrText, ScriptureInventoryBase check)
        {
            InventoryForm result = Get(scrText, check);
            FormExtensions.ShowOrBringToFront(result);
            return result;
        }

        private static string GetHelpText(Enum<CheckType> checkType)
        {
            // Unmatched check types get the generic help text.
            if (checkType == CheckType.Character)
                return Localizer.Str("The upper panel of this dialog lists all the characters in this project, whether each has been marked as valid, and how many times each one occurs. When a character is selected in the upper panel, the lower panel displays the verse reference(s) and the portion of each verse where the character occurs. Double-click on any line in the lower panel to go to that verse.");
            if (checkType == CheckType.Punctuation)
                return Localizer.Str("The upper panel of this dialog lists all the punctuation in this project, whether each has been marked as valid, and how many times each one occurs. When a punctuation mark is selected in the upper panel, the lower panel displays the verse reference(s) and the portion of each verse where the punctuation occurs. Double-click on any line in the lower panel to go to that verse.");
            if (checkType == CheckType.Marker)
                return Localizer.Str("The upper panel of this dialog lists all the markers in this project and how many times each one occurs. The Style Name column will show \"unknown\" for any unrecognized markers. When a marker is selected in the upper panel, the lower panel displays the verse reference(s) and the portion of each verse where the marker occurs. Double-click on any line in the lower panel to go to that verse.");
            if (checkType == CheckType.ParagraphFinalPunctuation)
                return Localizer.Str("The upper panel of this dialog lists all the markers in this project that are being checked for final sentence punctuation and have instances that are missing final sentence punctuation. When a marker is selected in the upper panel, the lower panel displays the verse reference(s) having errors and the portion of each verse where the error occurs. Double-click on any line in the lower panel to go to that verse.\n\nNOTE: Quotation Rules must be correctly defined for ending quotes to be treated correctly.");
            else
                return Localizer.Str("The top half of this dialog lists possible errors in a text, and shows whether or not each error is valid (deliberate), and how many times each one occurs.\nWhen a row is selected in the top half, the panel in the lower half displays the verse reference(s) and a relevant portion of the verse(s) where the selected 'error' occurs.");
        }
    }
}
