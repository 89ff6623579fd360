using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Data.Repository
{
	/// <summary>A Mercurial command that failed.</summary>
	public class HgCommandException : Exception
	{
		public HgCommandException(string message, HgResult result) : base(message)
		{
			Result = result;
		}

		public HgResult Result { get; }
	}

	/// <summary>An update that Mercurial refused because two file names differ only in case.</summary>
	public class HgCaseFoldingException : HgCommandException
	{
		public HgCaseFoldingException(string message, HgResult result) : base(message, result)
		{
		}
	}

	/// <summary>A command that gave up waiting for the lock another process holds on the repository.</summary>
	public class HgLockTimeOutException : HgCommandException
	{
		public HgLockTimeOutException(string message, HgResult result) : base(message, result)
		{
		}
	}

	/// <summary>Output of a Mercurial command.</summary>
	public class HgResult
	{
		public int ErrorCode { get; set; }
		public string StdOut { get; set; }
		public string StdErr { get; set; }
		public byte[] StdOutBytes { get; set; }
	}

	/// <summary>
	/// The project repositories: each project folder is a Mercurial repository. Runs the "hg" program (found on the
	/// path, or at HgPath). Default may be replaced by a decorator.
	/// </summary>
	public class Hg
	{
		/// <summary>Status of a file, as "hg status" reports it.</summary>
		public enum FileStatus
		{
			Normal,
			Modified,
			Added,
			Removed,
			Missing,
			Uncommitted,
			Ignored,
			Clean,
			/// <summary>Not worked out (yet)</summary>
			Unknown
		}

		private const char fieldSeparator = '\x1f';
		private const char recordSeparator = '\x1e';
		private const string logTemplate = "{rev}\\x1f{node|short}\\x1f{author}\\x1f{date|hgdate}\\x1f{p1rev}\\x1f{p2rev}\\x1f{branch}\\x1f{desc}\\x1e";

		public static readonly DebuggingSwitch ExhaustiveDebugging = new DebuggingSwitch();

		public static Hg Default { get; set; } = new Hg();

		/// <summary>The Mercurial program.</summary>
		public static string HgPath { get; set; } = "hg";

		/// <summary>Folder for temporary files of repository operations.</summary>
		public static string TemporaryFolder
		{
			get
			{
				string folder = Path.Combine(Path.GetTempPath(), "ParatextHg");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		protected Hg()
		{
		}

		#region Running commands
		/// <summary>Runs an hg command (arguments as typed on a command line) in the repository.</summary>
		/// <param name="ignoreErrors">false to throw HgCommandException when hg fails</param>
		public virtual HgResult RunCommand(string repository, string args, bool ignoreErrors = false)
		{
			return Run(repository, args, null, ignoreErrors);
		}

		protected HgResult Run(string repository, string args, byte[] input, bool ignoreErrors)
		{
			string folder = repository != null && Directory.Exists(repository) ? repository : Path.GetTempPath();
			HgCommandServer server = EnableHgPipeMode.Server;
			HgResult result = server != null ? server.Run(folder, args, input) : RunProcess(folder, args, input);
			if (result.ErrorCode != 0 && !ignoreErrors)
			{
				string message = "hg " + args + ": " + result.StdErr + result.StdOut;
				if (result.StdErr.Contains("case-folding collision"))
					throw new HgCaseFoldingException(message, result);
				if (result.StdErr.Contains("timed out waiting for lock"))
					throw new HgLockTimeOutException(message, result);
				if (result.StdErr.Contains("abort: error:"))
					throw new HgConnectionException(message, result);
				throw new HgCommandException(message, result);
			}
			return result;
		}

		private HgResult RunProcess(string folder, string args, byte[] input)
		{
			var info = new ProcessStartInfo(HgPath, args)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				RedirectStandardInput = input != null,
				CreateNoWindow = true,
				WorkingDirectory = folder
			};
			info.EnvironmentVariables["HGPLAIN"] = "1";
			info.EnvironmentVariables["HGENCODING"] = "utf-8";
			if (ExhaustiveDebugging.Enabled)
				Trace.TraceInformation("hg " + args + " (in " + folder + ")");

			using (Process process = Process.Start(info))
			{
				var stdout = new MemoryStream();
				var copyOut = process.StandardOutput.BaseStream.CopyToAsync(stdout);
				var errTask = process.StandardError.ReadToEndAsync();
				if (input != null)
				{
					process.StandardInput.BaseStream.Write(input, 0, input.Length);
					process.StandardInput.Close();
				}
				copyOut.Wait();
				process.WaitForExit();
				var result = new HgResult
				{
					ErrorCode = process.ExitCode,
					StdOutBytes = stdout.ToArray(),
					StdErr = errTask.Result
				};
				result.StdOut = Encoding.UTF8.GetString(result.StdOutBytes);
				return result;
			}
		}

		private static string Quote(string arg)
		{
			return "\"" + arg.Replace("\"", "\\\"") + "\"";
		}

		private static string Files(IEnumerable<string> files)
		{
			return string.Join(" ", files.Select(f => Quote("path:" + f)));
		}
		#endregion

		#region Repository
		public virtual void Init(string repository)
		{
			Directory.CreateDirectory(repository);
			Run(null, "init " + Quote(repository), null, false);
		}

		public virtual bool IsRepository(string directory)
		{
			return Directory.Exists(Path.Combine(directory, ".hg"));
		}

		public virtual void Clone(string source, string destination)
		{
			Run(null, "clone " + Quote(source) + " " + Quote(destination), null, false);
		}

		/// <summary>Checks the repository; null when it is sound, else what is wrong.</summary>
		public virtual string Verify(string repository)
		{
			HgResult result = Run(repository, "verify", null, true);
			return result.ErrorCode == 0 ? null : result.StdOut + result.StdErr;
		}

		/// <summary>Deletes files in the working folder that are not in the repository.</summary>
		public virtual void Purge(string repository)
		{
			Run(repository, "--config extensions.purge= purge --all", null, false);
		}
		#endregion

		#region Files
		public virtual void Add(string repository, string[] files)
		{
			Run(repository, "add " + Files(files), null, false);
		}

		public virtual void Remove(string repository, string[] files)
		{
			Run(repository, "remove --after --force " + Files(files), null, false);
		}

		/// <summary>Moves the file to its new name and records the move (only records it when it was moved already).</summary>
		public virtual void Rename(string repository, string oldFileName, string newFileName)
		{
			bool moved = !File.Exists(Path.Combine(repository, oldFileName)) && File.Exists(Path.Combine(repository, newFileName));
			Run(repository, "rename " + (moved ? "--after " : "") + Quote(oldFileName) + " " + Quote(newFileName), null, false);
		}

		/// <summary>Puts files back as they were at the revision (all changed files when fileName is null).</summary>
		public virtual HgResult Revert(string repository, string revision, string fileName)
		{
			string args = "revert --no-backup" + (revision != null ? " -r " + Quote(revision) : "") +
				(fileName != null ? " " + Quote(fileName) : " --all");
			return Run(repository, args, null, true);
		}

		/// <summary>Contents of the file at the revision (null when it did not exist then).</summary>
		public virtual byte[] GetFileRevision(string repository, string revision, string fileName)
		{
			HgResult result = Run(repository, "cat -r " + Quote(revision) + " " + Quote("path:" + fileName), null, true);
			return result.ErrorCode == 0 ? result.StdOutBytes : null;
		}

		/// <summary>Files in the repository at the revision.</summary>
		public virtual string[] GetFilesAvailableAtRevision(string repository, string revision)
		{
			return Lines(Run(repository, "files -r " + Quote(revision), null, true).StdOut);
		}

		/// <summary>Status of files between two revisions (the working folder when rev2 is null; changes in the working
		/// folder when both are null).</summary>
		/// <param name="files">file pattern to limit to, or null</param>
		/// <param name="options">further options of "hg status", or null</param>
		public virtual Dictionary<string, FileStatus> GetStatuses(string repository, string rev1, string rev2,
			string files = null, string options = null)
		{
			var args = new StringBuilder("status");
			if (rev1 != null)
				args.Append(" --rev ").Append(Quote(rev1));
			if (rev2 != null)
				args.Append(" --rev ").Append(Quote(rev2));
			if (options != null)
				args.Append(' ').Append(options);
			if (files != null)
				args.Append(' ').Append(Quote(files));
			var statuses = new Dictionary<string, FileStatus>();
			foreach (string line in Lines(Run(repository, args.ToString(), null, false).StdOut))
			{
				if (line.Length < 3)
					continue;
				FileStatus status;
				switch (line[0])
				{
					case 'M': status = FileStatus.Modified; break;
					case 'A': status = FileStatus.Added; break;
					case 'R': status = FileStatus.Removed; break;
					case '!': status = FileStatus.Missing; break;
					case '?': status = FileStatus.Uncommitted; break;
					case 'I': status = FileStatus.Ignored; break;
					case 'C': status = FileStatus.Clean; break;
					default: status = FileStatus.Normal; break;
				}
				statuses[line.Substring(2)] = status;
			}
			return statuses;
		}
		#endregion

		#region Revisions
		/// <summary>Commits all changes in the working folder (new files added, missing ones removed; not the repository
		/// stores kept beside .hg, .hg_old and .hg_new, while a history is rebuilt).</summary>
		/// <returns>false when there was nothing to commit</returns>
		public virtual bool Commit(string repository, string username, string message, DateTimeOffset date = default)
		{
			Run(repository, "addremove -X \"glob:.hg_*\"", null, true);
			string args = "commit -u " + Quote(username) + " -l -";
			if (date != default(DateTimeOffset))
				args += " -d " + Quote(date.ToUnixTimeSeconds() + " " + (-(int)date.Offset.TotalSeconds));
			HgResult result = Run(repository, args, Encoding.UTF8.GetBytes(message ?? ""), true);
			if (result.ErrorCode == 1 && result.StdErr.Length == 0)
				return false; // nothing changed
			if (result.ErrorCode != 0)
				throw new HgCommandException("hg commit: " + result.StdErr + result.StdOut, result);
			return true;
		}

		/// <summary>Revisions from fromRev to toRev (all when both are null), oldest first; none in a folder with no
		/// history yet.</summary>
		public virtual List<HgRevision> GetLog(string repository, string fromRev = null, string toRev = null)
		{
			if (!IsRepository(repository))
				return new List<HgRevision>();
			string range = fromRev == null && toRev == null ? "all()" : (fromRev ?? "0") + ":" + (toRev ?? "tip");
			return Log(repository, "-r " + Quote(range));
		}

		/// <summary>The newest revisions, newest first.</summary>
		public virtual List<HgRevision> GetLogWithLimit(string repository, int limit)
		{
			return Log(repository, "-l " + limit);
		}

		public virtual HgRevision GetRevision(string repository, string revision)
		{
			return Log(repository, "-r " + Quote(revision)).FirstOrDefault();
		}

		/// <summary>Parents of the revision (of the working folder when null), for the file when one is given.</summary>
		public virtual List<HgRevision> GetParents(string repository, string revision = null, string fileName = null)
		{
			string args = "parents --template " + Quote(logTemplate) + (revision != null ? " -r " + Quote(revision) : "") +
				(!string.IsNullOrEmpty(fileName) ? " " + Quote(fileName) : "");
			return ParseLog(repository, Run(repository, args, null, false).StdOut);
		}

		public virtual List<HgRevision> GetChildren(string repository, string revision)
		{
			return Log(repository, "-r " + Quote("children(" + revision + ")"));
		}

		/// <summary>Merges that have the revision as a parent.</summary>
		public virtual List<HgRevision> GetMergeChildren(string repository, string revision)
		{
			return Log(repository, "-r " + Quote("merge() and children(" + revision + ")"));
		}

		public virtual HgRevision GetCommonAncestor(string repository, string rev1, string rev2)
		{
			return Log(repository, "-r " + Quote("ancestor(" + rev1 + ", " + rev2 + ")")).FirstOrDefault();
		}

		/// <summary>Heads of the repository (revisions without children).</summary>
		public virtual List<HgRevision> GetHeads(string repository)
		{
			return Log(repository, "-r " + Quote("head() and not closed()"));
		}

		/// <summary>Id of the revision (of the working folder's parent when null; with "+" for uncommitted changes
		/// unless ignoreLocalChanges).</summary>
		public virtual string GetId(string repository, string revision = null, bool idOnly = true, bool ignoreLocalChanges = false)
		{
			string args = "id" + (idOnly ? " -i" : "") + (revision != null ? " -r " + Quote(revision) : "");
			string id = Run(repository, args, null, false).StdOut.Trim();
			return ignoreLocalChanges ? id.Replace("+", "") : id;
		}

		public virtual string GetTipId(string repository)
		{
			return GetRevision(repository, "tip")?.Id;
		}

		private List<HgRevision> Log(string repository, string args)
		{
			return ParseLog(repository, Run(repository, "log --template " + Quote(logTemplate) + " " + args, null, false).StdOut);
		}

		private static List<HgRevision> ParseLog(string repository, string output)
		{
			var revisions = new List<HgRevision>();
			foreach (string record in output.Split(new[] { recordSeparator }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] fields = record.Split(fieldSeparator);
				if (fields.Length < 8)
					continue;
				string[] date = fields[3].Split(' ');
				var time = DateTimeOffset.FromUnixTimeSeconds(long.Parse(date[0], CultureInfo.InvariantCulture));
				var offset = TimeSpan.FromSeconds(-int.Parse(date[1], CultureInfo.InvariantCulture));
				var parents = new List<int>();
				foreach (string parent in new[] { fields[4], fields[5] })
				{
					int rev = int.Parse(parent, CultureInfo.InvariantCulture);
					if (rev >= 0)
						parents.Add(rev);
				}
				revisions.Add(new HgRevision(repository, int.Parse(fields[0].Trim(), CultureInfo.InvariantCulture), fields[1],
					fields[2], time.ToOffset(offset), parents, fields[6], string.Join(fieldSeparator.ToString(), fields.Skip(7))));
			}
			return revisions;
		}

		private static string[] Lines(string text)
		{
			return text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		}
		#endregion

		#region Working folder and exchanges
		/// <summary>Makes the working folder that of the revision ("null" empties it).</summary>
		public virtual void Update(string repository, string revision)
		{
			Run(repository, "update -C -r " + Quote(revision), null, false);
		}

		/// <summary>Merges the revision into the working folder. Files both sides changed are left unresolved (to be
		/// merged by the project's file mergers) when leaveConflicts; otherwise Mercurial merges them.</summary>
		/// <returns>files left unresolved</returns>
		public virtual List<string> Merge(string repository, string revision, bool leaveConflicts)
		{
			string tool = leaveConflicts ? ":fail" : ":merge";
			HgResult result = Run(repository, "merge --tool " + tool + " -r " + Quote(revision), null, true);
			if (result.ErrorCode > 1)
				throw new HgCommandException("hg merge: " + result.StdErr, result);
			return Lines(Run(repository, "resolve --list", null, false).StdOut)
				.Where(l => l.StartsWith("U ", StringComparison.Ordinal)).Select(l => l.Substring(2)).ToList();
		}

		/// <summary>Marks a merged file as resolved.</summary>
		public virtual void MarkResolved(string repository, string fileName)
		{
			Run(repository, "resolve --mark " + Quote("path:" + fileName), null, false);
		}

		/// <summary>Pulls revisions from another repository (folder or address).</summary>
		/// <returns>ids of the revisions received</returns>
		public virtual List<string> Pull(string repository, string source)
		{
			var before = new HashSet<string>(Log(repository, "-r all()").Select(r => r.Id));
			Run(repository, "pull " + Quote(source), null, false);
			return Log(repository, "-r all()").Select(r => r.Id).Where(id => !before.Contains(id)).ToList();
		}

		/// <summary>Pulls the revisions of a bundle (as made by DestinationBundle).</summary>
		public virtual void Pull(string repository, byte[] bundle, bool update)
		{
			string file = Path.Combine(TemporaryFolder, Guid.NewGuid().ToString("N") + ".hg");
			File.WriteAllBytes(file, bundle);
			try
			{
				Run(repository, "unbundle " + (update ? "-u " : "") + Quote(file), null, false);
			}
			finally
			{
				File.Delete(file);
			}
		}

		/// <summary>Revisions from baseRev (exclusive) to targetRev as a bundle another copy of the repository can pull.</summary>
		public virtual byte[] DestinationBundle(string repository, string baseRev, string targetRev)
		{
			string file = Path.Combine(TemporaryFolder, Guid.NewGuid().ToString("N") + ".hg");
			try
			{
				Run(repository, "bundle -r " + Quote(targetRev) + " --base " + Quote(baseRev) + " " + Quote(file), null, true);
				return File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
			}
			finally
			{
				File.Delete(file);
			}
		}

		/// <summary>Pushes revisions to another repository.</summary>
		/// <returns>ids of the revisions sent</returns>
		public virtual List<string> Push(string repository, string destination)
		{
			List<string> outgoing = ParseLog(repository,
				Run(repository, "outgoing -q --template " + Quote(logTemplate) + " " + Quote(destination), null, true).StdOut)
				.Select(r => r.Id).ToList();
			if (outgoing.Count > 0)
				Run(repository, "push -f " + Quote(destination), null, false);
			return outgoing;
		}

		#endregion
	}
}
