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
		/// <summary>Correct, approved in the status file</summary>
		Approved,
	}
}
