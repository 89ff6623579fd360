using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.Languages;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Security.Authentication;

namespace DblUploader
{
	/// <summary>
	/// A class used to access the DBL API for Paratext.
	/// </summary>
	public class DblAdapter
	{
		private DblClient client;

		/// <summary>
		/// Create an adapter.
		/// </summary>
		/// <param name="token">The cached token if calling again.</param>
		public DblAdapter(DblToken token)
		{
			// All calls share one token, and any call may prompt for login.
			client = new DblClient(token);
		}

		/// <summary>
		/// Gets the JWT token.
		/// </summary>
		/// <value>
		/// The JWT token.
		/// </value>
		public string JWTToken
		{
			get
			{
				return client.JWTToken;
			}
		}

		/// <summary>
		/// Gets the user's information.
		/// </summary>
		/// <returns>The user infomation.</returns>
		public DblUserInfo GetUserInfo()
		{
			return client.GetData<DblUserInfo>("oauth2/userinfo");
		}

		/// <summary>
		/// Posts upload job start.
		/// </summary>
		/// <param name="jobDefinition">The job definition.</param>
		/// <returns>The job status.</returns>
		public JObject PostUploadJobStart(JObject jobDefinition)
		{
			// A non-JSON reply comes back wrapped as {"result": text}.
			return client.PostJsonRequest("upload-job", jobDefinition.ToString());
		}

		/// <summary>
		/// Marks the job completed.
		/// </summary>
		/// <param name="jobId">The job identifier.</param>
		/// <exception cref="System.ArgumentNullException">DBL upload jobid must be specified - jobId.</exception>
		public void MarkJobCompleted(string jobId)
		{
			// Empty ids are rejected as well as null ones, before any request is made.
			if (string.IsNullOrEmpty(jobId))
				throw new ArgumentNullException("jobId", "DBL upload jobid must be specified");
			// Sends an empty PATCH body and discards the reply.
			client.PatchJsonRequest("upload-job/" + jobId + "/complete");
		}

		/// <summary>
		/// Gets the job status.
		/// </summary>
		/// <param name="jobId">The job identifier.</param>
		/// <returns>The result.</returns>
		/// <exception cref="System.ArgumentNullException">DBL upload jobid must be specified - jobId.</exception>
		public JObject GetJobStatus(string jobId)
		{
			if (string.IsNullOrEmpty(jobId))
				throw new ArgumentNullException("jobId", "DBL upload jobid must be specified");
			return client.GetJson("upload-job/" + jobId + "/status");
		}

		/// <summary>
		/// Gets the metadata.
		/// </summary>
		/// <param name="dblId">The DBL identifier.</param>
		/// <returns>The project metadata.</returns>
		/// <exception cref="System.ArgumentNullException">DBL id must be specified - dblId.</exception>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Not all errors use codes")]
		public JObject GetMetadata(HexId dblId)
		{
			if (dblId == null)
				throw new ArgumentNullException("dblId", "DBL id must be specified");
			try
			{
				return client.GetJson("content-entries/" + dblId.Id);
			}
			catch (HttpException e)
			{
				// A missing entry is reported as null. Other HTTP errors propagate.
				if (e.Code == HttpStatusCode.NotFound)
					return null;
				throw;
			}
		}

		/// <summary>
		/// Gets the organizations.
		/// </summary>
		/// <returns>The organizations that the current user belongs to.</returns>
		/// <exception cref="Paratext.Data.HttpException" />
		public System.Collections.Generic.List<DBLOrg> GetOrganizations()
		{
			var results = client.GetJson("organizations");
			// A reply without "items", including a non-JSON reply wrapped by ParseResult, gives an
			// empty list. Each item must be an object, or Cast throws.
			var organizations = ((results != null ? JsonServices.GetArray(results, "items") : null) ?? new JArray()).Cast<JObject>();

			var orgs = new System.Collections.Generic.List<DBLOrg>();

			foreach (JObject org in organizations)
			{
				var o = new DBLOrg
				{
					Uid = JsonServices.GetString(org, "uid", ""),
					Name = JsonServices.GetString(org, "name", "")
				};

				orgs.Add(o);
			}

			return orgs;
		}

		/// <summary>
		/// Opens the uploaded project on the DBL site.
		/// </summary>
		/// <param name="dblId">The DBL identifier of the project.</param>
		public void OpenUploadedProject(HexId dblId)
		{
			// Opens the system browser, not the login dialog's browser.
			ProcessExtensions.OpenLinkInSystemBrowser(DblConnectionInfo.GetProjectUrl(dblId));
		}
	}
}
