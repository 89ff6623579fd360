/*
 * Shows a checklist drop-down whose rows toggle check marks, plus an Apply button once the
 * selection differs from how the menu opened. The constructor copies the checked items into an
 * original set and a working set, and each row click edits the working set and redraws. In instant
 * mode a click runs the item's own action at once, and Cancel, Escape, Alt or focus loss click the
 * changed items again. Otherwise a click only flips Checked, and those same events flip the marks
 * back. Either revert sets the original set to null, so it runs at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PtxUtils;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using quavitra;
using Paratext.Base.SafeMode;
using Paratext.Data.Themes;

namespace Paratext.Base.MegaMenu
{
	internal class DisplayOptionsMegaMenu : MegaMenu
	{
		public DisplayOptionsMegaMenu(MegaMenu parentMenu, string owningMenuId,
			System.Windows.Forms.Control parent, IMenuItemsProvider menuItemsProvider, IZoomable zoomProvider,
			bool expanded, string acceleratorKey, DisplayOptionsMenuItem ownerMenuItem) :
			base(parentMenu, owningMenuId, parent, menuItemsProvider, zoomProvider, expanded, acceleratorKey)
		{
			this.ownerMenuItem = ownerMenuItem;
			// Instant mode is also forced when the first top menu holds a single item; the
			// constructor needs at least one top menu to exist.
			instantlyChange = ownerMenuItem.InstantlyChange || data.TopMenus[0].Items.Count == 1;
			foreach (var itemInDisplayOptions in data.TopMenus[0].Items)
			{
				if (!string.IsNullOrEmpty(itemInDisplayOptions.Text))
				{
					// Every item with non-empty text must be a ToolStripMenuItem here, or the cast
					// throws.
					var item = (ToolStripMenuItem)itemInDisplayOptions;
					if (item.Checked)
					{
						originallyChecked.Add(item);
						futureChecked.Add(item);
					}
				}
			}
		}

		protected override void HtmlMenu_HtmlEvent(object s, HtmlEventArgs e)
		{
			// Releasing Escape or Alt discards pending changes in whichever way fits the current
			// mode.
			if ((e.Event.EventType == "keyup"))
			{
				//escape is 27, alt is 18
				if (e.Event.keyCode == 18 || e.Event.keyCode == 27)
					if (instantlyChange)
						UndoChecklistChanges();
					else
						UndoChecklistVisualChanges();
			}

			//We only get a focus out event with alt-tab, mouse clicks trigger the focus lost event, the menu
			//handles that i.e. the whole menu closes and focus moves to the Text of scripture
			//not to another menu item in parent
			if (e.Event.EventType == "focusout")
				StopCloseTimer();
			base.HtmlMenu_HtmlEvent(s, e);
		}

		protected override void HtmlMenu_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			base.HtmlMenu_BeforeNavigate(s, e);

			// Targets come from the hrefs this class writes, such as 'checked.<menu id>' for a row
			// and 'notes.apply' for the button.
			var idParts = MegaMenu.ParseTarget(e.Target);

			//display options
			if (instantlyChange && idParts[0] == "checked")
			{
				//toolstrip to toggle
				var tsStrip = data.MenuItemsForId(idParts[1])?[0];
				// An id with no mapped menu item is ignored.
				if (tsStrip == null)
					return;

				// In instant mode the click itself carries the change, so Checked is not flipped
				// here.
				tsStrip.PerformClick();

				//now we will refresh the checkmarks
				//After executing the click because that might update checked values(i.e. verse numbers setting) at the same time
				if (data.TopMenus[0].Items.Count == 1)
					OnItemClicked(this);
				else
				{
					if (futureChecked.Contains(tsStrip))
						futureChecked.Remove(tsStrip);
					else
						futureChecked.Add(tsStrip);
					// Symmetric difference of the two sets. Opened with {A, B}, clicking B then C
					// gives working set {A, C} and difference {C, B}, so Apply shows. Clicking C
					// again leaves {A} and difference {B}, so Apply still shows.
					var difference = futureChecked.Except(originallyChecked).Concat(originallyChecked.Except(futureChecked));
					showApply = difference.Any();

					StopCloseTimer();

					DrawMenu(null);
				}
				return;
			}

			//consultant notes
			if (idParts[0] == "notes")
			{
				//apply
				if (idParts[1] == "apply")
				{
					// The Apply link is written even when hidden, so clicks on it are ignored
					// until there is something to apply.
					if (!showApply)
						return;

					// In instant mode every change has already run, so Apply only closes the menu
					// below.
					if (!instantlyChange)
					{
						//Figure which ones are different from the initial setting and toggle them
						var difference = futureChecked.Except(originallyChecked).Concat(originallyChecked.Except(futureChecked));
						// When an ApplyClicked handler exists, only it runs. Without one, each
						// changed item gets its original Checked back and is then clicked.
						if (!ownerMenuItem.FireApply())
						{
							//disable them and fire a click event against it to finalize
							//no need to refresh since dropdown closes after apply
							foreach (var diff in difference)
							{
								diff.Checked = !diff.Checked;
								diff.PerformClick();
							}
						}
					}
				}

				//cancel
				if (idParts[1] == "cancel")
				{
					if (instantlyChange)
						UndoChecklistChanges();
					else
						UndoChecklistVisualChanges();
				}

				// Whichever button was hit, the current-row marker is cleared and the click is
				// reported.
				currentMenuItem = null;
				consultantNotesMenuCurrent = false;
				OnItemClicked(this);
				return;
			}
			//checked.menuItemId
			if (idParts[0] == "checked")
			{
				var tsStrip = data.MenuItemsForId(idParts[1])?[0];
				if (tsStrip == null)
					return;

				if (futureChecked.Contains(tsStrip))
					futureChecked.Remove(tsStrip);
				else
					futureChecked.Add(tsStrip);
				// In deferred mode only the check mark moves; the item's action waits for Apply.
				tsStrip.Checked = !tsStrip.Checked;

				StopCloseTimer();

				var difference = futureChecked.Except(originallyChecked).Concat(originallyChecked.Except(futureChecked));
				showApply = difference.Any();

				// Keeps this menu shaded as current through IsCurrentMenu after the redraw.
				consultantNotesMenuCurrent = true;
				// AppendMenuHtml compares against this name to write current='true' on the clicked
				// row.
				currentMenuItem = tsStrip.Name;
				DrawMenu(null);
			}
		}

		//consultant notes button row
		protected override void AppendMenuItems(StringBuilder strBldr, TopMenu topMenu)
		{
			base.AppendMenuItems(strBldr, topMenu);

			// The button row's up neighbour is the last item and its down neighbour the first, so
			// arrow keys wrap between the list and the button.
			var up = MenuData.GetIdForMenuItem(topMenu.Items[topMenu.Items.Count - 1]);
			var down = MenuData.GetIdForMenuItem(topMenu.Items[0]);
			strBldr.Append(
				$"<tr class = 'separator' id='{consultantNotesButtonRow}' up='{up}' down='{down}' current='false' onmouseover='handleCurrentMenuItem(this)' onmouseout='clearCurrentMenuItem(this)'><td id='fill'></td><td class='consultantNotes'><a href ='notes.apply'");

			// The CSS id alone decides whether Apply looks visible; the link target is the same
			// either way.
			var id = showApply? "applyButton" : "hiddenApply";
			strBldr.Append($"id='{id}'");
				
			strBldr.Append("> Apply </a></td></tr>");
		}

		// ReSharper disable once OptionalParameterHierarchyMismatch
		protected override void AppendMenuHtml(StringBuilder strBldr, ToolStripMenuItem item, bool prevItemIsSeparator,
			TopMenu topMenu, bool isLast = false, bool clickUpdate = false)
		{
			var menuId = MenuData.GetIdForMenuItem(item);
			// An id with no navigation entry produces no row at all.
			var nav = data.NavigationForMenu(menuId);

			//null when the item isn't available
			if (nav == null)
				return;

			var className = prevItemIsSeparator ? "separator" : "noseparator";
			var lastColumn = isLast ? "true" : "false";

			if (!item.Enabled)
				className += " disabled";

			// With clickUpdate the row's opening and closing tags are left out and only its cells
			// are written.
			if (!clickUpdate)
			{
				strBldr.Append($"<tr class='{className} {consultantNotesMenuRow}' id='{menuId}' last='{lastColumn}'  current=");
				var currentRow = !string.IsNullOrEmpty(currentMenuItem) && item.Name.Equals(currentMenuItem) ? "'true'" : "'false'";
				strBldr.Append($"{currentRow} up='{nav.Up}' down='{nav.Down}' left='{nav.Left}' right='{nav.Right}' onmouseover='handleCurrentMenuItem(this)' onmouseout='clearCurrentMenuItem(this)'>");
			}

			strBldr.Append("<td>");
			if (item.Enabled)
				strBldr.Append($"<a href='checked.{menuId}'>");
			strBldr.Append($"<div class='rowHeight {(item.Image == null ? "" : " icon")}'>");
			// With clickUpdate the opposite of Checked is drawn; for example, a checked item gets
			// the empty span.
			var checkedImage = clickUpdate ? !item.Checked : item.Checked;
			if (checkedImage)
				strBldr.Append(
					$"<img class ='note checkmark checked' src=\"file://{Theme.Current.GetImagePath("checkmark_black")}\" />");
			else
				strBldr.Append("<span class ='note un checked'></span>");
			strBldr.Append("</div>");

			if (item.Enabled)
				strBldr.Append("</a>");
			strBldr.Append("</td><td>");

			if (item.Enabled)
			{
				strBldr.Append("<a");
				// A MaxWidth of 0 means no width limit.
				if (topMenu != null && topMenu.MaxWidth > 0)
					strBldr.Append($" style='max-width: {topMenu.MaxWidth}px'");
				strBldr.Append($" href='checked.{menuId}') class='noteMenuItem'>{FormatItemText(item.Text)}</a>");
			}
			else
				strBldr.Append(FormatItemText(item.Text));

			strBldr.Append("</td>");

			if (!clickUpdate)
				strBldr.Append("</tr>");
		}

		/// <summary>
		/// Left empty so no footer row is written.
		/// </summary>
		protected override void AppendFooter(StringBuilder strBldr)
		{
		}

		protected override bool IsCurrentMenu(TopMenu topMenu)
		{
			return (consultantNotesMenuCurrent || base.IsCurrentMenu(topMenu));
		}

		/// <summary>
		/// Reached on focus loss; pending changes are discarded as with Cancel.
		/// </summary>
		protected override void HandleFocusLostTimer()
		{
			if (instantlyChange)
				UndoChecklistChanges();
			else
				UndoChecklistVisualChanges();
		}

		protected internal override void OnCloseRequested(MegaMenu sender, bool lostFocus,
			ToolStripDropDownCloseReason reason = ToolStripDropDownCloseReason.CloseCalled)
		{
			// Only a close caused by focus loss reverts; any other close keeps the current state.
			if (lostFocus)
				HandleFocusLostTimer();

			base.OnCloseRequested(sender, lostFocus, reason);
		}

		private void UndoChecklistVisualChanges()
		{
			// This is null after an earlier revert, so a repeated call, such as Escape followed by
			// focus loss, does nothing.
			if (originallyChecked == null)
				return;

			var difference = futureChecked.Except(originallyChecked).Concat(originallyChecked.Except(futureChecked));

			//revert to initial setting
			foreach (var diff in difference)
				diff.Checked = !diff.Checked;
			originallyChecked = null;
		}

		private void UndoChecklistChanges()
		{
			if (originallyChecked == null)
				return;

			// Uses the same difference as deferred mode, but each item is clicked again so its
			// action is undone along with its mark.
			var difference = futureChecked.Except(originallyChecked).Concat(originallyChecked.Except(futureChecked));

			//revert to initial setting
			foreach (var diff in difference)
			{
				//if item is disabled, enable it to be clicked
				var toBeDisabled = !diff.Enabled;
				// PerformClick does nothing on a disabled item, hence the temporary enabling
				// around it.
				if (toBeDisabled)
					diff.Enabled = true;
				diff.PerformClick();
				//restore the disabled state
				if (toBeDisabled)
					diff.Enabled = false;
			}

			originallyChecked = null;
		}

		private const string consultantNotesButtonRow = "notesButtonRow";
		private const string consultantNotesMenuRow = "notesMenuRow";

		/// <summary>
		/// Items meant to end up checked; starts equal to originallyChecked and gains or loses one
		/// item on each row click.
		/// </summary>
		private readonly List<ToolStripMenuItem> futureChecked = new List<ToolStripMenuItem>();
		private readonly DisplayOptionsMenuItem ownerMenuItem;
		/// <summary>
		/// Items checked when the menu opened; set to null once changes are reverted.
		/// </summary>
		private List<ToolStripMenuItem> originallyChecked = new List<ToolStripMenuItem>();
		private readonly bool instantlyChange;
		private bool consultantNotesMenuCurrent;
		/// <summary>
		/// True while the working and original sets differ; selects the visible Apply button.
		/// </summary>
		private bool showApply = false;
	}
}
