using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using Paratext.Data.SafeMode;
using PtxUtils;
using PtxUtils.Progress;
// ReSharper disable InconsistentNaming

namespace Paratext.Base.SafeMode
{
	/// <summary>
	/// Manages safe mode for the Paratext UI
	/// </summary>
	public sealed class SafeModeManager : SafeModeManagerBase, IDisposable
	{
		/// <summary>
		/// Component paths are built from control and item names joined by this character, for
		/// example "mainMenu/fileMenu/saveItem"; IsControlUnsafe walks up a path by cutting at its
		/// last occurrence.
		/// </summary>
		private const char pathDelimiter = '/';
		private HashSet<string> unsafeItemPaths = new HashSet<string>();
		public const string safeModeDirName = "SimplifiedUi";
		/// <summary>
		/// Default is built with a null user name, so its constructor returns early: it loads no
		/// settings, does not listen for localized forms and has no unsafe items, so SafeMode can
		/// never be turned on for it.
		/// </summary>
		public static SafeModeManager Default = Get(null);

		private bool userWarned;
		private bool safeMode;

		/// <summary>
		/// Filled once by the static constructor from the embedded list. Paths in it are never
		/// added to the unsafe set on load and are never treated as unsafe when visibility is
		/// updated.
		/// </summary>
		private static HashSet<string> unblockableItemPaths =
			new HashSet<string>();
		/// <summary>
		/// Shared by every instance, so GetComponentPath is only usable from one thread at a time;
		/// the visibility code enforces the UI thread.
		/// </summary>
		private static StringBuilder pathBuilder = new StringBuilder(500);
		private const string defaultSettingsItemPath = "Default";

		private readonly string userName;

		/// <summary>
		/// With no settings directory or no user name the instance stays empty and unsubscribed;
		/// Dispose still unsubscribes, which is harmless when nothing was added.
		/// </summary>
		private SafeModeManager(string relativePath, string userName)
			: base(relativePath)
		{
			// don't initialize the instance if ScrTextCollection hasn't been initialized yet.
			if (ScrTextCollection.SettingsDirectory == null || userName == null)
				return;

			this.userName = userName;

			Reload();

			Localizer.Default.ControlLocalized += ControlLocalized;
		}

		static SafeModeManager()
		{
			// read the list of unblockable items
			try
			{
				// A missing or malformed embedded resource is only traced, leaving the unblockable
				// set empty, so the type still loads and every ToolStripItem, Button and ComboBox
				// stays blockable.
				Unblockable items = UnblockableItems;
				foreach (var unblockable in items.Items)
				{
					unblockableItemPaths.Add(unblockable);
				}
			}
			catch (Exception e)
			{
				Trace.TraceError(e.ToString());
			}
		}

		#region Overrides of PersistedParatextFile

		public void Dispose()
		{
			Localizer.Default.ControlLocalized -= ControlLocalized;
		}

		public int UnsafeItemCount => unsafeItemPaths.Count;

		public bool SafeMode
		{
			get => safeMode;

			set
			{
				// Turning safe mode on with nothing to block is ignored without raising
				// SafeModeChanged; turning it off always goes through.
				if (value && !HasUnsafeItems)
					return;

				safeMode = value;
				// Passes fromSafeModeChanged as true so that items are set back to visible and
				// enabled when safe mode is switched off, not only hidden when it is switched on.
				foreach (Form form in Application.OpenForms)
					UpdateComponentVisibility(form, true);
				SafeModeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool HasUnsafeItems => unsafeItemPaths.Count > 0;

		private static UnsafeItems DefaultUnsafeItems
		{
			get
			{
				return Memento.Deserialize<UnsafeItems>(
					Assembly.GetExecutingAssembly().
						GetManifestResourceStream(
							"Paratext.Base.SafeMode.SafeMode_Default.xml")
					);
			}
		}

		private static Unblockable UnblockableItems
		{
			get
			{
				return Memento.Deserialize<Unblockable>(
					Assembly.GetExecutingAssembly().
						GetManifestResourceStream(
							"Paratext.Base.SafeMode.UnblockableItems.xml")
					);
			}
		}

		public bool IsSameAsDefault
		{
			get
			{
				UnsafeItems defaultItems = DefaultUnsafeItems;
				// Compares as sets: the counts match and every default item is present, so the
				// order of the default list does not matter. The embedded resource is read again
				// on every call.
				return unsafeItemPaths.Count == defaultItems.Items.Count &&
					defaultItems.Items.All(item => unsafeItemPaths.Contains(item));
			}
		}

		public static SafeModeManager Get(string userName)
		{
			// Cached per relative path, so each user name maps to one shared instance for
			// "SimplifiedUi/SimplifiedUi_<user>.xml".
			return FromCache(Path.Combine(safeModeDirName, GetFileNameForUser(userName)),
				relFilePath => new SafeModeManager(relFilePath, userName));
		}
		
		public void SetupControl(Control control)
		{
			UpdateComponentVisibility(control, false);
		}

		public bool IsControlUnsafe(Component component)
		{
			var path = GetComponentPath(component);

			// special case for text combination menu items for selecting editor verse range
			if (path.Contains("textCombinationMenuItem"))
				path = path.Substring(0, path.LastIndexOf('.'));

			//Unsafe paths may choose to not include the containing controls
			//of safe ones so we need to iterate and check again, walking path up.
			while (!unsafeItemPaths.Contains(path))
			{
				var separatorIndex = path.LastIndexOf(pathDelimiter);
				if (separatorIndex == -1)
					return false;

				path = path.Substring(0, separatorIndex);
			}
			return true;
		}

		public bool IsControlBlocked(Component control)
		{
			return safeMode && IsControlUnsafe(control);
		}

		public void ReplaceWith(SafeModeManager source)
		{
			// Only instances opened with a write scope may be changed; the read-only shared
			// settings throw instead of being altered in memory.
			if (writeScope is null)
			{
				throw new InvalidOperationException
					("Attempting to modify read-only default safe mode settings.");
			}

			using (UpdateLock(true))
			{
				unsafeItemPaths.Clear();
				// Copies the other manager's paths rather than sharing its set, so later edits to
				// either one do not affect the other.
				unsafeItemPaths.UnionWith(source.unsafeItemPaths);
			}
			UnsafeItemsChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Update the Unsafe bit for a single component
		/// </summary>
		/// <param name="component">component to be changed</param>
		/// <param name="newUnsafeValue">new value for Unsafe</param>
		internal void UpdateUnsafe(Component component, bool newUnsafeValue)
		{
			if (writeScope is null)
			{
				throw new InvalidOperationException
					("Attempting to modify read-only default safe mode settings.");
			}

			// Unblockable items and other control types are ignored without any error or change
			// event.
			if (!IsBlockable(component))
				return;

			using (UpdateLock(true))
			{
				var path = GetComponentPath(component);
				if (newUnsafeValue)
				{
					unsafeItemPaths.Add(path);
				}
				else
				{
					unsafeItemPaths.Remove(path);
				}
			}
			UnsafeItemsChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// True if item is unsafe and allowed to have the Unsafe setting changed
		/// </summary>
		/// <param name="component">Component to check</param>
		/// <returns><c>true</c> if it is unsafe and Unsafe bit setting may be changed</returns>
		internal static bool IsBlockable(Component component)
		{
			// Any ToolStripItem, Button or ComboBox is blockable, by default,
			// unless it is in the blacklist of unblockable items.
			return (component is ToolStripItem || component is Button || component is
			        ComboBox) && !IsUnblockable(component);
		}

		/// <summary>
		/// True if the item ends up on the blacklist of unblockable items
		/// </summary>
		/// <param name="component">Component to check</param>
		/// <returns><c>true</c> if it blacklisted and can not have its Unsafe status changed to block</returns>
		internal static bool IsUnblockable(Component component)
		{
			// Compares exact paths only; an unblockable parent does not make its children
			// unblockable.
			return unblockableItemPaths.Contains(GetComponentPath(component));
		}

		static string GetComponentPath(Component component)
		{
			// The shared builder is cleared first, because the recursive overload only appends to
			// it.
			pathBuilder.Length = 0;
			GetComponentPath(component, pathBuilder);
			return pathBuilder.ToString();
		}
		#endregion

		static void GetComponentPath(Component component, StringBuilder builder)
		{
			// The path stops at the form, so the same control name on two forms gives the same
			// path; a path looks like "/toolStrip/item".
			if (component is Form)
				return;

			if (component is ToolStripItem)
			{
				ToolStripItem ctrlItem = (ToolStripItem)component;

				// a ToolStripItem can be owned either by its parent ToolStrip or the ToolStripItem that is the popup parent
				GetComponentPath(ctrlItem.OwnerItem ?? (Component)ctrlItem.Owner, builder);
				builder.Append(pathDelimiter);
				builder.Append(ctrlItem.Name);
				return;
			}
			
			if (component is Control)
			{
				var control = (Control)component;
				string name = control.Name;
				if (control.Parent is ToolStrip)
				{

					// The combo box of a menu item is not one of its items.
					foreach (ToolStripItem item in ((ToolStrip)control.Parent).Items)
					{
						if (item is ToolStripComboBox)
						{
							var combo = (ToolStripComboBox)item;
							if (combo.ComboBox == control)
								name = item.Name + "Combo";
						}
					}
				}
				GetComponentPath(control.Parent, builder);
				builder.Append(pathDelimiter);
				builder.Append(name);
				return;
			}
		}

		/// <summary>
		/// Setup all controls to have the right visibility or other properties.
		/// </summary>
		void UpdateComponentVisibility(Component component, bool fromSafeModeChanged)
		{
			// Changing controls from another thread is not allowed in Windows Forms, and the
			// static pathBuilder is shared.
			if (!ProgressUtils.OnMainUiThread)
				throw new InvalidOperationException("Can not update controls in non-UI thread.");
			// Menus are skipped here. Their items are handled when each drop-down item is reached
			// through UpdateToolStripItemVisibility, or when a form's non-menu tool strips are
			// walked.
			if (component is MenuStrip || component is ToolStripMenuItem)
			{
				return;
			}
			// Walk control hierarchy and set up each sub-control recursively
			Control control = component as Control;
			if (control != null)
			{
				UpdateControlVisibility(control, false, fromSafeModeChanged);
				return;
			}

			ToolStripItem item = component as ToolStripItem;
			if (item != null)
			{
				UpdateToolStripItemVisibility(item, false, fromSafeModeChanged);
				return;
			}
		}

		void UpdateToolStripItemVisibility(ToolStripItem item, bool parentItemIsUnsafe, bool fromSafeModeChanged)
		{
			string itemPath = GetComponentPath(item);
			bool itemIsBlockable = !unblockableItemPaths.Contains(itemPath);
			// Unsafe status is inherited from an unsafe parent, but an unblockable child stays
			// usable even under a blocked parent.
			bool itemIsUnsafe = itemIsBlockable && (parentItemIsUnsafe || unsafeItemPaths.Contains(itemPath));
			if (itemIsUnsafe)
			{
				// The handlers are removed first so that repeated calls never attach them twice.
				// They are only attached again while safe mode is on, so leaving safe mode
				// releases the lock.
				item.VisibleChanged -= ctrl_VisibleChanged;
				item.EnabledChanged -= ctrl_EnabledChanged;
				if (safeMode)
				{
					// Visibility is off in SafeMode
					item.VisibleChanged += ctrl_VisibleChanged;
					item.EnabledChanged +=  ctrl_EnabledChanged;
				}
				// If we are changing the settings or otherwise affecting the whole
				// control palette, update the menu items
				if (fromSafeModeChanged || safeMode)
				{
					// Hidden and disabled in safe mode. On a plain setup call outside safe mode
					// the item is left alone, so its own enabled state is kept.
					item.Visible = !safeMode;
					item.Enabled = !safeMode;
				}
			}

			// Why not recursively update the contained menu strips, instead of waiting for the
			// Form.Load() event?  ReviewMenu() and NotesMenu() setup the menu strips after
			// UserNameControl_UserNameChanged() is called, and so the UpdateControlVisibility()
			// call there never sees these menu items.
			ToolStripDropDownItem menu = item as ToolStripDropDownItem;
			if (menu != null)
			{
				foreach (ToolStripItem menuItem in menu.DropDownItems)
					UpdateToolStripItemVisibility(menuItem, itemIsUnsafe, fromSafeModeChanged);
			}
		}

		void UpdateControlVisibility(Control ctrl, bool parentItemIsUnsafe, bool fromSafeModeChanged)
		{
			string itemPath = GetComponentPath(ctrl);
			bool itemIsBlockable = !unblockableItemPaths.Contains(itemPath);
			bool itemIsUnsafe = itemIsBlockable && (parentItemIsUnsafe || unsafeItemPaths.Contains(itemPath));
			if (itemIsUnsafe)
			{
				// Controls are only disabled, never hidden, unlike tool strip items, so the layout
				// of a form does not change.
				ctrl.EnabledChanged -= ctrl_EnabledChanged;
				// if we are in SafeMode, then make sure thing don't get re-enabled
				if (safeMode)
				{
						// Enabled is off in SafeMode
						ctrl.EnabledChanged +=
							ctrl_EnabledChanged;
				}

				// If we are changing the settings or otherwise affecting the whole
				// control palette, update the UI
				if (fromSafeModeChanged || safeMode)
				{
						ctrl.Enabled = !safeMode;
				}
			}

			foreach (Control child in ctrl.Controls)
			{
				UpdateControlVisibility(child, itemIsUnsafe, fromSafeModeChanged);
			}

			ToolStrip toolStrip = ctrl as ToolStrip;
			// MenuStrip is excluded to match the early return in UpdateComponentVisibility.
			if (toolStrip != null && !(toolStrip is MenuStrip))
			{
				foreach (ToolStripItem item in toolStrip.Items)
				{
					UpdateToolStripItemVisibility(item, itemIsUnsafe, fromSafeModeChanged);
				}
			}
		}

		UnsafeItems GetDefaultUnsafeItems()
		{
			// Looks for a same-named file in the Paratext 7 settings folder before falling back to
			// the embedded defaults.
			string fileName = Path.GetFileName(fileFullPath);
			if (!String.IsNullOrEmpty(Paratext7ProjectLocator.Default.SettingsDirectory))
			{
				string dirPath = Path.Combine(Paratext7ProjectLocator.Default.SettingsDirectory,
					safeModeDirName, fileName);
				if (File.Exists(dirPath))
					return Memento.GetXml<UnsafeItems>(dirPath);
			}

			return DefaultUnsafeItems;
		}

		void ctrl_VisibleChanged(object sender, EventArgs e)
		{
			// Do not allow controls in a locked down palette to become visible.
			if (sender is Control)
				((Control)sender).Visible = false;

			if (sender is ToolStripItem)
				((ToolStripItem)sender).Visible = false;
		}

		void ctrl_EnabledChanged(object sender, EventArgs e)
		{
			// Do not allow controls in a locked down palette to be enabled
			if (sender is Control)
				((Control)sender).Enabled = false;

			if (sender is ToolStripItem)
				((ToolStripItem)sender).Enabled = false;
		}

		/// <summary>
		/// Setup any new forms as they are localized.
		/// </summary>
		void ControlLocalized(object sender, ControlLocalizedEventArgs e)
		{
			if (e.Control is Form)
			{
				// If the form is from some other dll, this will reload our
				// embedded settings. Not a problem, but not worth the added code
				// complexity to prevent it.
				SetupControl((Form)e.Control);
			}
		}

		#region Overrides of PersistedParatextFile
		protected override void ReadFromDisk()
		{
			// The current SafeMode value is saved before reloading. Afterwards the mode is
			// re-applied later on the UI thread with the new paths, because the setter touches
			// every open form.
			bool safeModeValue = SafeMode;
			try
			{
				unsafeItemPaths.Clear();
				// A missing or unreadable user file, shown by a null result, falls back to the
				// legacy or embedded defaults.
				UnsafeItems items = Memento.GetXml<UnsafeItems>(fileFullPath) ?? GetDefaultUnsafeItems();
				if (items.Items != null)
				{
					// A file holding only the "Default" marker means the embedded defaults.
					// WriteToDisk writes that marker whenever the set matches the defaults, so
					// changes to the embedded defaults reach those users.
					if (items.Items.Count == 1 && items.Items[0] == defaultSettingsItemPath)
						items = DefaultUnsafeItems;

					foreach (string path in items.Items)
					{
						// don't add unblockable items to the unsafe list
						if (!unblockableItemPaths.Contains(path))
						{
							unsafeItemPaths.Add(path);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A load error is reported only once per instance; after that, failures leave the
				// set partly filled or empty without any message.
				if (!userWarned)
				{
					userWarned = true;
					ErrorReporter.Default.ReportException(ex);
				}
			}
			finally
			{
				if (safeModeValue)
				{
					ProgressUtils.InvokeLaterOnUIThread(() => SafeMode = true);
				}
			}
		}

		protected override void WriteToDisk()
		{
			if (writeScope is null)
			{
				throw new InvalidOperationException
					("Attempting to save read-only default safe mode settings.");
			}

			try
			{
				if (!Directory.Exists(Path.GetDirectoryName(fileFullPath)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(fileFullPath));
				}
				UnsafeItems items = new UnsafeItems()
				{
					Items = IsSameAsDefault ? new List<string>(new[] {defaultSettingsItemPath}) :
						unsafeItemPaths.ToList()
				};

				Memento.SetXml(items, fileFullPath);
			}
			catch (Exception ex)
			{
				if (!userWarned)
				{
					userWarned = true;
					ErrorReporter.Default.ReportException(ex);
				}
			}
		}
		#endregion
		#region class UnsafeItems
		/// <summary>
		/// Container for serialized items
		/// </summary>
		[Serializable]
		[XmlRoot("UnsafeItems")]
		public sealed class UnsafeItems
		{
			[XmlElement("Item")]
			#pragma warning disable 649
			public List<string> Items;
			#pragma warning restore 649
		}

		/// <summary>
		/// Container for serialized items
		/// </summary>
		[Serializable]
		[XmlRoot("UnblockableItems")]
		public sealed class Unblockable
		{
			[XmlElement("Item")]
			#pragma warning disable 649
			public List<string> Items;
			#pragma warning restore 649
		}
		#endregion

		/// <summary>
		/// Event fired when safe mode changes
		/// </summary>
		public event EventHandler SafeModeChanged;

		/// <summary>
		/// Event fired to indicate that the list of unsafe items has been changed
		/// </summary>
		public event EventHandler UnsafeItemsChanged;
	}
}
