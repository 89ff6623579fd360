namespace Paratext.Checks
{
	/// <summary>
	/// The type of text that should be used when comparing project-wide character or letter inventories.
	/// </summary>
	public enum InventoryTextType
	{
		/// <summary>
		/// Old style
		/// All Text: includes all text in the Scripture, notes and study bible additions
		/// </summary>
		AllText,

		/// <summary>
		/// New style 1
		/// Text in verse, excludes headings, chapter numbers, footnotes, charaters state, etc.
		/// </summary>
		VerseText,

		/// <summary>
		/// New style 2
		/// All other text
		/// </summary>
		NonVerseText,

		/// <summary>
		/// Old style
		/// Regular Content: anything that reads as part of Scripture
		/// Intro and Heading text, Footnote and Cross Reference text
		/// </summary>
		RegularContent,

		/// <summary>
		/// Old style
		/// Study Bible Content: anything not considered a Regular Content
		/// (normal text omits introductions, most outlines and section headings)
		/// </summary>
		StudyBibleContent,
	}
}
