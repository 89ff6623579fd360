/*
 * Hosts the help editor's docking window, where a dock panel holds one auto-hide topic list and
 * topic editor documents built from help items supplied by the help manager. The constructor
 * builds the dock panel, icon and custom title bar, then asks the manager for a connection
 * password and closes the form later if that fails. Opening a topic reuses an editor already
 * showing the same topic id, otherwise it creates, wires and docks a new one. Editor closes feed
 * the window stack manager for undo, and the recently closed list in settings drives the Open
 * recent menu, which is rebuilt whenever an editor closes or a listed topic is reopened.
 */
using HelpEditor.Properties;
using HelpSystem.Internal;
using PtxUtils.Progress;
using PtxUtils.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Base.SafeMode;
using Paratext.Base.Themes.DockingTheme;
using Paratext.Base.Themes;
using Paratext.SubsystemInterfaces;
using Paratext.Data.Themes;

namespace HelpEditor
{
	internal partial class HelpEditorMainForm : Form, IHelpEditorWindow, INonModalWindow, IUpdateMenus, IWindowCollection
	{
		readonly WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
		readonly CustomWindowTitleBar titleBar;
		readonly EditorHelpManager helpManager;
		/// <summary>
		/// The single topic list, or null when none is open; its Closed handler resets it to null
		/// so the menu item creates a fresh one next time.
		/// </summary>
		HelpEditorTopicListForm currentListForm;
		/// <summary>
		/// Records tab closes so Undo tab close can restore them; Close all clears it afterwards.
		/// </summary>
		WindowStackManager windowStackManager;
		/// <summary>
		/// True only while Close all runs, so each editor's FormClosing does not record an undoable
		/// tab close.
		/// </summary>
		bool closingAllWindows;

		public HelpEditorMainForm(EditorHelpManager helpManager)
		{
			InitializeComponent();
			this.helpManager = helpManager;
			DialogRestorer.Register(this);
			// 
			// dockPanel
			// 
			dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
			// Layout is suspended so the theme and docking settings are applied before the panel
			// first lays out (DockPanelSuite 3.1.1's DockPanel is no ISupportInitialize to bracket).
			dockPanel.SuspendLayout();
			dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
			dockPanel.Dock = DockStyle.Fill;
			dockPanel.Theme = new ParatextDockingTheme();
			Controls.Add(dockPanel);
			dockPanel.ResumeLayout();
			windowStackManager = new WindowStackManager(
				dockPanel, this);

			Bitmap bitmap = new Bitmap(
				ImageInfoEx.GetImage(Theme.Current.GetImageInfo("help_browse")));
			Icon = Icon.FromHandle(bitmap.GetHicon());

			// Create a custom title bar for Paratext specific
			// appearance and title bar menu.
			titleBar = CustomWindowTitleBar.Customize(this, false, false);
			titleBar.SetMenu(menuStrip1);
			titleBar.ShowTitle = true;

			// On failure the close is queued on the UI thread rather than called here, because the
			// form is still being constructed.
			bool connected = helpManager.GetConnectionPasswordFromUser(this);
			if (connected)
			{
				UpdateRecentlyClosedMenu();
			}
			else
				ProgressUtils.InvokeLaterOnUIThread(() => Close());
		}

		public event EventHandler WindowClosed;

		/// <summary>
		/// The explicit cast throws InvalidCastException for an owner that is not a Control; null
		/// passes through.
		/// </summary>
		public void Show(IComponent ownerWindow = null)
		{
			base.Show((Control)ownerWindow);
		}

        public bool PrepareToClose()
        {
            return true;
        }

		#region IUpdateMenus Members

		public void SetAllMenus(bool enabled)
		{
			//no-op since we don't do that in this app
		}

		/// <summary>
		/// Rebuilds the dynamic part of the Window menu from the open editors sorted by
		/// WindowListText. The first eight go directly after Topic List and the rest go under More
		/// windows. With 10 editors, positions 0 to 7 are inserted inline, 8 and 9 land in More
		/// windows, and More windows is shown because 10 &gt; 8.
		/// </summary>
		public void UpdateMenuStatus()
		{
			IOrderedEnumerable<HelpTopicEditorForm> openTopicEditors =
				HelpTopicWindows.OrderBy(h => h.WindowListText);

			int indexOfTopicList = windowsToolStripMenuItem.DropDownItems.IndexOf(topicListToolStripMenuItem);
			int firstIndex = indexOfTopicList + 1;
			// Stops at More windows or the end of the list, so the static items after it survive
			// the cleanup.
			while (firstIndex < windowsToolStripMenuItem.DropDownItems.Count && windowsToolStripMenuItem.DropDownItems[firstIndex] != moreWindowsToolStripMenuItem)
				windowsToolStripMenuItem.DropDownItems.RemoveAt(firstIndex);

			moreWindowsToolStripMenuItem.DropDownItems.Clear();

			for (int i = 0; i <  openTopicEditors.Count(); i++)
			{
				HelpTopicEditorForm item = openTopicEditors.ElementAt(i);
				var newMenuItem = new ToolStripMenuItem(item.WindowListText);
				// The hash code suffix keeps each generated item's name distinct from the fixed
				// menu names.
				newMenuItem.Name = $"{windowsToolStripMenuItem.Name}{newMenuItem.GetHashCode()}";
				newMenuItem.Tag = item;
				newMenuItem.Click += windowToolStripMenuItem_Click;

				if (!SafeModeManager.Default.IsControlBlocked(newMenuItem))
				{
					if (i < 8 || moreWindowsToolStripMenuItem == null)
						windowsToolStripMenuItem.DropDownItems.Insert(indexOfTopicList + 1 + i, newMenuItem);
					else
						moreWindowsToolStripMenuItem.DropDownItems.Add(newMenuItem);
				}
			}

			moreWindowsToolStripMenuItem.Visible = openTopicEditors.Count() > 8;

			undoTabCloseToolStripMenuItem.Enabled = windowStackManager.CanUndoLayoutChange;

			closeAllToolStripMenuItem.Enabled = HelpTopicWindows.Any();
		}

		#endregion

		#region IWindowCollection Members

		public IEnumerable<ParatextWindow> ParatextWindows
		{
			get
			{
				// The contents are copied to a list first, and disposed windows are filtered out
				// when the result is enumerated.
				List<ParatextWindow> windows = dockPanel.Contents.OfType<ParatextWindow>().ToList();
				return windows.Where(window => !window.IsDisposed);
			}
		}

		public Type FindAssemblyType(string assemblyQualifiedTypeName)
		{
			return Type.GetType(assemblyQualifiedTypeName);
		}

		public void AddWindow(IParatextWindow ptWindow)
		{
			AddWindow(ptWindow, null);
		}

		/// <summary>
		/// Windows other than topic editors are ignored. The item comes from the caller if given,
		/// otherwise from a lookup by loaded id and language for a saved topic, otherwise it is a
		/// new blank item. The editor is then set up, wired and docked into this panel.
		/// </summary>
		public void AddWindow(IParatextWindow ptWindow, HelpDataItem existingHelpItem = null)
		{
			HelpTopicEditorForm topicEditor = ptWindow as HelpTopicEditorForm;
			if (topicEditor == null)
				return;

			HelpDataItem newHelpItem = existingHelpItem ?? (!topicEditor.IsNewItem && !string.IsNullOrEmpty(topicEditor.LoadedTopicId)
				? (HelpDataItem)helpManager.FindHelpItemById(
					topicEditor.LoadedTopicId,
					topicEditor.LoadedTopicLanguage)
				: helpManager.CreateHelpItem(null, null));

			topicEditor.Setup(newHelpItem, helpManager);
			AddEventHandlers(topicEditor);
			topicEditor.DockHandler.DockPanel = dockPanel;
		}

		public IEnumerable<HelpTopicEditorForm> HelpTopicWindows
		{
			get
			{
				List<HelpTopicEditorForm> windows = dockPanel.Contents.OfType<HelpTopicEditorForm>().ToList();
				return windows.Where(window => !window.IsDisposed);
			}
		}

		#endregion

		internal void OpenTopic(string translationLink)
		{
			// Looks up only the English item; if no item matches, the method throws
			// ArgumentException.
			HelpDataItem item = (HelpDataItem)helpManager.FindHelpItemByLink(translationLink, "en", false);
			if (item == null)
				throw new ArgumentException("Couldn't find help topic with translation link " + translationLink);
			OpenTopic(item, false);
			// A reopened topic is no longer recently closed, so it is removed and the menu is
			// rebuilt.
			if (Settings.Default.RecentlyClosed != null && Settings.Default.RecentlyClosed.Contains(translationLink))
			{
				Settings.Default.RecentlyClosed.Remove(translationLink);
				UpdateRecentlyClosedMenu();
			}
		}

		internal void OpenTopic(HelpDataItem helpItem, bool isNewItem)
		{
			foreach (HelpTopicEditorForm hte in HelpTopicWindows)
			{
				// Editors are matched by topic id, so asking for an open topic only activates its
				// existing tab.
				if (hte.LoadedTopicId == helpItem.Id)
				{
					hte.MakeActive();
					return;
				}
			}

			// New items open in the Help view and existing ones in the Translation view.
			HelpTopicEditorForm newTopicEditor = new HelpTopicEditorForm(isNewItem
				, isNewItem ? TwoPaneViewType.Help : TwoPaneViewType.Translation);
			AddWindow(newTopicEditor, helpItem);
			newTopicEditor.HelpLinkClicked += TopicEditor_HelpLinkClicked;
			// Refreshes Open recent after the editor closes, once its link can be in the recently
			// closed list.
			newTopicEditor.FormClosed += (sender, args) => UpdateRecentlyClosedMenu();
			newTopicEditor.Show(dockPanel,
				WeifenLuo.WinFormsUI.Docking.DockState.Document);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Runs the Topic List handler to create the list, which sets currentListForm before it
			// is activated.
			topicListToolStripMenuItem_Click(null, EventArgs.Empty);
			currentListForm.MakeActive();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// Prompt user to save any unsaved topic editors
			if (HelpTopicWindows.Any(te => !te.PrepareToClose()))
			{
				e.Cancel = true;
				return;
			}

			foreach (var paratextWindow in dockPanel.Contents.OfType<HelpTopicEditorForm>())
			{
				paratextWindow.FireClosedEvent();

				// For each editor, passes the translation link of every open editor to the
				// recently closed list; the link is null when the id is not in the data set.
				foreach (HelpTopicEditorForm existingTopicEditor in dockPanel.Contents.OfType<HelpTopicEditorForm>())
				{
					HelpDataItem dataItem = helpManager
						.DataSet.FirstOrDefault(hi => hi.Id == existingTopicEditor.LoadedTopicId);
					HelpEditorUtils.UpdateRecentlyClosedList(dataItem?.TranslationLink);
				}
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// The handler is copied to a local so the null check and the call see the same
			// delegate.
			var handler = WindowClosed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		void topicListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (currentListForm != null)
			{
				currentListForm.MakeActive();
			}
			else
			{
				// Docked as auto-hide on the right, taking half the panel width when it slides
				// out.
				currentListForm = new HelpEditorTopicListForm(this, helpManager);
				currentListForm.Show(dockPanel,
					WeifenLuo.WinFormsUI.Docking.DockState.DockRightAutoHide);
				currentListForm.DockHandler.AutoHidePortion = 0.5;
				currentListForm.Closed += (o, ex) => currentListForm = null;
			}
		}

		void closeAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			closingAllWindows = true;
			ParatextUtils.PerformWhileLayoutSuspended(dockPanel, () =>
			{
				// Closing changes the dock contents, so the loop works on a copied list; layout
				// stays suspended until all windows are closed.
				foreach (ParatextWindow window in ParatextWindows.ToList())
				{
					window.Close();
				}
			});

			dockPanel.Invalidate(true);
			closingAllWindows = false;

			// Undo entries would refer to windows closed as a batch, so the stack is emptied.
			windowStackManager.Clear();
		}

		void undoTabCloseToolStripMenuItem_Click(object sender, EventArgs e)
		{
			windowStackManager.UndoLayoutChange();
		}

		void newHelpTopicToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenTopic(helpManager.CreateHelpItem(null, null), true);
		}

		void TopicEditor_HelpLinkClicked(IHelpItem item)
		{
			OpenTopic(item.TranslationLink);
		}

		void TopicEditor_FormClosed(object sender, FormClosedEventArgs e)
		{
			ParatextWindow pw = sender as ParatextWindow;
			// Closed editors are hidden at once so they do not linger in the dock panel.
			pw.Visible = false;
		}

		void TopicEditor_FormClosing(object sender, FormClosingEventArgs e)
		{
			// add a tab close if they did not do it from the undo
			if (!closingAllWindows && !windowStackManager.UndoLayoutInProcess)
				windowStackManager.AddWindowLayoutChange(dockPanel, sender as ParatextWindow, null);
		}

		void windowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
			HelpTopicEditorForm tef = (HelpTopicEditorForm)menuItem.Tag;
			tef?.MakeActive();
		}

		protected override void WndProc(ref Message m)
		{
			// titleBar is still null until the constructor's Customize call, so messages sent
			// earlier go straight to the base handler.
			if (titleBar == null || !titleBar.HandleWndProc(ref m))
			{
				base.WndProc(ref m);
			}
		}

		private void AddEventHandlers(HelpTopicEditorForm window)
		{
			// Removing before adding leaves exactly one subscription per handler, even when the
			// same window is wired twice.
			window.HelpLinkClicked -= TopicEditor_HelpLinkClicked;
			window.FormClosed -= TopicEditor_FormClosed;
			window.FormClosing -= TopicEditor_FormClosing;

			window.HelpLinkClicked += TopicEditor_HelpLinkClicked;
			window.FormClosed += TopicEditor_FormClosed;
			window.FormClosing += TopicEditor_FormClosing;
		}

		/// <summary>
		/// Rebuilds Open recent from the saved links, skipping links whose item is not in the data
		/// set, and disables the menu when the list is null or empty. Settings are saved on every
		/// rebuild that has entries.
		/// </summary>
		private void UpdateRecentlyClosedMenu()
		{
			openRecentToolStripMenuItem.DropDownItems.Clear();
			if (Settings.Default.RecentlyClosed == null || Settings.Default.RecentlyClosed.Count == 0)
			{
				openRecentToolStripMenuItem.Enabled = false;
				return;
			}

			openRecentToolStripMenuItem.Enabled = true;
			foreach (string translationLink in Settings.Default.RecentlyClosed)
			{
				HelpDataItem currentItem =
					helpManager.DataSet.FirstOrDefault(hi => hi.TranslationLink == translationLink);
				if (currentItem == null) continue;
				ToolStripMenuItem m = new ToolStripMenuItem(currentItem.Question);
				m.Name = currentItem.Id;
				m.Click += (sender, args) => OpenTopic(currentItem.TranslationLink);
				openRecentToolStripMenuItem.DropDownItems.Add(m);
			}
			Settings.Default.Save();
		}

		/// <summary>
		/// The explicit interface members forward to the Form methods of the same name.
		/// </summary>
		void INonModalWindow.BringToFront() { BringToFront(); }
		void INonModalWindow.Activate() { Activate(); }
	}
}
