/*
 * Records snapshots of the docking layout before a layout change and undoes the newest one by
 * rebuilding the panes from it. AddWindowLayoutChange captures a WindowStateInfo covering the
 * visible document panes, the visible floating windows and the right-side auto-hide panes, and
 * keeps at most ten. UndoLayoutChange pops the newest snapshot, checks with
 * VerifyStateContentsAvailable that every window in it can still be produced, then re-creates the
 * panes while dock layout is suspended. Each window is held through a ContentHolder, which
 * resolves to the live window or, for a window that was closing, to a new instance built from its
 * memento.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using PtxUtils;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.Base.ParatextWindows
{
	public class WindowStackManager
	{
		/// <summary>
		/// True only while UndoLayoutChange runs, and read through UndoLayoutInProcess.
		/// </summary>
		private bool undoLayoutInProcess;
		public bool CanUndoLayoutChange => windowStack.Count > 0;
		public bool UndoLayoutInProcess => undoLayoutInProcess;
		/// <summary>
		/// The kind of change recorded in the newest snapshot, or None when the stack is empty.
		/// </summary>
		public LayoutChangeType LastLayoutChange => CanUndoLayoutChange ? windowStack.Last().LayoutChange : LayoutChangeType.None;

		private readonly List<WindowStateInfo> windowStack = new List<WindowStateInfo>();
		private DockPanel dockPanel;
		private IWindowCollection windowCollection;


		public WindowStackManager(DockPanel dockPanel, IWindowCollection windowCollection)
		{
			this.dockPanel = dockPanel;
			this.windowCollection = windowCollection;
		}

		public void UndoLayoutChange()
		{
			if (windowStack.Count == 0)
				return;

			this.undoLayoutInProcess = true;
			var prevState = windowStack.Last();
			// The snapshot is removed before it is checked, so an entry that cannot be restored is
			// never tried again; on failure the whole stack is dropped as well.
			windowStack.RemoveAt(windowStack.Count - 1);

			if (!VerifyStateContentsAvailable(prevState))
			{
				Alert.ShowLater(Localizer.Str("WindowStackManager_1", "Paratext was unable to restore the previous window arrangement."), "Paratext", AlertLevel.Warning);
				windowStack.Clear();
				this.undoLayoutInProcess = false;
				return;
			}

			ParatextUtils.PerformWhileLayoutSuspended(dockPanel, () =>
			{
				// Only OpenedTab snapshots have OpenedContent, and that tab did not exist when the
				// snapshot was taken, so it is closed first.
				if (prevState.OpenedContent?.Content is {} contentWeAreRemoving)
				{
					// Close any tab that was opened as part of the layout change
					contentWeAreRemoving.DockHandler.Close();
				}

				// Restore nested panes. Build the new list here in order to keep track of the
				// DockPanes that we are creating so we know which ones are the "previous panes"
				// for new docking relationships.
				var restoredPanes = new List<DockPane>(prevState.MainWindowState.Count);
				var dockWindow = dockPanel.DockWindows[DockState.Document];
				// Panes are rebuilt in the order they were captured, so a pane's previous pane is
				// normally already in restoredPanes when it is needed.
				foreach (var npi in prevState.MainWindowState)
				{
					// Dock next to the pane that previously preceded this one. If it has not been
					// restored, use any visible pane with other content; otherwise create a new document pane.
					var firstContent = npi.Contents.First().Content;
					// Fallbacks: a restored pane holding the previous pane's content; otherwise
					// any visible document pane that has content but not this pane's first
					// content; otherwise newPane starts as a plain document pane.
					var restoredPreviousPane = restoredPanes.Find(p => p.Contents.Contains(npi.PreviousPaneContent?.Content)) ??
					                           dockWindow.VisibleNestedPanes.FirstOrDefault(p => p.Contents.Count > 0 && !p.Contents.Contains(firstContent));
					var newPane = (restoredPreviousPane != null) ?
						dockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(
							firstContent, restoredPreviousPane, npi.Alignment, npi.Proportion, true) :
						dockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(
							firstContent, DockState.Document, true);
					restoredPanes.Add(newPane);
					// Content zero created the pane; the rest are docked into it at index i so the
					// tab order matches the snapshot.
					for (int i = 1; i < npi.Contents.Count; i++)
						npi.Contents[i].Content.DockHandler.DockTo(newPane, DockStyle.Fill, i);
				}

				// Restore floating windows
				foreach (var fw in prevState.FloatingWindowsState)
				{
					// Reset for each floating window so that the previous-pane lookup below only
					// sees panes of that same window; Single throws unless exactly one pane
					// matches.
					restoredPanes = new List<DockPane>(fw.WindowPanes.Count);
					for (int i = 0; i < fw.WindowPanes.Count; i++)
					{
						var paneInfo = fw.WindowPanes[i];
						var firstContent = paneInfo.Contents.First().Content;
						DockPane newPane;
						if (i == 0)
						{
							// First content creates a new floating window
							var restoreBounds = (fw.State != FormWindowState.Normal && !fw.RestoreBounds.IsEmpty) ?
								fw.RestoreBounds : fw.Bounds;
							newPane = dockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(
								firstContent, restoreBounds, true);
							((Form)newPane.FloatWindow).WindowState = fw.State;
						}
						else
						{
							// Other content docks to the previously added pane in the same floating window
							DockPane previousPane = restoredPanes.Single(p =>
								p.Contents.Contains(paneInfo.PreviousPaneContent?.Content));
							newPane = dockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(
								firstContent, previousPane, paneInfo.Alignment, paneInfo.Proportion, true);
						}
						restoredPanes.Add(newPane);
						// Additional content for this pane gets docked to it
						for (int j = 1; j < paneInfo.Contents.Count; j++)
							paneInfo.Contents[j].Content.DockHandler.DockTo(newPane, DockStyle.Fill, j);
					}
				}

				// Restore auto-hide windows
				foreach (var w in prevState.AutoHideWindowState)
				{
					var content = w.Contents.First().Content;
					// Always the right auto-hide side, which matches the capture, since
					// WindowStateInfo only reads DockRightAutoHide panes.
					var contentPane = dockPanel.Theme.Extender.DockPaneFactory.CreateDockPane(content, DockState.DockRightAutoHide, true);
					// The portion was read from the pane's first content, so it is written back to
					// the same one.
					content.DockHandler.AutoHidePortion = w.AutoHidePortion;
					for (int j = 1; j < w.Contents.Count; j++)
						w.Contents[j].Content.DockHandler.DockTo(contentPane, DockStyle.Fill, j);
				}
			});
			this.undoLayoutInProcess = false;
		}

		public void Clear()
		{
			windowStack.Clear();
		}

		/// <summary>
		/// Must be called before the layout changes, because the snapshot reads the dock panel's
		/// current panes and creates mementos for contentThatIsClosing while it still exists.
		/// </summary>
		public void AddWindowLayoutChange(DockPanel dockPanel, IDockContent contentThatIsClosing, ParatextWindow openedWindow = null)
		{
			var movingState = new WindowStateInfo(dockPanel, contentThatIsClosing, windowCollection, openedWindow);

			// Keep stack from getting too big
			while (windowStack.Count >= 10)
				windowStack.RemoveAt(0);

			// The loop above removes the oldest entries until fewer than ten remain, so with ten
			// entries index 0 is dropped and the stack stays at ten after this add.
			windowStack.Add(movingState);
		}

		/// <summary>
		/// All-or-nothing: one missing content in any part of the snapshot rejects it; a snapshot
		/// with no OpenedContent passes that first check.
		/// </summary>
		private static bool VerifyStateContentsAvailable(WindowStateInfo state)
		{
			// Verify all content is available
			if (state.OpenedContent is {HasContent: false})
				return false;

			// Check main window
			if (state.MainWindowState.Any(npi => npi.Contents.Any(c => !c.HasContent)))
				return false;

			// Check floating windows
			var allPaneInfos = state.FloatingWindowsState.SelectMany(fwi => fwi.WindowPanes);
			if (allPaneInfos.Any(paneInfo => paneInfo.Contents.Any(npi => !npi.HasContent)))
				return false;

			// Check auto-hide windows
			return state.AutoHideWindowState.All(info => info.Contents.All(npi => npi.HasContent));
		}

		/// <summary>
		/// Holds window state with the parent pane, so that it can be recreated later
		/// </summary>
		private class WindowStateInfo
		{
			public readonly List<NestedPaneInfo> MainWindowState;
			public readonly List<FloatingWindowInfo> FloatingWindowsState;
			public readonly List<AutoHideWindowInfo> AutoHideWindowState;
			public readonly ContentHolder OpenedContent = null;
			public readonly LayoutChangeType LayoutChange;

			/// <summary>
			/// LayoutChange is OpenedTab when openedWindow is given, otherwise Close when a closing
			/// content is given, otherwise Undock.
			/// </summary>
			public WindowStateInfo(DockPanel dockPanel, IDockContent contentThatIsClosing, IWindowCollection windowCollection,
				ParatextWindow openedWindow = null)
			{
				if (openedWindow != null)
				{
					// The opened window is never the closing one, so no memento is taken for it.
					OpenedContent = new ContentHolder(openedWindow, false, windowCollection);
					LayoutChange = LayoutChangeType.OpenedTab;
				}
				else
				{
					LayoutChange = contentThatIsClosing != null ? LayoutChangeType.Close : LayoutChangeType.Undock;
				}
				MainWindowState = dockPanel.DockWindows[DockState.Document]
					.VisibleNestedPanes
					.Select(p => new NestedPaneInfo(p, contentThatIsClosing, windowCollection))
					.ToList();
				FloatingWindowsState = dockPanel.FloatWindows
					.Where(f => f.Visible)
					.Select(w => new FloatingWindowInfo(w, contentThatIsClosing, windowCollection))
					.ToList();
				AutoHideWindowState = dockPanel.DockWindows[DockState.DockRightAutoHide]
					.NestedPanes
					.Select(p => new AutoHideWindowInfo(p, contentThatIsClosing, windowCollection))
					.ToList();
			}
		}

		private sealed class AutoHideWindowInfo
		{
			public readonly List<ContentHolder> Contents;
			public readonly double AutoHidePortion;

			public AutoHideWindowInfo(DockPane pane, IDockContent contentThatIsClosing, IWindowCollection windowCollection)
			{
				// The cast requires every content of the pane to be a ParatextWindow.
				Contents = pane.Contents
					.Cast<ParatextWindow>()
					.Select(pw => new ContentHolder(pw, pw == contentThatIsClosing, windowCollection))
					.ToList();
				AutoHidePortion = pane.Contents.First().DockHandler.AutoHidePortion;
			}
		}

		private sealed class FloatingWindowInfo
		{
			public readonly List<NestedPaneInfo> WindowPanes;
			public readonly FormWindowState State;
			public readonly Rectangle Bounds;
			public readonly Rectangle RestoreBounds;

			public FloatingWindowInfo(FloatWindow window, IDockContent contentThatIsClosing, IWindowCollection windowCollection)
			{
				// Panes are stored in VisibleNestedPanes order, which the floating-window restore
				// relies on when docking each later pane to an earlier one.
				WindowPanes = window.VisibleNestedPanes
					.Select(p => new NestedPaneInfo(p, contentThatIsClosing, windowCollection))
					.ToList();
				State = window.WindowState;
				Bounds = window.Bounds;
				RestoreBounds = window.RestoreBounds;
			}
		}

		private sealed class NestedPaneInfo
		{
			public readonly ContentHolder PreviousPaneContent;
			public readonly List<ContentHolder> Contents;
			public readonly DockAlignment Alignment;
			public readonly double Proportion;

			public NestedPaneInfo(DockPane pane, IDockContent contentThatIsClosing, IWindowCollection windowCollection)
			{
				var npi = pane.NestedDockingStatus;
				// The first content of the displayed previous pane that is in this pane's dock
				// state, or null when there is no previous pane or none qualifies.
				PreviousPaneContent = npi.DisplayingPreviousPane == null ? null
					: npi.DisplayingPreviousPane.Contents
						.Cast<ParatextWindow>()
						.Select(pw => new ContentHolder(pw, pw == contentThatIsClosing, windowCollection))
						.FirstOrDefault(ch => ch.Content.DockHandler.DockState == pane.DockState);
				// Filtered to this pane's dock state, so contents of the pane that sit in another
				// state are not captured here.
				Contents = pane.Contents
					.Where(c => c.DockHandler.DockState == pane.DockState)
					.Cast<ParatextWindow>()
					.Select(pw => new ContentHolder(pw, pw == contentThatIsClosing, windowCollection))
					.ToList();
				Alignment = npi.DisplayingAlignment;
				Proportion = npi.DisplayingProportion;
			}
		}

		/// <summary>
		/// Necessary since the window can be in the process of being closed when holding its state,
		/// but we don't want to restore a closed window if the user tries to restore the layout later,
		/// since that window may have changed state later.  So we only hold weak references to the
		/// content, and get a the memento before it closes so that we can recreate it at restore time.
		/// </summary>
		private sealed class ContentHolder
		{
			private readonly uint contentID;
			private readonly WeakReference<IDockContent> content;
			private readonly ParatextWindowMemento memento;
			private IWindowCollection windowCollection;

			/// <summary>
			/// A memento is taken only for the closing window; other windows must still be live or
			/// found by ID at restore time.
			/// </summary>
			public ContentHolder(ParatextWindow window, bool windowIsClosing, IWindowCollection windowCollection)
			{
				this.content = new WeakReference<IDockContent>(window);
				this.contentID = window.ID;
				this.windowCollection = windowCollection;
				if (windowIsClosing)
					this.memento = window.CreateMemento();
			}


			/// <summary>
			/// Checks the same three sources, in the same order, that Content uses, so a true
			/// result means Content will not throw for a missing window or type.
			/// </summary>
			public bool HasContent
			{
				get
				{
					if (this.content.TryGetTarget(out var iDockContent) && !((Control)iDockContent).IsDisposed) return true;
					if (this.windowCollection.ParatextWindows.FirstOrDefault(pw => pw.ID == this.contentID) != null)
						return true;

					return this.memento != null && this.windowCollection.FindAssemblyType(this.memento.WindowType) != null;
				}
			}

			public IDockContent Content
			{
				get
				{
					// The weak reference is tried first; a collected or disposed target falls
					// through to a lookup by ID among the collection's open windows.
					if (content.TryGetTarget(out var dockContent) && !((Control)dockContent).IsDisposed)
						return dockContent;

					ParatextWindow paratextWindow = this.windowCollection.ParatextWindows.FirstOrDefault(pw => pw.ID == this.contentID);
					if (paratextWindow != null)
						return paratextWindow;

					if (this.memento == null)
						throw new InvalidOperationException("Content being restored could not be found");

					Type t = this.windowCollection.FindAssemblyType(this.memento.WindowType);
					if (t == null)
						throw new InvalidOperationException("Content type " + this.memento.WindowType + " could not be found");

					// Last resort: a new window of the memento's type, given the old ID so that
					// later lookups by ID (including from other holders) find this instance,
					// restored from the memento, added to the collection and unhidden before it is
					// docked.
					paratextWindow = (ParatextWindow)Activator.CreateInstance(t);
					paratextWindow.ID = this.contentID;
					paratextWindow.RestoreMemento(this.memento, default(SIL.Scripture.VerseRef));
					this.windowCollection.AddWindow(paratextWindow);
					paratextWindow.DockHandler.IsHidden = false;
					return paratextWindow;
				}
			}
		}

	}
}
