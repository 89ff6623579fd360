namespace Paratext.Data.Filters
{
	/// <summary>
	/// Help shown on each tab of the dialog choosing a location filter (null or empty: the dialog's own help).
	/// </summary>
	public class LocationFilterHelpText
	{
		public string BookHelpText { get; set; }

		public string PriorityHelpText { get; set; }

		public string RangeHelpText { get; set; }
	}
}
