using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.RegistryServerAccess;

namespace Paratext.Base.Archiving
{
	public partial class Archiver
	{
		/// <summary>Which list of the DBL's entries an entry is read from</summary>
		public enum EntriesApiSelection
		{
			/// <summary>Entries the user may archive to (DBL server API)</summary>
			ArchivableEntries,
			/// <summary>Entries the user's organisations own (DBL server API)</summary>
			OwnedEntries,
			/// <summary>The newer DBL API</summary>
			New
		}

		/// <summary>Client whose address is the metadata of the revision ("latest" for the latest) of the DBL entry</summary>
		public static RESTClient CreateDBLMetadataClient(HexId dblId, string revision, EntriesApiSelection entriesApi)
		{
			string address;
			switch (entriesApi)
			{
				case EntriesApiSelection.New:
					address = InternetAccess.DBLApiServer + "entries/" + dblId + "/revisions/" + revision;
					break;
				case EntriesApiSelection.OwnedEntries:
					address = InternetAccess.ParatextDBLServer + "api/owned_entries/" + dblId + "/revision/" + revision;
					break;
				default:
					address = InternetAccess.ParatextDBLServer + "api/archivable_entries/" + dblId + "/revision/" + revision;
					break;
			}
			return new RESTClient(address, ApplicationProduct.DefaultVersion);
		}

		/// <summary>Headers that send the user's DBL login (the token gained at login) with a request</summary>
		public static Dictionary<string, string> CreateAuthHeaders(DBLUser user)
		{
			return new Dictionary<string, string> { { "Authorization", "Bearer " + user.JwtAuthToken } };
		}
	}
}
