namespace AddInSideViews
{
	/// <summary>
	/// Extracts the text of a range of references (BBBCCCVVV) from a project.
	/// </summary>
	public interface IScrExtractor
	{
		bool IncludeVerseNumbers { set; }
		bool IncludeNotes { set; }
		string Extract(int startBBBCCCVVV, int endBBBCCCVVV);
	}
}
