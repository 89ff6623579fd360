namespace AddInSideViews
{
	/// <summary>
	/// Kind of scripture extractor an add-in asks the host for; it crosses to the host as its int value.
	/// </summary>
	public enum ExtractorType
	{
		/// <summary>The USFM of the verses</summary>
		Usfm,
		/// <summary>The text of the verses alone</summary>
		PlainText,
	}
}
