using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DblUploader;
using Newtonsoft.Json.Linq;
using Paratext.Base.Archiving;
using Paratext.Data.Archiving;
using Paratext.Data.RegistryServerAccess;

namespace Paratext.Data.UserAccess
{
	/// <summary>
	/// Uploads a bundle of a project to the newer DBL (through the DBL adapter, as the logged in user) for an
	/// organization.
	/// </summary>
	public class DBLNextArchiver
	{
		private readonly ScrText scrText;
		private readonly DblUserInfo user;
		private readonly DblAdapter adapter;

		public DBLNextArchiver(ScrText scrText, DblUserInfo user, DblAdapter adapter)
		{
			this.scrText = scrText;
			this.user = user;
			this.adapter = adapter;
		}

		/// <summary>
		/// Starts an upload job for the organization with the metadata and the list of the bundle's files (each
		/// manifest resource's uri, checksum and size, from the staged file of that checksum); puts each file's
		/// bytes to the address the job's answer gives for its uri ("uploadUrls"); then marks the job completed.
		/// </summary>
		public void UploadBundle(IList<string> filePaths, string metadata, string organizationUid)
		{
			var checksums = Archiver.GatherFileChecksums(filePaths);
			var resources = XElement.Parse(metadata).Descendants("manifest").Descendants("resource")
				.Select(r => new { Uri = (string)r.Attribute("uri"), Checksum = ((string)r.Attribute("checksum") ?? "").ToLowerInvariant() })
				.ToList();
			var files = new JArray();
			foreach (var resource in resources)
			{
				string filePath = checksums.ChecksumsToFilePaths.TryGetValue(resource.Checksum, out string path) ? path
					: throw new Exception("No staged file has the checksum of " + resource.Uri);
				files.Add(new JObject { ["uri"] = resource.Uri, ["checksum"] = resource.Checksum, ["size"] = new FileInfo(filePath).Length });
			}
			JObject job = adapter.PostUploadJobStart(new JObject
			{
				["organizationUid"] = organizationUid,
				["projectName"] = scrText?.Name,
				["userId"] = user.Id,
				["metadata"] = metadata,
				["files"] = files
			});
			string jobId = JsonServices.GetString(job, "id", null);
			JObject uploadUrls = JsonServices.GetObject(job, "uploadUrls") ?? new JObject();
			var client = new RESTClient("", ApplicationProduct.DefaultVersion) { JwtToken = adapter.JWTToken };
			foreach (var resource in resources)
			{
				PtxUtils.Progress.Progress.Mgr.EndProgressIfCancelled();
				// A file the answer gives no address for is one the DBL holds already.
				string url = JsonServices.GetString(uploadUrls, resource.Uri, null);
				if (url != null)
					client.PutBytes(new RESTClient.CgiCallOptions(), url, File.ReadAllBytes(checksums.ChecksumsToFilePaths[resource.Checksum]),
						RESTClient.GetMIMEType(resource.Uri));
			}
			adapter.MarkJobCompleted(jobId);
		}
	}
}
