namespace Paratext.Data
{
	/// <summary>
	/// Names used in a project's user access (ProjectUserAccess.xml) and assignments.
	/// </summary>
	public static class ProjectUserAccess
	{
		/// <summary>Assignee standing for the whole team rather than one user</summary>
		public const string TeamName = "Team";
	}
}
