namespace Paratext.Data
{
	/// <summary>
	/// Kind of text a marker of the style sheet holds (\TextType in a style sheet). Callers name some kinds in
	/// two ways; the names of one kind share its value.
	/// </summary>
	public enum ScrTextType
	{
		Other,
		Title,
		Section,
		SectionHead = Section,
		VerseText,
		Versetext = VerseText,
		verseText = VerseText,
		NoteText,
		scNoteText = NoteText,
		BackTranslation,
		TranslationNote,
		ChapterNumber,
		VerseNumber
	}
}
