using System.Collections.Generic;

namespace Paratext.PluginInterfaces
{
	/// <summary>A menu item a plug-in adds to the program's menus</summary>
	public abstract class PluginMenuEntryBase
	{
		/// <summary>The item's text in the given interface language</summary>
		public abstract string GetText(string locale);

		/// <summary>Image of the item: a full path or a path relative to the plug-in's folder (may be null)</summary>
		public string ImagePath { get; set; }
	}

	/// <summary>A menu item placed at a standard location or after a named menu path, clicked with the host</summary>
	public abstract class PluginMenuEntry<T> : PluginMenuEntryBase where T : IPluginHost
	{
		public PluginMenuLocation Location { get; set; }

		/// <summary>When set, the item goes after this menu path of this window instead of at <see cref="Location"/></summary>
		public CustomMenuLocation CustomLocation { get; set; }

		/// <summary>The item was clicked; windowState is the active window's state (null from the main window)</summary>
		public abstract void Clicked(T host, IParatextChildState windowState);
	}

	/// <summary>A menu item of a standalone plug-in</summary>
	public abstract class PluginMenuEntry : PluginMenuEntry<IPluginHost>
	{
	}

	/// <summary>A menu item of a window plug-in</summary>
	public abstract class WindowPluginMenuEntry : PluginMenuEntry<IWindowPluginHost>
	{
	}

	/// <summary>A View menu item switching a plug-in's annotations on and off</summary>
	public abstract class PluginAnnotationMenuEntry : PluginMenuEntryBase
	{
		/// <summary>The annotation source for a project</summary>
		public abstract IPluginAnnotationSource GetSource(IProject project);
	}

	/// <summary>A menu path (menu, item, ...) in a kind of window, after which a plug-in's item goes</summary>
	public sealed class CustomMenuLocation
	{
		public CustomMenuLocation(WindowType windowType, params string[] insertAfterMenuHierarchy)
		{
			WindowType = windowType;
			InsertAfterMenuHierarchy = insertAfterMenuHierarchy;
		}

		public WindowType WindowType { get; }
		public IReadOnlyList<string> InsertAfterMenuHierarchy { get; }
	}

	public enum PluginMenuLocation
	{
		Plugins,
		Tools,
		PluginManagerMainWindow,
		AboutPlugins,
		SafariiNotes,
		Publishing,
		ProjectAdministration,
		ProjectManagement,
		Dictionary,
		Interlinear,
		ProjectDetails,
		ChecksSummaryContextMenu,
		ChecksPublishSummary,
		NotesPublishing,
		BiblicalTermsTool,
		BiblicalTermsListAdministration
	}

	/// <summary>The kinds of window whose menus take plug-in items</summary>
	public enum WindowType
	{
		Main,
		Reference,
		Comments,
		Checks,
		BiblicalTermDetails,
		BiblicalTermList
	}
}
