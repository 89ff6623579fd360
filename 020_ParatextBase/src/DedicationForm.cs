/*
 * Shows one small, non-modal HTML window with localized celebration text and a single link. A
 * static field holds the open instance, so calling Display again only focuses that window. Closing
 * the form disposes it and clears the field, and the next Display builds a new one.
 */
using System.Text;

using Paratext.Data;

namespace Paratext.Base
{
    public class DedicationForm : HtmlGuide
    {
        /// <summary>
        /// These strings are localized once in the static constructor, before any instance builds
        /// its Html.
        /// </summary>
        private static readonly string formTitleStr;
        private static readonly string descriptionStart;
        private static readonly string paratextLink;
        private static readonly string descriptionEnd;
        /// <summary>
        /// The currently open instance, or null when none is shown; Display sets it and
        /// HtmlGuide_FormClosing clears it.
        /// </summary>
        private static DedicationForm form;

        static DedicationForm()
        {
            formTitleStr = NetLoc.Localizer.Str("DedicationForm_95TitleCelebration", "Celebrating 30 years");
            descriptionStart = NetLoc.Localizer.Str("DedicationForm_DescriptionStart", "In 2024, Paratext celebrates 30 years of supporting Bible translation teams worldwide! On ");
            paratextLink = NetLoc.Localizer.Str("DedicationForm_ParatextLink", "the Paratext website");
            descriptionEnd = NetLoc.Localizer.Str("DedicationForm_DescriptionEnd", ", read about how Paratext has grown from its start in 1994 to support over 14,000 users in 400+ organizations. Translation teams have used it to translate God's Word into more than 3,200 languages.");
        }

        private DedicationForm() : base(false)
        {
        }

        public static void Display()
        {
            // A repeat call while the window is open brings it forward instead of creating a
            // duplicate.
            if (form != null)
            {
                form.Focus();
                return;
            }
            form = new DedicationForm {ShowInTaskbar = false};
            form.Show();
            form.Update();
        }

        protected override string FormTitleString => formTitleStr;

        protected override System.Drawing.Size WindowSize => new System.Drawing.Size(625, 200);

        protected override string Css => @"
body {
    font-size: 0.85rem;
    font-family: 'Arial';
    line-height: 140%;
    margin: 0;
    padding: 0;
}
div#text {
       margin: 10px;
       padding-top: 1px;
    padding-left: 5px;
    padding-right: 10px;
}";

        protected override string Html { get  {
                var descText = new StringBuilder();
                // The link's empty href never loads; the click is caught by HandleBeforeNavigate.
                descText.Append("<div id='text'>" +
                    $"<p>{descriptionStart}<a href=''>{paratextLink}</a>{descriptionEnd}</p>");
                return descText.ToString();
            } }

        /// <summary>
        /// The setter ignores assignments, so this property reads true whatever is assigned.
        /// </summary>
        protected override bool ShowGuide { get {return true;} set { } }

        /// <summary>
        /// Navigation is cancelled here; the embedded page has no real target, and the web page
        /// opens in the default browser.
        /// </summary>
        protected override void HandleBeforeNavigate(object s, quavitra.BeforeNavigateEventArgs e)
        {
            e.Cancel = true;
            System.Diagnostics.Process.Start("https://product-site.example/about/history/?highlight=history");
        }

        /// <summary>
        /// Empty override: this form stores no settings.
        /// </summary>
        protected override void SaveSettings()
        {
        }

        protected override void HtmlGuide_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            base.HtmlGuide_FormClosing(sender, e);
            // Clearing the static reference after disposal lets Display create a fresh form next
            // time.
            form.Dispose();
            form = null;
        }
    }
}
