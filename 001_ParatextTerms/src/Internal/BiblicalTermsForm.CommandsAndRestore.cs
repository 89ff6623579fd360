/*
 * Handles the Biblical Terms window's menu commands, browser context-menu and drag/drop events,
 * and the saving and restoring of its state. Copy and glossary commands check edit permission
 * where required and ask for confirmation before doing any work. Glossary unlinking makes a first
 * pass that skips books the user cannot edit, and a second pass that overrides permissions if an
 * administrator agrees. Note insertion finds the project and verse from the clicked HTML element
 * and adds the browser's text selection with its surrounding context. Closing stores a memento in
 * settings, and RestoreMementoInternal reads one back, rebuilding the project list at once and
 * applying grid, splitter and zoom settings in a later UI-thread callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.AutoReplace;
using Paratext.Base.Encodings;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ProjectComments;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectComments;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.Data.Users;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ProjectComments;
using Paratext.SubsystemInterfaces;
using Paratext.Terms.Internal.Filters;
using Paratext.Terms.Internal.UI;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Scripture;
using SIL.Linq;
using Paratext.Data.Repository;

namespace Paratext.Terms.Internal;

internal partial class BiblicalTermsForm : ParatextWindowWithMenus, IZoomable, IBiblicalTermsWindow
{
    /// <summary>
    /// Asks for confirmation, merges every term of the displayed list into the personal My Biblical
    /// Terms list under a progress display that cannot be cancelled, and then saves the personal
    /// list.
    /// </summary>
    private void copyAllTermsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The list caption comes first, so the user can see which list will be copied.
        var prompt = $"{btGridLogic.BiblicalTerms.Caption}: \n{"BiblicalTermsForm_15|Do you want to copy all terms from this list to My Biblical Terms?".Localize()}";
        // Only an explicit Yes goes on to merge; No, Cancel or closing the dialog stops the copy
        // here.
        if (Alert.Show(prompt, "BiblicalTermsForm_16|Copy Biblical Terms?".Localize(), AlertButtons.YesNoCancel, AlertLevel.Info) != AlertResult.Yes)
            return;

        var mbt = BiblicalTerms.GetMyBiblicalTerms();
        ProgressUtils.Execute("", CancelModes.None, () => mbt.MergeWith(btGridLogic.BiblicalTerms));
        mbt.Save();
    }

    /// <summary>
    /// Follows the same confirm, merge and save steps as the personal copy, but the target is the
    /// current project's term list. The command stops before any prompt when WarnIfNotAllowed
    /// reports that the user may not change the project.
    /// </summary>
    private void copyTermsToProjectToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (WarnIfNotAllowed(ScriptureText))
            return;

        var prompt = $"{btGridLogic.BiblicalTerms.Caption}: \n{string.Format("BiblicalTermsForm_17|Do you want to copy all terms from this list to the {0} project?".Localize(), ScriptureText.Name)}";
        if (Alert.Show(prompt, "BiblicalTermsForm_18|Copy Biblical Terms?".Localize(), AlertButtons.YesNoCancel, AlertLevel.Info) != AlertResult.Yes)
            return;

        var projectTerms = BiblicalTerms.GetProjectBiblicalTerms(ScriptureText);
        ProgressUtils.Execute("", CancelModes.None, () => projectTerms.MergeWith(btGridLogic.BiblicalTerms));
        projectTerms.Save();
    }

    /// <summary>
    /// Copies the menu item's current Checked state to the grid, so the column follows whatever the
    /// item shows after the click.
    /// </summary>
    private void showSemanticDomainsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        btGrid.ShowDomainsColumn = showSemanticDomainsToolStripMenuItem.Checked;
    }

    private void occurrencePercentagesToolStripMenuItem_Click(object sender, EventArgs e)
    {
        btGrid.ShowCountPercentage = occurrencePercentagesToolStripMenuItem.Checked;
    }

    /// <summary>
    /// Only Ctrl+C is handled here; it copies the browser's current selection. Other keys get no
    /// handling.
    /// </summary>
    private void webBrowser_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Control && e.KeyCode == Keys.C)
            webBrowser.Copy();
    }

    /// <summary>
    /// The Insert Note item is added only when the clicked element resolves to a project. It is
    /// disabled when that project does not allow notes. The element goes in Tag so that InsertNote
    /// can work out the same project and selection again when the item is clicked.
    /// </summary>
    private void webBrowser_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
    {
        var cms = e.ContextMenuStrip;

        var project = DetermineNoteProject(e.HtmlEvent.SrcElement, out ScriptureSelection selection);
        if (project == null)
            return;
        ToolStripMenuItem item = new ToolStripMenuItem("BiblicalTermsForm_19|Insert Note...".Localize(), null, InsertNote, Keys.None);
        item.Enabled = project.CanAddNotes();
        item.Name = "ContextInsertNote";
        item.Tag = e.HtmlEvent.SrcElement;

        cms.Items.Add(item);
    }

    /// <summary>
    /// Works out the project and selection again from the element in the menu item's Tag and checks
    /// CanAddNotes at click time. It then lets the user adjust the note location in
    /// ReattachNoteForm, seeded with that selection. Only on OK does it create a To Do thread at
    /// the chosen selection and open it for editing.
    /// </summary>
    private void InsertNote(object sender, EventArgs e)
    {
        var project = DetermineNoteProject((IHTMLElement)((ToolStripMenuItem)sender).Tag, out ScriptureSelection selection);
        if (project != null && project.CanAddNotes())
        {
            using (ReattachNoteForm reattachForm = new ReattachNoteForm(project, selection.VerseRef))
            {
                reattachForm.Text = string.Format("BiblicalTermsForm_20|Select Location for Note ({0} - {1})".Localize(), project.Name, VerseRefX.ToLocalizedString(selection.VerseRef));
                reattachForm.HelpPanelText = "BiblicalTermsForm_21|Click on a word to mark the location of the note. If you want to select multiple words, click and drag the mouse.\nNotes are not shown in the verse text of the Biblical Terms window so you will not see it there.".Localize();
                reattachForm.InitialSelection(selection);
                if (reattachForm.ShowDialog() == DialogResult.OK)
                {
                    var commentManager = ParatextCommentManager.Get(project);
                    CommentThread thread = commentManager.CreateThread(project, reattachForm.Selection, NoteStatus.Todo);
                    commentManager.EditCommentThread(thread, true, true);
                }
            }
        }
    }

    /// <summary>
    /// The element's project reference holds a hex project id in entry 0 and a verse reference in
    /// entry 1. Returns null when there is no reference, when no project has that id, or when the
    /// browser has no text range. In the last case selection has already been set to the verse.
    /// </summary>
    private ScrText DetermineNoteProject(IHTMLElement srcElement, out ScriptureSelection selection)
    {
        selection = null;

        var projectRef = GetProjectReferenceForElement(srcElement);
        if (projectRef == null)
        {
            return null;
        }

        var id = HexId.FromStr(projectRef[0]);
        var project = ScrTextCollection.FindById(id, null);
        if (project == null)
        {
            return null;
        }

	    // Underscores in the stored reference stand in for spaces, so "GEN_1:1" becomes "GEN 1:1".
	    // The reference is read with the project's versification.
	    var verseRef = new VerseRef(projectRef[1].Replace("_", " "), project.Settings.Versification);
        selection = new ScriptureSelection(verseRef);

        var textRange = FormattedEditor.HtmlUtilities.GetSelection(webBrowser.HtmlDocument2);
        if (textRange == null)
        {
            return null;
        }

        // With no selected text, the selection covers only the verse.
        if (!string.IsNullOrEmpty(textRange.text))
        {
            var selectedText = textRange.text;
            selection.SelectedText = selectedText;
            var text = srcElement.innerHTML;
            // Searches the element's raw innerHTML, which includes any markup, and takes the first
            // match. If innerHTML is "In the beginning" and the selection is "the", then
            // StartPosition is 3, ContextBefore is "In " and ContextAfter is " beginning". When no
            // match is found, only SelectedText is added.
            var startPosition = text.IndexOf(selectedText);
            if (startPosition >= 0)
            {
                selection.StartPosition = startPosition;
                selection.ContextBefore = text.Substring(0, startPosition);
                selection.ContextAfter = text.Substring(startPosition + selection.SelectedText.Length);

                CommentUtils.AdjustNoteSelection(project, selection);
            }
        }

        return project;
    }

    /// <summary>
    /// Stops the reload timer first so it raises no more Tick events once the form has closed. Then
    /// it stores the current state as the saved memento and writes the settings.
    /// </summary>
    private void BiblicalTermsForm_FormClosed(object sender, FormClosedEventArgs e)
    {
        reloadTermsTimer.Stop();

        Settings.Default.BiblicalTermsFormMemento = (BiblicalTermsFormMemento)CreateMemento();

        Settings.Default.SafeSave();
    }

    private void markGlossaryOccurrencesForSelectedTermsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (WarnIfNotAllowed(ScriptureText))
            return;

        btGrid.MarkSelectedGlossaryOccurrences();
    }

    /// <summary>
    /// The confirmation defaults to No. The unlink runs under a progress display that can be
    /// interrupted.
    /// </summary>
    private void unmarkSelectedTermsForGlossary_Click(object sender, EventArgs e)
    {
        if (WarnIfNotAllowed(ScriptureText))
            return;

        var caption = "BiblicalTermsForm_22|Unlink occurrences of selected Glossary terms?".Localize();
        var prompt = "BiblicalTermsForm_23|For the selected terms, are you sure you want to remove all references to glossary entries found in the text?\r\n\r\nAny books/chapters which you do not have permission to edit will be skipped.".Localize();

        if (Alert.Show(this, prompt, caption, AlertButtons.YesNo, AlertLevel.Warning, AlertDefaultButton.Button2) == AlertResult.Yes)
        {
            ProgressUtils.Execute("", CancelModes.InterruptCancel, () =>
            {
                // The last argument false makes the first pass skip books or chapters the user may
                // not edit, and it returns those skipped books.
                var skippedBooks = btGridLogic.UnmarkSelectedGlossaryOccurrences(btGrid.SelectedTerms, ScriptureText.Settings.BooksPresentSet, false);

                // A second pass with true runs only when books were skipped and the user chose
                // Yes. PromptUserForSkippedBooksAction offers that choice only to administrators.
                if (skippedBooks.Count > 0 && PromptUserForSkippedBooksAction(ScriptureText, skippedBooks) == AlertResult.Yes)
                    btGridLogic.UnmarkSelectedGlossaryOccurrences(btGrid.SelectedTerms, ScriptureText.Settings.BooksPresentSet, true);
            });
        }
    }

    /// <summary>
    /// Works like the selected-terms unlink but covers every glossary term. The changes are
    /// bracketed by version commits before and after.
    /// </summary>
    private void unmarkAllTermsForGlossary_Click(object sender, EventArgs e)
    {
        if (WarnIfNotAllowed(ScriptureText))
            return;

        var caption = "BiblicalTermsForm_24|Unlink occurrences of ALL Glossary terms?".Localize();
        var prompt = "BiblicalTermsForm_25|Are you sure you want to remove all references to glossary entries found in the text?\r\n\r\nAny books/chapters which you do not have permission to edit will be skipped.".Localize();

        if (Alert.Show(this, prompt, caption, AlertButtons.YesNo, AlertLevel.Warning, AlertDefaultButton.Button2) == AlertResult.Yes)
        {
            ProgressUtils.Execute("", CancelModes.InterruptCancel, () =>
            {
                var text = VersioningManager.Get(ScriptureText);
                // If the commit before the changes fails, nothing is unlinked and no closing
                // commit is made.
                if (!text.Commit("BiblicalTermsForm_26|Before deleting all references to glossary entries".Localize(), true, false))
                    return;

                var skippedBooks = GlossaryOccurrenceMarker.UnmarkAllTerms(ScriptureText, ScriptureText.Settings.BooksPresentSet, false);

                // The override pass is not offered when the first pass was cancelled from the
                // progress display.
                if (!PtxUtils.Progress.Progress.Mgr.Cancelled && skippedBooks.Count > 0 &&
                    PromptUserForSkippedBooksAction(ScriptureText, skippedBooks) == AlertResult.Yes)
                    GlossaryOccurrenceMarker.UnmarkAllTerms(ScriptureText, ScriptureText.Settings.BooksPresentSet, true);

                text.Commit("BiblicalTermsForm_27|After deleting all references to glossary entries".Localize(), false, false);
            });
        }
    }

    private void markRenderingsAsCorrectlySpelledToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (WarnIfNotAllowed(ScriptureText))
            return;

        MarkApprovedRenderingsAsValidSpellings();
    }

    /// <summary>
    /// Accepts a drag as a copy only when the user may edit renderings in the project; otherwise
    /// the drop is refused.
    /// </summary>
    private DragDropEffects webBrowser_DragEntered(DataObject dataObject, Point screenPoint)
    {
        return ScriptureText.Permissions.CanEdit(PermissionType.Renderings)
                   ? DragDropEffects.Copy
                   : DragDropEffects.None;
    }

    private DragDropEffects webBrowser_DragDropped(DataObject dataObject, Point screenPoint)
    {
        // No drop action for the web browser
        return DragDropEffects.None;
    }

    /// <summary>
    /// The dropped data is handed to the grid for the row of its current cell. No effect is
    /// reported back to the drag source.
    /// </summary>
    private DragDropEffects renderingsPane_DragDropped(DataObject dataObject, Point screenPoint)
    {
        btGrid.DoDrop(dataObject, btGrid.CurrentCell.RowIndex);
        return DragDropEffects.None;
    }

    /// <summary>
    /// A drag may start only when AddRenderings is not set in BlockedActions. For example, if
    /// AddRenderings is among the blocked flags, the AND result is non-zero and the drag is
    /// refused.
    /// </summary>
    private bool webBrowser_DragDropStarted()
    {
        return (btGridLogic.BlockedActions & BlockedAction.AddRenderings) == 0;
    }

    private void uiToolsAdaptNames_Click(object sender, EventArgs e)
    {
        if (WarnIfNotAllowed(ScriptureText))
            return;

        btGridLogic.AdaptNames();
    }

    /// <summary>
    /// Does nothing when there is no change stack. After each undo or redo the changes are saved,
    /// so the stored renderings match the grid.
    /// </summary>
    private void undoToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (btGridLogic.ChangeStack == null)
            return;

        btGridLogic.ChangeStack.Undo();
        btGridLogic.SaveChanges();
    }

    private void redoToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (btGridLogic.ChangeStack == null)
            return;

        btGridLogic.ChangeStack.Redo();
        btGridLogic.SaveChanges();
    }

    private void insertRenderingNoteToolStripMenuItem_Click(object sender, EventArgs e)
    {
        btGridLogic.CreateOrEditNote(btGrid.SelectedTerm);
    }

    /// <summary>
    /// Requires a selected term, because GetSearchStringSettings reads its id. The checklist gets
    /// every loaded project, plus each project's search strings for that term, with morphological
    /// mapping turned on.
    /// </summary>
    private void openChecklist_Click(object sender, EventArgs e)
    {
        if (btGrid.SelectedTerm == null)
            return;

        var checklistsTool = DependencyLookup.Get<IChecklistsTool>();
        checklistsTool.Initialize(ScriptureText, ChecklistType.Renderings);
        checklistsTool.ScrTexts = projects.ToList();
        checklistsTool.SearchStringsForWordsOrPhrases = GetSearchStringSettings();
        checklistsTool.DoMorphologicalMappingForWordsOrPhrases = true;
        checklistsTool.Show();
    }

    private void alwaysShowAllOccurrencesToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The item is toggled by hand here, and one chained assignment sets both the check mark
        // and the flag LoadReferencesDisplay reads. The display is then reloaded.
        alwaysShowAllOccurrencesToolStripMenuItem.Checked = showReferencesOutsideOfVerseRange = !alwaysShowAllOccurrencesToolStripMenuItem.Checked;
        LoadReferencesDisplay(false);
    }

    /// <summary>
    /// The list selection window is used only to run the import and is disposed afterwards.
    /// </summary>
    private void importBtListMenuItem_Click(object sender, EventArgs e)
    {
        using (var frm = BiblicalTermsAccess.CreateListSelectionWindow(null, ScriptureText, true, true, true))
        {
            frm.ImportBiblicalTermsList(null);
        }
    }

    private void exportCurrentListMenuItem_Click(object sender, EventArgs e)
    {
        SelectTermsListForm.CopyBiblicalTermsList(btInfo, this, saveFileDialog);
    }

    /// <summary>
    /// Filtered export writes the terms now visible in the grid; the selected-terms export below
    /// writes only the grid's selection.
    /// </summary>
    private void exportFilteredTermsMenuItem_Click(object sender, EventArgs e)
    {
        SaveExportedList(btGridLogic.VisibleTerms);
    }

    private void exportSelectedTermsMenuItem_Click(object sender, EventArgs e)
    {
        SaveExportedList(btGrid.SelectedTerms);
    }

    /// <summary>
    /// Stores the invisible-characters choice for this form and project, then redraws the
    /// references so the change shows.
    /// </summary>
    private void autoReplaceActions_ShowInvisibleCharactersChanged(bool newValue)
    {
        AutoReplaceSetting.Set(this, ScriptureText, newValue);
        LoadReferencesDisplay(false);
    }

    /// <summary>
    /// Ask the user what to do about skipped book permissions
    /// </summary>
    /// <param name="scrText">Project</param>
    /// <param name="skippedBooks">Books skipped</param>
    /// <param name="allowRetry">If true, allow the user to presss yes to retry with permissions overridden.</param>
    public static AlertResult PromptUserForSkippedBooksAction(ScrText scrText, BookSet skippedBooks, bool allowRetry = true)
    {
        var msg = "BiblicalTermsForm_28|Some occurrences were skipped because you do not have permission to edit the affected book or chapter:".Localize();
        // The skipped books are listed by id with commas, for example "GEN, EXO".
        msg += "\n\n" + string.Join(", ", skippedBooks.SelectedBookIds) + "\n\n";

        // Only an administrator whose caller allows a retry gets a Yes/No choice. Everyone else
        // sees an information alert, and No is returned so the caller does not retry.
        if (allowRetry && scrText.Permissions.AmAdministrator)
        {
            msg += "BiblicalTermsForm_29|Do you wish to update those books anyway? As a project administrator, you can temporarily override book permissions, but this may cause Send/Receive conflicts if others are editing the same books.".Localize();

            // Starts as Cancel so a result exists before the dialog sets it. The dialog is shown
            // through InvokeOnUIThread because callers reach this method from inside
            // ProgressUtils.Execute work.
            var result = DialogResult.Cancel;

            ProgressUtils.InvokeOnUIThread(() =>
            {
                var options = new CustomDualButtonFormOptions()
                {
                    DefaultButton = AlertDefaultButton.Button2
                };

                using (var dlg = new CustomDualButtonForm(msg, "BiblicalTermsForm_30|Paratext".Localize(),
                    "BiblicalTermsForm_31|Yes, update all".Localize(), "BiblicalTermsForm_32|No".Localize(), AlertLevel.Warning, options))
                {
                    result = dlg.ShowDialog();
                }
            });

            return result.ToAlertResult();
        }

        Alert.Show(msg, "BiblicalTermsForm_33|Paratext".Localize());
        return AlertResult.No;
    }

    protected override void OnActivated(EventArgs e)
    {
        // A pending transliteration refresh runs once, at the next activation. The flag is cleared
        // before the refresh.
        if (transliterateWhenActivated)
        {
            transliterateWhenActivated = false;
            RefreshRenderings();
        }

        base.OnActivated(e);
    }

    private void SetProjectMenuText()
    {
        var title = "BiblicalTermsForm_34|&Biblical terms".Localize();
        base.SetProjectMenuText(title);
        fileToolStripMenuItem.Text = title;
    }

    /// <summary>
    /// Returns early when the project is unchanged, the first project is not a study Bible
    /// additions project, and either no list was requested or the requested list matches the loaded
    /// one. Otherwise it replaces the first project slot and sets up again. For
    /// transliteration-with-encoder projects that have a base project, it also regenerates the
    /// renderings.
    /// </summary>
    private void ChangeProjectInternal(ScrText newScrText, BiblicalTermsInfo listToLoad)
    {
        // Skip unnecessary closing and reloading if the list to load has not changed
        if (newScrText == ScriptureText && projects[0].Settings.IsStudyBibleAdditions == false && (listToLoad == null || Equals(this.btGridLogic.BiblicalTerms?.Info, listToLoad)))
        {
            return;
        }

        projects[0] = newScrText;

        SetupForProjects(true, default, listToLoad);

        if (projects[0].Settings.TranslationInfo.Type == ProjectType.TransliterationWithEncoder && projects[0].Settings.TranslationInfo.BaseScrText != null)
        {
            RefreshRenderings();
        }
    }

    private void RefreshRenderings()
    {
        // There is nothing to transliterate from without a base project.
        if (btGridLogic.ScrText?.Settings.TranslationInfo.BaseScrText == null)
        {
            return;
        }

        var converter = new EncodingConverter();
        // Renderings of the base project are converted into this project's renderings, and then
        // the references are reloaded.
        converter.RefreshRenderings(ScriptureText.Settings.TranslationInfo.BaseScrText, ScriptureText);

        LoadReferencesDisplay(true);
    }

    /// <summary>
    /// Builds one string with an entry per loaded project: the project name, then "¬", then that
    /// project's search strings joined by CRLF, then U+FFFC. For projects A with strings x and y
    /// and B with z, the result is "A¬x\r\ny￼B¬z" once the last separator is removed.
    /// </summary>
    private String GetSearchStringSettings()
    {
        var checklistSearchSettings = new StringBuilder();
        foreach (var p in projects)
        {
            var renderings = TermRenderings.GetTermRenderings(p);
            var rendering = renderings.GetRendering(btGrid.SelectedTerm.Id);

            checklistSearchSettings.AppendFormat("{0}¬{1}￼", p.Name, string.Join("\r\n", rendering.GetMatcher().SearchStrings));
        }

        // Remove trailing separator
        checklistSearchSettings.Length--;

        return checklistSearchSettings.ToString();
    }

    /// <summary>
    /// When restoreLoadedProjects is true, the project list is rebuilt from every saved project.
    /// Otherwise the current first project is kept and only the saved projects after the first are
    /// restored. The deferred block applies grid, filter and layout settings once the form has been
    /// laid out.
    /// </summary>
    private void RestoreMementoInternal(ParatextWindowMemento memento, bool restoreLoadedProjects, BiblicalTermsInfo listToLoad = null)
    {
        var state = (BiblicalTermsFormMemento)memento;

        if (restoreLoadedProjects)
        {
            projects = new List<ScrText>();
            RestoreMementoProjects(state, state.Projects, state.ProjectIds);
        }
        else
        {
            RestoreMementoProjects(state, state.Projects.Skip(1).ToList(), state.ProjectIds?.Skip(1).ToList());
        }

        if (projects.Count == 0)
        {
            // Project panel wasn't restored -- use first available project by default

            projects.Add(ScrTextCollection.ScrTexts(projectsSelected: IncludeProjects.Everything).First());
        }

        showReferencesOutsideOfVerseRange = state.AlwaysShowAllOccurrences;

        SetupForProjects(true, this.Reference, listToLoad);

        // We're doing this asynchronously to prevent problems where we give the browser
        // length controls with negative height
		ProgressUtils.InvokeLaterOnUIThread(() =>
		{
			// The form may have been closed before this delayed callback runs.
			if (IsDisposed)
			{
				return;
			}

			if (state.AdditionalGlosses != null)
			{
				// The user-interface language is left out of the extra gloss columns; the other
				// saved codes are read as Ethnologue codes.
				btGrid.AdditionalGlossColumns = state.AdditionalGlosses.Where(id => id != Localizer.Default.LanguageId).Select(LanguageId.FromEthnologueCode);
			}

			// When a specific term was requested, all filters are cleared instead of loading the
			// saved ones.
			if (requestedTermId != "")
			{
				filterSelectionAdapter.ClearAllFilters();
			}
			else
			{
				filterSelectionAdapter.LocationFilterState = state.LocationFilter;
				filterSelectionAdapter.CompoundFilterState = state.Filter;
			}

			// Only restore column widths if it's the same number since last session
			if (state.ColumnWidths.Count == btGrid.Columns.Count)
			{
				for (int index = 0; index < state.ColumnWidths.Count; index++)
				{
					int width = state.ColumnWidths[index];
					// Saved widths below 15 are raised to 15; for example, a saved width of 0
					// becomes 15.
					if (width < 15)
					{
						width = 15;
					}

					btGrid.Columns[index].Width = width;
				}

				// The column order is applied only when the column counts match, and the loop is
				// bounded by both counts.
				for (int index = 0; index < state.ColumnOrder.Count && index < btGrid.Columns.Count; index++)
				{
					btGrid.Columns[index].DisplayIndex = state.ColumnOrder[index];
				}
			}

			// Restore last-requested size, positions and other options from memento
			if (state.Size.Width > 0 && state.Size.Height > 0)
			{
				Size = state.Size;
			}

			// A distance of 0 means none was saved. The outer splitter then takes half the form
			// height, for example 300 of 600, and the inner splitter takes a third, 200.
			if (state.SplitterDistance == 0)
			{
				state.SplitterDistance = Size.Height / 2;
			}

			splitOuter.SafeSetSplitterDistance(state.SplitterDistance);

			if (state.LowerSplitterDistance == 0)
			{
				state.LowerSplitterDistance = Size.Height / 3;
			}

			splitInner.SafeSetSplitterDistance(state.LowerSplitterDistance);
			btGridLogic.TransliterateLemmas = state.TransliterateChecked;
			btGrid.ShowCountPercentage = state.ShowPercentages;
			btGridLogic.SortNTAndDCTogether = state.SortNTAndDCTogether;
			transliterateLemmasToolStripMenuItem.Checked = state.TransliterateChecked;
			alwaysShowAllOccurrencesToolStripMenuItem.Checked = state.AlwaysShowAllOccurrences;
			occurrencePercentagesToolStripMenuItem.Checked = state.ShowPercentages;
			sortNTAndDCOccurrencesTogetherToolStripMenuItem.Checked = state.SortNTAndDCTogether;
			btGrid.Zoom = state.GridZoom;
			webBrowser.Zoom = state.WebBrowserZoom;
			renderingsPane.Zoom = state.RenderingPaneZoom;

			// For a requested term, notes are forced on and the method returns early. This skips
			// the saved notes setting and the first-row selection.
			if (requestedTermId != "")
			{
				notesToolStripMenuItem.Checked = true;
				btGridLogic.ShowNotes = true;
				return;
			}

			notesToolStripMenuItem.Checked = state.NotesChecked;
			btGridLogic.ShowNotes = state.NotesChecked;

			// Set focus onto the first row if empty
			if (btGrid.SelectedTerm == null && btGrid.Rows.Count > 0)
			{
				btGrid.Rows[0].Selected = true;
			}
		});
    }
}
