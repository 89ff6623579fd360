/*
 * Shows a three-tab dialog for managing window layouts: the user's own saved layouts, layouts
 * shared through projects, and legacy layouts. Each tab holds an HTML virtual list that asks for
 * each row's markup by index, read from a sorted local snapshot of the data. Row links carry
 * commands such as "menu:<list>:<row>" or "share:<row>". BeforeNavigate cancels every navigation,
 * selects the row and builds a context menu whose items call the actions. Each action changes data
 * through the layout manager or SharedWindowCollectionManager and then rebuilds the snapshots;
 * changes to own layouts set a flag so Close saves the manager once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.WindowMenu
{
	public class LayoutManagerForm : Form
	{
		/// <summary>
		/// Supplies own and legacy layouts and performs copy, set and delete; Save is called on it
		/// only from btnClose_Click.
		/// </summary>
		private readonly WindowCollectionManager layoutManager;
		/// <summary>
		/// Set by rename, copy, copy-from-shared and delete of own layouts; btnClose_Click reads it
		/// to decide whether to save.
		/// </summary>
		private bool madeLayoutChanges;
		/// <summary>
		/// Sorted snapshot of the manager's layouts; a row index in mySavedLayoutsList is an index
		/// into this list, so it must be rebuilt after every change for rows to match.
		/// </summary>
		private readonly List<KeyValuePair<string, WindowCollectionMemento>> myLayouts = new List<KeyValuePair<string, WindowCollectionMemento>>();
		/// <summary>
		/// Shared rows list the active layouts first and the hidden ones after them, so a hidden
		/// layout's index is the row minus this count; with 3 active and 2 hidden, row 4 is
		/// hiddenSharedLayouts[1].
		/// </summary>
		private readonly List<SharedWindowCollection> activeSharedLayouts = new List<SharedWindowCollection>();
		private readonly List<SharedWindowCollection> hiddenSharedLayouts = new List<SharedWindowCollection>();
		/// <summary>
		/// Filled in OnShown and rebuilt by DeleteParatext8Layout; no Refresh method covers it.
		/// </summary>
		private readonly List<KeyValuePair<string, WindowCollectionMemento>> paratext8Layouts = new List<KeyValuePair<string, WindowCollectionMemento>>();
		/// <summary>
		/// The popup for the latest menu link; it is disposed and replaced each time a menu link is
		/// followed.
		/// </summary>
		private ContextMenuStrip currentMenu;
		/// <summary>
		/// The list whose zoom is copied to the next tab's list when the tab changes.
		/// </summary>
		private Paratext.Base.HtmlVirtualListControl lastActiveList;
		private RecentlyUsedLayouts recentlyUsedLayouts;

		private IContainer components;
		private TabControl tabControl1;
		private TabPage tabMySavedLayouts;
		private TabPage tabSharedWithMe;
		private TabPage tabParatext8Layouts;
		private TableLayoutPanel tableLayoutPanel1;
		private Button btnClose;
		private Paratext.Base.HtmlVirtualListControl mySavedLayoutsList;
		private Paratext.Base.HtmlVirtualListControl sharedLayoutsList;
		private Paratext.Base.HtmlVirtualListControl paratext8LayoutsList;

		/// <summary>
		/// Runs the designer setup and localization; the public constructor chains to it so the
		/// controls exist before handlers are attached.
		/// </summary>
		private LayoutManagerForm()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Wires link handling on all three lists, and Delete-key handling on the own and legacy
		/// lists only; the lists are not filled until OnShown.
		/// </summary>
		public LayoutManagerForm(WindowCollectionManager layoutManager, RecentlyUsedLayouts recentlyUsedLayouts) : this()
		{
			this.layoutManager = layoutManager;
			mySavedLayoutsList.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
			mySavedLayoutsList.HtmlEditor.HtmlEvent += mySavedLayoutsList_HtmlEvent;
			sharedLayoutsList.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
			paratext8LayoutsList.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
			paratext8LayoutsList.HtmlEditor.HtmlEvent += paratext8LayoutsList_HtmlEvent;

			quavitra.HtmlZoomHelper.Setup(mySavedLayoutsList.HtmlEditor, mySavedLayoutsList);
			quavitra.HtmlZoomHelper.Setup(sharedLayoutsList.HtmlEditor, sharedLayoutsList);
			quavitra.HtmlZoomHelper.Setup(paratext8LayoutsList.HtmlEditor, paratext8LayoutsList);

			// The first tab is selected at start, so its list is the initial source of zoom.
			this.lastActiveList = mySavedLayoutsList;
			this.recentlyUsedLayouts = recentlyUsedLayouts;
		}

		/// <summary>
		/// Loads the data when the form is first shown; the layout manager passed to the public
		/// constructor must be set by then.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			RefreshMyLayouts();
			RefreshSharedLayouts();

			// Legacy layouts are loaded here once, sorted by name like the other lists.
			this.paratext8Layouts.AddRange(this.layoutManager.LegacyWindowCollections.OrderBy(kvp => kvp.Key));
			if (this.paratext8Layouts.Count > 0)
			{
				this.paratext8LayoutsList.Css = this.GetCss();
				this.paratext8LayoutsList.ItemCount = this.paratext8Layouts.Count;
			}
			else
			{
				// With no legacy layouts the third tab is removed, so tab index 2 cannot occur
				// afterwards.
				tabControl1.Controls.Remove(tabParatext8Layouts);
			}
		}

		/// <summary>
		/// Builds one row: the encoded name, a share icon link when the layout is shared with any
		/// project, and a menu link; for row 2 the menu link is "menu:mylayouts:2". Out-of-range
		/// rows leave e.Html unset.
		/// </summary>
		private void mySaveLayoutsList_RenderItem(object sender, Paratext.Base.HtmlVirtualListItemRenderEventArgs e)
		{
			if (e.Index < 0 || e.Index >= myLayouts.Count) return;

			var sharedTag = SharedWindowCollectionManager.IsSharedWithAnyProject(myLayouts[e.Index].Key) ? $"<a class='sharedLayout' href='share:{e.Index}'>&nbsp;</a>" : "";
			e.Html = $"<td><span>{WebUtility.HtmlEncode(myLayouts[e.Index].Key)}</span>{sharedTag}</td><td class='menu'><a class='menu' href='menu:mylayouts:{e.Index}'>&nbsp;</a></td>";
		}

		private void sharedLayoutsList_RenderItem(object sender, Paratext.Base.HtmlVirtualListItemRenderEventArgs e)
		{
			// RefreshSharedLayouts keeps at least one row, so with nothing shared, row 0 shows
			// this message instead of a layout; that row has no menu link.
			if (e.Index == 0 && this.activeSharedLayouts.Count + this.hiddenSharedLayouts.Count == 0)
			{
				e.Html = Localizer.Str("LayoutManagerForm_1", "<td>No layouts have been shared with you. You may wish to Send/Receive to download any recently shared layouts.</td>");
				return;
			}

			if (e.Index < 0 || e.Index >= this.activeSharedLayouts.Count + this.hiddenSharedLayouts.Count) return;

			if (e.Index < this.activeSharedLayouts.Count)
			{
				e.Html = $"<td class='activeSharedLayout'>{WebUtility.HtmlEncode(this.activeSharedLayouts[e.Index].DisplayName)}</td><td class='menu'><a class='menu' href='menu:shared:{e.Index}'>&nbsp;</a></td>";
				return;
			}

			// Rows past the active ones map into the hidden list; the menu link still carries the
			// combined row index.
			int hiddenActualIndex = e.Index - this.activeSharedLayouts.Count;
			e.Html = $"<td class='hiddenSharedLayout'>{WebUtility.HtmlEncode(this.hiddenSharedLayouts[hiddenActualIndex].DisplayName)}</td><td class='menu'><a class='menu' href='menu:shared:{e.Index}'>&nbsp;</a></td>";
		}

		private void paratext8LayoutsList_RenderItem(object sender, Paratext.Base.HtmlVirtualListItemRenderEventArgs e)
		{
			if (e.Index < 0 || e.Index >= this.paratext8Layouts.Count) return;

			e.Html = $"<td>{WebUtility.HtmlEncode(this.paratext8Layouts[e.Index].Key)}</td><td class='menu'><a class='menu' href='menu:paratext8:{e.Index}'>&nbsp;</a></td>";
		}

		/// <summary>
		/// Writes layout changes only when an action marked them, then closes with OK.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e)
		{
			if (this.madeLayoutChanges) this.layoutManager.Save();

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Every navigation is cancelled, so links act purely as commands; targets that do not
		/// split into two or three colon-separated parts are ignored.
		/// </summary>
		private void HtmlEditor_BeforeNavigate(object s, quavitra.BeforeNavigateEventArgs e)
		{
			e.Cancel = true;
			var pieces = e.Target.Split(':');
			if (pieces.Length != 2 && pieces.Length != 3) return;

			if (pieces[0] == "menu")
			{
				// The previous menu is disposed and detached from every list before a new one is
				// built, so no list keeps a reference to it.
				currentMenu?.Dispose();

				mySavedLayoutsList.ContextMenuStrip = sharedLayoutsList.ContextMenuStrip = paratext8LayoutsList.ContextMenuStrip = null;

				this.currentMenu = new ContextMenuStrip();
				this.currentMenu.ShowCheckMargin = false;
				this.currentMenu.ShowImageMargin = false;

				// A two-part menu target gives -1; a non-numeric third part makes int.Parse throw.
				var index = pieces.Length == 3 ? int.Parse(pieces[2]) : -1;
				Paratext.Base.HtmlVirtualListControl control;

				switch (pieces[1])
				{
					case "mylayouts":
						// The option builders are iterators, so ToArray is what runs them; running
						// them selects the clicked row before the items and their enabled states
						// are decided.
						this.currentMenu.Items.AddRange(MyLayoutMenuOptions(index).ToArray());
						control = this.mySavedLayoutsList;
						break;
					case "shared":
						this.currentMenu.Items.AddRange(SharedLayoutMenuOptions(index).ToArray());
						control = this.sharedLayoutsList;
						break;
					case "paratext8":
						this.currentMenu.Items.AddRange(Paratext8LayoutMenuOptions(index).ToArray());
						control = this.paratext8LayoutsList;
						break;
					// Only the three list names above are handled; any other name throws.
					default: throw new NotImplementedException("Menu option is not implemented: " + pieces[1]);
				}

				// Nothing is shown when the builder yielded no items, as on the shared placeholder
				// row, or when no row ended up selected.
				if (this.currentMenu.Items.Count == 0 || control.SelectedIndex == -1) return;

				control.ContextMenuStrip = this.currentMenu;
				currentMenu.Show(Control.MousePosition);
			}
			else if (pieces[0] == "share")
			{
				// The share icon selects its row and then runs the same action as the Share menu
				// item.
				if (int.TryParse(pieces[1], out var row))
				{
					this.mySavedLayoutsList.SelectedIndex = row;
					this.ShareLayout(null, EventArgs.Empty);
				}
			}
		}

		private void mySavedLayoutsList_HtmlEvent(object s, quavitra.HtmlEventArgs e)
		{
			// Handled on keyup; cancelling the bubble keeps the key from being processed further
			// once the delete runs.
			if (e.Event.EventType == "keyup" && e.Event.keyCode == (int)Keys.Delete)
			{
				e.Event.CancelBubble = true;  // Don't continue handling the Delete key
				this.DeleteLayout(s, EventArgs.Empty);
			}
		}

		private void paratext8LayoutsList_HtmlEvent(object s, quavitra.HtmlEventArgs e)
		{
			if (e.Event.EventType == "keyup" && e.Event.keyCode == (int)Keys.Delete)
			{
				e.Event.CancelBubble = true;  // Don't continue handling the Delete key
				this.DeleteParatext8Layout(s, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The projects are read under the old name before the dialog runs; afterwards the
		/// recently-used entry is renamed, each project where the user's role is not observer gets
		/// an update under the old name and one under the new name, and both lists are rebuilt.
		/// </summary>
		private void RenameLayout(object sender, EventArgs args)
		{
			if (mySavedLayoutsList.SelectedIndex < 0 || mySavedLayoutsList.SelectedIndex >= myLayouts.Count) return;

			var originalLayout = myLayouts[mySavedLayoutsList.SelectedIndex];

			var sharedProjects = SharedWindowCollectionManager.SharedWithProjects(originalLayout.Key).ToList();

			using (var form = new SaveTextCombinationsForm(layoutManager, originalLayout.Value, originalLayout.Key))
			{
				if (form.ShowDialog(this) != DialogResult.OK) return;

				madeLayoutChanges = true;

				recentlyUsedLayouts.Rename(originalLayout.Key, form.NewLayoutName, originalLayout.Value);

				foreach (var project in sharedProjects.Where(p => p.Permissions.HaveRoleNotObserver))
				{
					SharedWindowCollectionManager.UpdateCollectionInProject(project, originalLayout.Key, originalLayout.Value, false);
					SharedWindowCollectionManager.UpdateCollectionInProject(project, form.NewLayoutName, originalLayout.Value, true);
				}

				RefreshSharedLayouts();
				RefreshMyLayouts();
			}
		}

		/// <summary>
		/// A null name from the manager means no copy was made; otherwise the list is rebuilt and
		/// the copy is selected by looking up its new name.
		/// </summary>
		private void CopyLayout(object sender, EventArgs args)
		{
			if (mySavedLayoutsList.SelectedIndex < 0 || mySavedLayoutsList.SelectedIndex >= myLayouts.Count) return;

			var originalLayout = myLayouts[mySavedLayoutsList.SelectedIndex];

			var newName = layoutManager.CopyLayout(originalLayout.Key, originalLayout.Value);
			if (newName == null) return;

			madeLayoutChanges = true;
			RefreshMyLayouts();
			var newIndex = myLayouts.FindIndex(lo => lo.Key == newName);
			mySavedLayoutsList.SelectedIndex = newIndex;
		}

		/// <summary>
		/// Does not set the change flag; both lists are rebuilt so the share icon and the shared
		/// tab reflect the new sharing.
		/// </summary>
		private void ShareLayout(object sender, EventArgs args)
		{
			if (mySavedLayoutsList.SelectedIndex < 0 || mySavedLayoutsList.SelectedIndex >= myLayouts.Count) return;

			var layout = myLayouts[mySavedLayoutsList.SelectedIndex];

			using (var form = new ShareLayoutWithProjectsForm(layoutManager, layout.Key, layout.Value))
			{
				if (form.ShowDialog() != DialogResult.OK) return;

				RefreshMyLayouts();
				RefreshSharedLayouts();
			}
		}

		/// <summary>
		/// Picks single or multiple deletion by the number of selected rows; with none selected
		/// nothing happens.
		/// </summary>
		private void DeleteLayout(object sender, EventArgs args)
		{
			if (mySavedLayoutsList.SelectedIndices.Count == 1)
			{
				this.DeleteSingleLayout();
			}
			else if (mySavedLayoutsList.SelectedIndices.Count > 1)
			{
				this.DeleteMultipleLayouts();
			}
		}

		/// <summary>
		/// An active layout is hidden and a hidden one is shown again, using the same row mapping
		/// as the render method.
		/// </summary>
		private void ToggleSharedLayout(object sender, EventArgs args)
		{
			if (sharedLayoutsList.SelectedIndex < 0 || sharedLayoutsList.SelectedIndex >= activeSharedLayouts.Count + hiddenSharedLayouts.Count) return;

			int layoutToToggle = sharedLayoutsList.SelectedIndex;

			if (layoutToToggle < activeSharedLayouts.Count)
			{
				SharedWindowCollectionManager.HideSharedLayout(activeSharedLayouts[layoutToToggle]);
			}
			else
			{
				layoutToToggle -= activeSharedLayouts.Count;
				SharedWindowCollectionManager.UnhideSharedLayout(hiddenSharedLayouts[layoutToToggle]);
			}

			RefreshSharedLayouts();
		}

		/// <summary>
		/// Yes sets the layout under its own name, No copies it under a new name, and Cancel stops;
		/// when no own layout has that name, OverwriteOrCopyLayout returns Yes without asking.
		/// </summary>
		private void CopySharedLayout(object sender, EventArgs args)
		{
			if (sharedLayoutsList.SelectedIndex < 0 || sharedLayoutsList.SelectedIndex >= activeSharedLayouts.Count + hiddenSharedLayouts.Count) return;

			int layoutToCopy = sharedLayoutsList.SelectedIndex;

			var copyingLayout = layoutToCopy < activeSharedLayouts.Count ? activeSharedLayouts[layoutToCopy] : hiddenSharedLayouts[layoutToCopy - activeSharedLayouts.Count];
			var choice = OverwriteOrCopyLayout(copyingLayout);
			if (choice == DialogResult.Cancel) return;

			if (choice == DialogResult.Yes)
				layoutManager.Set(copyingLayout.Name, copyingLayout.Memento);
			else if (choice == DialogResult.No)
				layoutManager.CopyLayout(copyingLayout.Name, copyingLayout.Memento);

			madeLayoutChanges = true;
			RefreshMyLayouts();
		}

		/// <summary>
		/// Deletes through the manager with true as the second argument, then rebuilds the legacy
		/// snapshot from the manager and resets the row count.
		/// </summary>
		private void DeleteParatext8Layout(object sender, EventArgs e)
		{
			if (paratext8LayoutsList.SelectedIndex < 0 || paratext8LayoutsList.SelectedIndex >= paratext8Layouts.Count) return;

			var layoutToDelete = paratext8Layouts[paratext8LayoutsList.SelectedIndex];

			if (this.ConfirmLayoutDelete(layoutToDelete) != DialogResult.Yes) return;

			layoutManager.Delete(layoutToDelete.Key, true);
			paratext8Layouts.Clear();
			paratext8Layouts.AddRange(this.layoutManager.LegacyWindowCollections.OrderBy(kvp => kvp.Key));
			paratext8LayoutsList.ItemCount = paratext8Layouts.Count;
		}

		/// <summary>
		/// Carries the zoom level of the previously active list to the list on the newly selected
		/// tab; unknown indexes change nothing.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			Paratext.Base.HtmlVirtualListControl currentList;
			
			switch (tabControl1.SelectedIndex)
			{
				case 0:
					currentList = mySavedLayoutsList;
					break;
				case 1:
					currentList = sharedLayoutsList;
					break;
				case 2:
					currentList = paratext8LayoutsList;
					break;
				default:
					return;
			}

			currentList.Zoom = lastActiveList.Zoom;
			this.lastActiveList = currentList;
		}

		/// <summary>
		/// Works on the single selected row; only a Yes from the confirmation deletes it.
		/// </summary>
		private void DeleteSingleLayout()
		{
			if (mySavedLayoutsList.SelectedIndex < 0 || mySavedLayoutsList.SelectedIndex >= myLayouts.Count) return;

			var layoutToDelete = myLayouts[mySavedLayoutsList.SelectedIndex];

			if (this.ConfirmLayoutDelete(layoutToDelete) != DialogResult.Yes) return;

			layoutManager.Delete(layoutToDelete.Key, false);
			this.madeLayoutChanges = true;
			RefreshMyLayouts();
		}

		/// <summary>
		/// Shows a warning with a Delete button and a cancel button; callers go ahead only when it
		/// returns Yes.
		/// </summary>
		private DialogResult ConfirmLayoutDelete(KeyValuePair<string, WindowCollectionMemento> layoutToDelete)
		{
			string mainInstruction = string.Format(Localizer.Str("LayoutManagerForm_2", "You are about to delete this layout: {0}"), layoutToDelete.Key);
			string title = Localizer.Str("LayoutManagerForm_3", "Delete saved layout");
			var dualOptions = new CustomDualButtonFormOptions();
			dualOptions.ShowCancelButton = true;
			return CustomDualButtonForm.Show(this, mainInstruction, title, Localizer.Str("LayoutManagerForm_4", "Delete"), null, AlertLevel.Warning, dualOptions);
		}

		/// <summary>
		/// Deletes by index from the snapshot, which is not rebuilt until after the loop, so every
		/// selected index still points at the row the user saw.
		/// </summary>
		private void DeleteMultipleLayouts()
		{
			string mainInstruction = string.Format(Localizer.Str("LayoutManagerForm_5", "You are about to delete {0} saved layouts"), mySavedLayoutsList.SelectedIndices.Count);
			string title =  string.Format(Localizer.Str("LayoutManagerForm_6", "Delete {0} saved layouts"), mySavedLayoutsList.SelectedIndices.Count);
			var dualOptions = new CustomDualButtonFormOptions();
			dualOptions.ShowCancelButton = true;
			var result = CustomDualButtonForm.Show(this, mainInstruction, title, Localizer.Str("LayoutManagerForm_7", "Delete"), null, AlertLevel.Warning, dualOptions);
			if (result != DialogResult.Yes) return;
			foreach (var index in mySavedLayoutsList.SelectedIndices)
			{
				layoutManager.Delete(myLayouts[index].Key, false);
			}
			this.madeLayoutChanges = true;
			RefreshMyLayouts();
		}

		/// <summary>
		/// Sets the CSS before the row count and reads the layouts in name order.
		/// </summary>
		private void RefreshMyLayouts()
		{
			myLayouts.Clear();
			myLayouts.AddRange(layoutManager.WindowCollections.OrderBy(kvp => kvp.Key));
			mySavedLayoutsList.Css = this.GetCss();
			mySavedLayoutsList.ItemCount = myLayouts.Count;
		}

		private void RefreshSharedLayouts()
		{
			activeSharedLayouts.Clear();
			hiddenSharedLayouts.Clear();
			activeSharedLayouts.AddRange(SharedWindowCollectionManager.ActiveSharedCollections.OrderBy(sc => sc.DisplayName));
			hiddenSharedLayouts.AddRange(SharedWindowCollectionManager.HiddenSharedCollections.OrderBy(sc => sc.DisplayName));

			sharedLayoutsList.Css = this.GetCss();
			// Math.Max keeps one row so the empty-state message has somewhere to render.
			sharedLayoutsList.ItemCount = Math.Max(activeSharedLayouts.Count + hiddenSharedLayouts.Count, 1);
		}

		/// <summary>
		/// With several rows selected, rename, copy and share are disabled and only delete stays
		/// enabled.
		/// </summary>
		IEnumerable<ToolStripItem> MyLayoutMenuOptions(int rowIndex)
		{
			this.SetSelectedRowIfNecessary(mySavedLayoutsList, rowIndex);
			bool multipleSelect = mySavedLayoutsList.SelectedIndices.Count > 1;
			yield return new ToolStripMenuItem(Localizer.Str("LayoutManagerForm_8", "Rename..."), null, RenameLayout) { Enabled = !multipleSelect };
			yield return new ToolStripMenuItem(Localizer.Str("LayoutManagerForm_9", "Make a copy"), null, CopyLayout) { Enabled = !multipleSelect };
			yield return new ToolStripMenuItem(Localizer.Str("LayoutManagerForm_10", "Share..."), null, ShareLayout) { Enabled = !multipleSelect };
			yield return new ToolStripSeparator();
			yield return new ToolStripMenuItem(Localizer.Str("LayoutManagerForm_11", "Delete..."), null, DeleteLayout);
		}

		private IEnumerable<ToolStripItem> SharedLayoutMenuOptions(int rowIndex)
		{
			this.SetSelectedRowIfNecessary(sharedLayoutsList, rowIndex);

			// An out-of-range selection, including the placeholder row, yields no items, so no
			// menu is shown.
			if (sharedLayoutsList.SelectedIndex < 0 || sharedLayoutsList.SelectedIndex >= activeSharedLayouts.Count + hiddenSharedLayouts.Count) yield break;

			if (sharedLayoutsList.SelectedIndex < activeSharedLayouts.Count)
				yield return new ToolStripMenuItem(Localizer.Str("LayoutManagerForm_12", "Do not show this layout in menu"), null, ToggleSharedLayout);
			else
				yield return new ToolStripMenuItem(Localizer.Str("LayoutManagerForm_13", "Show this layout in menu"), null, ToggleSharedLayout);

			yield return new ToolStripMenuItem(Localizer.Str("LayoutManagerForm_14", "Copy to My saved layouts"), null, CopySharedLayout);
		}

		private IEnumerable<ToolStripItem> Paratext8LayoutMenuOptions(int rowIndex)
		{
			this.SetSelectedRowIfNecessary(paratext8LayoutsList, rowIndex);
			
			yield return new ToolStripMenuItem(Localizer.Str("LayoutManagerForm_15", "Delete..."), null, DeleteParatext8Layout);
		}

		/// <summary>
		/// Returns Yes for a new name, otherwise the user's choice: Yes to overwrite, No to make a
		/// copy, or Cancel.
		/// </summary>
		private DialogResult OverwriteOrCopyLayout(SharedWindowCollection layoutToCopy)
		{
			if (!this.layoutManager.Exists(layoutToCopy.Name)) return DialogResult.Yes;

			var title = Localizer.Str("LayoutManagerForm_16", "Overwrite existing layout?");
			var message = string.Format(Localizer.Str("LayoutManagerForm_17", "You already have a saved layout named: {0}\n\nDo you want to overwrite this with the shared layout?"), layoutToCopy.Name);

			CustomDualButtonFormOptions dualOptions = new CustomDualButtonFormOptions();
			dualOptions.ShowCancelButton = true;
			return CustomDualButtonForm.Show(this, message, title, Localizer.Str("LayoutManagerForm_18", "Overwrite existing layout"),
				Localizer.Str("LayoutManagerForm_19", "Make copy"), AlertLevel.Warning, dualOptions);
		}

		/// <summary>
		/// Keeps an existing multi-selection when the menu is opened on a row inside it and
		/// replaces it otherwise; with rows 1 and 3 selected, a menu on row 3 keeps both, while a
		/// menu on row 5 selects only row 5.
		/// </summary>
		private void SetSelectedRowIfNecessary(Paratext.Base.HtmlVirtualListControl control, int rowIndex)
		{
			// if there are no selections, make it be the current row
			if (control.SelectedIndex == -1)
			{
				control.SelectedIndex = rowIndex;
			}
			else
			{
				// if context menu was on something new that wasn't selected, select it
				if (!control.SelectedIndices.Contains(rowIndex))
				{
					control.SelectedIndices = new List<int>();
					control.SelectedIndex = rowIndex;
				}
			}
		}

		private string GetCss()
		{
			// FONTSIZE and the parenthesized image and color tokens are placeholders that are
			// filled in below before the CSS is used.
			string css = @"
html {
    font-family: ""Arial"";
    font-size: FONTSIZEpt;
}

td {
    padding-top: 5px;
    padding-bottom: 5px;
}
    
td.menu {
    width: 40px;
}

a.menu {
	background-image: url(""(image:kebab_menu_round)"");
    background-repeat: no-repeat;
    background-position: center;
    background-size: 12px 12px;
    padding-left: 8px;
    padding-right: 8px;
    text-decoration: none;
}

a.sharedLayout {
	background-image: url(""(image:shared_resource)"");
    background-repeat: no-repeat;
    background-position: center;
    padding-left: 11px;
    padding-right: 11px;
    text-decoration: none;
}

a.menu:hover {
    cursor: pointer;
}

a.sharedLayout:hover {
	background-image: url(""(image:shared_resource_mouseover)"");
    cursor: pointer;
}

.hiddenSharedLayout {
    color: (color:text_disabled);
}
";
			// Font size needs to change whenever theme changes
			int fontSizePt = (int)Math.Round(this.tabControl1.Font.SizeInPoints);
			// The point size of the tab control's font is rounded, so 8.25pt becomes "8".
			css = css.Replace("FONTSIZE", fontSizePt.ToString());
			// The current theme replaces the remaining tokens in the text.
			return Paratext.Data.Themes.Theme.Current.ReplaceTokens(css, true);
		}

		/// <summary>
		/// Frees the designer's component container when it exists, then lets the base form dispose
		/// the controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: the tabs are added in the order own, shared and legacy, which gives the
		/// indexes used by tabControl1_SelectedIndexChanged; the RenderItem handlers are attached
		/// here, and only mySavedLayoutsList is set to multi-extended selection.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new TabControl();
			this.tabMySavedLayouts = new TabPage();
			this.mySavedLayoutsList = new Paratext.Base.HtmlVirtualListControl();
			this.tabSharedWithMe = new TabPage();
			this.sharedLayoutsList = new Paratext.Base.HtmlVirtualListControl();
			this.tabParatext8Layouts = new TabPage();
			this.paratext8LayoutsList = new Paratext.Base.HtmlVirtualListControl();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.btnClose = new Button();
			this.tabControl1.SuspendLayout();
			this.tabMySavedLayouts.SuspendLayout();
			this.tabSharedWithMe.SuspendLayout();
			this.tabParatext8Layouts.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabMySavedLayouts);
			this.tabControl1.Controls.Add(this.tabSharedWithMe);
			this.tabControl1.Controls.Add(this.tabParatext8Layouts);
			this.tabControl1.Dock = DockStyle.Fill;
			this.tabControl1.Location = new Point(10, 10);
			this.tabControl1.Margin = new Padding(10, 10, 10, 3);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(464, 291);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabMySavedLayouts
			// 
			this.tabMySavedLayouts.Controls.Add(this.mySavedLayoutsList);
			this.tabMySavedLayouts.Location = new Point(4, 23);
			this.tabMySavedLayouts.Name = "tabMySavedLayouts";
			this.tabMySavedLayouts.Padding = new Padding(3);
			this.tabMySavedLayouts.Size = new Size(456, 264);
			this.tabMySavedLayouts.TabIndex = 0;
			this.tabMySavedLayouts.Text = "My saved layouts";
			this.tabMySavedLayouts.UseVisualStyleBackColor = true;
			// 
			// mySavedLayoutsList
			// 
			this.mySavedLayoutsList.BackColor = Color.White;
			this.mySavedLayoutsList.Dock = DockStyle.Fill;
			this.mySavedLayoutsList.FollowHtml = null;
			this.mySavedLayoutsList.FooterHtml = "";
			this.mySavedLayoutsList.ForceArrowCursor = false;
			this.mySavedLayoutsList.HeaderHtml = "";
			this.mySavedLayoutsList.Location = new Point(3, 3);
			this.mySavedLayoutsList.Margin = new Padding(10, 2, 2, 2);
			this.mySavedLayoutsList.Name = "mySavedLayoutsList";
			this.mySavedLayoutsList.ProcessLinkClickFirst = true;
			this.mySavedLayoutsList.SelectionMode = SelectionMode.MultiExtended;
			this.mySavedLayoutsList.Size = new Size(450, 258);
			this.mySavedLayoutsList.SmallChange = 0;
			this.mySavedLayoutsList.TabIndex = 0;
			this.mySavedLayoutsList.RenderItem += new EventHandler<Paratext.Base.HtmlVirtualListItemRenderEventArgs>(this.mySaveLayoutsList_RenderItem);
			// 
			// tabSharedWithMe
			// 
			this.tabSharedWithMe.Controls.Add(this.sharedLayoutsList);
			this.tabSharedWithMe.Location = new Point(4, 23);
			this.tabSharedWithMe.Name = "tabSharedWithMe";
			this.tabSharedWithMe.Padding = new Padding(3);
			this.tabSharedWithMe.Size = new Size(456, 264);
			this.tabSharedWithMe.TabIndex = 1;
			this.tabSharedWithMe.Text = "Shared with me";
			this.tabSharedWithMe.UseVisualStyleBackColor = true;
			// 
			// sharedLayoutsList
			// 
			this.sharedLayoutsList.BackColor = Color.White;
			this.sharedLayoutsList.Dock = DockStyle.Fill;
			this.sharedLayoutsList.FollowHtml = null;
			this.sharedLayoutsList.FooterHtml = "";
			this.sharedLayoutsList.ForceArrowCursor = false;
			this.sharedLayoutsList.HeaderHtml = "";
			this.sharedLayoutsList.Location = new Point(3, 3);
			this.sharedLayoutsList.Margin = new Padding(10, 2, 2, 2);
			this.sharedLayoutsList.Name = "sharedLayoutsList";
			this.sharedLayoutsList.Size = new Size(450, 258);
			this.sharedLayoutsList.SmallChange = 0;
			this.sharedLayoutsList.TabIndex = 0;
			this.sharedLayoutsList.RenderItem += new EventHandler<Paratext.Base.HtmlVirtualListItemRenderEventArgs>(this.sharedLayoutsList_RenderItem);
			// 
			// tabParatext8Layouts
			// 
			this.tabParatext8Layouts.Controls.Add(this.paratext8LayoutsList);
			this.tabParatext8Layouts.Location = new Point(4, 23);
			this.tabParatext8Layouts.Name = "tabParatext8Layouts";
			this.tabParatext8Layouts.Size = new Size(456, 264);
			this.tabParatext8Layouts.TabIndex = 2;
			this.tabParatext8Layouts.Text = "Paratext 8 layouts";
			this.tabParatext8Layouts.UseVisualStyleBackColor = true;
			// 
			// paratext8LayoutsList
			// 
			this.paratext8LayoutsList.BackColor = Color.White;
			this.paratext8LayoutsList.Dock = DockStyle.Fill;
			this.paratext8LayoutsList.FollowHtml = null;
			this.paratext8LayoutsList.FooterHtml = "";
			this.paratext8LayoutsList.ForceArrowCursor = false;
			this.paratext8LayoutsList.HeaderHtml = "";
			this.paratext8LayoutsList.Location = new Point(0, 0);
			this.paratext8LayoutsList.Margin = new Padding(10, 2, 2, 2);
			this.paratext8LayoutsList.Name = "paratext8LayoutsList";
			this.paratext8LayoutsList.Size = new Size(456, 264);
			this.paratext8LayoutsList.SmallChange = 0;
			this.paratext8LayoutsList.TabIndex = 0;
			this.paratext8LayoutsList.RenderItem += new EventHandler<Paratext.Base.HtmlVirtualListItemRenderEventArgs>(this.paratext8LayoutsList_RenderItem);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.tabControl1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnClose, 0, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(484, 335);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnClose.Location = new Point(399, 307);
			this.btnClose.Margin = new Padding(3, 3, 10, 3);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(75, 25);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			// 
			// LayoutManagerForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 14F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(484, 335);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(500, 374);
			this.Name = "LayoutManagerForm";
			this.ShowIcon = false;
			this.Text = "Manage layouts";
			this.tabControl1.ResumeLayout(false);
			this.tabMySavedLayouts.ResumeLayout(false);
			this.tabSharedWithMe.ResumeLayout(false);
			this.tabParatext8Layouts.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
