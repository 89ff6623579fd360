/*
 * Shows one project's text in a scripture editor and keeps the loaded text in step with the
 * window's reference. Setting Reference loads a new chapter or book only when loadedRef no longer
 * covers it, and the editor first offers to save edits. A write-lock listener reloads the shown
 * text when a change made elsewhere leaves the stored text different. A memento saves and restores
 * the project, view name and by-chapter flag, and clears loadedRef so the next Reference set
 * reloads. Most menu handlers save pending edits first, then open a window for the project through
 * IParatextAccess, and UpdateMenuStatus enables items from the project's settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Archiving.Audio;
using Paratext.Base.Archiving;
using Paratext.Base.CommonForms;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Plugins;
using Paratext.Base.ScriptureEditor;
using Paratext.Checking;
using Paratext.Checking.Checks;
using Paratext.Checking.Reference;
using Paratext.Data;
using Paratext.Data.Interlinear;
using Paratext.EditMenu;
using Paratext.InternalShared.ProjectComments;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.SubsystemInterfaces;
using Paratext.ToolsMenu;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext
{
	/// <summary>
	/// The text window: a project's text (a chapter, or the whole book) in the scripture editor, edited and saved
	/// there. Moving to another chapter or book loads that one (unsaved edits are saved or dropped as the user says).
	/// Its menus open the windows and jobs that act on its project or at its verse.
	/// </summary>
	public partial class TextForm : ParatextWindowWithMenus, ITextWindow, IUpdateMenus
	{
		/// <summary>
		/// The project shown. It is null until the constructor or a memento sets it, and while it
		/// is null nothing loads and every menu is disabled.
		/// </summary>
		private ScrText scrText;
		/// <summary>Whether the view can be chosen for the book of the project: module specification views only for books
		/// with an associated Bible module, the study Bible additions view only for a study Bible additions project</summary>
		public static bool IsViewSelectable(ScrText scrText, ScriptureView view, int bookNum)
		{
			// For module specification views the module association alone decides, so the study
			// Bible test below never applies to them.
			if (view.IsModuleSpecification)
				return scrText.Settings.BibleModuleAssociations.GetAssociatedModule(bookNum) != null;
			// Any other view is selectable unless it is the study Bible additions view and the
			// project is not a study Bible additions project.
			return !view.IsStudyBibleAdditions() || scrText.Settings.IsStudyBibleAdditions;
		}

		/// <summary>A checkable item for each notes project: checked when its notes are shown in the text; clicking
		/// shows or hides them</summary>
		public static ToolStripItem[] GetNoteProjectMenuItems(ScrText scrText)
		{
			// Searches every project, not only this one, and keeps those whose type is a notes
			// type; each item's initial check reflects whether that project's notes are shown in
			// scrText.
			return ScrTextCollection.ScrTexts(IncludeProjects.All)
				.Where(scr => scr.Settings.TranslationInfo.Type.IsNoteType())
				.Select(noteScrText => (ToolStripItem)new ToolStripMenuItem(noteScrText.Name, null, (s, e) =>
					{
						var item = (ToolStripMenuItem)s;
						// The click handler flips the check itself and then passes the new state
						// on, so the check mark and the display setting stay matched.
						item.Checked = !item.Checked;
						ConsultantNotesAnnotationSource.SetDisplayStatusFor(scrText, noteScrText, item.Checked);
					})
					{ Checked = ConsultantNotesAnnotationSource.AreAnnotationsDisplayedFor(scrText, noteScrText) })
				.ToArray();
		}

		/// <summary>
		/// The view used for loading. It stays null until the first load picks the project's
		/// default view for the reference, unless a memento names a view.
		/// </summary>
		private ScriptureView view;
		/// <summary>
		/// When true, one chapter is loaded at a time; when false, the whole book is loaded. This
		/// decides which reference changes need a reload.
		/// </summary>
		private bool byChapter = true;
		/// <summary>
		/// The reference last loaded into the editor. A default value means nothing is loaded, so
		/// the next Reference set always loads and no save prompt is shown.
		/// </summary>
		private VerseRef loadedRef;

		public TextForm()
		{
			InitializeComponent();
			AddChecklistItems();
			ParatextLocalizer.Ctrl(this);
			// Makes the window's reference follow the cursor. It sets base.Reference directly, so
			// moving within the loaded text never goes through the reloading setter.
			Editor.ReferenceChanged += (s, e) => base.Reference = Editor.Reference;
			Editor.AutoSaveChanges = Properties.Settings.Default.TextForm_AutoSaveChanges;
			// Lets text changed by other writers be reloaded here (see ChangeListener).
			WriteLockManager.Default.AddFormChangeListener(this, ChangeListener);
		}

		public TextForm(ScrText scrText, VerseRef verseRef) : this()
		{
			this.scrText = scrText;
			// Goes through the overridden setter, so this is where the text is first loaded.
			Reference = verseRef;
		}

		/// <summary>The editor showing the text</summary>
		public ScriptureEditorControl Editor { get; private set; }

		public IScriptureEditorControl EditorControl => Editor;

		public override ScrText ScriptureText => scrText;

		public override VerseRef Reference
		{
			get { return base.Reference; }
			set
			{
				// The base reference is stored even when nothing can be loaded yet, for example
				// before a project is set.
				base.Reference = value;
				if (scrText == null || value.IsDefault)
					return;
				// Reloads only when the reference leaves the loaded text. For example, with GEN 3
				// loaded by chapter, GEN 3:5 only moves the cursor while GEN 4:1 reloads; in book
				// mode GEN 4:1 also only moves it.
				if (loadedRef.IsDefault || loadedRef.BookNum != value.BookNum || byChapter && loadedRef.ChapterNum != value.ChapterNum)
					LoadText(value);
				Editor.Reference = value;
			}
		}

		protected override MenuType MenuType => MenuType.ScrText;

		/// <summary>
		/// Shows the project's text again when a change elsewhere (Send/Receive receiving, a restore, another window)
		/// made the text on disk differ from the text shown, so that no later save writes the old text back. The
		/// editor's own saves leave the two alike; unsaved edits give way only to a change of the whole project.
		/// </summary>
		private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
		{
			// The work is deferred to the UI thread, and by then the form may have been disposed,
			// which the first test checks.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				// Nothing is done if nothing is loaded, if the write does not overlap the loaded
				// text's scope (chapter 0 when the whole book is loaded), or if the editor has
				// unsaved edits and the write covers less than the whole project.
				if (IsDisposed || scrText == null || loadedRef.IsDefault ||
					!writeScope.Overlaps(WriteScope.ProjectText(scrText, loadedRef.BookNum, byChapter ? loadedRef.ChapterNum : 0)) ||
					Editor.Modified && !writeScope.ContainsEntireProject())
					return;
				// After the editor's own save the stored text equals the editor's USFM, so no
				// reload happens in that case.
				if (scrText.GetText(loadedRef, byChapter, false) == Editor.UsfmPane.Usfm.ToString())
					return;
				// Reloads through the editor rather than LoadText, so no save prompt is shown and
				// the stored text replaces what was shown; loadedRef stays the same because the
				// same text is reloaded.
				Editor.LoadText(scrText, scrText, scrText, view, Reference, byChapter);
				Editor.Reference = Reference;
			});
		}

		private void LoadText(VerseRef verseRef)
		{
			// When text is already loaded, the editor's prompt may save or drop edits; if it
			// returns false, the old text stays and loadedRef keeps its value.
			if (!loadedRef.IsDefault && !Editor.PromptAndSave())
				return;
			// The view picked on the first load is kept for later loads and for the memento.
			view = view ?? ScriptureViewSource.Instance.GetDefaultScriptureView(scrText, verseRef);
			Editor.LoadText(scrText, scrText, scrText, view, verseRef, byChapter);
			// Set only after a load, so the test in Reference compares against what the editor
			// actually shows.
			loadedRef = verseRef;
			UpdateWindowTitle();
		}

		public override void Save()
		{
			if (Editor.Modified)
				Editor.Save();
		}

		/// <summary>
		/// The result of the save prompt tells whether closing may go ahead.
		/// </summary>
		public override bool PrepareToClose() => Editor.PromptAndSave();

		public override void UpdateWindowTitle()
		{
			Text = scrText == null ? Localizer.Str("Text") : scrText.Name;
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			// Only the view name and mode are stored here; the project and reference come from the
			// base memento.
			return new TextFormMemento { ViewName = view?.Name, ByChapter = byChapter };
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
			var textMemento = (TextFormMemento)memento;
			// If the project is no longer found, scrText stays null, so Reference loads nothing
			// and UpdateMenuStatus disables every menu.
			scrText = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName);
			byChapter = textMemento.ByChapter;
			// With no saved view name, view keeps its value, and a null view is replaced by the
			// default on the first load.
			if (!string.IsNullOrEmpty(textMemento.ViewName))
				view = ScriptureViewSource.Instance.GetViewByName(textMemento.ViewName);
			// Clears the loaded reference so that LoadMemento's Reference set always loads,
			// without prompting.
			loadedRef = new VerseRef();
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			// RestoreMemento has set the reference (without loading), so the text is loaded here
			Reference = base.Reference;
		}

		#region Menus
		/// <summary>
		/// Looked up again on each use.
		/// </summary>
		private static IParatextAccess Access => DependencyLookup.Get<IParatextAccess>();

		/// <summary>The window the dialogs opened from the menus belong to</summary>
		private Form OwnerForm => (TopLevelControl as Form) ?? this;

		/// <summary>Saves the edits shown, then shows the window modally and disposes of it</summary>
		private void ShowModal(IModalWindow window)
		{
			// Pending edits are saved first, so the dialog works on the text as shown.
			Save();
			using (window)
				window.ShowModalWindow(OwnerForm);
		}

		private void ShowNonModal(INonModalWindow window)
		{
			// Unlike ShowModal, this does not dispose the window; it stays open, owned by
			// OwnerForm, after this method returns.
			Save();
			((Form)window).Show(OwnerForm);
		}

		/// <summary>The checklists, with the titles their window gives them</summary>
		private void AddChecklistItems()
		{
			// Each lambda captures its own loop variable, so every item opens its own checklist
			// type for the scrText current at click time.
			foreach (ChecklistType type in new[] { ChecklistType.BookTitles, ChecklistType.SectionHeadings, ChecklistType.VerseText,
				ChecklistType.Footnotes, ChecklistType.CrossReferences, ChecklistType.Markers, ChecklistType.RelativelyLongVerses,
				ChecklistType.RelativelyShortVerses, ChecklistType.LongSentences, ChecklistType.LongParagraphs,
				ChecklistType.QuotationMarks, ChecklistType.Punctuation, ChecklistType.WordOrPhrase })
			{
				string title = Checklists.ChecklistsTool.TitleOf(type);
				checklistsToolStripMenuItem.DropDownItems.Add(new ToolStripMenuItem(title, null,
					(s, e) => ShowNonModal(Access.CreateChecklistWindow(scrText, type))) { Name = "checklist" + type + "ToolStripMenuItem" });
			}
		}

		/// <summary>The \toc markers whose book names differ from the project's book names in some book</summary>
		private List<InconsistentBookNameTypes> InconsistentTocMarkers()
		{
			// Keeps every value except None for which at least one selected book has a conflicting
			// \toc name from that value's source; a single conflicting book is enough.
			return Enum.GetValues(typeof(InconsistentBookNameTypes)).Cast<InconsistentBookNameTypes>()
				.Where(type => type != InconsistentBookNameTypes.None && scrText.Settings.BooksPresentSet.SelectedBookNumbers.Any(bookNum =>
					scrText.BookNames.GetConflictingTocBookName(bookNum, SyncTocMarkersForm.GetSourceFromInconsistencyType(type)) != null))
				.ToList();
		}

		/// <summary>The project the converter writes into: the project's sister, named with a "2" after it</summary>
		private ScrText ConverterTarget => ScrTextCollection.Find(scrText.Name + "2", false, false);

		public override void UpdateMenuStatus()
		{
			base.UpdateMenuStatus();
			// With no project, all menus are disabled and the rest is skipped, since every later
			// test reads scrText.
			if (scrText == null)
			{
				SetAllMenus(false);
				return;
			}
			// A resource project counts as not editable even if its settings allow editing.
			bool editable = scrText.Settings.Editable && !scrText.IsResourceProject;
			bool studyBibleAdditions = scrText.Settings.IsStudyBibleAdditions;
			foreach (ToolStripItem item in new ToolStripItem[] { createBooksToolStripMenuItem, importBooksToolStripMenuItem,
				deleteBooksToolStripMenuItem, insertCrossReferencesToolStripMenuItem, insertOriginReferencesToolStripMenuItem,
				scriptureReferenceConflictsToolStripMenuItem, progressPlanToolStripMenuItem, canonsToolStripMenuItem, numberSettingsToolStripMenuItem,
				markPointInHistoryToolStripMenuItem })
				item.Enabled = editable;
			// a protected text's contents are not copied out of it (backed up, exported or copied)
			foreach (ToolStripItem item in new ToolStripItem[] { backupToolStripMenuItem, exportUsxToolStripMenuItem, exportRtfToolStripMenuItem,
				exportHtmlToolStripMenuItem, wrapInScriptureBurritoToolStripMenuItem, createTextBundleToolStripMenuItem, copyBooksToolStripMenuItem })
				item.Enabled = !scrText.IsProtectedText;
			// Users and audio publishing are unavailable only for resources, not for read-only
			// projects.
			projectUsersToolStripMenuItem.Enabled = publishAudioToolStripMenuItem.Enabled = !scrText.IsResourceProject;
			createStudyBibleToolStripMenuItem.Enabled = editable && !studyBibleAdditions;
			updateStudyBibleToolStripMenuItem.Enabled = mergeStudyBibleToolStripMenuItem.Enabled = studyBibleAdditions;
			// Disabled while a live session already exists for this project.
			startLiveSessionToolStripMenuItem.Enabled = editable && !Access.PTLiveSessionManagerExists(scrText);
			// The converter needs a matching project, for example "ABC2" for "ABC"; without one
			// the item is disabled.
			converterToolStripMenuItem.Enabled = editable && ConverterTarget != null;
			// Uses the current reference's book, so the item's state changes as the user
			// navigates.
			moduleSpecificationCheckToolStripMenuItem.Enabled = scrText.Settings.BibleModuleAssociations.GetAssociatedModule(Reference.BookNum) != null;
			// the custom tools the projects folder's cms folder lists now
			customToolsToolStripMenuItem.DropDownItems.Clear();
			// The tool list is rebuilt from the CMS directory on every refresh, so tools added or
			// removed there show up next time; spaces are removed from item names.
			foreach (CMSItem tool in CMSItem.ReadAll(ScrTextCollection.CMSDirectory))
				customToolsToolStripMenuItem.DropDownItems.Add(new ToolStripMenuItem(tool.CheckName, null, (s, e) => RunCustomTool(tool))
					{ Name = "customTool" + tool.CheckName.Replace(" ", "") + "ToolStripMenuItem" });
			// The submenu is hidden when no tools are found.
			customToolsToolStripMenuItem.Visible = customToolsToolStripMenuItem.DropDownItems.Count > 0;
		}

		/// <summary>Runs the custom tool on all the project's books, after asking for the values of the parameters it
		/// names; its results go where the tool says (the list window, or the file it writes opened)</summary>
		private void RunCustomTool(CMSItem tool)
		{
			Save();
			var values = new List<string>();
			// Exactly two captions are walked, so values always ends up with two entries: null for
			// an unused parameter (empty caption), otherwise the text the user entered.
			foreach (string caption in new[] { tool.Parameter1Caption, tool.Parameter2Caption })
			{
				string value = caption == "" ? null : InputBoxForm.Show(OwnerForm, caption, tool.CheckName, "");
				// A cancelled input box for a used parameter stops the run before anything
				// executes.
				if (caption != "" && value == null)
					return;
				values.Add(value);
			}
			// The project is passed as the output target only when the tool writes into the
			// project.
			new CMSRunner(tool).Run(null, values[0], values[1], scrText, tool.OutputToProject ? scrText : null, this, null);
		}

		private void findToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			// Opens a normal find with an empty search string at the current reference.
			using (var findReplaceForm = FindReplaceForm.CreateStandardFindReplaceForm((int)FindType.Normal, scrText, Reference, "", this))
				findReplaceForm.ShowDialog(OwnerForm);
		}

		private void projectPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			MainForm.Current.ShowProjectProperties(scrText);
		}

		private void projectUsersToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateProjectUsersWindow(scrText));

		private void canonsToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateCanonsWindow(scrText));

		private void numberSettingsToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateNumberSettingsWindow(scrText));

		private void showBooksToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateShowBooksWindow(scrText));

		private void createBooksToolStripMenuItem_Click(object sender, EventArgs e) =>
			ShowModal(Access.CreateCreateBooksWindow(scrText, Reference.BookNum));

		private void copyBooksToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateCopyBooksWindow(scrText));

		private void importBooksToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateImportBooksWindow(scrText));

		private void deleteBooksToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateDeleteBooksWindow(scrText));

		private void backupToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateBackupProjectWindow(scrText));

		private void exportUsxToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateExportUsxWindow(scrText));

		private void exportRtfToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateRtfExportWindow(scrText, Reference));

		private void exportHtmlToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			using (var form = new ExportHtmlForm(scrText, view, Reference))
				form.ShowDialog(OwnerForm);
		}

		private void wrapInScriptureBurritoToolStripMenuItem_Click(object sender, EventArgs e) =>
			ShowModal(Access.CreateWrapProjectInScriptureBurritoWindow(scrText));

		private void createTextBundleToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateTextBundleWindow(scrText));

		/// <summary>The DBL publishing wizard for the project's audio recordings (an audio entry linked to its text entry)</summary>
		private void publishAudioToolStripMenuItem_Click(object sender, EventArgs e) =>
			ShowNonModal(new PublishWizardForm(scrText, DBLUser.Create, AudioEditMetadataControl.CreateMetadataControl,
				AudioDetailsControl.CreateDetailsControl, publishAudioToolStripMenuItem.Text.TrimEnd('.')));

		private void markPointInHistoryToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			Access.ShowCommitChangesWindow(scrText);
		}

		private void projectHistoryToolStripMenuItem_Click(object sender, EventArgs e) => Access.DisplayHistorySummaryWindow(scrText, Reference);

		private void recentChangesToolStripMenuItem_Click(object sender, EventArgs e) => ShowNonModal(Access.CreateChangeListWindow(scrText));

		private void progressPlanToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateProgressPlanEditorWindow(scrText));

		private void assignmentsAndProgressToolStripMenuItem_Click(object sender, EventArgs e) =>
			Access.DisplayAssignmentsAndProgressWindow(scrText, ProgressViewType.LastViewed, Reference, ScrollingGroup);

		private void progressChartsToolStripMenuItem_Click(object sender, EventArgs e) =>
			Access.DisplayProgressChartsWindow(scrText, ProgressViewType.BarChartByBookAndStage, Reference);

		private void projectHealthToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			// Project health takes a list, so a list with only this project is passed.
			Access.PrintProjectHealthWindow(new List<ScrText> { scrText });
		}

		/// <summary>
		/// The menu text is passed on without its trailing dots, for example "Notes List..."
		/// becomes "Notes List".
		/// </summary>
		private void notesListToolStripMenuItem_Click(object sender, EventArgs e) =>
			MainForm.Current.ShowCommentList(notesListToolStripMenuItem.Text.TrimEnd('.'));

		private void shareSavedLayoutsToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateShareSavedLayoutWindow(scrText));

		private void startLiveSessionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			Access.StartPTLiveSession(scrText);
		}

		private void createStudyBibleToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateStudyBibleWindow(scrText));

		private void updateStudyBibleToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateMigrateStudyBibleWindow(scrText));

		private void mergeStudyBibleToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.StudyBibleMergeProjectWindow(scrText));

		private void deleteProjectToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateDeleteProjectWindow(scrText));

		private void wordListToolStripMenuItem_Click(object sender, EventArgs e) => Access.DisplayWordlistWindow(scrText, Reference, ScrollingGroup);

		private void biblicalTermsToolStripMenuItem_Click(object sender, EventArgs e) =>
			Access.DisplayBiblicalTermsWindow(null, new VerseRef(), new VerseRef(), Reference, scrText, ScrollingGroup);

		private void interlinearizerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			// If setup returns null (for example when it is cancelled), no interlinear window
			// opens.
			InterlinearSetup setup = Access.SetupInterlinear(OwnerForm, scrText, Reference.BookNum);
			if (setup != null)
				Access.DisplayInterlinearWindow(scrText, setup, Reference, ScrollingGroup);
		}

		private void parallelPassagesToolStripMenuItem_Click(object sender, EventArgs e) =>
			Access.DisplayParallelPassagesWindow(scrText, ScrollingGroup, Reference);

		private void regexPalToolStripMenuItem_Click(object sender, EventArgs e) => Access.DisplayRegexPal(scrText);

		private void quotationRulesToolStripMenuItem_Click(object sender, EventArgs e) => Access.OpenQuotationRulesForProject(scrText);

		private void scriptureReferenceSettingsToolStripMenuItem_Click(object sender, EventArgs e) =>
			Access.DisplayScriptureReferenceSettingsWindow(scrText, Reference, OwnerForm);

		private void scriptureReferenceConflictsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			List<InconsistentBookNameTypes> inconsistentMarkers = InconsistentTocMarkers();
			// When every book name agrees, only an information message is shown; the sync dialog
			// opens only for the types found.
			if (inconsistentMarkers.Count == 0)
			{
				Alert.Show(OwnerForm, Localizer.Str("TextForm_1", "The book names in the \\toc markers agree with the project's book names."),
					scrText.Name, AlertButtons.OK, AlertLevel.Info);
				return;
			}
			using (var form = new SyncTocMarkersForm(scrText, inconsistentMarkers))
				form.ShowDialog(OwnerForm);
		}

		private void insertCrossReferencesToolStripMenuItem_Click(object sender, EventArgs e) =>
			ShowModal(Access.CreateInsertCrossReferencesWindow(scrText));

		private void insertOriginReferencesToolStripMenuItem_Click(object sender, EventArgs e) =>
			ShowModal(Access.CreateInsertOriginReferencesWindow(scrText));

		private void convertProjectToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateConvertProjectWindow(scrText));

		/// <summary>
		/// The target project is looked up again when the item is clicked.
		/// </summary>
		private void converterToolStripMenuItem_Click(object sender, EventArgs e) =>
			ShowNonModal(Access.CreateConverterWindow(scrText, ConverterTarget, Reference));

		private void createBibleModuleToolStripMenuItem_Click(object sender, EventArgs e) => ShowModal(Access.CreateBibleModuleWindow(scrText));

		private void runBasicChecksToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			using (var form = new RunBasicChecksForm(scrText, Reference.BookNum, this))
				form.ShowDialog(OwnerForm);
		}

		private void moduleSpecificationCheckToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
			// Checks only the current reference's book.
			new ModuleSpecificationCheck(scrText, Reference.BookNum).Run(this);
		}
		#endregion
	}
}
