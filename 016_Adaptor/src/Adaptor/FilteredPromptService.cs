namespace Adaptor
{
	/// <summary>
	/// The prompt service the engine uses for a page's alert, confirm and prompt dialogs. The editor's pages raise
	/// none through the engine stand-in, which runs no script, so it has nothing to show.
	/// </summary>
	public class FilteredPromptService
	{
	}
}
