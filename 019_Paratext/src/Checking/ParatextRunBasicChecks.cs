using System.Collections.Generic;
using System.Text;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.Checking
{
    /// <summary>
    /// This class is used to run a list of basic checks over a list of books
    /// </summary>
    public static class ParatextRunBasicChecks
    {
        /// <summary>
        /// This function can be used to run a list of basic checks over a given scripture project and range of books.  It also shows results in
        /// the Main Form's Windows UI element.
        /// </summary>
        /// <param name="checksToRun">Checks to run</param>
        /// <param name="scrText">The project containing the books</param>
        /// <param name="booksToCheck">The books in the project to check</param>
        /// <param name="firstChapter">First chapter to check (-1 if whole books checked)</param>
        /// <param name="lastChapter">Last chapter to check (-1 if whole books checked)</param>
        /// <param name="owningTextForm">The form with the text view, used to activate when the user jumps to a Scripture reference</param>
        /// <param name="sbaContentOnly">If true, only show SBA results for verses that the SBA text differs from standard text.</param>
        /// <returns>Returns false if user cancelled</returns>
        public static bool Run(List<ScriptureCheckBase> checksToRun, ScrText scrText, SelectedPassages booksToCheck, int firstChapter, int lastChapter, ITextWindow owningTextForm, bool sbaContentOnly)
        {
            // A null result means the user cancelled the run, so nothing is shown and false is
            // returned.
            var results = RunBasicChecks.Run(checksToRun, scrText, booksToCheck, firstChapter, lastChapter, sbaContentOnly);

            if (results == null)
                return false;

            ShowResults(results, checksToRun, scrText, booksToCheck, firstChapter, lastChapter, owningTextForm, sbaContentOnly);
            return true;
        }

        /// <summary>
        /// This function can be used to run a list of basic checks over a given scripture project and set of books.  It also shows results in
        /// the Main Form's Windows UI element.
        /// </summary>
        /// <param name="checksToRun">Checks to run</param>
        /// <param name="scrText">The project containing the books</param>
        /// <param name="booksToCheck">The books in the project to check</param>
        /// <param name="owningTextForm">The form in question, to activate when the user jumps to a Scripture reference</param>
        /// <param name="sbaContentOnly">If true, only show SBA results for verses that the SBA text differs from standard text.</param>
        public static void Run(List<ScriptureCheckBase> checksToRun, ScrText scrText, BookSet booksToCheck, ITextWindow owningTextForm, bool sbaContentOnly)
        {
            // Passing -1 for both chapters checks the whole books; the cancel result is dropped
            // here.
            Run(checksToRun, scrText, booksToCheck, -1, -1, owningTextForm, sbaContentOnly);
        }

        /// <summary>
        /// This function can be used to run a list of basic checks over a given scripture project and set of books.  It also shows results in
        /// the Main Form's Windows UI element.
        /// </summary>
        /// <param name="checksToRun">Checks to run</param>
        /// <param name="scrText">The project containing the books</param>
        /// <param name="booksToCheck">The books in the project to check</param>
        /// <param name="firstChapter">First chapter to check (-1 if whole books checked)</param>
        /// <param name="lastChapter">Last chapter to check (-1 if whole books checked)</param>
        /// <param name="owningTextForm">The form in question, to activate when the user jumps to a Scripture reference</param>
        /// <param name="sbaContentOnly">If true, only show SBA results for verses that the SBA text differs from standard text.</param>
        /// <returns>Returns false if user cancelled</returns>
        public static bool Run(List<ScriptureCheckBase> checksToRun, ScrText scrText, BookSet booksToCheck, int firstChapter, int lastChapter, ITextWindow owningTextForm, bool sbaContentOnly)
        {
            var results = RunBasicChecks.Run(checksToRun, scrText, booksToCheck, firstChapter, lastChapter, sbaContentOnly);

            if (results == null)
                return false;

            // The book set is wrapped in SelectedPassages so one ShowResults and one reload path
            // serve both overloads.
            ShowResults(results, checksToRun, scrText, new SelectedPassages(booksToCheck), firstChapter, lastChapter, owningTextForm, sbaContentOnly);
            return true;
        }

        private static void ShowResults(List<VerseListItem> results, List<ScriptureCheckBase> checksToRun, ScrText scrText, SelectedPassages booksToCheck,
            int firstChapter, int lastChapter, ITextWindow textForm, bool sbaContentOnly)
        {
            // Results are shown on the UI thread later, so this method returns before the list
            // window is filled.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                // During unit tests, may be null.
                if (MainForm.Current == null)
                    return;

                // The same settings are rendered twice: a one-line label for the header and a
                // multi-line form for the tooltip.
                var text = CreateCheckSettingsLabel(checksToRun, scrText, booksToCheck, firstChapter, lastChapter, sbaContentOnly, false);
                var toolTip = CreateCheckSettingsLabel(checksToRun, scrText, booksToCheck, firstChapter, lastChapter, sbaContentOnly, true);

                IListWindow wnd = MainForm.Current.Windows.FindOrCreateListWindow(true);
                // The handler keeps every run setting, so a reload from the list window repeats
                // exactly this run.
                wnd.LoadCheckResults(new BasicCheckVerseListHandler(checksToRun, scrText, text, toolTip, booksToCheck, firstChapter, lastChapter, sbaContentOnly), results, textForm);
            });
        }

        /// <summary>
        /// Generates a label for the check results window that describes the checks that were run, what books were checked, and what books had permission to be edited.
        /// </summary>
        private static string CreateCheckSettingsLabel(List<ScriptureCheckBase> checksToRun, ScrText scrText, SelectedPassages booksToCheck,
            int firstChapter, int lastChapter, bool sbaContentOnly, bool forTooltip)
        {
            StringBuilder sb = new StringBuilder(GetBookString(scrText, booksToCheck, firstChapter, lastChapter));
            if (scrText.Settings.IsStudyBibleAdditions)
                sb.Append(sbaContentOnly ? "; Study content only" : "; All content");

            // Despite its name, this flag is true once at least one check has been written, which
            // puts a comma before every check after the first.
            bool firstItem = false;
            // The tooltip puts each part on its own line, while the header joins the parts with
            // semicolons on one line.
            sb.Append(forTooltip ? "\n" : "; ");
            sb.Append("Checks run: ");
            ChecksDataSource dataSource = new ChecksDataSource(scrText);
            foreach (var check in checksToRun)
            {
                // In the tooltip each check becomes a "- " bullet line, so no comma is needed
                // there.
                if (forTooltip)
                    sb.Append("\n- ");
                else if (firstItem)
                    sb.Append(", ");

                sb.Append(check.GetLocalizedCheckName(dataSource));

                firstItem = true;
            }

            return sb.ToString();
        }

        private static string GetBookString(ScrText scrText, SelectedPassages booksToCheck, int firstChapter, int lastChapter)
        {
            // Whole books chosen by book are a plain BookSet (the conversion keeps the books).
            if (!booksToCheck.HasPartialBooks && !booksToCheck.HasTranslationPriorities)
            {
                BookSet bookSet = booksToCheck;
                int initialBook = bookSet.FirstSelectedBookNum;
                // One book is shown by name; several books are summarised against the books
                // present in the project.
                string bookStr = booksToCheck.Count == 1 ? CanonX.BookNumberToName(initialBook) : BookSetX.Summary(bookSet, scrText.Settings.BooksPresentSet);
                // The chapter range is appended only for a single book with both chapters set, for
                // example "MAT 3-5"; -1 means whole books.
                if (bookSet.Count == 1 && firstChapter != -1 && lastChapter != -1)
                    return bookStr + " " + firstChapter + "-" + lastChapter;
                else
                    return bookStr;
            }

            // Selections that are not a plain BookSet describe themselves.
            return booksToCheck.Summary();
        }

        /// <summary>
        /// Verse list handler for basic check results that lets the list window re-run the same
        /// checks.
        /// </summary>
        class BasicCheckVerseListHandler : DefaultVerseListHandler
        {
            readonly List<ScriptureCheckBase> basicChecks;
            readonly ScrText scrText;
            readonly SelectedPassages booksToCheck;
            readonly int firstChapter;
            readonly int lastChapter;
            readonly bool sbaContentOnly;

            public BasicCheckVerseListHandler(
                List<ScriptureCheckBase> checks,
                ScrText scrText,
                string headerText,
                string headerTooltip,
                SelectedPassages bookSet,
                int first,
                int last,
                bool sbaContentOnly
                )
                : base(headerText, VerseListType.localChecks, headerTooltip)
            {
                basicChecks = checks;
                booksToCheck = bookSet;
                firstChapter = first;
                lastChapter = last;
                this.scrText = scrText;
                this.sbaContentOnly = sbaContentOnly;
            }

            public override bool SupportsReload => true;

            public override void ReloadList(object owningForm)
            {
                // Reloading re-runs the checks, which builds a new handler and reloads the list
                // window, rather than refreshing this handler in place.
                ParatextRunBasicChecks.Run(
                    basicChecks, scrText, booksToCheck, firstChapter, lastChapter, (ITextWindow)owningForm, sbaContentOnly);
            }
        }
    }
}
