using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Paratext.Base.Archiving;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.RegistryServerAccess;
using static System.String;
using static Paratext.Data.InternetAccess;
using static Paratext.Data.RESTClient;
using static System.Net.HttpStatusCode;

namespace Paratext.Archiving
{
	/// <summary>
	/// Per-entry archive status as read from the entries_archive_status response; string fields
	/// default to "" rather than null when the server omits them.
	/// </summary>
	public class EntryArchiveStatus
	{
		public string CsetId;
		public bool UserHasArchivistRole;
		public string ObsoletedByEntry;
		public bool Validates;
	}

	public static class DBLUserServices
	{
		/// <summary>
		/// If this returns an object with 'id', 'etag', and 'revision', there is presumably already an
		/// entry in DBL with this HexId.
		/// Except in the case when the 'latest' revision is in progress. Then you get a JObject with data that has
		/// nothing to do with the current 'latest' revision, since Paratext is (meaning to be) creating a revision.
		/// </summary>
		internal static JObject GetLatestRevisionJObject(DBLUser user, HexId dblId)
		{
			// Asks for the "latest" revision of this entry through the newer entries API.
			RESTClient restClient = Archiver.CreateDBLMetadataClient(dblId, "latest", Archiver.EntriesApiSelection.New);
			CgiCallOptions options = new CgiCallOptions();
			// A null token means no login attempt has been made yet; an empty token after the
			// check means the call goes out without auth headers.
			if (user.JwtAuthToken == null)
				DBLLoginForm.CheckLoginAndSetAuthTokens(user);
			if (!IsNullOrEmpty(user.JwtAuthToken))
				options.Headers = Archiver.CreateAuthHeaders(user);
			string jsonRevisionResponse = restClient.Get(options);
			JObject response = JObject.Parse(jsonRevisionResponse);

			// Try non-array format first
			var maybeRevision = JsonServices.GetString(response, "revision", null);
			// A top-level "revision" means the response is the revision object itself.
			if (maybeRevision != null)
				return response;

			// Then try array format
			return (JObject) JsonServices.GetArray(response, "entries").FirstOrDefault();
		}

		/// <summary>
		/// Returns false both when the entry is absent and when an error occurs; only
		/// errorEncountered tells the two apart. A 404 counts as absent, not as an error.
		/// </summary>
		internal static bool IsAlreadyInDbl(DBLUser dblUser, HexId dblId, out bool errorEncountered, out JObject jsonDblLatestRevision)
		{
			bool isAlreadyInDbl = false;
			errorEncountered = false;
			jsonDblLatestRevision = null;
			try
			{
				jsonDblLatestRevision = GetLatestRevisionJObject(dblUser, dblId);
				// An empty or missing "entries" array yields null, which also counts as not in
				// DBL.
				isAlreadyInDbl = jsonDblLatestRevision != null;
			}
			catch (HttpException httpException)
			{
				if (httpException.Code == NotFound)
					isAlreadyInDbl = false;	// The entry is probably not there
				else
					errorEncountered = true;
			}
			return isAlreadyInDbl;
		}

		/// <summary>
		/// The return will include any ids not on the server, but their data will not show anything interesting.
		/// </summary>
		public static IDictionary<HexId, EntryArchiveStatus> GetEntriesArchiveStatus(DBLUser user, IList<HexId> entryIds)
		{
			var hexIdToEntryArchiveStatus = new Dictionary<HexId, EntryArchiveStatus>();
			RESTClient restClient = new RESTClient(ParatextDBLServer + "api/", ApplicationProduct.DefaultVersion);
			string responseText = "";
			var restParameters = new List<string>();
			if (!IsNullOrEmpty(user.DBLKey))
			{
				restParameters.AddRange(new[] {
					"email", user.Username,
					"key", user.DBLKey
				});
			}

			try
			{
				// UnsafeTraceField names "key" so that parameter is treated apart when the call is
				// traced.
				responseText = restClient.Get(new CgiCallOptions { UnsafeTraceField = "key" }, "entries_archive_status", restParameters.ToArray());
			}
			catch (Exception e)
			{
				// A 404 yields an empty dictionary, so callers see every requested id as missing;
				// any other failure is rethrown.
				if (e is HttpException && (e as HttpException).Code == System.Net.HttpStatusCode.NotFound)
				{
					// DBL has disabled the api temporarily.
					// Return empty dictionary
					return hexIdToEntryArchiveStatus;
				}
				else
					// Let calling code handle other exceptions
					throw;
			}

			var entriesArchiveStatus = JObject.Parse(responseText);

			var jArrayArchivingStatuses = entriesArchiveStatus["entries_archive_status"];

			foreach (JObject entryStatus in jArrayArchivingStatuses)
			{
				// A missing "id" is parsed from "", so such an entry is kept only if entryIds
				// contains that parsed value.
				HexId entryId = HexId.FromStr(JsonServices.GetString(entryStatus, "id", ""));

				// Server entries not requested are skipped; requested ids the server omits get no
				// key at all.
				if (entryIds.Contains(entryId))
				{
					// Not all there may be set in every entry, but a caller asked for this subset of entry ids.
					string csetId = JsonServices.GetString(entryStatus, "csetid", "");
					bool userHasArchivistRole = JsonServices.GetBool(entryStatus, "user_has_archivist_role");
					string obsoletedBy = JsonServices.GetString(entryStatus, "obsoleted_by_entry", "");
					bool validates = JsonServices.GetBool(entryStatus, "validates");
					// Add throws if the server lists the same id twice.
					hexIdToEntryArchiveStatus.Add(entryId, new EntryArchiveStatus
					{
						CsetId = csetId,
						UserHasArchivistRole = userHasArchivistRole,
						Validates = validates,
						ObsoletedByEntry = obsoletedBy
					});
				}
			}
			return hexIdToEntryArchiveStatus;
		}
	}
}
