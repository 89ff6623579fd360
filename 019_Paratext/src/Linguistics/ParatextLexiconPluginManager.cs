/*
 * Finds lexicon plugins through MEF the first time they are needed, and fills the inherited plugin
 * maps and info lists for two contract versions. InitializeWrapper checks a volatile flag and
 * calls Initialize. Initialize runs the search under an indefinite progress task. It hooks an
 * assembly resolver and builds one catalog from this assembly, the LexiconPlugins folder with its
 * immediate subfolders, and the FieldWorks code path. Then, under a lock, it reads each export's
 * ID, DisplayName and Version metadata. Exports whose version matches the contract assembly are
 * cast directly and the rest are wrapped. On application exit the resolver is removed and the V1
 * plugins are disposed.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using System.IO;

namespace Paratext.Linguistics
{
    /// <summary>
    /// Represents the MEFed Lexical module controller.
    /// </summary>
    public class ParatextLexiconPluginManager : LexiconPluginManager
    {
        #region Member Variables
        /// <summary>
        /// Two threads can both pass the unlocked flag check in InitializeWrapper; this lock makes
        /// sure only one of them composes the catalogs and writes the maps.
        /// </summary>
        private object syncObject = new object();
        /// <summary>
        /// Read without the lock in InitializeWrapper, so it is volatile. It is set only at the end
        /// of Initialize, after the progress task has returned.
        /// </summary>
        private volatile bool _initialized;
        /// <summary>
        /// The file mask used for every plugin catalog. Only assemblies whose names end in
        /// LexiconPlugin.dll are scanned, such as FwLinguisticsLexiconPlugin.dll.
        /// </summary>
        private const string PluginFilePattern = "*LexiconPlugin.dll";
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ParatextLexiconPluginManager()
        {
        }

        /// <summary>Call this in a way that lets us lazy-load the initialization.</summary>
        protected override void InitializeWrapper()
        {
            // Fast path that skips the lock once plugins are loaded. The lock inside Initialize
            // checks the flag again.
            if (_initialized)
            {
                return;
            }

            Initialize();
        }

        /// <summary>Finds and loads the lexicon plugins.</summary>
        protected void Initialize()
        {
            // this can be a bit slow because the Lexicon plugin locations have not been cached
            ProgressUtils.Execute(
                @"Initializing Lexicon Plugins",
                CancelModes.None,
                new ThreadStart(() =>
                {
                    // The using block ends the indefinite progress task when discovery finishes,
                    // including when it ends with an exception.
                    using (Progress.Mgr.StartIndefiniteTask(Localizer.Str("ParatextLexiconPluginManager_1", "Searching")))
                    {
                        // Hooked before any catalog loads plugin assemblies, so their dependencies
                        // can be looked up next to this assembly. Application_ApplicationExit
                        // removes it again.
                        AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                        var aggregateCatalog = new AggregateCatalog();
                        // Also picks up plugins compiled into this assembly itself.
                        aggregateCatalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
                        string extensionsFolder = Path.Combine(ParatextInfo.BaseFolder, "LexiconPlugins");

                        // This looks for directory catalogs in the extensions directory.
                        if (Directory.Exists(extensionsFolder))
                        {
                            // A DirectoryCatalog reads only the files in its own folder, so the
                            // loop adds one catalog per immediate subfolder. Deeper folders are
                            // not searched.
                            aggregateCatalog.Catalogs.Add(new DirectoryCatalog(extensionsFolder, PluginFilePattern));
                            foreach (var directory in Directory.GetDirectories(extensionsFolder))
                            {
                                aggregateCatalog.Catalogs.Add(new DirectoryCatalog(directory, PluginFilePattern));
                            }
                        }

                        string fieldworksFolder = FieldWorks.CodePath;
                        // FwLinguistics is in the FW installation (FieldWorks.CodePath), but not the
                        // Paratext installation (BaseFolder/LexiconPlugins). So we only allow FwLinguisticsLexiconPlugin
                        // to be in the FieldWorks.CodePath folder, not extensionsFolder.
                        if (!String.IsNullOrEmpty(fieldworksFolder))
                        {
                            aggregateCatalog.Catalogs.Add(
                                new DirectoryCatalog(fieldworksFolder, PluginFilePattern));
                        }
                        try
                        {
                            lock (syncObject)
                            {
                                // A thread that waited on the lock finds the flag already set and
                                // leaves without composing again. This return exits only the
                                // lambda.
                                if (_initialized)
                                {
                                    return;
                                }

                                var compositionContainer = new CompositionContainer(aggregateCatalog);
                                // ZeroOrMore means that when nothing matches, the result is an
                                // empty sequence instead of an error.
                                foreach (var export in compositionContainer.GetExports(
                                    new ImportDefinition(ed => true, "LexiconPlugin", ImportCardinality.ZeroOrMore, false, false)))
                                {
                                    var id = GetExportedValue(export.Metadata["ID"]);
                                    var displayName = GetExportedValue(export.Metadata["DisplayName"]);
                                    // A duplicate ID replaces the earlier plugin in the map, while
                                    // the info entry is still added.
                                    lexiconPlugins[id] = GetLexiconPlugin(export);
                                    lexiconPluginInfos.Add(new LexiconPluginInfo(id, displayName));
                                }

                                // V2 plugins go through the same steps into their own map and info
                                // list, separate from the V1 set.
                                foreach (var export in compositionContainer.GetExports(
                                    new ImportDefinition(ed => true, "LexiconPluginV2", ImportCardinality.ZeroOrMore, false, false)))
                                {
                                    var id = GetExportedValue(export.Metadata["ID"]);
                                    var displayName = GetExportedValue(export.Metadata["DisplayName"]);
                                    lexiconPluginsV2[id] = GetLexiconPluginV2(export);
                                    lexiconPluginInfosV2.Add(new LexiconPluginInfo(id, displayName));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure while composing, reading metadata or checking versions
                            // is thrown as a LoadLexicalPluginException that wraps the cause.
                            throw new LoadLexicalPluginException(e);
                        }
                    }
                })
            );

            // The flag is raised last, so the fast path in InitializeWrapper starts skipping only
            // after discovery and this exit hook are in place.
            Application.ApplicationExit += Application_ApplicationExit;
            _initialized = true;
        }

        private static Assembly CurrentDomain_AssemblyResolve(Object sender,
            ResolveEventArgs args)
        {
            Assembly requestingAssembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.FullName == args.Name);
            if (requestingAssembly == null)
            {
                // Somebody external is asking for a particular assembly!
                string requestingAssemblyName = args.Name.Split(',')[0];
                // Names ending in .resources or .xmlserializers, in any letter case, return null
                // so the runtime goes on with its own resolution.
                if (requestingAssemblyName.EndsWith(".resources", StringComparison.OrdinalIgnoreCase) ||
                    requestingAssemblyName.EndsWith(".xmlserializers", StringComparison.OrdinalIgnoreCase))
                {
                    // Don't bother with *.resources files, since the resx files are no longer there
                    // Also, don't bother with *.xmlserializers, since we compile our code using the XML serializer generator
                    return null;
                }
                string assemblyLocation = Assembly.GetExecutingAssembly().Location;
                string requestingAssemblyFile = Path.GetDirectoryName(assemblyLocation);
                requestingAssemblyFile = Path.Combine(requestingAssemblyFile,
                    requestingAssemblyName) + ".dll";
                requestingAssembly = ErrorUtils.IgnoreErrors("Can attempt to load unknown plugin DLLs",
                    () => Assembly.LoadFile(requestingAssemblyFile));
            }
            return requestingAssembly;
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            // This is meant to clean up COM stuff.  It may not be necessary now.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            // Only the V1 map is walked here, and null entries are skipped.
            foreach (var plugin in lexiconPlugins.Values.Where(plugin => plugin != null))
            {
                plugin.Dispose();
            }
        }

        private static LexiconPlugin GetLexiconPlugin(Export lexiconPluginExport)
        {
            try
            {
                var version = GetExportedValue(lexiconPluginExport.Metadata["Version"]);
                var valueVersion = typeof(LexiconPlugin).Assembly.GetName().Version.ToString();
                if (version.Equals(valueVersion))
                {
                    return (LexiconPlugin)(lexiconPluginExport.Value);
                }
            }
            catch (Exception e)
            {
                throw new LoadLexicalPluginException(e);
            }

            // Value is read here outside the try, so failures while creating the plugin propagate
            // without the LoadLexicalPluginException wrapper.
            return PtxUtils.IncompatibleContractWrapper.WrapObject<LexiconPlugin>(
                                                lexiconPluginExport.Value);
        }

        /// <summary>
        /// Same as GetLexiconPlugin, but compares against the LexiconPluginV2 contract assembly and
        /// casts or wraps to that type.
        /// </summary>
        private static LexiconPluginV2 GetLexiconPluginV2(Export lexiconPluginExport)
        {
            try
            {
                var version = GetExportedValue(lexiconPluginExport.Metadata["Version"]);
                var valueVersion = typeof(LexiconPluginV2).Assembly.GetName().Version.ToString();
                if (version.Equals(valueVersion))
                {
                    return (LexiconPluginV2)(lexiconPluginExport.Value);
                }
            }
            catch (Exception e)
            {
                throw new LoadLexicalPluginException(e);
            }

            return PtxUtils.IncompatibleContractWrapper.WrapObject<LexiconPluginV2>(
                                                lexiconPluginExport.Value);
        }

        /// <summary>
        /// A string is returned as is, and a non-empty string array gives its first element, so
        /// ["A", "B"] yields "A". Null, an empty array or any other type throws ArgumentException.
        /// </summary>
        static private string GetExportedValue(object metadata)
        {
            var str = metadata as string;
            if (str != null)
            {
                return str;
            }

            var strs = metadata as string[];
            if (strs != null && strs.Length > 0)
            {
                return strs[0];
            }

            throw new ArgumentException(String.Format("Unexpected metadata value for LexiconPlugin: {0}", metadata));
        }
    }
}
