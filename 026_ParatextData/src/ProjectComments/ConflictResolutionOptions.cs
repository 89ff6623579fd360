using System;

namespace Paratext.Data.ProjectComments
{
	/// <summary>How the user may resolve a conflict note: accept the other change, or edit a merge of both.</summary>
	[Flags]
	public enum ConflictResolutionOptions
	{
		None = 0,
		Accept = 1,
		Edit = 2
	}
}
