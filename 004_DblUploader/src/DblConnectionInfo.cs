using Paratext.Data;

namespace DblUploader
{
	/// <summary>
	/// Holds DBL specific information.
	/// </summary>
	public static class DblConnectionInfo
	{
		/// <summary>
		/// Computed once, when the class is first used. Unlike GetProjectUrl, later changes to
		/// DBLNextBaseURL are not picked up here.
		/// </summary>
		internal static string LoginBaseUrl = InternetAccess.DBLNextServiceUrl("auth");
		internal static string RequestsBaseUrl = InternetAccess.DBLNextServiceUrl("upload") + @"/v1/";

		/// <summary>
		/// Construct Url that can be used to open up DBL page for specific project.
		/// </summary>
		/// <param name="dblId">The DBL ID of the project we want a url for.
		///	</param>
		/// <returns>The url.</returns>
		public static string GetProjectUrl(HexId dblId)
		{
			var staging = InternetAccess.SelectedServers == ServerType.Production ? "app." : "";
			return string.Format("https://{0}{1}/content/{2}/summary", staging, InternetAccess.DBLNextBaseURL, dblId);
		}
	}
}
