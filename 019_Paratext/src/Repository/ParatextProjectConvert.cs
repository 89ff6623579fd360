using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.Encodings;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using PtxUtils;
using SIL.IO;
using SIL.Scripture;
using FileStatus = Paratext.Data.Repository.Hg.FileStatus;
using ProjectSettingsAccess = Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Repository
{
	/// <summary>
	/// Copies a project into a sibling directory under a new name by replaying its history; every
	/// rewrite is a ConvertFile handler run per file per revision, in the order registered here.
	/// </summary>
	class ParatextProjectConvert
	{
		private readonly Dictionary<string, string> _fileRenameMap = new Dictionary<string, string>();
		private readonly HashSet<string> _bookFileNames;
		private readonly ScrText _repoToConvert;
		private readonly string _newRepoName;
		private readonly string _paratextProjectDirectory;
		private readonly string _newRepoDirectory;
		private readonly bool _convertToUTF8;
		private readonly Regex idRegex = new Regex("[0-9a-f]{40}", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		private readonly HashSet<string> renamedScriptureFiles = new HashSet<string>();
		private readonly ProjectNormalization _normalization;

		public readonly HgConvert HgConvertObject;

		public ParatextProjectConvert(ScrText repoToConvert, string newRepoName,
			Dictionary<string, string> userMap = null,
			bool removeDeletedFilesFromHistory = false,
			bool cleanUpPTLiveCommits = false, bool convertToUTF8 = false, ProjectNormalization normalization = ProjectNormalization.NoConversion)
		{
			_repoToConvert = repoToConvert;
			_newRepoName = newRepoName;
			// The keys are lowercase so lookups with a lowercased filename match however the
			// original was cased; the values keep the original casing with the new name, e.g.
			// "progressabc.xml" -> "ProgressXYZ.xml".
			foreach (string filename in new[] { "BiblicalTerms{0}.xml", "Denials{0}.xml", "Progress{0}.xml" })
			{
				_fileRenameMap.Add(string.Format(filename.ToLowerInvariant(), _repoToConvert.Name.ToLowerInvariant()), string.Format(filename, newRepoName));
			}

			var paratextProjectDirectoryInfo = new DirectoryInfo(_repoToConvert.Directory);
			// The new project goes next to the old one, so both share the same parent directory.
			_paratextProjectDirectory = paratextProjectDirectoryInfo.Parent.FullName;

			_newRepoDirectory = Path.Combine(_paratextProjectDirectory,
				_newRepoName);
			// Refuses to overwrite an existing folder, so Rollback's recursive delete can only
			// remove what this conversion created.
			if (Directory.Exists(_newRepoDirectory))
			{
				throw new InvalidOperationException(string.Format("Directory {0} already exists", _newRepoDirectory));
			}
			HgConvertObject = new HgConvert(repoToConvert.Directory, _newRepoDirectory);

			// Set excluded files to the deleted files in the original repository
			// Convert from Windows to Unix directory structure first
			if(removeDeletedFilesFromHistory)
			{
				var filesToExclude = ExcludeLegacyFiles(HgConvert.GetAllDeletedFiles(_repoToConvert.Directory),
					repoToConvert);
				// History paths use forward slashes, so Windows separators from the deleted-file
				// list are converted before exclusion.
				HgConvertObject.Exclude = filesToExclude.Select(x => x.Replace('\\', '/')).ToArray();
			}

			if(cleanUpPTLiveCommits)
			{
				HgConvertObject.SquashCommitsMatch = "PTLive ";
			}

			if (convertToUTF8)
			{
				_convertToUTF8 = convertToUTF8;

				// Holds lowercased book file names for every book, whether or not the file exists,
				// so a book file added later in history is still recognised.
				_bookFileNames = new HashSet<string>(BookSet.AllBooks.SelectedBookNumbers.Select(bookNum => repoToConvert.Settings.BookFileName(bookNum, false).ToLowerInvariant()));
				var existingEncoding = _repoToConvert.Settings.Encoder;

				HgConvertObject.ConvertFile += (ref string filename, FileStatus status) =>
				{
					if(_bookFileNames.Contains(filename.ToLowerInvariant())) // Use case insensitive match so Mark 41 and MRK 41 files both processed
					{
						string existingFileText;
						// Reads with the source project's encoder, since the working copy still
						// holds the old bytes for this revision.
						FileUtils.ReadFile(Path.Combine(_newRepoDirectory, filename), out existingFileText, existingEncoding);
						// Delete file first because WriteTextToFile does not overwrite existing
						RobustFile.Delete(Path.Combine(_newRepoDirectory, filename));
						FileUtils.WriteTextToFile(existingFileText, Path.Combine(_newRepoDirectory, filename), StringEncoders.UTF8);
					}
				};
			}

			if (userMap != null && userMap.Count > 0)
			{
				foreach (var oldToNewMapping in userMap)
				{
					HgConvertObject.UserMap.Add(oldToNewMapping.Key, oldToNewMapping.Value);
				}

				// Comment files are named after their user, so a mapped user also renames the
				// file, and that has to happen before its text is rewritten.
				HgConvertObject.ConvertFile += (ref string filename, FileStatus status) =>
				{
					if(!IsCommentFile(filename))
					{
						return;
					}

					// CommentFileNameMap will retrieve any renamed comment file
					var newFileName = CommentFileNameMap(filename);
					if(newFileName != null)
					{
						HandleRenamedFileInRev(filename, newFileName, status);
					}
					else
					{
						newFileName = filename;
					}

					var commentText = RobustFile.ReadAllText(Path.Combine(_newRepoDirectory, newFileName));
					foreach (var oldToNewMapping in userMap)
					{
						// Replaces element text that exactly matches an old user name; it is case
						// sensitive and runs once per mapping, so one mapping's new name can be
						// matched again by a later mapping.
						commentText = commentText.Replace(string.Format(">{0}</", oldToNewMapping.Key),
							string.Format(">{0}</", oldToNewMapping.Value));
					}
					foreach (var oldToNewMapping in userMap)
					{
						commentText = commentText.Replace(string.Format("User=\"{0}\"", oldToNewMapping.Key),
							string.Format("User=\"{0}\"", oldToNewMapping.Value));
					}
					RobustFile.WriteAllText(Path.Combine(_newRepoDirectory, newFileName), commentText);
					// Later handlers see the renamed file.
					filename = newFileName;
				};

				HgConvertObject.ConvertFile += (ref string filename, FileStatus status) =>
				{
					if (string.Equals(filename, "ProjectUsers.xml", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(filename, "ProjectUserFields.xml", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(filename, "ProjectUserAccess.xml", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(filename, "TermRenderingChanges.xml", StringComparison.OrdinalIgnoreCase) ||
						string.Equals(filename, "TermRenderings.xml", StringComparison.OrdinalIgnoreCase))
					{
						// Removed files are not on disk in this revision, so reading them would
						// fail; changed ones (Modified, or Uncommitted to the new history) are.
						if (status == FileStatus.Added || status == FileStatus.Normal || status == FileStatus.Modified ||
							status == FileStatus.Uncommitted)
						{
							var filePath = Path.Combine(_newRepoDirectory, filename);
							var fileText = RobustFile.ReadAllText(Path.Combine(_newRepoDirectory, filename));
							foreach (var oldToNewMapping in userMap)
							{
								fileText = fileText.Replace(string.Format("UserName=\"{0}\"", oldToNewMapping.Key),
									string.Format("UserName=\"{0}\"", oldToNewMapping.Value));
							}
							RobustFile.WriteAllText(filePath, fileText);
						}
					}
				};

				HgConvertObject.ConvertFile += (ref string filename, FileStatus status) =>
				{
					if (string.Equals(filename, "ProjectProgress.xml", StringComparison.OrdinalIgnoreCase))
					{
						var fileText = RobustFile.ReadAllText(Path.Combine(_newRepoDirectory, filename));
						foreach (var oldToNewMapping in userMap)
						{
							fileText = fileText.Replace(string.Format("user=\"{0}\"", oldToNewMapping.Key),
								string.Format("user=\"{0}\"", oldToNewMapping.Value));
						}
						RobustFile.WriteAllText(Path.Combine(_newRepoDirectory, filename), fileText);
					}
				};
			}

			// Project-named book files, the gather settings and Settings.xml are only rewritten
			// when book file names end in "<name>.SFM".
			if(_repoToConvert.Settings.FileNamePostPart.ToLowerInvariant() == (_repoToConvert.Name + ".SFM").ToLowerInvariant())
			{
				HgConvertObject.ConvertFile += (ref string filename, FileStatus status) =>
				{
					if (!filename.ToLowerInvariant().EndsWith(".sfm", StringComparison.Ordinal))
					{
						return;
					}

					if (!filename.ToLowerInvariant().Contains((_repoToConvert.Name + ".SFM").ToLowerInvariant()))
						return; // This file doesn't need to be changed.

					var newFileName = StringUtils.ReplaceInsensitive(filename, _repoToConvert.Name + ".SFM",
						_newRepoName + ".SFM");

					// Some project names (e.g., "2BS") will create target file names that already contain the new project name (e.g., "2BSTEST.SFM")
					// so ignore converting those.
					if (_newRepoName.Contains(_repoToConvert.Name))
					{
						var subName = _newRepoName.Replace(_repoToConvert.Name, "");
						// With old "2BS" and new "2BSTEST", a name such as "2BSTEST.SFM" becomes
						// "TEST2BSTEST.SFM", which holds subName + newName; it is left alone so it
						// is not renamed twice.
						if (newFileName.ToLowerInvariant().Contains((subName + _newRepoName + ".SFM").ToLowerInvariant()))
							return;
					}

					if (newFileName != filename)
					{
						// Rename file in history
						HandleRenamedFileInRev(filename, newFileName, status);

						// Subsequent conversions may need the result of this one (e.g., for changes to the Gather Settings file)
						// so replace filename with the working file name
						filename = newFileName;

						// Keep track of renamed scripture files (need to modify history for any that do not currently exist)
						renamedScriptureFiles.Add(filename);
					}
				};

				HgConvertObject.ConvertFile += (ref string filename, FileStatus status) =>
				{
					// The comparison uses the platform separator, so it matches only names given
					// in the form "gather\name.ssf".
					if (filename.ToLowerInvariant() != Path.Combine("gather", _repoToConvert.Name.ToLowerInvariant() + ".ssf"))
						return;

					var newFileName = Path.Combine("gather", _newRepoName + ".ssf");

					HandleRenamedFileInRev(filename, newFileName, status);

					UpdateProjectMetaData(Path.Combine(_newRepoDirectory, newFileName), _repoToConvert.Name, _newRepoName);

					// Subsequent conversions may need the result of this one (e.g., for changes to the Gather Settings file)
					// so replace filename with the working file name
					filename = newFileName;
				};

				HgConvertObject.ConvertFile += (ref string filename, FileStatus status) =>
				{
					if (filename != "Settings.xml")
						return;

					UpdateProjectMetaData(Path.Combine(_newRepoDirectory, "Settings.xml"), _repoToConvert.Name,
						_newRepoName);
				};
			}

			// Runs for every project, whatever options were chosen, because the terms, denials and
			// progress files always carry the project name.
			HgConvertObject.ConvertFile += (ref string filename, FileStatus status) =>
			{
				string newFileName = null;
				if (_fileRenameMap.TryGetValue(filename.ToLowerInvariant(), out newFileName))
				{
					HandleRenamedFileInRev(filename, newFileName, status);
					if (filename.ToLowerInvariant().StartsWith("progress", StringComparison.Ordinal) &&
						filename.EndsWith(".xml", StringComparison.Ordinal))
					{
						// Progress files store revision ids; these must be remapped to the ids of
						// the rewritten history or they point at commits that no longer exist.
						UpdateRevIdInFile(newFileName);
					}
				}
				else if (filename.ToLowerInvariant() == "projectprogress.xml")
				{
					UpdateRevIdInFile(filename);
				}
			};

			if (normalization != ProjectNormalization.NoConversion)
			{
				_normalization = normalization;
				HgConvertObject.ConvertFile += (ref string filename, FileStatus status) =>
				{
					ProjectFileClassifier file = ProjectFileClassifier.Get(filename, repoToConvert, false);
					// Renamed scripture files are normalized even if the classifier does not see
					// them as project files under their new names.
					if ((!file.IsProjectFile || file.IsBinaryFile) && !renamedScriptureFiles.Contains(filename))
					{
						// not a book or notes, ignore
						return;
					}
					if (!_fileRenameMap.TryGetValue(filename.ToLowerInvariant(), out var repoFileName))
						repoFileName = filename;
					// A renamed comment file is read under its mapped name, since the earlier
					// handler already moved it.
					repoFileName = CommentFileNameMap(filename) ?? repoFileName;
					var repoFileNameFull = Path.Combine(_newRepoDirectory, repoFileName);
					// Deleted files are not on disk in their revision.
					if (!File.Exists(repoFileNameFull)) // if a file is deleted
						return;
					var content = RobustFile.ReadAllText(repoFileNameFull);
					try
					{
						var newContent = content.Normalize(_normalization == ProjectNormalization.NFD ? NormalizationForm.FormD : NormalizationForm.FormC);
						if (newContent != content)
							RobustFile.WriteAllText(repoFileNameFull, newContent);
					}
					catch (ArgumentException e)
					{
						// Don't fail the conversion simply because of a badly formed file.
						Trace.TraceWarning("Error processing " + filename + " ignored: " + e.Message);
					}
					// so later file conversions get the right contents to work with.
					filename = repoFileNameFull;
				};
			}
		}

		/// <summary>
		/// Replaces each 40-digit hex revision id that has a valid 40-character new id; the
		/// all-zero null id and short ids are left as they are.
		/// </summary>
		private void UpdateRevIdInFile(string filename)
		{
			filename = Path.Combine(_newRepoDirectory, filename);
			var fileReader = RobustFile.ReadAllText(filename);
			var sb = new StringBuilder(fileReader);
			var changed = false;
			// Update any refs to the old rev id in the fileid column
			var mappings = HgConvertObject.OldToNewMappings;
			foreach (Match match in idRegex.Matches(fileReader))
			{
				string newId;
				// Removing and inserting at the same index keeps later match offsets right only
				// because old and new ids are both 40 characters long.
				if (mappings.TryGetValue(match.Value, out newId) && newId != null && newId != HgConvert.unknownRev && newId.Length == 40)
				{
					sb.Remove(match.Index, match.Length);
					sb.Insert(match.Index, newId);
					changed = true;
				}
			}
			if (changed)
				RobustFile.WriteAllText(filename, sb.ToString());
		}

		/// <summary>
		/// Renames a file in the working copy of the revision being written: an added file is
		/// renamed through Hg so history follows it, while an existing file is moved over any copy
		/// already under the new name. Any other status is ignored.
		/// </summary>
		private void HandleRenamedFileInRev(string oldFileName, string newFileName, FileStatus status)
		{
			// There should be no renames in legacy projects -- they need to have used their file names from the start or
			// we couldn't convert them to another project.

			switch (status)
			{
				case FileStatus.Added:
					if (File.Exists(Path.Combine(_newRepoDirectory, newFileName)))
					{
						RobustFile.Delete(Path.Combine(_newRepoDirectory, newFileName));
					}
					Paratext.Data.Repository.Hg.Default.Rename(_newRepoDirectory, oldFileName, newFileName);
					break;
				case FileStatus.Normal:
				case FileStatus.Modified:
				case FileStatus.Uncommitted: // the file the old revision brought, not yet known to the new history
					RobustFile.Delete(Path.Combine(_newRepoDirectory, newFileName));
					RobustFile.Move(Path.Combine(_newRepoDirectory, oldFileName), Path.Combine(_newRepoDirectory, newFileName));
					break;
			}
		}

		private static bool IsCommentFile(string filename)
		{
			// && binds tighter than ||, so the ".xml" test applies only to the "Comments_" prefix.
			return
				filename.StartsWith("Notes_", StringComparison.OrdinalIgnoreCase) ||
				filename.StartsWith("Comments_", StringComparison.OrdinalIgnoreCase) &&
					filename.ToLowerInvariant().EndsWith(".xml", StringComparison.Ordinal);
		}

		private string CommentFileNameMap(string filename)
		{
			if (!IsCommentFile(filename))
				return null;

			var prefix = filename.StartsWith("Notes_", StringComparison.OrdinalIgnoreCase) ? "Notes_" : "Comments_";
			// Takes the text between the prefix and a 4-character extension, e.g. "Notes_Bob.xml"
			// -> "Bob".
			var userName = filename.Substring(prefix.Length, filename.Length - 4 - prefix.Length);
			// Returns null when the user is not mapped, so callers keep the original name.
			if (!HgConvertObject.UserMap.ContainsKey(userName))
				return null;
			var newUserName = HgConvertObject.UserMap[userName];
			return prefix + newUserName + ".xml";
		}

		/// <summary>
		/// This function replaces old project name with new project name which usually is found inside
		/// a "<TagName>OldProjectName</TagName>" tag set or just the ProjectName.SFM file name.  You must ensure
		/// that the fileNameFullPath is already in the new directory.
		/// </summary>
		/// <param name="fileNameFullPath"></param>
		/// <param name="oldName"></param>
		/// <param name="newName"></param>
		private static void UpdateProjectMetaData(string fileNameFullPath, string oldName, string newName)
		{
			var fileContent = RobustFile.ReadAllText(fileNameFullPath);
			fileContent = StringUtils.ReplaceInsensitive(fileContent, String.Format(">{0}</", oldName), String.Format(">{0}</", newName));
			fileContent = StringUtils.ReplaceInsensitive(fileContent, String.Format("{0}.SFM", oldName), String.Format("{0}.SFM", newName));
			RobustFile.WriteAllText(fileNameFullPath, fileContent);
		}

		public void Convert()
		{
			// The history rewrite must finish before the new project can be loaded and its
			// settings fixed.
			HgConvertObject.Convert();

			// Now update the metadata so the scripture etc. folder/projects are usable
			var newScrText = new ScrText(_newRepoName, _repoToConvert.User, loadPermissions: true);

			// Set projects to not be converted and use UTF-8 by default if user choose option
			if (_convertToUTF8)
			{
				// 65001 is the UTF-8 code page and matches the book files rewritten in history.
				newScrText.Settings.SetSetting(ProjectSettingsAccess.Setting.Encoding, "65001");
			}
			if (_normalization != ProjectNormalization.NoConversion)
			{
				newScrText.Settings.NormalizationForm = _normalization;
			}

			// Support for remote-only projects (introduced for internal Paratext development) strongly links a license
			// to the session rather than the project, but cloning a project still copies the old (obsolete) license.
			// Get rid of the copied license.  If the new project still lives in the same root directory, this doesn't
			// work, but then re-initialization of the (still functioning) license copied from the cloned project does
			// nothing. Whereas deleting it in the clone results in a clone that needs to contact the Licensing Service
			// for validation.
			newScrText.Settings.RemoveSetting(ProjectSettingsAccess.Setting.HasBeenSentOut.ToString());
			if (newScrText.FileManager.Exists("license.json"))
				newScrText.FileManager.Delete("license.json"); // above setting might not even be needed, but can't hurt.
			// Clean up credentials and authentication for the new repo
			newScrText.Settings.RemoveSetting(ProjectSettingsAccess.Setting.Credentials.ToString());
			newScrText.Settings.RemoveSetting(ProjectSettingsAccess.Setting.LicenseGuid.ToString());
			newScrText.Settings.RemoveSetting(ProjectSettingsAccess.Setting.AuthenticationToken.ToString());
			BiblicalTermsInfo projBiblicalTermsListInfo = newScrText.Settings.BiblicalTermsListInfo;

			if ((projBiblicalTermsListInfo.ListType == BiblicalTermsListType.Project) &&
				(projBiblicalTermsListInfo.ScrTextName == _repoToConvert.Name))
			{
				newScrText.Settings.BiblicalTermsListInfo = new BiblicalTermsInfo(projBiblicalTermsListInfo.FileName, newScrText , BiblicalTermsListType.Project);
			}

			newScrText.Settings.Editable = true;
			// Saves before clearing the GUID, so EnsureHasGuid below works on settings that are
			// already stored.
			newScrText.Save();

			// Remove migrated GUID so that a new GUID will get generated and projects will get a new repository on PT Central or Send/Receive
			newScrText.Settings.Guid = null;
			VersioningManager.EnsureHasGuid(newScrText);

			ScrTextCollection.RefreshScrTexts(true);

			// Merge leftovers copied from the source have no use in the new project.
			var mergeDir = Path.Combine(newScrText.Directory, "merge");
			if (Directory.Exists(mergeDir))
				Directory.Delete(mergeDir, true);
		}

		public void Rollback()
		{
			// Clean up any partially created text and settings
			ErrorUtils.IgnoreErrors("Cleanup on failure of Convert Project", () => Directory.Delete(_newRepoDirectory, true));
			// Ignores errors, so a second attempt can remove what a locked file stopped the first
			// from deleting.
			ErrorUtils.IgnoreErrors("Cleanup on failure of Convert Project", () => Directory.Delete(_newRepoDirectory, true));
			ErrorUtils.IgnoreErrors("Cleanup on failure of Convert Project", () =>
			{
				// This deletes the file from the shared parent projects directory, not from the
				// new project.
				string filename = System.IO.Path.Combine(_paratextProjectDirectory, "Settings.xml");
				RobustFile.Delete(filename);
			});
		}

		/// <summary>
		/// Excludes Legacy Files from Set passed in
		/// </summary>
		/// <param name="collection">Collection of relative filenames to Project of type .../ProjectA/file.cs</param>
		/// <param name="projectToConvert">Project being converted (old project, not re-mapped)</param>
		/// <returns></returns>
		internal static IEnumerable<string> ExcludeLegacyFiles(IEnumerable<string> collection, ScrText projectToConvert)
		{
			// Without a project nothing can be classified, so nothing is excluded.
			if (projectToConvert == null)
			{
				return collection;
			}

			return collection.Where(
				file =>
					!ProjectFileClassifier.Get(file, projectToConvert.Settings, true).IsLegacyFile);
		}
	}
}
