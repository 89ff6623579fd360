/*
 * Manages the main window's document and tool windows: opening and finding them, moving them to a
 * reference, and saving and restoring layouts. A layout memento holds each window's own memento
 * plus the dock panel's XML, captured by GetState and replayed by SetState. Dock panel add and
 * remove events feed LayoutChanged, which keeps lastState as the current layout and undoState as
 * the one before the last change, giving one level of undo. LoadingMemento is set while a layout
 * is applied so its own window changes are not recorded. Installing resources or sending and
 * receiving can save the layout, close every window and reopen it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.ProjectComments;
using Paratext.SubsystemInterfaces;
using Paratext.WindowMenu;
using PtxUtils;
using SIL.Scripture;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext
{
	/// <summary>
	/// The windows of the main window: opens, finds, scrolls and closes them, and saves and restores their layout
	/// (<see cref="WindowCollectionMemento"/>: one memento per window plus the dock panel's layout).
	/// </summary>
	public class WindowCollection : WindowCollectionBase, IWindowCollection
	{
		private readonly MainForm mainForm;
		/// <summary>
		/// The layout after the most recent change; it becomes undoState when the next change
		/// happens.
		/// </summary>
		private WindowCollectionMemento lastState;
		/// <summary>
		/// The layout before the last change; null when there is nothing to undo.
		/// </summary>
		private WindowCollectionMemento undoState;

		/// <summary>Raised when the windows were moved to another reference</summary>
		public event EventHandler ReferenceChanged;

		public WindowCollection(MainForm mainForm, DockPanel dockPanel) : base(mainForm, dockPanel)
		{
			this.mainForm = mainForm;
			Manager = new WindowCollectionManager(Path.Combine(ScrTextCollection.SettingsDirectory, "_WindowCollections"));
			// Opening or closing any dock content records an undo point through LayoutChanged.
			dockPanel.ContentAdded += (s, e) => LayoutChanged(LayoutChangeType.OpenedTab);
			dockPanel.ContentRemoved += (s, e) => LayoutChanged(LayoutChangeType.ClosedTab);
		}

		/// <summary>The user's saved layouts</summary>
		public WindowCollectionManager Manager { get; }

		/// <summary>True while a saved layout is being opened</summary>
		public bool LoadingMemento { get; private set; }

		public LayoutChangeType LastLayoutChange { get; private set; }

		/// <summary>The open parallel passages window (null when there is none)</summary>
		public ParallelPassages.ParallelPassagesTool ParallelPassagesWindow =>
			ParatextWindows.OfType<ParallelPassages.ParallelPassagesTool>().FirstOrDefault();

		public bool CanUndoLayoutChange => undoState != null;

		#region Moving to a reference
		public override void GotoReference(VerseRef verseRef, IParatextWindow sourceWindow = null, bool allowFocus = true)
		{
			// Without a source window, the global scrolling group is moved.
			ScrollWindowGroup(verseRef, sourceWindow?.ScrollingGroup ?? GlobalScrollingGroup, allowFocus);
		}

		public override void ScrollWindowGroup(VerseRef verseRef, Enum<ScrollGroup> scrollingGroup, bool allowFocus = true, IParatextWindow sourceWindows = null)
		{
			AddVerseRefToHistory(verseRef, scrollingGroup);
			// Only windows in the group move, and the source window is skipped.
			foreach (ParatextWindow window in ParatextWindows.Where(w => w.ScrollingGroup == scrollingGroup && w != sourceWindows))
				window.Reference = verseRef;
			ReferenceChanged?.Invoke(this, EventArgs.Empty);
		}
		#endregion

		#region Opening windows
		public override void ShowWindow(IParatextWindow window, OpenAsType openAs = OpenAsType.Default)
		{
			// Anything that is not a ParatextWindow is ignored.
			if (!(window is ParatextWindow ptWindow))
				return;
			// A window not yet in the dock panel is registered first.
			if (ptWindow.DockPanel == null)
				AddWindow(ptWindow);
			// Floating, panel and auto-hide map to dock states; any other value opens as a
			// document.
			switch (openAs)
			{
				case OpenAsType.Floating:
					ptWindow.Show(dockPanel, DockState.Float);
					break;
				case OpenAsType.Panel:
					ptWindow.Show(dockPanel, DockState.DockRight);
					break;
				case OpenAsType.AutoHide:
					ptWindow.Show(dockPanel, DockState.DockRightAutoHide);
					break;
				default:
					ptWindow.Show(dockPanel, DockState.Document);
					break;
			}
			WindowActivated(ptWindow);
		}

		public override ITextWindow FindOrCreateTextWindow(ScrText scrText, VerseRef desiredStartingRef = new VerseRef(), bool forceReferenceUpdate = false, bool makeActive = true)
		{
			var window = FindWindow<TextForm>(scrText, makeActive);
			if (window == null)
				return OpenNewWindow(scrText, desiredStartingRef.IsDefault ? mainForm.Reference : desiredStartingRef) as TextForm;
			// An existing window keeps its place unless an update is forced with a real reference.
			if (forceReferenceUpdate && !desiredStartingRef.IsDefault)
				window.Reference = desiredStartingRef;
			return window;
		}

		public override IDifferencesWindow FindOrCreateDifferenceToolWindow(ScrText scrText, bool verseHistoryView)
		{
			IDifferencesWindow window = FindWindow<ToolsMenu.DifferencesToolForm>(scrText, true);
			if (window == null)
			{
				window = new ToolsMenu.DifferencesToolForm(verseHistoryView);
				AddWindow(window);
			}
			return window;
		}

		public override IParatextWindow OpenTextWindowFor(ScrText scrText, OpenWindowBehavior openBehavior, VerseRef verseRef)
		{
			return FindOrCreateTextWindow(scrText, verseRef, true);
		}

		public override ParatextWindow OpenDictionaryWindowFor(ScrText scrText, OpenWindowBehavior openBehavior, string entry)
		{
			// Returns the project's first window of any type and opens nothing, so the result can
			// be null.
			return FindWindows<ParatextWindow>(scrText).FirstOrDefault();
		}

		public override ParatextWindow OpenEnhancedResourceWindowFor(ScrText scrText, OpenWindowBehavior openBehavior, VerseRef verseRef)
		{
			return FindWindow<Marble.MarbleForm>(scrText, true) ?? OpenNewWindow(scrText, verseRef);
		}

		public override ParatextWindow OpenSLTWindowFor(ScrText scrText, OpenWindowBehavior openBehavior, VerseRef verseRef, int wordToSelect = -1)
		{
			return OpenTextWindowFor(scrText, openBehavior, verseRef) as ParatextWindow;
		}

		public override ParatextWindow OpenNewWindow(ScrText scrText, OpenAsType openAs = OpenAsType.Default, bool newlyMigrated = false)
		{
			return OpenNewWindow(scrText, mainForm.Reference, openAs);
		}

		private ParatextWindow OpenNewWindow(ScrText scrText, VerseRef verseRef, OpenAsType openAs = OpenAsType.Default)
		{
			if (scrText == null)
				return null;
			ParatextWindow window;
			// An enhanced resource opens in its own window type, loaded after construction.
			if (scrText is Marble.MarbleScrText)	// an enhanced resource opens in its own window
			{
				var marbleWindow = new Marble.MarbleForm(verseRef);
				marbleWindow.LoadBible(scrText);
				window = marbleWindow;
			}
			else
				window = new TextForm(scrText, verseRef);
			ShowWindow(window, openAs);
			return window;
		}

		/// <summary>Opens a window for each of the items</summary>
		public void OpenNewWindows(List<ItemToOpen> items, OpenAsType openAs, bool newlyMigrated)
		{
			// For a text collection every project goes into one window instead of one window each.
			if (openAs == OpenAsType.TextCollection)
			{
				OpenTextCollection(items.Select(item => item.Project).ToList());
				return;
			}
			foreach (ItemToOpen item in items)
				OpenNewWindow(item.Project, openAs, newlyMigrated);
		}

		/// <summary>Opens one text collection window showing the texts (those it can show)</summary>
		public TextCollectionForm OpenTextCollection(List<ScrText> scrTexts)
		{
			var window = new TextCollectionForm();
			window.Reference = mainForm.Reference;
			window.SetTexts(scrTexts);
			ShowWindow(window);
			return window;
		}

		public override ITextWindow OpenQuickModeWindow(ScrText scrText, VerseRef verseRef)
		{
			return FindOrCreateTextWindow(scrText, verseRef, true);
		}

		public override IListWindow FindOrCreateListWindow(bool show = true)
		{
			IListWindow window = ListWindow;
			if (window == null)
				AddWindow(window = new EditMenu.ListForm());
			if (show)
				window.Show();
			return window;
		}

		/// <summary>The notes window of the project (opened when there is none)</summary>
		public CommentListForm FindOrCreateNotesWindow(ScrText scrText, VerseRef desiredStartingRef = new VerseRef())
		{
			// A new notes window for just this project is opened only when none is found.
			CommentListForm window = FindWindow<CommentListForm>(scrText, true) ?? OpenNotesWindow(new List<ScrText> { scrText });
			if (!desiredStartingRef.IsDefault)
				window.Reference = desiredStartingRef;
			return window;
		}

		/// <summary>The inventory window of the project and check (opened when there is none), shown in front</summary>
		public Checking.InventoryForm FindOrCreateInventoryForm(ScrText scrText, Checks.ScriptureInventoryBase check)
		{
			Checking.InventoryForm window = Checking.InventoryFormRepository.Get(scrText, check);
			// The repository may return an existing window; only one not yet docked is shown,
			// otherwise it is brought forward.
			if (window.DockPanel == null)
				ShowWindow(window);
			else
				window.MakeActive();
			return window;
		}

		/// <summary>Opens a notes window listing the notes of the projects</summary>
		public CommentListForm OpenNotesWindow(List<ScrText> scrTexts)
		{
			var window = new CommentListForm(scrTexts);
			ShowWindow(window);
			return window;
		}
		#endregion

		#region Installing resources and send/receive
		public override void DoInstallResources(List<ReferencedProject> missingResources, bool reloadLayout)
		{
			// The layout is saved before closing every window and reopened afterwards; a resource
			// that cannot be installed is only traced.
			WindowCollectionMemento state = reloadLayout ? GetState(false) : null;
			if (reloadLayout)
				CloseAllWindows();
			List<InstallableResource> available = FileMenu.InstallResourcesForm.GetResources(FileMenu.InstallResourcesForm.SourceFolder);
			foreach (ReferencedProject missing in missingResources)
			{
				InstallableResource resource = available.FirstOrDefault(r => r.Name == missing.ProjectName);
				if (resource == null || !FileMenu.InstallResourcesForm.PerformDownloadResource(mainForm, resource, true))
					Trace.TraceWarning("Resource {0} of the layout is not installed", missing.ProjectName);
			}
			if (state != null)
				SetState(state, mainForm.Reference, false);
		}

		public override void DoSendReceive(IEnumerable<HexId> projectIds, bool reloadLayout)
		{
			WindowCollectionMemento state = reloadLayout ? GetState(false) : null;
			if (reloadLayout)
				CloseAllWindows();
			Repository.SendReceiveProjectsForm.PerformSendReceive(mainForm, false, true,
				new Repository.SRProjectSelectionOptions(projectIds.ToList()));
			if (state != null)
				SetState(state, mainForm.Reference, false);
		}
		#endregion

		#region Layout
		public override void UndoLayoutChange()
		{
			// The undo state is cleared before applying it, and SetState is not asked to record
			// undo, so undo cannot be repeated.
			if (undoState == null)
				return;
			WindowCollectionMemento state = undoState;
			undoState = null;
			SetState(state, mainForm.Reference, true);
		}

		/// <summary>Asks every window to save</summary>
		public void SaveAllWindows()
		{
			foreach (ParatextWindow window in ParatextWindows)
				window.Save();
		}

		/// <summary>Repaints every window</summary>
		public void InvalidateAllWindows()
		{
			foreach (ParatextWindow window in ParatextWindows)
				window.Invalidate(true);
		}

		/// <summary>False when a window refuses to close</summary>
		public bool PrepareToClose()
		{
			// All stops at the first window that refuses, so later windows are not asked.
			return ParatextWindows.All(window => window.PrepareToClose());
		}

		public void CloseAllWindows()
		{
			// A copy is iterated because closing windows changes the collection being enumerated.
			foreach (ParatextWindow window in ParatextWindows.ToList())
				window.Close();
		}

		/// <summary>The layout of the open windows</summary>
		/// <param name="includeBounds">true to keep the main window's place and size too</param>
		public WindowCollectionMemento GetState(bool includeBounds)
		{
			var memento = new WindowCollectionMemento();
			if (includeBounds)
			{
				// A maximised or minimised window saves its normal bounds so restoring gives back
				// its usual size.
				memento.Bounds = mainForm.WindowState == FormWindowState.Normal ? mainForm.Bounds : mainForm.RestoreBounds;
				memento.WindowState = mainForm.WindowState;
			}
			var windows = new List<ParatextWindow>();
			foreach (ParatextWindow window in ParatextWindows)
			{
				ParatextWindowMemento windowMemento = window.CreateMemento();
				// Windows without a memento are left out of both the memento and the active-window
				// count.
				if (windowMemento == null)
					continue;	// a window that is not to be reopened
				memento.AddWindowMementos(windowMemento);
				windows.Add(window);
			}
			memento.ParatextWindowCount = windows.Count;
			// The index counts only windows kept in the memento, and is -1 when the active window
			// is not among them.
			memento.ActiveWindowIndex = windows.IndexOf(GlobalActiveWindow as ParatextWindow);
			memento.VerseRef = mainForm.Reference;
			using (var stream = new MemoryStream())
			{
				// The dock layout is stored as UTF-8 XML text; ShowWindows reads it back.
				dockPanel.SaveAsXml(stream, Encoding.UTF8);
				memento.MementoData = Encoding.UTF8.GetString(stream.ToArray());
			}
			return memento;
		}

		public void SetState(WindowCollectionMemento memento, VerseRef verseRef, bool closeWindows)
		{
			SetState(memento, verseRef, closeWindows, false, false, null);
		}

		/// <summary>Opens the windows of the layout</summary>
		/// <param name="closeWindows">true to close the open windows first</param>
		/// <param name="restoreBounds">true to give the main window the layout's place and size</param>
		/// <param name="recordUndo">true to let the change be undone</param>
		/// <param name="done">run once the windows are open</param>
		public void SetState(WindowCollectionMemento memento, VerseRef verseRef, bool closeWindows, bool restoreBounds,
			bool recordUndo, Action done)
		{
			if (memento == null)
				return;
			// The undo point is taken before any window closes.
			WindowCollectionMemento before = recordUndo ? GetState(false) : null;
			// Set before closing or opening windows so LayoutChanged ignores the events they
			// cause.
			LoadingMemento = true;
			try
			{
				if (closeWindows)
					CloseAllWindows();
				if (restoreBounds)
				{
					mainForm.Bounds = memento.Bounds;
					mainForm.WindowState = memento.WindowState;
				}
				// A given reference wins over the one saved in the layout.
				VerseRef reference = !verseRef.IsDefault ? verseRef : memento.VerseRef;
				var windows = new List<ParatextWindow>();
				// Bounded by both lists so unequal lengths cannot index past either.
				for (int i = 0; i < memento.WindowMementoTypes.Count && i < memento.WindowMementoData.Count; i++)
				{
					ParatextWindow window = CreateWindow(memento.WindowMementoTypes[i], memento.WindowMementoData[i], reference);
					if (window != null)
						windows.Add(window);
				}
				ShowWindows(windows, memento.MementoData);
				if (memento.ActiveWindowIndex >= 0 && memento.ActiveWindowIndex < windows.Count)
					windows[memento.ActiveWindowIndex].MakeActive();
			}
			finally
			{
				LoadingMemento = false;
			}
			// After the windows are open the current layout becomes the baseline for the next
			// change; undo is kept only when recorded.
			lastState = GetState(false);
			if (before != null)
				undoState = before;
			done?.Invoke();
		}

		public Type FindAssemblyType(string assemblyQualifiedTypeName)
		{
			// A full assembly-qualified name is tried first; otherwise the part before the first
			// comma is looked up in every loaded assembly, so "Paratext.TextForm, Paratext"
			// searches for "Paratext.TextForm".
			return Type.GetType(assemblyQualifiedTypeName, false) ??
				AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(assemblyQualifiedTypeName.Split(',')[0], false))
					.FirstOrDefault(t => t != null);
		}

		/// <summary>
		/// Finds the memento type by name, deserialises the data, then creates the window type
		/// named in the memento and restores it; any failure is traced and gives null.
		/// </summary>
		private ParatextWindow CreateWindow(string mementoTypeName, string mementoData, VerseRef reference)
		{
			try
			{
				Type mementoType = FindAssemblyType(mementoTypeName);
				if (mementoType == null)
					return null;
				ParatextWindowMemento memento;
				using (var reader = new StringReader(mementoData))
					memento = (ParatextWindowMemento)Memento.CreateXmlSerializer(mementoType).Deserialize(reader);
				Type windowType = FindAssemblyType(memento.WindowType);
				if (windowType == null)
					return null;
				var window = (ParatextWindow)Activator.CreateInstance(windowType);
				window.RestoreMemento(memento, reference);
				AddWindow(window);
				return window;
			}
			catch (Exception e)
			{
				Trace.TraceError("Window of the layout not opened: {0}", e);
				return null;
			}
		}

		/// <summary>Shows the windows in the saved dock layout (each as a document when it can't be read)</summary>
		private void ShowWindows(List<ParatextWindow> windows, string layoutXml)
		{
			// Windows the layout has not yet placed.
			var toPlace = new List<ParatextWindow>(windows);
			if (!string.IsNullOrEmpty(layoutXml))
			{
				try
				{
					windows.ForEach(w => w.DockHandler.DockPanel = null);	// the dock panel reads a layout only while it holds no windows
					using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(layoutXml)))
					{
						dockPanel.LoadFromXml(stream, persistString =>
						{
							// A window is matched by its type name; removing it lets a second
							// window of the same type take the next matching entry, and an
							// unmatched entry gets null.
							ParatextWindow window = toPlace.FirstOrDefault(w => w.GetType().ToString() == persistString);
							toPlace.Remove(window);
							return window;
						});
					}
				}
				catch (Exception e)
				{
					Trace.TraceError("Saved window layout not read: {0}", e);
				}
			}
			// Windows the layout did not place, or left hidden, open as documents, so a layout
			// that cannot be read still shows every window.
			foreach (ParatextWindow window in toPlace.Where(w => w.DockState == DockState.Unknown || w.DockState == DockState.Hidden))
				window.Show(dockPanel, DockState.Document);
		}

		private void LayoutChanged(LayoutChangeType change)
		{
			// Changes made while applying a layout, or before the main window has a handle that
			// BeginInvoke needs, are not recorded.
			if (LoadingMemento || mainForm.IsDisposed || !mainForm.IsHandleCreated)
				return;
			// The layout before this change becomes the undo point.
			undoState = lastState;
			LastLayoutChange = change;
			// the layout after the change, once the window added or closed is set up and placed (as its memento needs)
			mainForm.BeginInvoke((Action)(() =>
			{
				if (mainForm.IsDisposed)
					return;
				lastState = GetState(false);
				// the window shown where the active one closed becomes active, as the dock panel makes it on Windows
				if (GlobalActiveWindow == null)
					WindowActivated(MainWindowPanes.Select(p => p.ActiveContent).OfType<ParatextWindow>().FirstOrDefault());
			}));
		}
		#endregion
	}
}
