using System;
using System.Linq;
using Paratext.Data.ProjectProgress;
using Paratext.ProjectMenu;

namespace Paratext.ProjectProgress
{
	public partial class BarChartProvider : HtmlProvider
	{
		/// <summary>
		/// A table of the selected books with one column per stage (or one for all stages), showing the work done
		/// before sinceDate and since it.
		/// </summary>
		public BarChartProvider(ReadOnlyProjectProgressInfo progress, SelectedBooks selectedBooks, DateTime sinceDate, bool showStages)
			: base(showStages ? progress.Stages.Select(s => s.Id) : new[] { allStages })
		{
			this.progress = progress;
			this.selectedBooks = selectedBooks;
			this.showStages = showStages;
			graphData = new BarGraphDataSet(progress, sinceDate);
			codeGenerator = new BarGraphCodeGenerator();
			canvasCreator = new CanvasCreator();
			SetViewedBooks();
		}
	}
}
