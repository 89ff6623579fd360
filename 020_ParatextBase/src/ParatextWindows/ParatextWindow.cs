using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.Plugins;
using Paratext.Data;
using Paratext.PluginInterfaces;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using SIL.Scripture;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.Base.ParatextWindows
{
	/// <summary>
	/// A window of the main program, docked in the main window's dock panel: it shows a project (or none) at a
	/// reference, follows the other windows of its scrolling group, and saves itself into a memento for the
	/// window layout (restored from it by <see cref="RestoreMemento"/>).
	/// </summary>
	public abstract partial class ParatextWindow : DockContent, IParatextWindow
	{
		private static uint nextId = 1;

		private VerseRef reference;
		private Enum<ScrollGroup> scrollingGroup = ScrollGroup.A;

		/// <summary>The reference of the window changed</summary>
		public event EventHandler ReferenceChanged;

		/// <summary>The window was put into another scrolling group</summary>
		public event Action<ParatextWindow, Enum<ScrollGroup>> ScrollingGroupChanged;

		/// <summary>What is selected in the window changed</summary>
		public event EventHandler SelectionChanged;

		/// <summary>The window became the active window of the dock panel</summary>
		public event EventHandler WindowActivated;

		/// <summary>Another window became the active window of the dock panel</summary>
		public event EventHandler WindowDeactivated;

		protected ParatextWindow() : this(false)
		{
		}

		protected ParatextWindow(bool useDarkMode)
		{
			ID = nextId++;
			UseDarkMode = useDarkMode;
		}

		/// <summary>Identifies the window within the program's run (kept when a window is recreated from a memento)</summary>
		public uint ID { get; set; }

		/// <summary>True when the window draws with the dark colours of the theme</summary>
		public bool UseDarkMode { get; }

		/// <summary>The main window that holds this window (set when the window is added to the collection)</summary>
		public ParatextMainWindow ParentWindow { get; private set; }

		/// <summary>True once the window was loaded (its Load ran); events before that are not acted on</summary>
		public bool WasLoaded { get; private set; }

		/// <summary>True once the window finished loading its content after it was first shown</summary>
		public bool InitialLoadFinished { get; private set; }

		/// <summary>True when the main window's navigation toolbar (reference, scroll group) works for this window</summary>
		public bool NavToolbarEnabled { get; set; } = true;

		/// <summary>The icon drawn on the window's tab</summary>
		public Icon SizedIcon => Icon;

		#region Overridden by the windows
		public abstract ScrText ScriptureText { get; }

		/// <summary>The reference the window shows; setting it raises ReferenceChanged when it changes</summary>
		public virtual VerseRef Reference
		{
			get { return reference; }
			set
			{
				VerseRef oldReference = reference;
				reference = value;
				if (!oldReference.Equals(value))
					OnReferenceChanged(oldReference, value);
			}
		}

		public virtual Enum<ScrollGroup> ScrollingGroup
		{
			get { return scrollingGroup; }
			set
			{
				if (scrollingGroup == value)
					return;
				scrollingGroup = value;
				ScrollingGroupChanged?.Invoke(this, value);
				RefreshPaneCaption();
			}
		}

		/// <summary>True when the user may put the window in another scrolling group</summary>
		public virtual bool ScrollingGroupUserSelectable => true;

		/// <summary>True when the window shows the main menu</summary>
		public virtual bool ShowMenu => true;

		/// <summary>True when the window's tab shows the send/receive status icon</summary>
		public virtual bool DisplayStatusIcon => false;

		public virtual WindowCategory WindowCategory => WindowCategory.Default;

		/// <summary>Part of the main window a newly opened window of this kind takes</summary>
		public virtual double NewWindowPortion => 0.5;

		/// <summary>Name of the window type that a memento recreates</summary>
		public virtual string WindowType => GetType().FullName;

		public virtual string LocalizedName => Text;

		/// <summary>The window's name in the main window's list of open windows</summary>
		public virtual string WindowListText => Text;

		/// <summary>True when the main program gives the window the program's icon instead of its own</summary>
		public virtual bool UseDefaultIcon => true;

		/// <summary>Projects the user may choose among for this window (none when it can't change project)</summary>
		public virtual IEnumerable<ScrText> ProjectsToShowInProjectList => Enumerable.Empty<ScrText>();

		/// <summary>The window that opened this one, when it follows another window</summary>
		public virtual IParatextWindow OriginatingWindow => null;

		/// <summary>The menus of the window</summary>
		public virtual IEnumerable<MenuStrip> Menus => Controls.OfType<MenuStrip>();

		/// <summary>Projects (besides the window's own) that the window shows, kept in its memento</summary>
		protected virtual IEnumerable<ScrText> ReferencedTexts => Enumerable.Empty<ScrText>();

		/// <summary>True when the window's project menu has a command to close the project</summary>
		protected virtual bool IncludeProjectClose => false;

		/// <summary>Saves the changes of the window</summary>
		public abstract void Save();

		/// <summary>Asks the window whether it may close (saving or asking the user); false keeps it open</summary>
		public abstract bool PrepareToClose();

		/// <summary>Sets the title of the window from its project and reference</summary>
		public abstract void UpdateWindowTitle();

		/// <summary>Enables and checks the menu items as the window's state allows</summary>
		public virtual void UpdateMenuStatus()
		{
		}

		/// <summary>The window's state as plug-ins see it</summary>
		public virtual IParatextChildState CurrentState => new ParatextWindowState(this);

		/// <summary>Enables (or disables) every item of the window's menus, before its menu status is updated</summary>
		public void SetAllMenus(bool enabled)
		{
			foreach (MenuStrip menu in Menus)
				SetEnabled(menu.Items, enabled);
		}

		private static void SetEnabled(ToolStripItemCollection items, bool enabled)
		{
			foreach (ToolStripItem item in items)
			{
				item.Enabled = enabled;
				if (item is ToolStripDropDownItem dropDownItem)
					SetEnabled(dropDownItem.DropDownItems, enabled);
			}
		}

		/// <summary>Shows another project in the window</summary>
		public virtual void ChangeProject(ScrText newScrText)
		{
		}

		/// <summary>Places a newly opened window in the dock panel; false lets the collection place it</summary>
		public virtual bool SetWindowLocation(DockPanel panel, ParatextWindow lastActiveWindow)
		{
			return false;
		}

		/// <summary>The memento of the window's own state (the base memento fields are filled in by CreateMemento)</summary>
		protected abstract ParatextWindowMemento CreateMementoInternal();

		/// <summary>Loads the window's content as the memento says (after its state is set)</summary>
		protected abstract void LoadMemento(ParatextWindowMemento memento);

		/// <summary>Sets the window's state (its project, options) from a memento; throws RestoreMementoException when
		/// it can't</summary>
		protected abstract void SetState(ParatextWindowMemento memento);

		/// <summary>Starts loading the window's content when the window is loaded (before it is shown)</summary>
		protected virtual void BeginInitialLoad()
		{
		}

		/// <summary>Loads the window's content once it is first shown</summary>
		protected virtual void FinalizeInitialLoad()
		{
		}

		protected virtual void OnReferenceChanged(VerseRef oldReference, VerseRef newReference)
		{
			UpdateWindowTitle();
			ReferenceChanged?.Invoke(this, EventArgs.Empty);
		}
		#endregion

		#region Memento
		/// <summary>
		/// The memento that recreates this window: its own state with its reference, scrolling group, project,
		/// referenced projects and bounds; null for a window that is not to be reopened.
		/// </summary>
		public ParatextWindowMemento CreateMemento()
		{
			ParatextWindowMemento memento = CreateMementoInternal();
			if (memento == null)
				return null;	// the window is not to be reopened
			memento.Reference = Reference;
			memento.ScrollingGroup = ScrollingGroup;
			ScrText scrText = ScriptureText;
			if (scrText != null)
			{
				memento.ScrTextName = memento.ScrTextName ?? scrText.Name;
				memento.ScrTextId = memento.ScrTextId ?? scrText.Guid;
			}
			memento.AllReferencedProjects = ReferencedTexts.Where(t => t != null).Select(t => new ReferencedProject(t)).ToList();
			if (DockState == DockState.Float && Pane?.FloatWindow != null)
				memento.SaveLocation(Pane.FloatWindow);
			else
				memento.Bounds = Bounds;
			return memento;
		}

		/// <summary>
		/// Gives the window the state of a memento. The given reference (when not default) is shown instead of the
		/// memento's.
		/// </summary>
		public void RestoreMemento(ParatextWindowMemento memento, VerseRef verseRef)
		{
			scrollingGroup = memento.ScrollingGroup;
			reference = !verseRef.IsDefault ? verseRef : memento.ReferenceWithProjectVersification;
			SetState(memento);
			LoadMemento(memento);
			if (!memento.Bounds.IsEmpty)
				Bounds = memento.Bounds;
			UpdateWindowTitle();
		}

		/// <summary>Gives the window the main window's reference when it has none yet</summary>
		protected void EnsureReferenceSet()
		{
			if (reference.IsDefault && ParentWindow != null)
				reference = ParentWindow.Reference;
		}
		#endregion

		#region Window collection
		/// <summary>Joins the window to the main window that holds it</summary>
		public void SetupWindow(ParatextMainWindow mainWindow)
		{
			ParentWindow = mainWindow;
			EnsureReferenceSet();
		}

		public void MakeActive()
		{
			if (DockPanel != null)
			{
				Activate();
				ParentWindow?.BaseWindows?.WindowActivated(this);
			}
		}

		/// <summary>Moves the window to another dock state (tab, floating, auto-hide)</summary>
		public void ChangeDockState(DockState dockState)
		{
			DockState = dockState;
			MakeActive();
		}

		/// <summary>Redraws the caption (tab) of the window's pane</summary>
		public void RefreshPaneCaption()
		{
			Pane?.Invalidate(true);
		}

		/// <summary>What is selected in the window, to be transmitted to plug-ins (nothing unless the window says)</summary>
		public virtual IReadOnlyList<ISelection> Selections => Array.Empty<ISelection>();

		/// <summary>Raises FormClosed, so the window's cleanup on closing runs now</summary>
		public void FireClosedEvent()
		{
			OnFormClosed(new FormClosedEventArgs(CloseReason.UserClosing));
		}

		public void FireActivated()
		{
			WindowActivated?.Invoke(this, EventArgs.Empty);
		}

		internal void FireDeactivate()
		{
			WindowDeactivated?.Invoke(this, EventArgs.Empty);
		}

		protected void OnSelectionChanged()
		{
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!InitialLoadFinished)
				StartInitialLoad();
			WasLoaded = true;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (InitialLoadFinished)
				return;
			FinishInitialLoad();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (!e.Cancel && !PrepareToClose())
				e.Cancel = true;
		}
		#endregion
	}
}
