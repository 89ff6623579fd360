namespace Paratext.SubsystemInterfaces
{
	/// <summary>A window that shows and edits the text of a project</summary>
	public interface ITextWindow : IParatextWindow
	{
	}

	/// <summary>The window that lists verses (search results, check results, reference lists)</summary>
	public interface IListWindow : IParatextWindow
	{
		/// <summary>Brings the list window into view</summary>
		void Show();
	}

	/// <summary>The window that compares versions of a project's text</summary>
	public interface IDifferencesWindow : IParatextWindow
	{
	}
}
