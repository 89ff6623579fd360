namespace Paratext.Data.Find
{
	/// <summary>
	/// Data a list item carries beyond its reference and message, which shows the item's message and
	/// acts when the item is chosen.
	/// </summary>
	public interface IExtendedItemData
	{
		/// <summary>Message to show for the item</summary>
		string GetMessage(ScriptureSelection selection);

		/// <summary>Shows the item's text in the given window</summary>
		void ScrollToSelectedText(object paratextWindow, ScriptureSelection selection);

		/// <summary>Searches for the item's text from the given window</summary>
		void PerformFind(object paratextWindow, ScriptureSelection selection);
	}
}
