namespace Paratext.Data.Linguistics
{
	/// <summary>How the interlinearizer uses the lexicon of an associated lexical project</summary>
	public enum FlexIntegrationMode
	{
		/// <summary>Only the project's own lexicon</summary>
		ParatextOnly,
		/// <summary>Glosses are read from the associated lexicon</summary>
		FlexRead,
		/// <summary>Glosses are read from and written to the associated lexicon</summary>
		FlexWrite,
	}
}
