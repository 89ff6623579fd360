namespace Paratext.Data.Checking.Spelling
{
	/// <summary>
	/// Spelling status of a word.
	/// </summary>
	public enum SpellingStates
	{
		Unknown,
		Correct,
		Incorrect,
		/// <summary>Another name of Correct (the similar and joined words list hides approved words)</summary>
		Approved = Correct,
	}
}
