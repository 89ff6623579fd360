namespace Paratext.BackupRestore
{
	/// <summary>
	/// How a file to restore or copy compares with the file it would replace.
	/// </summary>
	public enum PtwFileComparisonStates
	{
		NotEvaluated,
		FilesAreIdentical,
		SourceFileNotFound,
		DestinationFileNotFound,
		SourceFileIsNewer,
		DestinationFileIsNewer,
		SourceFileIsSameVersion,
		SourceFileIsHigherVersion,
		SourceFileIsLowerVersion
	}
}
