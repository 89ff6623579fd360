// Stand-in for Chorus.VcsDrivers.RepositoryInformation (Chorus version-control library): a
// repository a Chorus Hub holds, by name and the id of its tip revision.
namespace Chorus.VcsDrivers
{
	public class RepositoryInformation
	{
		public RepositoryInformation(string repoName, string repoId)
		{
			RepoName = repoName;
			RepoID = repoId;
		}

		public string RepoName { get; }

		public string RepoID { get; }
	}
}
