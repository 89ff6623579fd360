/*
 * Builds zip archives with SharpZipLib from a list of files, naming each entry by its path minus a
 * chosen prefix. Callers first register files and ignore-prefixes, then call ZipFiles. ZipFiles
 * drops missing or excluded files, strips the root and the longest matching prefix from each name,
 * and passes two parallel lists to ZipAndRenameFiles. That method writes every entry in one update
 * batch and reports progress. The two static helpers do the whole sequence in one call.
 */
using PtxUtils;
using PtxUtils.Progress;
using ICSharpCode.SharpZipLib.Zip;
using Paratext.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Paratext.Base
{
    public class Zip
    {
        /// <summary>
        /// Prefixes are kept in entry-name form (no root, forward slashes), so they compare
        /// directly with converted file paths; duplicates are skipped on add.
        /// </summary>
        readonly List<string> pathToIgnore = new List<string>();
        /// <summary>
        /// Kept in insertion order; the same file added twice is not filtered out here.
        /// </summary>
        readonly List<string> filesToBeZipped = new List<string>();
        public void AddFilesToBeZipped(List<string> files)
        {
            filesToBeZipped.AddRange(files);
        }

        /// <summary>
        ///     Path to ignore should include a valid path root, e.g. "C:\"
        /// </summary>
        /// <param name="path"></param>
        public void AddPathToIgnore(string path)
        {
            // Converted the same way as file paths in ZipFiles, e.g. "C:\Data\Proj\" becomes
            // "Data/Proj/".
            path = ConvertFSPathToInternalZipPath(path);

            if (pathToIgnore.Contains(path))
                return;

            pathToIgnore.Add(path);
        }

        private static string ConvertFSPathToInternalZipPath(string path)
        {
            // For a relative path the root is empty, so only the separators are replaced.
            var pathRoot = Path.GetPathRoot(path);
            path = path.Substring(pathRoot.Length);
            return path.Replace(Path.DirectorySeparatorChar, '/');
        }

        public void ZipFiles(string zipFilePath)
        {
            ZipFiles(zipFilePath, new List<string>(), new List<string>());
        }

        public int ZipFiles(string zipFilePath, List<string> filesToExclude, List<string> foldersToExclude)
        {
            List<string> LocalFilenames = new List<string>();
            List<string> ZipFilenames = new List<string>();

            foreach (string file in filesToBeZipped)
            {
                // Both exclusion lists match by exact string; the folder test uses the value
                // FileUtils.GetFolderName returns for the file.
                if (File.Exists(file) && !filesToExclude.Contains(file) && !foldersToExclude.Contains(FileUtils.GetFolderName(file)))
                {
                    LocalFilenames.Add(file);

                    string zippedFileName = ConvertFSPathToInternalZipPath(file);
                    int lengthToTrim = 0;
                    // Figure out what part of the path to exclude from the zip filename.
                    // Don't just use the longest path to ignore, because that might contain extra
                    // characters that were there by chance and actually indicate an extra part of
                    // the path, such as "abc" in "/srv/abc/data/paratext_abc".
                    // To be safe, find the longest path to ignore that's a starting substring of
                    // the current file, and use that as the ignorable path.
                    foreach (string s in pathToIgnore)
                    {
                        if (zippedFileName.StartsWith(s, StringComparison.OrdinalIgnoreCase) && s.Length > lengthToTrim)
                        {
                            lengthToTrim = s.Length;
                        }
                    }
                    // Example: with prefixes "srv/abc/" and "srv/abc/data/", file
                    // "srv/abc/data/x.sfm" trims 13 characters and becomes "x.sfm"; with no
                    // matching prefix nothing is trimmed.
                    zippedFileName = zippedFileName.Substring(lengthToTrim);

                    ZipFilenames.Add(zippedFileName);
                }
            }

            return ZipAndRenameFiles(zipFilePath, LocalFilenames, ZipFilenames);
        }


        /// <summary>
        /// The two lists are paired by index; the assert only reports a mismatch and does not stop
        /// the call. Returns 0 without touching the archive if progress is already cancelled,
        /// otherwise the number of files requested.
        /// </summary>
        public int ZipAndRenameFiles(string zipFilePath, List<string> localFilenames, List<string> zipFilenames)
        {
            int actualCount = 0;
            int intendedCount = localFilenames.Count;
            System.Diagnostics.Trace.Assert(intendedCount == zipFilenames.Count, "LocalFilenames and ZipFilenames must have the same number of elements.");

            if (Progress.Mgr.Cancelled)
                return 0;

            using (var zipFile = ZipFile.Create(zipFilePath))
            {
                using (var progress = Progress.Mgr.StartTask(0, 100, null))
                {
                    zipFile.BeginUpdate();

                    for (int j = 0; j < intendedCount; j++)
                    {
                        try
                        {
                            zipFile.Add(localFilenames[j], zipFilenames[j]);
                            // Integer percentage, e.g. three files give 33, 66, 100; with no files
                            // the loop never runs, so there is no division by zero.
                            progress.Value = ++actualCount * 100 / intendedCount;
                        }
                        catch (Exception ex)
                        {
                            ErrorUtils.LogException(ex);
                            ErrorUtils.LogParameters(new object[]
                            {
                                "localFilenames[j]", localFilenames[j],
                                "zipFilenames[j]", zipFilenames[j]
                            });
                            // Rethrowing skips CommitUpdate, so the pending batch is never
                            // committed.
                            throw;
                        }
                    }

                    // All entries are written in this single commit rather than one by one.
                    zipFile.CommitUpdate();
                    return intendedCount;
                }
            }
        }

        public static string MakeRandomlyNamedZipArchive(List<string> files, string pathToIgnore)
        {
            // The archive goes to the temp folder under a random name; the caller gets the path
            // and is responsible for the file.
            string zipPathName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            Zip zip = new Zip();
            // The trailing separator makes the stripped prefix include the slash, so "C:\Proj"
            // yields entries like "a.txt" rather than "/a.txt".
            if (!pathToIgnore.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                pathToIgnore = pathToIgnore + Path.DirectorySeparatorChar;
            zip.AddPathToIgnore(pathToIgnore);
            zip.AddFilesToBeZipped(files);
            zip.ZipFiles(zipPathName);

            return zipPathName;
        }

        public static void ZipFolder(string directoryToZip, string outputZipName, bool recursive = false)
        {
            // Files are listed with full paths, including subfolders only when recursive is true.
            List<string> fileNames = FileUtils.GetFilesInFolder(directoryToZip, "*.*", recursive).Select(x => x.FullName).ToList();
            Zip zip = new Zip();

            zip.AddFilesToBeZipped(fileNames);
            zip.AddPathToIgnore(directoryToZip);
            zip.ZipFiles(outputZipName);
        }
    }
}
