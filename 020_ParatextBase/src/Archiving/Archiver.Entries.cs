using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data;
using Paratext.Data.DBLServices;
using Paratext.Data.RegistryServerAccess;
using PtxUtils;

namespace Paratext.Base.Archiving
{
	public partial class Archiver
	{
		private readonly DBLUser user;

		/// <summary>Reads and archives DBL entries as the (logged in) user</summary>
		public Archiver(DBLUser user)
		{
			this.user = user;
		}

		/// <summary>
		/// The metadata XML of the revision ("latest" for the latest) of the DBL entry, read from the entries list
		/// chosen; with sendLogin the user's DBL e-mail and key go with the request.
		/// </summary>
		public string GetMetadata(HexId dblId, string revision, bool sendLogin, EntriesApiSelection entriesApi)
		{
			RESTClient client = CreateDBLMetadataClient(dblId, revision, entriesApi);
			var options = new RESTClient.CgiCallOptions { UnsafeTraceField = "key" };
			return sendLogin ? client.Get(options, "", "email", user.Username, "key", user.DBLKey) : client.Get(options);
		}

		/// <summary>Opens the page of the DBL entry in the system's browser</summary>
		public static void LaunchBrowser(HexId dblId)
		{
			ProcessExtensions.OpenLinkInSystemBrowser(InternetAccess.ParatextDBLServer + "entry?id=" + dblId);
		}

		/// <summary>
		/// Uploads a bundle to the DBL: after checking that each staged file is a resource of the metadata's
		/// manifest, it sends the job request (the metadata and this upload's client id), then the bytes of every
		/// atom of the manifest's resources (each block taken from the staged file with the atom's checksum), and
		/// marks the job complete.
		/// </summary>
		public void UploadBundle(IList<string> filePaths, string metadata)
		{
			var dblMetadata = DBLMetadata.Create(metadata);
			FileAndAtomChecksums checksums = GatherFileChecksums(filePaths);
			CheckManifestFoundInFiles(dblMetadata, checksums.ChecksumsToFilePaths, dblMetadata.Id?.ToString());

			string clientGuid = Guid.NewGuid().ToString();
			string job = "upload_jobs/" + clientGuid;
			string login = "?email=" + Uri.EscapeDataString(user.Username ?? "") + "&key=" + Uri.EscapeDataString(user.DBLKey ?? "");
			var client = new RESTClient(InternetAccess.ParatextDBLServer + "api/", ApplicationProduct.DefaultVersion);
			var options = new RESTClient.CgiCallOptions { UnsafeTraceField = "key" };
			client.PutFormData(options, job + login, ConvertMetadataToJobRequestSpec(metadata, clientGuid).ToString(), "xml");

			var resources = XElement.Parse(metadata).Descendants("manifest").Descendants("resource").ToList();
			using (var progress = PtxUtils.Progress.Progress.Mgr.StartTask(0, resources.Count))
			{
				foreach (XElement resource in resources)
				{
					PtxUtils.Progress.Progress.Mgr.EndProgressIfCancelled();
					foreach (IManifestResourceAtom atom in CreateAtoms(resource))
					{
						AtomPath atomPath = checksums.ChecksumsToAtomPaths.Get(atom.Checksum, null);
						if (atomPath == null)
							throw new Exception("No staged file holds atom " + atom.Id + " (checksum " + atom.Checksum + ")");
						client.PutBytes(options, job + "/atoms/" + atom.Id + login, ReadAtom(atomPath), "application/octet-stream");
					}
					progress.Incr();
				}
			}
			client.PatchJsonFormData(options, job + "/complete" + login, "");
		}

		/// <summary>The bytes of the atom-sized block of the file</summary>
		private static byte[] ReadAtom(AtomPath atomPath)
		{
			using (var stream = File.OpenRead(atomPath.FilePath))
			{
				long start = atomPath.AtomIndex * atomBlockSize;
				var bytes = new byte[Math.Max(0, Math.Min(atomBlockSize, stream.Length - start))];
				stream.Position = start;
				int read = 0;
				while (read < bytes.Length)
					read += stream.Read(bytes, read, bytes.Length - read);
				return bytes;
			}
		}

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
