/*
 * Localizes WinForms controls from per-language XML or XLIFF data files and keeps the loaded
 * language, font and right-to-left settings in shared static and instance state. Ctrl walks a
 * control's component tree through FindSubComponents, builds one updater per localizable string
 * with FindSingleComponentLoc, and applies each updater through the indexer, which looks up the
 * key in the loaded LocLanguage and falls back to the key's default text. Setting LanguageId loads
 * the language file, then re-runs the registered updaters through Update.
 * FindControlTypeLocKeysImpl reuses Ctrl in a capture mode. It constructs a control type, collects
 * that type's keys, and aborts construction with CaptureFinishedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PtxUtils;
using PtxUtils.UI;

namespace NetLoc
{
	/// <summary>
	/// A localizer implementation that is needed for Paratext. It is nearly same as IcuLocalizer class but has some changes which are specific to Paratext.
	/// </summary>
	public class ParatextLocalizer : Localizer
	{
		#region Constructor
		/// <summary>
		/// Runs Initialize once per AppDomain, so Default exists before any control is localized.
		/// </summary>
		static ParatextLocalizer()
		{
			Initialize();
		}

		/// <summary>
		/// The fields read by the LanguageId setter (disableWorkingDirectoryLocalizations,
		/// LocDataPath) are assigned first, because that setter loads files and runs Update
		/// immediately.
		/// </summary>
		public ParatextLocalizer(string locDataPath, string languageId, bool markMachineTranslations = false, bool disableWorkingDirectoryLocalizations = false)
		{
			this.disableWorkingDirectoryLocalizations = disableWorkingDirectoryLocalizations;
			LocDataPath = locDataPath;
			if (locDataPath != null)
			{
				if (!Directory.Exists(locDataPath))
				{
					Directory.CreateDirectory(locDataPath);
				}
			}

			// With no explicit id, the current culture's first two characters are used, so "pt-BR"
			// becomes "pt". An empty culture name, as with the invariant culture, becomes "en".
			if (languageId != null)
			{
				LanguageId = languageId;
			}
			else
			{
				var currentCultureLanguageId = CultureInfo.CurrentCulture.Name;
				LanguageId = string.IsNullOrEmpty(currentCultureLanguageId) ? "en" : currentCultureLanguageId.Substring(0, 2);
			}
			MarkMachineTranslations = markMachineTranslations;
		}
		#endregion

		#region Properties
		public override LocLanguage LocLanguage
		{
			get { return locLanguage; }
		}

		/// <summary>
		/// The language files are read on first access and cached until ClearAllLanguages drops the
		/// cache.
		/// </summary>
		public IEnumerable<LocLanguage> Languages
		{
			get
			{
				if (allLanguages == null)
					allLanguages = new List<LocLanguage>(LocalizerEx.ReadLanguageFiles(this));
				return allLanguages;
			}
		}

		public Icon Icon { get; set; }
		/// <summary>
		/// When on, English is shown with a '#' prepended to those strings that have been translated by a
		/// machine translator.
		/// </summary>
		public bool MarkMachineTranslations { get; }

		public string LocDataPath { get; }
		public string ScreenCapturePath { get; set; }
		/// <summary>
		/// Null when Default holds a Localizer of another type, so callers use null-conditional
		/// access.
		/// </summary>
		public static ParatextLocalizer DefaultInternal => Default as ParatextLocalizer;

		/// <summary>
		/// Shared by all instances. It is set by the LanguageId setter and applied to controls as
		/// they are scanned. Null leaves the controls' own fonts alone.
		/// </summary>
		public static Font LocFont { get; private set; }
		#endregion

		#region Events

		public override event EventHandler LanguageChanged;
		public override event EventHandler<ControlLocalizedEventArgs> ControlLocalized;

		#endregion

		#region Static methods
		/// <summary>
		/// The instance created here has no data path, so its LanguageId setter leaves locLanguage
		/// null and the indexer returns each key's default text.
		/// </summary>
		public static void Initialize()
		{
			Default = new ParatextLocalizer(null, null, false);
			FindControlTypeLocKeys = FindControlTypeLocKeysImpl;
		}

		protected override void LocalizeControl(Control ctrl)
		{
			Ctrl(ctrl);
		}

		/// <summary>
		/// Applies direction settings, builds the updaters for the control's whole component tree,
		/// and applies them once. These updaters are not added to locUpdaters, so Update does not
		/// revisit them. In capture mode it only collects keys.
		/// </summary>
		public static void Ctrl(Control ctrl)
		{
			if (Default == null)
				return;
			// Set on the control passed in. The RightToLeftLayout flags of forms, tabs, list views
			// and tree views are set separately below.
			ctrl.RightToLeft = Localizer.RightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
			var form = ctrl as Form;
			if (form != null)
			{
				form.RightToLeftLayout = Localizer.RightToLeft;
				SetRightToLeftLayout(form.Controls);
				// Panel contents are mirrored only while the form is not yet visible.
				if (!form.Visible)
					UpdateLocationInPanels(form);
			}

			var updaters = FindControlLoc(ctrl);
			// captureType is non-null only while FindControlTypeLocKeysImpl scans a type. Every
			// control built during that scan reaches here, and none of them is localized.
			if (captureType != null)
			{
				if (ctrl.GetType() == captureType)
				{
					foreach (var updater in updaters
						.Where(l => l.LocKey.DefaultValue.Length > 0))
					{
						// Keys with an empty default are skipped, so controls with no text add
						// nothing.
						capturedKeys.Add(updater.LocKey);
					}
					ctrl.Dispose();
					// The exception unwinds out of the constructor that FindControlTypeLocKeysImpl
					// invoked. It arrives there wrapped in a TargetInvocationException and ends
					// the scan.
					throw new CaptureFinishedException();
				}

				// Only instantiate the control type we're interested in, but still
				// dispose of all controls instantiated for scanning to save memory
				return;
			}

			var keyForm = ctrl as Form;
			if (keyForm != null)
			{
				Form theForm = keyForm;
				// The hotkey handler is attached only on a localization before the form is shown,
				// so a later call while the form is visible does not add a second handler.
				if (!theForm.Visible)
				{
					theForm.KeyPreview = true;
					theForm.KeyDown += Localizer_KeyDown;
				}
			}

			// Each updater writes indexer results into its target. ControlLocalized is then raised
			// with the default instance as sender.
			foreach (LocUpdater updater in updaters)
				updater.Update(Default);
			DefaultInternal?.ControlLocalized?.Invoke(DefaultInternal, new ControlLocalizedEventArgs
				{Control = ctrl, Name = ctrl.Name});
		}

		/// <summary>
		/// Recurses through every nested collection, so deeply nested tab controls, list views and
		/// tree views are also set.
		/// </summary>
		private static void SetRightToLeftLayout(Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				switch (control)
				{
					case TabControl tabControl:
						tabControl.RightToLeftLayout = Localizer.RightToLeft;
						break;

					case ListView listView:
						listView.RightToLeftLayout = Localizer.RightToLeft;
						break;
					
					case TreeView treeView:
						treeView.RightToLeftLayout = Localizer.RightToLeft;
						break;
				}

				SetRightToLeftLayout(control.Controls);
			}
		}

		/// <summary>
		/// Does nothing in left-to-right mode. It recurses into every child, so panels inside
		/// panels are mirrored as well.
		/// </summary>
		private static void UpdateLocationInPanels(Control parent)
		{
			if (!Localizer.RightToLeft)
			{
				return;
			}

			foreach (Control control in parent.Controls.Cast<Control>())
			{
				switch (control)
				{
					case Panel panel:
					{
						var type = panel.GetType();
						// The exact-type test excludes Panel subclasses other than TabPage, such
						// as layout panels that arrange their own children.
						if (type == typeof(Panel) || type == typeof(TabPage))
						{
							UpdatePanelControls(panel);
						}

						break;
					}

					case GroupBox groupBox:
						UpdatePanelControls(groupBox);
						break;
				}

				UpdateLocationInPanels(control);
			}
		}

		private static void UpdatePanelControls(Control panel)
		{
			foreach (Control control in panel.Controls.Cast<Control>())
			{
				// Mirrors the control horizontally within its parent. With a panel width of 300, x
				// 20 and width 100, the new x is 300 − 20 − 100 = 180.
				var point = new Point(panel.Width - control.Location.X - control.Width, control.Location.Y);
				control.Location = point;
			}
		}

		/// <summary>
		/// Returns false when the translation lacks any numbered placeholder of the default text.
		/// Through ref, newValue also receives the full-width brace conversion.
		/// </summary>
		public static bool HasAllFormatArguments(string defaultValue, ref string newValue)
		{
			// Full-width braces are turned into ASCII braces so placeholders typed with them still
			// match.
			if (newValue.Contains('｛'))
			{
				newValue = newValue.Replace('｛', '{');
				newValue = newValue.Replace('｝', '}');
			}
			//'{' can occur once and we can have a closing parenthese between opening and clossing '{' hence added [^}] to match.
			bool allMatch = argumentRegex.Matches(defaultValue).Count == argumentRegex.Matches(newValue).Count;
			if (allMatch)
			{
				foreach (Match match in argumentRegex.Matches(defaultValue))
				{
					if (!newValue.Contains(match.Value))
					{
						allMatch = false;
						break;
					}
				}
			}

			// On failure the mismatch is only traced. The indexer then shows the default text
			// instead of the translation.
			if (!allMatch)
			{
				Trace.TraceInformation("### {0}",
					"Localized version of string is missing arguments.\r\nLanguage: " +
					ParatextLocalizer.Default.LanguageIdToFullName(ParatextLocalizer.Default.LanguageId) +
					"\r\nOriginal Value: " + defaultValue + "\r\nLocalized Value: " + newValue);
			}
			
			return allMatch;
		}
		
		#endregion

		/// <summary>
		/// Get default value for item first founds corresponding to item in locUpdaters dictionary
		/// </summary>
		public string GetDefaultTextForItem(Component item)
		{
			List<PropertyLocUpdater> updaters;
			// locUpdaters is read under the same lock the register methods and Update take.
			lock (syncLock)
			{
				updaters = locUpdaters.OfType<PropertyLocUpdater>()
					.Where(lu => lu.IsForObject(item) && lu.IsForTextProperty).ToList();
			}

			// Returns an empty string when no registered updater targets the item's Text property.
			// Otherwise it returns the first match's default value.
			if (updaters.Count <= 0)
				return "";

			return updaters?[0].LocKey.DefaultValue;
		}

		/// <summary>
		/// Deletes language file from a specified Save Location. Save location is LocDataPath by default.
		/// </summary>
		public void DeleteLanguage(string langId, string customFileSavePath = null)
		{
			File.Delete(GetLocLanguagePath(langId, customFileSavePath));
		}

		/// <summary>
		/// Creates new language file at a specified Save Location. Save location is LocDataPath by default.
		/// </summary>
		public void CreateLanguage(string langId, string langName, string customFileSavePath = null)
		{
			ErrorUtils.LogParameters("langId", langId, "langName", langName, "customFileSavePath", customFileSavePath);
			LocLanguage newLoc = new LocLanguage();
			newLoc.Id = langId;
			newLoc.CombinedName = langName;
			// GetLocLanguagePath falls back to ".xml" when no ".xlf" exists, so a new file gets
			// the ".xml" extension unless an ".xlf" file is already at that path.
			newLoc.Save(GetLocLanguagePath(langId, customFileSavePath));
		}

		/// <summary>
		/// Copies a language file to a specified Save Location. Save location is LocDataPath by default.
		/// </summary>
		public void CopyLanguage(string langId, string langName, string customFileSavePath = null)
		{
			ErrorUtils.LogParameters("langId", langId, "langName", langName, "customFileSavePath", customFileSavePath);
			// The target file is created empty first, so the read below always has a file to open.
			if (!File.Exists(GetLocLanguagePath(langId, customFileSavePath)))
				CreateLanguage(langId, langName, customFileSavePath);
			var copyLocLang = XLiffFileUtils.ReadLocLanguageData(GetLocLanguagePath(langId, customFileSavePath));
			// Entries of the currently loaded language overwrite entries with the same path in the
			// target. Entries present only in the target are kept.
			foreach (LocLanguageEntry entry in locLanguage.Entries)
				copyLocLang[entry.Path] = entry.Value;
			copyLocLang.Save(GetLocLanguagePath(copyLocLang.Id, customFileSavePath));
		}

		public void MergeLocData(string path, string customFileSavePath = null)
		{
			LocLanguage mergeLocLanguage;
			try
			{
				mergeLocLanguage = XLiffFileUtils.ReadLocLanguageData(path);
				// A null result returns without an alert. Only a thrown exception shows the
				// warning.
				if (mergeLocLanguage == null) return;
			}
			catch (Exception)
			{
				Alert.Show(Str("ParatextLocalizer_validFile", "Unable to read selected file, make sure file is a valid localization file"),
							Str("ParatextLocalizer_name", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
				return;			
			}
		
			// The destination is chosen by the language id stored in the merged file, not by the
			// source file name.
			if (!File.Exists(GetLocLanguagePath(mergeLocLanguage.Id, customFileSavePath)))
				CreateLanguage(mergeLocLanguage.Id, mergeLocLanguage.CombinedName, customFileSavePath);
			string destinationPath = GetLocLanguagePath(mergeLocLanguage.Id, customFileSavePath);
			var locLanguageDest = XLiffFileUtils.ReadLocLanguageData(destinationPath);
			if (locLanguageDest == null)
			{
				Alert.Show(Str("ParatextLocalizer_error", "Unable to read the destination language file: ") + destinationPath,
							Str("ParatextLocalizer_name2", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
				return;
			}
			// Entries without a path are skipped. All others overwrite the destination's values
			// for the same path.
			foreach (LocLanguageEntry entry in mergeLocLanguage.Entries.Where(e=>e.Path != null))
				locLanguageDest[entry.Path] = entry.Value;

			// A non-XLIFF destination is saved in place in its own format.
			if (!XLiffFileUtils.IsXLiffFile(destinationPath))
			{
				locLanguageDest.Save(GetLocLanguagePath(locLanguageDest.Id, customFileSavePath));
				return;
			}
			// An XLIFF destination is rewritten at the ".xlf" path, with the keys already in that
			// file passed along to the writer.
			XLiffFileUtils.SaveXLiffFile(GetLocLanguagePath(locLanguageDest.Id, customFileSavePath, forceXLiff: true),
				locLanguageDest, XLiffFileUtils.ReadXLiffAsLocKeys(destinationPath),
				Application.ProductName, Application.ProductVersion);
		}

		public void Update()
		{
			lock (syncLock)
			{
				var stillExisting = new List<LocUpdater>(locUpdaters.Count);
				// Orders PropertyLocUpdater instances before all other updaters, so property
				// updates run first.
				locUpdaters.Sort((u1, u2) => { return u1 is PropertyLocUpdater && !(u2 is PropertyLocUpdater) ? -1 : u2 is PropertyLocUpdater && !(u1 is PropertyLocUpdater) ? 1 : 0; });
				// Each updater runs once. Updaters returning false, such as those whose target was
				// collected or disposed, are dropped from the list.
				stillExisting.AddRange(locUpdaters.Where(t => t.Update(this)));
				locUpdaters = stillExisting;
			}
		}

		public string VerseRefDirectionMarks(string verseText)
		{
			return verseText.RemoveDirectionMarkers();
		}

		private static void Localizer_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+Alt+Shift+L opens the editor for the form's keys. Ctrl+Alt+F2 opens a screen
			// capture window for the form.
			if (e.Alt && e.Control && e.Shift && e.KeyCode == Keys.L)
			{
				var form = sender as Form;
				if (form == null)
					return;
				// The editor is not offered when there is no data folder to save edits into.
				if (DefaultInternal?.LocDataPath == null)
				{
					return;
				}
				List<LocKey> allKeys = new List<LocKey>();
				SerializableDictionary<string, string> defaultValues = new SerializableDictionary<string, string>();
				// Collects the keys of the form's type through the capture mechanism, not from the
				// live form.
				FindAllLocKeysInType(allKeys, form.GetType(), defaultValues);
				using (var dlg = new LocDataEditorForm(DefaultInternal, allKeys))
				{
					dlg.ShowDialog();
				}

				// Re-localizes the live form so edits made in the editor appear at once.
				ParatextLocalizer.Ctrl(form);
				e.Handled = true;
			}
			else if (e.Alt && e.Control && e.KeyCode == Keys.F2)
			{
				var form = sender as Form;
				if (form == null)
					return;
				// The capture window is shown modeless and is not disposed here.
				var dlg = new ScreenCaptureForm(form);
				dlg.Show();
				e.Handled = true;
			}
		}

		private static List<LocUpdater> FindControlLoc(Control ctrl)
		{
			// Keys take the form "<namespace>.<control name>.<child name>.<property>". For a form
			// named MainForm in namespace App.Forms, a button uiOk yields
			// "App.Forms.MainForm.uiOk.Text".
			return FindComponentLoc(ctrl, $"{ctrl.GetType().Namespace}.{ctrl.Name}.");
		}

		private static List<LocUpdater> FindComponentLoc(IComponent comp, string keyPrefix)
		{
			// All updaters share the list of components, so the ToolTip branch can find its
			// sibling controls.
			var components = FindSubComponents(comp);
			var locs = new List<LocUpdater>();
			foreach (var component in components)
			{
				FindSingleComponentLoc(locs, components, component, keyPrefix);
			}

			return locs;
		}

		private static void FindSingleComponentLoc(List<LocUpdater> locs, List<IComponent> comps, IComponent comp, string keyPrefix)
		{
			// A component can match several branches below. A ListBox, for example, gets both a
			// Text updater and per-item updaters.
			if (comp is Control control)
			{
				// Set font
				if (LocFont != null)
				{
					control.Font = LocFont;
				}

				// Add text property
				if (!(comp is MenuStrip) && !(comp is NumericUpDown) && control.Name.Length > 0 && control.Text.Length > 0)
				{
					// Controls with an empty name or empty text get no Text key. MenuStrip and
					// NumericUpDown are excluded entirely.
					locs.Add(new PropertyLocUpdater(keyPrefix + control.Name + ".Text", control, controlTextProp));
				}

				// Only string properties marked with LocalizeAttribute are localized, including
				// non-public ones.
				PropertyInfo[] props = comp.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				foreach (var prop in props)
				{
					if (prop.PropertyType != typeof (string) || prop.GetCustomAttributes(typeof (LocalizeAttribute), false).Length == 0)
						continue;
					locs.Add(new PropertyLocUpdater(keyPrefix + control.Name + "." + prop.Name, control, prop));
				}

				// File dialogs held in fields of the control are keyed by field name, not control
				// name, and only when a title is set.
				var fields = control.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				foreach (var field in fields)
				{
					if (field.GetValue(control) is FileDialog fileDialog)
					{
						var title = fileDialog.Title;

						if (!string.IsNullOrEmpty(title))
						{
							locs.Add(new PropertyLocUpdater(keyPrefix + field.Name + ".Title", fileDialog, fileDialogTitleProp));
						}
					}
				}
			}

			if (comp is ToolStripItem item)
			{
				// Set font
				if (LocFont != null)
				{
					item.Font = LocFont;
				}

				// Add text property
				if (!string.IsNullOrEmpty(item.Name) && !string.IsNullOrEmpty(item.Text))
				{
					// Tool strip items need a name and non-empty text. The tooltip and shortcut
					// display string are added under the same condition.
					locs.Add(new PropertyLocUpdater(keyPrefix + item.Name + ".Text", item, toolStripItemTextProp));
				}

				// Add the tooltip text
				if (!string.IsNullOrEmpty(item.Name) && !string.IsNullOrEmpty(item.ToolTipText))
				{
					locs.Add(new PropertyLocUpdater(keyPrefix + item.Name + ".ToolTipText", item, toolStripItemToolTipTextProp));
				}

				// Add the menu item's shortcut key display string
				if (comp is ToolStripMenuItem menuItem && !string.IsNullOrEmpty(item.Name) &&
				    !string.IsNullOrEmpty(menuItem.ShortcutKeyDisplayString))
				{
					locs.Add(new PropertyLocUpdater(keyPrefix + item.Name + ".ShortcutKeyDisplayString", item, toolStripMenuItemShortcutKeyDisplayStringProp));
				}
			}

			if (comp is ListBox box)
			{
				// Set font
				if (LocFont != null)
				{
					box.Font = LocFont;
				}

				// Only string items are localized, each keyed by its position, such as
				// "...uiList.Items[2]". Reordering the items changes which key applies.
				for (var i = 0; i < box.Items.Count; ++i)
				{
					if (!(box.Items[i] is string))
						continue;
					// The index is passed to the collection's Item indexer property when the
					// updater reads and writes the item.
					locs.Add(new PropertyLocUpdater($"{keyPrefix}{box.Name}.Items[{i}]", box.Items, listBoxItemProp, i));
				}
			}

			if (comp is ComboBox comboBox)
			{
				// Set font
				if (LocFont != null)
				{
					comboBox.Font = LocFont;
				}

				// Handles ComboBox items with the same position-based keys as the ListBox branch.
				for (var i = 0; i < comboBox.Items.Count; ++i)
				{
					if (!(comboBox.Items[i] is string))
						continue;
					locs.Add(new PropertyLocUpdater($"{keyPrefix}{comboBox.Name}.Items[{i}]", comboBox.Items, comboBoxItemProp, i));
				}
			}

			if (comp is DataGridViewColumn column)
			{
				// Columns need both a name and header text. The font goes on the owning grid.
				if (!string.IsNullOrEmpty(column.Name) && !string.IsNullOrEmpty(column.HeaderText))
				{
					// Set font
					if (LocFont != null && column.DataGridView != null)
						column.DataGridView.Font = LocFont;

					locs.Add(new PropertyLocUpdater(keyPrefix + column.Name + ".HeaderText", column, dataGridViewColumnHeaderTextProp));
				}
			}

			if (comp is ColumnHeader header)
			{
				if (!string.IsNullOrEmpty(header.Text) && header.ListView != null)
				{
					// Set font
					if (LocFont != null)
						header.ListView.Font = LocFont;

					// Headers are keyed by the owning list view's name and the column index, such
					// as "...uiList.Header[0]". Headers with no list view are skipped.
					locs.Add(new PropertyLocUpdater($"{keyPrefix}{header.ListView.Name}.Header[{header.Index}]", header, listBoxHeaderTextProp));
				}
			}

			if (comp is ToolTip toolTip)
			{
				// Tooltips are found by asking the ToolTip for each control in the same scanned
				// tree. Controls with no tooltip text are skipped.
				foreach (var siblingControl in comps.OfType<Control>())
				{
					var text = toolTip.GetToolTip(siblingControl);
					if (text != "")
					{
						var toolTipKey = new LocKey(keyPrefix + siblingControl.Name + ".ToolTip", text);
						// A weak reference lets the control be collected. After that the update
						// action does nothing.
						var ctrl = new WeakReference(siblingControl);
						locs.Add(new ActionLocUpdater<ToolTip>(toolTip, delegate (ToolTip obj, Localizer loc)
						{
							var c = (Control)ctrl.Target;
							if (c != null)
								obj.SetToolTip(c, loc[toolTipKey]);

						}, toolTipKey));
					}
				}
			}
		}

		/// <summary>
		/// Flattens a component and its descendants into one list with the component itself first.
		/// Items of tool strips and drop-downs, grid columns, list view headers and container
		/// components are included.
		/// </summary>
		public static List<IComponent> FindSubComponents(IComponent comp)
		{
			var components = new List<IComponent>();

			switch (comp)
			{
				// Special case for automatically generated controls
				case ToolStripControlHost host:
					// A hosted control takes the host's name and is not scanned further. The host
					// alone is returned.
					components.Add(host);
					comp = host.Control;
					host.Control.Name = host.Name;
					return components;

				default:
					components.Add(comp);
					break;
			}

			if (comp is ToolStrip strip)
			{
				foreach (ToolStripItem item in strip.Items)
				{
					components.AddRange(FindSubComponents(item));
				}
			}

			if (comp is Control control)
			{
				// Nested UserControls are listed but not descended into, so their children get no
				// keys under this prefix.
				foreach (Control child in control.Controls)
				{
					// don't go into sub UserControls
					if (!(child is UserControl))
						components.AddRange(FindSubComponents(child));
					else
						components.Add(child);
				}
			}

			if (comp is ToolStripDropDownItem dropDownItem)
			{
				foreach (ToolStripItem item in dropDownItem.DropDownItems)
				{
					components.AddRange(FindSubComponents(item));
				}
			}

			if (comp is DataGridView gridView)
				foreach (DataGridViewColumn col in gridView.Columns)
					components.AddRange(FindSubComponents(col));

			if (comp is ListView listView)
				foreach (ColumnHeader header in listView.Columns)
					components.AddRange(FindSubComponents(header));

			// The designer-style private "components" container holds non-control components such
			// as ToolTips, which are otherwise unreachable from the control tree.
			var field = comp.GetType().GetField("components", BindingFlags.NonPublic | BindingFlags.Instance);
			if (field != null && field.FieldType == typeof (IContainer))
			{
				var container = (IContainer)field.GetValue(comp);
				if (container != null)
				{
					foreach (IComponent subComp in container.Components)
					{
						components.AddRange(FindSubComponents(subComp));
					}
				}
			}

			return components;
		}

		private class PropertyLocUpdater : LocUpdater
		{
			private readonly LocKey locKey;
			private readonly WeakReference objRef;
			private readonly PropertyInfo prop;
			private readonly object[] index;

			/// <param name="path">The path (using an XPath-like syntax).</param>
			/// <param name="obj">The object.</param>
			/// <param name="prop">The property.</param>
			/// <param name="index">The index.</param>
			public PropertyLocUpdater(string path, object obj, PropertyInfo prop, params object[] index)
			{
				// An empty index array becomes null, so non-indexed properties get the plain
				// GetValue and SetValue call.
				this.index = index.Length > 0 ? index : null;
				this.prop = prop;
				// The property's current text becomes the key's default value. Non-string or null
				// values give an empty default.
				locKey = new LocKey(path, prop.GetValue(obj, this.index) as string ?? "");
				// We need to keep a weak reference to the object for which we're updating the property
				// so that it can be garbage collected
				objRef = new WeakReference(obj);
			}

			/// <summary>
			/// Determines whether this updater is for the specified object.
			/// </summary>
			public bool IsForObject(object obj)
			{
				// A collected target matches nothing.
				var o = objRef.Target;
				if (o == null)
					return false;
				return (o == obj);
			}

			/// <summary>
			/// Gets a value indicating whether this instance is for text property.
			/// </summary>
			public bool IsForTextProperty
			{
				// Only Control.Text and ToolStripItem.Text count, which is what
				// GetDefaultTextForItem filters on.
				get { return prop == toolStripItemTextProp || prop == controlTextProp; }
			}

			public LocKey LocKey => locKey;

			public bool Update(Localizer localizer)
			{
				// Returning false tells Update to drop this updater. A collected target or a
				// disposed control both do so.
				var obj = objRef.Target;
				if (obj == null)
					return false;
				var c = obj as Control;
				if (c != null && c.IsDisposed)
					return false;
				try
				{
					// A failing setter is swallowed and the updater is kept for later updates.
					prop.SetValue(obj, localizer[locKey], index);
				}
				catch (TargetInvocationException)
				{
					return true;
				}

				return true;
			}

			public override string ToString()
			{
				return LocKey.ToString();
			}
		}

		/// <summary>
		/// Reflection lookups cached once. "Item" is the indexer property of the item collections,
		/// used with an index argument.
		/// </summary>
		private static readonly PropertyInfo controlTextProp = typeof (Control).GetProperty("Text");
		private static readonly PropertyInfo toolStripItemTextProp = typeof (ToolStripItem).GetProperty("Text");
		private static readonly PropertyInfo listBoxItemProp = typeof (ListBox.ObjectCollection).GetProperty("Item");
		private static readonly PropertyInfo listBoxHeaderTextProp = typeof (ColumnHeader).GetProperty("Text");
		private static readonly PropertyInfo comboBoxItemProp = typeof (ComboBox.ObjectCollection).GetProperty("Item");
		private static readonly PropertyInfo fileDialogTitleProp = typeof(FileDialog).GetProperty("Title");
		private static readonly PropertyInfo toolStripItemToolTipTextProp = typeof(ToolStripItem).GetProperty("ToolTipText");
		private static readonly PropertyInfo toolStripMenuItemShortcutKeyDisplayStringProp = typeof (ToolStripMenuItem).GetProperty("ShortcutKeyDisplayString");
		private static readonly PropertyInfo dataGridViewColumnHeaderTextProp = typeof (DataGridViewColumn).GetProperty("HeaderText");

		// Cached regular expressions
		private static readonly Regex argumentRegex = new Regex("{\\d+[^}]*}", RegexOptions.Compiled);

		/// <summary>
		/// Cached result of Languages. ClearAllLanguages sets it back to null.
		/// </summary>
		private List<LocLanguage> allLanguages;
		/// <summary>
		/// Static capture state shared by Ctrl and FindControlTypeLocKeysImpl. It holds only one
		/// scan at a time.
		/// </summary>
		private static readonly List<LocKey> capturedKeys = new List<LocKey>();
		private static Type captureType;
		/// <summary>
		/// While true, the indexer returns default texts, so controls built during a scan keep
		/// their designer strings.
		/// </summary>
		private bool suspendLocalization;
		private string languageId;
		private readonly bool disableWorkingDirectoryLocalizations;
		public delegate void LanguageMenuSelectedDelegate(string languageId);
		public RecordMissingLocalizationDelegate recordMissingLocalization;
		public delegate void RecordMissingLocalizationDelegate(string languageId, string path, string defaultValue);

		/// <summary>
		/// Filled only through the register methods and always accessed under syncLock.
		/// </summary>
		private List<LocUpdater> locUpdaters = new List<LocUpdater>();
		private object syncLock = new object();

		internal LocLanguage locLanguage;
		#region Overrides

		/// <summary>
		/// Sets the language.
		/// </summary>
		public override string LanguageId
		{
			get
			{
				return languageId;
			}
			set
			{
				// The new id is stored before loading, but it is replaced with "en" when no file
				// for it is found.
				languageId = value;

				// Without a data folder or id, nothing is loaded. Neither LanguageChanged nor
				// Update runs.
				if (LocDataPath == null || string.IsNullOrEmpty(value))
				{
					locLanguage = null;
					return;
				}

				// The previous language must not survive a switch to one that has no file.
				locLanguage = null;
				// try to get it from the main directory
				var locLanguagePath = GetLocLanguagePath(languageId);
				// check if we have a customized version
				var customLocLanguagePath = Path.Combine(Environment.CurrentDirectory, "LocData", Path.GetFileName(locLanguagePath));
				// The copy in the working directory's LocData folder wins when the main file is
				// missing or older, unless working-directory localizations are disabled.
				if (!disableWorkingDirectoryLocalizations && ((File.Exists(customLocLanguagePath) && File.Exists(locLanguagePath) && File.GetLastWriteTime(customLocLanguagePath) > File.GetLastWriteTime(locLanguagePath))
					|| (File.Exists(customLocLanguagePath) && !File.Exists(locLanguagePath))))
				{
					locLanguage = XLiffFileUtils.ReadLocLanguageData(customLocLanguagePath);
				}
				else if (File.Exists(GetLocLanguagePath(languageId)))
				{
					locLanguage = XLiffFileUtils.ReadLocLanguageData(GetLocLanguagePath(languageId));
				}
				else if (disableWorkingDirectoryLocalizations)
				{
					// When working-directory files are disabled and no file exists, an empty
					// language is used. Every lookup then falls back to the key defaults, and the
					// id is not changed to "en".
					locLanguage = new LocLanguage();
				}

				// Fallback order: English in the data folder, then English in the working
				// directory, then the built-in minimal entries.
				if (locLanguage == null)
				{
					if (!File.Exists(GetLocLanguagePath("en")))
					{
						var workDirLocPath =
							GetLocLanguagePath("en", Path.Combine(Environment.CurrentDirectory, "LocData"));
						if (!File.Exists(workDirLocPath))
						{
							locLanguage = CreateMinimalEnglishLocs();
						}
						else
						{
							locLanguage = XLiffFileUtils.ReadLocLanguageData(workDirLocPath);
						}
					}
					else
					{
						locLanguage = XLiffFileUtils.ReadLocLanguageData(GetLocLanguagePath("en"));
					}
					languageId = "en";
				}
				// Raised before the font and direction are set and before registered updaters run.
				LanguageChanged?.Invoke(this, EventArgs.Empty);

				// Only the "km" language uses a specific font family. If that font cannot be
				// created, or for any other language, LocFont is cleared.
				if (languageId == "km")
				{
					// Khmer
					try
					{
						var fontFamily = new FontFamily("Khmer OS System");
						LocFont = new Font(fontFamily, SystemFonts.DefaultFont.Size);
					}
					catch (Exception)
					{
						LocFont = null; // default to the system default font
					}
				}
				else
				{
					LocFont = null;
				}
				
				PtxUtils.UI.Progress.ProgressUtilsImpl.RightToLeft = locLanguage.RightToLeft;
				// Re-applies all registered updaters with the newly loaded language.
				Update();
			}
		}

		private static LocLanguage CreateMinimalEnglishLocs()
		{
			// Used only when no English file exists in either location. It supplies a few entries
			// whose texts differ from their keys' defaults.
			LocLanguage english = new LocLanguage();
			english.Entries = new[]
			{
				new LocLanguageEntry("Paratext.Users.ProjectUser+Roles.Consultant",
					"Consultant/Reviewer/Archivist/Typesetter"),
				new LocLanguageEntry("Paratext.Users.ProjectUser+Roles.TeamMember",
					"Translator"),
				new LocLanguageEntry("Paratext.ToolsMenu.WordListForm+SortOrders.WordCount",
					"Word Count"),
				new LocLanguageEntry("Paratext.ToolsMenu.WordListForm+SortOrders.WordLength",
					"Word Length"),
				new LocLanguageEntry("Paratext.ToolsMenu.WordListForm+SortOrders.EndOfWord",
					"End Of Word"),
				new LocLanguageEntry(
					"Paratext.ToolsMenu.WordListForm+SortOrders.SpellingStatus",
					"Spelling Status"),
				new LocLanguageEntry(
					"Paratext.MainForm.uiHelpSynchronize_Click.&quot;Update succeeded.&quot;",
					"Update successful"),
				new LocLanguageEntry(
					"HelpSystem.HelpBrowserForm.uiOptionsSynchronize_Click.&quot;Help update succeeded&quot;",
					"Help Update successful"),

			};
			return english;
		}

		public override string this[LocKey key, string fallbackKey = null]
		{
			get
			{
				// Suspension during type scanning returns designer defaults before any lookup.
				if (suspendLocalization)
					return key.DefaultValue;

				if (languageId == null || locLanguage == null)
					return key.DefaultValue;

				// The primary key path is tried first, then the caller's fallback key.
				var value = locLanguage[key.Path];

				if (value == null && fallbackKey != null)
				{
					value = locLanguage[fallbackKey];
				}

				if (value == null)
				{
					// Missing translations are reported to the optional callback, except for the
					// one listed path and paths starting with "LocalizedId.".
					if (key.Path != "HelpSystem.GuideStepControl.uiLabel.Text" && !key.Path.StartsWith("LocalizedId.", StringComparison.Ordinal))
						recordMissingLocalization?.Invoke(languageId, key.Path, key.DefaultValue);
					return key.DefaultValue;
				}

				// The leading '#' of a machine translation stays only when they are to be marked.
				if (!MarkMachineTranslations && value.StartsWith("#", StringComparison.Ordinal))
					value = value.Substring(1);

				// A translation that loses any placeholder is rejected in favor of the default
				// text.
				if (!HasAllFormatArguments(key.DefaultValue, ref value))
					return key.DefaultValue;

				return value;
			}
		}
		#endregion

		public void ClearAllLanguages()
		{
			// The next read of Languages reads the files again.
			allLanguages = null;
		}

		[Obsolete("This functionality is no longer maintained")]
		public override void RegisterLocUpdater(LocUpdater locUpdater)
		{
			// Added to the list that Update walks. The updater is not applied until the next
			// Update.
			lock (syncLock)
			{
				locUpdaters.Add(locUpdater);
			}
		}

		[Obsolete("This functionality is no longer maintained")]
		public override void UnregisterLocUpdater(LocUpdater locUpdater)
		{
			lock (syncLock)
			{
				locUpdaters.Remove(locUpdater);
			}
		}

		[Obsolete("This functionality is no longer maintained")]
		public override void RegisterAndUpdateLocUpdater(LocUpdater locUpdater)
		{
			lock (syncLock)
			{
				locUpdaters.Add(locUpdater);
			}
			// Applied once immediately, outside the lock.
			locUpdater.Update(this);
		}

		/// <summary>
		/// Full name for some short two letter codes is not available, create it here for such codes(Like "de").
		/// Otherwise returns the langId itself as full langName
		/// </summary>
		public override string LanguageIdToFullName(string langId)
		{
			// Eight ids get localized display names. Any other id, including region variants such
			// as "pt-BR", is returned unchanged.
			switch (langId)
			{
				case "de":
					return Str("ParatextLocalizer_de", "German");
				case "en":
					return Str("ParatextLocalizer_en", "English");
				case "es":
					return Str("ParatextLocalizer_es", "Spanish");
				case "fr":
					return Str("ParatextLocalizer_fr", "French");
				case "pt":
					return Str("ParatextLocalizer_pt", "Portuguese");
				case "ru":
					return Str("ParatextLocalizer_ru", "Russian");
				case "zh-Hans":
					return Str("ParatextLocalizer_Hans", "Chinese(Simplified)");
				case "zh-Hant":
					return Str("ParatextLocalizer_Hant", "Chinese(Traditional)");
			}

			return langId;
		}

		/// <summary>
		/// Save Location is LocDataPath unless specified
		/// </summary>
		/// <returns>full path of loc language with respective version(.xlf/.xml)</returns>
		private string GetLocLanguagePath(string langId, string customPath = null, bool forceXLiff = false)
		{
			// Prefers ".xlf", then falls back to ".xml" unless forceXLiff is set. For "fr" with
			// only fr.xml present, this returns ".../fr.xml". With neither file present, it also
			// returns ".xml".
			string locLanguagePath = Path.Combine(customPath ?? LocDataPath, langId + ".xlf");
			if (!File.Exists(locLanguagePath) && !forceXLiff)
			{
				locLanguagePath = Path.Combine(customPath ?? LocDataPath, langId + ".xml");
			}

			return locLanguagePath;
		}
		/// <summary>
		/// This method is not thread-safe. Use FindAllLocKeys for this purpose
		/// </summary>
		private static void FindControlTypeLocKeysImpl(List<LocKey> allKeys, Type type)
		{
			// Only Control subclasses with a parameterless constructor, public or not, can be
			// scanned.
			if (!type.IsSubclassOf(typeof (Control)))
				return;

			var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				Type.EmptyTypes, null);
			if (constructor == null)
				return;
			try
			{
				// Capture state is reset so keys from an earlier scan do not leak in.
				capturedKeys.Clear();
				captureType = type;
				if (DefaultInternal != null)
					DefaultInternal.suspendLocalization = true;

				// Open generic and abstract types cannot be instantiated and add no keys.
				if (!constructor.DeclaringType.ContainsGenericParameters
					&& !constructor.ContainsGenericParameters
					&& !constructor.DeclaringType.IsAbstract)
				{
					try
					{
						// Construction normally ends in CaptureFinishedException once the control
						// localizes itself through Ctrl.
						var ctrl = (Control)constructor.Invoke(null);
						// Reached only when construction finished without reaching Ctrl for this
						// type, so no keys were captured.
						Trace.TraceWarning("Missing localization for control {0}", ctrl.Name + " - " + type.FullName);
					}
					catch (TargetInvocationException tiex)
					{
						// Only the capture signal and a nested DllNotFoundException are absorbed.
						// Any other failure from the constructor propagates.
						if ((!(tiex.InnerException is CaptureFinishedException)) // Thrown if the control that we're interested in
							// has been found.
																		 &&
							(!(tiex.InnerException.InnerException is DllNotFoundException)) // Thrown sometimes if a control has a
						// reference to a class that has a reference
									// to a dll that doesn't exist.
						)
						{
							// An exception caused by the exception
							// thrown by the constructor that
							// we're interested in not having been
							// called so ignore. For controls such as
							// DropDownContainer the execution will
							// always get as far as creating a
							// NotSupportedException in order to
							// determine if control is docked or not,
							// we're not interested in those exceptions,
							// just the ones that are thrown after the
							// control that we're interested in has been found
							throw;
						}
					}
					// Adds the keys captured during construction, which is empty if the capture
					// never fired.
					allKeys.AddRange(capturedKeys);
				}
			}
			finally
			{
				// Runs even when an exception propagates, so normal localization resumes and later
				// controls are localized again.
				if (DefaultInternal != null)
					DefaultInternal.suspendLocalization = false;
				captureType = null;
			}
		}

		/// <summary>
		/// Signals the end of a capture from inside the scanned control's constructor.
		/// </summary>
		private class CaptureFinishedException : ApplicationException
		{
		}
	}
}
