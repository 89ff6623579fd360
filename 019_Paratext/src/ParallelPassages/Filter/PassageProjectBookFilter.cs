using NetLoc;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ParallelPassages;
using Paratext.Data.ProjectProgress;
using SIL.Scripture;

namespace Paratext.ParallelPassages.Filter
{
	/// <summary>
	/// Accepts the passages headed in a book the project checks parallel passages in: a book chosen for checking
	/// that is in the project's scope (its planned books, when it has any).
	/// </summary>
	public class PassageProjectBookFilter : FilterComponent<SLTParallelPassage>
	{
		private ScrText scrText;

		public void Initialize(ScrText scrText)
		{
			this.scrText = scrText;
		}

		public override FilterComponent<SLTParallelPassage> Clone()
		{
			var filter = new PassageProjectBookFilter();
			filter.Initialize(scrText);
			return filter;
		}

		public override int Priority => 0;

		public override bool Accept(SLTParallelPassage item)
		{
			int bookNum = item.Reference.BookNum;
			BookSet planned = ProjectProgressInfo.Load(scrText).PlannedBooks;
			return !ParallelPassageStatuses.Get(scrText).IsIgnoredBook(bookNum) && (planned.Count == 0 || planned.IsSelected(bookNum));
		}

		public override string Description => Localizer.Str("Books in project scope");

		protected override bool Equals(FilterComponent<SLTParallelPassage> other)
		{
			return ((PassageProjectBookFilter)other).scrText == scrText;
		}
	}
}
