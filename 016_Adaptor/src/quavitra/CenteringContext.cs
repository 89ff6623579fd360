namespace quavitra
{
	/// <summary>Lines of context kept around what ScrollIntoViewWithContext scrolls to</summary>
	public static class CenteringContext
	{
		/// <summary>A verse: one line of context, as the scripture editor keeps</summary>
		public const int Verse = 1;
	}
}
