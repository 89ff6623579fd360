// Stand-in for Chorus.ChorusHub.ImitationHubJSONService (Chorus version-control library): reads the
// repository list a Chorus Hub returns.
using System.Collections.Generic;
using System.Linq;
using Chorus.VcsDrivers;
using Newtonsoft.Json.Linq;

namespace Chorus.ChorusHub
{
	public static class ImitationHubJSONService
	{
		/// <summary>
		/// Reads a JSON array of objects holding "name" and "id" into repository information.
		/// An empty or null text gives no repositories.
		/// </summary>
		public static IEnumerable<RepositoryInformation> ParseJsonStringsToChorusHubRepoInfos(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
				return Enumerable.Empty<RepositoryInformation>();
			return JArray.Parse(json).Select(repo =>
				new RepositoryInformation((string)repo["name"], (string)repo["id"])).ToList();
		}
	}
}
