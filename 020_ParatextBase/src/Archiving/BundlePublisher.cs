using Microsoft.VisualBasic.FileIO;
using NetLoc;
using Paratext.Archiving;
using Paratext.Base.Properties;
using Paratext.Data;
using Paratext.Data.DBLServices;
using Paratext.Data.ProblemReporter;
using PtxUtils;
using PtxUtils.Progress;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// A publisher holds together all the components and coordinates the process of packaging and publishing a completed bundle. 
	/// </summary>
	public class BundlePublisher
	{
		/// <summary>
		/// Exported error class to support signalling by GBC
		/// </summary>
		[Serializable]
		public class GBCEntryUpdateError : Exception
		{
			public GBCEntryUpdateError(string message, Exception inner) : base(message, inner)
			{
			}

			public GBCEntryUpdateError(string message) : base(message)
			{
			}
		}
		private readonly ScrText scrText;
		private readonly BundleCreator bundleCreator;
		private readonly XmlDocument metadata;
		private readonly GBCBible gbcBible;
		private readonly Action<string> postMessageToUi;
		private Action onPublishSuccess;
		private IList<string> filePaths = new List<string>();
		private Archiver archiver;

		/// <summary>
		/// Use a BundleInMemory to publish its content
		/// </summary>
		/// <param name="scrText">scripture text</param>
		/// <param name="bundleCreator">bundle to publish (metadata will be included, if available)</param>
		/// <param name="metadata">null or DBL Entry of type Text</param>
		/// <param name="gbcBible">GBCBible info, if any (aligned texts only)</param>
		/// <param name="postMessageToUi">callback to show messages in Ui</param>
		/// <param name="user">must not be null if Publish to DBL is intended</param>
		public BundlePublisher(ScrText scrText, BundleCreator bundleCreator,
			XmlDocument metadata, GBCBible gbcBible,
			Action<string> postMessageToUi, DBLUser user)
		{
			this.scrText = scrText;
			this.bundleCreator = bundleCreator;
			this.metadata = metadata;
			this.gbcBible = gbcBible;
			this.postMessageToUi = postMessageToUi;
			if (user != null)
			{
				archiver = new Archiver(user);
			}
		}

		/// <summary>
		/// Publish the bundle either to disk or to DBL.
		/// </summary>
		/// <param name="exportToDisk">true to export to disk, false to upload to DBL</param>
		/// <param name="exportPath">if exportToDisk, the directory in which the export directory is created</param>
		/// <param name="parent">if not exportToDisk, back-reference needed for progress-indicator</param>
		/// <param name="onSuccess">optional function to be executed on successfull Publish.</param>
		public void Publish(bool exportToDisk, string exportPath, Form parent, Action onSuccess = null)
		{
			onPublishSuccess = onSuccess;
			try
			{
				// If reading the staged files throws, the error is reported and publishing does
				// not go ahead.
				filePaths = bundleCreator.StagedManifestResourceFiles;
			}
			catch (Exception exception)
			{
				AppendMessage(String.Format(
					Localizer.Str("BundlePublisher_1", "An error occurred while gathering files to upload: {0}"),
					exception.Message));
				ErrorReporter.Default.ReportException(exception);
				return;
			}

			if (exportToDisk)
			{
				try
				{
					// This runs synchronously, so the success callback is queued only after the
					// whole export returns without an exception. A cancel is swallowed without any
					// message.
					ProgressUtils.Execute(Localizer.Str("BundlePublisher_2", "Publishing to Disk"), CancelModes.OnSingle,
						() => { WriteBundleToDisk(exportPath); }, false);
					if (onPublishSuccess != null)
					{
						ProgressUtils.InvokeLaterOnUIThread(() => onPublishSuccess.Invoke());
					}
				}
				catch (ProgressCancelledException)
				{
				}
				catch (Exception exception)
				{
					AppendMessage(String.Format(
						Localizer.Str("BundlePublisher_3", "Export failed: {0}"),
						exception.Message));
					ErrorReporter.Default.ReportException(exception);
				}
			}
			else
			{
				// This is only a warning. The upload below still starts after the user dismisses
				// it.
				if (gbcBible != null && !gbcBible.UserHasWriteAccess)
				{
					Alert.Show(Localizer.Str("BundlePublisher_4", "GBC reports that there is insufficient rights to update this entry."),
						Localizer.Str("BundlePublisher_5", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
				}

				// The upload runs in the background, so this method returns at once. Any exception
				// from it goes to HandlePublishException, and the success callback is raised
				// inside UploadBundleToDBL.
				ProgressUtils.ExecuteInBackground(
					parent,
					Localizer.Str("BundlePublisher_6", "DBL"), CancelModes.OnSingle,
					() => { UploadBundleToDBL(); },
					() => { },
					HandlePublishException);
			}
		}

		/// <summary>
		/// Handle exception that occurs within publish
		/// </summary>
		/// <param name="exception">The exception to be handled</param>
		private void HandlePublishException(Exception exception)
		{
			if (exception is CannotConnectException)
			{
				Alert.Show(Localizer.Str("BundlePublisher_7", "Unable to connect to server"),
					Localizer.Str("BundlePublisher_8", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
				// A connection failure is only shown to the user. Every other exception,
				// cancellation included, falls through to the error reporter.
				return;
			}

			if (exception is HttpException)
			{
				var httpException = (HttpException) exception;
				Trace.TraceInformation("Error uploading project: \r\n" + httpException.Body);
				Alert.Show(Localizer.Str("BundlePublisher_9", "Error uploading project: \n") + httpException.Body,
					Localizer.Str("BundlePublisher_10", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
			}
			else if (!(exception is ProgressCancelledException))
			{
				AppendMessage(exception.Message);
			}
			ErrorReporter.Default.ReportException(exception);
		}

		/// <summary>
		/// Local directory into which the bundle is exported.
		/// </summary>
		public string ExportedDirPath { get; set; }

		/// <summary>
		/// File name of bundle  (not incl full path)
		/// </summary>
		private string BundleName { get; set; }

		/// <summary>
		/// write the bundle files into an export directory on disk
		/// </summary>
		/// <param name="selectedPath">location on disk</param>
		private void WriteBundleToDisk(string selectedPath)
		{
			// This must run first, because it creates the directory and sets ExportedDirPath,
			// which every path below uses.
			LoadExportedDirPath(selectedPath);

			if (metadata != null)
			{
				var targetMetadataFilePath = Path.Combine(ExportedDirPath, "metadata.xml");
				BundleCreatorServices.SaveXmlDocToFormattedFile(metadata, targetMetadataFilePath);
			}

			// Each staged file is matched to manifest entries by checksum alone. One file can
			// match several resources, and each matching resource gets its own copy.
			var checksums = Archiver.GatherFileChecksums(filePaths, null);

			var imv = DBLMetadata.Create(metadata);
			foreach (string file in filePaths)
			{
				// This is checked once per file, so a cancel stops the export between copies.
				Progress.Mgr.EndProgressIfCancelled();
				var md5 = checksums.FilePathsToChecksums.Get(file, null);
				var relevantResources = imv.ManifestResources.Where(r => r.Checksum == md5); 
				if (!relevantResources.Any())
					throw new Exception($"Could not file '{file}' in manifest with checksum {md5}");
				foreach (var resource in imv.ManifestResources.Where(r => r.Checksum == md5))
				{
					var targetFilePath = Path.Combine(ExportedDirPath, resource.Uri);
					var targetFile = Path.GetFileName(targetFilePath);
					var targetDir = Path.GetDirectoryName(targetFilePath) ?? "";
					// GetDirectoryName can give null, which the line above turns into "". The
					// length check keeps an empty string away from CreateDirectory.
					if (targetDir.Length > 0)
					{
						if (!Directory.Exists(targetDir))
							Directory.CreateDirectory(targetDir);
					}
					// Overwrite is off, so two resources with the same Uri make the second copy
					// throw.
					File.Copy(file, Path.Combine(targetDir, targetFile));
				}
			}
		}

		/// <summary>
		/// Make all preparations to later write out all pubishing files into the location obtained here.
		/// </summary>
		/// <param name="selectedPath">parent directory of work directory</param>
		private void LoadExportedDirPath(string selectedPath)
		{
			// Determine the file name
			var entryType = "";
			HexId dblId;
			var ptName = "";

			ExtractBundleFileNameInfo(metadata, bundleCreator, scrText, out entryType, out dblId, out ptName);

			// The name is type, "_dbl-" plus id, an optional "_pt-" plus name, and the local time
			// to the second. For example, with entry type "text" and Paratext name "XYZ":
			// text_dbl-{id}_pt-XYZ_{yyyyMMdd-HHmmss}. A null id leaves nothing after "_dbl-".
			BundleName = entryType + "_dbl-" + dblId +
						 (!String.IsNullOrEmpty(ptName) ? "_pt-" + ptName : "") +
						 String.Format("_{0:yyyyMMdd-HHmmss}", DateTime.Now);

			// Create a directory for export and package the files.
			var exportDirPath = Path.Combine(selectedPath, "export_" + BundleName);
			Directory.CreateDirectory(exportDirPath);
			ExportedDirPath = exportDirPath;
		}

		/// <summary>
		/// Extract file-name info from bundle
		/// </summary>
		/// <param name="metadata">metadata written into completed bundle ()</param>
		/// <param name="bundleCreator">the bundle</param>
		/// <param name="scrText">the scripture text (only need to supply if metadata = null)</param>
		/// <param name="entryType">output: content type of the bundle</param>
		/// <param name="dblId">output: DBL id</param>
		/// <param name="ptName">output: IdentificationSystemId paratext name</param>
		private static void ExtractBundleFileNameInfo(XmlDocument metadata, BundleCreator bundleCreator,
			ScrText scrText, out string entryType, out HexId dblId, out string ptName)
		{
			dblId = null;
			ptName = "";
			entryType = "";
			// Metadata takes precedence. The bundle creator is used only without metadata, and
			// scrText is read only for "text" entries. In all other cases dblId stays null.
			if (metadata != null)
			{
				var dblMetadata = DBLMetadata.Create(metadata);
				dblId = dblMetadata.Id;
				entryType = dblMetadata.TypeMedium;
				if (dblMetadata is TextDBLMetadata textMetadata)
				{
					ptName = textMetadata.GetIdentificationSystemIdParatextName();
				}
			}
			else if (bundleCreator != null)
			{
				entryType = bundleCreator.EntryType;
				if (entryType == "text")
				{
					dblId = scrText.Settings.DBLId;
					ptName = scrText.Name;
				}
			}
		}

		/// <summary>
		/// Display a message: via Ui or via Monitor 
		/// </summary>
		/// <param name="message">message to be inserted or displayed</param>
		/// <param name="allowShowMessageBox">display via message box only if allowed, otherwise silently swallow</param>
		private void AppendMessage(string message, bool allowShowMessageBox = true)
		{
			if (postMessageToUi != null)
			{
				// With a callback, the message goes only to the UI and is posted later, so this is
				// usable from background threads. allowShowMessageBox matters only when there is
				// no callback.
				ProgressUtils.InvokeLaterOnUIThread(() => postMessageToUi(message));
				return;
			}

			if (allowShowMessageBox)
			{
				Alert.ShowLater(message, "", AlertLevel.Info);
			}
		}

		/// <summary>
		/// convert XmlDoc into a standard XML string format.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		private static string StandardizeXMLFormat(XmlDocument doc)
		{
			var sb = new StringBuilder();
			// The result has no XML declaration and uses CRLF line breaks with indentation.
			using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, NewLineChars = "\r\n" }))
			{
				doc.WriteTo(w);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Helper function to actually upload files to DBL
		/// </summary>
		private void UploadBundleToDBL()
		{
			var entryType = "";
			HexId dblId;
			var ptName = "";

			ExtractBundleFileNameInfo(metadata, null, null, out entryType, out dblId, out ptName);

			// This needs a user passed to the constructor, since otherwise archiver is null. It
			// also needs non-null metadata.
			archiver.UploadBundle(filePaths, StandardizeXMLFormat(metadata));
			if (onPublishSuccess != null)
			{
				// This is marshalled back because the method runs on a background thread.
				ProgressUtils.InvokeLaterOnUIThread(() => onPublishSuccess());
			}
		}
	}
}
