namespace AddInSideViews
{
	/// <summary>
	/// Kind of scripture extractor an add-in asks the host for; it crosses to the host as its int value.
	/// The kinds are the host's: no code here names one.
	/// </summary>
	public enum ExtractorType
	{
	}
}
