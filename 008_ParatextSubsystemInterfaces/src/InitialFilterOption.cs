namespace Paratext.SubsystemInterfaces
{
	/// <summary>Which words the word list shows when it opens</summary>
	public enum InitialFilterOption
	{
		None,
		/// <summary>Words whose spelling is marked incorrect</summary>
		IncorrectSpelled,
		/// <summary>Words whose spelling is not yet decided</summary>
		CorrectNoSuggestions,
		/// <summary>Words whose spelling is approved</summary>
		ExceptionDictionarySpellings
	}
}
