namespace Paratext.BackupRestore
{
	using System;
	using System.Linq;
	using Paratext.Data;

	/// <summary>Represents a single project or data file stored in a PTX, along with
	/// information to sync/reconcile it with the same file in a destination project.
	/// </summary>
	public class RestoreFileInfo : IComparable<RestoreFileInfo>
	{
		#region Public member data

		/// <summary>
		/// This is populated with the source file information (e.g. used to find info for the Settings.xml file in the PTX as a zip member directory entry)
		/// </summary>
		public RestoreZipMember SourceFile;
		/// <summary>
		/// This is the destination project's matching file.
		/// </summary>
		public RestoreZipMember DestinationFile;
		public bool RestoreThisFile;
		public string ToolTipInfo = "";

		#endregion

		#region Properties

		public bool IsNormallyRestored
		{
			get
			{
				var restoreState = ComparisonResult;
				// Only a missing destination, a newer source or a higher source version is
				// restored by default; an older, lower or identical source is left alone.
				return (restoreState == PtwFileComparisonStates.DestinationFileNotFound ||
					restoreState == PtwFileComparisonStates.SourceFileIsNewer ||
					restoreState == PtwFileComparisonStates.SourceFileIsHigherVersion);
			}
		}

		/// <summary>
		/// Determines if the associated PTX file should be restored (in whole or in part if
		/// it is a single project out of a batch restore),
		/// taking into account the existing state of the project files.
		/// </summary>
		public PtwFileComparisonStates ComparisonResult
		{
			get
			{
				if (SourceFile == null)
					return PtwFileComparisonStates.SourceFileNotFound;
				if (DestinationFile == null || DestinationFile.Data == null)
					return PtwFileComparisonStates.DestinationFileNotFound;
				// Equal checksums end the comparison here, before version or time, so copies that
				// match in content count as identical even when their versions or times differ.
				if (SourceFile.CRC == DestinationFile.CRC) // files don't get changed without a CRC change
					return PtwFileComparisonStates.FilesAreIdentical;

				// Special cased for Paratext 7.x restore or whenever version numbers are available
				// (currently they are only available from settings.xml files in .ptx zip files
				// and the .ssf of the project being restored TO).
				if (SourceFile.FileVersion != null && DestinationFile.FileVersion != null)
				{
					// Versions are compared only when both sides have one; if either side lacks a
					// version, the decision falls through to modification time.
					int versionCompare = SourceFile.FileVersion.CompareTo(DestinationFile.FileVersion);
					if (versionCompare == 0)
						return PtwFileComparisonStates.SourceFileIsSameVersion;
					if (versionCompare > 0)
						return PtwFileComparisonStates.SourceFileIsHigherVersion;
					return PtwFileComparisonStates.SourceFileIsLowerVersion;
				}

				// if we don't have version numbers use modification time comparisons
				// as the secondary choice when any non-release version is not available.
				// Naively identical files get identical decisions, but
				// only when file version numbers are missing.
				if (SourceFile.ModificationDateTime > DestinationFile.ModificationDateTime)
				{
					return PtwFileComparisonStates.SourceFileIsNewer;
				}
				else if (SourceFile.ModificationDateTime < DestinationFile.ModificationDateTime)
				{
					return PtwFileComparisonStates.DestinationFileIsNewer;
				}
				else
				{
					// Equal modification times with differing checksums fall back to
					// SourceFileNotFound, which IsNormallyRestored does not count, so such a file
					// is left unrestored by default.
					return PtwFileComparisonStates.SourceFileNotFound; // this is a VERY RARE condition
																	   // caused by large numbers of copies
																	   // of identical backups from the same source
																	   // without using version number assignment (2005, Dec PT6 versions).
																	   // Do nothing because bases are unchanged.
				}
			}
		}

		#endregion Properties

		#region Methods

		public void RestoreFile(bool keepOriginalFilePath)
		{
			// The source data has to be loaded from the zip before the copy reads it through its
			// classifier.
			SourceFile.EnsureDataLoadedFromZip();
			DestinationFile.Classifier.CopyFile(SourceFile.Classifier, keepOriginalFilePath);
		}

		public override string ToString()
		{
			string info = SourceFile.ToString();
			if (DestinationFile != null)
			{
				// DestinationFile is already known to be non-null here, so the result is appended
				// only when a destination exists.
				info += "|||" + DestinationFile?.ToString();
				info += " " + ComparisonResult.ToString();
			}

			if (RestoreThisFile)
				info += " <+>";
			else
				info += " <->";

			return info;
		}

		/// <summary>
		/// For sorting in a list
		/// </summary>
		/// <param name="other">other RestoreFileInfo to compare</param>
		/// <returns>less than, equal to or greater than 0</returns>
		public int CompareTo(RestoreFileInfo other)
		{
			// Identical files sort after all others; within each group, files are ordered by the
			// source file's Rank, then by FileTitle using ordinal comparison.
			bool ThisIdentical = (ComparisonResult == PtwFileComparisonStates.FilesAreIdentical);
			bool OtherIdentical = (other.ComparisonResult == PtwFileComparisonStates.FilesAreIdentical);

			// propagate 'identical' bottom of list if only one of these two.
			if (ThisIdentical && (!OtherIdentical))
				return 1;
			else if (OtherIdentical && (!ThisIdentical))
				return -1;
			else
			{
				// SourceFile is dereferenced on both sides, so sorting needs a source file on
				// every entry.
				int compare = SourceFile.Rank.CompareTo(other.SourceFile.Rank);
				if (compare == 0)
					compare = String.Compare(SourceFile.FileTitle, other.SourceFile.FileTitle, StringComparison.Ordinal);
				return compare;
			}
		}

		#endregion Methods
	}
}
