/*
 * Drives the Biblical Terms window's menus and reacts to its events. UpdateMenuStatus works out
 * the visibility, enabled state and text of menu items and toolbar buttons from the current
 * project, selection, permissions and undo stack, and is re-run after filter changes, browser
 * selection changes and change-stack edits. Text typed into the filter box is delayed by
 * reloadTermsTimer and then passed to filterSelectionAdapter, whose FilterChanged handler reloads
 * the list on the UI thread while ignoreFilterTextChanged keeps the box's own echo from restarting
 * the cycle. Project writes arrive through ChangeListener and cause reference reloads, or a reset
 * when projects disappear. Links clicked in the two HTML panes are cancelled and read as
 * "command:parameter" strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DialogAdapters;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.AutoReplace;
using Paratext.Base.Keyboarding;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Languages;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Form for Biblical Terms
	/// </summary>
	partial class BiblicalTermsForm : ParatextWindowWithMenus, IZoomable, IBiblicalTermsWindow
	{
		#region IParatextWindow Members

		public override void UpdateMenuStatus()
		{
			base.UpdateMenuStatus();

			// this function can run when we're loading a project.  Projects may be loaded or unloaded while
			// that load is in process and can cause a null to be accessed on projects[0] or ScriptureText
			if (updateStateInProgress || ScriptureText == null)
				return;
			// While this flag is set, any nested call returns at once. The finally block clears it
			// even if an update throws, so the menus are not left frozen.
			updateStateInProgress = true;
			try
			{
				SetProjectMenuText();

				uiFileSaveRTF.Visible = false; // Not available with Biblical Terms, even grayed out
				exportDraftPdfToolStripMenuItem.Visible = false;
				printToolStripMenuItem.Visible = false;

				// The null-conditional chain compared with == true makes missing Settings or
				// TranslationInfo count as not Scripture instead of throwing.
				bool isScripture = ScriptureText?.Settings?.TranslationInfo?.Type.IsScripture() == true;
				// Study Bible additions are detected on the first project, not on ScriptureText.
				// Most editing items below are disabled for them.
				bool isStudyFolder = projects[0].Settings.IsStudyBibleAdditions;
				bool termSelected = btGrid.SelectedTerm != null;
				// Missing selection details, as when no document is loaded, count as no selected
				// text.
				bool isTextSelected = webBrowser.GetSelectionDetails()?.DoesSelectionRangeExist() ?? false;

				PermissionManager permissionManager = projects[0].Permissions;
				bool isAdmin = permissionManager.AmAdministrator;

				// A null ChangeStack disables undo and redo and leaves the label as the bare
				// format with an empty description.
				undoToolStripMenuItem.Enabled = btGridLogic.ChangeStack != null && btGridLogic.ChangeStack.CanUndo && !isStudyFolder;
				undoToolStripMenuItem.Text = string.Format(Localizer.Str("Undo {0}"), btGridLogic.ChangeStack != null ? btGridLogic.ChangeStack.UndoDescription : "");
				redoToolStripMenuItem.Enabled = btGridLogic.ChangeStack != null && btGridLogic.ChangeStack.CanRedo && !isStudyFolder;
				redoToolStripMenuItem.Text = string.Format(Localizer.Str("Redo {0}"), btGridLogic.ChangeStack != null ? btGridLogic.ChangeStack.RedoDescription : "");

				editRenderingsToolStripMenuItem.Enabled = termSelected && isScripture;
				// Adding and replacing need both a selected term and text selected in the browser,
				// because that text becomes the rendering.
				addRenderingToolStripMenuItem.Enabled = termSelected && isTextSelected && isScripture && !isStudyFolder &&
					permissionManager.CanEdit(PermissionType.Renderings, null);

				insertRenderingNoteToolStripMenuItem.Enabled = isScripture &&
					termSelected && !isStudyFolder && ScriptureText.CanAddNotes(false);
				replaceRenderingToolStripMenuItem.Enabled = termSelected && isTextSelected && !isStudyFolder && isScripture
					&& permissionManager.CanEdit(PermissionType.Renderings, null);
				approveSelectedRenderingsToolStripMenuItem.Enabled = !isStudyFolder;
				markGlossaryOccurrencesForSelectedTermsToolStripMenuItem.Enabled = !isStudyFolder;
				unmarkSelectedTermsForGlossary.Enabled = !isStudyFolder;
				unmarkAllTermsForGlossary.Enabled = !isStudyFolder;
				// Terms-list permission is checked for the default user's name, while rendering
				// permission is checked with null.
				editBiblicalTermToolStripMenuItem.Enabled = termSelected && btGridLogic.BiblicalTerms.IsEditable &&
					permissionManager.CanEdit(PermissionType.TermsList, RegistrationInfo.DefaultUser.Name);
				addBiblicalTermToolStripMenuItem.Enabled = btGridLogic.BiblicalTerms.IsEditable && !isStudyFolder &&
					permissionManager.CanEdit(PermissionType.TermsList, RegistrationInfo.DefaultUser.Name);

				showSemanticDomainsToolStripMenuItem.Enabled = btGridLogic.BiblicalTerms.ContainsDomainsOrCategories;
				showSemanticDomainsToolStripMenuItem.Checked = btGrid.ShowDomainsColumn;
				AdditionalGlossesHelper.UpdateMenuItem(btGrid, glossLanguageColumnToolStripMenuItem);

				toolsToolStripMenuItem.Visible = isScripture && !isStudyFolder;

				copyAllTermsToolStripMenuItem.Enabled = !btGridLogic.BiblicalTerms.IsMyBiblicalTerms;
				// The item's Tag holds the format string, and its {0} slot receives the project
				// name on every refresh.
				copyTermsToProjectToolStripMenuItem.Text = string.Format((string)copyTermsToProjectToolStripMenuItem.Tag, ScriptureText.Name);
				copyTermsToProjectToolStripMenuItem.Enabled = isAdmin && !btGridLogic.BiblicalTerms.IsProjectBiblicalTerms;
				// This assignment comes after the earlier one to the same item, so the final state
				// depends only on selected guesses and rendering permission.
				approveSelectedRenderingsToolStripMenuItem.Enabled = btGrid.SelectedGuesses.Count > 0 &&
					permissionManager.CanEdit(PermissionType.Renderings, null);
				clearGuessedRenderingsStripMenuItem.Enabled = btGridLogic.GuessesExist && permissionManager.CanEdit(PermissionType.Renderings, null);
				uiToolsAdaptNames.Enabled = isAdmin && permissionManager.CanEdit(PermissionType.Renderings, null);

				// These three items are assigned again here, so their final state needs an
				// administrator or team member on an editable project that is not a study folder.
				bool editable = ScriptureText.Permissions.AmAdministratorOrTeamMember && !isStudyFolder && ScriptureText.Settings.Editable;
				markGlossaryOccurrencesForSelectedTermsToolStripMenuItem.Enabled = editable;
				unmarkAllTermsForGlossary.Enabled = editable;
				unmarkSelectedTermsForGlossary.Enabled = editable;

				// The toolbar buttons copy the menu items' final values, so these lines must stay
				// after those items are set.
				addRenderingToolStripButton.Enabled = addRenderingToolStripMenuItem.Enabled;
				editRenderingstoolStripButton.Enabled = editRenderingsToolStripMenuItem.Enabled;

				string strFormat = Localizer.Str("Match based on stems: {0}");
				lblMatchBasedOnStemStatus.Text = string.Format(strFormat,
					ScriptureText.Settings.MatchBasedOnStems ? Localizer.Str("ON") : Localizer.Str("OFF"));

				importBtListMenuItem.Enabled = !ScriptureText.IsResourceProject;
				saveAsHTMLToolStripMenuItem.Enabled = exportCurrentListMenuItem.Enabled
					= btGridLogic.AllBiblicalTerms.Any();
				// Filtered export is offered only when the grid shows a different number of rows
				// than terms available. For example, 500 available terms and 500 rows leaves it
				// disabled.
				exportFilteredTermsMenuItem.Enabled = numberTermsAvailable != btGrid.RowCount;
				exportSelectedTermsMenuItem.Enabled = btGrid.SelectedTerms.Any();
				autoReplaceActions.AllowInvisibleCharacters = ScriptureText.Settings.AllowInvisibleChars;
			}
			finally
			{
				updateStateInProgress = false;
			}
		}
		#endregion

		/// <summary>
		/// Returns the text currently selected in the HTML dialog
		/// </summary>
		private string SelectedText
		{
			// The selection is read fresh from the browser on every access. An empty string, never
			// null, is returned when no document is loaded or there is no text range, so callers
			// can compare with "".
			get
			{
				if (!webBrowser.IsDocumentLoaded)
					return "";

				IHTMLTxtRange range = webBrowser.HtmlDocument2.GetSelection().createRange() as IHTMLTxtRange;
				if (range == null || range.text == null)
					return "";
				return range.text;
			}
		}

		/// <summary>
		/// True only for a gloss filter with non-empty text whose language is not among the
		/// additional gloss languages, such as a column that has been removed. A filter with no
		/// language id gives false.
		/// </summary>
		private bool FilteredOnMissingColumn => !(filterSelectionAdapter.TextFilterLanguageId is LanguageId filteredLanguageId) ? false :
			!string.IsNullOrEmpty(filterSelectionAdapter.FilterText) &&
			filterSelectionAdapter.TextFilterType == TextFilterType.Gloss &&
			btGridLogic.AdditionalGlossLanguages.All(ag => !ag.Equals(filteredLanguageId));

		/// <summary>
		/// Zoom property, sets all the HTML and grid to use the same zoom
		/// </summary>
		public double Zoom
		{
			// Reports the zoom of whichever pane last took focus, falling back to the grid when
			// neither browser pane was last active.
			get
			{
				if (webBrowser == lastActiveEditor)
					return webBrowser.Zoom;

				if (renderingsPane == lastActiveEditor)
					return renderingsPane.Zoom;

				return btGrid.Zoom;
			}
			// Sets only the last active pane, using the same choice order as the getter.
			set
			{
				if (webBrowser == lastActiveEditor)
					webBrowser.Zoom = value;
				else if (renderingsPane == lastActiveEditor)
					renderingsPane.Zoom = value;
				else
					btGrid.Zoom = value;
			}
		}

		private void textFilterAdapter_FilterTextChanged(string newFilterText)
		{
			// This flag is set while filterSelectionAdapter_FilterChanged writes the box itself,
			// so that write does not restart the timer.
			if (ignoreFilterTextChanged)
				return;
			// Applying the filter changes the filter text (to be the entire stem for example). Endless loop!
			reloadTermsTimer.Stop();
			// Each keystroke restarts the timer, so the filter is applied once, when typing
			// pauses. reloadTermsTimer_Tick does the actual update.
			reloadTermsTimer.Start();
		}

		private void filterSelectionAdapter_FilterChanged()
		{
			// Deferred to the UI thread queue so the filter box is not modified inside the event
			// that reported the change.
			ProgressUtils.InvokeLaterOnUIThread(delegate
			{
				// Some browsers get confused if we modify the filter box (which they probably also generate events for) within handler calls.
				ignoreFilterTextChanged = true;
				textFilterAdapter.FilterText = filterSelectionAdapter.FilterText;
				// When the user says to "Remove current filter" the filter text becomes empty and should NOT change this value.
				// The path of least resistance was to leave this value alone.
				if (!string.IsNullOrEmpty(filterSelectionAdapter.FilterText))
					textFilterAdapter.SelectFilterItem(filterSelectionAdapter.TextFilterType, filterSelectionAdapter.TextFilterLanguageId);
				// Always showing all occurrences only matters when the location filter is not
				// already Show All.
				alwaysShowAllOccurrencesToolStripMenuItem.Enabled = filterSelectionAdapter.CurrentLocationFilter.FactoryFilterType != FactoryLocationFilterType.ShowAll;
				// Counts are reset before the reload so the list is recounted under the new
				// filter. The references pane and menus are then refreshed to match.
				btGridLogic.ResetCounts();
				btGridLogic.ReloadList(true);
				LoadReferencesDisplay(false);
				UpdateMenuStatus();
				if (FilteredOnMissingColumn && InitialLoadFinished)
				{
					// Filtering to removed column - display error
					// This will get called each time the form is (re)sized but that shouldn't be a problem
					// as long as MissingColumn stays TRUE
					DisplayGlossColumnError();
					// Returns to the previous filter so the grid does not stay filtered on a
					// column it cannot show.
					filterUIManager.PreviousFilter();
				}
				// Cleared last, after every write to the filter box in this delegate.
				ignoreFilterTextChanged = false;
			});
		}

		private void btGrid_SelectedTermChanged()
		{
			if (!WasLoaded) // this can happen during a rapid load of multiple Paratext Windows from the project list
				return;
			if (IsDisposed || Disposing)
				return;
			// The display and term count are rebuilt before SelectedItemChanged fires, so
			// listeners see the new term's state.
			RebuildDisplay();
			ShowTermCount();
			SelectedItemChanged?.Invoke();
		}

		private void btGrid_ListChanged(bool significantChange)
		{
			if (IsDisposed || Disposing)
				return;

			// Computed now rather than in the deferred delegate. When this change comes from
			// filterSelectionAdapter_FilterChanged, the flag is set and that handler deals with a
			// missing column itself.
			bool columnWasHidden = !ignoreFilterTextChanged && FilteredOnMissingColumn;
			ProgressUtils.InvokeLaterOnUIThread(delegate
			{
				// The form or grid may have been disposed between the event and this deferred run.
				if (IsDisposed || btGrid.IsDisposed)
					return;

				// The filter box is set up again with the grid's current fonts and the
				// transliteration choice, since the list change may have altered them.
				textFilterAdapter.Setup(ScriptureText, btGrid.GreekFont, btGrid.HebrewFont, btGridLogic.TransliterateLemmas);
				SetSelectTextBoxBackColor();
				ShowTermCount();

				// A filter on a gloss column that is gone is replaced by an empty search-word
				// filter.
				if (columnWasHidden)
					filterSelectionAdapter.UpdateTextFilter(null, TextFilterType.SearchWord, null);
			});
		}

		private void btGrid_BiblicalTermsListChanged()
		{
			// Prefers the grid logic's override list, then the project's configured list, and
			// otherwise keeps the current value.
			btInfo = btGridLogic?.BiblicalTermsOverride ?? ScriptureText?.Settings.BiblicalTermsListInfo ?? btInfo;
			UpdateWindowTitle();
		}

		private void btGrid_ChangeStackModified()
		{
			if (!IsDisposed)
				UpdateMenuStatus();
		}

		/// <summary>
		/// Called for project writes, with the work posted to the UI thread. A whole-project write
		/// while any project is no longer present prunes the list, then closes the window if none
		/// remain or rebuilds for the rest with a default reference.
		/// </summary>
		private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
		{
			ProgressUtils.InvokeLaterOnUIThread(delegate
			{
				if (IsDisposed)
					return;
				if (writeScope.ContainsEntireProject() &&
					!projects.All(ScrTextCollection.IsPresent))
				{
					projects = projects.Where(ScrTextCollection.IsPresent).ToList();
					if (projects.Count == 0)
						Close();
					else
						SetupForProjects(true, default(VerseRef));
				}
				else
				{
					// For other writes, the invisible-character setting is refreshed, falling back
					// to false when there is no ScriptureText.
					autoReplaceActions.AllowInvisibleCharacters = ScriptureText?.Settings.AllowInvisibleChars ?? false;
					if (ScriptureText != null && ScriptureText.Settings.TranslationInfo.Type == ProjectType.TransliterationWithEncoder &&
						!string.IsNullOrEmpty(ScriptureText.Settings.TranslationInfo.BaseProjectName) &&
						ScriptureText.Settings.TranslationInfo.BaseScrText != null &&
						writeScope.Overlaps(TermRenderings.GetTermRenderings(ScriptureText.Settings.TranslationInfo.BaseScrText).WriteScope))
					{
						// if the last change affected the Renderings in the Base Project, make sure users see it even
						// if the Target project has not been saved yet.
						transliterateWhenActivated = true;
						// The setter for that property subscribes this form to the writeActivityEvent if neither it nor the Base project is read-only.
					}

					// References reload, with true, when the write touches any shown project's
					// text or term renderings, or its project data while morphology matching is
					// on.
					var impactedProject = projects.FirstOrDefault(prj => writeScope.Overlaps(WriteScope.ProjectText(prj)));
					if (impactedProject != null)
						LoadReferencesDisplay(true);
					else if (projects.Any(prj => writeScope.Overlaps(TermRenderings.GetTermRenderings(prj).WriteScope)) ||
						(btGridLogic.UseMorphologyWhenMatchingRenderings && projects.Any(prj => writeScope.Overlaps(WriteScope.ProjectData(prj)))))
						LoadReferencesDisplay(true);
				}
			});
		}

		/// <summary>
		/// Focus makes the browser the zoom target. A selection change refreshes the menus, because
		/// add and replace rendering depend on selected text.
		/// </summary>
		private void webBrowser_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType == "focusin")
			{
				lastActiveEditor = webBrowser;
				return;
			}

			if (e.Event.EventType == "selectionchange")
			{
				UpdateMenuStatus();
				return;
			}
		}

		private void renderingPane_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType == "focusin")
				lastActiveEditor = renderingsPane;
		}

		private void btGrid_GotFocus(object sender, EventArgs e)
		{
			lastActiveEditor = btGrid;
		}

		private void editRenderingstoolStripButton_Click(object sender, EventArgs e)
		{
			editRenderingsToolStripMenuItem_Click(sender, e);
		}

		private void editRenderingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// For Study Bible additions, renderings are edited in the first project itself rather
			// than in ScriptureText.
			ScrText EditInScrText = projects[0].Settings.IsStudyBibleAdditions ? projects[0] : ScriptureText;
			btGridLogic.EditRenderings(btGrid.SelectedTerm, EditInScrText, disabledDisplay, false);
			btGrid.Focus();
		}

		private void addRenderingToolStripButton_Click(object sender, EventArgs e)
		{
			addRenderingToolStripMenuItem_Click(sender, e);
		}

		private void addRenderingToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// SelectedText queries the browser again on each read. An empty selection exits before
			// any project lookup.
			if (String.IsNullOrEmpty(SelectedText))
				return;

			// This handles study bible additions
			HexId textId = GetScrTextIdForCurrentSelection();
			if (SelectedText != "" && textId != null)
			{
				var scrText = ScrTextCollection.GetById(textId);
				// WarnIfNotAllowed returning true means the user was warned, and nothing is added.
				if (!WarnIfNotAllowed(scrText))
					btGridLogic.AddRendering(btGrid.SelectedTerm, SelectedText, scrText);
			}
			btGrid.Focus();
		}

		private void selectComparativeScriptureTextsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SelectComparativeTexts();
		}

		private void BiblicalTermsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Saves only while a project exists and is still in the collection, so a removed
			// project is skipped.
			if (projects.Count <= 0 || !ScrTextCollection.IsPresent(projects[0]))
				return;
			btGridLogic.SaveChanges();
		}

		private void saveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btGridLogic.SaveChanges();
			// Resource projects are saved but not committed through the versioning manager.
			if (projects.Count > 0 && !ScriptureText.IsResourceProject)
				VersioningManager.Get(projects[0]).CommitDaily();
		}

		private void buildBibleTermsAnnotationsToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}

		private void notesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btGridLogic.ShowNotes = notesToolStripMenuItem.Checked;
		}

		private void transliterateLemmasToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btGridLogic.TransliterateLemmas = transliterateLemmasToolStripMenuItem.Checked;
			textFilterAdapter.Setup(ScriptureText, btGrid.GreekFont, btGrid.HebrewFont, btGridLogic.TransliterateLemmas);
		}

		private void sortNTAndDCOccurrencesTogetherToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btGridLogic.SortNTAndDCTogether = sortNTAndDCOccurrencesTogetherToolStripMenuItem.Checked;
		}

		private void saveAsHTMLToolStripMenuItem_Click(object sender, EventArgs e)
		{
			saveFileDialog.AddExtension = true;
			saveFileDialog.DefaultExt = "htm";
			saveFileDialog.CheckFileExists = false;
			saveFileDialog.CheckPathExists = true;
			saveFileDialog.DereferenceLinks = true;
			saveFileDialog.Filter = "HTML Files|*.htm";
			saveFileDialog.FileName = "Biblical Terms for " + projects[0] + ".htm";

			// The project's default keyboard is activated before the dialog opens.
			KeyboardHelper.ActivateDefaultKeyboard(ScriptureText);
			if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
				return;

			// Only the chosen file's name, without its folder, is passed to the HTML builder.
			var html = btGridLogic.GetListAsHtml(Path.GetFileName(saveFileDialog.FileName));
			// Written as UTF-16 (Encoding.Unicode); append is false, so an existing file is
			// overwritten.
			TextWriter tw = new StreamWriter(saveFileDialog.FileName, false, Encoding.Unicode);
			tw.Write(html);
			tw.Close();
		}

		private void printStripMenuItem_Click(object sender, EventArgs e)
		{
			webBrowser.LoadDocument(btGridLogic.GetListAsHtml(""));
			// Printing waits for the load: HandlePrint runs on the browser's ReadyStateChanged
			// after the document is given to it.
			webBrowser.ReadyStateChanged += HandlePrint;
		}

		private void guessRenderingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (WarnIfNotAllowed(ScriptureText))
				return;

			// The guess dialog runs inside a RenderingChangeWatcher over the current renderings,
			// labelled as approving guesses. On OK the list reloads and is saved before the user
			// is told how guesses are shown.
			using (new RenderingChangeWatcher(btGridLogic.Renderings, Localizer.Str("Approve Guessed Renderings"), btGridLogic.Renderings.Renderings))
			{
				using (IModalWindow form = new GuessRenderingsForm(btGridLogic.ScrText))
				{
					if (form.ShowModalWindow() == AlertResult.OK)
					{
						btGridLogic.ReloadList(true);
						btGridLogic.SaveChanges();
						Alert.Show(this, Localizer.Str("All guessed renderings will now be displayed with an orange highlight to indicate they are not yet approved.\r\n\r\nYou can approve the rendering for a single term by using Edit > Edit renderings."),
							Localizer.Str("Paratext Guess Renderings"));
					}
				}
			}
		}

		private void printToolStripButton_Click(object sender, EventArgs e)
		{
			printStripMenuItem_Click(sender, e);
		}

		private void reloadTermsTimer_Tick(object sender, EventArgs e)
		{
			// Stopped first so one pause in typing gives one update. The box's text, type and
			// language are then handed to filterSelectionAdapter.
			reloadTermsTimer.Stop();
			filterSelectionAdapter.UpdateTextFilter(textFilterAdapter.FilterText, textFilterAdapter.FilterType, textFilterAdapter.FilterLanguageId);
			SetSelectTextBoxBackColor();
		}

		private void replaceRenderingToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Like adding a rendering, the target project comes from where the selection lies, and
			// a warned user changes nothing.
			HexId textId = GetScrTextIdForCurrentSelection();
			if (SelectedText != "" && textId != null)
			{
				var scrText = ScrTextCollection.GetById(textId);
				if (!WarnIfNotAllowed(scrText))
					btGridLogic.ReplaceRenderings(btGrid.SelectedTerm, SelectedText, scrText);
			}
			btGrid.Focus();
		}

		private void clearGuessedRenderingsStripMenuItem_Click(object sender, EventArgs e)
		{
			if (WarnIfNotAllowed(ScriptureText))
				return;
			btGridLogic.ClearAllGuesses();
		}

		private void buildBiblicalTermsLocalizationsFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btGridLogic.BuildLocalizationFile();
		}

		private void approveSelectedRenderingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The permission check runs before any guesses are approved.
			if (WarnIfNotAllowed(ScriptureText))
				return;
			// Committing each SFM file did not work because the first call to TermRenderings.Save
			// call removed the _CommitComment of the MapChanges.  I could change that code to take
			// _CommitComment as a parameter and from here that would allow me to go back to committing
			// the individual SFM files as well as allowing the TermRenderings file to be committed.
			btGridLogic.ApproveSelectedGuesses(btGrid.SelectedTerms);
		}

		private void webBrowser_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// Every navigation is cancelled. The target is split at its first colon into command
			// and parameter; for example "goto:GEN_1:1" gives command "goto" and parameter
			// "GEN_1:1".
			e.Cancel = true;

			int colon = e.Target.IndexOf(':');
			string target = (colon >= 0) ? e.Target.Substring(0, colon) : e.Target;
			string param = (colon >= 0) ? e.Target.Substring(colon + 1) : null;

			if (target == "verserange")
			{
				// Clear last displayed term id, but not showReferencesOutsideOfVerseRange, so that
				// the code inside LoadReferenceDisplay will not recheck if that is a good idea w/o
				// user approval (by clicking the link).
				lastDisplayedTermId = null;
				showReferencesOutsideOfVerseRange = true;
				LoadReferencesDisplay(false);
			}
			else if (target == "createdbooks")
			{
				// Clear last displayed term id, but not showReferencesOutsideOfCreatedBooks, so that
				// the code inside LoadReferenceDisplay will not recheck if that is a good idea w/o
				// user approval (by clicking the link).
				lastDisplayedTermId = null;
				showReferencesOutsideOfVerseRange = true;
				showReferencesOutsideOfCreatedBooks = true;
				LoadReferencesDisplay(false);
			}
			else if (target == "deny")
			{
				DenyReference(param, true);
			}
			else if (target == "undeny")
			{
				DenyReference(param, false);
			}
			else if (target == "goto")
			{
				// Underscores in the reference become spaces, and it is parsed with the project's
				// versification.
				string strRef = param.Replace("_", " ");
				VerseRef reference = new VerseRef(strRef, ScriptureText.Settings.Versification);
				ParatextBase.MainWindow.BaseWindows.GotoReference(reference);
			}
			else if (target == "edit")
			{
				// The parameter holds a project id and a reference separated by '|', as in
				// "id|GEN_1:1". References reload only if the edit dialog returns OK.
				string[] parts = param.Split('|');
				string strRef = parts[1].Replace("_", " ");
				HexId prjId = HexId.FromStr(parts[0]);
				ScrText scrText = ScrTextCollection.GetById(prjId);
				VerseRef reference = new VerseRef(strRef, scrText.Settings.Versification);
				bool autosaveEdits = DependencyLookup.Get<IParatextUserSettings>().TextForm_AutoSaveChanges;
				using (var form = new EditScrTextForm(scrText, reference, true, autosaveEdits))
				{
					if (form.ShowDialog() == DialogResult.OK)
						LoadReferencesDisplay(true);
				}
			}
			else if (target == "showall")
			{
				// Lifts the limit on how many occurrences are listed, then redraws without forcing
				// a reload.
				limitCountOfOccurrences = false;
				LoadReferencesDisplay(false);
			}

			// Once either outside-range flag is set, the renderings count label and its tooltip
			// are cleared.
			if (showReferencesOutsideOfVerseRange || showReferencesOutsideOfCreatedBooks)
			{
				lblRenderingsCount.Text = "";
				lblRenderingsCount.ToolTipText = "";
			}
		}

		private void renderingsPane_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// Both link kinds below open the rendering editor for the project id after the colon.
			// That id is parsed with FromStrSafe, and the references pane is then redrawn.
			e.Cancel = true;

			int colon = e.Target.IndexOf(':');
			string target = (colon >= 0) ? e.Target.Substring(0, colon) : e.Target;
			HexId prjId = HexId.FromStrSafe((colon >= 0) ? e.Target.Substring(colon + 1) : null);
			if (target == "renderings")
			{
				btGridLogic.EditRenderings(btGrid.SelectedTerm, ScrTextCollection.GetById(prjId), disabledDisplay, false);
				LoadReferencesDisplay(false);
			}
			if (target == "glossary")
			{
				btGridLogic.EditRenderings(btGrid.SelectedTerm, ScrTextCollection.GetById(prjId), disabledDisplay, false);
				LoadReferencesDisplay(false);
			}
		}

		private void btnSelectComparativeTexts_Click(object sender, EventArgs e)
		{
			SelectComparativeTexts();
		}

		private void wordPrefixesAndSuffixesStripMenuItem_Click(object sender, EventArgs e)
		{
			btGridLogic.ChooseSuffixesAndPrefixes();
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void selectTermsListToolStripMenuItem_Click(object sender, EventArgs e)
		{
			btGridLogic.SelectBiblicalTermList();
		}

		private void editBiblicalTermToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The permission check comes first, and the references pane is redrawn so the edited
			// term's data is shown.
			if (WarnIfNotAllowed(ScriptureText))
				return;
			btGridLogic.EditBiblicalTerm(btGrid.SelectedTerm);
			LoadReferencesDisplay(false);
		}

		private void addToProjectBiblicalTermsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The permission check comes first, and the references pane is redrawn after the terms
			// are added.
			if (WarnIfNotAllowed(ScriptureText))
				return;
			btGridLogic.AddToProjectBiblicalTermsList();
			LoadReferencesDisplay(false);
		}
	}
}
