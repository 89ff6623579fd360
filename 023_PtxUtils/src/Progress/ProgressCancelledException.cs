using System;
using JetBrains.Annotations;

namespace PtxUtils.Progress
{
	/// <summary>
	/// Exception thrown to indicate the operation being monitored by <see cref="Progress"/> was cancelled.
	/// </summary>
	[Serializable]
	[StableAPI]
	public class ProgressCancelledException : Exception
	{
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of <see cref="ProgressCancelledException"/>.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public ProgressCancelledException() { }
	}
}
