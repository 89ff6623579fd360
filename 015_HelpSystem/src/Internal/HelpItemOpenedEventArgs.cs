using System;

namespace HelpSystem.Internal
{
	/// <summary>
	/// Tells which help topic the user opened and what search showed it.
	/// </summary>
	public sealed class HelpItemOpenedEventArgs : EventArgs
	{
		/// <summary>Id of the opened topic.</summary>
		public string Id { get; set; }
		/// <summary>The search text the topic was found with.</summary>
		public string SearchText { get; set; }
	}
}
