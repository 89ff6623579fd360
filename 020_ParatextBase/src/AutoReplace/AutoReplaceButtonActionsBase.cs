/*
 * Drives a split toolbar button whose drop-down hosts an HTML table of autoreplace entries for
 * whitespace, invisible and direction characters. Opening the drop-down calls LoadEditor, which
 * builds the table from the adapter's entries filtered by CharactersToShow, adds the CSS and theme
 * tokens, and sizes the host to the table once the document is complete. Clicking a row copies its
 * character and shows a ribbon. An edit link opens EditAutoReplace and saves the new value,
 * keeping the drop-down open meanwhile; an enable link runs AutoReplaceEnabler. Ctrl+Shift+Space
 * on the owning form reaches the subclass through OnShortCutKeyPressed.
 */
using PtxUtils;
using PtxUtils.AutoReplace;
using NetLoc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.AutoReplace;
using Paratext.Data.Themes;
using SIL.IO;

namespace Paratext.Base.AutoReplace
{
	public abstract class AutoReplaceButtonActionsBase
	{

		/// <summary>
		/// Holds only the HTML control; its Closing is cancelled while forceStayOpen is set.
		/// </summary>
		private readonly ToolStripDropDown dropDown;
		private readonly Adaptor.IHtmlEditorAdaptor content;
		/// <summary>
		/// Width in pixels of the HTML view; the height comes from the rendered table.
		/// </summary>
		private const int dropDownWidth = 400;
		private const int ribbonWidth = 350;
		protected readonly ToolStripSplitButtonCheckable toolbarButton;
		private readonly bool itemsDisabled;
		private readonly bool settingsOrToolDialog;
		/// <summary>
		/// Refilled by each BuildAutoReplaceHtml call; row ids and edit links carry an entry's
		/// Code, which the click and edit handlers look up here.
		/// </summary>
		private List<AutoReplaceEntry> entries;
		/// <summary>
		/// True only while the edit dialog opened from content_BeforeNavigate is showing.
		/// </summary>
		private bool forceStayOpen;

		/// ------------------------------------------------------------------------------------
		public AutoReplaceButtonActionsBase(ToolStripSplitButtonCheckable toolbarButton, bool settingsOrToolDialog,
			bool itemsDisabled)
		{
			this.toolbarButton = toolbarButton ?? throw new ArgumentNullException(nameof(toolbarButton));
			this.settingsOrToolDialog = settingsOrToolDialog;
			this.itemsDisabled = itemsDisabled;
			toolbarButton.Text = Localizer.Str("AutoReplaceButtonActions_ButtonText", "Whitespace and invisible characters (Ctrl+Shift+Space)");
			toolbarButton.ToolTipText = Localizer.Str("AutoReplaceButtonActions_ToolTipText", "Whitespace and invisible characters (Ctrl+Shift+Space)");
			toolbarButton.DropDownOpening += toolbarButton_DropDownOpening;

			content = new quavitra.HtmlEditorAdaptor
			{
				IsActivationEnabled = false
			};
			content.BeforeNavigate += content_BeforeNavigate;
			content.HtmlEvent += content_HtmlEvent;

			dropDown = new ToolStripDropDown { AutoClose = true };
			dropDown.RightToLeft = Localizer.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
			dropDown.Padding = Padding.Empty;
			dropDown.Margin = Padding.Empty;
			dropDown.Items.Add(new ToolStripControlHost(content.Control));
			dropDown.Closing += DropDown_Closing;
			toolbarButton.DropDown = dropDown;

			// The button may not sit on a form yet; in that case the shortcut hook is retried each
			// time the owner's visibility changes.
			if (toolbarButton.Owner.FindForm() != null)
				HookUpShortcutEvents();
			else
				toolbarButton.Owner.VisibleChanged += toolbarButton_VisibleChanged;
		}

		/// ------------------------------------------------------------------------------------
		public CharacterTypes CharactersToShow { get; set; }

		/// ------------------------------------------------------------------------------------
		public bool ForceReadOnly { get; set; }
		/// <summary>
		/// When true, both the header cell and each row's value and edit-link cells are left out.
		/// </summary>
		public bool HideAutoReplaceColumn { get; set; }

		/// ------------------------------------------------------------------------------------
		public ParatextWindow OwningWindow { get; set; }

		/// ------------------------------------------------------------------------------------
		protected bool invisibleCharactersAllowed = true;
		/// <summary>
		/// In settings or tool dialogs the button is hidden rather than disabled; elsewhere,
		/// disallowing also unchecks it. Setting the current value does nothing.
		/// </summary>
		public virtual bool AllowInvisibleCharacters
		{
			get { return invisibleCharactersAllowed; }
			set
			{
				if (value == invisibleCharactersAllowed)
					return;

				if (settingsOrToolDialog)
				{
					toolbarButton.Visible = value;
				}
				else
				{
					toolbarButton.Enabled = value;
					if (!value)
						toolbarButton.Checked = false;
				}

				invisibleCharactersAllowed = value;
			}
		}

		/// ------------------------------------------------------------------------------------
		protected abstract void OnShortCutKeyPressed();

		/// ------------------------------------------------------------------------------------
		public void KeyboardShortcutHandler(object sender, KeyEventArgs e)
		{
			// Only the exact Ctrl+Shift+Space combination counts, and it is marked handled only if
			// the button is visible.
			if (e.Control && e.Shift && e.KeyCode == Keys.Space)
				e.Handled = HandleShortCutKeyPressed();
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so the shortcut action runs only when the keys match; the
		/// result is true only when it ran.
		/// </summary>
		public bool HtmlKeyboardShortcutHandler(quavitra.IHTMLEventObj eventObj)
		{
			return (eventObj.CtrlKey && eventObj.ShiftKey && eventObj.keyCode == (int)Keys.Space
			        && HandleShortCutKeyPressed());
		}

		/// ------------------------------------------------------------------------------------
		private void toolbarButton_DropDownOpening(object sender, EventArgs e)
		{
			LoadEditor();
			// The height of 10 is a placeholder until content_ReadyStateChanged applies the table
			// height.
			content.Control.Size = new Size(dropDownWidth, 10);
		}

		/// ------------------------------------------------------------------------------------
		private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			// Suppress closing if edit box inside is open
			if (forceStayOpen)
				e.Cancel = true;
		}

		/// ------------------------------------------------------------------------------------
		private void content_BeforeNavigate(object s, quavitra.BeforeNavigateEventArgs e) {
			string tmp;

			// An edit link carries the entry code after the scheme; it is unescaped before
			// matching entries by Code.
			if (StringUtils.ParseUrl(e.Target, "editautoreplace", out tmp)) {
				forceStayOpen = true;
				string code = Uri.UnescapeDataString(tmp);

				AutoReplaceEntry entry = entries.Find(ent => ent.Code == code);

				if (entry != null) {
					ToolStrip parent = toolbarButton.GetCurrentParent();
					// With no parent strip, the screen origin (0,0) is used. Example: button left
					// 100 and parent screen X 500 put the dialog at x = 632, 12 pixels below the
					// cursor.
					Point parentPoint = parent?.PointToScreen(new Point(0, 0)) ?? new Point(0, 0);
					int x = toolbarButton.Bounds.Left + parentPoint.X + 32;
					int y = (Cursor.Position.Y + 12);
					using (EditAutoReplace editAR = new EditAutoReplace(x, y, entry, entries, OwningWindow?.ScriptureText)) {
						editAR.TopMost = true;
						// Only on OK is the value stored, saved through the adapter, and written
						// into the row's "replace-" cell in place, without rebuilding the table.
						if (editAR.ShowDialog() == DialogResult.OK) {
							entry.ReplaceVal = editAR.AutoReplaceValue;
							AutoReplaceAdapter.Adapter.SaveAutoReplaceEntry(entry);
							quavitra.IHTMLElement div = content.DocumentHTML.GetElementByID("replace-" + entry.Code);
							div.InnerText = entry.ReplaceVal;
						}
					}
				}

				// Cleared once the dialog closes or no entry matches, so later closes of the
				// drop-down go ahead.
				forceStayOpen = false;
			}
			else if (OwningWindow?.ScriptureText != null &&
			         StringUtils.ParseUrl(e.Target, "enablewhitespace", out tmp)) {
				AutoReplaceEnabler.Enable(OwningWindow.ScriptureText);
			}
		}

		/// ------------------------------------------------------------------------------------
		private void content_HtmlEvent(object s, quavitra.HtmlEventArgs e)
		{
			// Shift+right-click opens the browser menu; other context-menu events are then dropped
			// by the mouseup check.
			if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey) {
				quavitra.HtmlForm.ShowOpenInBrowserMenu(content);
				return;
			}

			// Rows react only to a mouseup without Shift.
			if (e.Event.EventType != "mouseup" || e.Event.ShiftKey)
				return;

			quavitra.IHTMLElement tr = e.Event.SrcElement;

			// The click must land on a TD. Its parent row's id, "tr-" followed by the code,
			// supplies the code after its first three characters.
			if (tr == null || !string.Equals(tr.tagName, "TD", StringComparison.OrdinalIgnoreCase))
				return;

			tr = tr.parentElement;

			if (tr == null || tr.id == null || !tr.id.StartsWith("tr-", StringComparison.OrdinalIgnoreCase))
				return;

			// Rows built with the disabledItem class cannot be copied.
			if (tr.className.IndexOf("disabledItem", StringComparison.OrdinalIgnoreCase) > -1)
				return;

			string code = tr.id.Substring(3);

			AutoReplaceEntry entry = entries.Find(ent => ent.Code == code);

			if (entry == null)
				return;

			// Copies the character, reports it in a ribbon, then closes the drop-down.
			Clipboard.SetText(entry.UnicodeChar.ToString());
			ShowInfoRibbon(entry);
			dropDown.Close();
		}

		/// ------------------------------------------------------------------------------------
		private void ShowInfoRibbon(AutoReplaceEntry entry)
		{
			// With no top-level control, no ribbon is shown, but the copy has already happened.
			Control ctrl = toolbarButton.Owner?.TopLevelControl;
			
			if (ctrl == null)
				return;

			var ribbonMessage = new FloatingRibbonMessagePopup();
			ribbonMessage.MessageType = RibbonMessageType.Information;
			ribbonMessage.MessageIcon = RibbonIconType.None;
			// The ribbon dismisses itself after 3000 ms, that is 3 seconds.
			ribbonMessage.AutoDismissMilliseconds = 3000;

			string text = string.Format(Localizer.Str("AutoReplaceButtonActions_1", "{0} ({1}) copied"),
				entry.Name, entry.Unicode);
			ribbonMessage.SetMessage(new ILabelSpan[]
			{
				new LabelTextSpan(text, null, new TextStyle(false, false, false, null, TextAlign.Center, null, null))
			});
			ribbonMessage.MessageWidth = ribbonWidth;

			ribbonMessage.ShowCentered(toolbarButton, RibbonAlignment.WindowRelative, toolbarButton.Width / 2 + 5);
		}

		/// ------------------------------------------------------------------------------------
		void content_ReadyStateChanged(object sender, quavitra.ReadyStateChangedEventArgs e)
		{
			// The handler unhooks itself at the first "complete", so each LoadEditor call leaves
			// no duplicate handler behind.
			if (e.ReadyState != "complete")
				return;

			content.ReadyStateChanged -= content_ReadyStateChanged;
			quavitra.IHTMLElement table = content.DocumentHTML.GetElementByID("list");

			if (table == null)
			{
				// Logs the body for diagnosis; the host keeps its placeholder height.
				string bodyHTML = content.HtmlDocument2?.GetBody()?.innerHTML ?? "EMPTY BODY";
				Trace.TraceError("Wasn't able to find table in the HTML for AutoReplaceActions: " + bodyHTML);
				return;
			}

			// The host takes the rendered table's height, so the drop-down fits the list.
			content.Control.Size = new Size(dropDownWidth, table.offsetHeight);
		}

		/// ------------------------------------------------------------------------------------
		private void toolbarButton_VisibleChanged(object sender, EventArgs e)
		{
			HookUpShortcutEvents();
		}

		/// ------------------------------------------------------------------------------------
		private void LoadEditor()
		{
			// The document direction follows the main window's RightToLeft setting.
			var dir = ParatextBase.MainWindow.RightToLeft == RightToLeft.Yes ? "dir='rtl'" : "";
			string html = BuildAutoReplaceHtml(OwningWindow?.ScriptureText);
			// The CSS is read from a file under the application base directory each time the
			// drop-down opens.
			string css = RobustFile.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
				"AutoReplace/AutoReplaceButtonActions.css"));

			html = $@"<html {dir}>
                        <head>
                          <title></title>
                          <style type=""text/css"">{css}</style>
                         </head>
                         <body>{html}</body>
                       </html>";

			// Theme tokens in the HTML and CSS are replaced before loading.
			content.LoadDocument(Theme.Current.ReplaceTokens(html, true));

			content.ReadyStateChanged += content_ReadyStateChanged;
		}

		/// ------------------------------------------------------------------------------------
		/// <returns>Returns "" if no autoreplace items should be displayed</returns>
		private string BuildAutoReplaceHtml(ScrText scrText)
		{
			var canEdit = false;

			// Outside settings and tool dialogs, a missing text gives an empty body, so no table
			// is built.
			if (!settingsOrToolDialog && scrText == null)
				return "";

			// ForceReadOnly blocks editing. Otherwise settings and tool dialogs can edit;
			// elsewhere the text must not be a resource, the window reference must not be default,
			// and the user needs edit permission for that book and chapter.
			if (!ForceReadOnly)
			{
				if (settingsOrToolDialog)
				{
					canEdit = true;
				}
				else if (scrText != null && !scrText.IsResourceProject)
				{
					if (!OwningWindow.Reference.IsDefault)
					{
						canEdit = scrText.Permissions.CanEdit(OwningWindow.Reference.BookNum, OwningWindow.Reference.ChapterNum);
					}
				}
			}

			var editFlagClass = canEdit ? "edit" : "noedit";
			// Reloaded on every build, so saved edits show up the next time the drop-down opens.
			entries = AutoReplaceAdapter.Adapter.Entries.Values.ToList();

			var sb = new StringBuilder();
			sb.AppendLine("<table id='list'>");
			sb.AppendLine("<tr class='th'>");
			sb.AppendLine("<td></td>");
			sb.AppendLine("<td class='tc'>" + Localizer.Str("AutoReplaceButtonActions_Character", "Character") + "</td>");
			sb.AppendLine("<td class='tc'>" + Localizer.Str("AutoReplaceButtonActions_Unicode", "Unicode") + "</td>");
			if (!HideAutoReplaceColumn) {
				sb.AppendLine("<td class='tc " + editFlagClass + "' colspan='2'>" + Localizer.Str("AutoReplaceButtonActions_Autoreplace", "Autoreplace") + "</td>");
			}

			sb.AppendLine("</tr>");

			// An administrator of a text that does not yet allow invisible characters gets a link
			// row spanning all five columns.
			if (scrText != null && scrText.Permissions.AmAdministrator && !scrText.Settings.AllowInvisibleChars)
			{
				string label = string.Format(Localizer.Str("AutoReplaceButtonActions_3", "Enable whitespace and invisible characters: {0}"), scrText.Name);
				sb.AppendLine("<tr class='enableWhitespace'>");
				sb.AppendLine("<td colspan='5' class='border-solid'><a class='btnEnableWhitespace' href='enablewhitespace:" + scrText.Name +"'>" + label + "</a></td>");
				sb.AppendLine("</tr>");
			}

			// 999 matches none of the three categories, so it marks "no previous row" and the
			// first included row gets no border.
			EntryCategory prevCategory = (EntryCategory)999;
			foreach (AutoReplaceEntry entry in entries)
			{
				EntryCategory curCategory = entryCategoryMap[entry.Unicode];
				if (IncludeEntry(curCategory))
				{
					// A row is clickable ("item") only if the text allows invisible characters
					// (with no text, only in settings or tool dialogs) or it is U+0020, and also
					// canEdit and not itemsDisabled. Example: a text that does not allow them
					// leaves only the space row clickable.
					var classString =
					    (scrText?.Settings.AllowInvisibleChars ?? settingsOrToolDialog) ||
					    entry.Unicode == "U+0020"
						? canEdit && !itemsDisabled ? "item" : "disabledItem"
						: "disabledItem";
					// Entries that cannot have a shortcut, or any entry when editing is off, get
					// "noedit".
					classString += !entry.CanHaveShortcut || !canEdit ? " noedit" : " edit";

					// A solid border opens each new category after the first one shown.
					var showBorder = curCategory != prevCategory &&
					                 !(prevCategory == (EntryCategory) 999);
					var borderClass = showBorder ? "border-solid" : "";

					// content_HtmlEvent matches this id, recovering the code from the part after
					// "tr-".
					sb.AppendLine("<tr id='tr-" + entry.Code + "' class='" + classString + "' disabled>");
					sb.AppendLine("<td class='symbol " + borderClass + "'>" + entry.HtmlChar + "</td>");
					sb.AppendLine("<td class=" + borderClass + ">" + entry.Name + "</td>");
					sb.AppendLine("<td class=" + borderClass + ">" + entry.Unicode + "</td>");
					if (!HideAutoReplaceColumn) {
						// This id lets a saved edit update the cell in place.
						sb.AppendLine("<td id='replace-" + entry.Code + "' class='autoreplace " + editFlagClass + " " + borderClass + "'>" + entry.ReplaceVal + "</td>");
						// content_BeforeNavigate parses this href to find the entry to edit.
						sb.AppendLine("<td class='" + editFlagClass + "'><a class='editpencil' href='editAutoReplace:" + entry.Code + "'></td>");
					}
					
					sb.AppendLine("</tr>");

					// Updated only for included rows, so filtered-out entries never trigger a
					// border.
					prevCategory = curCategory;
				}
			}

			sb.AppendLine("</table>");
			return sb.ToString();
		}

		private bool IncludeEntry(EntryCategory category)
		{
			// NoDirectionMarks and InvisibleRegular both drop only direction marks; any other
			// value throws.
			switch (CharactersToShow)
			{
				case CharacterTypes.SpacesOnly:
					return category == EntryCategory.Whitespace;
				case CharacterTypes.InvisibleOnly:
					return category == EntryCategory.Invisible;
				case CharacterTypes.NoDirectionMarks:
				case CharacterTypes.InvisibleRegular:
					return category != EntryCategory.Direction;
				case CharacterTypes.All:
					return true;
			}

			throw new InvalidOperationException("Unexpected character type: " + CharactersToShow.ToString());
		}
		/// ------------------------------------------------------------------------------------
		private void HookUpShortcutEvents()
		{
			var form = toolbarButton.Owner.FindForm();
			if (form == null)
				return;

			// Removing before adding keeps one registration across repeated calls; KeyPreview lets
			// the form see keys before the focused child does.
			form.KeyDown -= KeyboardShortcutHandler;
			form.KeyPreview = true;
			form.KeyDown += KeyboardShortcutHandler;
		}
		/// ------------------------------------------------------------------------------------
		private bool HandleShortCutKeyPressed()
		{
			// A hidden button ignores the shortcut and leaves the key unhandled.
			if (!toolbarButton.Visible)
				return false;

			OnShortCutKeyPressed();
			return true;
		}
		private enum EntryCategory
		{
			Whitespace,
			Invisible,
			Direction
		}
		/// <summary>
		/// Keys use the same "U+XXXX" form as entry.Unicode; every row's category is looked up
		/// here.
		/// </summary>
		private static readonly Dictionary<string, EntryCategory> entryCategoryMap = new Dictionary<string, EntryCategory>()
		{
			{"U+2003", EntryCategory.Whitespace},
			{"U+2002", EntryCategory.Whitespace},
			{"U+0020", EntryCategory.Whitespace},
			{"U+00A0", EntryCategory.Whitespace},
			{"U+202F", EntryCategory.Whitespace},
			{"U+2009", EntryCategory.Whitespace},
			{"U+200A", EntryCategory.Whitespace},
			{"U+3000", EntryCategory.Whitespace},
			{"U+200B", EntryCategory.Invisible},
			{"U+200C", EntryCategory.Invisible},
			{"U+200D", EntryCategory.Invisible},
			{"U+2060", EntryCategory.Invisible},
			{"U+200E", EntryCategory.Direction},
			{"U+200F", EntryCategory.Direction}
		};
	}
}
