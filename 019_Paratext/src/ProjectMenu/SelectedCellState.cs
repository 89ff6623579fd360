namespace Paratext.ProjectMenu
{
	/// <summary>
	/// The grid cell the user selected as the source of a shift-click range copy (see GridHandling.HandleLinkClicked).
	/// </summary>
	public class SelectedCellState
	{
		public string RowName { get; set; }
		public string ColumnName { get; set; }
		/// <summary>True if the selected cell holds a check that can be toggled (and so copied)</summary>
		public bool CanToggle { get; set; }
	}
}
