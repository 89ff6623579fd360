using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Adaptor;
using HelpSystem.Internal;
using NetLoc;
using quavitra;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Base.Themes.DockingTheme;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using WeifenLuo.WinFormsUI.Docking;

namespace HelpEditor
{
	/// <summary>
	/// Help Editor Topic List Form
	/// </summary>
	internal class HelpEditorTopicListForm : ParatextWindow
	{
		private readonly HelpEditorMainForm owningForm;
		private readonly EditorHelpManager helpManager;
		private readonly HashSet<string> selectedTopics = new HashSet<string>();
		private readonly HashSet<string> expandedBlocks = new HashSet<string>();
		private readonly List<IHelpItem> displayedTopics = new List<IHelpItem>();
		private readonly List<int> fixedColumnIndices = new List<int>();

		private SearchAdvancedDropDown advancedSearchDropDown;

		private IHelpSearchAdvancedQuery advancedSearchQuery;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private HelpEditorSearchTextBox txtHelpEditorSearchTextBox;
		private Paratext.Base.Themes.ToolStripThemeDropDownButton btnAdvancedSearch;
		private System.Windows.Forms.Timer timerDropDownClosed;
		private System.Windows.Forms.LinkLabel linkOpenSelected;
		private quavitra.HtmlEditorAdaptorWithoutWsPreWrap htmlEditorAdaptor;
		private System.Windows.Forms.Button btnNewTopic;
		private Paratext.Base.Themes.ThemeExtender theme;
		private System.Windows.Forms.LinkLabel linkSelect;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal HelpEditorTopicListForm(HelpEditorMainForm owningForm, EditorHelpManager helpManager) : base(false)
		{
			this.owningForm = owningForm;
			this.helpManager = helpManager;

			advancedSearchQuery = null;
			InitializeComponent();

			linkOpenSelected.ActiveLinkColor = RgbColorEx.GetColor(Theme.Current.GetColorInfo("text_link").Color);
			linkOpenSelected.DisabledLinkColor = RgbColorEx.GetColor(Theme.Current.GetColorInfo("link_text_disabled").Color);
			linkSelect.Visible = false;

			Bitmap bitmap = new Bitmap(ImageInfoEx.GetImage(Theme.Current.GetImageInfo("folder")));
			Icon = Icon.FromHandle(bitmap.GetHicon());

			toolStrip1.Renderer = new ThemeToolStripRenderer();

			advancedSearchDropDown = new SearchAdvancedDropDown();
			btnAdvancedSearch.DropDown = advancedSearchDropDown;

			helpManager.HelpItemChanged += HelpManager_HelpItemChanged;
			txtHelpEditorSearchTextBox.SearchCleared += txtHelpEditorSearchTextBox_SearchCleared;
			txtHelpEditorSearchTextBox.SimpleSearch += txtHelpEditorSearchTextBox_SimpleSearch;
			advancedSearchDropDown.Control.SearchClicked += searchAdvancedControl_SearchClicked;
			advancedSearchDropDown.Control.ClearSearchClicked += advancedSearchDropDown_SearchCleared;

			string html = "<html>" +
				"<head>" +
				"<style type='text/css'>" + GetCSS() + "</style>" +
				"</head>" +
				"<body></body></html>";

			htmlEditorAdaptor.HtmlEvent += HtmlEditorAdaptor_HtmlEvent;
			htmlEditorAdaptor.DoubleClick += HtmlEditorAdaptor_OnDoubleClick;
			htmlEditorAdaptor.LoadDocument(html);
			// Column 0 holds the search box and is sized separately, so the loop starts at 1. Only
			// the AutoSize columns are recorded, and ResizeColumns then pins them to their
			// controls' widths.
			for (int i = 1; i < tableLayoutPanel1.ColumnStyles.Count; i++)
			{
				if (tableLayoutPanel1.ColumnStyles[i].SizeType == SizeType.AutoSize)
				{
					fixedColumnIndices.Add(i);
				}
			}
			ResizeColumns(true);
		}

		/// <summary>
		/// Walks up the parents to the enclosing auto-hide window. It is null when the form is
		/// docked normally.
		/// </summary>
		private ParatextAutoHideWindow AutoHideWindow
		{
			get
			{
				Control parent = this.Parent;
				for (; parent != null && !(parent is ParatextAutoHideWindow); parent = parent.Parent)
					;
				return (ParatextAutoHideWindow)parent;
			}
		}

		#region Form Overrides

		/// <summary>
		/// Gets a value indicating whether the window has a menu.
		/// </summary>
		public override bool ShowMenu => false;

		/// <summary>
		/// Gets the ScrText associated with this window, if any.
		/// </summary>
		public override ScrText ScriptureText => null;

		/// <summary>
		/// Updates the window title.
		/// </summary>
		public override void UpdateWindowTitle()
		{
		}

		/// <summary>
		/// Saves the window (but what does this mean to a topic list?)
		/// </summary>
		public override void Save()
		{
		}

		/// <summary>
		/// Called just before the window is about to close.
		/// </summary>
		/// <returns></returns>
		public override bool PrepareToClose()
		{
			return true;
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			return null;
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
		}

		/// <summary>
		/// Performs initial layout.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// Make sure we have the focus, so the active window is the one we're in!
			FireActivated();

			htmlEditorAdaptor.Focus();

			// Show the available topics.
			DisplayHelpTopics();
		}

		/// <summary>
		/// Occurs when the form is closing.
		/// </summary>
		/// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// We can't actually close while auto-hidden; just hide it instead.
			if (DockPanel != null && DockState == DockState.DockRightAutoHide)
			{
				e.Cancel = true;
				DockPanel.ActiveAutoHideContent = null;
			}
			else
			{
				base.OnClosing(e);
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Shows the open-in-browser menu on shift + right click
		/// </summary>
		/// <param name="s">The sender</param>
		/// <param name="e">The event arguments</param>
		private void HtmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey)
			{
				HtmlForm.ShowOpenInBrowserMenu(htmlEditorAdaptor);
				return;
			}
		}

		/// <summary>
		/// Intercept links so we can avoid jumping to them
		/// </summary>
		/// <param name="s">The sender</param>
		/// <param name="e">The event arguments</param>
		private void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// Targets must have exactly one colon, "action:argument". Anything else, including a
			// link that itself contains a colon, is ignored here.
			string[] lnk = e.Target.Split(':');

			if (lnk.Length != 2)
				return;

			switch (lnk[0].ToLowerInvariant())
			{
				case "open":
					owningForm.OpenTopic(lnk[1]);
					break;
				case "copy":
					HelpEditorUtils.CopyLinkToClipboard(helpManager.FindHelpItemByLink(lnk[1], "en", false));
					break;
				case "toggleitem":
					ToggleHelpItem(lnk[1]);
					UpdateOpenLabel();
					break;
				// Expanding or collapsing a block swaps class names in the live document instead
				// of rebuilding it, so checkbox states survive. expandedBlocks is what lets a
				// later rebuild restore the same state.
				case "toggleblock":
					IHTMLElement blockStateElem = htmlEditorAdaptor.DocumentHTML.GetElementByID("blockState_" + lnk[1]);
					IHTMLElement blockDetailsElem = htmlEditorAdaptor.DocumentHTML.GetElementByID("blockDetails_" + lnk[1]);

					if (expandedBlocks.Contains(lnk[1]))
					{
						expandedBlocks.Remove(lnk[1]);
						blockStateElem.className = "collapsed";
						blockDetailsElem.className = "collapsedBlock";
					}
					else
					{
						expandedBlocks.Add(lnk[1]);
						blockStateElem.className = "expanded";
						blockDetailsElem.className = "expandedBlock";
					}

					break;
			}
		}

		/// <summary>
		/// ToggleHelpItem removes each link from selectedTopics and unchecks its box. The Clear
		/// below then covers links whose checkbox is no longer in the document.
		/// </summary>
		private void linkOpenSelected_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Make a copy before iterating because OpenTopic() can end up modifying selectedTopics = a crash
			foreach (string link in selectedTopics.ToList())
			{
				owningForm.OpenTopic(link);
				ToggleHelpItem(link);
			}
			selectedTopics.Clear();
			UpdateSelectLabel();
			UpdateOpenLabel();
		}

		private void btnNewTopic_Click(object sender, EventArgs e)
		{
			// A new item is created and opened right away; the list refreshes through
			// HelpItemChanged.
			owningForm.OpenTopic(helpManager.CreateHelpItem(null, null), true);
		}

		/// <summary>
		/// Deferred to the UI thread because the list is rebuilt through the HTML control.
		/// </summary>
		private void HelpManager_HelpItemChanged(IHelpItem helpItem)
		{
			ProgressUtils.InvokeLaterOnUIThread(() => DisplayHelpTopics());
		}

		private void txtHelpEditorSearchTextBox_SearchCleared(object sender, EventArgs e)
		{
			linkSelect.Visible = false;
			advancedSearchQuery = null;
			theme.SetThemeBackColor(btnAdvancedSearch, "background_control");
			advancedSearchDropDown.Control.UpdateTheme();
			advancedSearchDropDown.Control.ClearSearch();
			selectedTopics.Clear();

			DisplayHelpTopics();
		}


		/// <summary>
		/// When the simple box holds the advanced-search marker, it is emptied first. The shared
		/// clear path then resets the query, selection and button color.
		/// </summary>
		private void advancedSearchDropDown_SearchCleared(object sender, EventArgs e)
		{
			if (txtHelpEditorSearchTextBox.IsAdvancedSearch)
			{
				txtHelpEditorSearchTextBox.Clear();
			}

			// Need to pass along the sender object
			txtHelpEditorSearchTextBox_SearchCleared(sender, e);
		}

		private void txtHelpEditorSearchTextBox_SimpleSearch(object sender, EventArgs e)
		{
			// If the filter is empty then clear the search
			string text = txtHelpEditorSearchTextBox.Text.Trim();
			if (text.Length > 0)
			{
				// HelpEditor BasicSearch
				if(text.Count(c => c == '"') % 2 == 0)
				{
					// A simple search reuses the advanced filter with only SimpleSearch set. That
					// also makes the Select all/none link available.
					advancedSearchQuery = new HelpSearchAdvancedQuery { SimpleSearch = text };
					linkSelect.Visible = true;
					expandedBlocks.Clear();
					selectedTopics.Clear();
					DisplayHelpTopics();
					return;
				}
			}

			txtHelpEditorSearchTextBox_SearchCleared(sender, e);
		}

		/// <summary>
		/// Filter by search criteria.
		/// </summary>
		private void searchAdvancedControl_SearchClicked(object sender, HelpEditorAdvanceSearchStartedEventArgs e)
		{
			if (e.Query == null || e.Query.IsQueryEmpty())
			{
				return;
			}

			// turn the advance search button blue to show a search is in place
			txtHelpEditorSearchTextBox.AdvancedSearchStarted();
			advancedSearchQuery = e.Query;
			theme.SetThemeBackColor(btnAdvancedSearch, "mouseover_background_dark_blue");
			advancedSearchDropDown.Control.UpdateTheme();
			expandedBlocks.Clear();
			selectedTopics.Clear();
			DisplayHelpTopics();

			// After we search, the user wants to be able to type without giving focus to the html window
			htmlEditorAdaptor.Focus();
		}

		/// <summary>
		/// When opening the advanced search drop down, the auto hide bar cannot close, so prevent auto close
		/// </summary>
		private void btnAdvancedSearch_OnDropDownOpened(object sender, EventArgs e)
		{
			advancedSearchDropDown.Control.DisplayCurrentQuery();
			ParatextAutoHideWindow win = AutoHideWindow;
			if (win != null)
			{
				timerDropDownClosed.Stop();
				win.HideWhenMouseLeaves = false;
			}
		}

		/// <summary>
		/// Once the advanced search dropdown is closed, turn the auto close back on in case
		/// the user left the mouse over the close icon (pin) in the docking theme (i.e. User moves
		/// mouse to help editor window then back, click the search drop down and order of events is
		/// MouseHover over close then close, window opening then MouseLeave closes because it is not
		/// stopped until this code. if it was stopped, the timerDropDownClosed block accounts for that
		/// effect.
		/// </summary>
		private void btnAdvancedSearch_OnDropDownClosed(object sender, EventArgs e)
		{
			ParatextAutoHideWindow win = AutoHideWindow;
			if (win != null)
			{
				timerDropDownClosed.Start();
			}
		}

		/// <summary>
		/// If user closes advanced search dropdown and window were being docked and
		/// MouseLeave happened while windowing was not active because the dropdown was open,
		/// then set the close back to active.
		/// </summary>
		private void timerDropDownClosed_Tick(object sender, EventArgs e)
		{
			ParatextAutoHideWindow win = AutoHideWindow;
			if (win != null)
			{
				timerDropDownClosed.Stop();
				win.HideWhenMouseLeaves = true;
			}
		}

		/// <summary>
		/// If anything shown is still unselected, this selects everything. Otherwise it clears the
		/// selection. The list is rebuilt so the checkboxes reflect the new set.
		/// </summary>
		private void linkSelect_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			bool selectAll = selectedTopics.Count < displayedTopics.Count;
			if (selectAll)
				selectedTopics.UnionWith(displayedTopics.Select(t => t.TranslationLink));
			else
				selectedTopics.Clear();
			DisplayHelpTopics();
			ResizeColumns();
		}

		/// <summary>
		/// Called when table layout changes its size.
		/// </summary>
		private void tableLayoutPanel1_SizeChanged(object sender, EventArgs e)
		{
			ResizeColumns();
		}

		private void HtmlEditorAdaptor_OnDoubleClick(object sender, EventArgs e)
		{
			if (selectedTranslationLink == null)
				return;
			owningForm.OpenTopic(selectedTranslationLink);
		}
		#endregion

		#region Private methods

		private string selectedTranslationLink;

		/// <summary>
		/// Remembers the item under a mouse press so that a double-click can open it. The loop
		/// walks up from the clicked element to the nearest anchor that has an href. Only
		/// "toggleitem:" anchors set a link, and a press anywhere else clears it.
		/// </summary>
		private void HtmlEditorAdaptor_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType != "mousedown")
				return;

			selectedTranslationLink = null;
			IHTMLElement elem = e.Event.SrcElement;
			for (; elem != null && (elem.tagName != "A" || elem.GetAttribute("href", 0) == null); elem = elem.parentElement)
			{
			}
			if (elem == null)
				return;
			string href = (string)elem.GetAttribute("href", 0);
			if (!href.StartsWith("toggleitem", StringComparison.OrdinalIgnoreCase))
				return;
			selectedTranslationLink = href.Split(':')[1];
		}

		/// <summary>
		/// Displays the help topics.
		/// </summary>
		private void DisplayHelpTopics()
		{
			displayedTopics.Clear();
			UseWaitCursor = true;

			StringBuilder bldr = new StringBuilder();
			// Add a block for each topic type
			AddTopicBlock(bldr, HelpTopicType.HelpTopic, item => FilterQuery(item, advancedSearchQuery, HelpTopicType.HelpTopic));
			AddTopicBlock(bldr, HelpTopicType.Guide, item => FilterQuery(item, advancedSearchQuery, HelpTopicType.Guide));
			AddTopicBlock(bldr, HelpTopicType.TechTopic, item => FilterQuery(item, advancedSearchQuery, HelpTopicType.TechTopic));
			AddTopicBlock(bldr, HelpTopicType.DialogHelp, item => FilterQuery(item, advancedSearchQuery, HelpTopicType.DialogHelp));
			AddTopicBlock(bldr, HelpTopicType.Snippet, item => FilterQuery(item, advancedSearchQuery, HelpTopicType.Snippet));

			if (bldr.Length <= 0)
				bldr.AppendLine("<h3>No help topic matches found</h3>");

			htmlEditorAdaptor.Perform(() => htmlEditorAdaptor.HtmlDocument2.GetBody().innerHTML = bldr.ToString());

			UseWaitCursor = false;
			UpdateOpenLabel();
			UpdateSelectLabel();
		}

		private void AddTopicBlock(StringBuilder bldr, Enum<HelpTopicType> topicType, Func<HelpDataItem, bool> blockFilter)
		{
			// Set items that vary per item type
			string blockName = "Help Topics";
			string nameID = "helpTopics";

			if (topicType == HelpTopicType.Guide)
			{
				blockName = "Guides";
				nameID = "guides";
			}
			else if (topicType == HelpTopicType.TechTopic)
			{
				blockName = "Tech Topics";
				nameID = "tech";
			}
			else if (topicType == HelpTopicType.DialogHelp)
			{
				blockName = "Dialog help";
				nameID = "dialogs";
			}
			else if (topicType == HelpTopicType.Snippet)
			{
				blockName = "Snippets";
				nameID = "snippets";
			}

			// Indicate if the block was properly initialized
			bool blockInit = false;

			// Get help items
			IEnumerable<IHelpItem> helpItems = helpManager.FindTopics(blockFilter).OrderBy(item => item.Question);
			List<IHelpItem> helpItemsList = helpItems.ToList();
			int itemCount = helpItemsList.Count;
			displayedTopics.AddRange(helpItemsList);

			// Count up all the help items in the block (no filter) to display the counts correctly
			int fullTypeHelpItemCount = helpManager.FindTopics(item => (item.Type == topicType)).Count();

			// The count shows "shown/total" only while filtering hides some items of this type.
			// For example, 3 of 10 matching gives "(3/10)", and all 10 matching gives "(10)".
			string blockCountString = $"{(itemCount < fullTypeHelpItemCount ? $"{itemCount}/" : string.Empty)}{fullTypeHelpItemCount}";

			// Go through each help item compose the HTML
			foreach (IHelpItem helpItem in helpItemsList)
			{
				// Once there is at least 1 help item in the category then add the block
				// This prevents empty blocks
				if (!blockInit)
				{
					// Determine display of block and prepare for click events
					string expandedState = expandedBlocks.Contains(nameID) ? "expanded" : "collapsed";
					bldr.AppendFormat("<div class='helpBlock'><a class='blockLink' href='toggleBlock:{0}'><span id='blockState_{0}' class='{1}'>&#xA0;</span><span class='blockName'>{2}</span><span class='blockCount'>({3})</span></a>", nameID, expandedState, blockName, blockCountString);

					// Prepare block with details (might be empty if collapsed)
					bldr.AppendFormat("<div id='blockDetails_{0}' class='{1}Block'>", nameID, expandedState);

					// Don't need to create this block again
					blockInit = true;
				}

				// Create help item
				bldr.AppendFormat("<div class='helpItem' title='{0}'>", helpItem.Question);
				// The checkbox span id is "chk_" plus the link. ToggleHelpItem and the href
				// parsing depend on this id and on the "toggleItem:" prefix.
				bldr.AppendFormat("<a class='nameLink' href='toggleItem:{0}'><span id='chk_{0}' class='{1}'>&#xA0;</span><span class='helpName'>{2}</span></a>", helpItem.TranslationLink, selectedTopics.Contains(helpItem.TranslationLink) ? "checked" : "unchecked", helpItem.Question);
				bldr.Append("<span class='actionLinks'>");
				bldr.AppendFormat("<a class='copyLink' href='copy:{0}'>{1}</a>", helpItem.TranslationLink, helpItem.Type == HelpTopicType.Snippet ? "Copy link" : "Copy id");
				bldr.AppendFormat("<a class='openLink' href='open:{0}'>Open</a>", helpItem.TranslationLink);
				bldr.Append("</span></div>");
			}

			// End block
			if (blockInit)
				bldr.Append("</div></div>");
		}

		/// <summary>
		/// Color and image tokens in parentheses are replaced by theme values. The body::before
		/// rule references all four state images while hidden, so they are fetched before any
		/// checkbox or expander first needs them.
		/// </summary>
		private string GetCSS()
		{
			//Indentation = margin-left on .helpBlock > div

			const string css = @"
body::before {
    content: url('(image:cbox_filled)') url('(image:cbox_empty)') url('(image:expand)') url('(image:collapse)');
	position: absolute;
    left: 0px;
	visibility: hidden;
}

body {
    overflow-y: scroll;
    font-family: Arial;
    font-size: 9pt;
}

.collapsedBlock {
    display: none;
}

div.helpBlock > div {
    margin-top: 6px;
    margin-left: 20px;
}

.helpItem {
    display: flex;
    justify-content: space-between;
    height: 20px;
}

.nameLink, .blockLink {
    text-overflow: ellipsis;
    overflow: hidden;
    white-space: nowrap;
    text-decoration: none;
    cursor: default;
    color: (color:text_normal);
}

.blockName {
    font-weight: bold;
}

.blockCount {
    font-size: 80%;
    color: (color:text_medium);
    margin-left: 8px;
}

.actionLinks {
    flex: none;
    display: none;
}

.copyLink, .openLink {
    color: (color:text_link);
    font-size: 0.75rem;
    margin-left: 5px;
}

.helpItem:hover {
    background-color: (color:background_gray);
}

.helpItem:hover .actionLinks {
    display: initial;
}

.checked, .unchecked, .expanded, .collapsed {
    background-repeat: no-repeat;
    background-position: center;
	padding-left: 10px;
	padding-right: 10px;
    padding-top: 2px;
    padding-bottom: 2px;
}

.checked {
    background-image: url('(image:cbox_filled)');
}

.unchecked {
    background-image: url('(image:cbox_empty)');
}

.collapsed {
    background-image: url('(image:expand)');
}

.expanded {
    background-image: url('(image:collapse)');
}

";
			return Theme.Current.ReplaceTokens(css, true);
		}

		/// <summary>
		/// Updates the open label.
		/// </summary>
		private void UpdateOpenLabel()
		{
			linkOpenSelected.Enabled = selectedTopics.Count > 0;
		}

		/// <summary>
		/// The Select link appears only while some filter is active and something is shown. Its
		/// text flips to "Select none" once everything shown is selected.
		/// </summary>
		private void UpdateSelectLabel()
		{
			linkSelect.Visible = (displayedTopics.Count > 0) && (advancedSearchQuery != null);
			linkSelect.Text = selectedTopics.Count < displayedTopics.Count ? Localizer.Str("HelpEditorTopicListForm_1", "Select all") : Localizer.Str("HelpEditorTopicListForm_2", "Select none");
		}

		/// <summary>
		/// Toggles the help item.
		/// </summary>
		/// <param name="translationLink">The help translation link.</param>
		private void ToggleHelpItem(string translationLink)
		{
			IHTMLElement elem = htmlEditorAdaptor.DocumentHTML.GetElementByID("chk_" + translationLink);
			if (elem == null)
				return;

			if (selectedTopics.Contains(translationLink))
			{
				selectedTopics.Remove(translationLink);
				elem.className = "unchecked";
			}
			else
			{
				selectedTopics.Add(translationLink);
				elem.className = "checked";
			}
			UpdateSelectLabel();
		}

		/// <summary>
		/// Decides whether one item belongs in the block for topicType. With no query, only the
		/// type is checked. A simple search ORs the text criteria: the first criterion that matches
		/// returns true, and an item that matches none falls through to false at the end. An
		/// advanced search ANDs them: the first criterion that fails returns false. Status,
		/// priority, the "does not have" terms and created/modified are hard exclusions in both
		/// modes.
		/// </summary>
		public static bool FilterQuery(HelpDataItem helpItem, IHelpSearchAdvancedQuery advancedSearchQuery, Enum<HelpTopicType> topicType)
		{
			// We should display the item only if it is the specified help topic
			bool showItem = helpItem.Type == topicType;

			// Don't need to bother with other checks if nothing is being filtered or we're just scanning for one help topic type
			if (advancedSearchQuery == null || !showItem)
				return showItem;

			bool searchResult = false;

			// Search title
			if (!string.IsNullOrEmpty(advancedSearchQuery.TitleContent?.Trim()))
			{
				// Special handling for Topic List Form ONLY where this variation of the query has been picked as simple search 
				// but the query is being executed here in the code as an Advanced Search. Also note the only conditional 
				// required to qualify this as non-simple-like search is that there are BOTH the query for Title Content and the bln 
				// for IsSimpleSearch:true. IsSimpleSearch will never be false here in the topic list because another independent search query exists.
				if (!advancedSearchQuery.IsSimpleSearch)
				{
					// Store the trimmed title content back in the query
					advancedSearchQuery.TitleContent = advancedSearchQuery.TitleContent.Trim();
				}
				
				bool titleFound;
				string titleContent = advancedSearchQuery.TitleContent.Trim();
				// Title is quote-delimited
				if (titleContent.First() == '"' && titleContent.Last() == '"')
				{
					titleContent = titleContent.ValueBetweenQuotes();
					titleFound = helpItem.Question.IndexOf(titleContent, StringComparison.OrdinalIgnoreCase) >= 0 || helpItem.Answer.IndexOf(titleContent, StringComparison.OrdinalIgnoreCase) >= 0;
				}
				// Title is not quote-delimited (so let's split it by spaces)
				else
				{
					IEnumerable<string> titlesKeywords = HelpManagerBase.SplitKeywords(titleContent, false).ToArray();
					titleFound = true;
					foreach (string titleKeyword in titlesKeywords)
					{
						string titleKeywordTrimmed = titleKeyword.Trim();
						if (string.IsNullOrWhiteSpace(titleKeywordTrimmed))
							continue;
						
						// The title should contain that title keyword to be valid 
						titleFound &= (helpItem.Question.IndexOf(titleKeywordTrimmed, StringComparison.OrdinalIgnoreCase) >= 0)
										|| (helpItem.Answer.IndexOf(titleKeywordTrimmed, StringComparison.OrdinalIgnoreCase) >= 0);
						if (!titleFound)
						{
							// if a single Word is not found then quit the search
							break;
						}
					}
				}

				if (IsSearchComplete(titleFound, advancedSearchQuery, ref searchResult))
				{
					return searchResult;
				}
			}

			// An item is excluded only when it contains the quoted phrase, or contains every one
			// of the unquoted words. With the words "a b", an item holding only "a" still shows.
			if (!string.IsNullOrWhiteSpace(advancedSearchQuery.TitleContentDoesNotHave))
			{
				advancedSearchQuery.TitleContentDoesNotHave = advancedSearchQuery.TitleContentDoesNotHave.Trim();

				//Title Exact
				if (advancedSearchQuery.TitleContentDoesNotHave.IndexOf("\"", StringComparison.Ordinal) > -1)
				{
					string title = advancedSearchQuery.TitleContentDoesNotHave.ValueBetweenQuotes();

					if (helpItem.Question.IndexOf(title, StringComparison.OrdinalIgnoreCase) >= 0 || helpItem.Answer.IndexOf(title, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						return false;
					}
				}
				// Title does not have
				else
				{
					string[] titles = advancedSearchQuery.TitleContentDoesNotHave.Split(' ');
					bool titleNotFound = false;
					bool loopHasExecuted = true;
					foreach (string title in titles)
					{
						string tempTitle = title.Trim();
						if (string.IsNullOrWhiteSpace(tempTitle))
							continue;

						if (helpItem.Question.IndexOf(tempTitle, StringComparison.OrdinalIgnoreCase) >= 0 || helpItem.Answer.IndexOf(tempTitle, StringComparison.OrdinalIgnoreCase) >= 0)
						{
							titleNotFound = true;
						}
						else
						{
							loopHasExecuted = false;
							break;
						}
					}

					// all the words have been searched
					if (loopHasExecuted && titleNotFound)
					{
						return false;
					}
				}
			}

			// Search component
			if (!string.IsNullOrWhiteSpace(advancedSearchQuery.Component))
			{
				bool compFound = string.Equals(helpItem.Component, advancedSearchQuery.Component.Trim(), StringComparison.InvariantCultureIgnoreCase);

				if (IsSearchComplete(compFound, advancedSearchQuery, ref searchResult))
				{
					return searchResult;
				}
			}

			// Search keyword
			if (!string.IsNullOrWhiteSpace(advancedSearchQuery.Keywords))
			{
				// A quoted search keyword must equal a whole item keyword, or one space-separated
				// word inside it. An unquoted search keyword only has to be a substring of some
				// item keyword. All search keywords must be satisfied.
				IEnumerable<string> searchKeywords = HelpManagerBase.SplitKeywords(advancedSearchQuery.Keywords, true);
				IEnumerable<string> helpItemKeywords = HelpManagerBase.SplitKeywords(helpItem.Keywords, false);
				bool keywordsFound = true;
				foreach (string keyword in searchKeywords)
				{
					bool keywordFound = false;
					if (keyword.StartsWith(@"""", StringComparison.OrdinalIgnoreCase)
						 && keyword.EndsWith(@"""", StringComparison.OrdinalIgnoreCase))
					{
						// strip off double quotes
						string keywordExact = keyword.Trim('"');

						foreach (string helpItemKeyword in helpItemKeywords)
						{
							if (helpItemKeyword.Equals(keywordExact, StringComparison.OrdinalIgnoreCase))
							{
								keywordFound = true;
								break;
							}
							else
							{
								// A help item keyword may hold several words separated by spaces,
								// so also compare against each single word
								IEnumerable<string> helpItemKeywordLists = helpItemKeyword.Split(' ')
									.Distinct()
									.Where(helpKeyword => !string.IsNullOrWhiteSpace(helpKeyword));

								// confirm the expected instance of text exisits in the help item
								if (helpItemKeywordLists.Any(helpItemKeywordsList => helpItemKeywordsList.Equals(keywordExact, StringComparison.OrdinalIgnoreCase)))
								{
									keywordFound = true;
									break;
								}
							}
						}
					}
					else
					{
						if (helpItemKeywords.Any(helpItemKeyword =>
							helpItemKeyword.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0))
						{
							keywordFound = true;
						}
					}

					keywordsFound &= keywordFound;

					if (!keywordsFound)
					{
						break;
					}

				}

				// Check to see whether a search result was found
				if (IsSearchComplete(keywordsFound, advancedSearchQuery, ref searchResult))
				{
					return searchResult;
				}
			}

			// Search status
			if (advancedSearchQuery.Status != null && helpItem.Status != advancedSearchQuery.Status)
			{
				return false;
			}

			// Dialog
			if (!string.IsNullOrWhiteSpace(advancedSearchQuery.Dialogs))
			{
				// Every search dialog must be a substring of one of the item's space-separated
				// dialogs.
				string[] searchDialogs = HelpManagerBase.SplitKeywords(advancedSearchQuery.Dialogs, false).ToArray();
				IEnumerable<string> helpItemDialogs = helpItem.Dialogs.Split(' ').AsEnumerable()
					.Where(dialog => !string.IsNullOrWhiteSpace(dialog)).ToList();
				bool dialogFound = true;
				foreach (string dialog in searchDialogs)
				{
					dialogFound &= helpItemDialogs
						.Any(helpItemDialog => helpItemDialog.IndexOf(dialog, StringComparison.OrdinalIgnoreCase) >= 0);

					if (!dialogFound)
					{
						break;
					}
				}

				// Check to see whether a search result was found
				if (IsSearchComplete(dialogFound, advancedSearchQuery, ref searchResult))
				{
					return searchResult;
				}
			}

			// Search priority
			if (advancedSearchQuery.Priority != null && helpItem.Priority != advancedSearchQuery.Priority)
			{
				return false;
			}

			// Search YouTrack
			if (!string.IsNullOrWhiteSpace(advancedSearchQuery.YouTrackCases))
			{
				// Unlike dialogs and keywords, a single matching case is enough here.
				IEnumerable<string> searchCases = advancedSearchQuery.YouTrackCases.Split(' ').AsEnumerable()
					.Where(yt => !string.IsNullOrWhiteSpace(yt));
				IEnumerable<string> helpItemCases = helpItem.YouTrackCases.Split(' ').AsEnumerable()
					.Where(yt => !string.IsNullOrWhiteSpace(yt)).ToList();
				bool youTrackFound = false;
				foreach (string youTrackCase in searchCases)
				{
					if (helpItemCases.Any(helpItemYouTrackCase => helpItemYouTrackCase.IndexOf(youTrackCase, StringComparison.OrdinalIgnoreCase) >= 0))
					{
						youTrackFound = true;
						break;
					}
				}

				// Check to see whether a search result was found
				if (IsSearchComplete(youTrackFound, advancedSearchQuery, ref searchResult))
				{
					return searchResult;
				}
			}

			// Search created and modified by
			if (!string.IsNullOrWhiteSpace(advancedSearchQuery.CreatedModified))
			{
				// Each token has the form prefix:value. For example, "c:7" keeps items created
				// within the last 7 days and "m:smith" keeps items whose ModifiedBy contains
				// "smith". A token without exactly one colon rejects every item. Any other prefix
				// is ignored.
				IEnumerable<string> searchCreatedModifyOnBy = advancedSearchQuery.CreatedModified.Split(' ').AsEnumerable()
					.Where(cm => !string.IsNullOrWhiteSpace(cm));
				foreach (string createdOrModifiedBy in searchCreatedModifyOnBy)
				{
					if (string.IsNullOrWhiteSpace(createdOrModifiedBy))
						continue;

					string[] createdAndModified = createdOrModifiedBy.Split(':');

					if (createdAndModified.Length != 2)
					{
						// We can't handle this case
						return false;
					}

					// Created By On
					if (string.Equals(createdAndModified[0], "c", StringComparison.CurrentCultureIgnoreCase) && createdAndModified[1].IsNumeric())
					{
						if ((DateTime.Today - helpItem.CreatedOn).TotalDays > Convert.ToInt32(createdAndModified[1].Trim()))
						{
							return false;
						}
					}

					if (string.Equals(createdAndModified[0], "c", StringComparison.CurrentCultureIgnoreCase) && !createdAndModified[1].IsNumeric())
					{
						if (helpItem.CreatedBy.IndexOf(createdAndModified[1].Trim(), StringComparison.OrdinalIgnoreCase) < 0)
						{
							return false;
						}
					}

					// Modified By On
					if (string.Equals(createdAndModified[0], "m", StringComparison.CurrentCultureIgnoreCase) && createdAndModified[1].IsNumeric())
					{
						if ((DateTime.Today - helpItem.ModifiedOn).TotalDays > Convert.ToInt32(createdAndModified[1].Trim()))
						{
							return false;
						}
					}

					if (string.Equals(createdAndModified[0], "m", StringComparison.CurrentCultureIgnoreCase) && !createdAndModified[1].IsNumeric())
					{
						if (helpItem.ModifiedBy.IndexOf(createdAndModified[1].Trim(), StringComparison.OrdinalIgnoreCase) < 0)
						{
							return false;
						}
					}
				}
			}

			// If we are here (meaning all of the searches resulted in a true), but we are using a simple search, then we
			// should return false
			return !advancedSearchQuery.IsSimpleSearch;
		}

		/// <summary>
		/// If we are using a simple search then stop after we find the first result. If we are using an advanced search
		/// then we need to verify every search gives a positive result.
		/// </summary>
		/// <param name="foundItem">if set to <c>true</c> [found item].</param>
		/// <param name="advancedQuery">The advanced search query.</param>
		/// <param name="searchResult">Result</param>
		/// <returns></returns>
		private static bool IsSearchComplete(bool foundItem, IHelpSearchAdvancedQuery advancedQuery, ref bool searchResult)
		{
			// If this is a simple search just give the result back now
			if (foundItem && advancedQuery.IsSimpleSearch)
			{
				searchResult = true;
				return true;
			}

			// If we are using an advanced search we can quit right away to give the negative result
			if (!foundItem && !advancedQuery.IsSimpleSearch)
			{
				searchResult = false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Makes first column wide enough to fill area not used by fixed width columns.
		/// </summary>
		/// <param name="setAbsolute">If set to <c>true</c> sets fixed columns SizeType to absolute.</param>
		private void ResizeColumns(bool setAbsolute = false)
		{
			float fixedColumnsTotalSize = 0;
			foreach (int columnIndex in fixedColumnIndices)
			{
				ColumnStyle columnStyle = tableLayoutPanel1.ColumnStyles[columnIndex];
				Control control = tableLayoutPanel1.GetControlFromPosition(columnIndex, 0);
				// The width includes the margins, so the control is not clipped after the style
				// becomes Absolute.
				columnStyle.Width = control.Width + control.Margin.Left + control.Margin.Right;
				if (setAbsolute)
					columnStyle.SizeType = SizeType.Absolute;
				fixedColumnsTotalSize += columnStyle.Width;
			}

			float size = Math.Max(Math.Min(tableLayoutPanel1.Width - fixedColumnsTotalSize, (float)txtHelpEditorSearchTextBox.MaximumSize.Width), 0f);
			tableLayoutPanel1.ColumnStyles[0].Width = size;
			txtHelpEditorSearchTextBox.Width = (int)size;
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">
		/// True if managed resources should be disposed; otherwise, false.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// The help manager holds this handler, so it is detached to stop a disposed form from
			// being rebuilt.
			helpManager.HelpItemChanged -= HelpManager_HelpItemChanged;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnAdvancedSearch = new Paratext.Base.Themes.ToolStripThemeDropDownButton();
			this.linkOpenSelected = new System.Windows.Forms.LinkLabel();
			this.htmlEditorAdaptor = new quavitra.HtmlEditorAdaptorWithoutWsPreWrap();
			this.btnNewTopic = new System.Windows.Forms.Button();
			this.linkSelect = new System.Windows.Forms.LinkLabel();
			this.timerDropDownClosed = new System.Windows.Forms.Timer(this.components);
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.txtHelpEditorSearchTextBox = new HelpEditorSearchTextBox();
			this.tableLayoutPanel1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 5;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanel1.Controls.Add(this.txtHelpEditorSearchTextBox, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.linkOpenSelected, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this.htmlEditorAdaptor, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.btnNewTopic, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.linkSelect, 3, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(800, 450);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			this.tableLayoutPanel1.SizeChanged += new System.EventHandler(this.tableLayoutPanel1_SizeChanged);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdvancedSearch});
			this.toolStrip1.Location = new System.Drawing.Point(206, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(30, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			this.theme.SetThemeForeColor(this.toolStrip1, "text_normal");
			// 
			// btnAdvancedSearch
			// 
			this.btnAdvancedSearch.Name = "btnAdvancedSearch";
			this.btnAdvancedSearch.Size = new System.Drawing.Size(13, 22);
			this.theme.SetThemeBackColor(this.btnAdvancedSearch, "background_control");
			this.theme.SetThemeForeColor(this.btnAdvancedSearch, "text_normal");
			this.theme.SetThemeImage(this.btnAdvancedSearch, "parameters");
			this.btnAdvancedSearch.UseThemeBackColor = true;
			this.btnAdvancedSearch.DropDownClosed += new System.EventHandler(this.btnAdvancedSearch_OnDropDownClosed);
			this.btnAdvancedSearch.DropDownOpened += new System.EventHandler(this.btnAdvancedSearch_OnDropDownOpened);
			// 
			// linkOpenSelected
			// 
			this.linkOpenSelected.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.linkOpenSelected.AutoSize = true;
			this.linkOpenSelected.Location = new System.Drawing.Point(711, 6);
			this.linkOpenSelected.MinimumSize = new System.Drawing.Size(92, 13);
			this.linkOpenSelected.Name = "linkOpenSelected";
			this.linkOpenSelected.Padding = new System.Windows.Forms.Padding(0, 0, 16, 0);
			this.linkOpenSelected.Size = new System.Drawing.Size(92, 13);
			this.linkOpenSelected.TabIndex = 2;
			this.linkOpenSelected.TabStop = true;
			this.linkOpenSelected.Text = "Open selected";
			this.theme.SetThemeForeColor(this.linkOpenSelected, "text_normal");
			this.linkOpenSelected.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkOpenSelected_LinkClicked);
			// 
			// htmlEditorAdaptor
			// 
			this.htmlEditorAdaptor.AcceptsReturn = false;
			this.htmlEditorAdaptor.AcceptsTab = false;
			this.htmlEditorAdaptor.AlwaysCancelDefaultNavigation = false;
			this.htmlEditorAdaptor.AutoSize = true;
			this.htmlEditorAdaptor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.htmlEditorAdaptor.BackColor = System.Drawing.Color.White;
			this.htmlEditorAdaptor.ChangeCookie = ((uint)(0u));
			this.tableLayoutPanel1.SetColumnSpan(this.htmlEditorAdaptor, 5);
			this.htmlEditorAdaptor.ContentType = "text/html";
			this.htmlEditorAdaptor.CurrentElement = null;
			this.htmlEditorAdaptor.DefaultPreamble = quavitra.EncodingType.TTF_UNICODE;
			this.htmlEditorAdaptor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.htmlEditorAdaptor.DocumentEncoding = quavitra.EncodingType.TTF_UNICODE;
			this.htmlEditorAdaptor.IsActivationEnabled = true;
			this.htmlEditorAdaptor.IsActiveContentEnabled = true;
			this.htmlEditorAdaptor.IsAutoCompleteEnabled = false;
			this.htmlEditorAdaptor.IsContextMenuEnabled = false;
			this.htmlEditorAdaptor.IsDesignMode = false;
			this.htmlEditorAdaptor.IsDivOnEnter = false;
			this.htmlEditorAdaptor.IsScrollBarShown = true;
			this.htmlEditorAdaptor.Location = new System.Drawing.Point(3, 29);
			this.htmlEditorAdaptor.MultiLineTextWraps = false;
			this.htmlEditorAdaptor.Name = "htmlEditorAdaptor";
			this.htmlEditorAdaptor.NeedsActivation = false;
			this.htmlEditorAdaptor.OpenLinksInNewWindow = false;
			this.htmlEditorAdaptor.OptionKeyPath = null;
			this.htmlEditorAdaptor.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.htmlEditorAdaptor.SelectionBackColor = System.Drawing.Color.Empty;
			this.htmlEditorAdaptor.SelectionBullets = false;
			this.htmlEditorAdaptor.SelectionFont = null;
			this.htmlEditorAdaptor.SelectionForeColor = System.Drawing.Color.Empty;
			this.htmlEditorAdaptor.SelectionNumbering = false;
			this.htmlEditorAdaptor.Size = new System.Drawing.Size(794, 387);
			this.htmlEditorAdaptor.TabIndex = 3;
			this.htmlEditorAdaptor.WhiteSpacePreWrap = false;
			this.htmlEditorAdaptor.Zoom = 1D;
			this.htmlEditorAdaptor.HtmlEvent += new quavitra.HtmlEventHandler(this.HtmlEditor_HtmlEvent);
			this.htmlEditorAdaptor.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.HtmlEditor_BeforeNavigate);
			// 
			// btnNewTopic
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.btnNewTopic, 5);
			this.btnNewTopic.Location = new System.Drawing.Point(4, 423);
			this.btnNewTopic.Margin = new System.Windows.Forms.Padding(4);
			this.btnNewTopic.Name = "btnNewTopic";
			this.btnNewTopic.Size = new System.Drawing.Size(75, 23);
			this.btnNewTopic.TabIndex = 4;
			this.btnNewTopic.Text = "New topic";
			this.theme.SetThemeForeColor(this.btnNewTopic, "text_normal");
			this.btnNewTopic.UseVisualStyleBackColor = true;
			this.btnNewTopic.Click += new System.EventHandler(this.btnNewTopic_Click);
			// 
			// linkSelect
			// 
			this.linkSelect.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.linkSelect.AutoSize = true;
			this.linkSelect.Location = new System.Drawing.Point(644, 6);
			this.linkSelect.Margin = new System.Windows.Forms.Padding(10, 0, 3, 0);
			this.linkSelect.MinimumSize = new System.Drawing.Size(64, 13);
			this.linkSelect.Name = "linkSelect";
			this.linkSelect.Size = new System.Drawing.Size(64, 13);
			this.linkSelect.TabIndex = 5;
			this.linkSelect.TabStop = true;
			this.linkSelect.Text = "Select all";
			this.linkSelect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.theme.SetThemeForeColor(this.linkSelect, "text_normal");
			this.linkSelect.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSelect_LinkClicked);
			// 
			// timerDropDownClosed
			// 
			this.timerDropDownClosed.Interval = 3000;
			this.timerDropDownClosed.Tick += new System.EventHandler(this.timerDropDownClosed_Tick);
			// 
			// txtHelpEditorSearchTextBox
			// 
			this.txtHelpEditorSearchTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.txtHelpEditorSearchTextBox.ForeColor = System.Drawing.Color.Black;
			this.txtHelpEditorSearchTextBox.Location = new System.Drawing.Point(3, 3);
			this.txtHelpEditorSearchTextBox.MaximumSize = new System.Drawing.Size(200, 20);
			this.txtHelpEditorSearchTextBox.Name = "txtHelpEditorSearchTextBox";
			this.txtHelpEditorSearchTextBox.Size = new System.Drawing.Size(200, 20);
			this.txtHelpEditorSearchTextBox.TabIndex = 0;
			this.txtHelpEditorSearchTextBox.Text = "       ";
			this.theme.SetThemeBackColor(this.txtHelpEditorSearchTextBox, "background_white");
			this.theme.SetThemeForeColor(this.txtHelpEditorSearchTextBox, "text_normal");
			// 
			// HelpEditorTopicListForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(800, 450);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "HelpEditorTopicListForm";
			this.Text = "Topic List";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
