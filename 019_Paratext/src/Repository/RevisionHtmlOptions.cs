namespace Paratext.Repository
{
	/// <summary>
	/// What RevisionHtmlHelper puts in the HTML of a revision.
	/// </summary>
	public class RevisionHtmlOptions
	{
		/// <param name="showSummary">list the books and other files the revision changed</param>
		/// <param name="showBooksAsLinks">books are links (book:project:book:revision) that open the differences</param>
		/// <param name="showExpandCollapseButtons">a revision that changed books gets a button showing or hiding details</param>
		/// <param name="allowDetailedBookChangeStats">an expanded revision shows the chapters and verses changed in each book
		/// (read in the background)</param>
		/// <param name="showUndoCheckboxes">each book change not yet undone gets a check box to undo it</param>
		public RevisionHtmlOptions(bool showSummary, bool showBooksAsLinks, bool showExpandCollapseButtons,
			bool allowDetailedBookChangeStats, bool showUndoCheckboxes)
		{
			ShowSummary = showSummary;
			ShowBooksAsLinks = showBooksAsLinks;
			ShowExpandCollapseButtons = showExpandCollapseButtons;
			AllowDetailedBookChangeStats = allowDetailedBookChangeStats;
			ShowUndoCheckboxes = showUndoCheckboxes;
		}

		public bool ShowSummary { get; }
		public bool ShowBooksAsLinks { get; }
		public bool ShowExpandCollapseButtons { get; }
		public bool AllowDetailedBookChangeStats { get; }
		public bool ShowUndoCheckboxes { get; }
	}
}
