using System;
using System.Collections.Generic;
using PtxUtils;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Plugins;
using NetLoc;
using Paratext.InternalShared;
using Paratext.InternalShared.ProjectComments;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.PluginInterfaces;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using ECInterfaces;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using ParatextPluginUtils = Paratext.Base.Plugins.PluginUtils;
using ProblemReporter = Paratext.Data.ProblemReporter;
using SIL.Scripture;

namespace Paratext.Base.Plugins
{
	/// <summary>
	/// Recognizes all available (externally supplied) Paratext plugins.
	/// Client is responsible of using plugins however seems proper.
	/// </summary>
	public class PluginManager : PluginManagerBase, IPluginInfoProvider
	{
		private const string defaultPluginExtension = "ptxplg";
		protected List<IParatextPlugin> plugins;
		private HashSet<string> foldersWithPlugins;
		protected List<IParatextPlugin> pluginsWithRestrictedResourceAccess;
		private static readonly AssemblyName paratextDataAssemblyName = typeof(ScrText).Assembly.GetName();

		private readonly Dictionary<string, Type> pluginEmbeddedControlTypes
			= new Dictionary<string, Type>();

		private class PluginInfo : IPluginInfo
		{
			private readonly IParatextPlugin plugin;

			public PluginInfo(IParatextPlugin plugin)
			{
				this.plugin = plugin;
			}
			public string Name => ParatextPluginUtils.GetBestUiName(plugin);
			public string Version => ParatextPluginUtils.GetBestUiVersion(plugin);
			public string Description => ParatextPluginUtils.GetBestDescription(plugin);
			public string Key => plugin.GetType().FullName;

			/// <summary>
			/// Enabled state is read from and written to the Default manager, so Initialize must
			/// run first.
			/// </summary>
			public bool Enabled => Default.GetIsPluginEnabled(this);
			public void SetEnabledState(bool enabled, Form owner)
			{
				Default.SetPluginEnabledState(this, enabled);
			}
		}

		public static void Initialize(PluginManager singleton,
			Func<ScrText, IRenderingsGuesser> overrideRenderingGuesserFactory = null)
		{
			// Default is replaced on every call; plugins start up through the manager given here.
			Default = singleton;
			PluginUtils.InitializePluginSystem(new KeyboardHelperAdapter(), Default,
				ParatextCommentManager.Get, overrideRenderingGuesserFactory, GetMarkerInfoForStylesheet);
		}

		private sealed class PluginDataFileMergeInfoWrapper : IPluginDataFileMergeInfo
		{
			private readonly XMLDataMergeInfo mergeInfo;

			public PluginDataFileMergeInfoWrapper(XMLDataMergeInfo mergeInfo)
			{
				this.mergeInfo = mergeInfo;
			}
			public IList<IMergeLevel> MergeLevels => mergeInfo.MergeLevels.Select(ml => (IMergeLevel)new MergeLevelWrapper(ml)).ToList();

			public bool RequiresStrictMergeOrder => mergeInfo.RequiresStrictMergeOrder;
		}

		private sealed class MergeLevelWrapper : IMergeLevel
		{
			private readonly XMLListKeyDefinition keyDefinition;

			public MergeLevelWrapper(XMLListKeyDefinition keyDefinition)
			{
				this.keyDefinition = keyDefinition;
			}

			public string Root => keyDefinition.Root.Expression;

			public string MergeKey => keyDefinition.ListItemKeyExpression.Expression;
		}

		private class PluginFileMergerAdapter : Paratext.Data.Repository.Mergers.IProjectFileMerger
		{
			private readonly IDataFileMerger merger;

			public PluginFileMergerAdapter(IDataFileMerger merger)
			{
				this.merger = merger;
			}

			public void Merge(Paratext.Data.Repository.IProjectFileMergeData mergeData)
			{
				mergeData.Mine.Text = merger.Merge(mergeData.Theirs.Text, mergeData.Mine.Text, mergeData.Parent.Text);
			}
		}

		private sealed class KeyboardHelperAdapter : IKeyboardHelper
		{
			public event Action<ScrText, bool> KeyboardAssociationChanged
			{
				add => Paratext.Base.Keyboarding.KeyboardHelper.KeyboardAssociationChanged += value;
				remove => Paratext.Base.Keyboarding.KeyboardHelper.KeyboardAssociationChanged -= value;
			}

			public SIL.Keyboarding.IKeyboardDefinition GetKeyboard(ScrText scrText, bool useNotesKeyboard)
			{
				return Paratext.Base.Keyboarding.KeyboardHelper.GetKeyboard(scrText, useNotesKeyboard);
			}

			public void ActivateKeyboard(SIL.Keyboarding.IKeyboardDefinition keyboard)
			{
				Paratext.Base.Keyboarding.KeyboardHelper.ActivateKeyboard(keyboard);
			}
		}

		internal static ParatextPluginHost Host { get; private set; }

		public static PluginManager Default { get; private set; }

		public IReadOnlyList<IPluginInfo> InstalledPlugins => plugins.Select(p => new PluginInfo(p)).ToList();

		public override string PluginsBaseInstallFolder =>
			Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "plugins");

		protected override string PluginExtension => defaultPluginExtension;

		protected virtual IEnumerable<string> PluginFolders {
			get {
				var baseFolder = PluginsBaseInstallFolder;
				// Each immediate subfolder of the install folder is one plugin folder. Files
				// directly in the base folder are not loaded.
				return Directory.Exists(baseFolder) ? Directory.EnumerateDirectories(baseFolder) : Enumerable.Empty<string>();
			}
		}

		protected virtual IParatextChildState ActiveWindowState => Host.ActiveWindowState;

		/// <summary>
		/// This will be set by the PluginManager on loading plugins.
		/// This is the list of folders that have one or more DLL that contains one or more plugin class.
		/// This is a super-set of the plugin-manifest folders.
		/// </summary>
		public IEnumerable<string> FoldersWithPlugins => foldersWithPlugins;

		public string GetPluginDataFilePath(IPluginObject obj, string dataIdentifier, bool forWriter)
		{
			if (obj == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(obj)));
			return GetPluginDataFilePath(PluginUtils.GetPluginPath(obj), dataIdentifier, forWriter);
		}

		public string GetPluginDataRelativeFilePath(IPluginObject obj, string dataIdentifier)
		{
			if (obj == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(obj)));
			return GetPluginDataRelativeFilePath(PluginUtils.GetPluginPath(obj), dataIdentifier);
		}

		public string GetPluginDataFolder(IPluginObject obj)
		{
			return GetPluginDataFolder(PluginUtils.GetPluginPath(obj));
		}

		/// <summary>
		/// Retrieves the merger for a plugin data file.
		/// </summary>
		/// <param name="pluginDataFileRelPath">Relative file path of the plugin data file.</param>
		/// <returns>Null if no merger is found.</returns>
		public Paratext.Data.Repository.Mergers.IProjectFileMerger GetMerger(string pluginDataFileRelPath)
		{
			var dataIdentifier = Path.GetFileName(pluginDataFileRelPath);
			var dataFolder = Path.GetDirectoryName(pluginDataFileRelPath);
			// An empty folder in the relative path means the file is not in a plugin data folder,
			// so every plugin is asked. The first non-null merger wins.
			var availablePlugins = dataFolder != "" ?
				plugins.Where(p => GetPluginDataFolder(PluginUtils.GetPluginPath(p)) == dataFolder) : plugins;
			foreach (var plugin in availablePlugins)
			{
				IDataFileMerger merger = PluginUtils.IgnorePluginCallbackErrors(() => plugin.GetMerger(Host, dataIdentifier));
				if (merger != null)
					return merger as Paratext.Data.Repository.Mergers.IProjectFileMerger ?? new PluginFileMergerAdapter(merger);
			}
			return null;
		}

		/// <summary>
		/// Tries to find a plugin from its assembly path.
		/// </summary>
		/// <param name="assemblyLocation">The assembly location.</param>
		/// <returns>The a plugin with its object assembly location matching or null if not found.</returns>
		public IPluginObject GetPluginObjectFromAssembly(string assemblyLocation)
		{
			return GetPluginFromAssembly(assemblyLocation);
		}

		public static void CreateHost(IUserSettings settings, IReferenceListWindow referenceList,
			IBiblicalTermsWindow btWindow, IEnhancedResourceProvider enhancedResourceProvider = null)
		{
			Host = new ParatextPluginHost(settings, referenceList, btWindow, enhancedResourceProvider);
		}

		public IPluginErrorHandler GetPluginErrorHandler(string assemblyLocation)
		{
			// Matches by folder prefix, so any assembly under a plugin's folder routes its errors
			// to that plugin, if that plugin handles errors. The first plugin in load order wins.
			return plugins.FirstOrDefault(p =>
				p is IPluginErrorHandler && assemblyLocation.StartsWith(
						Path.GetDirectoryName(PluginUtils.GetPluginPath(p)),
						StringComparison.OrdinalIgnoreCase)
					) as IPluginErrorHandler;
		}

		public IParatextPlugin GetPluginForObj(IPluginObject obj)
		{
			if (obj is IParatextPlugin plugin)
				return plugin;

			// Dynamic assemblies have no location; then, or on error, no plugin is found.
			var asmLocation = ErrorUtils.IgnoreErrors(
				"Dynamic assemblies can fail", () => obj.GetType().Assembly.Location, true) ?? "";
			return string.IsNullOrEmpty(asmLocation) ? null : GetPluginFromAssembly(asmLocation);
		}

		public IParatextPlugin GetPluginFromAssembly(string assemblyLocation)
		{
			// The match is an exact path compared without case, so only the plugin's main assembly
			// matches.
			return plugins.FirstOrDefault(p =>
				string.Equals(assemblyLocation, PluginUtils.GetPluginPath(p), StringComparison.OrdinalIgnoreCase));
		}

		public void RunStartupPlugins()
		{
			foreach (var plugin in plugins.OfType<IParatextStartupAutomaticPlugin>())
				PluginUtils.IgnorePluginCallbackErrors(() => plugin.Run(Host));
		}

		public void RunMainWindowPlugins()
		{
			foreach (IParatextMainWindowAutomaticPlugin plugin in plugins.OfType<IParatextMainWindowAutomaticPlugin>())
				PluginUtils.IgnorePluginCallbackErrors(() => plugin.Run(Host));
		}

		/// <summary>
		/// Give plugins a chance to prevent program shutdown.
		/// Called before program shuts down.
		/// </summary>
		/// <param name="e">CancelEventArgs that will determine if a plugin is preventing shut down or not</param>
		public void OnShuttingDown(System.ComponentModel.CancelEventArgs e)
		{
			Host.OnShuttingDown(e);
		}

		public void OnReferenceChanged(VerseRef newReference, Enum<SubsystemInterfaces.ScrollGroup> scrollGroup)
		{
			Host.OnVerseRefChanged(newReference, scrollGroup);
		}

		/// <summary>
		/// Event that informs active-window plugins that the selection has changed
		/// because a different reader window has been activated.
		/// </summary>
		/// <remarks>
		/// Instead of calling this function, normal code would call Host.OnVerseRefChanged.
		/// However, in some of our child windows, the scripture reference we want to send isn't
		/// exposed publically. This function lets plugin actions be signalled.
		/// </remarks>
		public void OnChildWindowSelectionChanged()
		{
			Host.OnChildWindowSelectionChanged();
		}

		/// <summary>
		/// Loads the plugins for menus.
		/// </summary>
		/// <param name="strips">The strips containing the menu items in which we want to add to.</param>
		/// <param name="menuType">Type of the menu being loaded.</param>
		public void InitializeMenuPlugins(IEnumerable<ToolStrip> strips, MenuType menuType)
		{
			// Menu plugins are only placed into known window menus; a call before Load has set the
			// plugin list, or for MenuType.Other, adds nothing.
			if (plugins == null || menuType == MenuType.Other)
				return;

			// The strips are searched in reverse order, so when a target menu item appears in more
			// than one strip, the last strip passed in wins.
			List<ToolStrip> menus = strips.Reverse().ToList();
			// Remembers the last plugin item placed at each standard location, so the next plugin
			// for that location is inserted after it and entries keep their plugin order.
			var menuItemEntries = new Dictionary<PluginMenuLocation, ToolStripItem>();

			foreach (IParatextStandalonePlugin plugin in plugins.OfType<IParatextStandalonePlugin>())
			{
				IEnumerable<PluginMenuEntry> entries = PluginUtils.IgnorePluginCallbackErrors(() => plugin.PluginMenuEntries);
				if (entries != null)
					foreach (PluginMenuEntry menu in entries)
						InsertMenu(plugin, menus, menuType, menu, menuItemEntries);
			}

			// PluginMenuEntries is read once per window plugin, inside IgnorePluginCallbackErrors.
			foreach (IParatextWindowPlugin plugin in plugins.OfType<IParatextWindowPlugin>())
			{
				IEnumerable<WindowPluginMenuEntry> entries = PluginUtils.IgnorePluginCallbackErrors(() => plugin.PluginMenuEntries);
				if (entries != null)
					foreach (WindowPluginMenuEntry menu in entries)
						InsertMenu(plugin, menus, menuType, menu, menuItemEntries);
			}
		}

		/// <summary>
		/// Loads the plugins for annotation menus.
		/// </summary>
		/// <param name="strips">The strips containing the menu items in which we want to add to.</param>
		/// <returns>The annotation sources created for plugins</returns>
		public IEnumerable<PluginAnnotationSource> InitializeAnnotationMenuPlugins(IEnumerable<ToolStrip> strips)
		{
			List<ToolStrip> menus = strips.ToList();

			foreach (var plugin in plugins.OfType<IParatextScrTextAnnotationPlugin>())
			{
				var menuEntries = PluginUtils.IgnorePluginCallbackErrors(() => plugin.PluginAnnotationMenuEntries)?.ToList();

				// A missing or empty entry list throws, which stops the lazy enumeration for all
				// later plugins as well.
				if (menuEntries == null || !menuEntries.Any())
				{
					throw new ParatextPluginException(new Exception(
						"PluginAnnotationMenuEntries must be defined for " + ParatextPluginUtils.GetBestUiName(plugin)));
				}

				foreach (var annotationMenuEntry in menuEntries)
				{
					yield return InsertAnnotationMenu(plugin, menus, annotationMenuEntry);
				}
			}
		}

		public string GetPluginControlTypeKey(string filePath, Type type)
		{
			var pluginPath = GetPluginUniquePathKey(filePath);
			return pluginPath + ":" + type.FullName;
		}

		/// <summary>
		/// Obtains an embedded plugin control from the specified plugin type.
		/// </summary>
		public EmbeddedPluginControl GetEmbeddedPluginControl(string assemblyQualifiedControlTypeName)
		{
			// The key must come from GetPluginControlTypeKey for a type found during Load.
			if (!pluginEmbeddedControlTypes.TryGetValue(assemblyQualifiedControlTypeName, out var pluginType))
			{
				throw new Exception("Plugin is missing!");
			}

			return (EmbeddedPluginControl)Activator.CreateInstance(pluginType);
		}

		protected override void ProblemReporter_ExtraDetailsNeeded(ProblemReporter.ExtraDetailsEventArgs args)
		{
			foreach (IParatextPlugin plugin in plugins)
				args.AddDetails("Loaded plugin: " + plugin.GetType().FullName +
					", version: " + ParatextPluginUtils.GetBestUiVersion(plugin));
		}

		/// <summary>
		/// The path walks the menu from the top level down, compared by undecorated default text. A
		/// path with fewer than two parts never matches, so a custom location must name at least a
		/// menu and one item under it.
		/// </summary>
		internal static ToolStripMenuItem FindMenu(ToolStripItemCollection items,
			IReadOnlyList<string> path, int pathIndex)
		{
			if (path == null || path.Count <= 1 || pathIndex >= path.Count)
				return null;

			foreach (var menuItem in items.OfType<ToolStripMenuItem>())
			{
				// Comparing the default text rather than the displayed text makes paths match
				// whatever the interface language is.
				if (GetDefaultTextForItem(menuItem) == GetUndecoratedMenuText(path[pathIndex]))
				{
					return pathIndex == path.Count - 1 ? menuItem : FindMenu(menuItem.DropDownItems, path, pathIndex + 1);
				}
			}

			return null;
		}

		internal static bool MenuExists(ToolStripItemCollection items, String menuText)
		{
			// Remove Accelerator keys and remove periods from menu text before comparison.
			menuText = menuText.Replace("&", "").Replace(".", "");
			return items.OfType<ToolStripMenuItem>().Any(menuItem => GetDefaultTextForItem(menuItem) == menuText);
		}

		/// <summary>
		/// Loads the plugins.
		/// </summary>
		protected override void Load()
		{
			// Each call rebuilds the plugin lists from disk, but control types keep accumulating,
			// so a second load of the same file makes Add throw on a duplicate key.
			foldersWithPlugins = new HashSet<string>();
			Trace.TraceInformation("Looking for plugins to load in folder " + PluginsBaseInstallFolder);
			plugins = new List<IParatextPlugin>();
			pluginsWithRestrictedResourceAccess = new List<IParatextPlugin>();
			foreach (var folder in PluginFolders)
			{
				// An IO failure in one folder skips the rest of that folder but not the other
				// folders.
				ErrorUtils.IgnoreErrors("IO error could happen", () =>
				{
					foreach (var filePath in Directory.EnumerateFiles(folder, "*." + PluginExtension))
					{
						// Files that are not managed assemblies fail to load and are skipped
						// quietly.
						Assembly asm = ErrorUtils.IgnoreErrors(
							"Native libraries will fail", () => Assembly.LoadFrom(filePath), true);
						if (asm == null)
							continue;

						var types = ErrorUtils.IgnoreErrors(
							"GetExportedTypes can fail for ibusdotnet, etc.", () => asm.GetExportedTypes(), true);
						if (types == null)
							continue;

						// Assemblies that reference the data assembly with the same name and
						// public key token are rejected entirely, including any embedded controls
						// in them.
						if (ReferencesIllegalAssembly(asm))
						{
							Trace.TraceWarning(String.Format("Assembly {0} in plugin folder references {1}",
								asm, paratextDataAssemblyName.Name));
							continue;
						}

						foreach (var type in types.Where(t => !t.IsInterface && !t.IsAbstract))
						{
							if (typeof(IParatextPlugin).IsAssignableFrom(type))
							{
								// A constructor taking the host is preferred over a parameterless
								// one. Host must be created by CreateHost before Load, or such
								// plugins receive null.
								ConstructorInfo constructor = type.GetConstructor(new[] { typeof(IPluginHost) }) ??
																type.GetConstructor(Type.EmptyTypes);

								if (constructor == null)
								{
									ReportLoadFailure(type.FullName, new MissingMethodException("Missing default constructor"));
									continue;
								}

								try
								{
									var plugin = constructor.GetParameters().Length == 1
										? (IParatextPlugin)constructor.Invoke(new object[] { Host })
										: (IParatextPlugin)constructor.Invoke(null);
									plugins.Add(plugin);
									foldersWithPlugins.Add(folder);
									Trace.TraceInformation("Loaded plugin: " + type.FullName +
										", Version: " + ParatextPluginUtils.GetBestUiVersion(plugin));
									// Restricted resource access is granted only to loaded plugins
									// whose token is valid for their name and publisher.
									if (plugin is IRestrictedResourceAccess restrictedAccess)
									{
										if (ResourceRestrictedAccessUtils.ValidateToken(plugin.Name, plugin.Publisher, restrictedAccess.ResourceAccessToken))
										{
											pluginsWithRestrictedResourceAccess.Add(plugin);
										}
										else
										{
											Trace.TraceInformation("Plugin: " + type.FullName + ", did not provide a valid resource access token.");
										}
									}
								}
								catch (Exception ex)
								{
									// Invoke wraps a constructor's exception, so it is unwrapped
									// to report the plugin's own error.
									if (ex is TargetInvocationException)
										ex = ex.InnerException;
									ReportLoadFailure(type.FullName, ex);
								}
							}

							// A type can be both a plugin and an embedded control, so this check
							// runs separately from the plugin check.
							if (typeof(EmbeddedPluginControl).IsAssignableFrom(type)
								&& type.AssemblyQualifiedName != null)
							{
								// The key combines the plugin's unique path key with the type's
								// full name, the same format GetPluginControlTypeKey gives to
								// callers.
								pluginEmbeddedControlTypes.Add(GetPluginControlTypeKey(filePath, type), type);
							}
						}
					}
				});
			}
		}

		protected virtual bool ReferencesIllegalAssembly(Assembly asm)
		{
			return asm.GetReferencedAssemblies().Any(IsParatextData);
		}

		private static List<IMarkerInfo> GetMarkerInfoForStylesheet(ScrStylesheet stylesheet)
		{
			// We only return wrappers for the tags belonging to notes, character styles and paragraph styles
			var markerInfo = new List<IMarkerInfo>(stylesheet.TagCount);
			// Tags that are not notes, character styles or paragraph styles are left out. Note
			// text is checked first, so a note tag is wrapped only as a note.
			foreach (var tag in stylesheet.Tags)
			{
				if (tag.TextType == ScrTextType.scNoteText)
					markerInfo.Add(new NoteTagWrapper(tag));
				else if (tag.StyleType == ScrStyleType.scCharacterStyle)
					markerInfo.Add(new CharacterTagWrapper(tag));
				else if (tag.StyleType == ScrStyleType.scParagraphStyle)
					markerInfo.Add(new ParagraphTagWrapper(tag));
			}
			return markerInfo;
		}

		private static bool IsParatextData(AssemblyName assemblyName)
		{
			return assemblyName.Name == paratextDataAssemblyName.Name &&
										 ArrayUtils.Equals(assemblyName.GetPublicKeyToken(), paratextDataAssemblyName.GetPublicKeyToken());
		}

		/// <summary>
		/// A custom location decides the window by its window type; otherwise the standard location
		/// maps to a fixed menu type. An unknown value throws, so new enum members must be added
		/// here.
		/// </summary>
		private static MenuType GetIntendedOwningMenuType<T>(PluginMenuEntry<T> menu) where T : IPluginHost
		{
			if (menu.CustomLocation != null)
			{
				switch (menu.CustomLocation.WindowType)
				{
					case WindowType.Main:
						return MenuType.Main;
					case WindowType.Reference:
						return MenuType.ScrText;
					case WindowType.Comments:
						return MenuType.Notes;
					case WindowType.Checks:
						return MenuType.List;
					case WindowType.BiblicalTermDetails:
						return MenuType.BiblicalTermsTool;
					case WindowType.BiblicalTermList:
						return MenuType.BiblicalTermsList;
					default:
						throw new InvalidOperationException("unexpected enum " + menu.CustomLocation.WindowType);
				}
			}
			switch (menu.Location)
			{
				case PluginMenuLocation.Tools:
				case PluginMenuLocation.SafariiNotes:
				case PluginMenuLocation.Publishing:
				case PluginMenuLocation.ProjectAdministration:
				case PluginMenuLocation.ProjectManagement:
				case PluginMenuLocation.Dictionary:
				case PluginMenuLocation.Interlinear:
				case PluginMenuLocation.ProjectDetails:
					return MenuType.ScrText;
				case PluginMenuLocation.Plugins:
				case PluginMenuLocation.PluginManagerMainWindow:
				case PluginMenuLocation.AboutPlugins:
					return MenuType.Main;
				case PluginMenuLocation.ChecksSummaryContextMenu:
					return MenuType.ScrTextContext;
				case PluginMenuLocation.ChecksPublishSummary:
					return MenuType.List;
				case PluginMenuLocation.NotesPublishing:
					return MenuType.Notes;
				case PluginMenuLocation.BiblicalTermsTool:
					return MenuType.BiblicalTermsTool;
				case PluginMenuLocation.BiblicalTermsListAdministration:
					return MenuType.BiblicalTermsList;
				default:
					throw new InvalidOperationException("Unexpected menu location: " + menu.Location);
			}
		}

		private PluginAnnotationSource InsertAnnotationMenu(IParatextPlugin plugin, List<ToolStrip> menus, PluginAnnotationMenuEntry menuEntry)
		{
			ToolStripMenuItem uiMenu = CreateMenuItem(plugin, menuEntry);
			uiMenu.CheckOnClick = true;
			// The source key is the plugin's unique path key plus the English menu text, so it
			// does not change with the interface language.
			var source = new PluginAnnotationSource(menuEntry.GetSource, uiMenu, GetPluginUniquePathKey(plugin) + menuEntry.GetText("en"));
			var viewMenus = menus.Select(m => FindMenu(m.Items, "viewToolStripMenuItem")).Where(d => d != null).ToList();

			// Plugins can't use Notes Editor yet, so when adding an annotation it will go under "View"
			// Find the menu with a chance of not pushing the plugin over to a second line
			ToolStripMenuItem viewMenu = viewMenus.First();
			if (viewMenu.DropDownItems.Count == 0)
			{
				var snd = viewMenus.Skip(1).FirstOrDefault(i => i.DropDownItems.Count > 0);
				if (snd != null)
					viewMenu = snd;
			}

			viewMenu.DropDownItems.Add(uiMenu);
			return source;
		}

		/// <summary>
		/// Inserts a plugin menu entry into the matching menu strip
		/// </summary>
		private void InsertMenu<T>(IParatextPlugin plugin, List<ToolStrip> menus, MenuType menuType, PluginMenuEntry<T> menuEntry,
		Dictionary<PluginMenuLocation, ToolStripItem> menuItemEntries)
			where T : class, IPluginHost
		{
			// Each call places only the entries whose owning window matches the menu being built;
			// the others are placed when their own window's menus are initialized.
			if (GetIntendedOwningMenuType(menuEntry) != menuType)
				return;

			// A custom location names a menu path to insert after; the first strip that contains
			// the whole path supplies the anchor item.
			ToolStripItem mergeWithMenu = menuEntry.CustomLocation != null
				? menus.Select(m => FindMenu(m.Items, menuEntry.CustomLocation.InsertAfterMenuHierarchy, pathIndex: 0))
					.FirstOrDefault(mi => mi != null)
				: null;
			bool mergeWithMenuWasNull = mergeWithMenu == null;

			PluginMenuLocation location = menuEntry.Location;
			// With no custom anchor, or one that could not be found, the entry falls back to its
			// standard location.
			if (mergeWithMenuWasNull)
			{
				// If we are merging with a menu from a plugin menu, it doesn't matter which main menu we choose.
				// So we will just keep going through the menu strips until we find the one that has the menu we
				// want to merge with, at which point we don't need to worry about merging with other menus.
				foreach (ToolStrip strip in menus)
				{
					// Inserting this plugin before or after another plugin.
					// Replace plugin menu locations with the location to use when searching for one of our own menus.
					if (location == PluginMenuLocation.Plugins)
					{
						location = PluginMenuLocation.PluginManagerMainWindow;
					}
					else if (location == PluginMenuLocation.Tools)
					{
						location = PluginMenuLocation.ProjectAdministration;
					}
					// A location that already holds a plugin item takes precedence over the
					// built-in anchor, which stacks entries in order below it.
					if (!menuItemEntries.TryGetValue(location, out mergeWithMenu))
					{
						mergeWithMenu = FindMenuItemToInsertAfter(location, strip);
					}

					if (mergeWithMenu != null)
						break;
				}
			}

			if (mergeWithMenu == null)
				return;

			var uiMenu = CreateMenuItem(plugin, menuEntry);
			// Copying the anchor's merge settings, with the index one higher for Insert, keeps the
			// plugin item beside the anchor when this strip is merged into a parent form's menus.
			uiMenu.MergeAction = mergeWithMenu.MergeAction;
			if (mergeWithMenu.MergeAction == MergeAction.Insert)
				uiMenu.MergeIndex = mergeWithMenu.MergeIndex + 1;

			// Main menu clicks pass no window state because the main window has no active child
			// window to report; other menus pass the state of the window that is active at click
			// time.
			uiMenu.Click += (s, e) => menuEntry.Clicked(Host as T, menuType == MenuType.Main ? null : ActiveWindowState);

			if (mergeWithMenu.OwnerItem is ToolStripMenuItem mergeWithMenuEntry)
			{
				int indexOfMergedItem = mergeWithMenuEntry.DropDownItems.IndexOf(mergeWithMenu);
				// This plugin menu is being inserted into a pre-existing dropdown item.
				// The PT menu items are added programmatically, but then constructed with the form designer.
				// This causes all the of the new plugin MergeIndexes to be left as zero.
				// Fixup the MergeIndexes of other new plugin menus being inserted after this item
				for (int i = indexOfMergedItem + 1; i < mergeWithMenuEntry.DropDownItems.Count; i++)
				{
					if (mergeWithMenuEntry.DropDownItems[i].MergeAction == MergeAction.Insert)
						mergeWithMenuEntry.DropDownItems[i].MergeIndex++;
				}
				mergeWithMenuEntry.DropDownItems.Insert(indexOfMergedItem + 1, uiMenu);
			}
			else
			{
				// A top-level anchor has no owning dropdown item, so the new item goes straight
				// into the anchor's tool strip, next to the anchor.
				ToolStrip attachToStrip = mergeWithMenu.Owner;
				int index = attachToStrip.Items.IndexOf(mergeWithMenu);
				attachToStrip.Items.Insert(index + 1, uiMenu);
			}

			// Only fallback placements are recorded; entries anchored to a custom path do not
			// change where later standard entries go.
			if (mergeWithMenuWasNull)
			{
				// Add uiMenu to a dict containing all the plugin menu locations found so far.
				menuItemEntries[location] = uiMenu;
			}
		}

		private static ToolStripMenuItem CreateMenuItem(IParatextPlugin plugin, PluginMenuEntryBase menuEntry)
		{
			string menuText = PluginUtils.IgnorePluginCallbackErrors(() => menuEntry.GetText(Localizer.Default.LanguageId)) ??
				ParatextPluginUtils.GetBestUiName(plugin);

			var uiMenu = new ToolStripMenuItem(menuText);
			uiMenu.Name = ParatextPluginUtils.GenerateMenuName();
			string fullPath = ParatextPluginUtils.GetRootedPath(plugin, menuEntry.ImagePath);
			if (!string.IsNullOrEmpty(fullPath))
				uiMenu.Image = ErrorUtils.IgnoreErrors("File system", () => Image.FromFile(fullPath), true);
			return uiMenu;
		}

		/// <summary>
		/// Attempts to find a ToolStripItem to insert a plugin menu item after.
		/// </summary>
		/// <param name="location">The desired menu location.</param>
		/// <param name="strip">The tool strip containing the menus.</param>
		/// <returns>The item to be inserted after.</returns>
		private static ToolStripItem FindMenuItemToInsertAfter(PluginMenuLocation location, ToolStrip strip)
		{
			string name;
			bool keepLookingInsideToolStrip = false;
			switch (location)
			{
				case PluginMenuLocation.PluginManagerMainWindow:
					name = "pluginManagerToolStripMenuItem";
					break;
				case PluginMenuLocation.AboutPlugins: // "Help > Registration/Help"
					name = "helpChangeRegistration";
					break;
				case PluginMenuLocation.SafariiNotes:
					name = "viewProjectHealthMenuItem";
					break;
				case PluginMenuLocation.Interlinear:
					name = "uiFileOpenInterlinear";
					break;
				case PluginMenuLocation.ProjectDetails:
					name = "runBasicChecksToolStripMenuItem";
					break;
				case PluginMenuLocation.ChecksPublishSummary:
					name = "printTextsInListToolStripMenuItem";
					break;
				case PluginMenuLocation.Publishing:
				case PluginMenuLocation.NotesPublishing:
					name = "printToolStripMenuItem";
					break;
				case PluginMenuLocation.BiblicalTermsTool:
				case PluginMenuLocation.BiblicalTermsListAdministration:
					name = "toolsToolStripMenuItem";
					keepLookingInsideToolStrip = true;
					break;
				case PluginMenuLocation.Dictionary:
					name = "insertToolStripMenuItem";
					keepLookingInsideToolStrip = true;
					break;
				case PluginMenuLocation.ProjectAdministration:
					name = "uiProjectAdvanced";
					keepLookingInsideToolStrip = true;
					break;
				case PluginMenuLocation.ProjectManagement:
					name = "editToolStripMenuItem";
					keepLookingInsideToolStrip = true;
					break;
				case PluginMenuLocation.ChecksSummaryContextMenu:
					{
						// The context menu entry goes after a trailing separator. If the strip
						// does not end with one, a separator is added first so plugin items stay
						// apart from the built-in ones. The strip must not be empty.
						var item = strip.Items[strip.Items.Count - 1];
						if (!(item is ToolStripSeparator))
						{
							item = new ToolStripSeparator();
							strip.Items.Add(item);
						}
						return item;
					}
				default:
					throw new ArgumentOutOfRangeException(nameof(location), "Unexpected location " + location);
			}
			ToolStripItem mergeWithMenu = FindMenu(strip.Items, name);
			// For these locations the named item is a top-level menu, so entries go at the bottom
			// of its dropdown, after a separator, instead of beside the menu itself.
			if (keepLookingInsideToolStrip)
			{
				var menuItem = mergeWithMenu as ToolStripDropDownItem;
				if (menuItem != null)
				{
					// Add new menu items at bottom of this dropdown instead.
					// If we found a separator, insert after that. Otherwise, add a new one.
					mergeWithMenu = menuItem.DropDownItems[menuItem.DropDownItems.Count - 1];
					if (!(mergeWithMenu is ToolStripSeparator))
					{
						mergeWithMenu = new ToolStripSeparator();
						menuItem.DropDownItems.Add(mergeWithMenu);
					}
				}
			}
			return mergeWithMenu;
		}

		/// <summary>
		/// This is a depth-first search by control name through all dropdowns. The first match
		/// wins.
		/// </summary>
		private static ToolStripMenuItem FindMenu(ToolStripItemCollection items, string name)
		{
			foreach (var menuItem in items.OfType<ToolStripMenuItem>())
			{
				if (menuItem.Name == name)
				{
					return menuItem;
				}

				var item = FindMenu(menuItem.DropDownItems, name);
				if (item != null)
					return item;
			}
			return null;
		}

		private static string GetDefaultTextForItem(ToolStripMenuItem menuItem)
		{
			// The localizer's default-language text is preferred; if it has none, the current text
			// is used.
			string defaultItemText = ParatextLocalizer.DefaultInternal?.GetDefaultTextForItem(menuItem);
			if (string.IsNullOrEmpty(defaultItemText))
				defaultItemText = menuItem.Text;

			return GetUndecoratedMenuText(defaultItemText);
		}

		private static string GetUndecoratedMenuText(string text)
		{
			// Removes accelerator markers and periods, so "&Open..." and "Open" compare as equal.
			return text.Replace("&", "").Replace(".", "");
		}

		/// <summary>
		/// Checks if a plugin has elevated resource access status and thus can access the restricted to plugins only resources.
		/// </summary>
		/// <param name="obj">Plugin instance</param>
		/// <returns>true if the plugin has elevated resource access rights.</returns>
		public virtual bool DoesPluginHaveRestrictedResourceAccess(IPluginObject obj)
		{
			if (obj == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(obj)));
			// A null or unknown plugin returns false, because the list holds only validated
			// plugins.
			return pluginsWithRestrictedResourceAccess.Contains(GetPluginForObj(obj));
		}
	}
}
