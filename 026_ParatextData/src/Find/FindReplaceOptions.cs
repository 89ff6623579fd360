namespace Paratext.Data
{
	/// <summary>Which text of a project a search looks in</summary>
	public enum MatchInOption
	{
		/// <summary>All text</summary>
		AllText,
		/// <summary>Verse text only (no headings, notes, figures, introductions)</summary>
		VerseText,
		/// <summary>Scripture text with the Study Bible additions marked as study content</summary>
		BaseScriptureAndThoseMarkedStudyBibleAdditions,
		/// <summary>All Study Bible content of the project</summary>
		AllStudyContentInProject,
		/// <summary>The additions to the base project</summary>
		BaseProjectAdditions,
		/// <summary>Extended (study) notes</summary>
		ExtendedNotes,
		/// <summary>Introductions and sidebars</summary>
		IntroductionsSidebars,
		/// <summary>Content that moves with the text it is attached to</summary>
		AdvanceableContent,
	}

	/// <summary>
	/// How text is matched when searching (and replacing) in a project.
	/// </summary>
	public class FindReplaceOptions
	{
		public MatchInOption MatchOnlyIn { get; set; }

		/// <summary>Only text that is printed (no comments, figure file names, ...)</summary>
		public bool MatchOnlyInPublishableText { get; set; }

		public bool MatchCase { get; set; }

		/// <summary>A match must start a word</summary>
		public bool MatchAtBeginningOfWord { get; set; }

		/// <summary>A match must end a word</summary>
		public bool MatchAtEndOfWord { get; set; }

		/// <summary>Letters match whatever diacritics they carry</summary>
		public bool IgnoreDiacritics { get; set; }

		/// <summary>Any run of white space matches any other</summary>
		public bool IgnoreWhitespaceDifferences { get; set; } = true;

		/// <summary>Search the text alone, not the USFM markers around it</summary>
		public bool IgnoreUsfmMarkers { get; set; } = true;

		/// <summary>The search and replacement texts were entered with invisible characters shown as marks</summary>
		public bool ShowInvisibleCharacters { get; set; }

		/// <summary>Replace in every book even where the user is not assigned (run by an administrator)</summary>
		public bool AdminRunWithEditPermissions { get; set; }

		/// <summary>Don't tell the user when nothing was found</summary>
		public bool SuppressNotFoundMessage { get; set; }
	}
}
