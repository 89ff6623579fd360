/*
 * Provides the chart-based progress window for a project, plugging three views (bar chart by book
 * and stage, bar chart by book, and forecast line chart) into the shared progress-views base form.
 * The overrides give the base form the view names, map between combo-box index and view type,
 * build the chart control for a view and choose its books. The index constants tie these mappings
 * together, so the order in which GetProgressViewNames yields names must match them. Display keeps
 * a single window per project, and the memento records the selected view, reference, scrolling
 * group and project identity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Paratext.Base.CommonForms;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	public sealed class ProgressChartsViewsForm : ProgressViewsForm
	{
		private static readonly string bookBarChartViewName = NetLoc.Localizer.Str("ProgressChartsViewsForm_2", "By Book");
		private static readonly string bookStageBarChartViewName = NetLoc.Localizer.Str("ProgressChartsViewsForm_3", "By Book and Stage");
		private static readonly string lineChartViewName = NetLoc.Localizer.Str("ProgressChartsViewsForm_4", "Forecast Line Chart");
		private static readonly string formTitleStr = NetLoc.Localizer.Str("ProgressChartsViewsForm_5", "Progress Charts: {0}");

		/// <summary>
		/// Each index is the position of its name in GetProgressViewNames, with the stage chart
		/// first; reordering the names without changing these breaks both GetIndexForViewType and
		/// GetViewTypeFromIndex.
		/// </summary>
		private const int bookStageBarChartOptionIndex = 0;
		private const int bookBarChartOptionIndex = 1;
		private const int lineChartOptionIndex = 2;

		#region Constructors

		/// <summary>
		/// Only fills the scope options; unlike the private constructor it does not set the window
		/// title.
		/// </summary>
		public ProgressChartsViewsForm()
		{
			Setup();
		}

		/// <summary>
		/// Private so that project windows are created through Display; the project's own Progress
		/// object is handed to the base.
		/// </summary>
		private ProgressChartsViewsForm(ScrText scrText, ProgressViewType viewType, VerseRef startReference) :
			base(scrText, viewType, startReference, scrText.Progress)
		{
			Setup();
			UpdateWindowTitle();
		}
		#endregion

		#region Public static methods

		public static void Display(ScrText scrText, ProgressViewType viewType, VerseRef currentRef)
		{
			// show an existing form if projectProgressViewsForm already exists for given scrText
			var progressChartViewsForm = MainForm.Current.Windows.FindWindows<ProgressChartsViewsForm>(null).
				FirstOrDefault(pcv => pcv.ScriptureText == scrText);
			if (progressChartViewsForm != null)
			{
				progressChartViewsForm.MakeActive();
				// user may have selected the other view and then chose this menu item again
				progressChartViewsForm.ChangeView(viewType);
				progressChartViewsForm.Reference = currentRef;
			}
			else
			{
				// create a new form if necessary and show it in the Main tab group
				progressChartViewsForm = new ProgressChartsViewsForm(scrText, viewType, currentRef);
				MainForm.Current.Windows.AddWindow(progressChartViewsForm);
				MainForm.Current.Windows.ShowWindow(progressChartViewsForm);
			}
		}

		#endregion

		#region Protected methods

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			// ViewType is derived from the currently selected combo index, so it reflects whatever
			// view the user last chose.
			var memento = new ProgressChartsViewsFormMemento {
				ScrollingGroup = ScrollingGroup,
				Reference = Reference,
				ViewType = GetViewTypeFromIndex(GetSelectedScopeIndex()),
				ScrTextName = ScriptureText.Name,
				ScrTextId = ScriptureText.Guid,
			};
			return memento;
		}
		#endregion

		#region Public methods

		public override void UpdateWindowTitle()
		{
			// With no title format there is nothing to build, so both the title and the tooltip
			// are left unchanged.
			if (formTitleStr == null)
				return;
			// Append project name to progress title
			Text = string.Format(formTitleStr, scrText.Name);
			// The tooltip shows the generic title on the first line and the project, formatted by
			// its ToString, on the second.
			DockHandler.ToolTipText = string.Format("{0}\n{1}", NetLoc.Localizer.Str("ProgressChartsViewsForm_1", "Progress Charts"), scrText);
		}
		#endregion

		#region Private and protected methods
		/// <summary>
		/// The yield order sets the combo-box indices and must agree with the OptionIndex
		/// constants.
		/// </summary>
		protected override IEnumerable<string> GetProgressViewNames()
		{
			yield return bookStageBarChartViewName;
			yield return bookBarChartViewName;
			yield return lineChartViewName;
		}

		protected override ProgressUserControl GetProgressViewFromType(ProgressViewType viewType)
		{
			switch (viewType)
			{
				case ProgressViewType.BarChartByBook: return new BarChartControl(progress);
				// The true argument is the only difference between the two bar chart views; only
				// the line chart also receives the ScrText.
				case ProgressViewType.BarChartByBookAndStage: return new BarChartControl(progress, true);
				case ProgressViewType.LineChartForecastComplete:
					return new LineChartControl(scrText, progress);
				default: throw new ArgumentException("Unhandled view type: " + viewType);
			}
		}

		protected override SelectedBooks GetSelectedBooksForViewType(ProgressViewType viewType)
		{
			switch (viewType)
			{
				case ProgressViewType.LineChartForecastComplete:
				case ProgressViewType.BarChartByBook:
				case ProgressViewType.BarChartByBookAndStage:
					// Every view shows the same books: those planned in the progress data, wrapped
					// in a new BookSet.
					return new SelectedBooks(new BookSet(progress.PlannedBooks));
				default:
					throw new ArgumentException("Unknown viewType: " + viewType);
			}
		}

		protected override int GetIndexForViewType(ProgressViewType viewType)
		{
			switch (viewType)
			{
				case ProgressViewType.BarChartByBook: return bookBarChartOptionIndex;
				case ProgressViewType.BarChartByBookAndStage: return bookStageBarChartOptionIndex;
				case ProgressViewType.LineChartForecastComplete: return lineChartOptionIndex;
				default: throw new ArgumentException("Unknown view type: " + viewType);
			}
		}

		/// <summary>
		/// Inverse of GetIndexForViewType; for example, index 0 gives BarChartByBookAndStage. Any
		/// index outside 0–2 throws.
		/// </summary>
		protected override ProgressViewType GetViewTypeFromIndex(int progressViewIndex)
		{
			switch (progressViewIndex)
			{
				case bookBarChartOptionIndex:
					return ProgressViewType.BarChartByBook;
				case bookStageBarChartOptionIndex:
					return ProgressViewType.BarChartByBookAndStage;
				case lineChartOptionIndex:
					return ProgressViewType.LineChartForecastComplete;
				default:
					throw new ArgumentException("Invalid index: " + progressViewIndex);
			}
		}

		protected override string PrintTitle()
		{
			// The printed title uses the selected view's name in place of the project name, for
			// example "Progress Charts: By Book".
			return string.Format(formTitleStr, cmbxProgressScope.Text);
		}

		public override void UpdateMenuStatus()
		{
			base.UpdateMenuStatus();
			// Runs after the base update, so these two items stay hidden whatever the base set.
			teamProgressChartsToolStripMenuItem.Visible = false;
			bulkProgressModeToolStripMenuItem.Visible = false;
		}
		#endregion

		#region Windows Form Designer generated code

		private void Setup()
		{
			AddProgressScopeOptions(GetProgressViewNames());
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>Required method for Designer support - do not modify the contents
		/// of this method with the code editor. </summary>
		private void InitializeComponent()
		{
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// configure
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1022, 708);
			this.Name = "ProgressChartsViewsForm";
			this.Text = "#Replace at runtime (do not localize)";
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion Windows Form Designer generated code

		private IContainer components;
		private ThemeExtender theme;
	}

	/// <summary>
	/// Adds only the window type and display name; all stored fields come from the base memento.
	/// </summary>
	public class ProgressChartsViewsFormMemento : ProgressViewsFormMemento
	{
		public override string WindowType => typeof(ProgressChartsViewsForm).AssemblyQualifiedName;

		public override string LocalizedName => NetLoc.Localizer.Str("ProgressChartsViewsForm_6", "Progress Charts");
	}
}
