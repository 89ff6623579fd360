namespace Paratext.Data.Find
{
	/// <summary>
	/// Kind of an item in a list of verses (find results, check results, ...): decides how the list shows it.
	/// Some kinds go by more than one name.
	/// </summary>
	public enum VerseListItemType
	{
		/// <summary>A plain reference</summary>
		Normal,
		None = Normal,
		Default = Normal,
		Standard = Normal,
		Main = Normal,
		/// <summary>A whole verse</summary>
		Verse,
		WholeVerse = Verse,
		/// <summary>A message with no reference (a line starting with '#')</summary>
		Message,
		Title = Message,
		/// <summary>An error found by a check</summary>
		Error,
		Check = Error,
		/// <summary>A warning</summary>
		Warning,
		Issue = Warning,
		/// <summary>A comment</summary>
		Note,
		/// <summary>A reference with context text around it</summary>
		Context,
		Select = Context,
		/// <summary>A reference found correct</summary>
		Good,
		/// <summary>A grammar check error</summary>
		GrammarError,
		/// <summary>A conflict</summary>
		Conflict,
		/// <summary>A result of a merge</summary>
		MergeResult,
		/// <summary>A change proposed (e.g. a reference to update)</summary>
		ModifiedProposed,
		/// <summary>A cross reference</summary>
		XRef,
		/// <summary>A missing cross reference</summary>
		MissingXRef,
		/// <summary>An error of a progress check with details in its extended data</summary>
		ProgCheckErrorDetails,
		/// <summary>A reference of variable length with details in its extended data</summary>
		IsVariableLengthReference,
		/// <summary>A spelling error (the progress view counts these under the spelling checks, not the basic checks)</summary>
		Checking,
	}
}
