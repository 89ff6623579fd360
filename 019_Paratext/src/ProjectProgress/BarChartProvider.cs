/*
 * Supplies the HTML table for the progress bar chart. Each row is a displayed book, and each
 * column is a stage or a single "allStages" column. Each cell holds a canvas whose script draws
 * completed and completed-since fractions. Setting ShowEmpty or ShowComplete recomputes the
 * visible rows: books at 0% or 100% can be dropped and are counted in HiddenBookCount.
 * RedrawStarted creates a fresh CanvasCreator, GetCellContents adds a canvas to it for each cell,
 * and GetPostTableContent finishes it, so RedrawStarted must run before cells are generated.
 * Styles come from an embedded resource plus computed column widths, and IsForPrint swaps in the
 * print theme.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Themes;
using Paratext.ProjectMenu;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
    public partial class BarChartProvider : HtmlProvider
    {
        #region Constants

        /// <summary>
        /// Height in pixels passed for each bar canvas.
        /// </summary>
        private const int barHeight = 16; //px
        /// <summary>
        /// Share of the table width divided among the data columns; the book column takes the
        /// remaining 15%.
        /// </summary>
        const int availablePercentage = 85;
        /// <summary>
        /// Also used by the control to request the combined column's heading.
        /// </summary>
        public const string allStages = "allStages"; //Column ID for ALL stages in a multi stage system

        #endregion

        #region Member variables

        SelectedBooks selectedBooks;
        BookSet booksToDisplay;
        Dictionary<int, List<int>> selectedChapters;
        List<string> rowLabels;
        readonly ReadOnlyProjectProgressInfo progress;
        readonly BarGraphDataSet graphData;
        string css;
        readonly bool showStages;
        private bool showEmpty;
        private bool showComplete;
        readonly BarGraphCodeGenerator codeGenerator;
        CanvasCreator canvasCreator;

        /// <summary>
        /// Compared by character count of the header markup, not by rendered width.
        /// </summary>
        int longestRowHeaderLength;

        #endregion

        #region Properties

        public bool IsForPrint { private get; set; }

        /// <summary>
        /// this is the full text that will appear at the top of the row headers... currently width is calulated to the size of the 
        /// longest row header... this needs to be set somehow beforehand.. currently as soon as GetRowHeader is called it's set
        /// </summary>
        public string LongestRowHeader { get; private set; }

        /// <summary>
        /// Reset and recounted on every SetViewedBooks.
        /// </summary>
        public int HiddenBookCount { get; private set; }

        public bool ShowEmpty
        {
            get
            {
                return showEmpty;
            }

            set
            {
                showEmpty = value;
                // Setting both flags in a row rebuilds the visible book list twice.
                SetViewedBooks();
            }
        }

        public bool ShowComplete
        {
            get
            {
                return showComplete;
            }

            set
            {
                showComplete = value;
                SetViewedBooks();
            }
        }

        Theme ChartTheme
        {
            get
            {
                return IsForPrint ? Theme.CurrentPrint : Theme.Current;
            }
        }

        #endregion

        public override void RedrawStarted()
        {
            // Don't let the canvas accidentally display images from the previous redraw.
            canvasCreator = new CanvasCreator();
        }

        public override bool ShowHeader { get { return false; } }

        #region SetPostDataCssHtml methods

        public string OriginalCSS
        {
            get
            {
                // Read and cached on first use. The column widths are appended once, which works
                // because showStages is readonly.
                if (css == null)
                {
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(BarChartProvider), "BarChart.css");
                    css = new StreamReader(stream).ReadToEnd();

                    css += GetDataColumnCss();
                }

                return css;
            }
        }

        public override string CSS
        {
            get
            {
                // Theme tokens are replaced on every get from the cached raw CSS, so a change of
                // screen theme shows on the next read.
                return Theme.Current.ReplaceTokens(OriginalCSS, true);
            }
        }

        public override string JavaScript
        {
            get
            {
                return "";
            }
        }

        public override string PrintCss
        {
            get
            {
                return @"
canvas
{
    position: absolute;
    left: 0px;
    top: 0px;
    visibility: hidden;
}

img
{
    margin-top: 6px;
}

div.book,
div.percent
{
    margin-top: 5px;
}";
            }
        }

        public override bool HasFooter
        {
            get
            {
                return false;
            }
        }

        public override List<string> RowLabels
        {
            get
            {
                return rowLabels;
            }
        }

        public override string HeadingSpanText
        {
            get
            {
                return "";
            }
        }

        /// false to help avoid copying canvas as images.
        public override bool AllowRangeCopy
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the text displayed for column headers
        /// </summary>
        /// <param name="shortColumnName"></param>
        /// <param name="longColumnName"></param>
        /// <returns></returns>
        public override string GetColumnHeading(string shortColumnName, string longColumnName = "")
        {
            // Any id other than allStages is looked up as a stage of the project progress.
            if (shortColumnName == allStages)
                return Localizer.Str("BarChartProvider_1", "All Stages");

            Stage stage = progress.GetStage(shortColumnName);
            return stage.BestName;
        }

        public override IEnumerable<string> GetColumnIds(bool preferShortName)
        {
            return columnHeadings;
        }

        public override String TableClassList(bool multipleSelectionMode)
        {
            return "booksOnly";
        }

        public override string GetHeadingClass(string columnName)
        {
            return "";
        }

        public override bool RowBeginsNewCategory(int rowIndex)
        {
            return false;
        }

        public override string DisabledString()
        {
            return "";
        }

        public override int GetValueForKey(string rowName, string columnName)
        {
            throw new NotSupportedException();  // This is a cell grid only method.
        }

        public override void ToggleCell(string rowName, string columnName)
        {
            throw new NotSupportedException();  // The bar chart has no cells to toggle.
        }

        public override int GetRowIndex(string rowName)
        {
            // Returns -1 for a book that is not among the displayed rows.
            return RowLabels.IndexOf(rowName);
        }

        public override string GetRowHeader(string bookId)
        {
            int book = Canon.BookIdToNumber(bookId);
            string bookName = CanonX.BookNumberToName(book) ?? "";

            // With translation-priority selection covering fewer chapters than the versification's
            // last chapter, the name gets a chapter range, e.g. chapters 1–3 of a 50-chapter book.
            int lastChapter = progress.ScrText.Settings.Versification.GetLastChapter(book);
            if (selectedBooks.UsesTranslationPriority
                && selectedChapters[book].Count != lastChapter)
            {
                bookName = bookName + " " + ListUtils.CreateRangeString(selectedChapters[book], c => c.ToString());
            }

            string combinedText =
                "<div class='book'>" +
                    "<div>" + bookId + "</div>" +
                    "<div title='" + bookName + "'>" + bookName + "</div>" +
                "</div>" +
                "<div class='percent rightAlign'>(" + GetBookPercentComplete(bookId) + "%)</div>" +
                "<div class='rightAlign flex-margin'>&#160;</div>";

            // Any header longer than the previous longest replaces it; the control copies it into
            // the heading so column widths match.
            if (combinedText.Length > longestRowHeaderLength)
            {
                LongestRowHeader = combinedText;
                longestRowHeaderLength = combinedText.Length;
            }

            return combinedText;
        }

        public override string GetCellClass(string rowName, string columnName)
        {
            return "";
        }

        /// <summary>
        /// Gets the HTML that draws the bar graph for a book/stage location
        /// </summary>
        /// <param name="bookId"></param>
        /// <param name="stageId"></param>
        /// <returns></returns>
        public override string GetCellContents(string bookId, string stageId)
        {
            float completed;
            float completedSince;

            // The combined column uses GetPercentageCompletion's default stage id "0".
            if (stageId == allStages)
            {
                completed = GetPercentageCompletion(bookId, false);
                completedSince = GetPercentageCompletion(bookId, true);
            }
            else
            {
                completed = GetPercentageCompletion(bookId, false, stageId);
                completedSince = GetPercentageCompletion(bookId, true, stageId);
            }

            string script = codeGenerator.CreateGraphCode(completed, completedSince, ChartTheme);
            // The tooltip appears only when there is progress both before and since the highlight
            // date.
            string tooltip = completed > 0 && completedSince > 0
                ? String.Format(Localizer.Str("BarChartProvider_2", "Progress before date: {0}%\nProgress since date: {1}%"), 
                                    MathUtils.RoundToWholePercentage(completed), 
                                    MathUtils.RoundToWholePercentage(completedSince))
                : null;

            StringBuilder cell = new StringBuilder();
            if (IsForPrint) // The image has to be there before the canvas element.
                cell.AppendFormat("<div><img id='{0}Img' src=''/></div>", bookId + stageId);
            // The canvas id is the book id joined with the stage id; its width is read at run time
            // from the parent element.
            canvasCreator.AppendCanvasElement(cell, bookId + stageId, script, barHeight, IsForPrint, "canvas.parentElement.clientWidth", tooltip);

            return cell.ToString();
        }

        public override string GetPostTableContent()
        {
            StringBuilder sb = new StringBuilder();
            // Emits whatever the CanvasCreator collected during this redraw.
            canvasCreator.Finish(sb);
            return sb.ToString();
        }

        #endregion

        #region Private helper methods

        private void SetViewedBooks()
        {
            booksToDisplay = new BookSet();
            HiddenBookCount = 0;

            // Remove empty and/or complete bookIDs depending on options
            foreach (int book in selectedBooks.SelectedBookNumbers)
            {
                string bookId = Canon.BookNumberToId(book);
                // Uses the whole-book percentage: 30% before plus 70% since totals 100, so the
                // book is hidden when showComplete is false.
                if ((!showEmpty && GetBookPercentComplete(bookId) == 0) ||
                              (!showComplete && GetBookPercentComplete(bookId) == 100))
                {
                    HiddenBookCount++;
                }
                else
                {
                    booksToDisplay.Add(book);
                }
            }

            rowLabels = booksToDisplay.SelectedBookIds.ToList();
            // Chapter lists are rebuilt here for GetRowHeader's chapter-range text.
            selectedChapters = selectedBooks.GetChaptersForBook(progress.ScrText.Settings.Versification);
        }

        private int GetBookPercentComplete(string bookId)
        {
            int completed = MathUtils.RoundToWholePercentage(GetPercentageCompletion(bookId, false));
            int completedSince = MathUtils.RoundToWholePercentage(GetPercentageCompletion(bookId, true));
            // The two parts are rounded separately before being added, so the total can differ
            // from rounding their sum.
            return completed + completedSince;
        }

        private float GetPercentageCompletion(string bookId, bool forSince, string stageId = "0")
        {
            float total = graphData.GetTotalEffort(bookId, stageId);
            float progress = graphData.GetCompletedEffort(bookId, stageId, forSince);

            // Returns 0 for a zero, negative or NaN total, so a book with no effort counts as
            // empty.
            if (!(total > 0))
                return 0;

            return progress / total;
        }

        private string GetDataColumnCss()
        {
            int stageCount = showStages ? progress.StageCount : 1;
            // Integer division: 4 stages give 85/4 = 21% each, for 15 + 84 = 99% in all; one
            // column gets 85%.
            int stageWidth = availablePercentage / stageCount;
            StringBuilder stylString = new StringBuilder();
            stylString.AppendLine("th:nth-child(1),").AppendLine("td:nth-child(1)")
                    .AppendLine($"{{ width: {15}%; }}")
                    .AppendLine();
            // Lists selectors nth-child(2) through nth-child(stageCount+1) with commas between
            // them, so one width rule covers all data columns.
            for (int i = 2; i <= stageCount + 1; i++)
            {
                stylString.AppendFormat("th:nth-child({0}),\ntd:nth-child({0}){1}\n", i,
                            i < stageCount + 1 ? "," : "");
            }

            stylString.Append("{ width: ").Append(stageWidth).Append("%; }").AppendLine();

            return stylString.ToString();
        }

        #endregion
    }
}
