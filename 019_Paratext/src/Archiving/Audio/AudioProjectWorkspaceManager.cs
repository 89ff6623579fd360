/*
 * Stores a project's archiving state in a ".workspace" folder inside the project folder, as a
 * metadata XML file and a text file listing bundle files one per line. The save methods create the
 * folder when needed and overwrite the file. The get methods return null or an empty list when the
 * file does not exist. The archive methods rename the current file to a ".bak" copy, so until the
 * file is saved again the matching get method acts as if nothing was saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Paratext.Base.Archiving;
using SIL.IO;

namespace Paratext.Archiving.Audio
{
	/// <summary>
	/// Project-level workspace manager for audio files.
	/// </summary>
	public class AudioProjectWorkspaceManager : ProjectWorkspaceManager
	{
		private const string dotworkspace = ".workspace";
		private const string bundleFilesFilename = "bundleFiles.txt";
		private const string metadataXMLFilename = "metadata.xml";

		// Full paths to files that should be archived as history/workspace data
		private readonly string workspaceDir;
		private readonly string metadataPath;
		private readonly string bundleFilesPath;

		/// <summary/>
		public AudioProjectWorkspaceManager(string projectFolder)
		{
			// The paths are only computed here, and nothing is read from or written to disk.
			this.workspaceDir = Path.Combine(projectFolder, AudioProjectWorkspaceManager.dotworkspace);
			this.metadataPath = Path.Combine(this.workspaceDir, AudioProjectWorkspaceManager.metadataXMLFilename);
			this.bundleFilesPath = Path.Combine(this.workspaceDir, AudioProjectWorkspaceManager.bundleFilesFilename);
		}

		/// <summary/>
		public void SaveMetadata(XmlDocument metadata)
		{
			EnsureWorkspaceDir();
			metadata.Save(this.metadataPath);
		}

		private void EnsureWorkspaceDir()
		{
			if (!Directory.Exists(this.workspaceDir))
				Directory.CreateDirectory(this.workspaceDir);
		}

		/// <summary/>
		public void SaveBundleFiles(IList<string> bundleFiles)
		{
			EnsureWorkspaceDir();
			// Each entry becomes one line of the file, and any earlier list is replaced.
			File.WriteAllLines(this.bundleFilesPath, bundleFiles.Select(bf => bf));
		}

		/// <summary/>
		public XmlDocument GetMetadata()
		{
			// A null result means no metadata has been saved, or the saved file has been archived.
			if (!File.Exists(this.metadataPath))
				return null;
			var result = new XmlDocument();
			result.Load(this.metadataPath);
			return result;
		}

		/// <summary/>
		public IList<string> GetBundleFiles()
		{
			var result = new List<string>();
			if (!File.Exists(this.bundleFilesPath))
				return new List<string>();
			using (var reader = new StreamReader(this.bundleFilesPath))
			{
				string line;
				// Lines that are empty or only whitespace are skipped, so an entry like that will
				// not survive a save followed by a get.
				while ((line = reader.ReadLine()) != null)
				{
					// Ignore blank lines.
					if (!string.IsNullOrWhiteSpace(line))
						result.Add(line);
				}
			}
			return result;
		}

		/// <summary/>
		public void ArchiveBundleFiles()
		{
			ArchiveFile(this.bundleFilesPath);
		}

		/// <summary/>
		public void ArchiveMetadata()
		{
			ArchiveFile(this.metadataPath);
		}

		private void ArchiveFile(string filePath)
		{
			// For example, ".workspace/metadata.xml" becomes ".workspace/metadata.xml.bak".
			var archivedPath = filePath + ".bak";
			// If there is no current file, any existing backup is kept as it is.
			if (!File.Exists(filePath))
				return;
			// The old backup is deleted before the move, so only one backup is ever kept.
			RobustFile.Delete(archivedPath);
			RobustFile.Move(filePath, archivedPath);
		}
	}
}
