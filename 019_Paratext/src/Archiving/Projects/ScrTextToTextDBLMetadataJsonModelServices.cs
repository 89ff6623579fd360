using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Paratext.Base.Archiving;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.DBLServices;
using Paratext.Data.ProjectProgress;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using SIL.Scripture;

namespace Paratext.Archiving.Projects;

    /// <summary>
    /// Methods for producing json text metadata (dblMetadata.json) from Paratext text data.
    /// </summary>
    /// <remarks>
    /// This class is public for test access, but is not intended to be called from outside of
    /// Paratext.Archiving.Projects.
    /// </remarks>
    public static class ScrTextToTextDBLMetadataJsonModelServices
    {
        /// <summary>
        /// Exports the dbl id to a dblMetadata json root.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The export JSON</returns>
        public static JObject ExportDBLRootAttributes(ProjectSettings settings)
        {
            var metaRoot = DBLMetadataJsonModelServices.CreateDBLRootAttributes(settings.DBLId);

            return metaRoot;
        }

        /// <summary>
        /// Gets the paratext repo change set id.
        /// </summary>
        /// <param name="scrText">The scr text.</param>
        /// <returns>The changeset Id.</returns>
        public static string GetParatextRepoChangeSetId(ScrText scrText)
        {
            var vText = VersioningManager.Get(scrText);
            return Hg.Default.GetId(vText.Repository, null, true, true);
        }

        /// <summary>
        /// Exports the identification system ids to a identificationSystemIds json section.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="repoTipId">The repo tip identifier.</param>
        /// <param name="isResourceOnly">if set to <c>true</c> [is resource only].</param>
        /// <returns>The export</returns>
        public static JObject ExportIdentificationSystemIds(ProjectSettings settings, string repoTipId, bool isResourceOnly)
        {
            var derivedId = new JObject
            {
                { "csetId", repoTipId },
                { "fullName", settings.FullName },
                { "name", settings.Name },
                { "id", settings.Guid.ToString() }
            };

            // Base project id and name are added only for a valid derived translation. Otherwise
            // the keys are absent, not empty.
            if (settings.TranslationInfo.IsValidDerivedTranslation)
            {
                derivedId.Add("baseId", settings.TranslationInfo.BaseProjectGuid.ToString());
                derivedId.Add("baseName", settings.TranslationInfo.BaseProjectName);
            }

            // An empty registry id yields a null ptreg value. The true flag passed with it on line
            // 85 differs from the false used for "paratext".
            var ptregAssignedId = settings.GetSetting(Setting.UserRegistryId, "", true);
            JObject ptregAssignedIdObject = null;
            if (!string.IsNullOrEmpty(ptregAssignedId))
            {
                ptregAssignedIdObject = JsonServices.CreateKeyValue("id", ptregAssignedId, false);
            }

            var metaRoot = DBLMetadataJsonModelServices.CreateIdentificationSystemIds(new[]
            {
                JsonServices.CreateKeyValue("paratext", derivedId, false),
                JsonServices.CreateKeyValue("ptreg", ptregAssignedIdObject, true)
            });

            return metaRoot;
        }

        /// <summary>
        /// Exports the format settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The export</returns>
        public static JObject ExportFormatSettings(ProjectSettings settings)
        {
            var formatSettings = new JObject {
                {"format_versedParagraphs", settings.DBLFormatVersedParagraphs }
            };
            return formatSettings;
        }

        /// <summary>
        /// Placeholder manifest with one zero-size resource and one atom, so the manifest_resources
        /// section has the shape of a real one without reading any staged files.
        /// </summary>
        internal static JObject CreateManifestResourcesDummy()
        {
            return new JObject { {
                "manifest_resources", new JArray {
                    new JObject {
                        { "type", "resource" },
                        { "uri", "dummy" },
                        { "size", 0 },
                        { "mimeType", "dummy/type" },
                        { "atoms", new JArray { new JObject { { "id", "dummy" }, { "size", 0 } } } }
                    }
                }
            } };
        }

        /// <summary>
        /// Builds manifest_resources from the staged files. Canon books come first, grouped by
        /// canon and sorted by book code, then every staged file whose checksum no canon entry
        /// used. Each entry's order number is the file's index in the URI-sorted staged list, so
        /// the numbers stay tied to the staged order whatever order entries are added in.
        /// </summary>
        internal static JObject ExportToManifestResources(BundleCreator textBundleCreator, 
            CanonsData canonsData, bool includeAtoms,
            Func<string, int, string> calculateMd5 = null, Func<string, long> calculateFileSize = null)
        {
            // With no size function supplied, sizes are read from disk, so every staged path must
            // exist at this point.
            if (calculateFileSize == null)
            {
                calculateFileSize = path => new System.IO.FileInfo(path).Length;
            }

            // Sorting by manifest URI makes the index order stable between runs. A ".usx" file's
            // URI is computed with the "_USX_" alternate path, so usx files sort by their place in
            // the bundle rather than by their staging path.
            var stagedManifestResourceFiles = textBundleCreator.StagedManifestResourceFiles
                .OrderBy(f => BundleCreatorServices.GetManifestResourceUri(textBundleCreator, f,
                    (System.IO.Path.GetExtension(f)?.ToLowerInvariant() == ".usx") ? "_USX_" : null)
                ).ToList();

            // Only regard .usx files for usx bundles, since other files might have the same book name
            var bookNamesToFileNames = new Dictionary<string, string>();
            foreach (var f in stagedManifestResourceFiles)
            {
                if (System.IO.Path.GetExtension(f)?.ToLowerInvariant() == ".usx")
                {
                    var bn = System.IO.Path.GetFileNameWithoutExtension(f);

                    if (bn != null)
                    {
                        // Keyed by the bare file name. If two usx files share a name, the later
                        // one in sorted order wins.
                        bookNamesToFileNames[bn] = f;
                    }
                }
            }

            var manifestResources = new List<IManifestResource>();
            var checksums = Archiver.GatherFileChecksums(stagedManifestResourceFiles, calculateMd5);
            var checksumsAdded = new HashSet<string>();
            // Passing an empty map when atoms are off means no resource gets atom checksums, while
            // the file checksums are still gathered.
            var atomPathsToChecksums = includeAtoms ? checksums.AtomPathsToChecksums : new Dictionary<Archiver.AtomPath,string>();
            manifestResources.AddRange(textBundleCreator.UnchangedManifestResources);

            foreach (CustomCanon canon in canonsData.Canons)
            {
                foreach (var orderedBookCode in canon.Books.OrderBy(b=>b))
                {
                    var bookName = BundleUsxGenerator.GetBookName(canon, orderedBookCode);

                    // Canon books with no staged usx file are left out of the canon pass.
                    if (!bookNamesToFileNames.TryGetValue(bookName, out var fileName))
                    {
                        continue;
                    }

                    var orderNumber = stagedManifestResourceFiles.IndexOf(fileName);
                    var pathFromDBLToUsxFiles = BundleUsxGenerator.GetUsxRelativeFolder(canon);

                    var manifestResource = BundleCreatorServices.CreateManifestResource(
                        fileName, pathFromDBLToUsxFiles, (fn, altPath) => BundleCreatorServices.GetManifestResourceUri(textBundleCreator, fn, altPath), checksums.FilePathsToChecksums,
                        atomPathsToChecksums, calculateFileSize, orderNumber);                        

                    manifestResources.Add(manifestResource);
                    // Checksums, not paths, are recorded. Any other staged file with the same
                    // content is then left out of the second pass, so identical content is listed
                    // only once.
                    checksumsAdded.Add(checksums.FilePathsToChecksums[fileName]);
                }
            }

            // Dictionary lookup: a staged file missing from the checksum map throws rather than
            // being skipped.
            foreach (var f in stagedManifestResourceFiles.Where(f => !checksumsAdded.Contains(checksums.FilePathsToChecksums[f])))
            {
                // No associated usx file, or a existing non-usx file was skipped as a duplicate due to having the same checkum
                var orderNumber = stagedManifestResourceFiles.IndexOf(f);

                // Passing a null relative folder gives these files the default URI, since they
                // belong to no canon.
                var manifestResource = BundleCreatorServices.CreateManifestResource(f, null, (fn, altPath) => BundleCreatorServices.GetManifestResourceUri(textBundleCreator, fn, altPath), checksums.FilePathsToChecksums,
                    atomPathsToChecksums, calculateFileSize, orderNumber);

                manifestResources.Add(manifestResource);
            }

            return DBLMetadataJsonModelServices.ExportManifestResources(manifestResources);
        }

        /// <summary>
        /// Exports project settings to a fully populated dblMetadata.json.
        /// The manifest_resources section is supplied by the caller.
        /// </summary>
        /// <param name="scrText">The scr text.</param>
        /// <param name="isResourceOnly">if set to <c>true</c> [is resource only].</param>
        /// <param name="repoTipId">The repo tip identifier.</param>
        /// <param name="projectProgressInfo">The project progress information.</param>
        /// <param name="bundleCreator">The bundle creator.</param>
        /// <param name="exportToManifestResources">A caller-supplied method to provide the JSON for manifest_resources</param>
        /// <returns>The json model for a run</returns>
        public static JObject ExportToJsonModel(ScrText scrText, bool isResourceOnly,
            string repoTipId, ProjectProgressInfo projectProgressInfo,
            BundleCreator bundleCreator,
            Func<JObject> exportToManifestResources)
        {
            var settings = scrText.Settings;

            // Each MergeReplace overwrites keys already present, so for shared keys the later
            // section wins. Manifest resources go in after books, and progress and archived date
            // come last.
            var dblMetadataSkeleton = new JObject();

            JsonServices.MergeReplace(dblMetadataSkeleton, ExportDBLRootAttributes(settings));
            JsonServices.MergeReplace(dblMetadataSkeleton, ExportIdentificationSystemIds(settings, repoTipId, isResourceOnly));

            JsonServices.MergeReplace(dblMetadataSkeleton, ScrTextToDBLMetadataJsonModelServices.ExportTypeSettings(settings, isResourceOnly));
            JsonServices.MergeReplace(dblMetadataSkeleton, ScrTextToDBLMetadataJsonModelServices.ExportLanguageSettings(scrText));
            JsonServices.MergeReplace(dblMetadataSkeleton, ExportFormatSettings(scrText.Settings));
            
            // Book names cover the union of publication and source books, so a book used only as
            // source is still named.
            var includedBookNames = GetIncludedCanonicalBookNames(scrText, BookSetUtils.Union(bundleCreator.BooksToIncludeInPublications, bundleCreator.BooksToIncludeInSource));
            JsonServices.MergeReplace(dblMetadataSkeleton, DBLMetadataJsonModelServices.ExportBooksToNames(includedBookNames));

            JsonServices.MergeReplace(dblMetadataSkeleton, exportToManifestResources.Invoke());
            JsonServices.MergeReplace(dblMetadataSkeleton, DBLMetadataJsonModelServices.ExportSource(bundleCreator, true));
            JsonServices.MergeReplace(dblMetadataSkeleton, DBLMetadataJsonModelServices.ExportPublications(bundleCreator.Publications));
            JsonServices.MergeReplace(dblMetadataSkeleton, ScrTextToDBLMetadataJsonModelServices.ExportProgress(projectProgressInfo));
            JsonServices.MergeReplace(dblMetadataSkeleton, ScrTextToDBLMetadataJsonModelServices.ExportArchivedDate(settings));

            return dblMetadataSkeleton;
        }

        /// <summary>
        /// Gets the included canonical book names.  This is exposed for testing, and not expected
        /// to need to be called outside of this class.
        /// </summary>
        /// <param name="scrText">The scr text.</param>
        /// <param name="booksToInclude">The books to include.</param>
        /// <returns>The book names</returns>
        public static IDictionary<string, BookNameInfo> GetIncludedCanonicalBookNames(ScrText scrText, BookSet booksToInclude)
        {
            // Book names are refreshed from the book text first, so the exported names match
            // current content and not stale settings.
            scrText.BookNames.UpdateRefSettingsFromBookText(false, false);

            var bkNms = scrText.BookNames;
            return ScrTextToDBLMetadataJsonModelServices.GetIncludedCanonicalBookNames(booksToInclude, bkNms);
        }
    }
