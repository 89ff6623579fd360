using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data.Checking;

namespace Paratext.Checking
{
	/// <summary>
	/// Annotation Check that will create an annotation if a forbidden character sequence is discovered
	/// </summary>
	internal class CharactersCheckAnnotation : IAnnotationCheck
	{
		private bool checkInitialized;
		private readonly CharactersCheck check;
		public CharactersCheckAnnotation()
		{
			check = new CharactersCheck();
		}

		/// <summary>
		/// Initialize the check. Must be run before the check is run
		/// </summary>
		/// <param name="source">The data source for this check</param>
		public void Initialize(ChecksDataSource source)
		{
			check.Initialize(source);
			checkInitialized = true;
		}

		/// <summary>
		/// Runs the annotation check
		/// </summary>
		/// <param name="source">The data source for this check</param>
		/// <param name="recordError">Interface for callback that will store an annotation for any strings that
		/// violate the check</param>
		public void RunAnnotationCheck(ChecksDataSource source, IRecordAnnotationCheckError recordError)
		{
			// Running before Initialize records nothing instead of using an unprepared check.
			if (!checkInitialized)
				return;

			// Each sequence found is validated as the substring of key.Length characters starting
			// at offset, and that same span is what gets annotated.
			check.HandleSequences(source.TextTokens,
				(token, key, offset) =>
				{
					if (!check.IsValid(new TextTokenSubstring(token, offset, key.Length)))
						recordError.RecordError(token, offset, key.Length, check.Type);
				});
		}

		/// <summary>
		/// Gets the needed format for this annotation.
		/// </summary>
		public CheckDataFormat NeededFormat
		{
			get { return check.NeededFormat; }
		}
	}
}
