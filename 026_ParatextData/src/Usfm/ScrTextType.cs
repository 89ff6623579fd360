namespace Paratext.Data
{
	/// <summary>
	/// Kind of text a marker of the style sheet holds (\TextType in a style sheet)
	/// </summary>
	public enum ScrTextType
	{
		Other,
		Title,
		Section,
		VerseText,
		NoteText,
		BackTranslation,
		TranslationNote,
		ChapterNumber,
		VerseNumber
	}
}
