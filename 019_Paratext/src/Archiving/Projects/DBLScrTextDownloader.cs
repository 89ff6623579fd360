/*
 * Downloads a project archive from the Digital Bible Library and turns it into a local project.
 * The parameterless DownloadText asks for a DBL login and an id. It then runs the three-argument
 * overload under a progress dialog and shows connection, not-found and forbidden errors as alerts.
 * The overload fetches the archive bytes through the REST client and passes them to ImportProject.
 * ImportProject writes them to a temp file, unzips them with a path check and reads the project
 * name from the settings file. It then pulls a new versioned project whose .hg folder is swapped
 * for the archive's, and the temp file and folder are removed afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using Ionic.Zip;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Archiving;
using Paratext.Base.CommonForms;
using Paratext.Data;
using Paratext.Data.Repository;
using PtxUtils;
using PtxUtils.Files;
using PtxUtils.Progress;
using SIL.IO;

namespace Paratext.Archiving.Projects
{
	class DBLScrTextDownloader
	{
		readonly RESTClient client;

		public DBLScrTextDownloader()
		{
			client = new RESTClient(InternetAccess.ParatextDBLServer + "entry/", Data.RegistryServerAccess.ApplicationProduct.DefaultVersion);
		}

		public ScrText DownloadText()
		{
			// Returns null without any prompt when internet use is set to never.
			if (InternetAccess.Status == InternetUse.Never)
				return null;

			// ask for user name and password
			using (var dlg = new DBLLoginForm(DBLUser.Create()))
			{
				if (dlg.ShowDialog() != DialogResult.OK)
					return null;

				// ask for id
				string caption = Localizer.Str("DBLScrTextDownloader_1", "Import Project from Digital Bible Library");
				string prompt = Localizer.Str("DBLScrTextDownloader_2", "Enter DBL Id of project");
				var dblId = InputBoxForm.Show(null, prompt, caption, "");

				if (dblId == null)
					return null;

				// A fresh downloader runs the download; it builds the same kind of client as this
				// one.
				var downloader = new DBLScrTextDownloader();
				try
				{
					ScrText scrText = null;
					string username = dlg.User.Username;
					string password = dlg.User.Password;

					ProgressUtils.Execute(Localizer.Str("DBLScrTextDownloader_3", "Downloading project"),
						CancelModes.AllOperations, () =>
						{
							scrText = downloader.DownloadText(username, password, dblId);
						});

					// When the pull fails, scrText is null and the alert shows "failed" where the
					// name would be.
					Alert.Show(String.Format(Localizer.Str("DBLScrTextDownloader_4", "Project {0} downloaded"), scrText?.Name ?? "failed"),
						Localizer.Str("DBLScrTextDownloader_5", "Paratext"), AlertButtons.Ok, AlertLevel.Information, AlertDefaultButton.Button1, false);

					return scrText;
				}
				catch (ProgressCancelledException)
				{
					return null;
				}
				catch (CannotConnectException)
				{
					Alert.Show(Localizer.Str("DBLScrTextDownloader_6", "Unable to connect to DBL"),
						Localizer.Str("DBLScrTextDownloader_7", "Paratext"), AlertButtons.Ok, AlertLevel.Error, AlertDefaultButton.Button1, false);
					return null;
				}
				catch (HttpException e)
				{
					if (e.Code == System.Net.HttpStatusCode.NotFound)
					{
						Alert.Show(Localizer.Str("DBLScrTextDownloader_8", "Id not found"),
							Localizer.Str("DBLScrTextDownloader_9", "Paratext"), AlertButtons.Ok, AlertLevel.Error, AlertDefaultButton.Button1, false);
					}
					else if (e.Code == System.Net.HttpStatusCode.Forbidden)
					{
						Alert.Show(Localizer.Str("DBLScrTextDownloader_10", "Invalid username/password or not authorized"),
							Localizer.Str("DBLScrTextDownloader_11", "Paratext"), AlertButtons.Ok, AlertLevel.Error, AlertDefaultButton.Button1, false);
					}
					else
					{
						// Any other HTTP status is rethrown to the caller.
						throw;
					}

					return null;
				}
			}
		}

		public ScrText DownloadText(string username, string password, string dblId)
		{
			// The dblId and credentials are passed as name/value pairs to the download_archive
			// endpoint.
			byte[] data = client.GetStreaming("download_archive", "type", "source", "id", dblId, "email", username, "password", password);

			return ImportProject(data);
		}

		internal static ScrText ImportProject(byte[] data)
		{
			// The archive file and the extraction folder get separate random names under the temp
			// path.
			var tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

			try
			{
				RobustFile.WriteAllBytes(tempFile, data);
				UnzipFile(tempFile, tempDir);

				// Settings are read from the archive's gather folder, while the repository is
				// taken from the .hg folder at the extraction root.
				var ssfFile = GetSsfFile(Path.Combine(tempDir, "gather"));
				var ssfDoc = new XPathDocument(ssfFile);
				var name = ssfDoc.CreateNavigator().SelectSingleNode("/ScriptureText/Name").Value;

				// The callback gets the new project's folder and replaces its .hg repository with
				// the downloaded one. A false result makes the method return null.
				var success = VersionedText.PullNewProject(name, scrDir =>
				{
					var destHg = Path.Combine(scrDir, ".hg");
					Directory.Delete(destHg, true);
					Directory.Move(Path.Combine(tempDir, ".hg"), destHg);
				});

				return success ? ScrTextCollection.Get(name, false, false) : null;
			}
			finally
			{
				// Each cleanup step has its own try, so a failure removing the folder still lets
				// the file be deleted, and neither step hides the result.
				try
				{
					if (Directory.Exists(tempDir))
						Directory.Delete(tempDir, true);
				}
				catch (Exception)
				{
					// Ignore
				}

				try
				{
					if (File.Exists(tempFile))
						RobustFile.Delete(tempFile);
				}
				catch (Exception)
				{
					// ignore
				}
			}
		}

		static string GetSsfFile(string dir)
		{
			var ssfFiles = dir.GetFiles("*.ssf");
			// With no .ssf file, Settings.xml in that folder is returned without checking that it
			// exists. Two or more .ssf files throw.
			if(ssfFiles.Length == 0)
				return Path.Combine(dir, "Settings.xml");
			if (ssfFiles.Length != 1)
				throw new ArgumentException(string.Format("Wrong number of settings files detected in zip. Expected 1, got {0}", ssfFiles.Length));
			return ssfFiles[0];
		}

		internal static string GetFile(string dir, string searchPattern)
		{
			var files = dir.GetFiles(searchPattern);
			// Exactly one match is required; zero or two matches both throw.
			if (files.Length != 1)
				throw new ArgumentException(string.Format("Wrong number of '{0}' files detected in zip. Expected 1, got {1}", searchPattern, files.Length));
			return files[0];
		}

		static void UnzipFile(string zipFilePath, string outputDir)
		{
			// The trailing separator keeps the prefix test below from accepting a sibling folder.
			// For example, "/tmp/abc/" does not prefix "/tmp/abcd/x", though "/tmp/abc" would.
			string fullOutputDir = Path.GetFullPath(outputDir);
			if (!fullOutputDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
				fullOutputDir += Path.DirectorySeparatorChar;

			using (var zip = ZipFile.Read(zipFilePath))
			{
				foreach (var e in zip)
				{
					if (!e.IsDirectory)
					{
						string destPath = Path.GetFullPath(Path.Combine(fullOutputDir, e.FileName));
						// An entry that resolves outside the output folder, such as "../x", throws
						// before it is extracted, though earlier entries stay on disk. Directory
						// entries are skipped, and the comparison ignores case.
						if (!destPath.StartsWith(fullOutputDir, StringComparison.OrdinalIgnoreCase))
							throw new ArgumentException(string.Format("Invalid entry '{0}' detected in zip", e.FileName));
						e.Extract(outputDir, ExtractExistingFileAction.OverwriteSilently);
					}
				}
			}
		}
	}
}
