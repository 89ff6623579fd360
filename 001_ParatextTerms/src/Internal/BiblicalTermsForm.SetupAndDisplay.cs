/*
 * Restores and configures the Biblical terms window and renders the HTML panes for the selected
 * term. Setup is the entry point. On the first call it restores the saved memento or picks a
 * starting project; on later calls it changes project. It then hands off to SetupForProjects,
 * which rebuilds the HTML builder, filter adapter, grid and drag-drop wiring, treating projects[0]
 * as the main project and the rest as comparative texts. Memento restore rebuilds the projects
 * list and the missingProjects/missingResources lists, warning through a ribbon when any remain
 * missing. LoadReferencesDisplay guards against reentrant calls so that only the latest selected
 * term ends up rendered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base.ParatextWindows;
using Paratext.Base;
using Paratext.Base.SafeMode;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using Paratext.Base.Filters;
using Paratext.InternalShared.Terms;
using Paratext.LexicalContracts;
using Paratext.Terms.Internal.Filters;
using Adaptor;
using ParatextBase;
using Paratext.Base.CommonForms;
using Paratext.Base.AutoReplace;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Show bible terms which are useful to help correct spelling, etc. This is more Biblical
	/// Studies info than translation info
	/// </summary>
	internal partial class BiblicalTermsForm : ParatextWindowWithMenus, IZoomable, IBiblicalTermsWindow
	{
		/// <summary>Restores the projects of a memento.</summary>
		/// <param name="memento">The memento to restore the projects from</param>
		private void RestoreMementoProjects(BiblicalTermsFormMemento memento,
			IList<string> mementoProjects, IList<HexId> mementoProjectsById)
		{
			// Names and ids are paired by index, so a length mismatch discards the ids and the
			// lookups below get a null id.
			if (mementoProjectsById != null && mementoProjectsById.Count != mementoProjects.Count)
				mementoProjectsById = null;

			//Setup all the projects first
			missingProjects = memento.MissingProjects;
			// These fields are taken from the memento and then changed in place below.
			missingResources = memento.MissingResources;

			// find the missing projects that are now present
			List<ReferencedProject> missingProjs = missingProjects.Concat(missingResources).ToList();
			// Projects recorded as missing that are now in the collection, matched by Guid against
			// both missing lists.
			List<ScrText> foundProjs = ScrTextCollection
				.ScrTexts(IncludeProjects.All)
				.Where(x => missingProjs.Exists(m => m.ProjectId == x.Guid))
				.ToList();

			// Each recovered project is appended to both memento lists, keeping ids and names
			// aligned by index, so the loop below resolves it into projects; it is also dropped
			// from missingProjects.
			foreach (var scrText in foundProjs)
			{
				if (mementoProjectsById != null)
					mementoProjectsById.Add(scrText.Guid);
				mementoProjects.Add(scrText.Name);
				missingProjects.RemoveAll(x => x.ProjectId == scrText.Guid);
			}

			// Each saved entry is resolved by id and name. An unresolved entry found in the
			// memento's AllReferencedProjects goes to missingResources or missingProjects by
			// IsResource; one not listed there is skipped silently.
			for (int i = 0; i < mementoProjects.Count; i++)
			{
				string scrTextName = mementoProjects[i];
				// Gives a null id when the id list was discarded above.
				HexId scrTextId = mementoProjectsById?[i];
				var foundProj = ScrTextCollection.FindById(scrTextId, scrTextName);
				if (foundProj != null)
				{
					projects.Add(foundProj);
				}
				else
				{
					// Comparing with true treats a null AllReferencedProjects as no match.
					if (memento.AllReferencedProjects?.Any(x => x.ProjectName == scrTextName || x.ProjectId == scrTextId) == true)
					{
						var missingProj =
							memento.AllReferencedProjects.First(x => x.ProjectName == scrTextName || x.ProjectId == scrTextId);
						if (missingProj.IsResource)
							missingResources.Add(missingProj);
						else
							missingProjects.Add(missingProj);
					}
				}
			}

			// The warning ribbon is queued to the UI thread. Its handlers read the missingProjects
			// and missingResources fields when clicked, and dismissing it empties both lists.
			if (missingProjects.Any() || missingResources.Any())
			{
				// show a message about the missing projects
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					var winName = memento?.LocalizedName ?? "Unknown";
					var ribbonItem = new MissingProjectRibbonMessage(memento, winName,
						null, missingResources, missingProjects, RibbonMessageType.Warning, false, false);

					ribbonItem.SendReceiveClicked +=
						(o, e) => MainWindow.BaseWindows.DoSendReceive(missingProjects, true);
					ribbonItem.InstallResourcesClicked +=
						(o, e) => MainWindow.BaseWindows.DoInstallResources(missingResources, true);
					ribbonItem.MessageDismissedClicked += (o, e) =>
						ResetMissingProjectsAndResources();
					tableLayoutPanel2.Controls.Add(ribbonItem, 0, 0);
				});
			}
		}

		/// <summary>
		/// Entry point for showing the window: chooses the project set, applies filters, blocked
		/// actions and the current reference, and on later calls selects a requested term.
		/// </summary>
		private void Setup(string requestedTermId,
			VerseRef firstVerseRef, VerseRef lastVerseRef, VerseRef currentVerseRef,
			ScrText scrText, bool firstSetup, BiblicalTermsInfo termListOverride, bool clearFilters)
		{
			// A null id is stored as an empty string.
			this.requestedTermId = requestedTermId ?? "";

			if (firstSetup)
			{
				// With a saved memento, the passed project is added first and the saved state is
				// restored on top of it. The text filter is then cleared.
				if (Settings.Default.BiblicalTermsFormMemento != null)
				{
					if (scrText != null)
						projects.Add(scrText);
					RestoreMementoInternal(Settings.Default.BiblicalTermsFormMemento, false, termListOverride);
					textFilterAdapter.FilterText = "";
				}
				else
				{
					// Without a memento and without a passed project, the first project in the
					// collection is used; First throws if the collection is empty.
					var bestScrText = scrText ?? ScrTextCollection.ScrTexts(IncludeProjects.All).First();
					projects.Add(bestScrText);
					SetupForProjects(true, default, termListOverride);
				}
			}
			else
			{
				// Later calls switch project rather than rebuilding from saved settings.
				ChangeProjectInternal(scrText, termListOverride);
			}

			// Resets to the integrated list filter with the Everywhere location.
			if (clearFilters)
				UpdateFilter(TermsFactoryFilterType.Integrated, FactoryLocationFilterType.Everywhere);

			// specific verse ref range hint
			if (!firstVerseRef.IsDefault && !lastVerseRef.IsDefault)
				filterSelectionAdapter.UpdateVerseRangeFilter(firstVerseRef, lastVerseRef);

			// Set blocked actions
			btGridLogic.BlockedActions = BlockedAction.None;
			// The flags combine, so both actions are blocked when both menu items are blocked in
			// safe mode.
			if (SafeModeManager.Default.IsControlBlocked(addRenderingToolStripMenuItem))
				btGridLogic.BlockedActions = BlockedAction.AddRenderings;

			if (SafeModeManager.Default.IsControlBlocked(editRenderingsToolStripMenuItem))
				btGridLogic.BlockedActions |= BlockedAction.EditRenderings;

			// An empty text filter switches the filter item to book abbreviations from the terms.
			if (textFilterAdapter.FilterText == "")
				textFilterAdapter.SelectFilterItem(TextFilterType.BookAbbrevsFromTerms);

			// With no verse given, the reference follows the global active window, or the main
			// window when there is none.
			if (currentVerseRef.IsDefault)
			{
				Reference = (MainWindow.BaseWindows.GlobalActiveWindow?.Reference ?? MainWindow.Reference);
			}
			else
				Reference = (!currentVerseRef.IsDefault)
						? currentVerseRef
						: new VerseRef("MAT 1:1", scrText?.Settings.Versification);

			// filter and set GUI to reflect
			filterSelectionAdapter?.Update(Reference);

			// Only later setups with a non-empty requested id select a term in the grid.
			if (!firstSetup && requestedTermId != "")
			{
				btGrid.SelectTermById(requestedTermId);
			}
		}

		/// <summary>
		/// Rebuilds all per-project state. Projects no longer present are dropped; if none remain,
		/// the first available project is used, and First throws if there is none.
		/// </summary>
		private void SetupForProjects(bool resetFilter, VerseRef initialReference = default,
			BiblicalTermsInfo listToLoad = null)
		{
			// Ignore any projects that are no longer present

			projects.RemoveAll(p => !ScrTextCollection.IsPresent(p));
			if (projects.Count == 0)
				projects.Add(ScrTextCollection.ScrTexts(IncludeProjects.All).First());

			// Rebuilt on each call from the current projects and the installed font family names.
			htmlBuilder = new BiblicalTermsHTMLBuilder(projects,
				FontFamily.Families.Select(x => x.Name));

			// The adapter is recreated on reset or when none exists. The old filterUIManager is
			// disposed here, and the deferred block recreates it under the same reset condition.
			if (resetFilter || filterSelectionAdapter == null)
			{
				filterUIManager?.Dispose();
				filterSelectionAdapter = new TermFilterSelectionAdapter(projects[0],
					(locationFilter, filterManagers, filterState) =>
						new TermDefineFilterForm(locationFilter, btGridLogic, btGrid,
							filterManagers, filterState));

				if (!initialReference.IsDefault)
					filterSelectionAdapter.Update(initialReference);

				filterSelectionAdapter.FilterChanged += filterSelectionAdapter_FilterChanged;
			}

			// The settings project can differ from projects[0]; when their Guids differ,
			// disabledDisplay is set and passed to the grid.
			ScrText scrTextToUse = projects[0].SettingsScrText;

			// An override list on the grid logic takes precedence over the project's configured
			// list.
			btInfo = btGridLogic.BiblicalTermsOverride ?? scrTextToUse.Settings.BiblicalTermsListInfo;
			disabledDisplay = (projects[0].Guid != scrTextToUse.Guid);

			btGrid.Setup(projects[0], filterSelectionAdapter, initialReference, listToLoad, disabledDisplay);
			btGridLogic.UseMorphologyWhenMatchingRenderings = ScriptureText.Settings.MatchBasedOnStems;

			// Handlers are detached first so repeated calls never attach duplicates. They are
			// reattached only for a non-observer role on a project that is not a transliteration
			// with encoder.
			webBrowser.DragDropStarted -= webBrowser_DragDropStarted;
			webBrowser.DragEntered -= webBrowser_DragEntered;
			webBrowser.DragDropped -= webBrowser_DragDropped;
			// The renderings pane handler is detached from renderingsPane, where the attach below
			// puts it.
			renderingsPane.DragDropped -= renderingsPane_DragDropped;

			// Handle drag and drop
			if (ScriptureText.Permissions.HaveRoleNotObserver && ScriptureText.Settings.TranslationInfo.Type != ProjectType.TransliterationWithEncoder)
			{
				webBrowser.DragDropStarted += webBrowser_DragDropStarted;
				webBrowser.DragEntered += webBrowser_DragEntered;
				webBrowser.DragDropped += webBrowser_DragDropped;
				renderingsPane.DragDropped += renderingsPane_DragDropped;
			}

			// The remaining UI wiring is deferred to the UI thread and skipped if the form was
			// disposed in the meantime.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				if (IsDisposed)
					return;

				// do it only if not set yet or Filter reset needed
				if (resetFilter || filterUIManager == null)
				{
					// Binds the filter adapter to the filter combo boxes and the previous/next
					// buttons.
					filterUIManager = new FilterUIManager<Term>(filterSelectionAdapter,
						cmbxFilters, cmbxLocationFilters, btnPrevFilter, btnNextFilter);
				}

				textFilterAdapter.Setup(projects[0],
					btGrid.GreekFont, btGrid.HebrewFont, btGridLogic.TransliterateLemmas);

				// Passed by ref so the helper fields can be created or replaced.
				HtmlZoomHelper.SetZoomHelper(webBrowser, ref zoomHelperWebBrowser);
				HtmlZoomHelper.SetZoomHelper(renderingsPane, ref zoomHelperRenderingPane);

				autoReplaceActions.AllowInvisibleCharacters = scrTextToUse.Settings.AllowInvisibleChars;
				autoReplaceActions.ShowInvisibleCharacters = AutoReplaceSetting.Get(this,
					scrTextToUse, null);

				UpdateWindowTitle();
				UpdateMenuStatus();
			});
		}

		/// <summary>
		/// Picks the status label in priority order: no text-filter matches, empty grid, no current
		/// row, otherwise counts. The count of terms with a reference in a present book is cached
		/// and recomputed only when the list size or the books-present count changes. For example,
		/// 5000 terms, 2000 of them in present books and 12 rows shown give "12 of 2000 terms
		/// shown", with 5000 in the tooltip.
		/// </summary>
		private void ShowTermCount()
		{
			string label;
			string toolTip = "";

			// SetSelectTextBoxBackColor sets this color when a text filter is active and the grid
			// is empty.
			if (textFilterAdapter.FilterTextBackColor == noTermsMatchColor)
			{
				label = Localizer.Str(
					"No terms shown - Try changing the text shown in orange or other filters, above");
			}
			else if (btGrid.RowCount == 0)
			{
				label = Localizer.Str("No terms shown - Try different filters or a different list of terms");
			}
			else if (btGrid.CurrentRow == null)
			{
				label = Localizer.Str(
					"No term selected");
			}
			else
			{
				// Did the count of Biblical Terms or the books present change?
				if (lastBiblicalTermListCount != btGridLogic.AllBiblicalTerms.Count()
					|| lastBooksPresentCount != ScriptureText.Settings.BooksPresentSet.Count)
				{
					// yes, recount
					numberTermsAvailable = btGridLogic.AllBiblicalTerms.Count(
						t => t.References.Any(r =>
							ScriptureText.Settings.BooksPresentSet.IsSelected(r.VerseRef.BookNum)));

					// remember last count, and last book present count
					lastBiblicalTermListCount = btGridLogic.AllBiblicalTerms.Count();
					lastBooksPresentCount = ScriptureText.Settings.BooksPresentSet.Count;
				}

				label = string.Format(Localizer.Str("{0} of {1} terms shown"),
					btGrid.RowCount, numberTermsAvailable);
				toolTip = string.Format(Localizer.Str(
					"{0} out of {1} terms shown using current filters and books in this project\n(out of {2} total in all possible books for the selected list)"),
					btGrid.RowCount, numberTermsAvailable,
					btGridLogic.AllBiblicalTerms.Count());
			}

			lblTermCount.Text = label;
			lblTermCount.ToolTipText = toolTip;

			// Shows a note naming the owning project when the loaded list belongs to a different
			// project.
			var showNote = btGridLogic.BiblicalTerms != null
						   && btGridLogic.BiblicalTerms.IsDifferentProjectBiblicalTermsThan(ScriptureText);
			lblBtListNameFromOtherScrText.Visible = showNote;
			if (showNote)
			{
				lblBtListNameFromOtherScrText.Text =
					"* " + string.Format(Localizer.Str("{0} Project Biblical Terms file"),
						btGridLogic.BiblicalTerms.Info.ScrTextName);
			}
		}

		/// <summary>
		/// Button1 is Yes and also the default button; the marking runs under a progress display.
		/// </summary>
		private void MarkApprovedRenderingsAsValidSpellings()
		{
			var pairs = btGridLogic.GetApprovedRenderingsToBeMarkedAsValid();

			if (Alert.Show(this,
					string.Format(Localizer.Str(
						"You are about to mark {0} renderings as correctly spelled in the Wordlist. \r\n\r\nThis action cannot be undone. Please do not do this unless you have carefully reviewed the spelling of these {0} renderings.\r\n\r\nAre you sure you wish to continue?"),
						pairs.Count),
					Localizer.Str("Mark Renderings"), AlertButtons.YesNo,
					AlertLevel.Warning, AlertDefaultButton.Button1) ==
				AlertResult.Button1)
			{
				// Now perform the operation
				ProgressUtils.Execute(Localizer.Str("Initializing..."),
					() => btGridLogic.MarkApprovedRenderingsAsValidSpellings(pairs));
			}
		}

		/// <summary>
		/// Skipped when there is no list or no selected term. For example, Total 10, Found 6,
		/// Denied 1 and Missing 3 give "Expected in 10 verse(s): found in 6, denied in 1, missing
		/// in 3".
		/// </summary>
		private void ShowRenderingsCount()
		{
			if (btGridLogic.BiblicalTerms == null || btGrid.SelectedTerm == null)
				return;
			var counts = btGridLogic.CountsProvider.GetCountsFor(btGrid.SelectedTerm);
			string label;
			string toolTip = "";
			// A zero total shows a plain label and clears the tooltip.
			if (counts.Total == 0)
			{
				label = Localizer.Str("(No rendering occurrences)");
			}
			else
			{
				label = string.Format(Localizer.Str("Expected in {0} verse(s): found in {1}, denied in {2}, missing in {3}"),
					counts.Total, counts.Found, counts.Denied, counts.Missing);
				toolTip = string.Format(Localizer.Str("The selected term was expected to occur in {0} verses. At least one rendering was found in {1} of those verses.\nIt was manually denied (marked as OK) in {2} verses. It is still missing in {3} verses."),
					counts.Total, counts.Found, counts.Denied, counts.Missing);
			}
			lblRenderingsCount.Text = label;
			lblRenderingsCount.ToolTipText = toolTip;
		}

		/// <summary>
		/// Finds which project the current selection in the references pane belongs to. It reads
		/// the id from the enclosing cell's project reference. With no selection it falls back to
		/// the main project's Guid; a selection outside a tagged cell gives null.
		/// </summary>
		private HexId GetScrTextIdForCurrentSelection()
		{
			var selectedElement = webBrowser.HtmlDocument2?.GetSelection()?.createRange() as IHTMLTxtRange;

			if (selectedElement != null)
			{
				var projectReference = GetProjectReferenceForElement(selectedElement.parentElement());
				if (projectReference == null)
					return null;

				// Project reference is of sort projectId|projectName
				return HexId.FromStr(projectReference[0]);
			}

			// default to the main window ScriptureText if the selection could not be determined
			return ScriptureText?.Guid;
		}

		/// <summary>
		/// Climbs from the element's parent to the nearest td, comparing tag names
		/// case-insensitively, then reads the text after "projref=" up to the next space. For
		/// example, "projref=ab12|Proj class=x" yields ["ab12", "Proj"].
		/// </summary>
		private string[] GetProjectReferenceForElement(IHTMLElement srcElement)
		{
			if (srcElement == null)
				return null;
			IHTMLElement parent = srcElement.parentElement;
			while (parent != null && (parent.tagName == null || parent.tagName.ToLower() != "td"))
				parent = parent.parentElement;
			if (parent == null)
				return null;

			string html = parent.outerHTML;
			int index = html.IndexOf("projref=");
			if (index < 0)
				return null;
			// Skips past the eight characters of "projref=".
			index += 8;
			int valueEnd = html.IndexOf(' ', index);
			string projReferenceInHTML = html.Substring(index, valueEnd - index);
			string[] projectReference = projReferenceInHTML.Split('|');
			// Anything that does not split into exactly an id and a name gives null.
			if (projectReference.Length != 2)
				return null;

			return projectReference;
		}

		/// <summary>
		/// A non-null termRequested means a render is in progress. A reentrant call only records
		/// the newest term and returns, and the running loop re-renders until the term it rendered
		/// is still the latest requested.
		/// </summary>
		private void LoadReferencesDisplay(bool forceRenderingCountUpdate)
		{
			if (btGrid.SelectedTerm == null)
			{
				return;
			}

			if (termRequested != null)
			{
				termRequested = btGrid.SelectedTerm;
				return;
			}

			termRequested = btGrid.SelectedTerm;

			// Once set, this flag is not cleared here.
			if (forceRenderingCountUpdate)
				limitCountOfOccurrences = true;

			Term myTerm;

			do
			{
				myTerm = termRequested;
				LoadReferencesDisplayNonReentrant(myTerm);
			} while (myTerm != termRequested);

			termRequested = null;
		}

		const string emptyHtml = "<html><body></body></html>";

		/// <summary>
		/// Empties both panes, clearing an existing body in place and otherwise loading a minimal
		/// document.
		/// </summary>
		private void ClearHtmlPanels()
		{
			if (IsDisposed)
				return;

			HtmlEditorAdaptorWithoutWsPreWrap[] browsers = { webBrowser, renderingsPane };
			foreach (var browser in browsers)
			{
				if (browser.HtmlDocument2?.GetBody() != null)
					browser.HtmlDocument2.GetBody().innerHTML = string.Empty;
				else
					browser.LoadDocument(emptyHtml);
			}
		}

		/// <summary>
		/// Re-rendering the same term saves the scroll positions and restores them in finally, so a
		/// refresh keeps its place while a new term starts at the top. The cursor is reset even if
		/// building throws.
		/// </summary>
		private void LoadReferencesDisplayNonReentrant(Term myTerm)
		{
			if (myTerm == null)
				return;

			ScrollPositionRestorer scrollPositionRestorer = null;
			if (myTerm.Id == lastDisplayedTermId)
				// Save the scroll bar positions.
				scrollPositionRestorer = new ScrollPositionRestorer(webBrowser);
			lastDisplayedTermId = myTerm.Id;

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				var verseRefs = myTerm.VerseRefs().ToList();
				// The always-show-all menu item overrides the per-term range flag.
				referencesHtml = htmlBuilder.Build(new HtmlReferencesGenerator(), verseRefs, myTerm.Id,
					filterSelectionAdapter,
					showReferencesOutsideOfVerseRange || alwaysShowAllOccurrencesToolStripMenuItem.Checked,
					showReferencesOutsideOfCreatedBooks, limitCountOfOccurrences,
						btGridLogic.UseMorphologyWhenMatchingRenderings,
					autoReplaceActions.ShowInvisibleCharacters);
				webBrowser.LoadDocument(referencesHtml);
				renderingsPane.LoadDocument(htmlBuilder.BuildRenderingsPane(myTerm.Id,
					autoReplaceActions.ShowInvisibleCharacters));

				ShowRenderingsCount();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				scrollPositionRestorer?.Restore(); // Restore scroll bar positions.
			}
		}

		/// <summary>
		/// Keeps projects[0] as the main project and replaces the comparative texts with the
		/// dialog's choices. Study Bible additions are excluded from both the defaults and the
		/// list. On OK, the missing list is cleared, setup runs without resetting filters, and the
		/// display is reloaded.
		/// </summary>
		private void SelectComparativeTexts()
		{
			List<ScrText> defaultSelections = new List<ScrText>();
			for (int i = 1; i < projects.Count; i++)
			{
				if (!projects[i].Settings.IsStudyBibleAdditions)
					defaultSelections.Add(projects[i]);
			}

			using (var sListForm = new ScrTextListSelectionForm("", ScrTextCollection.ScrTexts(
				IncludeProjects.All).Where(p => !p.Settings.IsStudyBibleAdditions), defaultSelections))
			{
				if (sListForm.ShowDialog() == DialogResult.OK)
				{
					if (projects.Count > 1)
						projects.RemoveRange(1, projects.Count - 1);
					projects.AddRange(sListForm.Selections);
					missingProjects = new List<ReferencedProject>();
					SetupForProjects(false);
					LoadReferencesDisplay(true);
				}
			}
		}

		/// <summary>
		/// The info string is "id|reference" with underscores for spaces; for example,
		/// "ab12|GEN_1:1" gives reference "GEN 1:1". The lexical analyser is passed only when the
		/// target is the main project (reference equality), and the scroll position is kept across
		/// the change.
		/// </summary>
		private void DenyReference(string info, bool doDeny)
		{
			string[] parts = info.Split('|');
			string reference = parts[1].Replace("_", " ");
			ScrText projectToAddRenderingTo = ScrTextCollection.GetById(HexId.FromStr(parts[0]));

			var scrollPositionRestorer = new ScrollPositionRestorer(webBrowser); // To save and restore scroll position.

			BiblicalTermsGridControlLogic.DenyRendering(projectToAddRenderingTo,
				(projectToAddRenderingTo == ScriptureText) ? btGridLogic.LexicalAnalyser : null,
				btGrid.SelectedTerm, reference, doDeny);

			scrollPositionRestorer.Restore();
		}

		private void SetSelectTextBoxBackColor()
		{
			// We do not have a TextFilter going: the default color
			if (textFilterAdapter.FilterText == "")
				textFilterAdapter.FilterTextBackColor = Theme.Current.GetColor("background_window");
			else // Else, if we DO have a text filter going we set the BackColor to termsMatchColor if the btGrid has at least one row in the DataGridView - and noTermsMatchColor if there are no terms
				textFilterAdapter.FilterTextBackColor =
					btGrid.RowCount == 0
						? noTermsMatchColor
						: termsMatchColor;
		}

		/// <summary>
		/// Does nothing when the selected term is unchanged. Otherwise it resets both show-outside
		/// flags to their defaults for the new term before reloading.
		/// </summary>
		private void RebuildDisplay()
		{
			if (_currentTerm == btGrid.SelectedTerm)
				return;

			// default to not show the whole range of verses
			showReferencesOutsideOfVerseRange = alwaysShowAllOccurrencesToolStripMenuItem.Checked;
			showReferencesOutsideOfCreatedBooks = false;
			_currentTerm = btGrid.SelectedTerm;

			LoadReferencesDisplay(true);
			UpdateMenuStatus();
		}

		/// <summary>
		/// Handle printing the the web browser when it is ready
		/// </summary>
		private void HandlePrint(object sender, EventArgs e)
		{
			// Ignores ready-state changes until the browser is ready, then detaches itself so it
			// prints once. After printing it reloads the references HTML.
			if (!webBrowser.IsReady)
				return;

			// remove the handler
			webBrowser.ReadyStateChanged -= HandlePrint;

			webBrowser.Print(false);
			webBrowser.LoadDocument(referencesHtml);
		}

		/// <summary>
		/// Shows a warning if the project is a resource, the user is an observer or the project is a transliteration.
		/// </summary>
		/// <param name="scrText">project to check</param>
		/// <returns>true if there is no project or a warning was shown</returns>
		private static bool WarnIfNotAllowed(ScrText scrText)
		{
			// Evaluation stops at the first check that warns, so at most one warning is shown.
			if (scrText == null)
				return true;

			return scrText.WarnIfResource() || scrText.Permissions.WarnIfObserver() || scrText.WarnIfTransliteration();
		}

		/// <summary>
		/// Runs when the missing-project ribbon is dismissed.
		/// </summary>
		private void ResetMissingProjectsAndResources()
		{
			missingProjects = new List<ReferencedProject>();
			missingResources = new List<ReferencedProject>();
		}

		/// <summary>
		/// Saves the list of filtered and marked terms to the path the user specifies.
		/// </summary>
		private void SaveExportedList(IEnumerable<Term> termsToExport)
		{
			// The list is built before the path is asked for. A cancelled dialog returns null and
			// nothing is saved; the save itself runs through SaveWithMessage.
			BiblicalTerms listToSave = BiblicalTerms.CreateEmptyListForExport();
			listToSave.AddMultiple(termsToExport);

			var exportFilePath = SelectTermsListForm.GetExportFile(this, saveFileDialog);
			if (exportFilePath == null)
				return;

			SelectTermsListForm.SaveWithMessage(this,
				exportFilePath,
				() => BiblicalTerms.SaveExportedList(listToSave, exportFilePath));
		}
	}
}
