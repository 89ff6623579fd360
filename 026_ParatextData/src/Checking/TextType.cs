namespace Paratext.Data
{
	/// <summary>
	/// Kind of text a text token (<see cref="ITextToken"/>) holds. Some kinds go by more than one name.
	/// </summary>
	public enum TextType
	{
		/// <summary>Text of a marker the style sheet does not know</summary>
		Unknown,
		/// <summary>Text outside verses that is not a heading, note or figure (titles, introductions, ...)</summary>
		Other,
		OtherText = Other,
		NonVerseText = Other,
		/// <summary>Section headings</summary>
		Section,
		/// <summary>Scripture text within verses</summary>
		VerseText,
		ScriptureText = VerseText,
		Verse = VerseText,
		/// <summary>Text of footnotes and cross references</summary>
		NoteText,
		Note = NoteText,
		Footnote = NoteText,
		NoteContent = NoteText,
		NoteChars = NoteText,
		NoteAndRef = NoteText,
		/// <summary>Figure captions</summary>
		Figure,
		PictureCaption = Figure,
		/// <summary>Chapter numbers</summary>
		ChapterNumber,
		Chapter = ChapterNumber,
		chapterNumber = ChapterNumber,
		/// <summary>Verse numbers</summary>
		VerseNumber,
		verseNumber = VerseNumber,
		/// <summary>Text before the first verse of a chapter</summary>
		NoVerse,
		/// <summary>Study Bible additions (sidebars and extended notes)</summary>
		StudyBible,
		StudyBibleAdditions = StudyBible,
	}
}
