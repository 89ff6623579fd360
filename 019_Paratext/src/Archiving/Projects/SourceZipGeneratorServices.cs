/*
 * Builds a source.zip for a ScrText project by handing Backup.BackupScrText a file filter and a
 * content-override callback, then, when asked, reopens the archive to put in the project's
 * installed fonts. getShouldIncludeFileInSourceZip is the filter, and OverrideFileContents can
 * swap Settings.xml for a rewritten temporary copy. After the backup writes the zip, two update
 * passes run in order: the first adds the font files, and the second renames every .ttf and .otf
 * entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetLoc;
using Paratext.BackupRestore;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using PtxUtils.Progress;
using SIL.Scripture;
using ICSharpCode.SharpZipLib.Zip;

namespace Paratext.Archiving.Projects
{
    /// <summary>
    /// Services to help scripts and others produce source.zip or other parts of a text bundle nicely.
    /// </summary>
    internal static class SourceZipGeneratorServices
    {
        private static readonly HashSet<ProjectFileType> sourceZipWhitelistFileTypes = new HashSet<ProjectFileType>
            { ProjectFileType.MapFile, ProjectFileType.FontFile, ProjectFileType.ListOfChapterVerses, ProjectFileType.StyleFile,
              ProjectFileType.Biblical_Terms_List, ProjectFileType.ProjectSettings };

        private static readonly string[] whiteListedProjectFileExtensions = new[] { ".map", ".ttf" };

        /// <summary>
        /// A file is kept if its type is in the whitelist, if its extension is .map or .ttf in any
        /// case, or if it is a BiblicalTerms file whose path equals the settings' list file name
        /// exactly.
        /// </summary>
        internal static bool getShouldIncludeFileInSourceZip(ProjectFileClassifier fileClassifier)
        {
            return 
            sourceZipWhitelistFileTypes.Contains(fileClassifier.FileType) || 
                (whiteListedProjectFileExtensions.Contains(Path.GetExtension(fileClassifier.FilePath)?.ToLowerInvariant()) || 
                (fileClassifier.FileType == ProjectFileType.BiblicalTerms && fileClassifier.ScrText.Settings.BiblicalTermsListInfo.FileName == fileClassifier.FilePath));
        }

        internal static string getSourceZipComment(string archiveComment)
        {
            return "DBL source.zip for PT Resources: " + archiveComment;
        }

        /// <summary>
        /// Generate source.zip with a single set of functional inputs and effectively no side effects.
        /// </summary>
        internal static string GenerateSourceZip(ScrText scrText, BookSet booksToInclude, string destFile, string archiveComment, bool includeInstalledFont)
        {
            // An existing destFile is returned untouched and is not rebuilt, so a caller must
            // delete it to get a fresh archive.
            if (File.Exists(destFile))
            {
                return destFile;
            }
            using (var progress = Progress.Mgr.StartTask(0, 1, Localizer.Str("TextBundleCreator_12", "source files: backing up")))
            {
                Backup.BackupScrText(scrText, destFile, Path.GetDirectoryName(destFile), booksToInclude,
                    Backup.IncludeFiguresFlags.Figures, getSourceZipComment(archiveComment) ?? "", true, 
                    getShouldIncludeFileInSourceZip, OverrideFileContents);

                if (includeInstalledFont)
                {
                    // The archive written by the backup is reopened here, so this step needs the
                    // backup to have finished writing destFile.
                    var file = new ZipFile(destFile);
                    var fonts = TextBundleCreatorServices.GetProjectInstalledFonts(scrText, throwIfMissing: false);
                    file.BeginUpdate();
                    foreach (var font in fonts)
                    {
                        string fontFile = Path.GetFileName(font);
                        var fontEntry = file.GetEntry(fontFile);
                        // Any entry the backup already wrote under the same file name is deleted
                        // first, so the installed font replaces that copy.
                        if (fontEntry != null)
                        {
                            file.Delete(fontFile);
                        }
                        file.Add(font, fontFile);
                    }
                    // The fonts are committed before the second update begins, so the entry scan
                    // below also sees the fonts just added.
                    file.CommitUpdate();
                    file.BeginUpdate();
                    // ToArray takes a snapshot of the entries before any rename changes the
                    // archive; the match ignores case, so "Font.TTF" becomes "Font.TTF.font".
                    var fontTypesToAddSuffix = file.Cast<ZipEntry>().ToArray()
                        .Where(ze => ze.Name.EndsWith(".ttf", System.StringComparison.InvariantCultureIgnoreCase) ||
                                     ze.Name.EndsWith(".otf", System.StringComparison.InvariantCultureIgnoreCase));
                    foreach (var fontTypeToFix in fontTypesToAddSuffix)
                    {
                        PtxUtils.Zip.ZipUtils.RenameEntry(file,fontTypeToFix, fontTypeToFix.Name + ".font");
                    }
                    file.CommitUpdate();
                    file.Close();
                }
                progress.Incr(1);
                return destFile;
            }
        }

        private static string OverrideFileContents(ScrText scrText, string filePath)
        {
            // Projects whose minimum data version is at or below the left-to-right-marks threshold
            // keep their files as they are.
            if (scrText.Settings.MinParatextDataVersion <= ParatextInfo.MinParatextVersionSupportingLeftToRightMarks)
            {
                return filePath;
            }

            string fileName = Path.GetFileName(filePath);
            // Only a file named exactly "Settings.xml" is rewritten, because the comparison is
            // case-sensitive.
            if (fileName != "Settings.xml")
            {
                return filePath;
            }

            var settings = new ProjectSettings(scrText, throwExceptionOnVersionError: false);
            settings.AllowInvisibleChars = false;
            // Right-to-left projects are lowered to the threshold version, and the rest to the
            // minimum supported version.
            settings.MinParatextDataVersion = scrText.RightToLeft ? ParatextInfo.MinParatextVersionSupportingLeftToRightMarks : ParatextInfo.MinSupportedParatextDataVersion;
            // The temporary path is returned in place of the original, and this method does not
            // delete it.
            string tempSettingsPath = Path.GetTempFileName();
            settings.SaveToPath(tempSettingsPath);

            return tempSettingsPath;
        }
    }
}
