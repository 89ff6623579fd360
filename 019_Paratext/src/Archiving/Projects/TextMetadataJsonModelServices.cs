using System;
using Newtonsoft.Json.Linq;
using Paratext.Base.Archiving;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using SmartFormat;

namespace Paratext.Archiving.Projects;

    /// <summary>
    /// Methods to compile dblMetadata.json components into a complete metadata json file (serialize to JSON).
    /// </summary>
    internal class TextMetadataJsonModelServices
    {
        internal static JObject ExportFormSuppliedSettings(string archiveStatusComments)
        {
            // Leading and trailing whitespace is trimmed. A null comment stays null instead of
            // throwing.
            return DBLMetadataJsonModelServices.CreateArchivistComments(archiveStatusComments?.Trim());
        }

        /// <summary>
        /// Export dblMetadata.json sources separately and apply merges and substitutions.
        /// </summary>
        /// <param name="bundleCreator">The bundle creator.</param>
        /// <param name="smart">The smart substitution checker.</param>
        /// <param name="scrText">The scr text.</param>
        /// <param name="ptregProjectMetadata">Newtonsoft.Json metadata converted from registry.paratext.org/api8/projects/{guid} json</param>
        /// <param name="ptregProgressMetadata">Newtonsoft.Json metadata converted from https://registry.paratext.org/api8/projects/{guid}/progress json</param>
        /// <param name="revision">The revision.</param>
        /// <param name="repoTipId">The repo tip identifier.</param>
        /// <param name="bundleProducer">The bundle producer.</param>
        /// <param name="rightsHolders">The rights holders.</param>
        /// <param name="projectProgressInfo">The project progress info.</param>
        /// <param name="dateArchived">The date archived.</param>
        /// <param name="dateUpdated">The date updated.</param>
        /// <param name="archivistName">Name of the archivist.</param>
        /// <param name="archiveStatusComments">The archive status comments.</param>
        /// <param name="minimumSelectedStage">The minimum selected stage.</param>
        /// <param name="includePeripherals">if set to <c>true</c> [include peripherals].</param>
        /// <param name="exportToManifestResources">A caller-supplied method to provide the JSON for manifest_resources</param>
        /// <param name="favorPtregMetadata">True to use registry.paratext.org metadata instead of internal metadata when conflicts arise</param>
        /// <returns>A complete dblMetadata.json Newtonsoft.Json file</returns>
        public static JObject ExportAndMergeSources(BundleCreator bundleCreator, SmartFormatter smart,
            ScrText scrText, JObject ptregProjectMetadata, JObject ptregProgressMetadata,
            int revision, string repoTipId, string bundleProducer,
            JObject rightsHolders, ProjectProgressInfo projectProgressInfo,
            string dateArchived, string dateUpdated, string archivistName, string archiveStatusComments,
            int minimumSelectedStage, bool includePeripherals, Func<JObject> exportToManifestResources,
            bool favorPtregMetadata = true)
        {
            // Only the "paratextZipResource" entry type counts as resource-only; every other type
            // is exported as a text.
            bool isResourceOnly = bundleCreator.EntryType == "paratextZipResource";

            // Registry project and progress data get their substitutions applied separately here,
            // before the final merge, so they enter it with values already filled in.
            var ptregMetadataWithSubstitutions = MetadataTemplateServices
                .ApplyRegistryReplacementTemplates(smart,
                new[] {
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(ptregProjectMetadata, "registry.paratext.org/api8/projects"),
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(ptregProgressMetadata, "registry.paratext.org/api8/projects/{guid}/progress")
                });

            var palasoMetadataWithSubstitutions = DBLMetadataJsonModelServices
                .MergeSourcesAndApplyUpdates(smart,
                new[] {
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(
                        ScrTextToDBLMetadataJsonModelServices.ExportPtregMetadataSubstitutions(scrText), "scrtext")
                });

            var typeSignature = DBLMetadataJsonModelServices.CreateTypeSignature(bundleCreator.EntryType, smart);

            // Sources are merged in list order and later ones take priority: defaults first, then
            // project data, type signature, run-time values, the two metadata sources, and rights
            // holders last. The type signature follows the project data because its conditionals
            // read values those sources set.
            var complete = DBLMetadataJsonModelServices
                .MergeSourcesAndApplyUpdates(smart,
                new[] {
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(DBLMetadataJsonModelServices.ExportDefaults(typeSignature, smart), null), // Always include defaults
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(ScrTextToTextDBLMetadataJsonModelServices.ExportToJsonModel(scrText, isResourceOnly, repoTipId, projectProgressInfo, bundleCreator, exportToManifestResources), "scrtext"),
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(typeSignature, null), // Always include type info - has conditionals that look up stuff set by other sources
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(DBLMetadataJsonModelServices.CreateRunTimeSettingsJsonModel( // Explicitly passed in
                        dateArchived, dateUpdated, revision, bundleProducer, archivistName, ExportFormSuppliedSettings(archiveStatusComments)), "runTimeSettings"),

                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(favorPtregMetadata ?
                        palasoMetadataWithSubstitutions :
                        ptregMetadataWithSubstitutions, null),
                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(favorPtregMetadata ?
                        ptregMetadataWithSubstitutions :
                        palasoMetadataWithSubstitutions, null),

                    new MetadataTemplateServices.MetadataSourceAndReplacementTemplate(rightsHolders, null)
                });

            return complete;
        }
    }
