/*
 * Shows a project's per-book progress as a bar chart. The view has an HTML heading pane above an
 * HTML table, and a BarChartProvider supplies the table's rows and cells. Setup stores the
 * selected books. LoadData then builds a provider from the progress info, those books, the
 * highlight date and the show-empty/show-complete flags. LayoutView feeds that provider to the
 * table and renders the heading. The two flags are read from a memento at construction, copied
 * into each new provider, and written back on SaveChanges or after the settings dialog. Clicks on
 * heading links are caught on navigation to pick a highlight date or open settings.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using Paratext.ProjectMenu;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;

namespace Paratext.ProjectProgress
{
    public class BarChartControl : ProgressUserControl
    {
        #region Locale Strings

        /// <summary>
        /// Filled once in the constructor from the localizer; the legend, column headings and load
        /// message are built from them.
        /// </summary>
        readonly string loadMessageStr;
        readonly string legendStr;
        readonly string teamProgressStr;
        readonly string highlightProgressSinceStr;
        readonly string sinceDateTooltip;
        readonly string bookHeadingStr;
        readonly string progressPercentHeadingStr;

        #endregion

        #region Member variables

        readonly ScrText scrText;
        readonly ReadOnlyProjectProgressInfo progress;
        readonly HtmlEditorAdaptor htmlHeading;
        readonly HtmlTableControl barChartTable;
        readonly bool showStages;
        private bool showEmpty;
        private bool showComplete;
        /// <summary>
        /// DateTime.MaxValue means no highlight, and CreateHeadingHtml detects it by its year; the
        /// constructor replaces it with the start of the current quarter.
        /// </summary>
        DateTime sinceDate = DateTime.MaxValue;

        /// <summary>
        /// Rebuilt on every LoadData, so it stays null until the first LoadData call; Print,
        /// PersistState and ReloadHeading return early on null.
        /// </summary>
        BarChartProvider provider;
        SelectedBooks selectedBooks;
        /// <summary>
        /// Holds what the last InvokeLaterOnIdle call returned and is passed back on the next zoom
        /// change, so each new call sees the previous pending redraw.
        /// </summary>
        private EventHandler idleRedrawItems;

        #endregion

        #region Constructors

        /// <summary>
        /// The public constructor chains here so that tableLayoutPanel exists before the heading
        /// and table are added to it.
        /// </summary>
        private BarChartControl()
        {
            InitializeComponent();

            ParatextLocalizer.Ctrl(this);
        }

        public BarChartControl(ReadOnlyProjectProgressInfo progress, bool showStages = false)
            : this()
        {
            this.progress = progress;
            scrText = progress.ScrText;
            this.showStages = showStages;

            // Prepopulate this to the start of the current quarter, by default.
            sinceDate = ProjectProgressUtils.GetStartOfQuarterForDate(DateTime.Now);

            // Loads the saved flags into the fields now; no provider exists yet, and LoadData
            // copies them into it later.
            SetState();

            // The heading is a read-only HTML pane with no context menu; its 70 px height is
            // provisional until UpdateHtmlHeadingSize sets it from the rendered body.
            htmlHeading = new HtmlEditorAdaptor(new HtmlEditorAdaptorOptions()) { IsDesignMode = false, IsContextMenuEnabled = false };
            htmlHeading.BeforeNavigate += htmlHeading_BeforeNavigate;
            htmlHeading.SizeChanged += htmlHeading_SizeChanged;
            htmlHeading.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            htmlHeading.Height = 70;
            htmlHeading.Margin = new Padding(3, 3, 3, 0);
            htmlHeading.WhiteSpacePreWrap = false;

            barChartTable = new HtmlTableControl();
            barChartTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            barChartTable.EditorCreated += barChartTable_EditorCreated;
            barChartTable.Margin = new Padding(3, 0, 3, 3);

            // The table goes into row 1, which takes 100% of the remaining height, and the heading
            // into row 0, which sizes to its content.
            tableLayoutPanel.Controls.Add(barChartTable, 0, 1);
            tableLayoutPanel.Controls.Add(htmlHeading, 0, 0);

            #region Get locale strings

            // The {0} is filled with the project name in LoadMessage.
            loadMessageStr = Localizer.Str("BarChartControl_1", "Loading results for {0}");
            legendStr = Localizer.Str("BarChartControl_3", "Legend:");
            teamProgressStr = Localizer.Str("BarChartControl_4", "Team Progress");
            highlightProgressSinceStr = Localizer.Str("BarChartControl_5", "Highlight Progress Since:");
            sinceDateTooltip = Localizer.Str("BarChartControl_6", "Click to set date from which progress will be highlighted");
            bookHeadingStr = Localizer.Str("BarChartControl_7", "Book");
            progressPercentHeadingStr = Localizer.Str("BarChartControl_8", "(Percent)");

            #endregion
        }

        #endregion

        #region Override Methods

        private string HeadingCss
        {
            // Appended to the provider's screen CSS in ReloadHeading; it is not used for printing.
            get
            {
                // hide the scrollbars in case a few movements up/down on the window cause the horizontal scrollbar to appear
                return @"body { overflow: hidden; }";
            }
        }

        private string ReportHeadingCss
        {
            // Used only by Print, to lay out the project, title and print date on one line above
            // the chart.
            get
            {
                return @"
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
            }
        }

        public override Control ParentControl
        {
            get { return tableLayoutPanel; }
        }

        public override string LoadMessage
        {
            get { return string.Format(loadMessageStr, scrText.Name); }
        }

        public override PtxUtils.UndoRedo.UndoRedoStack UndoRedoStack
        {
            // The chart offers no undo.
            get { return null; }
        }

        public override bool SupportsPrinting
        {
            get { return true; }
        }

        public override bool SupportsSettings
        {
            get { return true; }
        }

        public override void LoadData()
        {
            // The ShowEmpty and ShowComplete setters each rebuild the provider's list of visible
            // books, so the saved flags take effect before the table is built.
            provider = new BarChartProvider(progress, selectedBooks, sinceDate, showStages);
            provider.ShowEmpty = showEmpty;
            provider.ShowComplete = showComplete;
        }

        /// <summary>
        /// Relies on the provider from LoadData. The table must be initialized before
        /// ReloadHeading, because the heading reads the provider's LongestRowHeader, which is set
        /// while row headers are generated.
        /// </summary>
        public override void LayoutView()
        {
            barChartTable.Initialize(scrText, provider);
            ReloadHeading();
            barChartTable.Focus(); // so page up and down work
        }

        public override void Print(string printTitle)
        {
            // Nothing is printed before LoadData has created a provider.
            if (provider == null)
                return;
            try
            {// Use the print Theme rather than the screen one.
                // IsForPrint switches the provider to the print theme and makes cells emit an img
                // placeholder; the finally block resets it even if the dialog throws.
                provider.IsForPrint = true;
                using (HtmlReportForm form = new HtmlReportForm(false))
                {
                    form.FormBorderStyle = FormBorderStyle.FixedDialog;
                    form.MinimizeBox = false;
                    form.MaximizeBox = false;
                    // if the form has anything to print, and has not yet printed, print it now.
                    // Don't automatically print because then you cannot change the printer settings
                    form.PerformAutoPrint = false;
                    form.Text = printTitle;
                    form.Width = 800;
                    // Form has a fixed dialog type... to allow resizing change this to FormBorderStyle.Sizable;
                    // Form has no minimize or maximize boxes... to add box set form.MinimizeBox or form.MaximizeBox to true.
                    StringBuilder bld = new StringBuilder();
                    // Builds a three-part title line: project name on the left, the print title in
                    // the centre, today's date on the right as yyyy-MM-dd.
                    bld.AppendFormat(
                        "<p class=reportHeading><span class=headLeft>{0}</span>" +
                        "<span class=headCenter>{1}</span>" +
                        "<span class=headRight>{2}</span></p>",
                        string.Format(Localizer.Str("BarChartControl_9", "Project: {0}"), scrText.Name),
                        printTitle,
                        string.Format(Localizer.Str("BarChartControl_10", "Printed: {0}"), DateTime.Now.ToString("yyyy-MM-dd")));
                    // The print heading leaves out the highlight legend and date picker when no
                    // highlight date is set.
                    bld.Append(CreateHeadingHtml(true) + barChartTable.HTML);
                    // Print-theme tokens are replaced in the provider's raw CSS plus its print
                    // CSS, and the report heading styles are added after them.
                    form.Setup(bld.ToString(), Theme.CurrentPrint.ReplaceTokens(provider.OriginalCSS + provider.PrintCss, true) + ReportHeadingCss, "");
                    form.ShowDialog();
                }
            }
            finally
            {
                provider.IsForPrint = false;
            }
        }

        public override void UpdateSettings()
        {
            // The dialog opens with the provider's current flags.
            using (BarChartSettingsForm form = new BarChartSettingsForm(scrText.Name, provider.ShowEmpty, provider.ShowComplete))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // The fields are updated along with the provider, so a later LoadData (for
                    // example after picking a new date) keeps the chosen flags.
                    showEmpty = form.ShowEmpty;
                    showComplete = form.ShowComplete;
                    provider.ShowEmpty = form.ShowEmpty;
                    provider.ShowComplete = form.ShowComplete;
                    // Saves first, then LayoutView rebuilds the table and heading from the
                    // provider's new visible books.
                    PersistState();
                    LayoutView();
                }
            }
        }

        /// <summary>
        /// Setup should get called only once and must be called before the LoadData method.
        /// </summary>
        /// <param name="newBooks">The selected books to display.</param>
        /// <param name="settings"></param>
        public override void Setup(SelectedBooks newBooks, IViewSettings settings = null)
        {
            // Only the books are kept; the settings argument is ignored.
            selectedBooks = newBooks;
        }

        public override bool HandleNothingToDisplay()
        {
            // True only when Setup has not supplied any books.
            return selectedBooks == null;
        }

        public override void SaveChanges()
        {
            PersistState();
        }

        #endregion

        #region Event Handlers

        private void barChartTable_EditorCreated()
        {
            // Setup a timer to slow down our refresh rate as things are updated after a zoom operation to make sure it doesn't
            // take too long to update after each zoom click.
            HtmlZoomHelper zoomHelper = HtmlZoomHelper.Setup(barChartTable.HtmlEditor);
            // Each zoom change schedules a table reload for when the UI is idle; IsDisposed is
            // checked because the control may have closed before that idle callback runs.
            zoomHelper.ZoomChanged += (sender, args) => idleRedrawItems = ProgressUtils.InvokeLaterOnIdle(() =>
                {
                    if (!IsDisposed)
                        barChartTable.Reload();
                }, idleRedrawItems);

            InitializeEditHandlers(barChartTable.HtmlEditor);
        }

        private void htmlHeading_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            // Targets look like "selectdate:0"; only the part before the first colon picks the
            // action, and other targets match no case.
            string url = Uri.UnescapeDataString(e.Target);
            string[] parts = url.Split(':');
            switch (parts[0])
            {
                case "selectdate":
                    DateTime start = ProjectProgressUtils.GetStartOfQuarterForDate(DateTime.Now);
                    // A quarter starting in month 1 gives the previous quarter's start as month 10
                    // of the prior year; otherwise it is three months back, e.g. month 7 gives
                    // month 4.
                    DateTime prevQstart = start.Month == 1
                        ? new DateTime(start.Year - 1, 10, 1, 0, 0, 0)
                        : new DateTime(start.Year, start.Month - 3, 1, 0, 0, 0);

                    // The popup opens 5 px below the cursor with preset dates. "No Highlight" maps
                    // to DateTime.MaxValue trimmed to the day, which the heading treats as no
                    // highlight by its year.
                    var picker = DatePickerWithCustomDates.ShowPopup(Cursor.Position.X, Cursor.Position.Y + 5, new[] {
                        new CustomDate(Localizer.Str("BarChartControl_11", "No Highlight"), ProjectProgressUtils.OnlyToDay(DateTime.MaxValue)),
                        new CustomDate(Localizer.Str("BarChartControl_12", "Start of Quarter"), start),
                        new CustomDate(Localizer.Str("BarChartControl_13", "Start of Previous Quarter"), prevQstart),
                        new CustomDate(Localizer.Str("BarChartControl_14", "A Month Ago"), ProjectProgressUtils.OnlyToDay(DateTime.Now.AddMonths(-1))),
                        new CustomDate(Localizer.Str("BarChartControl_15", "A Year Ago"), ProjectProgressUtils.OnlyToDay(DateTime.Now.AddYears(-1)))
                    });

                    // A cleared selection (null) leaves everything unchanged. A real date rebuilds
                    // the provider with the current flags and then refreshes the view.
                    picker.DateSelected += (d) =>
                    {
                        if (d.HasValue)
                        {
                            sinceDate = d.Value;
                            LoadData();
                            RefreshView();
                        }
                    };
                    break;
                case "settings":
                    UpdateSettings();
                    break;
            }
        }

        private void htmlHeading_SizeChanged(object sender, EventArgs e)
        {
            // Resizing is deferred to idle through the heading control rather than done inside the
            // size-change event itself.
            htmlHeading.Perform(() => ProgressUtils.InvokeLaterOnIdle(UpdateHtmlHeadingSize));
        }

        #endregion

        private void PersistState()
        {
            // Before LoadData there are no flags in a provider to save.
            if (provider == null) return;
            BarChartSettingMemento memento = new BarChartSettingMemento();
            memento.ShowEmpty = provider.ShowEmpty;
            memento.ShowComplete = provider.ShowComplete;

            MementoUI.Set(this, memento);
        }

        private void SetState()
        {
            BarChartSettingMemento memento = MementoUI.Get<BarChartSettingMemento>(this);
            showEmpty = memento.ShowEmpty;
            showComplete = memento.ShowComplete;
        }

        //Only set the height to the height of the html doc now
        private void UpdateHtmlHeadingSize()
        {
            // The document or its body may not exist yet right after a load.
            if (htmlHeading.HtmlDocument2?.GetBody() == null)
                return;

            // Matching the body's offsetHeight lets the content-sized heading row shrink or grow
            // to fit the rendered legend and column headings.
            htmlHeading.Height = htmlHeading.HtmlDocument2.GetBody().offsetHeight;
            htmlHeading.PerformLayout();
        }

        private void ReloadHeading()
        {
            if (provider == null) return;

            // Fills the base page template: screen CSS plus heading CSS, the print CSS, the
            // heading markup, and an empty script slot.
            string html = FormattedEditorControl.BaseHtml5.Replace("{$CSS}", provider.CSS + HeadingCss)
                .Replace("{$PrintCss}", provider.PrintCss)
                .Replace("<!-- body -->", CreateHeadingHtml()) //use <!-- body --> because baseHtml is encoded twice
                .Replace("<!-- {$Script} -->", "");

            htmlHeading.LoadDocument(html);
            // Called directly so the heading height is recalculated for the newly loaded document.
            htmlHeading_SizeChanged(null, null);
        }

        private string CreateHeadingHtml(bool forPrint = false)
        {
            // With no highlight, a non-breaking space keeps the date box from collapsing.
            string dateString = sinceDate.Year == DateTime.MaxValue.Year
                                                       ? "&#160;"
                                                       : DateTimeUtils.InternationalDateFormat(sinceDate);
            StringBuilder row1 = new StringBuilder();
            row1.Append("<div class='firstRow'>");
            row1.AppendFormat("<div class='legend'><span>{0}</span>", legendStr);
            row1.AppendFormat("<span id='progressLegendBox'>&#160;</span><span>{0}</span>", teamProgressStr);
            //sinceDate.Year == 9999 means nothing is highlighted
            if (!(forPrint && sinceDate.Year == DateTime.MaxValue.Year))
            {
                row1.AppendFormat("<span id='progressSinceLegendBox'>&#160;</span><span>{0}</span>", highlightProgressSinceStr);
                row1.AppendFormat("<a href='selectdate:0' title='{0}'>", sinceDateTooltip);
                row1.AppendFormat("<span id='dateBox'>{0}</span><span class='sinceDate'>&#160;</span></a>", dateString);
            }
            row1.Append("</div></div>");

            StringBuilder row2 = new StringBuilder();
            // The first row holds the provider's longest row header and one empty cell per data
            // column, so heading widths line up with the table's widest row.
            row2.AppendFormat("<table class='headingPanel'><tbody><tr><td><div id='rowheader:blah'>{0}</div></td>", provider.LongestRowHeader);
            // The column count must match the provider's GetDataColumnCss: one per stage, or a
            // single combined column.
            int stageCount = showStages ? progress.StageCount : 1;
            for (int j = 0; j < stageCount; j++)
                row2.Append("<td>&#160;</td>");
            row2.Append("</tr><tr>");
            row2.AppendFormat("<td><div id='rowheader:header'><div class='book'>{0}</div>"
                + "<div class='percent rightAlign'>{1}</div>"
                + "<div class='rightAlign flex-margin'>&#160;</div></div></td>", bookHeadingStr, progressPercentHeadingStr);
            // The second row holds the visible headings: book and percent labels, then either each
            // stage's name or the "All Stages" heading.
            if (showStages)
            {
                foreach (Stage s in progress.Stages)
                {
                    row2.AppendFormat("<td>{0}</td>", s.BestName);
                }
            }
            else
            {
                row2.AppendFormat("<td>{0}</td>", provider.GetColumnHeading("allStages"));
            }            
            row2.Append("</tr></tbody></table>");

            return row1.ToString() + row2.ToString();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(356, 184);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // BarChartControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "BarChartControl";
            this.Size = new System.Drawing.Size(356, 184);
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;

        #endregion
    }

    #region Setting classes

    /// <summary>
    /// Both flags default to true, meaning no books are hidden.
    /// </summary>
    public class BarChartSettingMemento
    {
        public bool ShowEmpty = true;
        public bool ShowComplete = true;
    }

    #endregion
}
