/*
 * Shows a dockable results list of verse references and messages for a Scripture project, and lets
 * the user navigate, filter, print, copy, save and combine that list. Check, find, merge and
 * plug-in results enter through the public load methods. All of them feed LoadList, which builds
 * the VerseListItemCollection kept in list and hands it to the VerseListControl. ReloadVerseList
 * then applies the per-project denial store, records the shown items in visibleItems, and reloads
 * the control. A selection change refreshes the menus and raises events. When an item is chosen,
 * UpdateSelection moves the originating window, a quick-mode window or the main window to that
 * reference. The originating window is held only through a weak reference, so every use first
 * checks whether it is still alive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.AutoReplace;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Plugins;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using Paratext.Data.Languages;
using Paratext.Data.Plugins;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using Paratext.InternalShared;
using Paratext.Marble;
using Paratext.Plugins;
using Paratext.PluginInterfaces;
using Paratext.Properties;
using Paratext.Base.ScriptureEditor;
using Paratext.SubsystemInterfaces;
using Paratext.Terms;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.IO;
using SIL.Scripture;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.EditMenu
{
	public partial class ListForm : ParatextWindowWithMenus, IReferenceListWindow, IListWindow
	{
		/// <summary>
		/// HTML for "Print list". The =a= section is emitted once before the items, =b= once per
		/// item, and =c= once at the end, matching the Output calls in
		/// printListToolStripMenuItem_Click. The {FontFace}, {FontSize} and {Direction}
		/// placeholders are filled by HTMLStyles.
		/// </summary>
		private const string printListTemplate = @"
=a=
<html>
<style TYPE=""text/css"">
    .text {
        font-face: {FontFace};
        font-size: {FontSize}pt;
        direction: {Direction}
    }
    .other {
        font-face: Arial;
        font-size: 10pt
    }
</style>
<body>
=b=
<br class=""other"">{Ref} {Message}<span class=""text"">{Text}</span>
=c=
</body>
</html>
";

		/// <summary>
		/// HTML for "Print texts in list". It has the same three-section layout as
		/// printListTemplate, but each item becomes a paragraph holding the reference followed by
		/// the verse text.
		/// </summary>
		private const string printTextsInListTemplate = @"
=a=
<html>
<style TYPE=""text/css"">
    .text {
        font-face: {FontFace};
        font-size: {FontSize}pt;
        direction: {Direction}
    }
    .other {
        font-face: Arial;
        font-size: 10pt
    }
</style>
<body>
=b=
<p class=""text""><span class=""other"">{Ref}</span> {Text}</p>
=c=
</body>
</html>
";

		/// <summary>
		/// The order matters here. Controls must exist before they are localized and before the
		/// settings are applied. UpdateRunCheckButtonVisibility and UpdateState read list, which
		/// the field initializer has already set to an empty collection. Opened is raised last, so
		/// subscribers receive a fully built window.
		/// </summary>
		public ListForm() : base(true)
		{
			InitializeComponent();

			NetLoc.ParatextLocalizer.Ctrl(this);

			// Clears the designer placeholder "#", so the header stays empty until a list supplies
			// one.
			lblHeader.Text = "";

			// Restores the user's last "Denied messages" and "Quick reference mode" choices, which
			// the toggle handlers write back to Settings.
			deniedMessagesToolStripMenuItem.Checked = Settings.Default.List_ShowDeniedMessages;
			quickReferenceModeToolStripMenuItem.Checked = Settings.Default.List_UseQuickMode;

			verseList.SelectionChanged += verseList_SelectionChanged;

			// Created here so that Items can be enumerated before any list has been loaded.
			visibleItems = new List<VerseListItem>();

			KeyDown += KeyDownHandler;

			UpdateRunCheckButtonVisibility();

			// With the empty list this hides the header and sets the caption to the plain "Results
			// list" title.
			UpdateState();

			// Static event, so one subscription hears about every list window created.
			Opened?.Invoke(this);
		}

		/// <summary>
		/// Occurs when the list window is opened.
		/// </summary>
		public static event Action<ListForm> Opened;

		#region Properties

		/// <summary>
		/// True only when a list is loaded and its handler marks it as check output, with or
		/// without denials.
		/// </summary>
		private bool IsListFromCheck
		{
			get
			{
				return list != null &&
					(list.ListHandler.Type == VerseListType.Check ||
					 list.ListHandler.Type == VerseListType.CheckWithDenials);
			}
		}

		/// <summary>
		/// Prefers the text set on the control, which SetListWindowFontInfo may replace with a
		/// joined text for one book. Otherwise it looks up the project by the id and name stored in
		/// list. Returns null when neither is available.
		/// </summary>
		ScrText ScrText
		{
			get
			{
				if (verseList.ScrText != null)
					return verseList.ScrText;
				else if (list.ScrTextId != null)
				{
					return ScrTextCollection.FindById(list.ScrTextId, list.ScrTextName, false, false);
				}
				else
					return null;
			}
		}

        /// <summary>
        /// Based on the rows in the control, not on the full list, so hidden denied items do not
        /// count.
        /// </summary>
        public bool IsVerseListEmpty { get { return verseList.Count == 0; } }

		public override WindowCategory WindowCategory
		{
			get { return WindowCategory.Analysis; }
		}

		/// <summary>
		/// Gets the current list selection to be transmitted to plug-ins.
		/// </summary>
		public override IReadOnlyList<ISelection> Selections
		{
			// Plug-ins receive the selected rows wrapped as reference list items.
			get { return (this as IReferenceListWindow).SelectedItems; }
		}

		/// <summary>
		/// Returns the current Scripture text, if any is associated with the window.
		/// </summary>
		public override ScrText ScriptureText
		{
			get { return ScrText; }
		}

		/// <summary>
		/// Returns the tag to be used to determine which tool and status strips to add when in this window.
		/// </summary>
		protected override Base.Plugins.MenuType MenuType
		{
			get { return Base.Plugins.MenuType.List; }
		}

		public IEnumerable<VerseListItem> Items
		{
			get { return visibleItems; }
		}


		/// <summary>
		/// Quick reference mode opts out of scroll groups, so choosing an item does not scroll the
		/// group. Otherwise the list follows its originating window's group, and falls back to its
		/// own group once that window is gone.
		/// </summary>
		public override Enum<ScrollGroup> ScrollingGroup
		{
			get
			{
				if (quickReferenceModeToolStripMenuItem.Checked)
					return ScrollGroup.None;
				var paratextWindow = this.paratextWindow?.Target();
				return (paratextWindow == null) ? base.ScrollingGroup : paratextWindow.ScrollingGroup;
			}
		}

		/// <summary>
		/// The user may pick a group only when no live originating window decides it.
		/// </summary>
		public override bool ScrollingGroupUserSelectable
		{
			get { return paratextWindow?.Target() == null; }
		}

		/// <summary>
		/// Returns the window that provided the current list.
		/// </summary>
		public override IParatextWindow OriginatingWindow
		{
			// Null when no owner was recorded or the owner has already been collected.
			get
			{
				IParatextWindow window = null;
                paratextWindow?.TryGetTarget(out window);
                return window;
			}
		}

		#endregion

		#region Methods

        /// <summary>
        /// Bool to determine if this verseList can be used to insert terms (Used by EA)
        /// </summary>
        /// <returns>true if this verse list recieviely suits terms</returns>
        public bool ListUseableAsBiblicalTermsReferences
        {
            // The null-conditional makes the count test false when list is null. Check lists and
            // biblical-term-set lists are excluded, so only other non-empty lists can seed term
            // references.
            get
            {
                return ((list?.List.Count > 0) && 
                    !IsListFromCheck && 
                    (list.ListHandler.Type != VerseListType.BiblicalTermSet));
            }
        }

		/// <summary>
		/// Nothing is written on a general save; lists are written to disk only through "Save list
		/// as...".
		/// </summary>
		public override void Save()
		{
		}

		/// <summary>
		/// Closes the window, if needed.
		/// </summary>
		/// <returns><code>true</code> if the window is successfully closed.</returns>
		public override bool PrepareToClose()
		{
			// The window never blocks closing.
			return true;
		}

		/// <summary>
		/// The memento carries no list contents; SetState and LoadMemento below are empty.
		/// </summary>
		protected override ParatextWindowMemento CreateMementoInternal()
		{
			return new ListFormMemento();
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
		}

		/// <summary>
		/// Counts only rows that have a reference, so message rows such as the denial summary are
		/// ignored. For example, 3 references plus 1 summary row give "3 Items". The dock tooltip
		/// adds the project on a second line.
		/// </summary>
		public override void UpdateWindowTitle()
		{
			string itemstr = "";
			int itemcount = verseList.Items.Count(item => item.VerseReference != null);
			if (itemcount != 0)
			{
				if (itemcount == 1)
					itemstr = Localizer.Str("ListForm_1", "1 Item");
				else
					itemstr = string.Format(Localizer.Str("ListForm_2", "{0} Items"), itemcount);
			}

			this.SetCaptionText(string.IsNullOrEmpty(itemstr) ? Localizer.Str("ListForm_3", "Results list") : itemstr);
			string tooltip = string.Format(Localizer.Str("ListForm_4", "Results list ({0})"), itemstr);
			DockHandler.ToolTipText = string.Format("{0}\n{1}", tooltip, ScrText);
		}

		public override double NewWindowPortion { get { return 0.15; } }
		/// <summary>
		/// A new list window always docks on the right side and reports success.
		/// </summary>
		public override bool SetWindowLocation(DockPanel panel, ParatextWindow lastActiveWindow)
		{
			Show(panel, DockState.DockRight);
			return true;
		}

		/// <summary>
		/// Runs after base menu updates, on every selection change and after denying. Printing and
		/// find depend on having a project. Cut and copy need a selected item. Copy references
		/// needs at least one row.
		/// </summary>
		public override void UpdateMenuStatus()
		{
			base.UpdateMenuStatus();
			printListToolStripMenuItem.Enabled = ScrText != null;
			printTextsInListToolStripMenuItem.Enabled = ScrText != null;
			VerseListItem selectedItem = verseList.SelectedItem;
			cutToolStripMenuItem.Enabled = selectedItem != null;
			copyToolStripMenuItem.Enabled = selectedItem != null;
			copyReferencesToolStripMenuItem.Enabled = verseList.Count > 0;
			insertToolStripMenuItem.Enabled = true;

			// Deny applies to a selected, not yet denied item that carries message text and is not
			// a bare message row. Remove denial needs a denied item with message text.
			bool canDeny = verseList.SelectedItems.Any(item => !item.Denied && item.Type != VerseListItemType.Message && !string.IsNullOrEmpty(item.Message));

			bool canUndeny = verseList.SelectedItems.Any(item => item.Denied && !string.IsNullOrEmpty(item.Message));

			// Both actions also need a loaded denial store whose project files are writable.
			denyToolStripMenuItem.Enabled = canDeny && denials != null && denials.ScrText.FileManager.IsWritable;
			removeDenialToolStripMenuItem.Enabled = canUndeny && denials != null && denials.ScrText.FileManager.IsWritable;
                
			findInProjectToolStripMenuItem.Enabled = ScrText != null;
			findInProjectToolStripMenuItem.Text = string.Format(Localizer.Str("ListForm_5", "Find in {0}"), ScrText == null ? "Project" : ScrText.Name);

			// Candidate projects come from the open text windows: null projects are dropped,
			// duplicates collapse, and only projects where the user may edit the terms list are
			// kept.
			var projects = MainForm.Current.Windows.FindWindows<TextForm>(null).Select(p => p.ScriptureText).Distinct().Where(scr => scr != null && scr.Permissions.CanEdit(PermissionType.TermsList)).ToList();
			addToProjectBiblicalTermsToolStripMenuItem.Enabled = !IsVerseListEmpty && projects.Count > 0 && ListUseableAsBiblicalTermsReferences;
			// The submenu is rebuilt on every update so it tracks the text windows that are open
			// now. Each entry's Tag holds its project, which AddTermToProject reads back.
			addToProjectBiblicalTermsToolStripMenuItem.DropDownItems.Clear();
			foreach (ScrText project in projects)
			{
				var menuItem = new ToolStripMenuItem(project.Name, null, AddTermToProject, "addToProject_" + project.Name);
				menuItem.Tag = project;
				addToProjectBiblicalTermsToolStripMenuItem.DropDownItems.Add(menuItem);
			}
		}

		#endregion

		#region IReferenceListWindow

		/// <summary>
		/// Raised after a check or find load completes.
		/// </summary>
		public event Action ListChanged;

		/// <summary>
		/// Raised on every selection change, whether or not an item was chosen.
		/// </summary>
		public event Action SelectedItemChanged;

		/// <summary>
		/// Raised only when the control reports that an item was chosen.
		/// </summary>
		public event ItemDoubleClickedHandler ItemDoubleClicked;

		IProject IReferenceListWindow.Project
		{
			get
			{
				return ScrText?.Convert();
			}
		}

		IReadOnlyList<IReferenceListItem> IReferenceListWindow.AllListItems
		{
			get
			{
				// Covers the whole loaded list, including denied items that may be hidden, ordered
				// by reference regardless of the display sort.
				return list.List.OrderBy(i => i.VerseReference).Select(i => new VerseListItemWrapper(i)).ToList();
			}
		}

		IReadOnlyList<IReferenceListItem> IReferenceListWindow.DisplayedListItems
		{
			get
			{
                // Shown rows minus messages beginning with "## ", compared ordinally.
                return verseList.Items.Where(i => i.Message == null || !i.Message.StartsWith("## ", StringComparison.Ordinal))
                    .Select(i => new VerseListItemWrapper(i)).ToList();
			}
		}

		IReadOnlyList<IReferenceListItem> IReferenceListWindow.SelectedItems
		{
			get { return verseList.SelectedItems.Select(item => new VerseListItemWrapper(item)).ToList(); }
			set
			{
				// A null value is rejected with a plug-in exception; otherwise each item is
				// converted and selected in the control.
				if (null == value)
					throw new ParatextPluginException(new ArgumentNullException(nameof(value)));
				verseList.SelectedItems = value.Select(ConvertItem);
			}
		}

		bool IReferenceListWindow.IsItemDenied(IReferenceListItem listItem)
		{
			// Loads the denial store on first use and keeps it in the field, so the deny menu
			// commands reuse the same store afterwards. A list with no project cannot answer this
			// question and throws.
			if (denials == null)
			{
				if (ScrText == null)
					throw new ParatextPluginException(new InvalidOperationException("Can not get denied status when list has no project"));
				denials = ErrorMessageDenials.Get(ScrText);
			}
			var item = ConvertItem(listItem);
			// The key is the message id, reference, message text and selected text, the same four
			// values used when a denial is added or removed.
			return denials.IsDenied(item.MessageID, item.Selection.VerseRef, item.Message, item.Selection.SelectedText);
		}

		/// <summary>
		/// Plug-in entry point. Without a rerun callback the list gets a plain find handler. With
		/// one, it gets a CheckWithDenials handler, which can offer the Rerun button. Allowing
		/// denials requires a project, because denials are stored per project.
		/// </summary>
		void IReferenceListWindow.Load(IProject project, string description, IReadOnlyList<IReferenceListItem> items,
			bool allowDeny, Action<IProgressInfo> rerun)
		{
			if (items == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(items)));
			if (project == null && allowDeny)
				throw new ParatextPluginException(new InvalidOperationException("Can not allow denying without a project"));
			VerseListHandler handler = rerun == null
				? new DefaultVerseListHandler(description, VerseListType.Find)
				: new PluginListHandler(description, VerseListType.CheckWithDenials, rerun);
			// Opens or reuses a text window for the project, so the list has an owner to navigate
			// in.
			TextForm textWindow = (project == null) ? null : GetOrCreateTextForm(project.Convert());
			List<VerseListItem> converted = items.Select(ConvertItem).ToList();
			// Denial-capable lists take the check path, which loads the denial store. Other lists
			// take the find path with quick mode off.
			if (allowDeny)
				LoadCheckResults(handler, converted, textWindow);
			else
				LoadFindResults(handler, converted, ListWindowLoadType.Initial, (project == null) ? null : project.Convert(), textWindow, false);
		}
		#endregion

		/// <summary>
		/// Explicit interface member that forwards to the form's own Show.
		/// </summary>
		void IListWindow.Show()
		{
			base.Show();
		}

		/// <summary>
		/// Load a list of check results whose messages can be denied.
		/// </summary>
		/// <param name="handler">The handler that re-runs the process that initially built the list.</param>
		/// <param name="items">A list of <c>VerseListItem</c> to load into the form.</param>
		/// <param name="textForm">The text window the results belong to.</param>
		public void LoadCheckResults(VerseListHandler handler, List<VerseListItem> items, ITextWindow textForm)
		{
			// Check results are always laid out left to right.
			verseList.DisplayAsRtl = false;
			LoadList((textForm == null) ? null : textForm.ScriptureText, textForm, handler, items,
				ListWindowLoadType.Initial, "", 0, 0, 0, true);
			// Runs after LoadList so that the project resolved through list is current. It then
			// narrows the control's text to the book of the first item.
			SetListWindowFontInfo(items);
			// The denial store is loaded only once the project is known. ReloadVerseList then
			// hides or marks the items already denied.
			denials = ScrText == null ? null : ErrorMessageDenials.Get(ScrText);
			ReloadVerseList();
			ListChanged?.Invoke();
		}

		/// <summary>
		/// Load a list from checks or other information.
		/// </summary>
		/// <param name="listHandler">The handler that re-runs the process that initially built the list.</param>
		/// <param name="inputList">A list of <c>VerseListItem</c> to load into the form.</param>
		/// <param name="listWindowLoadType">Describes the loading behaviors.</param>
		/// <param name="scrText">The Scripture text.</param>
		/// <param name="paratextWindow">A reference to a window type.</param>
		public void LoadFindResults(VerseListHandler listHandler, List<VerseListItem> inputList, ListWindowLoadType listWindowLoadType, ScrText scrText, IParatextWindow paratextWindow, bool useQuickMode)
		{
			// Convenience overload with no lexical entry data: empty lemma and zero indexes and
			// book.
			LoadFindResults(listHandler, inputList, listWindowLoadType, scrText, paratextWindow,
				"", 0, 0, 0, useQuickMode);
		}

		/// <summary>
		/// Load a list from checks or other information.
		/// </summary>
		/// <param name="listHandler">The handler that re-runs the process that initially built the list.</param>
		/// <param name="inputList">A list of <c>VerseListItem</c> to load into the form.</param>
		/// <param name="listWindowLoadType">Describes the loading behaviors.</param>
		/// <param name="scrText">The Scripture text.</param>
		/// <param name="paratextWindow">A reference to a window type.</param>
		/// <param name="lemma">The lemma.</param>
		/// <param name="baseIndex">Index of the base.</param>
		/// <param name="meaningIndex">Index of the meaning.</param>
		/// <param name="bookNum">The book number.</param>
		/// <param name="useQuickMode">Whether to open in quick reference mode or not.</param>
		public void LoadFindResults(VerseListHandler listHandler, List<VerseListItem> inputList, ListWindowLoadType listWindowLoadType, ScrText scrText, IParatextWindow paratextWindow, string lemma, int baseIndex, int meaningIndex, int bookNum, bool useQuickMode)
		{
			// The caller's choice overrides the saved quick reference setting for this load.
			quickReferenceModeToolStripMenuItem.Checked = useQuickMode;
			if (scrText != null)
			{
				// A supplied project is swapped for its joined text for the first item's book.
				// Without a project, the owner window's text is used.
				scrText = CheckForForMixedHebAndGrkProjects(scrText, inputList);
			}
			else if (paratextWindow?.ScriptureText != null)
			{
				scrText = paratextWindow.ScriptureText;
			}
			if (scrText != null)
			{
				verseList.DisplayAsRtl = scrText.Language.RightToLeft;
				// ScrText still refers to the previous list here. The invisible-characters setting
				// is reloaded only when the project changes, so a user toggle survives reloads for
				// the same project.
				if (ScrText == null || ScrText != scrText)
					showInvisibleChars.Checked = AutoReplaceSetting.Get(this, scrText);
			}
			else
			{
				showInvisibleChars.Checked = false;
			}
			verseList.ShowInvisibleChars = showInvisibleChars.Checked;
			lblHeader.ShowWhitespace = showInvisibleChars.Checked;
			// Only ordinary projects offer the toggle; Marble resources, dictionaries and XML
			// resources do not.
			showInvisibleChars.Enabled = scrText != null && !scrText.IsMarbleResource && !scrText.IsDictionary && !scrText.IsXmlResource;
			SetListWindowFontInfo(inputList);
			LoadList(scrText, paratextWindow, listHandler, inputList, listWindowLoadType, lemma, baseIndex, meaningIndex, bookNum, true);
			ListChanged?.Invoke();
		}

		/// <summary>
		/// Returns the project's joined text for the book of the first item, or the project
		/// unchanged when the list is null, empty or starts with an item that has no reference. A
		/// null project throws.
		/// </summary>
		internal static ScrText CheckForForMixedHebAndGrkProjects(ScrText scrText, List<VerseListItem> inputList)
		{
			if (scrText == null) throw new ArgumentNullException(nameof(scrText));
			if (inputList == null)
				return scrText;
			if (!inputList.Any())
				return scrText;
			var firstRef = inputList.First().VerseReference;
			if (firstRef == null)
				return scrText;
			return scrText.GetJoinedText(firstRef.Value.BookNum);
		}

		/// <summary>
		/// Merge a results list into an active list.
		/// </summary>
		/// <param name="listHandler">The handler for lists from this operation.</param>
		/// <param name="items">The items to merge into the list.</param>
		/// <param name="scrText">The Scripture text.</param>
		/// <param name="firstMergeError">
		/// True if this indicates the first message to be added to the
		/// current list (so clear the existing list).
		/// </param>
		public void LoadMergeResults(VerseListHandler listHandler, List<VerseListItem> items, ScrText scrText, bool firstMergeError)
		{
			// A merge detaches the list from any originating window and rebinds it to the given
			// project, or to none.
			verseList.DisplayAsRtl = false;
			paratextWindow = null;
			list.ScrTextName = scrText == null ? null : scrText.Name;
            list.ScrTextId = scrText == null ? null : scrText.Guid;
			list.ListHandler = listHandler;

			// The first merge error replaces the list contents; later calls append items one by
			// one.
			if (firstMergeError)
				list.List = items;
			else
			{
				foreach (VerseListItem item in items)
					list.List.Add(item);
			}
			SetListWindowFontInfo(items);
			// Reloads denials for the possibly new project before the filtered view is rebuilt.
			denials = ScrText == null ? null : ErrorMessageDenials.Get(ScrText);
			ReloadVerseList();
		}

		#region UI Event Handlers

		/// <summary>
		/// Moves one row down unless the last row is selected. For example, with 5 rows at index 4
		/// nothing happens. It then navigates like a chosen item.
		/// </summary>
		public void GotoNextItem()
		{
			if (verseList.SelectedIndex < verseList.Count - 1)
			{
				verseList.SelectedIndex++;
				UpdateSelection();
			}
		}

		/// <summary>
		/// Moves one row up only from index 1 or higher, then navigates.
		/// </summary>
		public void GotoPrevItem()
		{
			if (verseList.SelectedIndex >= 1)
			{
				verseList.SelectedIndex--;
				UpdateSelection();
			}
		}

		#region EventHandlers
		/// <summary>
		/// Runs for every selection change. Menus and listeners are always updated, but navigation
		/// and ItemDoubleClicked happen only when the control's event args flag the item as chosen.
		/// ItemDoubleClicked passes null when nothing is selected.
		/// </summary>
		private void verseList_SelectionChanged(object sender, EventArgs e)
		{
			UpdateMenuStatus();
			SelectedItemChanged?.Invoke();
			OnSelectionChanged();
			// Do not select verses if event was not from mouse doubleclick.
			if (!((VerseListControlEventArgs)e).ItemChosen)
				return;
			UpdateSelection();
			ItemDoubleClicked?.Invoke(this, verseList.SelectedItem != null ? new VerseListItemWrapper(verseList.SelectedItem) : null);
		}

		private void KeyDownHandler(object s, KeyEventArgs e)
		{
			// Only Ctrl combinations are read as zoom keys. Each step multiplies or divides by
			// 1.1, so two zoom-ins go 1.0, 1.1, 1.21. Handled keys are marked so they go no
			// further.
			var action = e.Control ? FormZoomer.InterpretKeyCode(e.KeyCode) : FormZoomer.ZoomAction.Nothing;
			switch (action)
			{
				case FormZoomer.ZoomAction.ZoomIn:
					verseList.Zoom *= 1.1;
					e.Handled = true;
					break;
				case FormZoomer.ZoomAction.ZoomOut:
					verseList.Zoom /= 1.1;
					e.Handled = true;
					break;
				case FormZoomer.ZoomAction.ZoomNormal:
					verseList.Zoom = 1.0;
					e.Handled = true;
					break;
			}
		}

		#endregion EventHandlers

		private void saveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveList();
		}

		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Replaces the current list with the file's contents.
			OpenFile(ListWindowLoadType.Initial);
		}

		private void addToListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Merges the file's items into the current list.
			OpenFile(ListWindowLoadType.Add);
		}
		private void removeFromListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Removes the file's items from the current list.
			OpenFile(ListWindowLoadType.Remove);
		}

		private void openSharedWithListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Keeps only the items that the current list and the file share.
			OpenFile(ListWindowLoadType.SharedWith);
		}
		/// <summary>
		/// Prints visibleItems. Denied items hidden by the filter are left out, and so is the "not
		/// shown" summary row, because visibleItems is captured before that row is added. A message
		/// row prints its message; other rows print their selected text. Printing itself starts in
		/// browser_DocumentCompleted, once the HTML has loaded.
		/// </summary>
		private void printListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (ScrText == null)
				return;
			var browser = new WebBrowser();
			browser.DocumentCompleted += browser_DocumentCompleted;

			var builder = new HTMLBuilder(printListTemplate);
			HTMLStyles(builder);
			builder.Output("a");
			foreach (var item in visibleItems)
			{
				if (item.ValidVerseRef)
					builder.SetVar("Ref", VerseRefX.ToLocalizedString(item.Selection.VerseRef));
				else
					builder.SetVar("Ref", ""); //For messages, this is the only way to clear reference var from previous item
				if (item.Message != "")
				{
					builder.SetVarAsHTML("Message", item.Message);
					builder.SetVarAsHTML("Text", "");
				}
				else
				{
					builder.SetVarAsHTML("Message", "");
					builder.SetVarAsHTML("Text", item.Selection.SelectedText);
				}
				builder.Output("b");
			}
			builder.Output("c");
			browser.DocumentText = builder.ToString();
		}

		/// <summary>
		/// Shared by both print commands. The print dialog opens only after the generated page
		/// finishes loading, and the browser is disposed afterwards.
		/// </summary>
		void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			var browser = (WebBrowser)sender;
			browser.ShowPrintDialog();
			browser.Dispose();
		}


		/// <summary>
		/// Walks the whole list, denied items included, and prints the project's verse text for
		/// each item with a valid reference. Items without one are skipped entirely.
		/// </summary>
		private void printTextsInListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (list == null || ScrText == null)
				return;

			var browser = new WebBrowser();
			browser.DocumentCompleted += browser_DocumentCompleted;

			var builder = new HTMLBuilder(printTextsInListTemplate);
			HTMLStyles(builder);
			builder.Output("a");
			foreach (var item in list.List)
			{
				if (item.ValidVerseRef)
				{
					var vref = item.Selection.VerseRef;
					builder.SetVar("Ref", VerseRefX.ToLocalizedString(vref));
					builder.SetVarAsHTML("Text", ScrText.Parser.GetVerseTextSafe(vref));
					builder.Output("b");
				}
			}
			builder.Output("c");
			browser.DocumentText = builder.ToString();
		}

		private void cutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The title is refreshed because its item count changes.
			verseList.CutSelectedItems();
			UpdateWindowTitle();
		}

		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var text = "";
			// Each selected item, taken in sorted order, becomes one CRLF-terminated line built
			// from its string form.
			foreach (VerseListItem item in verseList.SortedSelectedItems())
				text = text + item + "\r\n";
			ParatextUtils.CopyToClipboard(text, TextDataFormat.UnicodeText);
		}

		private void copyReferencesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Holding Shift copies verseList.References instead of verseList.AllReferences.
			var text = ControlExtensions.PortableModifierKeys == Keys.Shift ? verseList.References : verseList.AllReferences;
			ParatextUtils.CopyToClipboard(text, TextDataFormat.UnicodeText);
		}

		private void insertToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The reference dialog parses with the project's chapter–verse separator, or ":" when
			// there is no project.
			string chapterSeparator = ScrText == null ? ":" : ScrText.Settings.ChapterVerseSeparator;
			using (var refForm = new InsertReferenceForm(chapterSeparator))
			{
				if (refForm.ShowDialog() == DialogResult.OK)
				{
					verseList.InsertReference(refForm.Reference);
					UpdateWindowTitle();
				}
			}
		}

		/// <summary>
		/// Marks every selected row as denied in the control. Only items with a valid reference are
		/// written to the store, and the store is saved once after the loop.
		/// </summary>
		void denyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (denials == null)
				return;

			verseList.SetDenialForSelectedItems(true);

			foreach (VerseListItem item in verseList.SelectedItems)
			{
				if (item.ValidVerseRef)
				{
					denials.AddDenial(item.MessageID, item.Selection.VerseRef, item.Message, item.Selection.SelectedText);
				}
			}

			denials.Save();
			UpdateMenuStatus();
		}

		/// <summary>
		/// Mirrors the deny command: unmarks the rows, removes the stored denials for items with a
		/// valid reference, then saves once.
		/// </summary>
		void removeDenialToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (denials == null)
				return;

			verseList.SetDenialForSelectedItems(false);
			foreach (VerseListItem item in verseList.SelectedItems)
			{
				if (item.ValidVerseRef)
				{
					denials.RemoveDenial(item.MessageID, item.Selection.VerseRef, item.Message, item.Selection.SelectedText);
				}
			}

			denials.Save();
			UpdateMenuStatus();
		}

		void quickReferenceModeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The item's check state is flipped here by the handler, and the new value is
			// persisted to Settings.
			bool useMode = quickReferenceModeToolStripMenuItem.Checked;
			useMode = !useMode;
			// A scrolling group may have already been selected, so refresh caption to ensure group disappears if needed
			RefreshPaneCaption();
			quickReferenceModeToolStripMenuItem.Checked = useMode;
			Settings.Default.List_UseQuickMode = useMode;
		}

		/// <summary>
		/// Flips and persists the choice, then rebuilds the view so denied items appear or collapse
		/// into the summary row.
		/// </summary>
		private void deniedMessagesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			bool showMode = deniedMessagesToolStripMenuItem.Checked;
			showMode = !showMode;
			deniedMessagesToolStripMenuItem.Checked = showMode;
			Settings.Default.List_ShowDeniedMessages = showMode;
			ReloadVerseList();
		}

		/// <summary>
		/// Opening the List menu enables print and save whenever a list object exists.
		/// </summary>
		private void fileStripMenuItem_Click(object sender, EventArgs e)
		{
			bool visibility = list != null;

			printListToolStripMenuItem.Enabled = visibility;
			printTextsInListToolStripMenuItem.Enabled = visibility;
			saveToolStripMenuItem.Enabled = visibility;
		}

		/// <summary>
		/// Writes GetTextsInList to the chosen file as UTF-8. Nothing is written if the dialog is
		/// cancelled or returns no name.
		/// </summary>
		private void saveTextsInListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (list == null)
				return;

			saveFileDialog.DefaultExt = "txt";
			saveFileDialog.CheckFileExists = false;
			saveFileDialog.Filter = Localizer.Str("ListForm_6", "Text File") + "|*.txt";
			saveFileDialog.InitialDirectory = ScrTextCollection.SettingsDirectory;
			saveFileDialog.FileName = "";

			if ((saveFileDialog.ShowDialog() == DialogResult.OK) &&
				(!String.IsNullOrEmpty(saveFileDialog.FileName)))
			{
				RobustFile.WriteAllText(saveFileDialog.FileName, GetTextsInList(), Encoding.UTF8);
			}
			saveFileDialog.Dispose();
		}

		private void copyTextsInListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ParatextUtils.CopyToClipboard(GetTextsInList(), TextDataFormat.UnicodeText);
		}

		/// <summary>
		/// Pending edits in the project are persisted first; if that fails, the find is abandoned.
		/// </summary>
		private void findInProjectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (ScrText == null)
				return;

			if (!ScrText.PersistChanges(false))
				return;

			var paratextWindow = this.paratextWindow?.Target();

			VerseListItem item = verseList.SelectedItem;
			// Items with extended data run their own find and skip the standard dialog.
			if (item?.ExtendedData != null)
			{
				item.ExtendedData.PerformFind(paratextWindow, item.Selection);
				return;
			}
			ScriptureSelection selection = item?.Selection;
			// The start reference is the selected item's reference, then the owner window's
			// current reference, then a default VerseRef. The selected text pre-fills the search.
			VerseRef verseRef = (selection == null) ? (paratextWindow == null) ? new VerseRef() : paratextWindow.Reference : selection.VerseRef;
			string select = selection?.SelectedText;
			using (var frmFind = FindReplaceForm.CreateStandardFindReplaceForm(FindReplaceForm.FIND_TAB, ScrText, verseRef, select, paratextWindow))
				frmFind.ShowDialog();
		}

		/// <summary>
		/// Rerun requires a reloadable handler, a project still present in the collection, and
		/// successfully persisted changes.
		/// </summary>
		private void btnRerunChecks_Click(object sender, EventArgs e)
		{
			if (!list.ListHandler.SupportsReload)
				return;

			if (ScrText == null || !ScrTextCollection.IsPresent(ScrText) || !ScrText.PersistChanges(false))
				return;

			// The button stays disabled during the reload, and the finally block re-enables it
			// even if the reload throws.
			btnRerunChecks.Enabled = false;
			try
			{
				// Reuses the originating text window if it is still alive; otherwise one is found
				// or created for the project.
				var textWindow = (TextForm)paratextWindow?.Target();
				if (textWindow == null || textWindow.IsDisposed)
					textWindow = GetOrCreateTextForm(ScrText);
				ProgressUtils.Execute("", CancelModes.AllowCancel, () => list.ListHandler.ReloadList(textWindow));
			}
			finally
			{
				btnRerunChecks.Enabled = true;
			}
		}

		private void referenceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Reference and Message behave as an exclusive pair. messageToolStripMenuItem.Checked
			// is what ReloadVerseList passes to the control as the sort choice.
			referenceToolStripMenuItem.Checked = true;
			messageToolStripMenuItem.Checked = false;
			ReloadVerseList();
		}

		private void messageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			referenceToolStripMenuItem.Checked = false;
			messageToolStripMenuItem.Checked = true;
			ReloadVerseList();
		}

		/// <summary>
		/// The item uses CheckOnClick, so its Checked state has already flipped when
		/// ReloadVerseList reads it.
		/// </summary>
		private void showInvisibleCharsMenuItem_Click(object sender, EventArgs e)
		{
			ReloadVerseList();
		}
		#endregion UI Event Handlers

		#region Utility methods
		/// <summary>
		/// Positions the window at the list's first valid reference, or at a default reference when
		/// the list has none.
		/// </summary>
		private TextForm GetOrCreateTextForm(ScrText scrText)
		{
			// need to search for open windows to see if is already open
			return (TextForm)MainForm.Current.Windows.FindOrCreateTextWindow(scrText, list.FirstValidVerseRef().GetValueOrDefault(), false, true);
		}

		/// <summary>
		/// Message ids from plug-in objects are prefixed with the plug-in's unique path key, with
		/// directory separators turned into '_'. Ids from different plug-ins therefore stay
		/// distinct in the denial store. For example, with '\' as the separator, a key
		/// "Plugins\Foo" and id X become "Plugins_Foo_X".
		/// </summary>
		[SuppressMessage("Gendarme.Rules.Maintainability", "VariableNamesShouldNotMatchFieldNamesRule")]
		private static VerseListItem ConvertItem(IReferenceListItem item)
		{
			if (null == item)
                throw new ParatextPluginException(new ArgumentNullException(nameof(item)));
			var messageId = new Enum<MessageId>(item.MessageId);
			var messagePlugInObject = item as IPluginObject;
			if (messagePlugInObject != null)
			{
				string path = Base.Plugins.PluginManager.Default.GetPluginUniquePathKey(messagePlugInObject).Replace(Path.DirectorySeparatorChar, '_');
				messageId = new Enum<MessageId>(path + "_" + messageId);
			}
            var scriptureSelection = item as IScriptureTextSelection;
            // Items without a start reference get no selection and act as plain message rows.
            ScriptureSelection wrappedSelection = (scriptureSelection.VerseRefStart == null) ? null : scriptureSelection.Convert();

            return new VerseListItem(wrappedSelection, item.Message, messageId, item.Severity.Convert());
		}
		#endregion

		#region Private helper methods
		/// <summary>
		/// Does nothing when there is no selection or its reference is default. Shift opens a modal
		/// edit dialog on the joined text and stops there. Quick mode redirects to a quick-mode
		/// window. Without a usable target that has text, navigation goes through the main window.
		/// </summary>
		private void UpdateSelection()
		{
			UpdateMenuStatus();
			var selectedItem = verseList.Selection;
			if (selectedItem == null || selectedItem.VerseRef.IsDefault)
				return;
			var scrText = ScrText;
			var jscrText = scrText?.GetJoinedText(selectedItem.VerseRef.BookNum);

            ThreadStart invocation;

			if (ControlExtensions.PortableModifierKeys == Keys.Shift && jscrText != null)
			{   // If the user pressed the Shift key then open an edit window
				using (var frmEditScrText = new EditScrTextForm(jscrText, selectedItem, true, Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges))
					frmEditScrText.ShowDialog();
				return;
			}

			var ptw = paratextWindow?.Target();

			if (quickReferenceModeToolStripMenuItem.Checked && jscrText != null)
			{
				// If the user wants quick mode then create it (if necessary) and goto the reference.
				// Unfortunately this quick mode window ends up in the bottom docking area.  It doesn't
				// remember where the user moved it so they can set it up the way they want.
				ptw = MainForm.Current.Windows.OpenQuickModeWindow(jscrText, selectedItem.VerseRef);
			}

			if (ptw != null && !ptw.IsDisposed)
			{
				ptw.MakeActive();                               // If the list has a valid parent then use it
			}

			if (ptw == null || ptw.IsDisposed || ptw.ScriptureText == null)
			{
				MainForm.Current.Windows.GotoReference(selectedItem.VerseRef, null, true);
			}
			else
			{
				// The item-specific work is deferred. Variable-length items with extended data
				// scroll themselves. Windows implementing IHandleListSelection take the selection
				// directly. Any other window is sent to the reference.
				invocation = delegate
				{
					if (verseList.SelectedItem.Type == VerseListItemType.IsVariableLengthReference && verseList.SelectedItem.ExtendedData != null)
					{
						verseList.SelectedItem.ExtendedData.ScrollToSelectedText(ptw, selectedItem);
						return;
					}
					if (ptw as IHandleListSelection != null)
					{
						(ptw as IHandleListSelection).Selection = selectedItem;
					}
					else
					{
						MainForm.Current.Windows.GotoReference(selectedItem.VerseRef, ptw, true);
					}
				};
				// Queued to run later on the UI thread rather than inside this selection event.
				ProgressUtils.InvokeLaterOnUIThread(invocation);
			}
		}

		/// <summary>
		/// The Rerun button appears only when there is a project and a handler that supports
		/// reload. Otherwise the first column is collapsed to an absolute width of zero, so the
		/// header uses the full row.
		/// </summary>
		void UpdateRunCheckButtonVisibility()
		{
			if (ScrText != null && list.ListHandler != null && list.ListHandler.SupportsReload)
			{
				btnRerunChecks.Visible = true;
				tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.AutoSize;
			}
			else
			{
				btnRerunChecks.Visible = false;
				tableLayoutPanel1.ColumnStyles[0].SizeType = SizeType.Absolute;
				tableLayoutPanel1.ColumnStyles[0].Width = 0;
			}
		}

		/// <summary>
		/// Rebuilds the shown rows from the whole list. Denied items are flagged, then either kept
		/// or counted as hidden. For example, with 10 items, 3 denied and the filter on,
		/// visibleItems holds 7 and the control shows 8 rows, the last being the summary.
		/// </summary>
		private void ReloadVerseList()
		{
			int numHidden = 0;
			// This can be SLOW for large lists with lots of denials
			var newList = new List<VerseListItem>();
			foreach (VerseListItem item in list.List)
			{
				// Check to see if it's denied - but not if it's a "##" message
				if (item.ValidVerseRef &&
						denials != null &&
						denials.IsDenied(item.MessageID, item.Selection.VerseRef, item.Message, item.Selection.SelectedText)
					)
				{
                    item.Denied = true;
					if (deniedMessagesToolStripMenuItem.Checked)
						newList.Add(item);
					else
						numHidden++;
				}
				else
					newList.Add(item);
			}
			// Captured before the summary row is added, so Items and printing never include it.
			visibleItems = new List<VerseListItem>(newList);
			if (numHidden > 0)
			{
				var hideMessageItem = new VerseListItem(numHidden + " " + Localizer.Str("ListForm_7", " Denied message(s) not shown."));
				newList.Add(hideMessageItem);
			}
			verseList.ShowInvisibleChars = ScrText != null && showInvisibleChars.Checked;
			verseList.LoadVerseList(newList, messageToolStripMenuItem.Checked);
			lblHeader.ShowWhitespace = verseList.ShowInvisibleChars;
			UpdateState();
		}

		/// <summary>
		/// Refreshes the caption and header from the current list, then re-evaluates the Rerun
		/// button.
		/// </summary>
		void UpdateState()
		{
			UpdateWindowTitle();
			lblHeader.Visible = !String.IsNullOrEmpty(list.HeaderText);
			lblHeader.ToolTipText = list.HeaderToolTipText;
			lblHeader.Text = list.HeaderText;

			UpdateRunCheckButtonVisibility();
		}

		/// <summary>
		/// A list window cannot be its own owner. The incoming items are wrapped in a new
		/// collection with its own header. Initial replaces the list, the owner and the control's
		/// project. Add, Remove and SharedWith combine with the existing list and append the
		/// handler's short header, leaving owner and project as they were.
		/// </summary>
		private void LoadList(ScrText scrText, IParatextWindow ownerWindow, VerseListHandler listHandler, List<VerseListItem> inputList, ListWindowLoadType listWindowLoadType, string lemma, int baseIndex, int meaningIndex, int bookNum, bool useDefaultHeaderFormat)
		{
			if (ownerWindow == this)
			{
				throw new ArgumentException("ListForm cannot be owned by itself", "ownerWindow");
			}
			// Assigned before the switch, so a combining load also hands the current list the new
			// handler.
			list.ListHandler = listHandler;

			string scrTextName = (scrText == null) ? "" : scrText.Name;
			var workingList = new VerseListItemCollection(scrTextName, scrText == null ? null : scrText.Guid, "", inputList, lemma, baseIndex, meaningIndex, bookNum);
			workingList.ListHandler = listHandler;
			if (useDefaultHeaderFormat)
			{
				var headertext = scrTextName;
				// For Marble resources whose first item has extended data, the header is tagged
				// "HEB" for an Old Testament book and "GRK" otherwise.
				if (scrText != null && scrText.IsMarbleResource && inputList.Count > 0 && inputList[0].ExtendedData != null)
				{
					headertext += " (" + (Canon.IsBookOT(inputList[0].Selection.VerseRef.BookNum) ? "HEB" : "GRK") + ")";
				}
				workingList.SetHeaderText(headertext, listHandler.LongHeader);
				if (!string.IsNullOrEmpty(listHandler.HeaderTooltip))
					workingList.SetTooltipText(headertext, listHandler.HeaderTooltip);
			}
			else
			{
				workingList.HeaderText = listHandler.LongHeader;
				workingList.HeaderToolTipText = listHandler.HeaderTooltip;
			}

			switch (listWindowLoadType)
			{
				case ListWindowLoadType.Initial:
					list = workingList;

					// Held weakly, so the list does not keep a closed window alive.
					paratextWindow = (ownerWindow == null) ? null : new WeakReference<IParatextWindow>(ownerWindow);

					verseList.ScrText = scrText;
					break;
				case ListWindowLoadType.Add:
					list.AddToList(workingList);
					list.HeaderText += String.Format(Localizer.Str("ListForm_8", "; Add: {0}"), listHandler.ShortHeader);
					break;
				case ListWindowLoadType.Remove:
					list.RemoveFromList(workingList);
					list.HeaderText += String.Format(Localizer.Str("ListForm_9", "; Remove: {0}"), listHandler.ShortHeader);
					break;
				case ListWindowLoadType.SharedWith:
					list.SharedWithList(workingList);
					list.HeaderText += String.Format(Localizer.Str("ListForm_10", "; Shared: {0}"), listHandler.ShortHeader);
					break;
			}

			// No denial filtering happens here; callers that need it call ReloadVerseList
			// afterwards.
			visibleItems = new List<VerseListItem>(list.List);
			verseList.ShowInvisibleChars = scrText != null && showInvisibleChars.Checked;
			verseList.LoadVerseList(list.List, messageToolStripMenuItem.Checked);
			lblHeader.ShowWhitespace = verseList.ShowInvisibleChars;
			UpdateState();
		}

		/// <summary>
		/// Uses the book of the first item with a valid reference, or Matthew (book 40) otherwise.
		/// The control is given the project's joined text for that book; for example, a first item
		/// in Genesis selects book 1.
		/// </summary>
		private void SetListWindowFontInfo(List<VerseListItem> inputList)
		{
			var bookNum = Canon.BookIdToNumber("MAT", true);
			if (inputList.Count > 0 && inputList[0].ValidVerseRef)
			{
				bookNum = inputList[0].Selection.VerseRef.BookNum;
			}

			verseList.ScrText = ScrText == null ? null : ScrText.GetJoinedText(bookNum);
		}

		#region File utils

		/// <summary>
		/// Saves the control's current rows under the list's project, header and lexical data. The
		/// chosen folder is remembered for the next open or save.
		/// </summary>
		private void SaveList()
		{
			saveFileDialog.DefaultExt = "ref";
			saveFileDialog.CheckFileExists = false;
			saveFileDialog.Filter = "Reference Lists|*.ref|Text Lists|*.txt";
			saveFileDialog.InitialDirectory = DefaultListSaveDirectory();
			saveFileDialog.FileName = "";

			if ((saveFileDialog.ShowDialog() == DialogResult.OK) &&
				(!String.IsNullOrEmpty(saveFileDialog.FileName)))
			{
				Settings.Default.List_Directory = Path.GetDirectoryName(saveFileDialog.FileName);
				var workingList = new VerseListItemCollection(list.ScrTextName, list.ScrTextId, list.HeaderText, verseList.Items, list.Lemma, list.BaseIndex, list.MeaningIndex, list.BookNum);
				workingList.Save(saveFileDialog.FileName);
			}
			saveFileDialog.Dispose();
		}

		/// <summary>
		/// CheckFileExists ends up true. The result and file name are read before the dialog is
		/// disposed. An unreadable or empty file only shows an alert.
		/// </summary>
		private void OpenFile(ListWindowLoadType listWindowLoadType)
		{
			openFileDialog.DefaultExt = "ref";
			openFileDialog.CheckFileExists = false;
			openFileDialog.Filter = "Reference Lists|*.ref|Text Lists|*.txt";
			openFileDialog.InitialDirectory = DefaultListSaveDirectory();
			openFileDialog.FileName = "";
			openFileDialog.CheckFileExists = true;


			DialogResult dlgResult = openFileDialog.ShowDialog();
			string filename = openFileDialog.FileName;
			openFileDialog.Dispose();

			if (dlgResult != DialogResult.OK)
				return;

			Settings.Default.List_Directory = Path.GetDirectoryName(filename);
			VerseListItemCollection workingList = VerseListItemCollection.Get(filename);
			if (workingList == null || workingList.List.Count == 0)
			{
				Alert.Show(Localizer.Str("ListForm_11", "File is empty or corrupt"), Localizer.Str("ListForm_12", "Paratext"));
				return;
			}

			IParatextWindow paratextWindow = null;
			var scrText = ScrTextCollection.FindById(workingList.ScrTextId, workingList.ScrTextName, false, false);
			// Source-language texts get a text window found or created for them. For other
			// projects the first open non-list window on that project becomes the owner, if there
			// is one.
			if (scrText != null && scrText.IsSourceLanguageText)
			{
				paratextWindow = MainForm.Current.Windows.FindOrCreateTextWindow(scrText, workingList.FirstValidVerseRef().GetValueOrDefault(), false, true);
			}
			else if (scrText != null)
			{
				paratextWindow = MainForm.Current.Windows.ParatextWindows.FirstOrDefault(
					w => w.ScriptureText == scrText && !(w is ListForm));
			}

			var marbleScrText = scrText as MarbleScrText;
			// For Marble lists with a lemma, the stored items are discarded and rebuilt by
			// searching occurrences of the entry keyed "project:lemma:meaningIndex".
			if (marbleScrText != null && !string.IsNullOrWhiteSpace(workingList.Lemma))
			{
				var entryBookNum = workingList.BookNum;
				var entryScrText = MarbleDataAccess.Default.GetDictionaryProject(entryBookNum);
				var entry = MarbleDataAccess.Default.GetEntry(entryScrText.Name + ":" + workingList.Lemma + ":" + workingList.MeaningIndex);
				var list = new List<VerseListItem>();
				FindReplaceForm.FindEntryOccurrences(marbleScrText, entry, workingList.BaseIndex, workingList.MeaningIndex, list, true, true, false, entryBookNum, new SelectedPassages(marbleScrText.BooksPresentForVerseControl));
				workingList.List = list;
			}

			// The file's own header is kept because useDefaultHeaderFormat is false.
			LoadList(ScrTextCollection.FindById(workingList.ScrTextId, workingList.ScrTextName, false, false), paratextWindow, new DefaultVerseListHandler(workingList.HeaderText, VerseListType.Other), workingList.List,
				listWindowLoadType, workingList.Lemma, workingList.BaseIndex, workingList.MeaningIndex, workingList.BookNum, false);
		}

		/// <summary>
		/// Last used list folder, otherwise the settings directory.
		/// </summary>
		private static string DefaultListSaveDirectory()
		{
			if (!String.IsNullOrEmpty(Settings.Default.List_Directory))
				return Settings.Default.List_Directory;
			return ScrTextCollection.SettingsDirectory;
		}
		#endregion

		/// <summary>
		/// Requires a project; both print commands return early without one.
		/// </summary>
		private void HTMLStyles(HTMLBuilder builder)
		{
			builder.SetVar("FontFace", ScrText.Language.FontName);
			builder.SetVar("FontSize", ScrText.Language.FontSize.ToString());
			builder.SetVar("Direction", verseList.DisplayAsRtl ? "rtl" : "ltr");
		}

		/// <summary>
		/// The target project comes from the menu item's Tag. The term editor is seeded with the
		/// handler's Parameter and with all references in the control.
		/// </summary>
		private void AddTermToProject(object sender, EventArgs eventArgs)
		{
			var menuItem = (ToolStripMenuItem) sender;

			using (ITermEditWindow newTerm = BiblicalTermsAccess.CreateTermEditWindow(true, list.ListHandler.Parameter, null,
				BiblicalTerms.GetProjectBiblicalTerms((ScrText)menuItem.Tag)))
			{
				newTerm.References = verseList.VerseRefs;

				newTerm.ShowModalWindow();
			}
		}

		/// <summary>
		/// Returns "" when there is no list, or when there is no project and no live owner window.
		/// Without a project the owner's text is used. Each item with a selection yields "reference
		/// - verse text" followed by a blank line.
		/// </summary>
		private string GetTextsInList()
		{
			bool relatedWindowExists = false;
			IParatextWindow relatedWindow = null;
			if (list != null)
			{
				if (ScrText == null)
				{
					relatedWindow = paratextWindow?.Target();
					if (relatedWindow != null)
						relatedWindowExists = true;
					else
						return "";
				}
			}
			else
				return "";
			var textBlob = new StringBuilder();
			foreach (VerseListItem item in list.List)
			{
				if (item.Selection != null)
				{
					var vref = item.Selection.VerseRef;
					textBlob.Append(VerseRefX.ToLocalizedString(vref) + " - ");
					if (relatedWindowExists)
						textBlob.Append(relatedWindow.ScriptureText.GetJoinedText(vref.BookNum).Parser.GetVerseTextSafe(vref) + "\r\n\r\n");
					else
						textBlob.Append(ScrText.GetJoinedText(vref.BookNum).Parser.GetVerseTextSafe(vref) + "\r\n\r\n");
				}
			}
			return textBlob.ToString();
		}
		#endregion

		#region Fields
		/// <summary>
		/// Starts as an empty collection, so the properties that read list work before anything is
		/// loaded.
		/// </summary>
		private VerseListItemCollection list = new VerseListItemCollection();
		/// <summary>
		/// Rows currently shown without the denial summary; used by Items and by list printing.
		/// </summary>
		List<VerseListItem> visibleItems;
		/// <summary>
		/// Per-project denial store; null while no project has been loaded for checking.
		/// </summary>
		private ErrorMessageDenials denials;
        /// <summary>
        /// A weak reference to a Paratext window of type IParatextWindow.
        /// </summary>
        private System.WeakReference<IParatextWindow> paratextWindow;
		#endregion
	}
}
