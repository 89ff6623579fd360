using System;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI;
using Paratext.Data;
using Paratext.Data.Repository;

namespace Paratext.Base.AutoReplace
{
    /// ----------------------------------------------------------------------------
    internal static class AutoReplaceEnabler
    {
        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Display prompt to enable whitespace and invisible chars, and conditionally enable it.
        /// </summary>
        /// <returns>true if whitespace and invisible chars were enabled, false if not</returns>
        /// ------------------------------------------------------------------------------------
        internal static bool Enable(ScrText scrText)
        {
            // Counted before the prompt so the message can state how many tildes will be replaced.
            int tildesCount = GetTildesCount(scrText);

            string msg = string.Format(
                Localizer.Str("AutoReplaceEnabler_1", "Paratext {0} now supports whitespace and invisible characters." + Environment.NewLine +
                "To use this feature, each team member will need to install Paratext {0} (or later)." + Environment.NewLine +
                "Users running {1} (or earlier) will no longer be able to open the project."), "9.5", "9.4");

            string enableButtonText = string.Format(Localizer.Str(
                "AutoReplaceEnabler_EnableButtonShort", "Enable anyway: {0}"), scrText.Name);

            if (tildesCount > 0)
            {
                msg += Environment.NewLine + Environment.NewLine;
                msg += Localizer.Str("AutoReplaceEnabler_TildesReplacedMsg", 
                    "All tilde [~] characters in this project will be replaced with a no-break space (U+00A0).");
                msg += Environment.NewLine;

                msg += string.Format(Localizer.Str("AutoReplaceEnabler_TildesCountMsg",
                    "Total number of tilde [~] characters to be REPLACED: {0}"), tildesCount);

                enableButtonText = string.Format(Localizer.Str(
                    "AutoReplaceEnabler_EnableButtonLong", "Enable and replace tildes: {0}"),
                    scrText.Name);
            }

            var options = new CustomDualButtonFormOptions();
            options.DefaultButton = AlertDefaultButton.Button3Cancels;
            options.DisplayHelp = DisplayHelpToConfirmUpdate;
            options.Button1Image = SystemIcons.Warning.ToBitmap();
            using (CustomDualButtonForm dlg = new CustomDualButtonForm(
                msg,
                string.Format(Localizer.Str("AutoReplaceEnabler_2", "Enable whitespace and invisible characters: {0}"), scrText.Name),
                enableButtonText,
                Localizer.Str("AutoReplaceEnabler_4", "Not now"), AlertLevel.Info, options))
            {
                dlg.TopMost = true;
                // Anything but Yes, including closing the dialog, leaves the project unchanged.
                if (dlg.ShowDialog() != DialogResult.Yes)
                    return false;
            }

            // Tildes are replaced before AllowInvisibleChars is set and saved, so the setting
            // never claims real no-break spaces while tildes remain.
            ReplaceWhitespaceTildesInProject(scrText);
            scrText.Settings.AllowInvisibleChars = true;
            // Only raises the minimum version, never lowers it.
            if (scrText.Settings.MinParatextDataVersion < ParatextInfo.MinParatextVersionSupportingWhitespaceAndInvisibleChars)
            {
                scrText.Settings.MinParatextDataVersion = ParatextInfo.MinParatextVersionSupportingWhitespaceAndInvisibleChars;
            }

            SetQuoteWhiteSpace(scrText);
            // Note: technically we could choose not to commit, since not everyone on an LF
            // project needs to be aware of this like would be true on a traditional system,
            // but let's keep everyone equally informed for now.
            scrText.Settings.Save(true);
            foreach (var textWindow in ParatextBase.MainWindow.BaseWindows.FindWindows<ITextWindow>(scrText))
            {
                // Open text windows stop showing no-break spaces as tildes now that they are real
                // characters.
                textWindow.EditorControl.SetReplaceNbspWithTilde(!scrText.Settings.AllowInvisibleChars);
            }

            return true;
        }

        /// <summary>
        /// If quotation rules are set, and there is not yet any explicit setting for quote whitespace, then
        /// go ahead and set the whitespace level to Any for all three levels
        /// </summary>
        private static void SetQuoteWhiteSpace(ScrText scrText)
        {
            Paratext.Data.ProjectSettingsAccess.QuotationMarkInfo quoteMarks = null;
            // Reading QuotationMarkInfo throws when no quotation rules are set; quoteMarks then
            // stays null and nothing changes.
            PtxUtils.ErrorUtils.IgnoreErrors(
                "will get exception if quotation rules are not set",
                () => quoteMarks = scrText.QuotationMarkInfo);
            if (quoteMarks == null)            
                return;
            if (quoteMarks.QuoteWhitespace != null || quoteMarks.InnerQuoteWhitespace != null || quoteMarks.InnerInnerQuoteWhitespace != null)
                return; // some version of quote whitespace is already set

            // "ANY" is set only when some level has a long quote or continuer.
            if (!(quoteMarks.Quotes.HasLongQuote || quoteMarks.InnerQuotes.HasLongQuote ||
                  quoteMarks.InnerInnerQuotes.HasLongQuote || quoteMarks.Continuer.HasLongContinuer ||
                  quoteMarks.InnerContinuer.HasLongContinuer || quoteMarks.InnerInnerContinuer.HasLongContinuer))
                return;

            // set all three levels
            scrText.Settings.QuoteFirstLevelSpace = "ANY";
            scrText.Settings.QuoteSecondLevelSpace = "ANY";
            scrText.Settings.QuoteThirdLevelSpace = "ANY";
        }

        /// ------------------------------------------------------------------------------------
        private static void ReplaceWhitespaceTildesInProject(ScrText scrText)
        {
            // We give a notice earlier so no need to show the user the dialog again... hence we
            // are passing in a specific progress message:
            var versioningManager = VersioningManager.Get(scrText);
            // Save prior to the replace so that we know which revision the replace was made for
            versioningManager.AlwaysCommit(Localizer.Str("AutoReplaceEnabler_14", "Prior to enabling whitespace and invisible characters"));
            var noBreakSpaceReplacer = DependencyLookup.Get<IParatextAccess>().NoBreakSpaceReplacer;
            noBreakSpaceReplacer.ReplaceChars(scrText,
                new[] { '~' },
                Localizer.Str("AutoReplaceEnabler_15", "Checking use of no-break spaces"));
        }

        /// ------------------------------------------------------------------------------------
        private static int GetTildesCount(ScrText scrText)
        {
            var searchChars = new System.Collections.Generic.List<char> {'~'};
            var noBreakSpaceReplacer = DependencyLookup.Get<IParatextAccess>().NoBreakSpaceReplacer;
            var dictCount = noBreakSpaceReplacer.GetCharsCount(scrText, searchChars);

            // A null result or a missing '~' key counts as zero tildes.
            return dictCount != null && dictCount.TryGetValue('~', out int count) ? count : 0;
        }

        /// ------------------------------------------------------------------------------------
        private static void DisplayHelpToConfirmUpdate()
        {
            HelpSystem.HelpSystemAccess.ShowHelp((Form)null, "", "", new[] { "form:AutoReplaceEnabler" });
        }
    }
}
