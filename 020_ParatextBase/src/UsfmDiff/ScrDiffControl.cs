using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Adaptor;
using NetLoc;
using Paratext.Base.AutoReplace;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.UsfmDiff;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Scripture;
using quavitra;

namespace Paratext.Base.UsfmDiff
{
	/// <summary>
	/// Control to show the differences between the text loaded for this control, and another version of the same text. 
	/// </summary>
	public class ScrDiffControl : UserControl, ISaveRequested, IDiffControl
	{
		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event EventHandler ReferenceChanged = (a, b) => { };
		public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu = (a, b) => { };
		public event EventHandler EditBlocked = (a, b) => { };

		private ScrText scrText;
		private IGetText getText1;
		private IPutText putText1;
		private IGetText getText2;
		private ScriptureView view;
		private VerseRef loadedRef;
		private bool byChapter;
		private bool twoPane;
		private bool doubleSpaced;
		private bool hideUnchangedPara;
		private bool showOnlyVerseText;
		private bool hideRemovedText;
		/// <summary>
		/// This is an index into CurrentDiffTokens, or -1 when there is no automatic diff position.
		/// At -1, stepping goes from the current selection in the HTML instead of from the token
		/// list.
		/// </summary>
		private int curDiffIndex = -1;
		/// <summary>
		/// This is set while NextDiff/PrevDiff run, so the reference and selection changes they
		/// cause do not reset curDiffIndex back to -1.
		/// </summary>
		private bool diffMoveInProgress;
		private bool autoSaveChanges;
		private UsfmEditorTextLoader textLoader;
		private DiffLoadableUsfmEditor diffLoadableUsfmEditor;
		/// <summary>
		/// This is cleared after the first layout caused by a Visible change. From then on, user
		/// splitter positions are left alone.
		/// </summary>
		bool _initialLayout = true;

		/// <summary>
		/// Constructor
		/// </summary>
		public ScrDiffControl()
		{
			InitializeComponent();

			// This one keeps the selection in the middle of the eye line, and doesn't scroll
			// the selection out of view
			uiUsfmPane1.HtmlEditor.PreventScrollWhenVisible = true;
			uiUsfmPane2.HtmlEditor.PreventScrollWhenVisible = true;

			// disable zooming with ctrl-plus and ctrl-minus because these scroll to the selection
			// and we don't want that behaviour in the Diff control
			uiUsfmPane1.KeyboardZoomEnabled = false;
			uiUsfmPane2.KeyboardZoomEnabled = false;

			uiUsfmPane1.CreateContextMenu += ContextMenuEditHandler_CreateContextMenu;
			uiUsfmPane2.CreateContextMenu += ContextMenuEditHandler_CreateContextMenu;

			uiUsfmPane1.ReferenceChanged += uiUsfmPane1_ReferenceChanged;
			uiUsfmPane2.ReferenceChanged += uiUsfmPane2_ReferenceChanged;

			uiUsfmPane1.SelectionChanged += uiUsfmPane1_SelectionChanged;

			// Pane 2 is never editable (Setup sets UserCanEdit to false), so the round-trip check
			// is not needed there.
			uiUsfmPane2.SkipRoundTripCheck = true;
		}

		/// <summary>
		/// Flag whether changes to this control should be auto-saved rather than prompting the user to save changes. v1.6. 3/11.
		/// </summary>
		public bool AutoSaveChanges
		{
			get
			{
				return autoSaveChanges;
			}
			set
			{
				autoSaveChanges = value;
			}
		}
		/// <summary>
		/// Flag whether changes to this control should be auto-RESET rather than prompting the user to save changes. v2.1. 2/13.
		/// </summary>
		public bool AutoDoNotSaveChanges
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Subject used as message when requesting for saving. v1.9.6.
		/// </summary>
		public string SaveRequestedMessageSubject
		{
			get
			{
				// The subject is built from the reference currently shown, so it follows
				// navigation.
				return UsfmEditorTextLoader.GetSaveRequestedMessageSubject(scrText, Reference);
			}
		}

		/// <summary>
		/// Control if the text should be spaced with two \n between the verses
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public bool DoubleSpaced
		{
			get { return doubleSpaced; }
			set
			{
				doubleSpaced = value;
				if (diffLoadableUsfmEditor != null)
					diffLoadableUsfmEditor.DoubleSpaced = doubleSpaced;
			}
		}

		/// <summary>
		/// Control if text removed from version 1 is hidden from version 2
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public bool HideRemovedText
		{
			set
			{
				hideRemovedText = value;
				if (diffLoadableUsfmEditor != null)
					diffLoadableUsfmEditor.HideRemovedText = hideRemovedText;
			}
		}

		/// <summary>
		/// Control if unchanged paras in long passages should be hidden from view
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public bool HideUnchangedPara
		{
			get { return hideUnchangedPara; }
			set
			{
				hideUnchangedPara = value;
				if (diffLoadableUsfmEditor != null)
					diffLoadableUsfmEditor.HideUnchangedPara = hideUnchangedPara;
			}
		}

		/// <summary>
		/// This proxies the Html Editor for the pane that has mouse focus or the secondary text.
		/// </summary>
		public IHtmlEditorAdaptor HtmlEditor
		{
			get
			{
				if (uiUsfmPane1.ContainsFocus)
					return uiUsfmPane1.HtmlEditor;
				return uiUsfmPane2.HtmlEditor;
			}
		}

		/// <summary>
		/// Certain operations on these controls (getting, setting zoom, etc.) is
		/// unreliable until the controls are ready.
		/// </summary>
		public bool IsReady
		{
			get
			{
				// Two-pane mode also waits for pane 2's editor. One-pane mode ignores it because
				// pane 2 stays collapsed and unloaded.
				return ((diffLoadableUsfmEditor != null) && (diffLoadableUsfmEditor.CurrentDiffTokens != null) &&
					this.uiUsfmPane1.HtmlEditor.IsReady &&
						(!twoPane || this.uiUsfmPane2.HtmlEditor.IsReady)
					);
			}
		}

		/// <summary>
		/// Gets the <see cref="ScriptureView"/> that created this
		/// </summary>
		public ScriptureView View => view;

		/// <summary>
		/// The BBCCCVVV reference shown in the control
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public VerseRef Reference
		{
			get
			{
				// Before pane 1 reports a position, the reference passed to Setup is used. A clone
				// is returned so callers cannot change loadedRef.
				if (uiUsfmPane1.Reference.IsDefault)
					return loadedRef.Clone();
				return uiUsfmPane1.Reference;
			}
			set
			{
				SetReference(value);
			}
		}

		public ScriptureSelection Selection => uiUsfmPane1.Selection;

		/// <summary>
		/// Control if the usfm markers are visible or not
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public bool ShowOnlyVerseText
		{
			get { return showOnlyVerseText; }
			set
			{
				showOnlyVerseText = value;
				if (diffLoadableUsfmEditor != null)
					diffLoadableUsfmEditor.ShowOnlyVerseText = showOnlyVerseText;
			}
		}

		/// <summary>
		/// Get and set the split position of the splitter between the two panes
		/// </summary>
		public double SplitterProportion
		{
			get { return uiSplitContainer.SplitterProportion; }
			set { uiSplitContainer.SplitterProportion = value; }
		}

		/// <summary>
		/// Get and set the zoom property of the Html Control, 1.0 being normal size
		/// </summary>
		public double Zoom
		{
			get
			{
				return uiUsfmPane1.Zoom;
			}

			set
			{
				uiUsfmPane1.Zoom = value;
				uiUsfmPane2.Zoom = value;
			}
		}

		/// <summary>
		/// Navigate to the next element that's different. 
		/// </summary>
		/// <param name="currentBookOnly">refuse to go to the next book if no diffs are found
		/// in the current book</param>
		/// <returns></returns>
		public bool NextDiff(bool currentBookOnly)
		{
			diffMoveInProgress = true;
			try
			{
				// First try the next diff inside the loaded passage. Only when there is none does
				// the search move to other chapters or books.
				if (NextDiffElement())
					return true;

				if (uiUsfmPane1.Reference.IsDefault)
					return false; // can't jump to a diff if we don't have a valid ref

				Cursor.Current = Cursors.WaitCursor;
				var vref = uiUsfmPane1.Reference.Clone();
				while (true)
				{
					// The reference before the move is kept. If the move crosses into another
					// book, the cross-book search restarts from here with a progress dialog.
					VerseRef originalRef = vref.Clone();
					if (!MovePassage(ref vref, Direction.Forward))
						return false;

					// MovePassage has stepped outside the current book. With currentBookOnly set,
					// the search stops here without going on to other books.
					if (vref.BookNum != uiUsfmPane1.Reference.BookNum)
					{
						if (currentBookOnly)
							return false;

						// The next different verse is in another book
						vref = originalRef;
						if (SequentialDiffAnotherBookWithProgress(ref vref, Direction.Forward))
							break;

						// User cancelled, or end of Bible
						return false;
					}

					if (!PassagesSame(vref))
						break;
				}
				// Showing the new reference reloads the text, so the diff tokens for the new
				// passage only exist after this point.
				ParatextBase.MainWindow.DisplayReference(null, scrText, vref, false);

				// Further set the selection to the first diff after the reference changed
				// This needs to happen later
				uiUsfmPane1.Perform(() =>
				{
					// Starting at index 0, the skip loop in NextDiffElement has nothing to skip
					// over when token 0 is Unchanged. If token 0 is itself a change, it is skipped
					// and the next change is chosen.
					curDiffIndex = 0;
					NextDiffElement();
				});

				return true;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				diffMoveInProgress = false;
			}
		}


		/// <summary>
		/// Gets the text selected in the control at a specific side
		/// </summary>
		public string GetSelectedText(PaneSide side)
		{
			// A null selection, or a side with no selection, gives an empty string rather than
			// null.
			if (side == PaneSide.Left && uiUsfmPane1.Selection != null)
				return uiUsfmPane1.Selection.SelectedText;
			if (side == PaneSide.Right && uiUsfmPane2.Selection != null)
				return uiUsfmPane2.Selection.SelectedText;

			return "";
		}

		/// <summary>
		/// Position the cursor at the beginning of the document
		/// </summary>
		public void GotoFirstDiff()
		{
			// The work is deferred until pane 1 (and pane 2 in two-pane mode) is ready, because
			// selecting needs both documents loaded.
			uiUsfmPane1.Perform(() =>
			{
				if (twoPane)
					uiUsfmPane2.Perform(GotoFirstDiffInternal);
				else
					GotoFirstDiffInternal();
			});
		}

		/// <summary>
		/// Attempt to step back in the documents to the next difference
		/// </summary>
		/// <returns>Was the step back successfull (were we able to position on the next
		/// difference)</returns>
		public bool PrevDiff()
		{
			diffMoveInProgress = true;
			try
			{
				if (PrevDiffElement())
					return true;

				if (uiUsfmPane1.Reference.IsDefault)
					return false; // can't jump to a diff if we don't have a valid ref

				Cursor.Current = Cursors.WaitCursor;
				var vref = uiUsfmPane1.Reference.Clone();
				while (true)
				{
					var originalRef = vref.Clone();
					if (!MovePassage(ref vref, Direction.Backward))
						return false;

					if (vref.BookNum != uiUsfmPane1.Reference.BookNum)
					{
						// The next different verse is in another book
						vref = originalRef;
						if (SequentialDiffAnotherBookWithProgress(ref vref, Direction.Backward))
							break;

						// User cancelled, or start of Bible
						return false;
					}

					if (!PassagesSame(vref))
						break;
				}
				ParatextBase.MainWindow.DisplayReference(null, scrText, vref, false);

				// Further set the selection to the last diff before the reference changed
				// This needs to happen later
				uiUsfmPane1.Perform(() =>
				{
					// Setting the index to Count puts it one past the last token, so
					// PrevDiffElement starts from the end of the newly loaded passage.
					curDiffIndex = diffLoadableUsfmEditor.CurrentDiffTokens.Count;
					PrevDiffElement();
				});

				return true;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				diffMoveInProgress = false;
			}
		}

		/// <summary>
		/// Prompts the user to save the text, and if they want to save the text we save the text
		/// </summary>
		public bool PromptAndSave()
		{
			// With no loader there is nothing to save, and that counts as success.
			return textLoader == null || textLoader.Save(true, false) == LockRequestResult.Success;
		}

		/// <summary>
		/// Save the text
		/// </summary>
		public void Save()
		{
			if (textLoader != null && textLoader.Modified)
				textLoader.Save(false, false);
		}

		/// <summary>
		/// Control if revealing of invisible characters is on or off
		/// </summary>
		public void SetRevealCharacters(ThreeWayState value)
		{
			if (diffLoadableUsfmEditor != null)
				diffLoadableUsfmEditor.ShowInvisibleCharacters = value;
		}

		/// <summary>
		/// Sets the current selection in the pane at the specified side.
		/// </summary>
		public void SetSelection(ScriptureSelection newSelection, PaneSide side)
		{
			// remove auto selection after changing selection
			this.curDiffIndex = -1;

			// set the selection in the Html control
			if (side == PaneSide.Left)
			{
				uiUsfmPane1.Perform(() =>
				{
					uiUsfmPane1.SetSelection(newSelection.VerseRef, newSelection.StartPosition,
												newSelection.SelectedText.Length, false, true);
				});
				return;
			}

			if (side == PaneSide.Right)
			{
				uiUsfmPane2.Perform(() =>
				{
					uiUsfmPane2.SetSelection(newSelection.VerseRef, newSelection.StartPosition,
												newSelection.SelectedText.Length, false, true);
				});
			}
		}

		/// <summary>
		/// Save the HTML content to a Utf-16 file
		/// </summary>
		/// <param name="path">Path to save the file to. File is overwritten</param>
		/// <param name="afterSave">A callback for after the file is saved</param>
		public void ExportHtml(string path, Action afterSave)
		{
			uiUsfmPane1.Perform(() =>
			{
				// The document encoding is set to UTF-16 so that any declared charset matches the
				// Encoding.Unicode writer used below.
				uiUsfmPane1.HtmlEditor.DocumentEncoding = EncodingType.Utf16;
				// An existing file is overwritten. If writing throws, the writer is not closed and
				// afterSave is not called.
				var writer = new StreamWriter(path, false, Encoding.Unicode);
				writer.WriteLine(uiUsfmPane1.HtmlEditor.GetDocumentSource());
				writer.Close();
				afterSave?.Invoke();
			});
		}

		/// <summary>
		/// Print the text in the control
		/// </summary>
		public void Print(Action finishedPrinting = null)
		{
			uiUsfmPane1.Perform(() => { uiUsfmPane1.HtmlEditor.Print(true, finishedPrinting); });
		}

		/// <summary>
		/// Setup the control for displaying the diffs.
		/// </summary>
		/// <param name="scrText">Scripture text to display</param>
		/// <param name="getText2">Retrieves the text from the older version</param>
		/// <param name="getText1">Retrieves the text for first pane and "pre" change until Save</param>
		/// <param name="putText1">Save the newly revised text to pane 1, or null if the editable control should have no ip</param>
		/// <param name="verseRef">Reference to navigate to</param>
		/// <param name="byChapter">Should the entire chapter be diffed or only the verse reference</param>
		/// <param name="twoPane">Should we have one pane or two panes of text</param>
		/// <param name="hideRemovedText">Should text that was removed in text2 but exists in text1 be shown</param>
		/// <param name="view">The view that created this control</param>
		/// <param name="isEitherPaneCurrent">>Is either the left or right pane (with multipane diffs) identified as the current context</param>
		/// <param name="firstOlderThenSecond">Which version is older. True=FirstVersionOlderThenSecond, False=SecondVersionOlderThenFirst</param>
		/// <param name="verseHistoryView">Disables navigation and adjusts GUI for verse history view</param>
		/// <param name="showInvisibleCharacters">How should invisible characters be shown</param>
		public void Setup(ScrText scrText, IGetText getText2, IGetText getText1, IPutText putText1, VerseRef verseRef,
			bool byChapter, bool twoPane, bool hideRemovedText, ScriptureView view, bool isEitherPaneCurrent,
			bool firstOlderThenSecond, bool verseHistoryView, ThreeWayState showInvisibleCharacters)
		{
			if (scrText == null)
				throw new ArgumentNullException("scrText");

			this.scrText = scrText;

			// Unhook the old secondary source before replacing it, so a repeated Setup does not
			// leave a handler on the previous text.
			if (this.getText2 != null)
				this.getText2.TextChanged -= SecondaryGetTextChangedTextChanged;

			// Wrap the gets in normalizer's, so the character normalizations are already done
			getText1 = new NormalizingGetText(getText1, scrText, view.Settings.PreserveWhitespace);
			getText2 = new ScrDiffIGetText(getText2, scrText, view.Settings.PreserveWhitespace);

			this.getText1 = getText1;
			this.getText2 = getText2;
			this.putText1 = putText1;
			this.byChapter = byChapter;
			this.twoPane = twoPane;
			this.hideRemovedText = hideRemovedText;
			this.view = view;
			loadedRef = verseRef;

			if (diffLoadableUsfmEditor != null)
				diffLoadableUsfmEditor.Dispose();

			// Pane 2 is passed only for two-pane diffs. In one-pane mode the editor draws both
			// versions in pane 1.
			diffLoadableUsfmEditor =
				new DiffLoadableUsfmEditor(scrText, view, getText2, uiUsfmPane1, twoPane ? uiUsfmPane2 : null);

			// The settings are batched between BeginUpdate and EndUpdate so the editor does not
			// reload the text once for each property.
			diffLoadableUsfmEditor.BeginUpdate();
			diffLoadableUsfmEditor.ByChapter = byChapter;
			diffLoadableUsfmEditor.HideUnchangedPara = hideUnchangedPara;
			diffLoadableUsfmEditor.ShowOnlyVerseText = showOnlyVerseText;
			diffLoadableUsfmEditor.HideRemovedText = hideRemovedText;
			diffLoadableUsfmEditor.DoubleSpaced = doubleSpaced;
			diffLoadableUsfmEditor.FirstTextOlderThenSecond = firstOlderThenSecond;
			diffLoadableUsfmEditor.ShowInvisibleCharacters = showInvisibleCharacters;
			diffLoadableUsfmEditor.EndUpdate(false);

			if (textLoader != null)
				textLoader.Dispose();
			textLoader = new UsfmEditorTextLoader(diffLoadableUsfmEditor, getText1,
				view.XsltReverse != null ? putText1 : null, scrText, true, SaveRequested, view.IsModuleSpecification);

			getText2.TextChanged += SecondaryGetTextChangedTextChanged;
			textLoader.EditBlocked += textLoader_EditBlocked;

			// The second pane is only shown for two pane diffs
			uiSplitContainer.Panel2Collapsed = !twoPane;
			// This goes through SetReference, which loads the text, so textLoader must already be
			// created at this point.
			Reference = verseRef;

			// When both sides read from the same source, a frame would be misleading, so the plain
			// white look is used.
			if (!twoPane || getText2 == getText1 || !isEitherPaneCurrent)
			{
				// Adjust display to make it clear which text the diff shows a reference to
				panel1.BackColor = Color.White;
				panel1.Padding = new Padding(0);
				panel2.Padding = new Padding(0);
			}
			else
			{
				// make it clear the diff does not navigate in two panes
				panel1.BackColor = Color.Black;
				panel1.Padding = new Padding(4);
				panel2.Padding = new Padding(4);
			}

			uiUsfmPane2.UserCanEdit = false;

			// verse history pane shouldn't check if it has focus before it updates
			if (verseHistoryView)
			{
				// This removes the control's own event delegate from pane 1. The handler attached
				// in the constructor is still attached.
				uiUsfmPane1.ReferenceChanged -= ReferenceChanged;
				uiUsfmPane1.VerseHistoryView = true;
				uiUsfmPane2.VerseHistoryView = true;
			}
		}

		#region Overrides

		private void ContextMenuEditHandler_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
		{
			// External handlers run first and can fill the menu before the edit items are inserted
			// at the top.
			this.CreateContextMenu(sender, e);

			// We do not want to insert the context menu if someone has cleared out PutText1
			if (this.putText1 == null || !(sender is UsfmSinglePaneControl curPane))
				return;

			// When the text is locked or otherwise not editable, only the externally supplied
			// items are shown.
			if (textLoader.EditableState != UsfmEditorTextLoader.UsfmEditable.Editable)
				return;

			// Undo ability
			var undoMenu =
				new ToolStripMenuItem(Localizer.Str("ScrDiffControl_1", "Undo last change"))
				{ Enabled = uiUsfmPane1.CanUndo, ShortcutKeys = Keys.Control | Keys.Z };
			// Undo and redo always act on pane 1, because only pane 1 holds edits. Pane 2's enable
			// state is taken from pane 1 for the same reason.
			undoMenu.Click += (s, ev) => PerformUndoRedo(true, curPane == uiUsfmPane1);
			e.ContextMenuStrip.Items.Insert(0, undoMenu);

			// Redo ability
			var redoMenu =
				new ToolStripMenuItem(Localizer.Str("ScrDiffControl_2", "Redo previous undo"))
				{ Enabled = uiUsfmPane1.CanRedo, ShortcutKeys = Keys.Control | Keys.Y };
			redoMenu.Click += (s, ev) => PerformUndoRedo(false, curPane == uiUsfmPane1);
			e.ContextMenuStrip.Items.Insert(1, redoMenu);

			// Undo all changes ability
			string undoAllFormat;
			if (curPane == uiUsfmPane1)
			{
				undoAllFormat = byChapter
					? Localizer.Str("ScrDiffControl_3", "Revert all changes to chapter ({0} changes)")
					: Localizer.Str("ScrDiffControl_4", "Revert all changes to book ({0} changes)");
			}
			else
			{
				undoAllFormat = byChapter
					? Localizer.Str("ScrDiffControl_5", "Restore chapter to this version ({0} changes)")
					: Localizer.Str("ScrDiffControl_6", "Restore book to this version ({0} changes)");
			}

			ToolStripMenuItem undoAllMenu =
				new ToolStripMenuItem(String.Format(undoAllFormat, NumberChanges()));
			undoAllMenu.Click += (s, ev) => this.UndoAllChanges();
			e.ContextMenuStrip.Items.Insert(2, undoAllMenu);
			if (!HasChangesToUndo())
				undoAllMenu.Enabled = false;

			// Undo one change ability
			if (!(e.HtmlEvent.SrcElement is IHTMLDOMNode domNode))
				return;
			// Go to last child and see if it contains a diff comment (right-clicks may occur outside the diff comments)
			IHTMLDOMNode lastChild = domNode.lastChild;
			// Diff markers are HTML comments of the form "diffid:<id>" that are placed as the last
			// child of the clicked element. The 7 in Substring is the length of "diffid:".
			if (lastChild == null || lastChild.nodeValue == null || !lastChild.nodeValue.ToString().StartsWith("diffid:"))
				return;
			string id = lastChild.nodeValue.ToString().Substring(7);

			int diffTokenIndex =
				diffLoadableUsfmEditor.CurrentDiffTokens.FindIndex(t => t.Id == id);
			if (diffTokenIndex == -1)
				return;
			DiffToken[] change = null;
			// A Deleted token followed directly by an Added token counts as a single replacement.
			// Both ids are reverted together.
			if (diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex].Op == DiffTokenOps.Deleted &&
				(diffTokenIndex < (diffLoadableUsfmEditor.CurrentDiffTokens.Count - 1)) &&
				(diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex + 1].Op == DiffTokenOps.Added))
			{
				// deleted immediately followed by added
				change = new[] { diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex],
					diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex + 1] };
			}
			else if (diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex].Op == DiffTokenOps.Added &&
				(diffTokenIndex > 0) &&
				(diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex - 1].Op == DiffTokenOps.Deleted))
			{
				// added immediately preceeded by deleted
				change = new[] { diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex - 1],
					diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex] };
			}

			ToolStripMenuItem undoOneMenu;
			if (change != null)
			{
				string templateName = Localizer.Str("ScrDiffControl_7",
					((curPane == uiUsfmPane1) ? "Revert changed text" : "Restore changed text"));
				undoOneMenu =
					new ToolStripMenuItem(
						Localizer.Str("ScrDiffControl_8", templateName)
						);
				undoOneMenu.Click += (s, ev) =>
					this.UndoDiffChange(new[] { change[0].Id, change[1].Id });
			}
			else
			{
				undoOneMenu =
					new ToolStripMenuItem((diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex].Op == DiffTokenOps.Added)
					? Localizer.Str("ScrDiffControl_9", "Remove added text")
					: Localizer.Str("ScrDiffControl_10", "Restore removed text")
				);
				// A lone addition or deletion reverts the whole run of same-type tokens around it,
				// not just the token that was clicked.
				undoOneMenu.Click += (s, ev) =>
					this.UndoDiffChange(this.GetAdjacentChanges(diffTokenIndex));
			}
			// This is inserted at index 2, so it appears above the "revert all" item that was
			// placed there earlier.
			e.ContextMenuStrip.Items.Insert(2, undoOneMenu);
		}

		/// <inheritdoc />
		protected override void OnLayout(LayoutEventArgs e)
		{
			// The splitter is centred only once, on the first layout caused by becoming visible,
			// when the final width is known.
			if (_initialLayout && e.AffectedProperty == "Visible")
			{
				// As long as the widths of the panels are correct on layout, there's no risk of the
				// text area expanding on the first selection, so we don't need to set the column
				// widths in Setup.
				uiSplitContainer.SafeSetSplitterDistance(uiSplitContainer.Width / 2);
				_initialLayout = false;
			}

			base.OnLayout(e);
		}

		#endregion

		#region Event Handlers

		private void SecondaryGetTextChangedTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
		{
			// The text-changed event may arrive off the UI thread. The work is marshalled back
			// because saving and reverting touch the panes.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				// Pending edits are saved (with a prompt) before reverting. The revert reloads the
				// text so the diff reflects the changed secondary text. If saving fails or is
				// cancelled, the edits are kept and no reload happens.
				if (twoPane && textLoader != null && textLoader.Save(true, false) == LockRequestResult.Success)
					textLoader.Revert();
			});
		}

		void textLoader_EditBlocked(object sender, EditBlockedEventArgs e)
		{
			EditBlocked(this, EventArgs.Empty);
		}

		private void uiUsfmPane1_ReferenceChanged(object sender, EventArgs e)
		{
			if (!this.diffMoveInProgress)
				this.curDiffIndex = -1;

			ReferenceChanged(sender, e);
		}

		private void uiUsfmPane1_SelectionChanged(object sender, EventArgs e)
		{
			if (!this.diffMoveInProgress)
				this.curDiffIndex = -1;
		}

		private void uiUsfmPane2_ReferenceChanged(object sender, EventArgs e)
		{
			if (!this.diffMoveInProgress)
				this.curDiffIndex = -1;

			// Scrolling in pane 2 moves pane 1 to match, so the two panes stay aligned on the same
			// reference.
			this.uiUsfmPane1.Reference = this.uiUsfmPane2.Reference;

			ReferenceChanged(sender, e);
		}

		#endregion

		#region Methods

		/// <summary>
		/// This ensures the verse range in the unscripted text does not go outside the positions in the scripted text,
		/// for instance in cases where the unscripted texts has fewer verses in a chapter than the correct versification
		/// Also removed verse bridges which can't be handled
		/// A common occurrence is several verses lumped together at the beginning of a chapter.
		/// Another occurrence can occur from bogus verseref reported by Note GUI
		/// </summary>
		private VerseRef CorrectVersification(VerseRef verseRef)
		{
			verseRef = verseRef.Clone();
			// For example, "3-5" becomes "3". Only the first verse of a bridge is kept, because
			// bridges cannot be navigated to.
			verseRef.ChangeVersificationWithRanges(scrText.Settings.Versification);
			verseRef.Verse = verseRef.Verse.Split('-')[0];
			return verseRef;
		}



		IHTMLDOMNode FindDiffNode(string matchingComment, IHtmlEditorAdaptor htmlEditorAdaptor)
		{
			foreach (IHTMLDOMNode node in
				((IHTMLDOMNode)htmlEditorAdaptor.HtmlDocument2.GetBody()).ForwardDOM(false))
			{
				// Node type 8 is a DOM comment node. The match is exact, so "diffid:1" does not
				// match "diffid:12".
				if (node.nodeType == 8 && node.nodeValue != null &&
					node.nodeValue.ToString() == matchingComment)
				{
					return node;
				}
			}

			return null;
		}

		IHTMLDOMNode FindNextNode()
		{
			IHTMLTxtRange sel = HtmlUtilities.GetSelection(uiUsfmPane1.HtmlEditor.HtmlDocument2);
			if (sel == null)
				return null;

			IHTMLElement newElement = sel.GetNextElement(false);
			if (newElement == null)
				return null;

			// The search starts at the element after the selection, so the diff at the caret is
			// not found again.
			foreach (IHTMLDOMNode node in ((IHTMLDOMNode)newElement).ForwardDOM(true))
			{
				if (node.nodeValue != null && node.nodeValue.ToString().StartsWith("diffid:"))
				{
					return node;
				}
			}

			return null;
		}


		IHTMLDOMNode FindPrevNode()
		{
			IHTMLTxtRange sel = HtmlUtilities.GetSelection(uiUsfmPane1.HtmlEditor.HtmlDocument2);
			if (sel == null)
				return null;

			IHTMLElement newElement = sel.GetPreviousElement(false);
			if (newElement == null)
				return null;

			foreach (IHTMLDOMNode node in ((IHTMLDOMNode)newElement).ReverseDOM(true))
			{
				if (node.nodeValue != null && node.nodeValue.ToString().StartsWith("diffid:"))
				{
					return node;
				}
			}

			return null;
		}


		/// <summary>
		/// Get identifiers for diffs next to the diff with the specified index (i.e., all
		/// adjacent added or all adjacent deleted)
		/// </summary>
		/// <param name="diffTokenIndex"></param>
		/// <returns></returns>
		string[] GetAdjacentChanges(int diffTokenIndex)
		{
			DiffTokenOps diffType = diffLoadableUsfmEditor.CurrentDiffTokens[diffTokenIndex].Op;
			List<string> adjacentChanges = new List<string>();

			//move to start of diff portion
			int i = diffTokenIndex;
			// Step back to the first token of the run, then gather the run forwards. The ids come
			// out in document order whichever token was clicked.
			while ((i > 0) && diffLoadableUsfmEditor.CurrentDiffTokens[i - 1].Op == diffType)
				i--;

			// add each token (in order) until end of string or reach common token
			while ((i < diffLoadableUsfmEditor.CurrentDiffTokens.Count) && (diffLoadableUsfmEditor.CurrentDiffTokens[i].Op == diffType))
				adjacentChanges.Add(diffLoadableUsfmEditor.CurrentDiffTokens[i++].Id);

			return adjacentChanges.ToArray();
		}

		void GotoFirstDiffInternal()
		{
			IHTMLTxtRange sel = HtmlUtilities.GetSelection(uiUsfmPane1.HtmlEditor.HtmlDocument2);
			if (sel == null)
				return;

			sel.move("character", -int.MaxValue);
			sel.collapse(true);
			sel.select();
			NextDiff(true);
		}


		/// <summary>
		/// Forward or move to a reference depending on the diffControl setups.
		/// </summary>
		/// <returns>Was the reference moved</returns>
		bool MovePassage(ref VerseRef vref, Direction direction)
		{
			if (direction == Direction.Forward)
				return byChapter ? vref.NextChapter(scrText.Settings.BooksPresentSet) : vref.NextBook(scrText.Settings.BooksPresentSet);

			return byChapter ? vref.PreviousChapter(scrText.Settings.BooksPresentSet) : vref.PreviousBook(scrText.Settings.BooksPresentSet);
		}


		bool NextDiffElement()
		{
			// With no token position, the next diff is found from the caret position in the HTML.
			if (curDiffIndex == -1)
			{
				IHTMLDOMNode idNode = FindNextNode();
				if (idNode != null)
				{
					SelectDiffNode(idNode);
					return true;
				}
				return false;
			}

			// skip over the current discrepency
			while (curDiffIndex < diffLoadableUsfmEditor.CurrentDiffTokens.Count &&
				diffLoadableUsfmEditor.CurrentDiffTokens[curDiffIndex].Op != DiffTokenOps.Unchanged)
				curDiffIndex++;

			// find next discrepency
			while (curDiffIndex < diffLoadableUsfmEditor.CurrentDiffTokens.Count)
			{
				if (diffLoadableUsfmEditor.CurrentDiffTokens[curDiffIndex].Op != DiffTokenOps.Unchanged)
				{
					SelectDiffNode(diffLoadableUsfmEditor.CurrentDiffTokens[curDiffIndex].Id);
					return true;
				}
				curDiffIndex++;
			}
			return false;
		}

		/// <summary>
		/// Identify the number of default changes, ignoring tokens
		/// </summary>
		/// <returns></returns>
		int NumberChanges()
		{
			int changes = 0;
			int i = 0;
			while (i < diffLoadableUsfmEditor.CurrentDiffTokens.Count)
			{
				// A run of adjacent Added and Deleted tokens counts as one change. For example, U
				// D A U A has two changes.
				while (i < diffLoadableUsfmEditor.CurrentDiffTokens.Count && diffLoadableUsfmEditor.CurrentDiffTokens[i].Op == DiffTokenOps.Unchanged)
					i++;
				if (i >= diffLoadableUsfmEditor.CurrentDiffTokens.Count)
					break;
				changes++;

				// skip over all adjacent added, and deleted tokens
				while (i < diffLoadableUsfmEditor.CurrentDiffTokens.Count && diffLoadableUsfmEditor.CurrentDiffTokens[i].Op != DiffTokenOps.Unchanged)
					i++;
			}

			return changes;
		}

		bool HasChangesToUndo()
		{
			if (Reference.IsDefault)
				return false;
			else
				return (string)this.uiUsfmPane1.Usfm != getText2.GetText(Reference, byChapter, uiUsfmPane1.View.Settings.DoMapping);
		}

		/// <summary>
		/// Determines whether the text at pass in reference are the same between the current version and the secondary verion
		/// </summary>
		bool PassagesSame(VerseRef vref)
		{
			string olderText = getText2.GetText(vref, byChapter, view.Settings.DoMapping);
			string currentText = getText1.GetText(vref, byChapter, view.Settings.DoMapping);

			// The cheap trimmed comparison runs first. USFM normalization only runs when the raw
			// texts differ.
			if (olderText.Trim() == currentText.Trim())
				return true;

			olderText = UsfmToken.NormalizeUsfm(scrText, vref.BookNum, olderText).Normalize();
			currentText = UsfmToken.NormalizeUsfm(scrText, vref.BookNum, currentText).Normalize();
			return olderText == currentText;
		}

		void PerformUndoRedo(bool performUndo, bool pane1Active)
		{
			// Undo and redo act on pane 1 while it has focus, so focus is moved over for the
			// action and then given back to pane 2.
			if (!pane1Active)
				uiUsfmPane1.Focus();

			if (performUndo)
				uiUsfmPane1.Undo();
			else
				uiUsfmPane1.Redo();

			if (!pane1Active)
				uiUsfmPane2.Focus();
		}

		bool PrevDiffElement()
		{
			if (curDiffIndex == -1)
			{
				IHTMLDOMNode idNode = FindPrevNode();
				if (idNode != null)
				{
					SelectDiffNode(idNode);
					return true;
				}
				return false;
			}
			// An index past the end, set by PrevDiff as Count, is clamped to Count and not
			// decremented. The decrement after this step then lands on the last token.
			if (curDiffIndex >= diffLoadableUsfmEditor.CurrentDiffTokens.Count)
				curDiffIndex = diffLoadableUsfmEditor.CurrentDiffTokens.Count;
			else
			{
				// skip back over the current discrepency
				curDiffIndex--;
				while (curDiffIndex >= 0 &&
					diffLoadableUsfmEditor.CurrentDiffTokens[curDiffIndex].Op != DiffTokenOps.Unchanged)
					curDiffIndex--;
			}

			// find previous discrepency
			curDiffIndex--;
			while (curDiffIndex >= 0)
			{
				if (diffLoadableUsfmEditor.CurrentDiffTokens[curDiffIndex].Op != DiffTokenOps.Unchanged)
				{
					SelectDiffNode(diffLoadableUsfmEditor.CurrentDiffTokens[curDiffIndex].Id);
					return true;
				}
				curDiffIndex--;
			}
			// When no earlier change exists, the index is reset so the next step falls back to
			// searching the HTML.
			curDiffIndex = -1;
			return false;
		}

		SaveRequestedServices.SaveRequestedResult SaveRequested()
		{
			return SaveRequestedServices.HandleSaveRequested(this, scrText);
		}

		static void SelectCommentNode(IHTMLDOMNode node, IHtmlEditorAdaptor editor)
		{
			// The diff comments lump (possibly) several DiffTokens together.
			// The node that is self closing is the first node of that diff comment.
			if (node == null)
				return;

			IHTMLTxtRange txtRangeSel = HtmlUtilities.GetSelection(editor.HtmlDocument2);
			if (txtRangeSel == null)
				return;

			// The walk goes backwards from the comment to the nearest text node. The caret is
			// placed at that node's end, just before the diff.
			foreach (IHTMLDOMNode newNode in node.ReverseDOM(false))
			{
				if (newNode.nodeType == 3 && newNode.nodeValue != null)
				{
					txtRangeSel.MoveRangeToTextNode(newNode);
					txtRangeSel.collapse(false);
					editor.ScrollIntoViewWithContext(txtRangeSel, 1);
					txtRangeSel.select();
					return;
				}
			}
		}


		void SelectDiffNode(IHTMLDOMNode node)
		{
			/* Selecting the points before the diff tag that was passed in. The passed in node
			 * has format <!--diffid:n--> where n is an index */
			SelectCommentNode(node, uiUsfmPane1.HtmlEditor);
			if (twoPane)
				SelectCommentNode(FindDiffNode(node.nodeValue.ToString(), uiUsfmPane2.HtmlEditor), uiUsfmPane2.HtmlEditor);

			// Leave curDiffIndex pointing at the token with that id
			string diffId = node.nodeValue.ToString().Substring(7).Trim();
			curDiffIndex = diffLoadableUsfmEditor.CurrentDiffTokens.FindIndex(tok => tok.Id == diffId);
		}

		/// <summary>
		/// Select the diff tag corresponding to the specified diff ID in both Usfm Panes.
		/// </summary>
		/// <param name="diffId"></param>
		void SelectDiffNode(string diffId)
		{
			string matchingComment = "diffid:" + diffId;
			SelectCommentNode(FindDiffNode(matchingComment, uiUsfmPane1.HtmlEditor), uiUsfmPane1.HtmlEditor);
			if (twoPane)
				SelectCommentNode(FindDiffNode(matchingComment, uiUsfmPane2.HtmlEditor), uiUsfmPane2.HtmlEditor);
			uiUsfmPane1.Focus();
		}


		bool SequentialDiffAnotherBookWithProgress(ref VerseRef vref, Direction direction)
		{
			var result = false;
			// The search works on a copy inside the lambda, because a ref parameter cannot be
			// captured. vref is only updated when a differing passage was found.
			var newRef = vref;
			ProgressUtils.ExecuteOnSameThread(
				"",
				CancelModes.CanBeCancelled,
				() => result = SequentialDiffOtherBooks(ref newRef, direction));

			if (result && !newRef.IsDefault)
				vref = newRef;

			return result;
		}

		/// <summary>
		/// Tries to go to the next verse in the stream of verses, either forward or backwards, depending
		/// on the direction variable, that is different from the corresponding verse in the other version.
		/// </summary>
		bool SequentialDiffOtherBooks(ref VerseRef vref, Direction direction)
		{
			var bookNum = vref.BookNum;
			using (var progress = Progress.Mgr.StartIndefiniteTask("Searching " + VerseRefX.LocalizedBook(vref)))
			{
				while (true)
				{
					if (progress.Cancelled)
						return false;

					// Progress is advanced twice for each step, so the indefinite bar keeps moving
					// through long runs of matching passages.
					progress.Incr();
					// Move one chapter or book, depending on the state of the byChapter variable
					if (!MovePassage(ref vref, direction))
						return false;

					if (bookNum != vref.BookNum)
					{
						bookNum = vref.BookNum;
						progress.Text = "Searching " + VerseRefX.LocalizedBook(vref);
					}

					progress.Incr();

					// If the loaded texts are the same then move again
					if (!PassagesSame(vref))
						break;
				}

				return true;
			}
		}

		/// <summary>
		/// sometimes Others may want to set the reference without scrolling into view if the calling code will do that and it would be jarring for them to scroll
		/// into view twice
		/// </summary>
		void SetReference(VerseRef reference, bool scrollIntoView = true)
		{
			if (this.scrText == null)
				return;

			VerseRef refToCorrect = this.CorrectVersification(reference);
			// If the text cannot be loaded, listeners are still told, so they can refresh their
			// state for the failed reference.
			if (!this.textLoader.EnsureLoaded(refToCorrect, this.byChapter))
			{
				// the text could not be loaded for the corrected reference, so just notify listeners
				ReferenceChanged?.Invoke(this, EventArgs.Empty);
				return;
			}

			bool verseUpdateInProgress =
				diffMoveInProgress || ParatextBase.MainWindow.VerseUpdateInProgress;

			// if a verse update is in progress, we've most likely tried to set the focus to a window that isn't visible,
			// so we know we should try to set the reference. The flaw is if some other code updates the reference
			// without having the window notify that it's doing so
			if (verseUpdateInProgress || !uiUsfmPane1.ContainsFocus)
				uiUsfmPane1.SetReference(refToCorrect, scrollIntoView);
			if (this.twoPane)
			{
				if (verseUpdateInProgress || !uiUsfmPane2.ContainsFocus)
					uiUsfmPane2.SetReference(refToCorrect, scrollIntoView);
			}
		}

		void UndoAllChanges()
		{
			if (this.Reference.IsDefault)
			{
				Alert.Show(Localizer.Str("ScrDiffControl_11", "Verse reference is invalid"), Localizer.Str("ScrDiffControl_12", "Paratext"),
					AlertButtons.OK, AlertLevel.Warning, AlertDefaultButton.Button1, false);
				return;
			}

			// Replacing pane 1's USFM with the secondary text reverts every change in the chapter
			// or book. Pane 2 is reformatted after a delay so it picks up the new diff.
			uiUsfmPane1.Usfm = this.getText2.GetText(this.Reference, this.byChapter, this.uiUsfmPane1.View.Settings.DoMapping);

			if (twoPane)
			{
				uiUsfmPane2.ReformatLater(100);
			}
		}

		void UndoDiffChange(string[] diffIds)
		{
			if (textLoader.EditableState != UsfmEditorTextLoader.UsfmEditable.Editable)
				return;

			// In an editable pane with the lock held, the DOM is edited in place so the edit takes
			// part in undo. Otherwise the USFM is rebuilt from the tokens.
			if (uiUsfmPane1.UserCanEdit && uiUsfmPane1.LockHeld)
			{
				// record each node without modifying it because part the DOM will change when each node is modified
				List<IHTMLElement> addedNodesToClear = new List<IHTMLElement>();
				// deleted nodes have comparable DiffTokens <addedText, deletedNodeForInsertBeforeBegin>
				List<KeyValuePair<string, IHTMLElement>> deletedTextToAdd =
					new List<KeyValuePair<string, IHTMLElement>>();
				foreach (IHTMLDOMNode node in
					((IHTMLDOMNode)uiUsfmPane1.HtmlEditor.HtmlDocument2.GetBody()).ForwardDOM(true))
				{
					if ((node.nodeType == 8) && (node.nodeValue != null) &&
						node.nodeValue.ToString().StartsWith("diffid:") &&
						(Array.IndexOf(diffIds, node.nodeValue.ToString().Substring(7)) != -1))
					{
						// check if diff tag spans the added tag
						if (((IHTMLElement)node.parentNode).className == "diffadd")
						{
							// This is an added node, just clear it below
							addedNodesToClear.Add((IHTMLElement)node.parentNode);
						}
						else
						{
							// search for diff token among current diff tokens
							string deletedText = null;
							foreach (DiffToken diffToken in diffLoadableUsfmEditor.CurrentDiffTokens)
							{
								if (diffToken.Id == node.nodeValue.ToString().Substring(7))
								{
									// Deleted text is inserted just before its marker comment,
									// which puts it back where it was removed.
									deletedText = diffToken.ToUsfm(false, true);
									break;
								}
							}
							if (deletedText != null)
								deletedTextToAdd.Add(
									new KeyValuePair<string, IHTMLElement>(deletedText, (IHTMLElement)node));
						}
					}
				}
				// Nodes are changed only after the walk has finished, because changing them during
				// the walk would upset the traversal.
				foreach (IHTMLElement nodeToClear in addedNodesToClear)
				{
					nodeToClear.innerTextLegacy = "";
				}
				foreach (KeyValuePair<string, IHTMLElement> searchNode in deletedTextToAdd)
				{
					// this mode parameter does not have a GUI representation, buy its value is "beforeBegin"
					searchNode.Value.insertAdjacentHTML("beforeBegin", searchNode.Key.EscapeHtml(false));
				}

				bool hasFocus = uiUsfmPane1.ContainsFocus;
				// give the first pane focus while it is reformatted
				if (!hasFocus)
				{
					uiUsfmPane1.SetFocus();
				}

				uiUsfmPane1.Reformat();

				// return focus if needed
				if (!hasFocus)
				{
					// if there are no changes remaining, no diff comments will be stored
					// In that case we want to have the focus set to the usfmpane2 (to avoid crash in next section)
					if (NumberChanges() == 0)
						uiUsfmPane2.Reformat();
					uiUsfmPane2.SetFocus();
				}
			}
			else
			{
				StringBuilder newUsfm = new StringBuilder();
				foreach (DiffToken diffToken in diffLoadableUsfmEditor.CurrentDiffTokens)
				{
					if (Array.IndexOf(diffIds, diffToken.Id) != -1)
					{
						if (diffToken.Op == DiffTokenOps.Deleted)
						{
							// Restored deleted text is padded with spaces so it does not run into
							// the neighbouring tokens. Added tokens in the list are dropped, and
							// all other Deleted tokens stay deleted.
							newUsfm.Append(" " + diffToken.ToUsfm(false, true) + " ");
						}
					}
					else
					{
						if (diffToken.Op != DiffTokenOps.Deleted)
							newUsfm.Append(diffToken.ToUsfm(false, true));
					}
				}

				uiUsfmPane1.Usfm = newUsfm.ToString();
				if (twoPane)
				{
					uiUsfmPane2.ReformatLater(100);
				}
			}
		}

		#endregion


		#region Disposable stuff

		/// <summary>
		/// Clean up any resources being used. 
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (textLoader != null)
			{
				textLoader.Dispose();
				textLoader = null;
			}

			// Unhook from the secondary text so it no longer refers to this disposed control.
			if (this.getText2 != null)
				this.getText2.TextChanged -= SecondaryGetTextChangedTextChanged;

			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.uiSplitContainer = new ProportionSplitContainer();
			this.uiUsfmPane1 = new Paratext.Base.UsfmDiff.ScrDiffUsfmSinglePaneControl();
			this.uiUsfmPane2 = new Paratext.Base.UsfmDiff.ScrDiffUsfmSinglePaneControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.uiSplitContainer.Panel1.SuspendLayout();
			this.uiSplitContainer.Panel2.SuspendLayout();
			this.uiSplitContainer.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiSplitContainer
			// 
			this.uiSplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.uiSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.uiSplitContainer.Margin = new System.Windows.Forms.Padding(2);
			this.uiSplitContainer.Name = "uiSplitContainer";
			// 
			// uiSplitContainer.Panel1
			// 
			this.uiSplitContainer.Panel1.Controls.Add(this.panel1);
			// 
			// uiSplitContainer.Panel2
			// 
			this.uiSplitContainer.Panel2.Controls.Add(this.panel2);
			this.uiSplitContainer.Panel2Collapsed = true;
			this.uiSplitContainer.Size = new System.Drawing.Size(457, 353);
			this.uiSplitContainer.SplitterDistance = 227;
			this.uiSplitContainer.SplitterWidth = 3;
			this.uiSplitContainer.TabIndex = 2;
			// 
			// uiUsfmPane1
			// 
			this.uiUsfmPane1.BackColor = System.Drawing.Color.White;
			this.uiUsfmPane1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiUsfmPane1.Location = new System.Drawing.Point(4, 4);
			this.uiUsfmPane1.Margin = new System.Windows.Forms.Padding(2);
			this.uiUsfmPane1.Name = "uiUsfmPane1";
			this.uiUsfmPane1.Reference = new SIL.Scripture.VerseRef();
			this.uiUsfmPane1.Size = new System.Drawing.Size(445, 341);
			this.uiUsfmPane1.TabIndex = 0;
			// 
			// uiUsfmPane2
			// 
			this.uiUsfmPane2.BackColor = System.Drawing.Color.White;
			this.uiUsfmPane2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiUsfmPane2.Location = new System.Drawing.Point(4, 4);
			this.uiUsfmPane2.Margin = new System.Windows.Forms.Padding(2);
			this.uiUsfmPane2.Name = "uiUsfmPane2";
			this.uiUsfmPane2.Reference = new SIL.Scripture.VerseRef();
			this.uiUsfmPane2.Size = new System.Drawing.Size(215, 341);
			this.uiUsfmPane2.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.Controls.Add(this.uiUsfmPane1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Padding = new System.Windows.Forms.Padding(4);
			this.panel1.Size = new System.Drawing.Size(453, 349);
			this.panel1.TabIndex = 1;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.White;
			this.panel2.Controls.Add(this.uiUsfmPane2);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Padding = new System.Windows.Forms.Padding(4);
			this.panel2.Size = new System.Drawing.Size(223, 349);
			this.panel2.TabIndex = 1;
			// 
			// ScrDiffControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uiSplitContainer);
			this.Name = "ScrDiffControl";
			this.Size = new System.Drawing.Size(457, 353);
			this.uiSplitContainer.Panel1.ResumeLayout(false);
			this.uiSplitContainer.Panel2.ResumeLayout(false);
			this.uiSplitContainer.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components;
		ProportionSplitContainer uiSplitContainer;
		ScrDiffUsfmSinglePaneControl uiUsfmPane1;
		ScrDiffUsfmSinglePaneControl uiUsfmPane2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
	}
}
