using Paratext.Data;
using Paratext.Data.Plugins;
using Paratext.PluginInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using static NetLoc.Localizer;

namespace Paratext.Base.Plugins
{
	/// <summary>
	/// This should be a base for plugin types.
	/// </summary>
	public abstract class PluginManagerBase
	{
		public const string commonPluginDataFolderName = "_pluginData";

		public abstract string PluginsBaseInstallFolder
		{
			get;
		}
		/// <summary>
		/// The lowercase extension to use when searching files for plugins,
		/// including the leading dot.
		/// Either ".dll" or ".jar" so far.
		/// </summary>
		protected abstract string PluginExtension
		{
			get;
		}

		const string disabledPluginsMementoKey = "disabledPlugins";
		readonly HashSet<string> disabledPlugins;

		protected PluginManagerBase()
		{
			// The set is shared with the memento store under the PluginManager type key, so every
			// manager reads and writes the same disabled list.
			disabledPlugins = Memento.Get<HashSet<string>>(typeof(PluginManager), disabledPluginsMementoKey);

			// Load runs from the base constructor, before any derived constructor body, so
			// overrides must not depend on fields the subclass sets there.
			Load();

			// A static event holds this instance alive, so the finalizer that unsubscribes cannot
			// run while the subscription exists.
			Paratext.Data.ProblemReporter.ProblemReporter.ExtraDetailsNeeded += ProblemReporter_ExtraDetailsNeeded;
		}
		/// <summary>
		/// Don't hold on to a plugin manager for anything but instantiating it.
		/// It won't be called otherwise.
		/// </summary>
		~PluginManagerBase()
		{
			Paratext.Data.ProblemReporter.ProblemReporter.ExtraDetailsNeeded -= ProblemReporter_ExtraDetailsNeeded;
		}

		protected abstract void Load();

		/// <summary>
		/// This is called when an exception causes paratext to shut down.
		/// </summary>
		protected abstract void ProblemReporter_ExtraDetailsNeeded(Paratext.Data.ProblemReporter.ExtraDetailsEventArgs args);

		public string GetPluginUniquePathKey(IPluginObject obj)
		{
			return GetPluginUniquePathKey(PluginUtils.GetPluginPath(obj));
		}

		public string GetPluginUniquePathKey(string pluginFullPath)
		{
			string pluginsBaseInstallFolder = PluginsBaseInstallFolder;
			// The check ignores case and does not require a separator after the base, so a sibling
			// folder sharing the prefix would also pass.
			if (!pluginFullPath.StartsWith(pluginsBaseInstallFolder, StringComparison.InvariantCultureIgnoreCase))
				throw new ArgumentException("path (" + pluginFullPath + ") should start with base (" + pluginsBaseInstallFolder + ")");

			// Strip out the base folder and the separator, such that it doesn't start with a dir seperator
			pluginFullPath = pluginFullPath.Remove(0, pluginsBaseInstallFolder.Length + 1);
			// Removing base length plus one drops the separator; for base "C:\P" and
			// "C:\P\Foo\Bar.dll" the key is "Foo\Bar".
			var pluginFolder = Path.GetDirectoryName(pluginFullPath);
			var pluginFilenameOnly = Path.GetFileNameWithoutExtension(pluginFullPath);
			// Combine using the directory separator to support other platforms.
			return Path.Combine(pluginFolder, pluginFilenameOnly);
		}

		public string GetPluginDataFolder(string pluginFullPath)
		{
			// This relative folder is "pluginData", while the absolute path below uses
			// commonPluginDataFolderName ("_pluginData").
			return Path.Combine("pluginData", GetPluginUniquePathKey(pluginFullPath));
		}

		/// <summary>
		/// Gets a path under Paratext Settings for data associated with the plugin.
		/// </summary>
		/// <param name="pluginFullPath">the full path of the plugin file, e.g. the dll/jar</param>
		/// <param name="dataIdentifier">A unique identifier for the data being stored.  This doesn't need to be filename-safe as it will be sanitized.</param>
		/// <param name="createDirIfNotExist">Create the directories along the path if they don't already exist.</param>
		/// <returns>A full filepath.</returns>
		protected string GetPluginDataFilePath(string pluginFullPath, string dataIdentifier, bool createDirIfNotExist = false)
		{
			// Only the identifier is validated; a null plugin path yields null rather than an
			// exception.
			if (string.IsNullOrEmpty(dataIdentifier))
				throw new ParatextPluginException(new ArgumentNullException(nameof(dataIdentifier)));

			if (pluginFullPath == null)
				return null;

			var unique = GetPluginUniquePathKey(pluginFullPath);

			var pluginDataDir = Path.Combine(ScrTextCollection.SettingsDirectory, commonPluginDataFolderName, unique);
			if (createDirIfNotExist)
				Directory.CreateDirectory(pluginDataDir);
			// The identifier is sanitized with '_' so any caller string can be used as a file
			// name.
			return Path.Combine(pluginDataDir, dataIdentifier.SanitizeFilename('_'));
		}

		/// <summary>
		/// Gets a path under Paratext Settings for data associated with the plugin.
		/// Same as GetPluginDataFilePath but only returns the relative path, not an absolute one
		/// </summary>
		/// <param name="pluginFullPath">the full path of the plugin file, e.g. the dll/jar</param>
		/// <param name="dataIdentifier">A unique identifier for the data being stored.  This doesn't need to be filename-safe as it will be sanitized.</param>
		/// <returns>A relative filepath.</returns>
		protected string GetPluginDataRelativeFilePath(string pluginFullPath, string dataIdentifier)
		{
			if (string.IsNullOrEmpty(dataIdentifier))
				throw new ParatextPluginException(new ArgumentNullException(nameof(dataIdentifier)));

			if (pluginFullPath == null)
				return null;

			return Path.Combine(GetPluginDataFolder(pluginFullPath), dataIdentifier.SanitizeFilename('_'));
		}

		protected bool GetIsPluginEnabled(IPluginInfo addinInfo)
		{
			// Plugins are enabled unless their key was explicitly recorded as disabled.
			return !disabledPlugins.Contains(addinInfo.Key);
		}

		protected void SetPluginEnabledState(IPluginInfo addinInfo, bool value)
		{
			if (value)
				disabledPlugins.Remove(addinInfo.Key);
			else
				disabledPlugins.Add(addinInfo.Key);

			// The whole set is persisted after every change, so toggling takes effect for later
			// sessions at once.
			Memento.Set(typeof(PluginManager), disabledPluginsMementoKey, disabledPlugins);
		}

		protected virtual void ReportLoadFailure(string pluginName, Exception ex)
		{
			System.Diagnostics.Trace.TraceError(ex.ToString());
			Alert.Show(string.Format(Str("PluginManagerBase_1", "Plugin \"{0}\" failed to load:\n{1}"), pluginName, ex.Message),
				Str("PluginManagerBase_2", "Paratext"));
		}
	}
}
