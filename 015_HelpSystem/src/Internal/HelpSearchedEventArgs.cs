using System;

namespace HelpSystem.Internal
{
	/// <summary>
	/// Tells what the user searched the help for.
	/// </summary>
	public sealed class HelpSearchedEventArgs : EventArgs
	{
		public HelpSearchedEventArgs(string searchText)
		{
			SearchText = searchText;
		}

		/// <summary>The text (or tag) searched for.</summary>
		public string SearchText { get; }
	}
}
