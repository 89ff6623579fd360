namespace Paratext.Data.Find
{
	/// <summary>
	/// What a list window needs to know about the list it shows: its headers, kind, and how to build it again.
	/// </summary>
	public interface VerseListHandler
	{
		/// <summary>Header shown above the list</summary>
		string LongHeader { get; }

		/// <summary>Header used when lists are combined</summary>
		string ShortHeader { get; }

		/// <summary>Tool tip of the header (null for none)</summary>
		string HeaderTooltip { get; }

		VerseListType Type { get; }

		/// <summary>The property the list was made for (e.g. the text searched for)</summary>
		string Parameter { get; }

		/// <summary>True when <see cref="ReloadList"/> can build the list again</summary>
		bool SupportsReload { get; }

		/// <summary>Builds the list again (e.g. runs the checks again) from the given window</summary>
		void ReloadList(object owningForm);
	}
}
