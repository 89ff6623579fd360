namespace Paratext.Data
{
	/// <summary>
	/// The kinds of checklist. The checklist window and its data sources name three of them in two ways each:
	/// a verse text list is also "Verses"/"Verse", a quotation marks list "QuotationDifferences", a word or phrase
	/// list "Words" (and "Renderings" when opened from Biblical Terms).
	/// </summary>
	public enum ChecklistType
	{
		BookTitles,
		SectionHeadings,
		VerseText,
		Footnotes,
		CrossReferences,
		Markers,
		RelativelyLongVerses,
		RelativelyShortVerses,
		LongSentences,
		LongParagraphs,
		QuotationMarks,
		Punctuation,
		WordOrPhrase,

		Verses = VerseText,
		Verse = VerseText,
		QuotationDifferences = QuotationMarks,
		Words = WordOrPhrase,
		Renderings = WordOrPhrase,
	}
}
