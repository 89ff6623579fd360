/*
 * Shows a floating warning that asks the user to add a gloss column for the filter's text
 * language, and releases the form's resources on disposal. Disposal detaches the form's handlers
 * from the grid and its logic object before disposing each of them, then hands off to the base
 * window.
 */
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Data.Terms.Filters;
using Paratext.SubsystemInterfaces;
using Paratext.Terms.Internal.UI;
using System.Windows.Forms;
using PtxUtils.UI;

namespace Paratext.Terms.Internal
{
    /// <summary>
    /// Form for displaying biblical terms
    /// </summary>
    internal partial class BiblicalTermsForm : ParatextWindowWithMenus, IZoomable, IBiblicalTermsWindow
    {
        private void DisplayGlossColumnError()
        {
            // The display name of the filter's text language fills the {0} placeholder of the
            // localized message.
            string missingColumn =
                LanguageIdHelper.GetUILanguageName(filterSelectionAdapter.TextFilterLanguageId);
            FloatingRibbonMessagePopup popup = new FloatingRibbonMessagePopup();
            popup.MessageType = RibbonMessageType.ScreenWarning;
            popup.MessageIcon = RibbonIconType.StatusWarning;
            // The warning closes by itself after five seconds.
            popup.AutoDismissMilliseconds = 5000;
            popup.SetMessage(new ILabelSpan[]
            {
                new LabelTextSpan(
                    string.Format(
                        Localizer.Str("BiblicalTermsForm_MissingGlossColumnMessage",
                            "Add gloss column ({0}) and then re-select the filter"),
                        missingColumn),
                    null,
                    new TextStyle(false, false, false, null, TextAlign.Left, null, null))
            });
            popup.MessageWidth = 500;
            // The popup is anchored at the filter combo box's location inside toolStrip2, so it
            // appears next to the filter control.
            popup.Show(toolStrip2, cmbxFilters.Bounds.Location);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be
        /// disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // Managed objects are touched only when disposing is true; otherwise only the base
            // cleanup runs.
            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }

                // Handlers are detached before the grid is disposed, so the grid no longer calls
                // back into this form.
                btGrid.ChangeStackModified -= btGrid_ChangeStackModified;
                btGrid.SelectedTermChanged -= btGrid_SelectedTermChanged;
                btGrid.Dispose();

                // The grid logic may be null and is checked first, unlike btGrid.
                if ( btGridLogic != null )
                {
                    btGridLogic.ListChanged -= btGrid_ListChanged;
                    btGridLogic.BiblicalTermsListChanged -= btGrid_BiblicalTermsListChanged;
                    btGridLogic.Dispose();
                }
            }
            // The base dispose runs whether or not disposing is true.
            base.Dispose( disposing );
        }
    }
}
