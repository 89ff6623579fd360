/*
 * Publishes a staged bundle in one of two ways. The first writes metadata.xml into a new
 * timestamped export folder and copies each staged file to every manifest uri with the same
 * checksum. The second uploads the files and formatted metadata through DBLNextArchiver as a
 * background task. Publish first reads the staged file list from the bundle creator, and stops if
 * that fails. Errors go to the UI message callback or an alert, and are passed to the error
 * reporter. The optional success callback is posted to the UI thread only after the chosen path
 * finishes without an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Paratext.Data.ProjectComments;
using DblUploader;
using NetLoc;
using Paratext.Data;
using Paratext.Data.DBLServices;
using Paratext.Data.ProblemReporter;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.UserAccess;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// This class publishes the files and metadata of a bundle,
	/// either by writing them to disk or by uploading the bundle
	/// to DBL.
	/// </summary>
	public class DBLNextBundlePublisher
	{
		ScrText 			scrText;
		IList<string> filePaths = new List<string>();
		BundleCreator 		bundleCreator;
		XmlDocument 		metadata;
		Action<string>		postMessageToUi;
		Action				onPublishSuccess;
		string				organizationUid;
		/// <summary>
		/// Created only when a user is supplied. The upload path needs it, but export to disk does
		/// not.
		/// </summary>
		DBLNextArchiver	archiver;

		public string ExportedDirPath { get; set; }
		string BundleName { get; set; }
		
		public DBLNextBundlePublisher(ScrText scrText, 
			BundleCreator bundleCreator, XmlDocument metadata, Action<string> postMessageToUi, 
			DblUserInfo user, DblAdapter adapter, string organizationUid)
		{
			this.scrText				= scrText;
			this.bundleCreator			= bundleCreator;
			this.metadata				= metadata;
			this.postMessageToUi		= postMessageToUi;
			this.organizationUid		= organizationUid;
			if (user != null)
				archiver = new DBLNextArchiver(scrText, user, adapter);
		}

		/// <summary>
		/// Publish the staged bundle files either to disk at {exportPath}
		/// or to DBL.
		/// </summary>
		public void Publish(bool exportToDisk, string exportPath, Form parent, Action onSuccess = null)
		{
			// Stored in a field so the background upload can call it after it finishes.
			onPublishSuccess = onSuccess;
			try
			{
				// If gathering fails, the error is reported and publishing does not go ahead.
				filePaths = bundleCreator.StagedManifestResourceFiles;
			}
			catch (Exception exception)
			{
				AppendMessage(string.Format(Localizer.Str("DBLNextBundlePublisher_1","An error occurred while gathering files to upload: {0}"),
					exception.Message));
				ErrorReporter.Default.ReportException(exception);
				return;
			}

 			if (exportToDisk)
			{
				try
				{
					// Runs with a progress display. Cancelling raises ProgressCancelledException,
					// which skips the success callback.
					ProgressUtils.Execute(Localizer.Str("DBLNextBundlePublisher_2", "Publishing to Disk"), CancelModes.CancelImmediately, () => WriteBundleToDisk(exportPath));
					if (onPublishSuccess != null)
						ProgressUtils.InvokeLaterOnUIThread(() => onPublishSuccess());
				}
				catch (ProgressCancelledException)
				{
					// Do nothing because user already knows that the operation was cancelled.
				}
				catch (Exception exception)
				{
					AppendMessage(string.Format(Localizer.Str("DBLNextBundlePublisher_3","Export failed: {0}"),
						exception.Message));
					ErrorReporter.Default.ReportException(exception);
				}
			}
			else
			{
				// Errors from the upload are routed to HandlePublishException. Success is
				// signalled from inside UploadBundleToDBL.
				ProgressUtils.ExecuteInBackground(parent, Localizer.Str("DBLNextBundlePublisher_6", "DBL"), CancelModes.CancelImmediately,
					UploadBundleToDBL, () => {}, HandlePublishException);
			}
		}

		private void HandlePublishException(Exception exception)
		{
			// A connection failure only shows an alert and is not passed to the error reporter.
			if (exception is CannotConnectException)
			{
				Alert.Show(Localizer.Str("DBLNextBundlePublisher_7", "Unable to connect to server"), 
					Localizer.Str("DBLNextBundlePublisher_8", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
				return;
			}
			if (exception is HttpException)
			{
				var he = (HttpException)exception;
				Trace.TraceInformation("Error uploading project: \r\n" + he.Body);
				Alert.Show(Localizer.Str("DBLNextBundlePublisher_9", "Error uploading project: \n") + he.Body,
					Localizer.Str("DBLNextBundlePublisher_10", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
			}
			else if (!(exception is ProgressCancelledException))
				AppendMessage(exception.Message);
			ErrorReporter.Default.ReportException(exception);
		}

		/// <summary>
		/// Just save the metadata.xml and files to disk.
		/// </summary>
		private void WriteBundleToDisk(string selectedPath)
		{
			// Sets ExportedDirPath and creates the folder, so it must run before anything is
			// written.
			LoadExportedDirPath(selectedPath);

			if (metadata != null)
			{
				// Save the metadata
				var metaPath = Path.Combine(ExportedDirPath, "metadata.xml");
				BundleCreatorServices.SaveXmlDocToFormattedFile(metadata, metaPath);
			}

			// Recomputes checksums from the staged files, so copies are matched to manifest
			// entries by content.
			var gbc = Archiver.GatherFileChecksums(filePaths);
			var filePathsToChecksums = gbc.FilePathsToChecksums;

			var dm = DBLMetadata.Create(metadata);

			foreach (var filePath in filePaths)
			{
				// Checks for cancellation before each file, so a cancel can leave a partly filled
				// export folder.
				PtxUtils.Progress.Progress.Mgr.EndProgressIfCancelled();
				var checksum = filePathsToChecksums.Get(filePath, null);
				// Compares exactly against the lowercased checksums, so a manifest checksum with
				// different case finds no match.
				var manifestResources = dm.ManifestResources.Where(r => r.Checksum == checksum).ToList();
				if (manifestResources.Any() == false)
				{
					throw new Exception("Could not file '" + filePath + "' in manifest with checksum " + checksum);
				}
				// One file is copied to every uri that shares its checksum.
				foreach (var manifestResource in
					dm.ManifestResources.Where(r => r.Checksum == checksum))
				{
					var newFilePath = Path.Combine(ExportedDirPath, manifestResource.Uri);
					var fileName = Path.GetFileName(newFilePath);
					var dirPath = Path.GetDirectoryName(newFilePath) ?? "";

					if (dirPath.Length > 0 && !Directory.Exists(dirPath))
					{
						Directory.CreateDirectory(dirPath);
					}

					// File.Copy without overwrite throws if the target exists, for example when
					// two staged files have the same content and so map to the same uris.
					File.Copy(filePath, Path.Combine(dirPath, fileName));
				}
			}
		}

		void LoadExportedDirPath(string selectedPath)
		{
			ExtractBundleFileNameInfo(metadata, bundleCreator, scrText, out var entryType,
				out var dblId, out var ptName);
			// The name is the entry type, "_dbl-" and the id, then "_pt-" and the name only when
			// there is one, then the local time as yyyyMMdd-HHmmss.
			BundleName = entryType + "_dbl-" + dblId + (!String.IsNullOrEmpty(ptName) ? "_pt-" + ptName : "") +
				$"_{DateTime.Now:yyyyMMdd-HHmmss}";

			var exportingDir = Path.Combine(selectedPath, "export_" + BundleName);
			Directory.CreateDirectory(exportingDir);
			ExportedDirPath = exportingDir;
		}

		/// <summary>
		/// Get the file name info either from metadata document or the bundleCreator and scrText
		/// </summary>
		/// <param name="metadata">The metadata</param>
		/// <param name="bundleCreator">The bundle creator</param>
		/// <param name="scrText">The scripture text</param>
		/// <param name="entryType">resource, dictionary or text</param>
		/// <param name="dblId">The DBL id of the entry</param>
		/// <param name="ptName">The paratext name of the scripture project</param>
		private static void ExtractBundleFileNameInfo(XmlDocument metadata, BundleCreator bundleCreator,
			ScrText scrText, out string entryType, out HexId dblId, out string ptName)
		{
			// Metadata takes precedence. The bundle creator is used only when there is no
			// metadata, and scrText only for "text" entries, so other entry types from the bundle
			// creator leave the id null and the name empty.
			dblId = null;
			ptName = "";
			entryType = "";
			if (metadata != null)
			{
				var dm = DBLMetadata.Create(metadata);
				dblId = dm.Id;
				entryType = dm.TypeMedium;
				if (dm is TextDBLMetadata tdm)
					ptName = tdm.GetIdentificationSystemIdParatextName();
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

		private void AppendMessage(string message, bool allowShowMessageBox = true)
		{
			// The UI callback, when present, replaces any alert.
			if (postMessageToUi != null)
			{
				ProgressUtils.InvokeLaterOnUIThread(() => postMessageToUi(message));
				return;
			}
			if (allowShowMessageBox)
				Alert.ShowLater(message);
		}

		[Serializable]
		public class GBCEntryUpdateError : Exception
		{
			public GBCEntryUpdateError(string message, Exception inner) : base(message, inner) { }
			public GBCEntryUpdateError(string message) : base(message) { }
		}

		/// <summary>
		/// Pretty up the XML
		/// </summary>
		private static string StandardizeXMLFormat(XmlDocument doc)
		{
			var strBuilder = new StringBuilder();
			// Indents the output, uses CRLF line breaks and leaves out the XML declaration.
			using (XmlWriter writer = XmlWriter.Create(strBuilder, new XmlWriterSettings()
			{
				Indent = true,
				OmitXmlDeclaration = true,
				NewLineChars = "\r\n",
		}))
			{
				doc.WriteTo(writer);
			}

			return strBuilder.ToString();
		}

		void UploadBundleToDBL()
		{
			ExtractBundleFileNameInfo(metadata, null, null, out var entryType, out var dblId, out var ptName);
			// Requires that a user was given to the constructor, so that archiver exists, and that
			// metadata is not null.
			archiver.UploadBundle(filePaths, StandardizeXMLFormat(metadata), organizationUid);
			if (onPublishSuccess != null)
				ProgressUtils.InvokeLaterOnUIThread(() => onPublishSuccess());
		}

	}

}
