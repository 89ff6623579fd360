using System;

namespace Paratext.InternalShared
{
	#region LexicalProjectValidationException thrown when loading LF/Sharing problem

	/// <summary>
	/// Thrown when trying to load a LF project and the Lexicon is in a state
	/// suggesting problems like missing required fields or an incompatble
	/// version of the lexical engine/schema
	/// </summary>
	[Serializable]
	public class LexicalProjectValidationException : Exception
	{
		private readonly LexicalContracts.LexicalProjectValidationResult result;

		/// <summary>
		/// Constructor
		/// </summary>
		public LexicalProjectValidationException(LexicalContracts.LexicalProjectValidationResult result)
			: base(String.Format("The associated lexical project is invalid, code: {0}.", result))
		{
			this.result = result;
		}

		/// <summary>
		/// Exposes the validation code passed to the constructor; the same value is also formatted
		/// into the exception message.
		/// </summary>
		public LexicalContracts.LexicalProjectValidationResult Result
		{
			get { return result; }
		}
	}
	#endregion LexicalProjectValidationException
}
