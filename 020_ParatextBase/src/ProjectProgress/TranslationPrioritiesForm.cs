/*
 * Edits a project's translation priorities in a dialog. Books in no priority group fill the left
 * virtual HTML list, and groups with their books fill the right one. prioritizedRows maps each
 * right-hand row to a group index plus a book index. LoadLists and LoadAllPriorities rebuild it
 * from translationPriorities.AllPriorities after every edit, then set ItemCount so the RenderItem
 * handlers redraw from it. Button, link and menu handlers change the priorities inside UpdateLock
 * scopes, reload, restore the selection and call UpdateState to recompute which buttons are
 * enabled; OK calls Save and Cancel calls CancelChanges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Themes;
using Paratext.Data.UI;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;

namespace Paratext.Base.ProjectProgress
{
	public partial class TranslationPrioritiesForm : Form
	{
		/// <summary>
		/// One row of the priorities list: the position of its group in AllPriorities and, for a
		/// book row, the position of the book inside that group; BookIndex stays -1 for a group
		/// header row. Both are positions, so any insert or removal in AllPriorities makes existing
		/// RowItems stale until LoadAllPriorities rebuilds them.
		/// </summary>
		private class RowItem
		{
			public readonly int GroupIndex;
			public readonly int BookIndex;

			public RowItem(int groupIndex, int bookIndex = -1)
			{
				GroupIndex = groupIndex;
				BookIndex = bookIndex;
			}
		}

		/// <summary>
		/// btnAdd counts the defined groups whose display name starts with this text to choose a
		/// numeric suffix for a new group's name.
		/// </summary>
		private const string defaultGroupName = "Priority (new)";
		/// <summary>
		/// Placeholder user names for the chapter selector: CreateBookAssignment gives chapters
		/// held by other entries of the same book to otherUser and this entry's chapters to
		/// currentUser.
		/// </summary>
		private const string otherUser = "Others";
		private const string currentUser = "Current";
		/// <summary>
		/// Stylesheet for the priorities list. The constructor replaces FONTSIZE with the label
		/// font size in points and passes the (color:…) and (image:…) tokens through
		/// Theme.Current.ReplaceTokens. The menuIcon rules keep a group's menu link hidden until
		/// its cell is hovered, and the selected and unselected row rules colour the group header
		/// cells.
		/// </summary>
		private const string lstPrioritiesCSS = @"
body {
    font-family: Arial;
}

table {
    margin-left: 5px;
    margin-right: 5px;
    font-size: FONTSIZE;
}

html[dir=rtl] #table  {
    left: -10px; /* need to compensate for margins? */
}

.menuIcon {
    visibility: hidden;
    padding-left: 8px;
    padding-right: 8px;
    text-decoration: none;
    background-repeat: no-repeat;
	background-position: center;
    background-image: url('(image:kebab_menu_round)');
    background-size: 12px 12px;
    cursor: pointer;
}

.menuIcon:hover {
    visibility: visible;
    background-image: url('(image:kebab_menu_round)');
}

td:hover .menuIcon {
    visibility: visible;
}

tr.unselected .groupName {
    background-color: (color:background_light_gray);
}

tr.selected .groupName {
    background-color: (color:progress_selected_priorityGroup);
}

.subheading {
    border-top: 5px solid (color:background_window);
}

tr:last-child {
    border-bottom: 5px solid (color:background_window);
}

.selectedBook {
    padding-left: 10px;
}

html[dir=rtl] .selectedBook {
    padding-left: 0px;
    padding-right: 10px;
}

a {
    cursor: pointer;
}
";
		/// <summary>
		/// Smaller stylesheet for the unprioritized list with the same FONTSIZE substitution; its
		/// rows carry no links or menu icons.
		/// </summary>
		private const string lstUnprioritizedCSS = @"
body {
    font-family: Arial;
}

table {
    margin-left: 5px;
    margin-right: 5px;
    font-size: FONTSIZE;
}

html[dir=rtl] #table  {
    left: -10px; /* need to compensate for margins? */
}
";

		private readonly ScrText scrText;
		/// <summary>
		/// Priorities being edited; all changes go through this object, btnOk calls Save on it and
		/// btnCancel calls CancelChanges.
		/// </summary>
		private readonly TranslationPriorities translationPriorities;
		/// <summary>
		/// Row model behind lstPriorities, rebuilt by LoadAllPriorities; RenderItem and all
		/// selection logic index it by list row number.
		/// </summary>
		private readonly List<RowItem> prioritizedRows = new List<RowItem>();

		/// <summary>
		/// Taken from translationPriorities.UnprioritizedBooks by LoadUnprioritizedBooks;
		/// lstUnprioritized row numbers index its BookPriorities directly, and btnAdd removes books
		/// from it.
		/// </summary>
		private TranslationPriority unprioritizedBooks;
		/// <summary>
		/// True only while SetListSelection runs a change made in code, so the SelectedIndexChanged
		/// handlers return early instead of reacting to their own changes.
		/// </summary>
		private bool settingSelection;
		/// <summary>
		/// Set by a Down click and cleared at the end of UpdateState, which uses it to move focus
		/// from OK to Up.
		/// </summary>
		private bool downButtonPressed;

		/// <summary>
		/// Builds and localizes the controls only; the ScrText constructor chains to it and then
		/// loads data.
		/// </summary>
		public TranslationPrioritiesForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public TranslationPrioritiesForm(ScrText scrText)
			: this()
		{
			// Registers the form with DialogRestorer, then binds it to the project, styles both
			// lists for theme and text direction, sets button access from administrator rights and
			// fills both lists.
			DialogRestorer.Register(this);
			this.scrText = scrText;
			translationPriorities = TranslationPriorities.Get(scrText);
			// Font size of the label, e.g. 9 gives "9pt", is put into both stylesheets so list
			// text matches the form font.
			var fontSizeInPt = $"{lblUnprioritized.Font.Size}pt";
			lstUnprioritized.Css = Theme.Current.ReplaceTokens(lstUnprioritizedCSS.Replace("FONTSIZE", fontSizeInPt), true);

			// Links in the priorities HTML (assign:… and grpmenu:…) are routed to
			// lstPriorities_BeforeNavigate.
			lstPriorities.HtmlEditor.BeforeNavigate += lstPriorities_BeforeNavigate;
			lstPriorities.AllowMouseInteraction = true;
			lstPriorities.Css = Theme.Current.ReplaceTokens(lstPrioritiesCSS.Replace("FONTSIZE", fontSizeInPt), true);
			// In a right-to-left UI both lists flip and the add and remove arrow images swap, so
			// each arrow still points toward the list its button moves books into.
			if (Localizer.RightToLeft)
			{
				lstPriorities.RightToLeft = lstUnprioritized.RightToLeft = true;
				themeExtender1.SetThemeImage(btnAdd, "removearrow");
				themeExtender1.SetThemeImage(btnRemove, "addarrow");
			}

			// Context-menu requests on the priorities list go to DisplayOpenInBrowserMenu, which
			// does nothing unless Shift is held.
			lstPriorities.HandleContextMenu += (s, e) => { DisplayOpenInBrowserMenu(e); };

			// Non-administrators can view but not edit: every editing button starts disabled, and
			// UpdateState returns early for them, so these stay disabled.
			btnOk.Enabled = btnAdd.Enabled = btnRemove.Enabled = btnChoosePriority.Enabled =
				btnUp.Enabled = btnDown.Enabled = scrText.Permissions.AmAdministrator;
			// The designer title holds a {0} placeholder that receives the project name.
			Text = string.Format(Text, scrText.Name);
			LoadLists();
		}

		#region Unprioritized list

		/// <summary>
		/// Renders one unprioritized book as a table cell from the BookPriority's string form; an
		/// index outside the current book list gets no HTML.
		/// </summary>
		private void lstUnprioritized_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
		{
			if (e.Index < 0 || e.Index >= unprioritizedBooks.BookPriorities.Count)
			{
				return;
			}

			e.Html = $"<td>{unprioritizedBooks.BookPriorities[e.Index]}</td>";
		}

		private void lstUnprioritized_SelectedIndexChanged(object sender, SelectedIndexChangedEventArgs e)
		{
			if (settingSelection)
			{
				return;
			}

			// A selection in the left list clears the right list's selection, so only one side is
			// selected at a time; the guard keeps that clearing from running the other handler's
			// logic.
			if (lstUnprioritized.SelectedIndices.Count > 0)
			{
				SetListSelection(() => lstPriorities.SelectedIndex = -1);
			}
			UpdateState();
		}

		/// <summary>
		/// Double-click (ItemChosen) acts as Add, but only when UpdateState leaves Add enabled, so
		/// a non-administrator's double-click does nothing.
		/// </summary>
		private void lstUnprioritized_doubleClick(object sender, EventArgs args)
		{
			UpdateState();
			if (btnAdd.Enabled)
			{
				btnAdd_Click(sender, args);
			}
		}
		#endregion

		#region Priorities list

		/// <summary>
		/// Builds the HTML for one priorities row from prioritizedRows. Group headers become
		/// subheadings showing either an assign: link (single-book group) or the encoded display
		/// name, plus a grpmenu: link for administrators; book rows get an assign: link.
		/// lstPriorities_BeforeNavigate parses these hrefs.
		/// </summary>
		private void lstPriorities_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
		{
			// With no groups LoadAllPriorities sets ItemCount to 1 and leaves prioritizedRows
			// empty, so that lone row shows a placeholder message instead of indexing the empty
			// list.
			if (lstPriorities.ItemCount == 1 && prioritizedRows.Count == 0)
			{
				e.Html = "<td>" + Localizer.Str("TranslationPrioritiesForm_1", "No priorities defined") + "</td>";
				return;
			}

			RowItem row = prioritizedRows[e.Index];
			TranslationPriority group = translationPriorities.AllPriorities[row.GroupIndex];
			if (row.BookIndex == -1)
			{
				// Group header row
				if (group.IsSingleBookGroup)
				{
					// A single-book group has no book rows, so its header itself is the book link,
					// pointing at book index 0.
					var book = group.BookPriorities[0];
					e.Html = $"<td id='grp_{row.GroupIndex}' class='groupName'><a href='assign:{row.GroupIndex}:0'>{book}</a>";
				}
				else
				{
					// Group display names are HTML-encoded before being placed in the cell.
					e.Html = $"<td id='grp_{row.GroupIndex}' class='groupName'><span>{System.Net.WebUtility.HtmlEncode(group.DisplayName)}</span>";
				}
				if (scrText.Permissions.AmAdministrator)
				{
					e.Html += $"  <a class='menuIcon cancelselect' href='grpmenu:{row.GroupIndex}'>&nbsp;</a>";
				}
				e.Html += "</td>";
				e.IsSubheading = true;
				return;
			}

			// Display book
			BookPriority bookPriority = group.BookPriorities[row.BookIndex];
			// The href carries group and book positions, e.g. assign:2:3 for the fourth book of
			// the third group.
			e.Html = $"<td id='book_{row.GroupIndex}_{bookPriority.BookId}' class='selectedBook'><a href='assign:{row.GroupIndex}:{row.BookIndex}'>{bookPriority}</a></td>";
		}

		/// <summary>
		/// Keeps the priorities selection consistent: a non-empty selection here clears the left
		/// list, and any selection that includes a group header is widened to every row of those
		/// groups.
		/// </summary>
		private void lstPriorities_SelectedIndexChanged(object sender, SelectedIndexChangedEventArgs e)
		{
			if (settingSelection)
			{
				return;
			}

			// With only the placeholder row shown, any selection of it is undone so nothing counts
			// as selected.
			if (prioritizedRows.Count == 0)
			{
				lstPriorities.SelectedIndices = new List<int>();
				return;
			}

			if (lstPriorities.SelectedIndices.Count > 0)
			{
				SetListSelection(() => lstUnprioritized.SelectedIndex = -1);
			}

			// Indices are sorted before being mapped to rows, so groupRows lists headers in
			// display order.
			var sorted = new List<int>(lstPriorities.SelectedIndices);
			sorted.Sort();
			var groupRows = sorted.Select(i => prioritizedRows[i]).Where(r => r.BookIndex == -1).ToList();
			// Widening to whole groups is queued with InvokeLaterOnIdle instead of being done
			// inside this event; SelectGroupItems sets the selection under the guard and calls
			// UpdateState itself, so this path returns without calling it.
			if (groupRows.Count > 0)
			{
				// Selection includes at least one group row, use group logic
				ProgressUtils.InvokeLaterOnIdle(() =>
					SelectGroupItems(groupRows));
				return;
			}
			else
			{
				// Only books selected, ensure they are all in the same group
				var noGroupRows = lstPriorities.SelectedIndices.Where(i => prioritizedRows[i].BookIndex >= 0).ToList();
				if (noGroupRows.Count != lstPriorities.SelectedIndices.Count)
				{
					SetListSelection(() => lstPriorities.SelectedIndices = noGroupRows);
				}
			}

			UpdateState();
		}

		/// <summary>
		/// Handles clicks on links in the priorities HTML, and does nothing for non-administrators.
		/// The target is split on ':' and must match a known shape: assign:g:b opens the chapter
		/// selector for that book entry, grpmenu:g opens the group's context menu.
		/// </summary>
		private void lstPriorities_BeforeNavigate(object s, quavitra.BeforeNavigateEventArgs e)
		{
			if (!scrText.Permissions.AmAdministrator)
			{
				return;
			}

			string[] parts = e.Target.Split(':');
			if (parts[0] == "assign" && parts.Length == 3)
			{
				// Click on a book to assign chapters
				var groupIndex = int.Parse(parts[1]);
				var bookIndex = int.Parse(parts[2]);
				var selectedBook = translationPriorities.AllPriorities[groupIndex].BookPriorities[bookIndex];

				// Create an assigment to show in chapter selector
				var task = new Task(TaskType.ManualByChapter, "", "", "en");
				// A one-book manual task is built only to feed the chapter selector, with an
				// assignment from CreateBookAssignment.
				task.BookAssignments.Add(CreateBookAssignment(groupIndex, bookIndex, selectedBook));

				var lastChapter = scrText.Settings.Versification.GetLastChapter(selectedBook.BookNum);
				using var dlg = new AssignedChapterSelectionForm(currentUser, Localizer.Str("TranslationPrioritiesForm_2", "Select chapters"),
					selectedBook.BookNum, lastChapter, false, task,
					AssignedChapterSelectionForm.SelectionMode.DefinePriority);
				// On OK the chosen chapters are written to this book entry and both lists are
				// reloaded.
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					translationPriorities.UpdateChaptersForBook(groupIndex, bookIndex, selectedBook, dlg.AssignedChapterList);
					LoadLists();
				}
			}
			else if (parts[0] == "grpmenu" && parts.Length == 2)
			{
				// Display priority menu
				var groupIndex = int.Parse(parts[1]);

				// Clicking the menu icon first selects the header and every book row of that
				// group, so the menu visibly applies to it.
				var pri = translationPriorities.AllPriorities[groupIndex];

				// select rows that belong to this group
				lstPriorities.SelectedIndices = Enumerable.Range(0, prioritizedRows.Count).Where(r => prioritizedRows[r].GroupIndex == groupIndex).ToList();

				// Display context menu
				var menu = new ContextMenuStrip();
				menu.ShowImageMargin = false;
				menu.ShowCheckMargin = false;
				menu.RightToLeft = RightToLeft;
				// The menu is attached as the list's ContextMenuStrip and then shown at the mouse
				// position.
				lstPriorities.ContextMenuStrip = menu;

				// A single-book group gets New group... (opens UpdateGroupName) and, when any
				// multi-book group exists, a Move to group submenu listing every other multi-book
				// group; a multi-book group gets Edit. Both kinds get Remove.
				if (pri.IsSingleBookGroup)
				{
					menu.Items.Add(new ToolStripMenuItem(Localizer.Str("TranslationPrioritiesForm_3", "New group..."), null,
						(sender, args) => UpdateGroupName(groupIndex), Keys.None));

					if (translationPriorities.AllPriorities.Any(p => !p.IsSingleBookGroup))
					{
						// We can allow this item at the top level because we require one-book-one-group if we have other groups
						var moveToMenu = new ToolStripMenuItem(Localizer.Str("TranslationPrioritiesForm_4", "Move to group"));
						menu.Items.Add(moveToMenu);
						for (int i = 0; i < translationPriorities.AllPriorities.Count; i++)
						{
							if (i == groupIndex || translationPriorities.AllPriorities[i].IsSingleBookGroup)
							{
								continue;
							}

							// The loop variable is copied so each menu item's lambda captures its
							// own destination index.
							var destIndex = i;
							// Ampersands are doubled so the menu shows them as text instead of
							// treating them as mnemonic markers.
							moveToMenu.DropDownItems.Add(new ToolStripMenuItem(translationPriorities.AllPriorities[destIndex].DisplayName.Replace("&", "&&"), null,
								(sender, args) => MoveToGroup(groupIndex, destIndex), Keys.None));
						}
					}
				}
				else
				{
					menu.Items.Add(new ToolStripMenuItem(Localizer.Str("TranslationPrioritiesForm_5", "Edit"), null,
						(sender, args) => UpdateGroupName(groupIndex), Keys.None));
				}

				menu.Items.Add(new ToolStripMenuItem(Localizer.Str("TranslationPrioritiesForm_6", "Remove"), null,
					(sender, args) => RemoveGroup(groupIndex), Keys.None));

				menu.Show(Control.MousePosition);
			}
		}

		/// <summary>
		/// Opens the name and description editor for one group, then writes the dialog's names and
		/// descriptions back under UpdateLock whatever result the dialog returned, and rebuilds the
		/// priorities list.
		/// </summary>
		private void UpdateGroupName(int groupIndex)
		{
			if (groupIndex < 0 || groupIndex >= translationPriorities.AllPriorities.Count)
			{
				// If someone else has just deleted priorities while the menu was active.
				return;
			}

			TranslationPriority pri = translationPriorities.AllPriorities[groupIndex];
			var currentNames = pri.Names;
			var currentDescriptions = pri.Descriptions;
			using var dlg = new EditPriorityNameForm(currentNames, currentDescriptions, groupIndex, translationPriorities,
				scrText.Permissions.AmAdministrator, Localizer.Default.LanguageId, scrText.Name);
			dlg.ShowDialog(this);
			using (translationPriorities.UpdateLock())
			{
				pri.Names = dlg.PriorityNames;
				pri.Descriptions = dlg.PriorityDescriptions;
			}
			LoadAllPriorities();
		}

		/// <summary>
		/// Deletes a whole group by position, then reloads both lists and recomputes button state.
		/// </summary>
		private void RemoveGroup(int groupIndex)
		{
			using (translationPriorities.UpdateLock())
			{
				translationPriorities.AllPriorities.RemoveAt(groupIndex);
			}
			LoadLists();
			UpdateState();
		}

		/// <summary>
		/// Moves a single-book group's book into the destination group through MoveBookPriority
		/// with 0 as its last argument; only the priorities list is reloaded.
		/// </summary>
		private void MoveToGroup(int srcGroupIndex, int destGroupIndex)
		{
			translationPriorities.MoveBookPriority(srcGroupIndex, destGroupIndex, 0);
			LoadAllPriorities();
			UpdateState();
		}

		/// <summary>
		/// Double-click on the right list acts as Remove when that button is enabled; the
		/// placeholder row is ignored.
		/// </summary>
		private void lstPriorities_doubleClick(object sender, EventArgs args)
		{
			if (prioritizedRows.Count == 0)
			{
				return;
			}

			UpdateState();
			if (btnRemove.Enabled)
			{
				btnRemove_Click(sender, args);
			}
		}
		#endregion

		#region Row movement buttons

		/// <summary>
		/// Widens a selection to every row whose GroupIndex matches one of the selected headers.
		/// Example: rows [g0, g1, g1b0, g1b1, g2] with the g1 header clicked select rows 1 to 3.
		/// </summary>
		private void SelectGroupItems(List<RowItem> groupRows)
		{
			var groups = new HashSet<int>(groupRows.Select(r => r.GroupIndex));
			var groupSelection = new List<int>();
			for (var i = 0; i < prioritizedRows.Count; i++)
			{
				var row = prioritizedRows[i];
				if (groups.Contains(row.GroupIndex))
				{
					groupSelection.Add(i);
				}
			}
			SetListSelection(() => lstPriorities.SelectedIndices = groupSelection);
			UpdateState();
		}

		/// <summary>
		/// Moves a run of selected groups, given in ascending order, one step up (direction -1) or
		/// down (+1). If every selected group is single-book and the neighbour is a multi-book
		/// group, the singles are merged into it and their new book rows are selected. Otherwise
		/// the neighbour is lifted out and reinserted on the other side of the run, and the
		/// selection follows the run.
		/// </summary>
		private void MovePriorityGroup(List<int> groups, int direction)
		{
			var groupIndex = groups[0];
			var lastGroup = groups[groups.Count - 1];
			// Nothing changes when the run already touches the first or last group.
			if (groupIndex + direction < 0 || lastGroup + direction >= translationPriorities.AllPriorities.Count)
			{
				// Can't go off the end
				return;
			}

			var selectedGroupsAreSingles = groups.All(i => translationPriorities.AllPriorities[i].IsSingleBookGroup);
			// The neighbour is the group just before the run when moving up and just after it when
			// moving down.
			var destGroupIndex = direction < 0 ? groupIndex - 1 : lastGroup + 1;
			if (selectedGroupsAreSingles && !translationPriorities.AllPriorities[destGroupIndex].IsSingleBookGroup)
			{
				var singleBookIndices = translationPriorities.MoveSingleGroupsIntoGroup(groupIndex, groups.Count, direction);
				LoadAllPriorities();
				// The destination's new index is groupIndex - 1 when moving up and groupIndex when
				// moving down, e.g. groups [2,3] merged down into group 4 leave the destination at
				// 2.
				var destGroupIdx = direction < 0 ? groupIndex - 1 : groupIndex;
				lstPriorities.SelectedIndices = Enumerable.Range(0, prioritizedRows.Count)
					.Where(r => prioritizedRows[r].GroupIndex == destGroupIdx && singleBookIndices.Contains(prioritizedRows[r].BookIndex)).ToList();
			}
			else
			{
				using (translationPriorities.UpdateLock())
				{
					// Example moving groups [2,3] up: group 1 is removed, the run shifts to 1 and
					// 2, and the removed group is reinserted at lastGroup 3, after the run. Moving
					// [2,3] down, group 4 is reinserted at 2.
					var removed = translationPriorities.AllPriorities[destGroupIndex];
					translationPriorities.AllPriorities.RemoveAt(destGroupIndex);
					translationPriorities.AllPriorities.Insert(direction < 0 ? lastGroup : groupIndex, removed);
				}

				LoadAllPriorities();
				// Each selected group index shifts by direction, and all rows of those groups are
				// selected again.
				var newGroupIndices = new List<int>(groups.Select(g => g + direction));
				lstPriorities.SelectedIndices = Enumerable.Range(0, prioritizedRows.Count).Where(i => newGroupIndices.Contains(prioritizedRows[i].GroupIndex)).ToList();
			}

			UpdateState();
			lstPriorities.ScrollSelectedIntoView();
		}

		/// <summary>
		/// Moves nbrBooks consecutive books starting at bookIndex one place within their group, by
		/// taking the single neighbouring book and reinserting it on the other side of the block.
		/// Example moving books 2–3 of [0,1,2,3,4] up: book 1 is removed and inserted at 2 + 2 - 1
		/// = 3, giving [0,2,3,1,4].
		/// </summary>
		private void MoveBooksWithinGroup(int groupIndex, int bookIndex, int direction, int nbrBooks)
		{
			using (translationPriorities.UpdateLock())
			{
				var group = translationPriorities.AllPriorities[groupIndex];
				// Move book in the opposite direction
				var srcBookIndex = direction < 0 ? bookIndex - 1 : bookIndex + nbrBooks;
				var removedBook = group.BookPriorities[srcBookIndex];
				group.BookPriorities.RemoveAt(srcBookIndex);
				var destBookIndex = direction < 0 ? bookIndex + nbrBooks - 1 : bookIndex;
				group.BookPriorities.Insert(destBookIndex, removedBook);
			}

			LoadLists();

			// Move the books to their new positions similar to what we did in the group collection
			var rowIndex = prioritizedRows.FindIndex(r => r.GroupIndex == groupIndex && r.BookIndex == bookIndex + direction);
			lstPriorities.SelectedIndices = Enumerable.Range(rowIndex, nbrBooks).ToList();
			UpdateState();
		}

		/// <summary>
		/// Used when a book block at the edge of its group moves past it: CreateSingleBookGroups
		/// splits the books into single-book groups and returns their group positions, whose header
		/// rows are then selected.
		/// </summary>
		private void MoveBooksOutOfGroup(int srcGroupIndex, int bookIndex, int direction, int nbrBooks)
		{
			// Split out the selected books into new book groups
			var newGroupIndices = translationPriorities.CreateSingleBookGroups(srcGroupIndex, bookIndex, nbrBooks, direction);
			LoadAllPriorities();
			lstPriorities.SelectedIndices = Enumerable.Range(0, prioritizedRows.Count).Where(r => newGroupIndices.Contains(prioritizedRows[r].GroupIndex)).ToList();
			UpdateState();
		}

		#endregion

		#region Buttons

		/// <summary>
		/// Adds one group at the end of AllPriorities holding the selected unprioritized books in
		/// list order. Only a selection of more than one book gives it a name: the bare default
		/// when no group name starts with it, otherwise e.g. "Priority (new) (2)" when two do.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			// From unprioritized, move selected books to new group
			var newGroupNumber = translationPriorities.DefinedPriorities.Count(p => p.DisplayName.StartsWith(defaultGroupName, StringComparison.Ordinal));

			var newGroup = new TranslationPriority();
			if (lstUnprioritized.SelectedIndices.Count > 1)
			{
				// Add number if more than one group
				newGroup.Names.Add(ProjectProgressUtils.GetBestLanguage(newGroup.Names.Keys),
					newGroupNumber == 0 ? defaultGroupName : $"{defaultGroupName} ({newGroupNumber})");
			}
			// Indices run from highest to lowest so each RemoveAt leaves the lower ones valid, and
			// inserting each book at position 0 restores ascending order: selected 1 and 4 are
			// taken as 4 then 1, giving [1,4].
			foreach (var idx in lstUnprioritized.SelectedIndices.OrderByDescending(i => i))
			{
				var removed = unprioritizedBooks.BookPriorities[idx];
				unprioritizedBooks.BookPriorities.RemoveAt(idx);
				newGroup.BookPriorities.Insert(0,removed);
			}

			// Taken before the add, this is the new group's position, used to select its rows
			// after the reload.
			var newGroupIndex = translationPriorities.AllPriorities.Count;
			using (translationPriorities.UpdateLock())
			{
				translationPriorities.AllPriorities.Add(newGroup);
			}
			LoadLists();
			lstPriorities.SelectedIndices = Enumerable.Range(0, prioritizedRows.Count).Where(i => prioritizedRows[i].GroupIndex == newGroupIndex).ToList();
			lstPriorities.ScrollSelectedIntoView();
			UpdateState();
		}

		/// <summary>
		/// Removes the selected groups entirely, or else just the selected book entries from their
		/// groups, then reloads both lists.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			// Remove highlighted priority books from the translationPriorities and add them back to unprioritized list, preserving their order
			GetSelectedIndices(out var prioritiesSelectedIndices, out var selectedGroups, true);

			// If a grp is selected, remove all the books in that group. Can't select a group and books both.
			if (selectedGroups.Count > 0)
			{
				using (translationPriorities.UpdateLock())
				{
					foreach (var idx in selectedGroups)
					{
						translationPriorities.AllPriorities.RemoveAt(idx);
					}
				}
			}
			else
			{
				using (translationPriorities.UpdateLock())
				{
					foreach (var removeIdx in prioritiesSelectedIndices)
					{
						var row = prioritizedRows[removeIdx];
						translationPriorities.AllPriorities[row.GroupIndex].BookPriorities.RemoveAt(row.BookIndex);
					}
				}
			}
			LoadLists();
		}

		/// <summary>
		/// Moves selected groups up, or moves a book block up within its group, or out of the group
		/// when the block starts at the group's first book.
		/// </summary>
		private void btnUp_Click(object sender, EventArgs e)
		{
			// Move the priority row(s) up
			GetSelectedIndices(out var prioritiesSelectedIndices, out var selectedGroups, false);

			// Selected rows are either all groups or all books
			if (selectedGroups.Count > 0)
			{
				MovePriorityGroup(selectedGroups, -1);
				return;
			}

			var row = prioritizedRows[prioritiesSelectedIndices[0]];
			if (row.BookIndex > 0)
			{
				MoveBooksWithinGroup(row.GroupIndex, row.BookIndex, -1, prioritiesSelectedIndices.Count);
			}
			else
			{
				MoveBooksOutOfGroup(row.GroupIndex, row.BookIndex, -1, prioritiesSelectedIndices.Count);
			}

			lstPriorities.ScrollSelectedIntoView();
		}

		private void btnDown_Click(object sender, EventArgs e)
		{
			// Lets UpdateState move focus from OK to Up after this move.
			downButtonPressed = true;
			// Move the priority row(s) down
			GetSelectedIndices(out var prioritiesSelectedIndices, out var selectedGroups, false);

			// Selected rows are either all groups or all books
			if (selectedGroups.Count > 0)
			{
				MovePriorityGroup(selectedGroups, 1);
				return;
			}

			// The last selected row decides the case: if it is not its group's last book the block
			// moves within the group, otherwise out of it. firstBookIndex backs off from it by the
			// selection size, e.g. selected books 3–5 give 5 - 2 = 3.
			var row = prioritizedRows[prioritiesSelectedIndices[prioritiesSelectedIndices.Count - 1]];
			// For books down, move the first highlighted book towards the end
			var firstBookIndex = row.BookIndex - (prioritiesSelectedIndices.Count - 1);
			if (row.BookIndex < translationPriorities.AllPriorities[row.GroupIndex].BookPriorities.Count - 1)
			{
				MoveBooksWithinGroup(row.GroupIndex, firstBookIndex, 1, prioritiesSelectedIndices.Count);
			}
			else
			{
				MoveBooksOutOfGroup(row.GroupIndex, firstBookIndex, 1, prioritiesSelectedIndices.Count);
			}
			lstPriorities.ScrollSelectedIntoView();
		}

		/// <summary>
		/// Before saving, offers to delete priorities that hold no books; the code deletes them on
		/// the No result, which it pairs with the Delete empty priorities button.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			if (translationPriorities.AllPriorities.Any(tp => tp.BookPriorities.Count == 0))
			{
				var msg = Localizer.Str("TranslationPrioritiesForm_7", "The following priorities contain no content:");
				msg += "\n" + string.Join(", ",
					translationPriorities.AllPriorities.Where(tp => tp.BookPriorities.Count == 0)
						.Select(tp => tp.DisplayName));
				if (CustomDualButtonForm.Show(this, msg, Localizer.Str("TranslationPrioritiesForm_8", "Delete empty priorities?"),
					Localizer.Str("TranslationPrioritiesForm_9", "Keep empty priorities"), Localizer.Str("TranslationPrioritiesForm_10", "Delete empty priorities"), AlertLevel.Question) == DialogResult.No)
				{
					using (translationPriorities.UpdateLock())
					{
						translationPriorities.AllPriorities.RemoveAll(tp => tp.BookPriorities.Count == 0);
					}
				}
			}
			translationPriorities.Save();
			// Setting DialogResult closes the modal form.
			DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// The designer makes this the form's CancelButton, so Escape also reaches this
			// handler.
			translationPriorities.CancelChanges();
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Replaces every priority with one chosen in SelectTranslationPriorityForm, after asking
		/// first when priorities are already defined. Only books selected in the project's planned
		/// books are kept, each converted from the list's versification to the project's; groups
		/// left empty are dropped, and the source id and version are recorded.
		/// </summary>
		private void btnChoosePriority_Click(object sender, EventArgs e)
		{
			using (var form = new SelectTranslationPriorityForm(scrText))
			{
				if (form.ShowDialog(this) == DialogResult.OK && form.SelectedList != null)
				{
					if (translationPriorities.DefinedPriorities.Any() && !OverrideCurrentPriorities(form))
					{
						return;
					}
					using (translationPriorities.UpdateLock())
					{
						translationPriorities.AllPriorities.Clear();
						translationPriorities.PrioritiesList.SourceId = form.SelectedList.Id;
						translationPriorities.PrioritiesList.SourceVersion = form.SelectedList.Version;
						// One set is passed to every Convert call in this loop.
						var alreadyAssigned = new HashSet<int>();
						foreach (var tp in form.SelectedList.TranslationPriorities)
						{
							var newTP = new TranslationPriority();
							newTP.Names = tp.Names.Clone();
							newTP.Descriptions = tp.Descriptions.Clone();
							foreach (var bp in tp.BookPriorities.Where(bp => ((ProgressInfo)scrText.Progress).PlannedBooks.IsSelected(bp.BookNum)))
							{
								newTP.BookPriorities.Add(bp.Convert(form.SelectedListVersification, scrText.Settings.Versification, alreadyAssigned));
							}
							if (newTP.BookPriorities.Count > 0)
							{
								translationPriorities.AllPriorities.Add(newTP);
							}
						}
					}
				}
			}
			// Both lists reload whether or not a list was applied.
			LoadLists();
		}

		/// <summary>
		/// Asks whether to overwrite the current priorities, with No as the default button; only a
		/// Yes result lets the replacement go ahead.
		/// </summary>
		private bool OverrideCurrentPriorities(SelectTranslationPriorityForm form)
		{
			var statement = string.Format(Localizer.Str("TranslationPrioritiesForm_11", "Overwrite '{0} priorities'?"), scrText.Name);
			var question = string.Format(Localizer.Str("TranslationPrioritiesForm_12", "You have selected '{0}'.\n\nOverwrite '{1} priorities' with '{0}'?"),
				form.SelectedListName, scrText.Name);
			var options = new CustomDualButtonFormOptions { DefaultButton = AlertDefaultButton.No };
			return CustomDualButtonForm.Show(this, question, statement,
				Localizer.Str("TranslationPrioritiesForm_13", "Overwrite"), Localizer.Str("TranslationPrioritiesForm_14", "Cancel"), AlertLevel.Question, options) == DialogResult.Yes;
		}

		#endregion

		#region Utility methods
		/// <summary>
		/// Runs a selection change with settingSelection set, so the SelectedIndexChanged handlers
		/// return at once.
		/// </summary>
		private void SetListSelection(Action setDelagate)
		{
			settingSelection = true;
			setDelagate();
			settingSelection = false;
		}

		/// <summary>
		/// Returns selected row indices sorted ascending, or descending when reversed is set, plus
		/// the group position of each selected header row in the same order.
		/// </summary>
		private void GetSelectedIndices(out List<int> indices, out List<int> groups, bool reversed)
		{
			indices = reversed ? lstPriorities.SelectedIndices.OrderByDescending(i => i).ToList()
				: lstPriorities.SelectedIndices.OrderBy(i => i).ToList();
			groups = indices.Select(i => prioritizedRows[i]).Where(r => r.BookIndex == -1).Select(r => r.GroupIndex).ToList();
		}

		/// <summary>
		/// Full refresh of both lists followed by button state; callers that change only the right
		/// list use LoadAllPriorities instead.
		/// </summary>
		private void LoadLists()
		{
			LoadUnprioritizedBooks();
			LoadAllPriorities();
			UpdateState();
		}

		private void LoadUnprioritizedBooks()
		{
			lstUnprioritized.SelectedIndex = -1;
			// lstUnprioritized row numbers index this object until the next reload.
			unprioritizedBooks = translationPriorities.UnprioritizedBooks;
			// This causes RenderItem event in lstUnprioritized_RenderItem
			lstUnprioritized.ItemCount = unprioritizedBooks.BookPriorities.Count;
		}

		/// <summary>
		/// Flattens AllPriorities into rows: each group adds a header row, and a multi-book group
		/// adds one row per book. Example: groups [A with 2 books, B single-book] give rows A, A0,
		/// A1, B.
		/// </summary>
		private void LoadAllPriorities()
		{
			prioritizedRows.Clear();

			if (translationPriorities.AllPriorities.Count == 0)
			{
				// Display "none" message in one row
				lstPriorities.ItemCount = 1;
				return;
			}

			for (var groupIndex = 0; groupIndex < translationPriorities.AllPriorities.Count; groupIndex++)
			{
				var group = translationPriorities.AllPriorities[groupIndex];
				prioritizedRows.Add(new RowItem(groupIndex)); // group name is row with index -1
				if (!group.IsSingleBookGroup)
				{
					for (var bookIndex = 0; bookIndex < group.BookPriorities.Count; bookIndex++)
					{
						prioritizedRows.Add(new RowItem(groupIndex, bookIndex));
					}
				}
			}

			// This causes RenderItem event in lstPriorities_RenderItem
			lstPriorities.ItemCount = prioritizedRows.Count;
		}

		private void UpdateState()
		{
			// Recomputes button enablement for administrators only. Add needs a left-hand
			// selection and Remove a right-hand one; Up and Down need a right-hand selection of
			// consecutive rows.
			if (!scrText.Permissions.AmAdministrator)
			{
				return;
			}

			btnAdd.Enabled = lstUnprioritized.SelectedIndices.Count > 0;
			btnRemove.Enabled = prioritizedRows.Count > 0 && lstPriorities.SelectedIndices.Count > 0;
			var canMove = MoveAllowed();
			if (!canMove)
			{
				btnUp.Enabled = btnDown.Enabled = false;
				return;
			}

			var minIdx = lstPriorities.SelectedIndices.Min();
			// Up is enabled unless the selection starts at row 0.
			btnUp.Enabled = minIdx >= 1;
			var maxIdx = lstPriorities.SelectedIndices.Max();
			var lastIdx = prioritizedRows.Count - 1;
			// Down is enabled unless the selection ends at the last row; a block of book rows
			// ending there may still move down, out of its group.
			btnDown.Enabled = (maxIdx < lastIdx ||
				(maxIdx == lastIdx && prioritizedRows[minIdx].BookIndex != -1 && prioritizedRows[maxIdx].BookIndex != -1));

			// If focus sits on OK after a Down click, it moves to Up when Up is enabled.
			if (downButtonPressed && btnOk.Focused && btnUp.Enabled)
			{
				btnUp.Focus();
			}

			downButtonPressed = false;
		}


		/// <summary>
		/// True only when the selection is non-empty and forms one run of consecutive row indices,
		/// e.g. 3,4,5 passes and 3,5 fails.
		/// </summary>
		private bool MoveAllowed()
		{
			if (prioritizedRows.Count == 0 || lstPriorities.SelectedIndices.Count == 0)
			{
				return false;
			}

			// Only allow moving for group and book selection, must be contiguous
			var prev = -1;
			foreach (var sel in lstPriorities.SelectedIndices.OrderBy(i => i))
			{
				if (prev != -1 && sel != prev + 1)
				{
					return false;
				}

				prev = sel;
			}

			return true;
		}

		/// <summary>
		/// Builds the starting assignment for the chapter selector. An entry with no chapters
		/// selected gets one currentUser assignment built from the book's last chapter number;
		/// otherwise chapters of this book held by other entries go to otherUser, followed by this
		/// entry's own chapters for currentUser.
		/// </summary>
		private BookAssignments CreateBookAssignment(int groupIndex, int bookIndex, BookPriority selectedBook)
		{
			var assignment = new BookAssignments(selectedBook.BookNum);
			var lastChapter = scrText.Settings.Versification.GetLastChapter(selectedBook.BookNum);
			if (string.IsNullOrEmpty(selectedBook.SelectedChapters))
			{
				// Not yet assigned to any one, so give it to current user to start with.
				assignment.ChapterAssignments.Add(new ChapterAssignment(currentUser, lastChapter));
				return assignment;
			}
			var others = new List<int>();
			// Every entry of every group is scanned, skipping only this one, so the same book
			// split across several groups is gathered.
			for (var gi = 0; gi < translationPriorities.AllPriorities.Count; gi++)
			{
				var group = translationPriorities.AllPriorities[gi];
				for (var bi = 0; bi < group.BookPriorities.Count; bi++)
				{
					if (gi == groupIndex && bi == bookIndex)
					{
						continue;
					}

					var bp = group.BookPriorities[bi];
					if (bp.BookId == selectedBook.BookId)
					{
						others.AddRange(bp.GetChapterList(lastChapter));
					}
				}
			}

			if (others.Count > 0)
			{
				// Flag chapters assigned to other groups as being assigned elsewhere by default, then later assign the current selections.
				assignment.ChapterAssignments.Add(new ChapterAssignment(otherUser, others));
			}
			assignment.ChapterAssignments.Add(new ChapterAssignment(currentUser, selectedBook.SelectedChapters));
			return assignment;
		}

		/// <summary>
		/// Offers a menu that opens the priorities list's current HTML source in the system
		/// browser, only when Shift is held during the context-menu event.
		/// </summary>
		private void DisplayOpenInBrowserMenu(quavitra.HtmlEventArgs e)
		{
			if (!e.Event.ShiftKey)
			{
				return;
			}

			var menu = new ContextMenuStrip();
			lstPriorities.ContextMenuStrip = menu;
			menu.Items.Add(new ToolStripMenuItem(
				Localizer.Str("TranslationPrioritiesForm_15", "Open In System Browser"),
				null,
				(sender, args) => SystemTools.OpenInSystemBrowser(lstPriorities.HtmlEditor.GetDocumentSource()),
				Keys.None));

			menu.Show(Control.MousePosition);
		}
		#endregion
	}
}
