namespace ConcordanceTool.Data
{
	/// <summary>
	/// Different styles that may be used to highlight the selection.
	/// </summary>
	public enum SelectionStyles
	{
		/// <summary>
		/// Only the names are shown here.
		/// </summary>
		Bold,
		Italic,
		Plain
	}
}
