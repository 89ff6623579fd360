// Stand-in for Chorus.ChorusHub.IChorusHubService (Chorus version-control library): the WCF
// service contract a Chorus Hub server offers over net.tcp, with the operations callers use.
using System.ServiceModel;

namespace Chorus.ChorusHub
{
	[ServiceContract]
	public interface IChorusHubService
	{
		/// <summary>The hub's repositories with their tip ids, as a JSON array (see ImitationHubJSONService).</summary>
		[OperationContract]
		string GetRepositoryInformationWithTipIds(string searchUrl);

		/// <summary>Makes the hub create an empty repository of that name, ready for a push.</summary>
		[OperationContract]
		bool PrepareToReceiveRepository(string name, string id);

		/// <summary>The contents of a file of the repository at the given revision, or null.</summary>
		[OperationContract]
		byte[] GetFileRevision(string repositoryName, string fileRelativePath, string revision);

		/// <summary>Stores a text on the hub under a category and name.</summary>
		[OperationContract]
		void PutFileFromText(string category, string name, string contents);

		/// <summary>Verifies the repository and returns the verification output.</summary>
		[OperationContract]
		string Verify(string repositoryName);

		/// <summary>Renames a repository on the hub; false when that could not be done.</summary>
		[OperationContract]
		bool Rename(string oldName, string newName);
	}
}
