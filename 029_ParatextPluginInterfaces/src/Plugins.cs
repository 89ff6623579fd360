using System;
using System.Collections.Generic;

namespace Paratext.PluginInterfaces
{
	/// <summary>Any object a plug-in hands to the host (the host finds the plug-in by the object's assembly)</summary>
	public interface IPluginObject
	{
	}

	/// <summary>A plug-in: a public class in a plug-in assembly, made with a constructor taking the host or none</summary>
	public interface IParatextPlugin : IPluginObject
	{
		string Name { get; }
		Version Version { get; }
		string VersionString { get; }
		string Publisher { get; }
		string GetDescription(string locale);

		/// <summary>The merger for one of the plug-in's data files, or null</summary>
		IDataFileMerger GetMerger(IPluginHost host, string dataIdentifier);
	}

	/// <summary>A plug-in run when the program starts</summary>
	public interface IParatextStartupAutomaticPlugin : IParatextPlugin
	{
		void Run(IPluginHost host);
	}

	/// <summary>A plug-in run when the main window is shown</summary>
	public interface IParatextMainWindowAutomaticPlugin : IParatextPlugin
	{
		void Run(IPluginHost host);
	}

	/// <summary>A plug-in started from menu entries</summary>
	public interface IParatextStandalonePlugin : IParatextPlugin
	{
		IEnumerable<PluginMenuEntry> PluginMenuEntries { get; }
	}

	/// <summary>A plug-in started from menu entries, showing its content in windows of the program</summary>
	public interface IParatextWindowPlugin : IParatextPlugin
	{
		IEnumerable<WindowPluginMenuEntry> PluginMenuEntries { get; }
	}

	/// <summary>A plug-in giving annotations of Scripture text, switched on and off from the View menu</summary>
	public interface IParatextScrTextAnnotationPlugin : IParatextPlugin
	{
		IEnumerable<PluginAnnotationMenuEntry> PluginAnnotationMenuEntries { get; }
	}

	/// <summary>A plug-in asking for the resources restricted to plug-ins, with the token issued to it</summary>
	public interface IRestrictedResourceAccess
	{
		string ResourceAccessToken { get; }
	}

	/// <summary>A plug-in that handles the errors thrown in its own code</summary>
	public interface IPluginErrorHandler
	{
	}

	/// <summary>Merges a plug-in data file changed by two users</summary>
	public interface IDataFileMerger
	{
		string Merge(string theirs, string mine, string parent);
	}

	/// <summary>How an XML plug-in data file merges</summary>
	public interface IPluginDataFileMergeInfo
	{
		IList<IMergeLevel> MergeLevels { get; }
		bool RequiresStrictMergeOrder { get; }
	}

	/// <summary>One level of an XML data file's lists: the list's root and the key of its items (XPath)</summary>
	public interface IMergeLevel
	{
		string Root { get; }
		string MergeKey { get; }
	}

	/// <summary>Progress of a plug-in's long task</summary>
	public interface IProgressInfo : IDisposable
	{
		bool CancelRequested { get; }
		string Message { get; set; }
		int Value { get; set; }
		void Initialize(string message, int maxValue, int minValue = 0);
	}
}
