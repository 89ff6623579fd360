using Newtonsoft.Json.Linq;
using Paratext.Base.CommonForms;
using Paratext.Data;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data.Archiving;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Utility functions for dealing with DBLOrgs.
	/// </summary>
	public static class DBLOrgServices
	{
		/// <summary>
		/// The last path segment is taken as the uid, so a trailing slash yields an empty segment
		/// "/" rather than the id; a relative or malformed url throws UriFormatException.
		/// </summary>
		public static string GetOrgUidInUrl(string url)
		{
			var uri = new Uri(url);
			return uri.Segments[uri.Segments.Length - 1];
		}

		/// <summary>
		/// Parses the given JSON response for Org information and creates a DBLOrg object
		/// </summary>
		internal static DBLOrg CreateDBLOrgFromDBLOrgUrlJsonResponse(string dblJsonResponse)
		{
			var orgs = (JArray)JObject.Parse(dblJsonResponse)["orgs"];
			// Only the first entry of "orgs" is used; an empty array throws rather than returning
			// null.
			var findOrgResult = (JObject)orgs[0];
			var org = new DBLOrg
			{
				Uid = (string) findOrgResult["id"],
				Abbr = (string) findOrgResult["abbreviation"],
				NameLocal = (string) findOrgResult["local_name"],
				Name = (string) findOrgResult["full_name"],
				Url = (string) findOrgResult["contact_url"],
			};
			return org;
		}

		/// <summary>
		/// Show a list of the specified user's archivist orgs and allow them to pick one to choose one
		/// </summary>
		/// <returns>the chosen organization, possibly null if none chosen</returns>
		public static DBLOrg ChooseOwningOrganization(DBLUser user, string title, string help)
		{
			IEnumerable<DBLOrg> archivistOrgs;
			DBLOrg homeOrg;

			try
			{
				// HomeOrg makes a server call, so this sits inside the try to route
				// CannotConnectException to the alert below.
				homeOrg = user.HomeOrg;
				archivistOrgs = new List<DBLOrg>();
				// OrderBy on a bool puts false first, so the home org sorts after every other org,
				// and the rest are ordered by Abbr within each group.
				ProgressUtils.Execute(
					Localizer.Str("DBLOrgServices_1", "Loading User's Archivist Orgs from DBL"), CancelModes.Yes,
					() => archivistOrgs = user.GetArchivistOrgs()
						.OrderBy(org => org.Uid == homeOrg.Uid)
						.ThenBy(org => org.Abbr),
					false);
				// The ordering is deferred, so Any and the later Select each enumerate it again;
				// each enumeration only reorders the list already fetched.
				if (!archivistOrgs.Any())
				{
					Alert.Show(Localizer.Str("DBLOrgServices_2", "User needs to be archivist to upload project"),
						Localizer.Str("DBLOrgServices_3", "Paratext"), AlertButtons.Ok, AlertLevel.Warning,
						AlertDefaultButton.Button1, false);
					return null;
				}
				var orgList = new DisplayValueList(
					archivistOrgs.Select(org => new DisplayValue(org.ToString(), org)));

				var selectedOrg = SelectFromListForm.ShowListForm<DBLOrg>(
					orgList,
					title,
					help,
					SelectionMode.One);

				// ShowListForm returns null when the form is cancelled; with SelectionMode.One the
				// first entry is the single choice.
				return selectedOrg?[0];
			}
			catch (ProgressCancelledException)
			{
				return null;
			}
			catch (CannotConnectException)
			{
				Alert.Show(Localizer.Str("DBLOrgServices_4", "Unable to connect to server"),
					Localizer.Str("DBLOrgServices_5", "Paratext"), AlertButtons.Ok, AlertLevel.Warning,
					AlertDefaultButton.Button1, false);
				return null;
			}
		}
	}
}
