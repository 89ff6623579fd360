/*
 * Shows a project's recorded progress as line graphs drawn by JavaScript inside an HTML editor,
 * with a date range the user can pick. LoadData runs off the UI thread. It fetches the repository
 * revisions and registry progress metadata once and caches them. It builds the main graph data set
 * for the books stored by Setup, fills in any unset start or end date, then hands label and button
 * updates to the UI thread. LayoutView and Print both build their HTML through AppendBodyHtml,
 * which writes a heading, a canvas with generated drawing code and a legend for each graph. The
 * date pickers change startDate and endDate and refresh, and SaveChanges stores that range in a
 * memento.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using quavitra;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Repository;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using Paratext.SubsystemInterfaces;
using System.Linq;
using System.Text;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using PtxUtils.UndoRedo;
using SIL.Extensions;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// This class represents a progress line graph tab in the Progress Tab.
    /// It contains an HTML editor which draws a JavaScript graph on a canvas
    /// </summary>
    public class LineChartControl : ProgressUserControl
    {
        /// <summary>
        /// Number of months of history used to estimate completion. LoadData, the until picker, the
        /// legend and the code generator all pass this same value, so the forecast dates they show
        /// agree.
        /// </summary>
        private const int monthsToUseToEstimateCompletion = 36;

        private readonly ScrText scrText;
        private readonly ReadOnlyProjectProgressInfo progress;
        /// <summary>
        /// Cleared and refilled on every LoadData. It holds at most the main data set; when it is
        /// empty, AppendBodyHtml writes a "not in plan" message instead of graphs.
        /// </summary>
        private readonly List<LineGraphDataSet> graphsToDraw = new List<LineGraphDataSet>();
        private ProgressMetadata progressMetaData;
        /// <summary>
        /// Built on the first load and rebuilt whenever the viewed books overlap the plan. With no
        /// overlap the previous set is kept, so the pickers and the date defaults still have data
        /// to read.
        /// </summary>
        private LineGraphDataSet mainGraphData;
        /// <summary>
        /// Fetched on the first LoadData and reused afterwards, because fetching them is slow.
        /// </summary>
        private HgRevisionCollection revisions;
        /// <summary>
        /// DateTime.MinValue, or for endDate any year near it, means no saved date; LoadData then
        /// fills in a default.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;
        private SelectedBooks currentBooks;
        /// <summary>
        /// Once set, LoadData no longer changes the warning ribbon's visibility, so a dismissed
        /// warning stays hidden.
        /// </summary>
        private bool missingRegistryDateMessageDismissed = false;

        private IContainer components;
        private HtmlEditorAdaptor htmlEditor;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private Label label2;
        private Button btnFromDate;
        private Button btnToDate;
        private Label lblFromDate;
        private Label lblToDate;
        private RibbonWarningMessage rbnMissingRegistryDate;
        private ThemeExtender theme;

        #region stylesheet

        /// <summary>
        /// Appended after Css for the print dialog. It hides the canvases, since the print body
        /// adds an img per graph, and it lays out the three-part report heading that Print writes.
        /// </summary>
        private static string PrintCss => @"
canvas
{
    position: absolute;
    left: 0px;
    top: 0px;
    width: 700px;
    height: 300px;
    visibility: hidden;
}

.graphHeading
{
    background-color: white;
}

.reportHeading
{
    width: 100%;
    height: 50px;
    text-align: center;
}

.headLeft
{
    float: left;
}

.headCenter
{
    font-weight: bold;
}

.headRight
{
    float: right;
}
";

        /// <summary>
        /// A property, so theme colour and image tokens are replaced on every access and a theme
        /// change shows at the next layout or print. The legend classes give each line type's
        /// marker span its own background image.
        /// </summary>
        private static string Css => Theme.Current.ReplaceTokens(
        @"html, body {
    width: 100%;
    margin: 0px;
    padding: 0px;
    border: 0;
    font-family: Arial, sans-serif;
    font-size: 0.85rem;
    color: (color:text_normal);
    background-color: (color:background_window);
}

a
{
    color: (color:text_link);
}

canvas
{
    margin-bottom: 0.5em;
}

.noData
{
    font-size: 1rem;
}

.completed, 
.registry, 
.estimated,
.estimatedPlan,
.lastScheduled
{
    text-decoration: none;
    background-repeat: no-repeat;
	background-position: center;
    padding-left:18px;
    padding-right:18px;
    margin-left: 45px;
    margin-top: 0.5em;
    width: 36px;
    height: 12px;
}

.graphHeading
{
    margin-top: 0.5em;
    padding-left: 1em;
    padding-top: 3px;
    padding-bottom: 3px;
    font-size: 1.5rem;
    font-weight: bolder;
    background-color: (color:background_gray);
}

.graphEnd
{
    margin-bottom: 5em;
}

.completed
{
    background-image: url('(image:CompletedProgressLine)');
}

.registry
{
    background-image: url('(image:RegistryTargetLine)');
}

.estimated
{
    background-image: url('(image:EstimatedCompletionLine)');
}

.estimatedPlan
{
    background-image: url('(image:EstimatedPlanLine)');
}

.lastScheduled
{
    background-image: url('(image:LastScheduledLine)');
}
", true);
        #endregion

        #region Constructor
        /// <summary>
        /// Shared by the public constructor through this(); it creates the designer controls and
        /// localizes them.
        /// </summary>
        private LineChartControl()
        {
            InitializeComponent();
            NetLoc.ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// Constructor for the graph ProgressView. The scrText and progress are needed
        /// to setup the data to display.
        /// </summary>
        /// <param name="scrText">The project</param>
        /// <param name="progress">the recorded progress info</param>
        public LineChartControl(ScrText scrText, ReadOnlyProjectProgressInfo progress) : this()
        {
            this.scrText = scrText;
            this.progress = progress;
            // Only the text is set here; LoadData decides whether the ribbon is shown.
            rbnMissingRegistryDate.SetMessage(new LabelTextSpan(NetLoc.Localizer.Str("LineChartControl_1",
                "For a more useful Forecast Line Chart, ask your project administrator to set a target date in the Paratext Registry")));

            // The memento holds the per-project date range written by SaveChanges.
            var memento = MementoUI.Get<LineChartMemento>(this);
            
            // Get dates from memento.
            startDate = memento.GetStartDate(scrText);
            endDate = memento.GetEndDate(scrText);
            
            // The handler ignores the target URL and always opens the task view, so any link click
            // in the page leads there.
            htmlEditor.BeforeNavigate += htmlEditor_BeforeNavigate;

            // Disabled until LoadData ends, because both click handlers read mainGraphData.
            btnFromDate.Enabled = false;
            btnToDate.Enabled = false;
        }
        #endregion Constructor

        public override Control ParentControl => htmlEditor;
        public override string LoadMessage => NetLoc.Localizer.Str("LineChartControl_2", "Loading project history...");
        public override UndoRedoStack UndoRedoStack => null;
        public override bool SupportsPrinting => true;
        public override bool SupportsSettings => false;

        #region LoadData

        // The LoadData() method executes in a single thread, worker created in the ProgressView class
        // There is no thread-safe way to update the UI directly, must give control back
        // to the 'message pump' so swap into the main thread
        /// <summary>
        /// Gets the revisions (this is a fairly time-consuming process), and
        /// then creates the graph data (which is less time consuming).
        /// </summary>
        public override void LoadData()
        {
            // Shows an indefinite progress indicator while reading history; only the first load
            // pays this cost.
            if (revisions == null)
                using (Progress.Mgr.StartIndefiniteTask())
                    revisions = HgRevisionCollection.Get(scrText);

            // Asked of the registry server once and then reused.
            if (progressMetaData == null)
                progressMetaData = RegistryServer.Default.GetProgressInfo(progress.ScrText);

            graphsToDraw.Clear();
            // The data set is built even on a first load that has no overlap, so later steps never
            // see it null; it is drawn only when the viewed books overlap the planned books.
            if (mainGraphData == null || currentBooks.GetViewedBooks().Intersect(progress.PlannedBooks).Count > 0)
            {
                mainGraphData = new LineGraphDataSet(progress, revisions, progressMetaData, progress.Stages, currentBooks);
                if (currentBooks.GetViewedBooks().Intersect(progress.PlannedBooks).Count > 0)
                    graphsToDraw.Add(mainGraphData);
            }

            // No saved start date, so the graph starts where recorded history starts.
            if (startDate == DateTime.MinValue)
                startDate = mainGraphData.HistoryStartDate;

            // Any end year below 11 counts as unset. The later of the estimated and registry dates
            // wins: an estimate after the registry date is used, an earlier one gives way to the
            // registry date, and with neither the end is two years after today.
            if (Math.Abs(endDate.Year - DateTime.MinValue.Year) < 10)
            {
                var estimatedCompletion = mainGraphData.EstimateCompletionDate(monthsToUseToEstimateCompletion);
                if (estimatedCompletion != null && (mainGraphData.RegistryCompletionDate == null || estimatedCompletion > mainGraphData.RegistryCompletionDate))
                    endDate = estimatedCompletion.Value;
                else if (mainGraphData.RegistryCompletionDate != null)
                    endDate = mainGraphData.RegistryCompletionDate.Value;
                else
                    endDate = mainGraphData.TodayDate.AddYears(2);
            }

            // LoadData runs on a worker thread, so every control change is marshalled to the UI
            // thread; the date buttons are enabled only now that data exists.
            ProgressUtils.InvokeOnUIThread(() =>
            {
                if (!missingRegistryDateMessageDismissed)
                    rbnMissingRegistryDate.Visible = mainGraphData.RegistryCompletionDate == null;
                lblFromDate.Text = startDate.ToString("yyyy-MM-dd");
                lblToDate.Text = endDate.ToString("yyyy-MM-dd");
                btnFromDate.Enabled = true;
                btnToDate.Enabled = true;
            });
        }

        #endregion LoadData

        #region LayoutView

        /// <summary>
        /// Layout the controls in the ProgressView for display
        /// This goes through each graph creating an initial canvas element and
        /// giving that to the graph generator to finish the drawing.
        /// Finally, a label for the graph colours is added to the page.
        /// </summary>
        public override void LayoutView()
        {
            // Put together the entire HTML string for the ProgressView
            StringBuilder htmlStrBldr = new StringBuilder("<html><head><style>");
            // The themed stylesheet is placed inline in the head, so the document has no external
            // references.
            htmlStrBldr.Append(Css);

            htmlStrBldr.Append("</style></head>");

            htmlStrBldr.AppendLine("<body>");

            // Screen version: canvases are visible and the last-scheduled legend entry is a
            // clickable link.
            AppendBodyHtml(htmlStrBldr, false);

            htmlStrBldr.Append("</body></html>");

            // assing the generated html to the graph chart control
            htmlEditor.LoadDocument(htmlStrBldr.ToString());
        }

        #endregion LayoutView

        /// <summary>
        /// Stored only; LoadData reads these books the next time it runs.
        /// </summary>
        public override void Setup(SelectedBooks newBooks, IViewSettings settings = null)
        {
            currentBooks = newBooks;
        }

        public override bool HandleNothingToDisplay()
        {
            return false;
        }

        /// <summary>
        /// Persists the current range so the constructor restores it next time.
        /// </summary>
        public override void SaveChanges()
        {
            var memento = MementoUI.Get<LineChartMemento>(this);
            memento.SetDates(scrText, startDate, endDate);
            MementoUI.Set(this, memento);
        }

        /// <summary>
        /// Builds a standalone report: a heading row with the project name, the localized title and
        /// today's date, then the same body as the screen but in print form, shown in a modal
        /// report window.
        /// </summary>
        public override void Print(string printTitle)
        {
            var sb = new StringBuilder();

            sb.AppendFormat("<p class=reportHeading><span class=headLeft>{0}</span><span class=headCenter>{1}</span>" +
                            "<span class=headRight>{2}</span></p>",
                String.Format(NetLoc.Localizer.Str("LineChartControl_3", "Project: {0}"), scrText.Name),
                NetLoc.Localizer.Str("LineChartControl_4", printTitle),
                String.Format(NetLoc.Localizer.Str("LineChartControl_5", "Printed: {0}"),
                    DateTime.Now.ToString("yyyy-MM-dd")));

            AppendBodyHtml(sb, true);

            using (HtmlReportForm printForm = new HtmlReportForm(false))
            {
                printForm.PerformAutoPrint = false;
                printForm.Text = printTitle;
                printForm.Width = 800;
                // The print sheet comes after the screen sheet, so its canvas and heading rules
                // override the screen ones.
                printForm.Setup(sb.ToString(), Css + PrintCss, "");
                printForm.ShowDialog();
            }
        }

        /// <summary>
        /// Offers three shortcuts: start of recorded history, one year ago and the start of the
        /// current quarter.
        /// </summary>
        private void btnFromDate_Click(object sender, EventArgs e)
        {
            DateTime startOfCurrentQuarter = ProjectProgressUtils.GetStartOfQuarterForDate(DateTime.Now);
            DatePickerWithCustomDates picker = DatePickerWithCustomDates.ShowPopup(lblFromDate, 0, btnFromDate.Height,
                startDate,
                new CustomDate(NetLoc.Localizer.Str("LineChartControl_6", "Start of Project"), mainGraphData.HistoryStartDate),
                new CustomDate(NetLoc.Localizer.Str("LineChartControl_7", "A Year Ago"), ((DateTime.Now.AddYears(-1))).OnlyToDay()),
                new CustomDate(NetLoc.Localizer.Str("LineChartControl_8", "Start of Quarter"), startOfCurrentQuarter));

            // Respect the date selection event
            picker.DateSelected += (newDate) =>
            {
                if (newDate != null)
                {
                    startDate = newDate.Value;
                    // Keeps the range at least a day long. For example, if the picked start is one
                    // day before the end, the end moves to one year after the new start.
                    if (startDate >= endDate.AddDays(-1))
                        endDate = startDate.AddYears(1);
                }

                // Runs whether or not a date came back.
                RefreshView();
            };
        }

        /// <summary>
        /// Adds the registry target, plan forecast and progress forecast only when each exists; end
        /// of quarter is always offered.
        /// </summary>
        private void btnUntilDate_Click(object sender, EventArgs e)
        {
            var dates = new List<CustomDate>();
            if(mainGraphData.RegistryCompletionDate != null)
                dates.Add(new CustomDate(NetLoc.Localizer.Str("LineChartControl_9", "Target Completion (Registry)"), mainGraphData.RegistryCompletionDate));
            if (mainGraphData.EstimatedPlanCompletionDate != null)
                dates.Add(new CustomDate(NetLoc.Localizer.Str("LineChartControl_10", "Forecast Completion (Plan)"), mainGraphData.EstimatedPlanCompletionDate));
            var estimatedEndDate = mainGraphData.EstimateCompletionDate(monthsToUseToEstimateCompletion);
            if (estimatedEndDate != null)
                dates.Add(new CustomDate(NetLoc.Localizer.Str("LineChartControl_11", "Forecast Completion"), estimatedEndDate));
            var endOfCurrentQuarter = ProjectProgressUtils.GetEndOfQuarterForDate(DateTime.Now);
            dates.Add(new CustomDate(NetLoc.Localizer.Str("LineChartControl_12", "End of Quarter"), endOfCurrentQuarter));

            DatePickerWithCustomDates picker = DatePickerWithCustomDates.ShowPopup(lblToDate, 0, btnFromDate.Height,
                endDate, dates.ToArray());

            // Respect the date selection event
            picker.DateSelected += (newDate) =>
            {
                if (newDate != null)
                {
                    endDate = newDate.Value;
                    // Mirrors the from picker: an end within a day of the start pulls the start
                    // back to one year before the new end.
                    if (endDate <= startDate.AddDays(1))
                        startDate = endDate.AddYears(-1);
                }

                RefreshView();
            };
        }

        /// <summary>
        /// Raised by the ribbon; the flag keeps later loads from showing it again.
        /// </summary>
        private void rbnMissingRegistryDate_MessageDismissed(object sender, EventArgs e)
        {
            missingRegistryDateMessageDismissed = true;
        }

        /// <summary>
        /// Opens the Tasks view on chapter 1, verse 1 of the last scheduled book, with that item's
        /// stage selected. It uses the hosting window's scroll group, or group A when the form is
        /// not a ParatextWindow.
        /// </summary>
        private void htmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            var verseRef = new VerseRef(mainGraphData.LastScheduledItem.BookNum, 1, 1);
            ParatextWindow window = this.FindForm() as ParatextWindow;
            // Go to the progress report view and show targets, switch to the last scheduled stage and scroll to the last scheduled book.
            AssignmentsAndProgressViewsForm.Display(scrText, ProgressViewType.Tasks, verseRef, window?.ScrollingGroup ?? ScrollGroup.A,
                new TasksViewSettings(progress.GetStageIndex(mainGraphData.LastScheduledItem.Stage), 
                    mainGraphData.LastScheduledItem.BookNum));
        }


        #region Private methods

        /// <summary>
        /// Generates the body html string for the graph control
        /// </summary>
        /// <param name="strBldr">The string builder to create html for</param>
        /// <param name="forPrint">Whether or not the html is for printing</param>
        private void AppendBodyHtml(StringBuilder strBldr, bool forPrint)
        {
            // With nothing to draw, a single selected book gets the per-book message and several
            // books get a general one; the loop below then does nothing.
            if (graphsToDraw.Count == 0)
            {
                if (currentBooks.SelectedBookNumbers.Count() == 1)
                    strBldr.Append(ProgressViewsForm.BookNotInPlanMessage(currentBooks.FirstSelectedBookNum));
                else
                    strBldr.Append(NetLoc.Localizer.Str("LineChartControl_13", "None of the selected books are in the project plan."));
            }

            // Collects the canvas elements; Finish must run after the last graph so the page gets
            // its closing output even when there are no graphs.
            CanvasCreator canvasCreator = new CanvasCreator();

            for (int i = 0; i < graphsToDraw.Count; i++)
            {
                LineGraphDataSet graphData = graphsToDraw[i];

                strBldr.AppendFormat("<div class='graphHeading'>{0}</div>", GetGraphDescription(graphData));

                // A graph with too little history gets only its heading and this note, with no
                // canvas and no legend.
                if (graphData.NotEnoughData)
                {
                    strBldr.AppendFormat("<div class='noData'>{0}</div>", NetLoc.Localizer.Str("LineChartControl_14", "There is not enough progress history to create this graph"));
                    continue;
                }

                if (forPrint)
                    strBldr.AppendFormat("<div><img id='graph{0}Img' src=''/></div>", i).AppendLine();

                var codeBldr = new LineGraphCodeGenerator(graphData, startDate, endDate, monthsToUseToEstimateCompletion, forPrint);

                // Canvas id "graph" plus the index, 300 pixels high, with its width taken from the
                // window width less 20.
                canvasCreator.AppendCanvasElement(strBldr, "graph" + i, codeBldr.CreateDrawCode(), 300,
                    forPrint, "window.innerWidth - 20");

                AppendGraphLegend(strBldr, graphData, forPrint);
            }

            canvasCreator.Finish(strBldr);
        }

        /// <summary>
        /// Gets a description of the current graph
        /// </summary>
        /// <param name="graphData">The data for the graph</param>
        /// <returns>A string describing the graph</returns>
        private string GetGraphDescription(LineGraphDataSet graphData)
        {
            var sb = new StringBuilder();
            sb.AppendFormat(NetLoc.Localizer.Str("LineChartControl_15", "Progress for {0}"), scrText.Name);
            sb.Append("; ");

            // Compares book sets, so order and duplicates do not matter.
            bool wholeProject = new HashSet<int>(graphData.SelectedPassages.SelectedBookNumbers).SetEquals(progress.PlannedBooks.SelectedBookNumbers);
            // Counts only; a graph with as many stages as the project counts as all stages.
            bool allStages = graphData.Stages.Count() == progress.StageCount;
            if (wholeProject && allStages)
                sb.Append(NetLoc.Localizer.Str("LineChartControl_16", "Whole Project"));
            else if (wholeProject)
                sb.Append(NetLoc.Localizer.Str("LineChartControl_17", "All Books; "));
            else if (!graphData.SelectedPassages.UsesTranslationPriority)
            {
                // Names only the first and last book. Two books give "first, last" and three or
                // more give "first, ..., last".
                List<int> bookNums = graphData.SelectedPassages.SelectedBookNumbers.ToList();
                int count = bookNums.Count;
                sb.Append(CanonX.BookNumberToName(bookNums.First()));
                if (count > 1)
                {
                    sb.Append(count == 2 ? ", " : ", ..., ");
                    sb.Append(CanonX.BookNumberToName(bookNums.Last()));
                }
            }
            else
            {
                // Priority selections are named the same way, from the first and last priority
                // list entries.
                sb.Append(graphData.SelectedPassages.PriorityList.First().DisplayName);
                if (graphData.SelectedPassages.PriorityList.Count > 1)
                {
                    sb.Append(graphData.SelectedPassages.PriorityList.Count == 2 ? ", " : ", ..., ");
                    sb.Append(graphData.SelectedPassages.PriorityList.Last().DisplayName);
                }
            }

            sb.Append("; ");
            // When not all stages are shown, only the first stage's name appears.
            sb.Append(allStages ? NetLoc.Localizer.Str("LineChartControl_18", "All Stages") : graphData.Stages.First().BestName);

            sb.Append("; ");
            // The range uses the page's current dates, not the data set's, so the heading follows
            // the pickers.
            sb.Append(startDate.ToString("MMM yyyy")).Append(" - ").Append(endDate.ToString("MMM yyyy"));
            return sb.ToString();
        }

        /// <summary>
        /// The progress line always comes first. The other entries are ordered by their dates and
        /// only appear when that date exists.
        /// </summary>
        private static void AppendGraphLegend(StringBuilder strBldr, LineGraphDataSet graphData, bool forPrint)
        {
            strBldr.AppendFormat("<div><span class='completed'>&#160;</span><span>{0}</span></div>", NetLoc.Localizer.Str("LineChartControl_19", "Progress to date")).AppendLine();
            // Sorted by date so entries read chronologically; entries sharing a date keep the
            // order in which they were added.
            var lineStrings = new SortedDictionary<DateTime, List<string>>();
            List<string> lst;

            if (graphData.RegistryCompletionDate != null)
            {
                DateTime cd = graphData.RegistryCompletionDate.Value;
                if (!lineStrings.TryGetValue(cd, out lst))
                    lineStrings[cd] = lst = new List<string>();
                lst.Add($"<span class='registry'>&#160;</span><span>{string.Format(NetLoc.Localizer.Str("LineChartControl_20", "{0}: Target completion date from Paratext Registry"), cd.ToString("yyyy-MM"))}</span>");
            }

            var estimated = graphData.EstimateCompletionDate(monthsToUseToEstimateCompletion);
            if (estimated != null)
            {
                DateTime cd = estimated.Value;
                if (!lineStrings.TryGetValue(cd, out lst))
                    lineStrings[cd] = lst = new List<string>();
                lst.Add($"<span class='estimated'>&#160;</span><span>{string.Format(NetLoc.Localizer.Str("LineChartControl_21", "{0}: Estimated completion based on actual progress"), cd.ToString("yyyy-MM"))}</span>");
            }

            if (graphData.LastScheduledItem != null)
            {
                DateTime cd = graphData.LastScheduledItem.Date;
                if (!lineStrings.TryGetValue(cd, out lst))
                    lineStrings[cd] = lst = new List<string>();
                // Screen output links the label with the scheduled:plan address, which leads to
                // the navigation handler; print output is plain text.
                string link = forPrint ? "<span>{0}: {1} {2}</span>" : "<span>{0}: </span><a href='scheduled:plan'>{1}</a><span> {2}</span>";
                lst.Add($"<span class='lastScheduled'>&#160;</span>" +
                        String.Format(link, cd.ToString("yyyy-MM"), NetLoc.Localizer.Str("LineChartControl_22", "Last Scheduled Book/Stage"), NetLoc.Localizer.Str("LineChartControl_23","in Project Plan")));

                // The plan forecast is listed only when it differs from the last scheduled date
                // and lies after today.
                if (graphData.EstimatedPlanCompletionDate != null && graphData.EstimatedPlanCompletionDate != graphData.LastScheduledItem.Date &&
                    graphData.EstimatedPlanCompletionDate > graphData.TodayDate)
                {
                    DateTime ecd = graphData.EstimatedPlanCompletionDate.Value;
                    if (!lineStrings.TryGetValue(ecd, out lst))
                        lineStrings[ecd] = lst = new List<string>();

                    lst.Add($"<span class='estimatedPlan'>&#160;</span><span>{ecd.ToString("yyyy-MM")}: {NetLoc.Localizer.Str("LineChartControl_24", "Estimated completion based on Project Plan")} </span>");
                }
            }

            // Counts the dated entries only, so the last one gets the graphEnd class and its
            // bottom margin. With three entries the first two are plain divs and the third is
            // graphEnd; with none, no graphEnd is written.
            int numLines = lineStrings.Values.Sum(lpl => lpl.Count);
            int index = 0;
            foreach (var str in lineStrings.Values.SelectMany(lpl => lpl))
            {
                index++;
                strBldr.Append(index < numLines ? "<div>" : "<div class='graphEnd'>").Append(str).AppendLine("</div>");
            }
        }
        #endregion Private methods

        #region Boilerplate
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on an explicit dispose, then lets the base class
            // finish.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a seven-column table whose fourth column stretches. Row 0 holds the
        /// warning ribbon across all columns, row 1 the from and until labels, dates and calendar
        /// buttons, and row 2 the HTML editor, which fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.htmlEditor = new HtmlEditorAdaptor();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.btnFromDate = new Button();
            this.btnToDate = new Button();
            this.lblFromDate = new Label();
            this.lblToDate = new Label();
            this.rbnMissingRegistryDate = new RibbonWarningMessage();
            this.theme = new ThemeExtender();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // htmlEditor
            // 
            this.htmlEditor.AcceptsReturn = true;
            this.htmlEditor.AcceptsTab = false;
            this.htmlEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.htmlEditor.BackColor = Color.White;
            this.htmlEditor.ChangeCookie = 0u;
            this.tableLayoutPanel1.SetColumnSpan(this.htmlEditor, 7);
            this.htmlEditor.CurrentElement = null;
            this.htmlEditor.DefaultPreamble = EncodingType.UTF8;
            this.htmlEditor.DocumentEncoding = EncodingType.WindowsCurrent;
            this.htmlEditor.IsActivationEnabled = true;
            this.htmlEditor.IsActiveContentEnabled = true;
            this.htmlEditor.IsAutoCompleteEnabled = false;
            this.htmlEditor.IsContextMenuEnabled = true;
            this.htmlEditor.IsDesignMode = false;
            this.htmlEditor.IsDivOnEnter = false;
            this.htmlEditor.IsScrollBarShown = true;
            this.htmlEditor.Location = new Point(3, 53);
            this.htmlEditor.MultiLineTextWraps = false;
            this.htmlEditor.Name = "htmlEditor";
            this.htmlEditor.NeedsActivation = false;
            this.htmlEditor.OpenLinksInNewWindow = false;
            this.htmlEditor.OptionKeyPath = null;
            this.htmlEditor.SelectionAlignment = HorizontalAlignment.Left;
            this.htmlEditor.SelectionBackColor = Color.Empty;
            this.htmlEditor.SelectionBullets = false;
            this.htmlEditor.SelectionFont = null;
            this.htmlEditor.SelectionForeColor = Color.Empty;
            this.htmlEditor.SelectionNumbering = false;
            this.htmlEditor.Size = new Size(520, 245);
            this.htmlEditor.TabIndex = 0;
            this.htmlEditor.WhiteSpacePreWrap = false;
            this.htmlEditor.Zoom = 1d;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 7;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.htmlEditor, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnFromDate, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnToDate, 6, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblFromDate, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblToDate, 5, 1);
            this.tableLayoutPanel1.Controls.Add(this.rbnMissingRegistryDate, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(526, 301);
            this.tableLayoutPanel1.TabIndex = 1;
            this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 31);
            this.label1.Margin = new Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new Size(60, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Show from:";
            this.theme.SetThemeForeColor(this.label1, "text_normal");
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(356, 31);
            this.label2.Margin = new Padding(3);
            this.label2.Name = "label2";
            this.label2.Size = new Size(59, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Show until:";
            this.theme.SetThemeForeColor(this.label2, "text_normal");
            // 
            // btnFromDate
            // 
            this.btnFromDate.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.btnFromDate.AutoSize = true;
            this.btnFromDate.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnFromDate.Location = new Point(155, 30);
            this.btnFromDate.MinimumSize = new Size(16, 16);
            this.btnFromDate.Name = "btnFromDate";
            this.btnFromDate.Padding = new Padding(1, 0, 0, 1);
            this.btnFromDate.Size = new Size(16, 16);
            this.btnFromDate.TabIndex = 5;
            this.theme.SetThemeForeColor(this.btnFromDate, "text_normal");
            this.theme.SetThemeImage(this.btnFromDate, "calendar");
            this.btnFromDate.UseVisualStyleBackColor = false;
            this.btnFromDate.Click += new EventHandler(this.btnFromDate_Click);
            // 
            // btnToDate
            // 
            this.btnToDate.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.btnToDate.AutoSize = true;
            this.btnToDate.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnToDate.Location = new Point(507, 30);
            this.btnToDate.MinimumSize = new Size(16, 16);
            this.btnToDate.Name = "btnToDate";
            this.btnToDate.Padding = new Padding(1, 0, 0, 1);
            this.btnToDate.Size = new Size(16, 16);
            this.btnToDate.TabIndex = 6;
            this.theme.SetThemeForeColor(this.btnToDate, "text_normal");
            this.theme.SetThemeImage(this.btnToDate, "calendar");
            this.btnToDate.UseVisualStyleBackColor = true;
            this.btnToDate.Click += new EventHandler(this.btnUntilDate_Click);
            // 
            // lblFromDate
            // 
            this.lblFromDate.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblFromDate.BorderStyle = BorderStyle.FixedSingle;
            this.lblFromDate.Location = new Point(69, 29);
            this.lblFromDate.Margin = new Padding(3);
            this.lblFromDate.Name = "lblFromDate";
            this.lblFromDate.Size = new Size(80, 18);
            this.lblFromDate.TabIndex = 7;
            this.lblFromDate.TextAlign = ContentAlignment.MiddleLeft;
            this.theme.SetThemeForeColor(this.lblFromDate, "text_normal");
            // 
            // lblToDate
            // 
            this.lblToDate.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblToDate.BorderStyle = BorderStyle.FixedSingle;
            this.lblToDate.Location = new Point(421, 29);
            this.lblToDate.Margin = new Padding(3);
            this.lblToDate.Name = "lblToDate";
            this.lblToDate.Size = new Size(80, 18);
            this.lblToDate.TabIndex = 8;
            this.lblToDate.TextAlign = ContentAlignment.MiddleLeft;
            this.theme.SetThemeForeColor(this.lblToDate, "text_normal");
            // 
            // rbnMissingRegistryDate
            // 
            this.rbnMissingRegistryDate.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.rbnMissingRegistryDate.AutoDismissMilliseconds = 0u;
            this.rbnMissingRegistryDate.AutoSize = true;
            this.rbnMissingRegistryDate.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.rbnMissingRegistryDate.MessageType = RibbonMessageType.Warning;
            this.tableLayoutPanel1.SetColumnSpan(this.rbnMissingRegistryDate, 7);
            this.rbnMissingRegistryDate.Location = new Point(3, 0);
            this.rbnMissingRegistryDate.Margin = new Padding(3, 0, 3, 0);
            this.rbnMissingRegistryDate.Name = "rbnMissingRegistryDate";
            this.rbnMissingRegistryDate.Size = new Size(520, 26);
            this.rbnMissingRegistryDate.TabIndex = 9;
            this.rbnMissingRegistryDate.Visible = false;
            this.rbnMissingRegistryDate.MessageDismissed += new EventHandler(this.rbnMissingRegistryDate_MessageDismissed);
            // 
            // LineChartControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "LineChartControl";
            this.Size = new Size(526, 301);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Boilerplate
    }
}
