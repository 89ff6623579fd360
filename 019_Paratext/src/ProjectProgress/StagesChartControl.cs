/*
 * Shows the project's stages table in an HTML table control and lets the user print it. The
 * StagesChartProvider built in the constructor supplies the table content and shares this
 * control's undo stack. Its view-change, refresh and task-status events are forwarded through the
 * base class helpers. LoadData creates per-book progress for the selected books in parallel, then
 * has the provider set up partially complete tasks. LayoutView hands the provider to the table,
 * and Setup replaces the book selection. Once the HTML editor exists, zoom changes reload the
 * table on idle, and the provider receives the editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using PtxUtils.Progress;
using quavitra;
using Paratext.Base;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using Paratext.ProjectMenu;
using Paratext.SubsystemInterfaces;
using PtxUtils.UndoRedo;
using System.Collections.Generic;
using System.Collections.Concurrent;
using SIL.Scripture;
using Paratext.Data.Repository;
using PtxUtils;

namespace Paratext.ProjectProgress
{
	public class StagesChartControl : ProgressUserControl
	{
		/// <summary>
		/// In the load message and the project footer {0} takes the project name; in the printed
		/// line it takes the print date.
		/// </summary>
		private static readonly string loadMessageStr = Localizer.Str("StagesChartControl_1", "Loading results for {0}");
		private static readonly string projectFooterStr = Localizer.Str("StagesChartControl_2", "Project: {0}");
		private static readonly string stageChartStr = Localizer.Str("StagesChartControl_3", "Stages Table");
		private static readonly string printDateStr = Localizer.Str("StagesChartControl_4", "Printed: {0}");

		private readonly ScrText scrText;
		private readonly HtmlTableControl stagesTable;
		/// <summary>
		/// Owned by this control and passed to the provider, so provider edits are recorded on the
		/// stack the host reads through UndoRedoStack.
		/// </summary>
		private readonly UndoRedoStack undoRedoStack = new UndoRedoStack();
		private readonly StagesChartProvider provider;
		private readonly TaskAndCheckProgressManager manager;
		/// <summary>
		/// Holds the pending idle handler between zoom changes; it is passed back into
		/// InvokeLaterOnIdle on each change.
		/// </summary>
		private EventHandler idleRedrawItems;
		private IContainer components = null;

		/// <summary>
		/// Unusable default constructor needed by the Designer
		/// </summary>
		[Obsolete("For use by the WinformsDesigner only")]
		private StagesChartControl()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Chains to the designer constructor so that InitializeComponent and localization run
		/// before the fields are set.
		/// </summary>
		public StagesChartControl(ScrText scrText, ReadOnlyProjectProgressInfo progress) : this()
		{
			this.scrText = scrText;
			manager = TaskAndCheckProgressManager.Get(scrText);
			provider = new StagesChartProvider(scrText, progress, progress.PlannedBooks,
				StandardColumnHeadings(progress), undoRedoStack);
			provider.ViewChangeRequested += provider_ViewChangeRequested;
			provider.ViewRefreshRequested += provider_ViewRefreshRequested;
			provider.ProjectTastStatusChanged += provider_ProjectTastStatusChanged;
			
			stagesTable = new HtmlTableControl();
			stagesTable.Dock = DockStyle.Fill;
			stagesTable.EditorCreated += stagesTable_EditorCreated;
			Controls.Add(stagesTable);
		}

		#region CSS definitions
		/// <summary>
		/// Styles the three spans of the printed heading: the project name floated left, a bold
		/// title and the print date floated right.
		/// </summary>
		private string ReportHeadingCss
		{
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
		#endregion

		#region Overrides of ProgressUserControl
		public override Control ParentControl
		{
			get { return stagesTable; }
		}

		public override string LoadMessage
		{
			get { return string.Format(loadMessageStr, scrText.Name); }
		}

		public override UndoRedoStack UndoRedoStack
		{
			get { return undoRedoStack; }
		}

		public override bool SupportsPrinting { get { return true; } }

		public override bool SupportsSettings { get { return false; } }

		public override void LoadData()
		{
			scrText.BookNames.UpdateRefSettingsFromBookText(false, false);
			// The progress session counts one step per selected book.
			using (IProgressSession p = Progress.Mgr.StartTask(0, provider.SelectedBooks.Count, Localizer.Str("StagesChartControl_5", "Loading...")))
			{
				ProgressUtils.RunInParallel(provider.SelectedBooks.SelectedBookNumbers, bookNum =>
				{
					manager.GetOrCreate(bookNum);
					// The lock keeps the parallel callbacks from incrementing the shared session
					// at the same time.
					lock (p)
					{
						p.Incr();
					}
				});

				// Called once after RunInParallel returns, still inside the session.
				provider.InitializePartiallyCompleteTasksForAllBooks();
			}
		}

		public override void LayoutView()
		{
			stagesTable.Initialize(scrText, provider);
		}

		public override void Setup(SelectedBooks newBooks, IViewSettings settings = null)
		{
			// Only the viewed books are kept, as a BookSet; settings is not used here.
			provider.SelectedBooks = new BookSet(newBooks.GetViewedBooks());
		}

		public override bool HandleNothingToDisplay()
		{
			return false;
		}

		public override void Print(string printTitle)
		{
			// An empty table shows no dialog at all.
			string html = stagesTable.HTML;
			if (string.IsNullOrEmpty(html))
				return;
			using (var printForm = new HtmlReportForm(false))
			{
				printForm.PerformAutoPrint = false;
				printForm.Text = stageChartStr;
				printForm.Width = 800;
				var sb = new StringBuilder();
				// The heading puts the project name at left, the caller's title in the centre and
				// the date as yyyy-MM-dd at right, above the table HTML.
				sb.AppendFormat("<p class=reportHeading><span class=headLeft>{0}</span><span class=headCenter>{1}</span><span class=headRight>{2}</span></p>",
					string.Format(projectFooterStr, scrText.Name), printTitle,
					string.Format(printDateStr, DateTime.Now.ToString("yyyy-MM-dd")));
				sb.Append(html);
				// The provider's original and print CSS go through the current print theme's token
				// replacement before the heading styles are appended.
				printForm.Setup(sb.ToString(), Theme.CurrentPrint.ReplaceTokens(provider.OriginalCSS + provider.PrintCss, true) + ReportHeadingCss, "");
				printForm.ShowDialog();
			}
		}

		public override void SaveChanges()
		{
		}
		#endregion

		private void stagesTable_EditorCreated()
		{
			var zoomHelper = HtmlZoomHelper.Setup(stagesTable.HtmlEditor);
			zoomHelper.ZoomChanged += (sender, args) =>
			{
				// Each zoom change schedules a reload for idle time, passing in the previous
				// handler and keeping the one returned. The IsDisposed check covers a control
				// closed before idle time comes.
				idleRedrawItems = ProgressUtils.InvokeLaterOnIdle(() =>
				{
					if (!IsDisposed)
						stagesTable.Reload();
				}, idleRedrawItems);
			};
			InitializeEditHandlers(stagesTable.HtmlEditor);
			provider.HtmlEditor = stagesTable.HtmlEditor;
		}

		private void provider_ViewChangeRequested(ProgressViewType viewType, int bookNum, IViewSettings settings)
		{
			ChangeView(viewType, bookNum, settings);
		}

		/// <summary>
		/// A refresh from the provider re-initializes the table with the same provider.
		/// </summary>
		private void provider_ViewRefreshRequested()
		{
			LayoutView();
		}

		private void provider_ProjectTastStatusChanged(bool completed)
		{
			// True means incomplete project-level tasks were just marked complete for all books;
			// false means completed ones were marked incomplete.
			var message = completed
				? Localizer.Str("StagesChartControl_6", "The stage(s) you chose included one or more incomplete project-level tasks.\nThese tasks have been marked as complete (for all books).")
				: Localizer.Str("StagesChartControl_7", "The stage(s) you chose included one or more completed project-level tasks.\nThese tasks have been marked as incomplete.");
			ShowRibbonMessage(RibbonMessageType.info, new LabelTextSpan(message));
		}

		/// <summary>
		/// Gives one heading per stage Id in stage order, plus "inProgress" when progress is
		/// editable. For example, three stages give four headings on an editable project and three
		/// on a read-only one.
		/// </summary>
		internal static List<string> StandardColumnHeadings(ReadOnlyProjectProgressInfo progress)
		{
			var columnHeadings = progress.Stages.Select(s => s.Id).ToList();
			if (!progress.IsReadOnly)
				columnHeadings.Add("inProgress");
			return columnHeadings;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// StagesChartControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "StagesChartControl";
			this.ResumeLayout(false);
		}
	}
}
