using System;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Implemented by UsfmFileWindow to get around the fact that SplitContainer
	/// does not generate events that can be used to distinguish horizontal
	/// pane expansion from uhh.... other things that occur in this object.
	/// </summary>
	internal interface PaneExpander
	{
		/// <summary>
		/// A method that takes an integer parameter that represents the
		/// horizontal pane to check, and returns true/false as to whether
		/// or not that pane is considered expanded
		/// </summary>
		bool IsPaneExpanded(int index);

		/// <summary>
		/// A method that takes an integer parameter that represents the
		/// horizontal pane to expand.
		/// </summary>
		void ExpandPane(int index);

		/// <summary>
		/// Raised when a splitter distance event would cause a divider to 
		/// move all the way to zero
		/// </summary>
		event EventHandler PaneExpanded;
	}
}
