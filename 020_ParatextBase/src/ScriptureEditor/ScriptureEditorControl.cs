using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// The scripture editor: a chapter (or book) of a project in a USFM pane (UsfmPane) with the secondary panes
	/// its view names (footnotes, ...). Edits are written back through the IPutText it was loaded with (Save),
	/// at once when AutoSaveChanges is set.
	/// </summary>
	public partial class ScriptureEditorControl : CollapsibleMultipaneControl, IScriptureEditorControl
	{
		private ScrText scrText;
		private IGetText getText;
		private IPutText putText;
		private ScriptureView view;
		private VerseRef baseVerseRef;
		private bool byChapter;
		private bool loading;
		private ShowNotes showNotes = ShowNotes.All;
		private WriteLock writeLock;
		private readonly List<Tuple<SecondaryViewSetting, UsfmSinglePaneControl>> secondaryPanes =
			new List<Tuple<SecondaryViewSetting, UsfmSinglePaneControl>>();

		/// <summary>The reference of the main pane changed.</summary>
		public event EventHandler ReferenceChanged = delegate { };

		/// <summary>The selection of the main pane changed.</summary>
		public event EventHandler SelectionChanged = delegate { };

		public ScriptureEditorControl()
		{
			UsfmPane = new UsfmSinglePaneControl(this);
			UsfmPane.ReferenceChanged += (s, e) => ReferenceChanged(this, e);
			UsfmPane.SelectionChanged += (s, e) => SelectionChanged(this, e);
			UsfmPane.UsfmChanged += UsfmPane_UsfmChanged;
			UsfmPane.ScriptureSelectionGoto += (s, e) => Selection = e.ScriptureSelection;
			UsfmPane.FocusNotify += UsfmPane_FocusNotify;
			Disposed += (s, e) => ReleaseLock();
			SetMainPane(UsfmPane);
		}

		/// <summary>The main pane, showing the loaded text.</summary>
		public UsfmSinglePaneControl UsfmPane { get; }

		public void SetReplaceNbspWithTilde(bool replaceNbspWithTilde)
		{
			foreach (var pane in secondaryPanes.Select(p => p.Item2).Prepend(UsfmPane))
				pane.HtmlEditor.CopyPasteBehaviour?.SetReplaceNbspWithTilde(replaceNbspWithTilde);
		}

		public ScrText ScriptureText => scrText;

		/// <summary>The view of the pane that has the focus (the main pane's when none has).</summary>
		public ScriptureView FocusedPaneView =>
			(secondaryPanes.Select(p => p.Item2).FirstOrDefault(p => p.ContainsFocus) ?? UsfmPane).View;

		public ScrStylesheet ScrStylesheet => UsfmPane.ScrStylesheet;

		/// <summary>Whether a single chapter (rather than the whole book) is loaded.</summary>
		public bool ByChapter => byChapter;

		/// <summary>The text has been edited since it was loaded or saved.</summary>
		public bool Modified { get; private set; }

		/// <summary>Write each edit at once.</summary>
		public bool AutoSaveChanges { get; set; }

		/// <summary>The kinds of notes shown.</summary>
		public ShowNotes ShowNotes
		{
			get { return showNotes; }
			set { showNotes = value; }
		}

		public VerseRef Reference
		{
			get { return UsfmPane.Reference; }
			set { UsfmPane.Reference = value; }
		}

		public ScriptureSelection Selection
		{
			get { return UsfmPane.Selection; }
			set
			{
				if (value != null)
					UsfmPane.SetSelection(value.VerseRef, value.StartPosition, value.Length, true, true);
			}
		}

		public UsfmSelection UsfmSelection
		{
			get { return UsfmPane.UsfmSelection; }
			set { UsfmPane.UsfmSelection = value; }
		}

		public SelectionStyleTags SelectionStyleTags => UsfmPane.SelectionStyleTags;

		public void SetFocus()
		{
			UsfmPane.SetFocus();
		}

		/// <summary>The selected range of the main pane (null when there is none).</summary>
		public quavitra.IHTMLTxtRange GetTextRangeSelection()
		{
			return HtmlUtilities.GetSelection(UsfmPane.HtmlEditor.HtmlDocument2);
		}

		/// <summary>Writes the text of the main pane to the project.</summary>
		public void Save()
		{
			if (putText == null || !Modified)
				return;
			putText.PutText(baseVerseRef.BookNum, byChapter ? baseVerseRef.ChapterNum : 0, false,
				UsfmPane.Usfm.ToString(), writeLock);
			Modified = false;
		}

		/// <summary>
		/// Before the first edit of the loaded text the pane takes its write lock (the edit is blocked when another
		/// holds it); the lock is kept until the text is loaded again, or saved and let go when another asks for it.
		/// </summary>
		private void UsfmPane_FocusNotify(object sender, FocusNotifyEventArgs e)
		{
			if (!e.ValidateLocking || writeLock != null || scrText == null)
				return;
			writeLock = scrText.ObtainLock(baseVerseRef.BookNum, byChapter ? baseVerseRef.ChapterNum : 0, (s, args) =>
			{
				Save();
				ReleaseLock();
			}, false);
			UsfmPane.LockHeld = writeLock != null;
			e.FocusBlocked |= writeLock == null;
		}

		private void ReleaseLock()
		{
			writeLock?.Release();
			writeLock = null;
			UsfmPane.LockHeld = false;
		}

		/// <summary>
		/// Saves unsaved edits, asking first unless they are saved automatically. False when the user cancels.
		/// </summary>
		public bool PromptAndSave()
		{
			if (!Modified)
				return true;
			if (!AutoSaveChanges)
			{
				AlertResult result = Alert.Show(this,
					Localizer.Str("ScriptureEditorControl_SaveChanges", "Save the changes to the text?"),
					scrText.Name, AlertButtons.YesNoCancel);
				if (result == AlertResult.Cancel)
					return false;
				if (result == AlertResult.No)
				{
					Modified = false;
					return true;
				}
			}
			Save();
			return true;
		}

		/// <summary>
		/// Tells the user when the loaded text cannot be edited (project not editable or no permission for the
		/// book or chapter). True when it cannot.
		/// </summary>
		public bool ShowNotEditableWarningIfNeeded()
		{
			if (scrText != null && scrText.Settings.Editable &&
				scrText.Permissions.CanEdit(baseVerseRef.BookNum, byChapter ? baseVerseRef.ChapterNum : 0))
				return false;
			Alert.Show(this, Localizer.Str("ScriptureEditorControl_NotEditable", "This text cannot be edited."),
				scrText?.Name ?? "", AlertButtons.OK, AlertLevel.Warning);
			return true;
		}

		/// <summary>Whether a secondary pane of the category is shown.</summary>
		public bool IsSecondaryViewShowing(SecondaryViewCategories category)
		{
			int index = secondaryPanes.FindIndex(p => p.Item1.Category == category);
			return index >= 0 && !GetCollapsedState(index);
		}

		private void UsfmPane_UsfmChanged(object sender, EventArgs e)
		{
			if (loading)
				return;
			Modified = true;
			if (AutoSaveChanges)
				Save();
		}
	}
}
