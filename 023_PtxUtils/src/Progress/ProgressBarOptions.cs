using JetBrains.Annotations;

namespace PtxUtils.Progress
{
	/// <summary>
	/// Options for how to put up a progress bar at the bottom of the panel
	/// </summary>
	[StableAPI]
	public sealed class ProgressBarOptions
	{
		/// <summary>
		/// Ask the underlying throttler to size the control. This works well if the underlying control is being used purely as the progress panel, but *must* not be set
		/// if there is more than control, since the sizing will resize the last panel element which should thus be the underlying control.
		/// </summary>
		[StableAPI]
		public bool AutoSizeControlToProgressBar;

		///<summary>
		/// Defaults to true. If false, the borders (which define the fixed amount of space below the panel for the progress bar) will be skipped. So AutoSizing above should then work correctly.
		/// </summary>
		[StableAPI]
		public bool ShowProgressControlBorder = true;

		/// <summary>
		/// Set this to a null value (or don't touch, the default) to not have the text, default is "Cancel"
		/// </summary>
		[StableAPI]
		public string CancelButtonText;
	}
}
