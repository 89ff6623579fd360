using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.Repository.Mergers;
using PTLiveBase;
using SIL.IO;

namespace Paratext.PTLive
{
	/// <summary>
	/// The SyncWorkingDir class handles working repositories (reading and writing files).
	/// The SyncHg class handles HG repositories for local clones.
	/// The WorkingHG classes handle HG REST repositories for client-server or internet.
	/// </summary>
	internal class ParatextSyncWorkingDir : SyncWorkingDir
	{
		#region private fields
		private readonly ScrText scrText;
		private readonly SyncLocks syncLocks;
		#endregion

		#region cached revisions
		private readonly Dictionary<string, RevisionFile> cache = new Dictionary<string, RevisionFile>();
		#endregion

		public ParatextSyncWorkingDir(ScrText scrText, SyncLocks syncLocks)
		{
			this.scrText = scrText;
			this.syncLocks = syncLocks;
			// Get the versioned text to trigger initial repository setup, if anything is needed.
			VersioningManager.Get(scrText);
		}

		public string[] FileNames()
		{
			// Get the file names of the books present
			return scrText.Settings.BooksPresentSet.SelectedBookNumbers.Select(n => scrText.Settings.BookFileName(n, false)).ToArray();
		}

		public Revision CreateRevision(Revision localRev)
		{
			syncLocks.AssertSharedFilesLocked();
			// A null localRev means every book file present in the project is read.
			var fileNames = localRev?.Files.Select(f => f.Name).ToArray() ?? FileNames();
			var files = new List<RevisionFile>();
			for (int i = 0; i < fileNames.Count(); i++)
			{
				var fullName = System.IO.Path.Combine(scrText.Directory, fileNames[i]);
				// The cache key is the full path, and an entry is reused only while the file's
				// last-write time still equals the cached one.
				if (!cache.ContainsKey(fullName) || cache[fullName].LastModified != File.GetLastWriteTime(fullName))
				{
					// readFileName changed on 20190515 to only use the file's name portion
					var readFileName = System.IO.Path.GetFileName(fileNames[i]);
					var pFile = ProjectFileClassifier.Get(readFileName, scrText, false);
					pFile.Read();
					var currTime = File.GetLastWriteTime(fullName);
					var revFile = new RevisionFile(readFileName, pFile.Text, currTime);
					cache[fullName] = revFile;
					files.Add(revFile);
					if (PTLiveControlCentre.ThoroughPTLiveDebugging.Enabled)
					{
						// files[i] is the entry just added, because exactly one file is appended
						// on each pass of the loop.
						PTLiveControlCentre.PTLivePrintFileDebug(scrText.Name, "Read", files[i].Name, files[i].Data);
					}
					// Waits so that a later write in the same millisecond cannot leave an
					// unchanged timestamp that would make the cache look current.
					AvoidTimingIssues(currTime);
				}
				else
				{
					files.Add(cache[fullName]);
				}
			}
			return new Revision(files);
		}
		public void ApplyRevision(Revision applyRev)
		{
			syncLocks.AssertSharedFilesLocked();

			foreach (var revFile in applyRev.Files)
			{
				var fullName = System.IO.Path.Combine(scrText.Directory, revFile.Name);
				// A file whose timestamp matches the revision is taken to be written already and
				// is not rewritten.
				if (File.GetLastWriteTime(fullName) == revFile.LastModified) continue;
				var projFile = ProjectFileClassifier.Get(revFile.Name, scrText, false);
				projFile.Text = revFile.Data;
				projFile.Write();
				revFile.LastModified = File.GetLastWriteTime(fullName);
				cache[fullName] = revFile;
				if (PTLiveControlCentre.ThoroughPTLiveDebugging.Enabled)
				{
					PTLiveControlCentre.PTLivePrintFileDebug(scrText.Name, "Write", revFile.Name, revFile.Data);
				}
				// Page 0 is passed with the book number taken from the file name when the change
				// is reported to listeners.
				syncLocks.NeedNotify(WriteScope.ProjectText(scrText, scrText.Settings.GetBookNumberFromFilename(revFile.Name), 0));
				AvoidTimingIssues(revFile.LastModified);
			}
		}

		/// <summary>
		/// Waits until the current time's millisecond differs from that of the given
		/// last-modified time.
		/// </summary>
		private static void AvoidTimingIssues(DateTime fileLastModified)
		{
			// Ensure that we don't set the time the same time again.
			while (fileLastModified.Millisecond == DateTime.Now.Millisecond)
			{
				// Try to avoid issues depending on the precision of
				// the output of DateTime.Now.
				Thread.Sleep(1);
			}
		}

		public RevisionFile MergeRevisionFile(RevisionFile baseRevFile, RevisionFile localRevFile,
			RevisionFile remoteRevFile)
		{
			var name = baseRevFile.Name;
			var localFile = ProjectFileClassifier.Get(name, scrText, false);
			var remoteFile = ProjectFileClassifier.Get(name, scrText, false);
			var baseFile = ProjectFileClassifier.Get(name, scrText, false);
			var encoding = new UTF8Encoding();
			localFile.Data = encoding.GetBytes(localRevFile.Data);
			remoteFile.Data = encoding.GetBytes(remoteRevFile.Data);
			baseFile.Data = encoding.GetBytes(baseRevFile.Data);

			var merger = localFile.GetMerger();
			var mergeData = new ProjectFileMergeData(localFile, baseFile, remoteFile, scrText.User.Name,
				"Unknown", new List<MergeMessage>());
			merger.Merge(mergeData);
			// The merger writes its result into localFile, so the local data after the merge is
			// what gets returned.
			return new RevisionFile(baseRevFile.Name, encoding.GetString(localFile.Data));
		}

		public bool OTAllowed(string fileName)
		{
			return !string.IsNullOrEmpty(fileName);
		}
	}
}
