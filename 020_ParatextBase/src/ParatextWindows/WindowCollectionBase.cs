using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Plugins;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using WeifenLuo.WinFormsUI.Docking;
using static Paratext.Base.ParatextUtils;
using Paratext.Base.MegaMenu;
using SIL.Scripture;
using Orientation = Paratext.Base.MegaMenu.Orientation;

namespace Paratext.Base.ParatextWindows
{
	/// <summary>Base class responsible for keeping track of open windows.</summary>
	public abstract class WindowCollectionBase
	{
		protected readonly DockPanel dockPanel;
		protected readonly ParatextMainWindow mainWindow;

		/// <summary>
		/// A weak reference, so a closed window is not kept alive just because it was the last
		/// active one.
		/// </summary>
		private WeakReference<IParatextWindow> activeParatextWindow;
		private readonly Dictionary<Enum<ScrollGroup>, List<VerseRef>> backButtonStacks = new Dictionary<Enum<ScrollGroup>, List<VerseRef>>();
		private readonly Dictionary<Enum<ScrollGroup>, List<VerseRef>> forwardButtonStacks = new Dictionary<Enum<ScrollGroup>, List<VerseRef>>();

		public event Action<ParatextWindow, ParatextWindow> PriorityActiveContentChanged;
		public event Action<ParatextWindow, ParatextWindow> ActiveContentChanged;
		public event Action<ParatextWindow> ContentDockedStateChanged;
		public event Action ReferenceHistoryChanged;

		#region Constructor
		protected WindowCollectionBase(ParatextMainWindow mainWindow, DockPanel dockPanel)
		{
			this.mainWindow = mainWindow;
			this.dockPanel = dockPanel;
			dockPanel.ActiveContentChanged += DockPanel_ActiveContentChanged;
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets the panes docked into the main window (either in the DocumentState or as a
		/// floating window on top of the main window).
		/// </summary>
		public IEnumerable<DockPane> MainWindowPanes => dockPanel.DockWindows[DockState.Document].VisibleNestedPanes;

		/// <summary>Gets the ParatextWindows that are currently open.</summary>
		public IEnumerable<ParatextWindow> ParatextWindows
		{
			get
			{
				// Snapshot the contents first, so callers can open or close windows while they
				// enumerate the result.
				var contentsCopy = dockPanel.Contents.OfType<ParatextWindow>().ToList();
				return contentsCopy.Where(window => !window.IsDisposed);
			}
		}

		/// <summary>
		/// Gets the window within the Paratext main window that currently has the user's focus (or
		/// the most recent one to have the user's focus)
		/// </summary>
		/// <remarks>To use this, we assume that the same thread will necessarily also take action
		/// to cause another window to have focus so it can set this value. So this should not be used
		/// from within a non-main thread without accounting in some way for this difficulty.</remarks>
		public IParatextWindow GlobalActiveWindow
		{
			get
			{
				if (activeParatextWindow == null)
					return null;
				if (!activeParatextWindow.TryGetTarget(out IParatextWindow ptWindow) || ptWindow.IsDisposed)
					return null;
				return ptWindow;
			}
			protected set
			{
				activeParatextWindow = value != null ? new WeakReference<IParatextWindow>(value) : null;
			}
		}

		/// <summary>
		/// Falls back to group A when no live window is active.
		/// </summary>
		public Enum<ScrollGroup> GlobalScrollingGroup => GlobalActiveWindow?.ScrollingGroup ?? ScrollGroup.A;

		/// <summary>
		/// SingleOrDefault throws if more than one list window is open.
		/// </summary>
		public IListWindow ListWindow { get { return ParatextWindows.OfType<IListWindow>().SingleOrDefault(); } }
		#endregion

		#region Public methods
		public abstract void GotoReference(VerseRef verseRef, IParatextWindow sourceWindow = null, bool allowFocus = true);

		public abstract void ScrollWindowGroup(VerseRef verseRef, Enum<ScrollGroup> scrollingGroup, bool allowFocus = true, IParatextWindow sourceWindows = null);

		public abstract void ShowWindow(IParatextWindow window, OpenAsType openAs = OpenAsType.Default);

		public abstract ITextWindow FindOrCreateTextWindow(ScrText scrText, VerseRef desiredStartingRef = new VerseRef(), bool forceReferenceUpdate = false, bool makeActive = true);

		public abstract IDifferencesWindow FindOrCreateDifferenceToolWindow(ScrText scrText, bool verseHistoryView);

		public abstract IParatextWindow OpenTextWindowFor(ScrText scrText, OpenWindowBehavior openBehavior, VerseRef verseRef);

		public abstract ParatextWindow OpenDictionaryWindowFor(ScrText scrText, OpenWindowBehavior openBehavior, string entry);

		public abstract ParatextWindow OpenEnhancedResourceWindowFor(ScrText scrText, OpenWindowBehavior openBehavior, VerseRef verseRef);

		public abstract ParatextWindow OpenSLTWindowFor(ScrText scrText, OpenWindowBehavior openBehavior, VerseRef verseRef, int wordToSelect = -1);

		public abstract ParatextWindow OpenNewWindow(ScrText scrText, OpenAsType openAs = OpenAsType.Default, bool newlyMigrated = false);
		
		public abstract ITextWindow OpenQuickModeWindow(ScrText scrText, VerseRef verseRef);

		public abstract IListWindow FindOrCreateListWindow(bool show = true);
		#endregion

		#region Public methods to Install resources

		/// <summary>
		/// Requests that this window collection work to install the specified resources as quickly
		/// as possible.
		/// </summary>
		/// <param name="missingResources">The resources to install as quickly as possible</param>
		/// <param name="reloadLayout">
		/// If true then all windows should be closed and the layout should be reloaded
		/// </param>
		public abstract void DoInstallResources(List<ReferencedProject> missingResources, bool reloadLayout);
		#endregion

		#region Public methods to Send receive

		/// <summary>
		/// Requests that this window collection work to do a send/receive for the specified projects
		/// as quickly as possible.
		/// </summary>
		/// <param name="missingProjects">The projects to do a send/receive for as quickly as possible</param>
		/// <param name="reloadLayout">
		/// If true then all windows should be closed and the layout should be reloaded
		/// </param>
		public void DoSendReceive(List<ReferencedProject> missingProjects, bool reloadLayout)
		{
			IEnumerable<HexId> projectIds = missingProjects.Select(p => p.ProjectId);
			DoSendReceive(projectIds, reloadLayout);
		}

		/// <summary>
		/// Requests that this window collection work to do a send/receive for the specified projects as quickly
		/// as possible. 
		/// </summary>
		/// <param name="projectIds">The IDs of the projects to do a send/receive for as quickly as possible</param>
		/// <param name="reloadLayout">
		/// If true then all windows should be closed and the layout should be reloaded
		/// </param>
		public abstract void DoSendReceive(IEnumerable<HexId> projectIds, bool reloadLayout);
		#endregion

		public abstract void UndoLayoutChange();

		#region Methods for resetting and laying out windows
		public void RefreshAllWindowCaptions()
		{
			foreach (ParatextWindow window in ParatextWindows)
				window.RefreshPaneCaption();

			// Auto-hidden panes on the right show captions that are not repainted through the
			// windows themselves.
			if (dockPanel.DockWindows[DockState.DockRightAutoHide].NestedPanes.Any())
				((Control)dockPanel).Invalidate(true);
		}

		/// <summary>Adds window to the collection.</summary>
		public void AddWindow(IParatextWindow ptWindow)
		{
			if (!(ptWindow is ParatextWindow window))
				return;
			window.SetupWindow(mainWindow);
			AddEventHandlers(window);
			// Handlers are attached before the window joins the dock panel, so dock state changes
			// raised while it is added are already handled.
			window.DockHandler.DockPanel = dockPanel;
		}

		/// <summary>
		/// Get windows of any type
		/// </summary>
		/// <param name="scrText"> Can specify which project with this param </param>
		/// <param name="makeActive">Bring the window to the front and activate it</param>
		public T FindWindow<T>(ScrText scrText = null, bool makeActive = false) where T : IParatextWindow
		{
			T window = FindWindows<T>(scrText).FirstOrDefault();
			if (makeActive && window != null)
				window.MakeActive();
			return window;
		}

		/// <summary>
		/// Get windows of any type
		/// </summary>
		/// <param name="scrText">Can specify which project with this param</param>
		public IEnumerable<T> FindWindows<T>(ScrText scrText = null) where T : IParatextWindow
		{
			// The active window, if it matches, is always yielded first. The loop below skips it
			// so it is not returned twice.
			T curWindow = default(T);
			if (GlobalActiveWindow is T activeWindow)
				curWindow = activeWindow;
			if (!Equals(curWindow, null) && (scrText == null || ProjectMatches(scrText, curWindow.ScriptureText)))
				yield return curWindow;
			foreach (T paratextWindow in ParatextWindows.OfType<T>()
				.Where(pw =>
					!pw.Equals(curWindow) &&
					(scrText == null || ProjectMatches(scrText, pw.ScriptureText))))
			{
				yield return paratextWindow;
			}
		}

		/// <summary>
		/// Provides the functionality to rearrange layout of open windows (Panes) into a
		/// horizontal splitter or a vertical splitter of specified number of rows or columns
		/// </summary>
		/// <param name="rowOrColumnCount">Number of windows (Panes) across (in rows or columns)</param>
		/// <param name="orientation">
		/// Direction in which the splitter needs to be created, horizontal or vertical
		/// </param>
		public void LayoutWindows(int rowOrColumnCount, Orientation orientation)
		{
			DockWindow dw = dockPanel.DockWindows[DockState.Document];
			// Only visible panes in the document area are arranged. Floating and auto-hidden panes
			// keep their place.
			var dockPanes = dw.NestedPanes.Where(np => !np.IsHidden && np.DockState == DockState.Document).ToList();
			// Sort left to right, then top to bottom
			dockPanes.Sort((p1, p2) =>
			{
				int cmp = p1.Bounds.X - p2.Bounds.X;
				if (cmp != 0)
					return cmp;
				return p1.Bounds.Y - p2.Bounds.Y;
			});
			// Never ask for more rows or columns than there are panes. With no panes there is
			// nothing to do.
			rowOrColumnCount = Math.Min(dockPanes.Count, rowOrColumnCount);
			if (rowOrColumnCount == 0)
				return;
			PerformWhileLayoutSuspended(dockPanel, () =>
			{
				// Create a vertical or horizontal splitter containing the required number of bottom splits
				var rootPanes = new DockPane[rowOrColumnCount];
				var handledIndices = new HashSet<int>();
				int firstDockedWindow = 0;
				for (int i = 0; i < rowOrColumnCount; i++)
				{
					var windowsInRow = GetWindowsInRowOrColumn(i, rowOrColumnCount, dockPanes.Count);
					// Each row or column is anchored on its middle pane. For example, 7 panes in 3
					// columns gives sizes 3, 2, 2 and anchors at indices 1, 4 and 6.
					int dockedPaneIndex = windowsInRow / 2 + firstDockedWindow;
					// Each new split gets the share of the space that keeps the remaining parts
					// equal. With 3 parts this is 2/3 for i=1 and 1/2 for i=2.
					double proportion = (double)(rowOrColumnCount - i) / (rowOrColumnCount - i + 1);
					// The first anchor stays where it is as the root. Every later anchor is docked
					// beside or below the previous one.
					rootPanes[i] = i == 0 ?
						dockPanes[dockedPaneIndex] :
						dockPanes[dockedPaneIndex].DockTo(dw, rootPanes[i-1],
							orientation == Orientation.Row ? DockAlignment.Right : DockAlignment.Bottom,
							proportion);
					firstDockedWindow += windowsInRow;
					handledIndices.Add(dockedPaneIndex);
				}

				// Second pass: fill each row or column around its anchor, using the same sizes as
				// the first pass.
				int rowOrColumnStartIndex = 0;
				for (int i = 0; i < rowOrColumnCount; i++)
				{
					int windowsInRow = GetWindowsInRowOrColumn(i, rowOrColumnCount, dockPanes.Count);
					AddPanesToRowOrColumn(dockPanes,
						rowOrColumnStartIndex,
						rowOrColumnStartIndex + windowsInRow - 1,
						true,
						rootPanes[i],
						windowsInRow,
						handledIndices,
						orientation == Orientation.Row ? DockAlignment.Bottom : DockAlignment.Right,
						orientation);
					rowOrColumnStartIndex += windowsInRow;
				}
			});
		}

		/// <summary>
		/// Spreads any remainder over the first groups. For example, 7 windows over 3 groups gives
		/// 3, 2, 2.
		/// </summary>
		private static int GetWindowsInRowOrColumn(int rowOrColumnIndex, int numberOfRowsOrColumns, int numberOfWindows)
		{
			int baseWindowsPerColumn = numberOfWindows / numberOfRowsOrColumns;
			int extraWindows = numberOfWindows % numberOfRowsOrColumns;
			return baseWindowsPerColumn + (extraWindows > rowOrColumnIndex ? 1 : 0);
		}

		private void AddPanesToRowOrColumn(List<DockPane> dockedPanes, int startingIndex, int endingIndex,
			bool isRootPane, DockPane parentPane, int panesInParent, HashSet<int> handledIndices,
			DockAlignment alignment, Orientation orientation)
		{
			int panesInOrientation = endingIndex - startingIndex + 1;
			if (panesInOrientation <= 0)
				return;

			// Works like a binary split: dock the middle pane, then recurse on the part after it
			// and the part before it.
			int foundLocation = startingIndex + panesInOrientation / 2;
			var centerChild = dockedPanes[foundLocation];
			// Anchors were already docked in the first pass. Only a root call goes on to place the
			// panes around one.
			if (!handledIndices.Contains(foundLocation))
			{
				// This range's share of its parent. For example, 2 of 3 panes gives 0.667.
				double proportion = (double)panesInOrientation / panesInParent;
				centerChild = dockedPanes[foundLocation].DockTo(dockPanel.DockWindows[DockState.Document],
					parentPane, alignment, proportion);
				handledIndices.Add(foundLocation);
			}
			else if (!isRootPane)
			{
				// We don't need to insert the already-inserted window
				return;
			}

			AddPanesToRowOrColumn(dockedPanes, foundLocation + 1, endingIndex, false, centerChild,
				panesInOrientation, handledIndices,
				orientation == Orientation.Row ? DockAlignment.Bottom : DockAlignment.Right, orientation);

			// Equals foundLocation - startingIndex + 1, which is this pane plus the panes before
			// it.
			int panesAboveThisOne = panesInOrientation - (endingIndex - foundLocation);
			AddPanesToRowOrColumn(dockedPanes, startingIndex, foundLocation - 1, false, centerChild, panesAboveThisOne,
				handledIndices, orientation == Orientation.Row ? DockAlignment.Top : DockAlignment.Left, orientation);
		}
		#endregion

		#region Back-and-forth button stuff

		public List<VerseRef> BackButtonStack(Enum<ScrollGroup> scrollingGroup)
		{
			// Created on first use, so every scroll group always has a list to return.
			if (!backButtonStacks.TryGetValue(scrollingGroup, out var backButtonStack))
				backButtonStacks[scrollingGroup] = backButtonStack = new List<VerseRef>();
			return backButtonStack;
		}

		public List<VerseRef> ForwardButtonStack(Enum<ScrollGroup> scrollingGroup)
		{
			if (!forwardButtonStacks.TryGetValue(scrollingGroup, out var forwardButtonStack))
				forwardButtonStacks[scrollingGroup] = forwardButtonStack = new List<VerseRef>();
			return forwardButtonStack;
		}

		/// <param name="verseRef"> should be a clone of the current reference</param>
		public void AddVerseRefToHistory(VerseRef verseRef, Enum<ScrollGroup> scrollingGroup)
		{
			List<VerseRef> curBackButtonStack = BackButtonStack(scrollingGroup);
			List<VerseRef> curFwdButtonStack = ForwardButtonStack(scrollingGroup);

			// Index 0 is the current location. A move within the same book and chapter replaces it
			// instead of adding a new entry.
			if (curBackButtonStack.Count > 0)
			{
				if ((verseRef.BookNum == curBackButtonStack[0].BookNum)
					&& (verseRef.ChapterNum == curBackButtonStack[0].ChapterNum))
				{
					curBackButtonStack[0] = verseRef.Clone();
					return;
				}
				// Going to a new chapter drops the forward history.
				curFwdButtonStack.Clear();
			}

			// If the four newest entries are all in the new book, the fourth is dropped. This
			// keeps any single book from crowding out the rest of the history.
			if (curBackButtonStack.Count >= 4)
			{
				bool sameBook = true;
				for (int i = 0; i < 4; i++)
				{
					if (curBackButtonStack[i].BookNum != verseRef.BookNum)
						sameBook = false;
				}
				if (sameBook)
				{
					// Limit number of entries per book (to 4)
					curBackButtonStack.RemoveAt(3);
				}
			}

			curBackButtonStack.Insert(0, verseRef.Clone());

			// The history holds at most 20 entries. The oldest are trimmed.
			while (curBackButtonStack.Count > 20)
				curBackButtonStack.RemoveRange(20, curBackButtonStack.Count - 20);

			ReferenceHistoryChanged?.Invoke();
		}

		public void GoBackwards(Enum<ScrollGroup> scrollingGroup)
		{
			List<VerseRef> backButtonStack = BackButtonStack(scrollingGroup);
			// Going back needs the current entry plus at least one earlier entry.
			if (backButtonStack.Count < 2)
				return;
			var lastBookChapterVerse = backButtonStack[0];
			ForwardButtonStack(scrollingGroup).Insert(0, lastBookChapterVerse);
			// Read before removing index 0. After the removal this entry is the current one.
			VerseRef nextRef = backButtonStack[1];
			backButtonStack.RemoveRange(0, 1);
			ReferenceHistoryChanged?.Invoke();
			ScrollWindowGroup(nextRef, scrollingGroup);
		}

		public void GoForwards(Enum<ScrollGroup> scrollingGroup)
		{
			List<VerseRef> fwdButtonStack = ForwardButtonStack(scrollingGroup);
			if (fwdButtonStack.Count < 1)
				return;
			var lastBookChapterVerse = fwdButtonStack[0];
			BackButtonStack(scrollingGroup).Insert(0, lastBookChapterVerse);
			// The same entry that was just pushed onto the back stack, so it becomes the current
			// location.
			VerseRef nextRef = fwdButtonStack[0];
			fwdButtonStack.RemoveAt(0);
			ReferenceHistoryChanged?.Invoke();
			ScrollWindowGroup(nextRef, scrollingGroup);
		}

		#endregion

		#region Private Methods and Events

		private void DockPanel_ActiveContentChanged(object sender, EventArgs e)
		{
			// Keep track of the active window
			if (dockPanel.ActiveContent is ParatextWindow window)
				ContentActivated(window);
		}

		/// <summary>
		/// The window was activated (shown, made active or clicked in). Under Mono the dock panel tracks no focus and
		/// never changes its active content, so the window becomes the active one here, as the focus makes it on Windows.
		/// </summary>
		public void WindowActivated(ParatextWindow window)
		{
			if (window != null && dockPanel.ActiveContent != window && window.DockPanel == dockPanel)
				ContentActivated(window);
		}

		private void ContentActivated(ParatextWindow window)
		{
			if (mainWindow.IsDisposed)
				return;
			var oldPriorityActive = GlobalActiveWindow as ParatextWindow;
			GlobalActiveWindow = window;
			// Fire 'Priority' event first to allow subscribers to do things that should preempt
			// decisions that may be made by subscribers to 'Non-Priority' event
			PriorityActiveContentChanged?.Invoke(window, oldPriorityActive);
			// The priority event fires even when the same window is reactivated. The other
			// notifications fire only on a real change.
			if (window == oldPriorityActive)
				return;
			ActiveContentChanged?.Invoke(window, oldPriorityActive);
			window.FireActivated();
			oldPriorityActive?.FireDeactivate();
			// Plugins hear about a reference change only when the new window's reference differs
			// from the old one's.
			if (oldPriorityActive == null || !oldPriorityActive.Reference.Equals(window.Reference))
				PluginManager.Default?.OnReferenceChanged(window.Reference, window.ScrollingGroup);
			PluginManager.Default?.OnChildWindowSelectionChanged();
		}

		protected virtual void ParatextWindow_DockStateChanged(object sender, EventArgs e)
		{
			ParatextWindow window = (ParatextWindow)sender;
			ContentDockedStateChanged?.Invoke(window);
			// A dock change of the active window is reported as an activation with the same old
			// and new window.
			if (window == GlobalActiveWindow)
			{
				// Fire 'Priority' event first to allow subscribers to do things that should preempt
				// decisions that may be made by subscribers to 'Non-Priority' event
				PriorityActiveContentChanged?.Invoke(window, window);
				ActiveContentChanged?.Invoke(window, window);
			}
		}

		protected void ParatextWindow_SelectionChanged(object sender, EventArgs e)
		{
			ParatextWindow window = (ParatextWindow)sender;
			if (window == GlobalActiveWindow)
				PluginManager.Default?.OnChildWindowSelectionChanged();
		}

		protected virtual void AddEventHandlers(ParatextWindow window)
		{
			// Removing first makes this idempotent, so calling AddWindow again never subscribes
			// twice.
			window.DockStateChanged -= ParatextWindow_DockStateChanged;
			window.SelectionChanged -= ParatextWindow_SelectionChanged;
			window.DockStateChanged += ParatextWindow_DockStateChanged;
			window.SelectionChanged += ParatextWindow_SelectionChanged;
		}

		private static bool ProjectMatches(ScrText scr1, ScrText scr2)
		{
			// Same instance, or the same non-null Guid. Two projects with null Guids never match
			// unless they are the same object.
			return scr1 == scr2 ||
				(scr2 != null && scr1.Guid == scr2.Guid && scr2.Guid != null);
		}

		#endregion
	}
}
