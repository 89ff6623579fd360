namespace Paratext.Data.Find
{
	/// <summary>
	/// Kind of list of verses a list window shows.
	/// </summary>
	public enum VerseListType
	{
		General,
		Other,
		Find,
		Check,
		CheckWithDenials,
		BasicChecksResult,
		localChecks,
		CheckingTool,
		GrammarCheck,
		ModuleSpecificationCheck,
		BiblicalTermSet,
		OccurrencesInText,
		References,
		BrowseList,
		MergeResults,
		Send,
	}
}
