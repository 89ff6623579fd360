/*
 * Turns a plain text box and an icon into a search box for menu commands and help topics. Each
 * keystroke restarts a timer, and when it fires PerformSearch does several things: it creates the
 * popup once, hosting an HTML editor; it shows a "Searching..." placeholder; and it runs
 * PerformSearchThreaded on a background delegate stamped with the current ticks. Results are drawn
 * into an HTML table on the UI thread only if that stamp still matches _ticksLastSearch. Links,
 * Enter and the arrow keys all resolve to a row index over menu items followed by help topics,
 * then open help or click the menu item. A gray hint fills the box when it is empty and unfocused,
 * and usage tracking records successful, unsuccessful and empty searches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using quavitra;
using Paratext.Data;
using Paratext.FormattedEditor;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using Paratext.SubsystemInterfaces;
using Adaptor;
using NetLoc;

namespace HelpSystem.Internal
{
	/// <summary>
	/// Adapts a text box control to be a UI Search control that simplifies access to all help and menu items in the program.
	///
	/// Search helps the user find menu items, keyboard alternatives, and help topics.
	/// </summary>
	class HelpLauncherAdapter
	{
		/// <summary>
		/// Raised at the end of the focus handler, after a search for the current text has been
		/// started.
		/// </summary>
		public event Action TextboxFocused;

		/// <summary>
		/// Prefix of help-topic links; the rest of the href is the topic's TranslationLink, passed
		/// to HelpBrowserForm.ShowHelp.
		/// </summary>
		private const string openurl = "http://somehost/open:";
		/// <summary>
		/// Prefix of menu links; the rest of the href is a row index into curMenuItems.
		/// </summary>
		private const string clickurl = "http://somehost/click:";
		/// <summary>
		/// Restarted on every text change, so the search runs only once typing pauses; the tick
		/// handler disables it before searching.
		/// </summary>
		private readonly Timer uiSearchTimer;
		private readonly HelpManager helpManager;
		private readonly TextBox adaptedTextBox;
		private readonly Component adaptedIcon;
		/// <summary>
		/// Created on the first search of at least two characters and reused afterwards; HidePopup
		/// closes it but keeps the instance.
		/// </summary>
		private ToolStripDropDown popup;
		private IHtmlEditorAdaptor content;
		/// <summary>
		/// Help matches of the last applied search; their rows come after all menu rows. Null after
		/// ClearSearchText, which makes arrow-key navigation a no-op.
		/// </summary>
		private List<IHelpItem> curHelpMatches;
		private List<WindowMenuItem> curMenuItems;
		/// <summary>
		/// -1 means no row selected. Values below curMenuItems.Count index menu items, and higher
		/// values index curHelpMatches offset by that count: with 3 menu rows, row 4 is help_1.
		/// </summary>
		private int curSelectedRow = -1;
		/// <summary>
		/// Set around code-driven writes to Text, so the hint or a cleared box neither restarts the
		/// timer nor is tracked as user input.
		/// </summary>
		private bool ignoreTextChanges = false;
		/// <summary>
		/// Stamp of the latest search. A background result whose stamp differs is dropped, and
		/// resetting it to 0 discards any pending result.
		/// </summary>
		private long _ticksLastSearch;
		/// <summary>
		/// Longest text that produced matches. It is reported as unsuccessful if the user empties
		/// the box without launching anything.
		/// </summary>
		private string longestSearch = "";
		private string lastSearchText = "";
		/// <summary>
		/// True while Text holds the hint rather than user input.
		/// </summary>
		private bool showingHint;
		/// <summary>
		/// Set when a help topic or menu item is launched from a search; it suppresses
		/// unsuccessful-search tracking. It is cleared only in PerformSearch, just before the popup
		/// is first created.
		/// </summary>
		private bool successfulSearch;
		/// <summary>
		/// Limits SearchNoResults tracking to one report until a longer search finds matches again.
		/// </summary>
		private bool noHitsRecorded;

		public HelpLauncherAdapter(TextBox adaptedTextBox, Component adaptedIcon)
		{
			// In the designer the constructor leaves every field unset and wires no events.
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
				return;

			helpManager = HelpSystemAccess.HelpManagerInternal;
			this.adaptedTextBox = adaptedTextBox;
			this.adaptedIcon = adaptedIcon;

			// Puts the hint in the box straight away if it starts empty.
			ShowHint();

			adaptedTextBox.GotFocus += uiSearch_GotFocus;
			adaptedTextBox.LostFocus += uiSearch_LostFocus;
			adaptedTextBox.VisibleChanged += uiSearch_VisibleChanged;
			adaptedTextBox.TextChanged += uiSearch_TextChanged;
			adaptedTextBox.KeyDown += uiSearch_KeyDown;
			adaptedTextBox.KeyPress += uiSearch_KeyPress;
			adaptedTextBox.PreviewKeyDown += uiSearch_PreviewKeyDown;
			adaptedTextBox.Disposed += uiSearch_Disposed;

			//Allow the icons to act like buttons and bring up help window
			if (adaptedIcon is ToolStripItem)
				((ToolStripItem)adaptedIcon).Click += uiIcon_Click;
			else if (adaptedIcon is Control)
				((Control)adaptedIcon).Click += uiIcon_Click;

			//This timer will be used to predict when the user is done typing.
			uiSearchTimer = new Timer();
			// About 0.7 s of no typing counts as the end of a search string.
			uiSearchTimer.Interval = 700; //recommended Interval
			uiSearchTimer.Tick += uiSearchTimer_Tick;
		}

		private void uiSearch_Disposed(object sender, EventArgs e)
		{
			// Stopping the timer keeps a pending tick from searching against a disposed box.
			uiSearchTimer.Stop();
			popup?.Dispose();
		}

		private void uiSearch_VisibleChanged(object sender, EventArgs e)
		{
			// The popup stays where it was shown on screen, so moving the parent form closes it. A
			// handler is added each time visibility changes.
			var parentForm = adaptedTextBox.FindForm();
			if (parentForm != null)
				parentForm.Move += ParentForm_Move;
		}

		private void ParentForm_Move(object sender, EventArgs e)
		{
			ClosePopupIfNotFocused();
		}

		private void uiSearch_GotFocus(object sender, EventArgs e)
		{
			// Removes the hint first so it isn't searched; if the box is then empty, PerformSearch
			// only hides the popup.
			if (showingHint)
				ClearSearchText();

			adaptedTextBox.ForeColor = Color.Black;

			PerformSearch();

			TextboxFocused?.Invoke();
		}

		private void uiSearch_LostFocus(object sender, EventArgs e)
		{
			// Asks the OS which window really has focus, because LostFocus can fire while focus is
			// still in the box.
			Control focusedControl = Control.FromHandle(NativeReplacements.GetFocus());
			if (focusedControl == adaptedTextBox)
				return; // focus is still in the search box
			ClosePopupIfNotFocused();
			ShowHint();
		}

		private void popup_LostFocus(object sender, EventArgs e)
		{
			// Moving focus between the box and the HTML content keeps the popup open; it closes
			// only when both have lost focus.
			if (!adaptedTextBox.Focused && !content.Control.Focused)
				HidePopup();
		}

		private void content_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// We'll launch the request for a link ourselves, so we don't
			// allow the HtmlEditor to follow it up.
			e.Cancel = true;
			HidePopup();
			FocusIcon();

			// it's one of our links!

			if (e.Target.StartsWith(openurl, StringComparison.Ordinal))
			{
				// Text is read after HidePopup, which only replaces empty text with the hint, so a
				// real search string survives.
				var searchText = adaptedTextBox.Text;
				if (searchText != "")
				{
					UsageTrackingCallbacks.TrackHelpItemSearch(searchText, HelpSearchResult.SearchSuccessfulHelp);
					successfulSearch = true;
				}
				// Everything after the open prefix is the topic link written into the row's href.
				HelpBrowserForm.ShowHelp(adaptedTextBox.FindForm(), e.Target.Substring(openurl.Length), searchText, SearchTags.ToArray());
			}
			else if (e.Target.StartsWith(clickurl, StringComparison.Ordinal) && curMenuItems != null)
			{
				// The number is the index written by PerformSearchThreaded or AddProjectItems when
				// the row was added to curMenuItems.
				var itemNbr = int.Parse(e.Target.Substring(clickurl.Length));
				ClickMenuItem(itemNbr, curMenuItems);
			}
		}

		private void Content_HtmlEvent(object s, HtmlEventArgs e)
		{
			// Shift plus right-click offers opening in a browser. Escape inside the HTML behaves
			// as in the box, and focus leaving the HTML closes the popup unless the box has focus.
			if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey)
				HtmlForm.ShowOpenInBrowserMenu(content);
			else if (e.Event.EventType == "keypress")
			{
				if (e.Event.keyCode == (int)Keys.Escape)
					HandleEscape();
			}
			else if (e.Event.EventType == "focusout" && !adaptedTextBox.Focused)
			{
				popup?.Close(ToolStripDropDownCloseReason.CloseCalled);
			}
		}

		private void uiSearch_TextChanged(object sender, EventArgs e)
		{
			if (ignoreTextChanges)
				return;

			// Stop then Start resets the countdown, so the search fires 700 ms after the last
			// keystroke.
			uiSearchTimer.Stop();
			uiSearchTimer.Start();

			if (!successfulSearch)
			{
				// The user cleared a search that had hits without launching anything, so the
				// longest such search is tracked as unsuccessful, once.
				if (longestSearch.Length > 0 && adaptedTextBox.Text.Length == 0)
				{
					UsageTrackingCallbacks.TrackHelpItemSearch(longestSearch, HelpSearchResult.SearchUnsuccessful);
					longestSearch = "";
				}
			}
		}

		private void uiIcon_Click(object sender, EventArgs e)
		{
			// The hint text is never passed on as a search.
			var searchText = showingHint ? "" : adaptedTextBox.Text;

			ClearSearchText();
			FocusIcon();
			// Passes "none" as the topic when there is search text and an empty topic otherwise.
			HelpBrowserForm.ShowHelp(adaptedTextBox.FindForm(), searchText != "" ? "none" : "", searchText, SearchTags.ToArray());
		}

		private void uiSearch_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r' /* carriage return */)
			{
				// this "suppresses" the 'ding' since we know we're handling the key.
				e.Handled = true;

				// Capture our state before clearing away controls...
				var itemNbr = curSelectedRow;
				var curItemMenus = curMenuItems;
				var curItemHelpMatches = curHelpMatches;
				var txt = adaptedTextBox.Text;

				ClearSearchText();
				FocusIcon();

				// Launch the approriate stuff.
				if (itemNbr == -1)
				{
					// With no row selected, Enter opens the help browser with the typed text.
					HelpBrowserForm.ShowHelp(adaptedTextBox.FindForm(), txt != "" ? "none" : "", txt);
				}
				else if (itemNbr < curItemMenus.Count)
				{
					ClickMenuItem(itemNbr, curItemMenus);
				}
				else
				{
					if (txt != "")
					{
						UsageTrackingCallbacks.TrackHelpItemSearch(txt, HelpSearchResult.SearchSuccessfulHelp);
						successfulSearch = true;
					}
					// A help row's index is the row minus the menu count: with 2 menu rows, row 3
					// opens curItemHelpMatches[1].
					HelpBrowserForm.ShowHelp(adaptedTextBox.FindForm(), curItemHelpMatches[itemNbr - curItemMenus.Count].TranslationLink, txt, SearchTags.ToArray());
				}
			}
			else if (e.KeyChar == (char)Keys.Escape)
			{
				e.Handled = true;
				HandleEscape();
			}
		}

		/// <summary>
		/// Needed to preempt the textbox's attempt to handle up and down arrow keys
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void uiSearch_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Marking the arrows as input keys makes KeyDown receive them for result navigation.
			if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
				e.IsInputKey = true;
		}

		private void uiSearch_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down)
			{
				// this "suppresses" the ding sound that wants to happen when you use the key
				e.Handled = true;
				SelectNextResult();
			}
			else if (e.KeyCode == Keys.Up)
			{
				// this "suppresses" the ding sound that wants to happen when you use the key
				e.Handled = true;
				SelectPrevResult();
			}
		}

		/// <summary>
		/// Timer has fired, meaning that the user is finished typing his search string
		/// </summary>
		private void uiSearchTimer_Tick(object sender, EventArgs e)
		{
			// One-shot: the next keystroke re-enables the timer.
			uiSearchTimer.Enabled = false;
			PerformSearch();
		}

		/// <summary>
		/// Focus the icon (or label). That stops the user typing into the text box.
		/// </summary>
		private void FocusIcon()
		{
			// The icon may be a Control or a ToolStripLabel, and each needs its own way of taking
			// focus.
			var iconControl = adaptedIcon as Control;
			iconControl?.Focus();

			var iconLabel = adaptedIcon as ToolStripLabel;
			iconLabel?.Select();
		}

		private void ClosePopupIfNotFocused()
		{
			// Acts only on an open, unfocused popup. Text still present without a launch counts as
			// an unsuccessful search before being cleared.
			if (popup != null && popup.Visible && !popup.Focused)
			{
				if (!successfulSearch && adaptedTextBox.Text != "")
					UsageTrackingCallbacks.TrackHelpItemSearch(adaptedTextBox.Text, HelpSearchResult.SearchUnsuccessful);

				// Zeroing the stamp drops any background result still on its way.
				_ticksLastSearch = 0;
				ClearSearchText();
				HidePopup();
			}
		}

		private void ShowHint()
		{
			// The hint replaces only empty or whitespace-only text, so user input is never
			// overwritten.
			if (adaptedTextBox.Text.Trim() == "")
			{
				//Show the help for which they can search
				adaptedTextBox.BackColor = Color.White;
				adaptedTextBox.ForeColor = Color.Gray;
				ignoreTextChanges = true;
				adaptedTextBox.Text = Localizer.Str("HelpLauncherAdapter_1", "Search menus/help");
				ignoreTextChanges = false;
				showingHint = true;
			}
		}

		/// <summary>
		/// Perform the search, showing the hits in the popup.
		/// </summary>
		private void PerformSearch()
		{
			// Blank text hides the popup rather than searching.
			if (adaptedTextBox.Text.Trim() == "")
			{
				HidePopup();
				return;
			}

			// Create the popup if we need to.
			if (popup == null)
			{
				// The popup doesn't exist yet, and it isn't created for a single character. Once
				// it exists, later one-character searches do run.
				successfulSearch = false;
				if (adaptedTextBox.Text.Length < 2)
					return;

				FirefoxHtmlEditorOptions options = new Adaptor.FirefoxHtmlEditorOptions()
				{
					SimulatedBeforeNavigate = false,
					WhiteSpacePreWrap = false,
				};
				var adapterOptions = new quavitra.HtmlEditorAdaptorOptions()
				{
					FirefoxOptions = options
				};
				// The popup content has a fixed size of 600 by 300.
				content = new HtmlEditorAdaptor(adapterOptions)
				{
					IsActivationEnabled = false,
					Size = new Size(600, 300),
				};
				content.Control.LostFocus += popup_LostFocus;

				// The %BODY_STYLE% placeholder becomes "direction: rtl;" for right-to-left help
				// and is otherwise left as it is.
				var contentHtml = helpHtmlBase;
				if (helpManager.RightToLeft)
					contentHtml = contentHtml.Replace("%BODY_STYLE%", "direction: rtl;");
				content.LoadDocument(contentHtml);
				content.BeforeNavigate += content_BeforeNavigate;
				content.HtmlEvent += Content_HtmlEvent;

				// AutoClose is off, so typing in the box doesn't dismiss the dropdown; the focus
				// handlers and HidePopup close it.
				popup = new ToolStripDropDown() { AutoClose = false };
				var host = new ToolStripControlHost(content.Control);
				popup.Items.Add(host);
				popup.LostFocus += popup_LostFocus;
			}

			// Shows a placeholder while the background search runs; both checks skip the write if
			// the box or document is gone.
			content.Perform(() =>
				{
					if(!adaptedTextBox.IsDisposed)
						if (content?.HtmlDocument2?.GetBody() != null)
							content.HtmlDocument2.GetBody().innerHTML = Localizer.Str("HelpLauncherAdapter_2", "Searching...");
				});

			if (!popup.Visible)
				popup.Show(adaptedTextBox, new Point(0, adaptedTextBox.Height));

			// The stamp and lastSearchText are set before BeginInvoke, so the thread searches this
			// text and its results can be matched to this call.
			Action<long> performSearchDelegate = PerformSearchThreaded;
			_ticksLastSearch = DateTime.Now.Ticks;
			lastSearchText = adaptedTextBox.Text;
			performSearchDelegate.BeginInvoke(_ticksLastSearch, null, null);
		}

		private void PerformSearchThreaded(long ticks)
		{
			// If the hint came back, the user left the box, so the search is skipped.
			if (showingHint)
				return; // The user might have given up searching already...

			var text = lastSearchText;
			// Runs off the UI thread; everything that touches controls is sent back through
			// InvokeOnUIThread.
			List<IHelpItem> helpMatches = helpManager.Search(text, false, SearchTags.ToArray());
			List<WindowMenuItem> menuMatches = helpManager.SearchMenus(text);

			var totalMatches = helpMatches.Count + menuMatches.Count;
			ProgressUtils.InvokeOnUIThread(() =>
			{
				// Salmon marks a non-empty search with no hits in either source.
				adaptedTextBox.BackColor = ((!showingHint && totalMatches == 0) && (adaptedTextBox.Text.Length > 0))
					? Color.Salmon
					: Color.White;
			});

			//track when the user gives us a result or not
			if (totalMatches == 0)
			{
				//no matches and the search is not empty
				if (text.Length > 0 && !noHitsRecorded)
				{
					UsageTrackingCallbacks.TrackHelpItemSearch(text, HelpSearchResult.SearchNoResults);
					noHitsRecorded = true;
				}
			}
			else
			{
				//keep track of the longest term we've searched
				if (longestSearch.Length < text.Length)
				{
					longestSearch = text;
					noHitsRecorded = false;
				}
			}

			ProgressUtils.InvokeOnUIThread(() =>
			{
			// A newer search or a reset changed the stamp, so these results are discarded.
			if (ticks != _ticksLastSearch)
			{
				return;
			}

			// Rows are numbered in the order they are appended, so this list's index matches the
			// menu_N ids and click links.
			curMenuItems = new List<WindowMenuItem>();
			curHelpMatches = helpMatches;
			curSelectedRow = -1;

			// Fill in all the rows we'll display
			var html = new StringBuilder();
			html.Append("<table>");
			if (menuMatches.Count > 0)
			{
				// Ensure that the menuMatches order puts the active menu first.
				menuMatches.Sort();
				AddProjectItems(html, menuMatches, true);
				AddProjectItems(html, menuMatches, false);
				var first = true;
				foreach (var wmi in menuMatches)
				{
					if (wmi.Window == null && wmi.ProjectName == null && wmi.MenuItem.Available)
					{
						var itemNbr = curMenuItems.Count;
						curMenuItems.Add(wmi);
						// A spacer and separator are drawn only above the first main-menu row, and
						// only when project rows come before it.
						html.AppendFormat("{0}", first && itemNbr != 0 ? "<tr class='spacer'></tr>" : "");
						html.AppendFormat("<tr {0} ", first && itemNbr != 0 ? "class = 'separator'" : "");
						html.Append(string.Format("id = 'menu_{0}'> ", itemNbr));
						html.AppendFormat("<td>{0}</td>", first ? Localizer.Str("HelpLauncherAdapter_3", "Main menu") : "");
						// Disabled items are drawn as spans, so they have no link to click; Enter
						// can still reach them by row.
						html.AppendFormat("<td>{0} &gt; <{4} href='{1}{2}'>{3}</{4}></td>", wmi.MenuPrefix, clickurl, itemNbr, MarkMatch(wmi.MenuText), wmi.MenuItem.Enabled ? "a" : "span");
						html.Append("</tr>");
						first = false;
					}
				}
			}

			for (int i = 0; i < helpMatches.Count; i++)
			{
				var hi = helpMatches[i];
				// The separator above the help rows depends on menuMatches having entries, not on
				// how many menu rows were drawn.
				html.AppendFormat("{0}", i == 0 && menuMatches.Count > 0 ? "<tr class='spacer'></tr>" : "");
				html.AppendFormat("<tr {0} ", i == 0 && menuMatches.Count > 0 ? "class = 'separator'" : "");
				html.Append(string.Format("id='help_{0}'>", i));
				html.AppendFormat("<td>{0}</td>", i == 0 ? Localizer.Str("HelpLauncherAdapter_4", "Help topics") : "");
				html.AppendFormat("<td><a href='{0}{1}'>{2}</a></td>", openurl, hi.TranslationLink, MarkMatch(hi.Question));
				html.Append("</tr>");
			}
			html.Append("</table>");
				// The box or document may have been disposed while the search ran.
				if (adaptedTextBox.IsDisposed ||
					content?.HtmlDocument2?.GetBody() == null)
					return;

				content.Perform(() =>
				{
					if(!adaptedTextBox.IsDisposed)
						if (content?.HtmlDocument2?.GetBody() != null)
							content.HtmlDocument2.GetBody().innerHTML = html.ToString();
				});
			});
		}

		private void AddProjectItems(StringBuilder html, List<WindowMenuItem> menuMatches, bool activeForm)
		{
			// Tracks the previous row's project and display name, so repeated rows from the same
			// window leave the name cell blank.
			HexId curWindow = null;
			string curWindowName = null;
			foreach (WindowMenuItem wmi in menuMatches)
			{
				if (wmi.Window != null && wmi.ProjectId != null && wmi.MenuItem.Available &&
					wmi.IsActive == activeForm)
				{
					var itemNbr = curMenuItems.Count;
					curMenuItems.Add(wmi);
					html.Append(string.Format("<tr id='menu_{0}'>", itemNbr));
					html.AppendFormat("<td class='windowname' title='{0}'>{0}</td>", curWindow == wmi.ProjectId && curWindowName == wmi.DisplayName ? "" : wmi.DisplayName);
					html.AppendFormat("<td>{0} &gt; <{4} href='{1}{2}'>{3}</{4}></td>", wmi.MenuPrefix, clickurl, itemNbr, MarkMatch(wmi.MenuText), wmi.MenuItem.Enabled ? "a" : "span");
					html.Append("</tr>");
					curWindow = wmi.ProjectId;
					curWindowName = wmi.DisplayName;
				}
			}
		}

		private string MarkMatch(string menuText)
		{
			// Wraps the first case-insensitive occurrence in a match span: "Find Next" searched
			// with "next" gives "Find <span class='match'>Next</span>".
			var match = menuText.IndexOf(lastSearchText, StringComparison.OrdinalIgnoreCase);
			if (match >= 0)
				return menuText.Substring(0, match) + "<span class='match'>" +
					   menuText.Substring(match, lastSearchText.Length) + "</span>" +
					   menuText.Substring(match + lastSearchText.Length);
			return menuText;
		}

		private void HidePopup()
		{
			// Stops a pending tick, which would otherwise reopen the popup.
			uiSearchTimer.Stop();
			if (popup == null)
				return;
			// Detaches the popup's LostFocus handler before closing it.
			popup.LostFocus -= popup_LostFocus;
			popup.Close();
			// The hint returns only when the box no longer has focus.
			if (!adaptedTextBox.Focused)
				ShowHint();
		}

		private void ClickMenuItem(int itemNbr, List<WindowMenuItem> menuItems)
		{
			// Out-of-range indices, such as stale links, are ignored.
			if (itemNbr >= menuItems.Count)
				return;

			if (adaptedTextBox.Text != "")
			{
				UsageTrackingCallbacks.TrackHelpMenuSearch(adaptedTextBox.Text);
				successfulSearch = true;
			}

			var menuItem = menuItems[itemNbr];
			// Activates the owning window first so the command acts on that window.
			if (menuItem.Window != null)
				menuItem.Window.MakeActive();

			// prepare the value for things like ResourceProtected and SearchForm so that we don't have to tell the user to perform two clicks to see something disappear.
			var newCheckedState = !menuItem.MenuItem.Checked;

			menuItem.MenuItem.PerformClick();

			// The toggle notice is deferred to idle time, after the click has been processed.
			if (menuItem.MenuItem.IsBinaryOption)
				ProgressUtils.InvokeLaterOnIdle(
					() =>
					{
						HelpSystemAccess.HelpManager.WindowMenuProvider?.MenuItemToggled(menuItem.MenuText,
							newCheckedState);
					});
		}

		private void HandleEscape()
		{
			ClearSearchText();
			FocusIcon();
			HidePopup();
		}

		private void ClearSearchText()
		{
			// Clearing Text under ignoreTextChanges, and zeroing the stamp, lists and row, cancels
			// pending results and navigation together.
			ignoreTextChanges = true;
			adaptedTextBox.Text = "";
			ignoreTextChanges = false;
			showingHint = false;
			_ticksLastSearch = 0;
			curMenuItems = null;
			curHelpMatches = null;
			curSelectedRow = -1;
		}

		private void SelectNextResult()
		{
			// Without results there is nothing to select.
			if (curMenuItems == null || curHelpMatches == null || curHelpMatches.Count + curMenuItems.Count == 0)
				return; // no matches!

			// The first Down selects row 0; on the last row, Down reselects it.
			if (curSelectedRow == -1)
				curSelectedRow = 0; // first selection
			else if (curSelectedRow < curMenuItems.Count + curHelpMatches.Count - 1)
			{
				// go to next match, if there's room...
				SetSelectedRow(false);
				curSelectedRow++;
			}

			SetSelectedRow(true);
		}


		private void SetSelectedRow(bool selected)
		{
			// For example, with 2 menu rows, row 1 is "menu_1" and row 2 is "help_0".
			var id = curMenuItems.Count > curSelectedRow ? $"menu_{curSelectedRow}" : $"help_{curSelectedRow - curMenuItems.Count}";
			var itemElement = content.DocumentHTML.GetElementByID(id);
			if (itemElement == null)
				return;
			itemElement.className = selected ? "selected" : "";

			// It wasn't very visible which item had been chosen. Scroll it into view.
			var ptr = HtmlUtilities.GetStartPointer(itemElement);
			IHTMLTxtRange range = HtmlUtilities.GetRangeFromPointers(ptr, ptr);
			// Scrolls the selected row into view, keeping some context.
			content.ScrollIntoViewWithContext(range, 1); // findWithinContext
		}

		private void SelectPrevResult()
		{
			if (curMenuItems == null || curHelpMatches == null || curHelpMatches.Count + curMenuItems.Count == 0)
				return; // no matches!

			// The first Up selects the last row; on row 0, Up stays put.
			if (curSelectedRow == -1)
				curSelectedRow = curMenuItems.Count + curHelpMatches.Count - 1;  // first selection
			else if (curSelectedRow > 0)
			{
				// go to previous match, if there's room...
				SetSelectedRow(false);
				curSelectedRow--;
			}

			SetSelectedRow(true);
		}

		/// <summary>
		/// Tags passed to both the help search and the help browser.
		/// </summary>
		public List<string> SearchTags { get; set; } = new List<string>();

		/// <summary>
		/// Template for the popup document. Its CSS styles the windowname, match, selected,
		/// separator and spacer classes used by the row HTML, and %BODY_STYLE% is replaced before
		/// loading.
		/// </summary>
		const string helpHtmlBase = @"    <html>
      <head>
        <title></title>
        <style type=""text/css"">
          body {
          margin: 0px 5px 0px 5px;
          }

          body, table {
          font-family: Arial, Helvetica, sans-serif;
          font-size: 10pt;
          }

          ul {
          margin-left:1em;
          /* FB 23208 */
          padding: 1em;
          }

          table {
          table-layout: fixed;
          border-collapse: collapse;
          }

          .windowname {
            width: 125px;
            max-width: 125px;
            white-space: nowrap; 
            overflow: hidden;
            text-overflow: ellipsis;
          }

          tr, td {
            vertical-align: top;
          }

          td:first-child {
            padding-right: 16px;
            padding-top: 2px;
            font-weight: bold;
            font-size: 80%;
          }

          a:link, a:visited, a:active
          {
          color: #1252B3;
          text-decoration: none;
          }

          a:hover
          {
          text-decoration: underline;
          }

          .match
          {
          font-weight: bold;
          }

          tr.selected
          {
             background-color: #dedede;
          }

          tr.separator td:nth-child(1),
          tr.separator td:nth-child(2)
          {
             border-top: solid;
             border-width: 1px;
             border-top-color: #bfbfbf;
          }

          tr.spacer
          {
             height: 4px;
          }

          body
          {
            %BODY_STYLE%
          }
        </style>
      </head>
    </html>
";
    }
}
