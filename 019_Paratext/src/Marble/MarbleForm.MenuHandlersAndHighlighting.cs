using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Adaptor;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.EditMenu;
using Paratext.FormattedEditor;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.Marble
{
	/// ----------------------------------------------------------------------------
	/// <summary>
	/// The Marble add-in
	/// </summary>
	/// ----------------------------------------------------------------------------
	public partial class MarbleForm : ParatextWindowWithMenus, IHandleListSelection, IZoomable, IMarbleWindow, IUpdateMenus
	{

		#region Public Methods

		private void copyrightInformationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var info = new StringBuilder();
			if (currentScrText != null)
			{
				// Removes trailing '+' characters from the project name before it is shown.
				info.AppendLine(currentScrText.Name.TrimEnd('+') + " - " + currentScrText.Settings.FullName);
				var shortCopyright = currentScrText.Settings.GetSetting("ShortCopyright", "", true);
				if (string.IsNullOrEmpty(shortCopyright))
					shortCopyright = currentScrText.Settings.Copyright;
				info.AppendLine(shortCopyright).AppendLine();
			}
			info.AppendLine("Semantic Dictionary of Biblical Hebrew");
			info.AppendLine("© 2000-2019 ElleTro").AppendLine();
			info.AppendLine("Semantic Dictionary of Biblical Greek");
			info.AppendLine("© 2017-2019 ElleTro").AppendLine();
			info.AppendLine(@"All Creatures Great and Small: Living Things in the Bible, Edward R. Hope");
			info.AppendLine("© 2005 ElleTro").AppendLine();
			info.AppendLine(@"The Works of Their Hands: Man-made Things in the Bible, Ray Pritz");
			info.AppendLine("© 2009 ElleTro").AppendLine();
			info.AppendLine(@"Each According to Its Kind: Plants and Trees in the Bible, Robert Koops");
			info.AppendLine("© 2012 ElleTro").AppendLine();
			info.AppendLine("Source word mapping data for ESV16, NBS11, RVR60, ARA93");
			info.AppendLine("© ElleTro").AppendLine();
			info.AppendLine("Source word mapping data for NIV, RSV, NRSV, RCUV");
			info.AppendLine("© Global Bible Initiative").AppendLine();
			Alert.Show(this, info.ToString(),
				Localizer.Str("MarbleForm_30", "Copyright Information"));
		}

		private void infoIconBtn_Click(object sender, EventArgs e)
		{
			MarbleGuideForm.ToggleGuide(this);
		}

		private void btnHighlight_Click(object sender, EventArgs e)
		{
			// Toggles the button first so the saved highlight flags include this click.
			ToggleHighlightButton((ToolStripButton) sender);
			if (trackedProject != null)
				UserViewSettingManager.SetTermHighlighting(trackedProject, selectedMarbleTermHighlight);
			// While loading, only the setting is stored and the text is not redrawn.
			if (IsLoading) return;
			// Reloading the text would otherwise reset the scroll position.
			ScrollPositionRestorer restorer = new ScrollPositionRestorer(htmlScrDisplay);
			LoadText(false);
			restorer.Restore();
		}

		private void showFootnotesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetFootnotePane(!showFootnotesToolStripMenuItem.Checked);
		}

		private void SetFootnotePane(bool toOpen)
		{
			showFootnotesToolStripMenuItem.Checked = toOpen;
			scrSplitContainer.Panel2Collapsed = !toOpen;
		}

		private void showGlossesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The menu item checks itself on click, so its new state is saved before the data is
			// cleared and reloaded.
			UpdateSettings();
			showTranslationsCol = showTranslationsToolStripMenuItem.Checked;
			ClearData();
			LoadText(false);
		}

		private void hebrewScriptToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Clicking an already checked option does nothing, so one of the three Hebrew options
			// always stays checked.
			if (hebrewScriptToolStripMenuItem.Checked)
				return;
			hebrewScriptToolStripMenuItem.Checked = true;
			hebrewTransliterationToolStripMenuItem.Checked = false;
			bothHebrewTransliterationAndScriptToolStripMenuItem.Checked = false;
			UpdateSettings();

			ClearData();
			LoadText(false);
		}

		private void hebrewTransliterationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (hebrewTransliterationToolStripMenuItem.Checked)
				return;
			hebrewTransliterationToolStripMenuItem.Checked = true;
			hebrewScriptToolStripMenuItem.Checked = false;
			bothHebrewTransliterationAndScriptToolStripMenuItem.Checked = false;
			UpdateSettings();

			ClearData();
			LoadText(false);
		}

		private void bothHebrewTransliterationAndScriptToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (bothHebrewTransliterationAndScriptToolStripMenuItem.Checked)
				return;
			bothHebrewTransliterationAndScriptToolStripMenuItem.Checked = true;
			hebrewTransliterationToolStripMenuItem.Checked = false;
			hebrewScriptToolStripMenuItem.Checked = false;
			UpdateSettings();

			ClearData();
			LoadText(false);
		}

		/// <summary>
		/// Works like the Hebrew options: the three Greek items are mutually exclusive.
		/// </summary>
		private void greekScriptToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (greekScriptToolStripMenuItem.Checked)
				return;
			greekScriptToolStripMenuItem.Checked = true;
			greekTransliterationToolStripMenuItem.Checked = false;
			bothGreekTransliterationAndScriptToolStripMenuItem.Checked = false;
			UpdateSettings();

			ClearData();
			LoadText(false);
		}

		private void greekTransliterationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (greekTransliterationToolStripMenuItem.Checked)
				return;
			greekTransliterationToolStripMenuItem.Checked = true;
			greekScriptToolStripMenuItem.Checked = false;
			bothGreekTransliterationAndScriptToolStripMenuItem.Checked = false;
			UpdateSettings();

			ClearData();
			LoadText(false);
		}

		private void bothGreekTransliterationAndScriptToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (bothGreekTransliterationAndScriptToolStripMenuItem.Checked)
				return;
			bothGreekTransliterationAndScriptToolStripMenuItem.Checked = true;
			greekTransliterationToolStripMenuItem.Checked = false;
			greekScriptToolStripMenuItem.Checked = false;
			UpdateSettings();

			ClearData();
			LoadText(false);
		}

		private void showFoundStatusToolStripMenuItem_Click(object sender, EventArgs e)
		{
			UpdateSettings();
			showFoundCol = showFoundStatusToolStripMenuItem.Checked;
			ClearData();
			LoadText(false);
		}

		private void findToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (currentScrText == null)
				return;
			// Null-safe throughout, so a missing document or selection passes null as the selected
			// text.
			var selection = HtmlUtilities.GetSelection(htmlScrDisplay?.HtmlDocument2)?.text;
			// With no filtered token, the Find tab is forced open.
			StartFindCommand(selection, FilteredToken, FilteredToken == null);
		}

		private void exportTermMappingToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (currentScrText == null) return;
			if (TrackedProject == null) return;
			int minBookNum = currentScrText.BooksPresentSet.FirstSelectedBookNum;
			int maxBookNum = currentScrText.BooksPresentSet.LastSelectedBookNum;
			int startBookNum = minBookNum;
			int endBookNum = maxBookNum;
			string btListName = TermsList.Info.FileName;
			btListName = InputBoxForm.Show(this, "Please enter the name you want to call this Biblical Terms list in the output.\n"
				+ "Defaults to the actual name of the selected project's Biblical Terms list: " + TermsList.Info.FileName,
				"Enter Biblical Terms list name", btListName);
			if (btListName == null) return;
			// An empty answer falls back to the list's real file name; null (cancel) already
			// returned above.
			btListName = !string.IsNullOrEmpty(btListName) ? btListName : TermsList.Info.FileName;
			string rangeError = "Must enter book number range in format startNum-endNum.";
			string mapOutput = InputBoxForm.Show(this, "Please enter book numbers for the books you want to analyze in the following format:\n"
				+ "startNum-endNum (1-66 for OT/NT, 1-39 for OT, 40-66 for NT)\n"
				+ "Defaults to the defined books for this ER: " + minBookNum + "-" + maxBookNum
				+ " (" + currentScrText.BooksPresentSet.Count + " books)", "Enter Book Number Range for ER to BT Mapping",
				minBookNum + "-" + maxBookNum, null, null,
				(string bookNumString) => {

					if (string.IsNullOrEmpty(bookNumString) || !bookNumString.Contains("-"))
						return rangeError;

					string[] bookNumRange = bookNumString.Split('-');
					if (bookNumRange.Length != 2)
						return rangeError;

					if (int.TryParse(bookNumRange[0], out int bookNumStart) && int.TryParse(bookNumRange[1], out int bookNumEnd))
					{
						if (bookNumStart < minBookNum || bookNumEnd > maxBookNum)
							return "Entered book numbers out of range. Please enter numbers between " + minBookNum + " and " + maxBookNum + ", inclusive.";
						if (bookNumEnd < bookNumStart)
							return "Starting book number must be less than or equal to ending book number.";

						// The validator runs inside the dialog and narrows the captured start/end.
						// The checks above keep the entered range within min..max, so these
						// results are the entered numbers.
						startBookNum = Math.Max(startBookNum, bookNumStart);
						endBookNum = Math.Min(endBookNum, bookNumEnd);

					}
					else return rangeError;
					return null;

				});

			// Null means the dialog was cancelled. The returned string itself is not used again;
			// the range comes from the captured start/end values.
			if (mapOutput == null) return;
			AlertResult confirmFileReadResult = Alert.Show(this, "Does " + btListName + " have Paratext Biblical Terms Hebrew encoding? If it is an official Paratext Biblical Terms list, please answer yes (this is most likely). If it is a Biblical Terms list that uses ETCBC encoding like ER data, please answer no.", "Confirm whether this Biblical Terms list uses Paratext encoding", AlertButtons.YesNoCancel, AlertLevel.Warning, AlertDefaultButton.First);
			// Only Yes means Paratext Hebrew encoding; No means the list uses ETCBC encoding like
			// the ER data. Cancel stops the export before any analysis.
			bool assumeParatextHebrew = confirmFileReadResult == AlertResult.Yes;
			if (confirmFileReadResult == AlertResult.Cancel) return;
			string sectionNumsNoName = "";
			// Section labels are used only when the range matches these exact book spans; any
			// other span is labelled "Books". sectionNumsNoName is therefore never empty at the
			// next line.
			if (startBookNum == 1 && endBookNum == 39) sectionNumsNoName = "OT";
			else if (startBookNum == 40 && endBookNum == 66) sectionNumsNoName = "NT";
			else if (startBookNum == 67 && endBookNum == 83) sectionNumsNoName = "DC";
			else sectionNumsNoName = "Books";
			string bookRange = ((!string.IsNullOrEmpty(sectionNumsNoName) ? sectionNumsNoName + " " : "") + (startBookNum) + "-" + endBookNum);

			Stopwatch sw = new Stopwatch();
			sw.Start();
			ErToBtMapping erToBtMapping = new ErToBtMapping(this, btListName, assumeParatextHebrew, currentScrText, startBookNum, endBookNum);
			erToBtMapping.Analyze();
			sw.Stop();
			TimeSpan analyzeTime = sw.Elapsed;
			// Shows hours:minutes:seconds.hundredths; the milliseconds are divided by 10 to get
			// two digits. For example, 1.234 s shows as 00:00:01.23.
			string timeOneParse = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", analyzeTime.Hours, analyzeTime.Minutes, analyzeTime.Seconds, analyzeTime.Milliseconds / 10);

			// Reset, not Restart-free reuse: each phase is timed on its own, and Analyze must
			// finish before Sort.
			sw.Reset();
			sw.Start();
			erToBtMapping.Sort();
			sw.Stop();
			TimeSpan sortTime = sw.Elapsed;
			string timeSortAll = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", sortTime.Hours, sortTime.Minutes, sortTime.Seconds, sortTime.Milliseconds / 10);

			// Output goes to the process's current directory, so the location depends on how the
			// program was started. The same names are reused for the same inputs, so a repeat
			// export writes to the same files.
			string folderPath = Environment.CurrentDirectory;
			string fileNameBase = "ErToBtMappingResults " + currentScrText.Name + " to " + btListName + " on " + bookRange;
			string csvFileName = fileNameBase + ".txt";
			string xmlFileName = fileNameBase + ".xml";
			string csvFile = Path.Combine(folderPath, csvFileName);
			string xmlFile = Path.Combine(folderPath, xmlFileName);
			Alert.Show(this, "Mapping complete after " + timeOneParse + " and sorting complete after " + timeSortAll + ".  Ready to output results in directory " + folderPath + " at " + csvFileName + " and " + xmlFileName + "?", Localizer.Str("MarbleForm_31", "ER Term Mapping to BT list"), AlertButtons.OK, AlertLevel.Info);

			sw.Reset();
			sw.Start();
			erToBtMapping.PrintAnalysis(csvFile, xmlFile);
			sw.Stop();
			TimeSpan printTime = sw.Elapsed;
			string timePrint = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", printTime.Hours, printTime.Minutes, printTime.Seconds, printTime.Milliseconds / 10);
			Alert.Show(this, "Output complete after " + timePrint + ".", Localizer.Str("MarbleForm_32", "ER Term Mapping to BT list"), AlertButtons.OK, AlertLevel.Info);
		}

		private void btnClearFilter_MouseEnter(object sender, EventArgs e)
		{
			themeExtender.SetThemeImage(btnClearFilter, "close_mouseover");
		}

		private void btnClearFilter_MouseLeave(object sender, EventArgs e)
		{
			themeExtender.SetThemeImage(btnClearFilter, "close");
		}

		private void btnFound_MouseEnter(object sender, EventArgs e)
		{
			Cursor = Cursors.Hand;
			// A checked button has its checked color dimmed on hover and is repainted with
			// Invalidate. An unchecked button's back color is changed instead.
			if (btnFound.Checked)
			{
				btnFound.CheckedBackColorName = "background_gray_dimmed";
				btnFound.Invalidate();
			}
			else
				themeExtender.SetThemeBackColor(btnFound, "background_dark_gray");
		}

		private void btnFound_MouseLeave(object sender, EventArgs e)
		{
			Cursor = Cursors.Arrow;
			if (btnFound.Checked)
			{
				btnFound.CheckedBackColorName = "background_dark_gray";
			}
			else
				themeExtender.SetThemeBackColor(btnFound, "background_gray_dimmed");
		}

		private void btnMissing_MouseEnter(object sender, EventArgs e)
		{
			Cursor = Cursors.Hand;
			if (btnMissing.Checked)
			{
				btnMissing.CheckedBackColorName = "background_orange_dimmed";
				btnMissing.Invalidate();
			}
			else
				themeExtender.SetThemeBackColor(btnMissing, "background_orange");
		}

		private void btnMissing_MouseLeave(object sender, EventArgs e)
		{
			Cursor = Cursors.Arrow;
			if (btnMissing.Checked)
				btnMissing.CheckedBackColorName = "background_orange";
			else
				themeExtender.SetThemeBackColor(btnMissing, "background_orange_dimmed");
		}

		private void btnResearchTerms_MouseEnter(object sender, EventArgs e)
		{
			Cursor = Cursors.Hand;
			if (btnResearchTerms.Checked)
			{
				btnResearchTerms.CheckedBackColorName = "background_bluer_dimmed";
				btnResearchTerms.Invalidate();
			}
			else
				themeExtender.SetThemeBackColor(btnResearchTerms, "background_dark_bluer");
		}

		private void btnResearchTerms_MouseLeave(object sender, EventArgs e)
		{
			Cursor = Cursors.Arrow;
			if (btnResearchTerms.Checked)
			{
				btnResearchTerms.CheckedBackColorName = "background_dark_bluer";
				// For this button both the checked color and the back color are set on leave.
				themeExtender.SetThemeBackColor(btnResearchTerms, "background_dark_bluer");
			}
			else
				themeExtender.SetThemeBackColor(btnResearchTerms, "background_bluer_dimmed");
		}

		private void CreateViews()
		{
			HtmlEditorAdaptorOptions editorOptions = new  HtmlEditorAdaptorOptions();
			editorOptions.FirefoxOptions = new FirefoxHtmlEditorOptions();
			editorOptions.FirefoxOptions.WhiteSpacePreWrap = false;
			editorOptions.FirefoxOptions.CopyPasteImplementation = new LimitedLengthCopyImplemenation();
			htmlScrDisplay = new HtmlEditorAdaptor(editorOptions);
			scrSplitContainer.Panel1.Controls.Add(htmlScrDisplay);
			SetHtmlDisplayProperties(htmlScrDisplay, "htmlScrDisplay",
				HtmlDisplay_BeforeNavigate);
			htmlScrDisplay.HtmlEvent += HtmlDisplay_HtmlEvent;

			// A new copy handler is set because the options object is shared by both editors, so
			// each editor gets its own instance.
			editorOptions.FirefoxOptions.CopyPasteImplementation = new LimitedLengthCopyImplemenation();
			htmlFootnotes = new HtmlEditorAdaptor(editorOptions);
			scrSplitContainer.Panel2.Controls.Add(htmlFootnotes);

			SetHtmlDisplayProperties(htmlFootnotes, "htmlFootnotes",
				HtmlFootnote_BeforeNavigate);
			htmlFootnotes.HtmlEvent += HtmlFootnote_HtmlEvent;


			// The close button collapses the footnote pane and also unchecks its menu item, the
			// same as SetFootnotePane(false), so the two stay in step.
			CollapsibleMultipaneControl.AddButtonHelper(scrSplitContainer, CollapsibleMultipaneControl.CloseButton,
				(obj, evnt) =>
				{
					scrSplitContainer.Panel2Collapsed = true;
					showFootnotesToolStripMenuItem.Checked = false;
					htmlScrDisplay.Focus();
				}, 0);
		}

		private void TabFocusChanged(HtmlEventArgs e)
		{
			// Any focus inside this tab clears the last active editor.
			if(e.Event.EventType == "focusin")
				lastActiveEditor = null;
		}

		private void UpdateSettings()
		{
			// Each assignment writes the persisted setting and the field together. "Both" sets the
			// script and transliteration flags to true.
			showHebrewScript = Paratext.Properties.Settings.Default.MarbleShowHebrewScript =
				hebrewScriptToolStripMenuItem.Checked || bothHebrewTransliterationAndScriptToolStripMenuItem.Checked;
			showHebrewTransliteration = Paratext.Properties.Settings.Default.MarbleShowHebrewTransliteration =
				hebrewTransliterationToolStripMenuItem.Checked || bothHebrewTransliterationAndScriptToolStripMenuItem.Checked;
			showGreekScript = Paratext.Properties.Settings.Default.MarbleShowGreekScript =
				greekScriptToolStripMenuItem.Checked || bothGreekTransliterationAndScriptToolStripMenuItem.Checked;
			showGreekTransliteration = Paratext.Properties.Settings.Default.MarbleShowGreekTransliteration =
				greekTransliterationToolStripMenuItem.Checked || bothGreekTransliterationAndScriptToolStripMenuItem.Checked;
			Paratext.Properties.Settings.Default.MarbleShowFoundStatuses = showFoundStatusToolStripMenuItem.Checked;
			Paratext.Properties.Settings.Default.MarbleShowGlosses = showTranslationsToolStripMenuItem.Checked;
		}

		private void StartFindCommand(string selectedText, MarbleToken selectedToken, bool forceFindTab)
		{
			using (FindReplaceForm srf = FindReplaceForm.CreateEnhancedResourceFindReplaceForm(currentScrText,
				Reference, selectedText, selectedToken, UseTransliteratedForm, this, forceFindTab))
				srf.ShowDialog();
		}


		private void SelectTrackedProject()
		{
			var previousTrackedProjectName = trackedProject?.Name;

			// First see if we already have a tracked project.
			if (trackedProject != null)
			{
				// Re-applies the existing project by Guid and name, so its state is refreshed
				// rather than kept as is.
				SetTrackedProject(trackedProject.Guid, trackedProject.Name);
			}
			else
			{
				// A restored window with no tracked project stays with none rather than guessing
				// one.
				if (IsWindowRestored)
				{
					ClearTrackedProject();
				}
				else if (string.IsNullOrEmpty(previousTrackedProjectName))
				{
					// If the last active text window is one of the open projects then make that the tracked project.
					// Otherwise, if there's only one project, use that.
					var openProjectList = OpenProjects.ToList();
					if (openProjectList.Contains(MainForm.Current.ActiveScriptureText))
						SetTrackedProject(MainForm.Current.ActiveScriptureText.Guid, MainForm.Current.ActiveScriptureText.Name);
					else if (openProjectList.Count == 1)
						SetTrackedProject(openProjectList[0].Guid, openProjectList[0].Name);
					else
						ClearTrackedProject();
				}
			}
			// The Found and Missing highlights need a tracked project to compare against, so both
			// buttons are disabled without one.
			btnFound.Enabled = trackedProject != null;
			btnMissing.Enabled = trackedProject != null;
		}

		/// <summary>
		/// Sets the word/phrase filter to the token with the given id
		/// </summary>
		/// <param name="tokenId"></param>
		private void SetFilteredToken(string tokenId, bool scrollToVerse = true)
		{
			// The token is stored as FilteredToken before the check, so it stays set even when the
			// method returns early below.
			MarbleToken token = FilteredToken = currentChapter.FindById(tokenId);
			// A token with no lexical links cannot be filtered; the method returns before changing
			// the filter id or the view.
			if (String.IsNullOrEmpty(token?.LexicalLinks))
				return;

			FilteredTokenId = tokenId;

			StringBuilder lemmaBuilder = GetLemmaString(token);

			// For "x;y;" this gives "x y".
			FilteredLemma = lemmaBuilder.ToString().Replace(';', ' ').Trim();
			FilterClickedFrom = FilterOrigin.ScripturePane;
			// Remove square brackets from original to account for partially restored or added text in the source verse
			string filteredSource = token.SourceText;

			// Don't remove square brackets for OT
			if (!Canon.IsBookOT(Reference.BookNum))
				filteredSource = filteredSource.ReplaceAll(brackets, "");

			FilteredSource = filteredSource;

			SetActiveTerm(token, true);

			// Forward/reverse relation changes after we've filtered at the term level,
			// so that both directions show up.  Revert to sense level relation switch
			// for concern of performance with big data sets & caching, because of
			// backward/forward relation switching.
			if (cbx_BottomPaneFilter.Items.Count < 4)
			{
				cbx_BottomPaneFilter.Items.Add(senseScopeFilterStr);
				lastScopeIndex = cbx_BottomPaneFilter.SelectedIndex;
				cbx_BottomPaneFilter.SelectedIndex = 3;
				cbx_BottomPaneFilter.Enabled = false;
			}

			ClearData();
			QueueRedrawActiveTab(true);
			// Scrolling runs in the reload callback, after the new content exists.
			ReloadDisplay(false, () =>
			{
				if (scrollToVerse)
					ScrollToVerse();
			});
		}

		private void SetFilterTooltips()
		{
			filterToolTip.RemoveAll();
			textBoxToolTip.RemoveAll();
			filterToolTip.SetToolTip(btnClearFilter,
				Localizer.Str("MarbleForm_33", "Turn off word/phrase filter"));
			filterToolTip.SetToolTip(cbx_BottomPaneFilter, Localizer.Str("MarbleForm_34", "Verses filter"));

			if (isTextFilterActive)
			{
				textBoxToolTip.ToolTipTitle = Localizer.Str("MarbleForm_35", "Word/phrase filter");
				string showingFilteredView = Localizer.Str("MarbleForm_36", "Surface form: {0}");
				textBoxToolTip.SetToolTip(filterBox, string.Format(showingFilteredView, FilteredTranslit?.Replace(';', ' ')));
			}
		}

		private static IHTMLTxtRange CreateRange(IHTMLElement verseElement, int startPos, int length)
		{
			var startPtr = verseElement.GetStartPointer();
			// Both seeks count USFM positions. The end pointer is a copy of the start and is moved
			// by length from there, so it lands length positions after startPos. Either seek
			// failing yields null and no range.
			if (!UsfmHtmlUtilitiesUI.SeekUsfmPosition(startPtr, startPos))
				return null;
			var endPtr = HtmlUtilities.DuplicatePointer(startPtr);
			if (!UsfmHtmlUtilitiesUI.SeekUsfmPosition(endPtr, length))
				return null;

			return startPtr.GetRangeFromPointers(endPtr);
		}

		private static string GetDisplayedText(IHTMLElement verseElement)
		{
			StringBuilder retVal = new StringBuilder();
			var chapterPointer = verseElement.GetStartPointer();

			// REVIEW: On Linux, we've had multiple problems with the class attribute. There have been
			// several places where we have used GetAttribute("class") as a substitute for getting the
			// className and they have failed inconsistently, often returning "undefined" instead
			// of the actual class name.
			IHTMLElement currentElement = null;
			var isFirstGraph = true;
			// Walks forward from the verse start. Nested nodes are read only once because only
			// elements whose parent differs from the last appended element are read.
			foreach (var graph in HtmlUtilities.NextElements(chapterPointer))
			{
				if (graph.parentElement != currentElement)
				{
					// Each div adds one newline and nothing else, so displayed-text offsets treat
					// a div as a single character.
					if (graph.tagName?.Equals("div", StringComparison.OrdinalIgnoreCase) ?? false)
					{
						// The continue skips setting isFirstGraph and currentElement, so a leading
						// div does not count as the first element of the verse.
						retVal.Append("\n");
						continue;
					}

					// We've thought of detecting that we hit a new paragraph by checking whether
					// it had the USFM_START attribute, but that would be a wrong-headed approach.
					// Paragraphs are divs, but for display purposes we don't want them to create
					// newlines. The technique used above (using only divs as our newline-detector)
					// seems better. But if we start running into splits of words that might
					// span multiple paragraphs, we may need to revisit this.

					// We want to stop reading when we hit a new verse (meaning we read the whole verse)
					// Note that we use the same logic in GetRangeToSelect regarding finding the whole verse.
					if (!isFirstGraph)
						if (graph.tagName?.Equals("span", StringComparison.OrdinalIgnoreCase) ?? false)
							if (graph.className?.Contains("usfm_v") ?? false)
								break;

					// Make sure to add a space between words (or receive a space from the previous word)
					// so that we don't combine correct separate words when parsing for our filter range.
					if ((currentElement?.className?.Contains(researchableClassStr) ?? false)
						&& (graph.className?.Contains(researchableClassStr) ?? false))
							retVal.Append(" ");

					retVal.Append(graph.InnerText);
					currentElement = graph;
					isFirstGraph = false;
				}
			}

			return retVal.ToString();
		}

		private static IHTMLTxtRange AdjustSelectedRange(IHTMLElement versElement, IHTMLTxtRange range,
			string displayedText, string selectedText, int startPos)
		{
			// Returns null when no correction fits; callers must handle a null range.
			if (range.text.Length == selectedText.Length)
			{
				var i = 0;

				// If the selection contains a stray character (i.e. usually a word that contains a # or a \), then
				// the index of the range's text subset in the displayed verse may wrongly not match the index
				// of the actual word in the displayed text (verse) itself.
				// As such, we find the word's correct verse index but starting after the already found index (i.e. the stray char).
				// Therefore, we use sequential substrings of the same word to find its true position in the verse
				// and update the start/end position of the range accordingly.
				//
				// Because strange cases may still exist in which a substring exists in more than one place of the displayed verse,
				// we also increment size of the substring piece by piece until the initial position/index is beyond the word subset currently matched
				// in the displayed verse (i.e. our start pos).
				do
				{
					// Steps past the previous hit so the next IndexOf cannot return the same index
					// and loop forever.
					if (i > 0)
						i++;
					
					// Searches again from the last hit plus one, so a selected word that occurs
					// more than once in the verse moves forward to the occurrence nearest
					// startPos.
					i = displayedText.IndexOf(range.text, i, StringComparison.Ordinal);
				}
				while (i > 0 && i < startPos - selectedText.Length);

				// Can occur when the main view is loaded for a verse that differs from the Quick View verse for the same chapter.
				if (i < 0 || i > startPos)
					return null;

				// Moves both ends by the same amount, so the range keeps the selected length and
				// is shifted from the found offset to startPos. For example, i = 12 and startPos =
				// 15 moves both ends 3 characters.
				range.moveStart("character", startPos - i);
				range.moveEnd("character", startPos - i);
				return range;
			}
			else if (range.text.Length < selectedText.Length
				&& range.text == selectedText.Substring(0, range.text.Length))
			{
				range.moveEnd("character", selectedText.Length - range.text.Length);
				if (range.text == selectedText)
				{
					return range;
				}
			}

			return null;
		}

		/// <summary>
		/// Opens a QuickReferenceWindow for the given verse reference from the selected project
		/// </summary>
		private void OpenQuickReferenceWindow(BeforeNavigateEventArgs e)
		{
			var referenceUrl = e.Target;
			// Assumes the target starts with a 9-character prefix followed by an integer verse
			// number. Any other form makes int.Parse throw.
			var verseNum = int.Parse(referenceUrl.Substring(9));
			var verseRef = new VerseRef(verseNum, currentScrText.Settings.Versification);
			MainForm.Current.Windows.OpenQuickModeWindow(currentScrText, verseRef);
		}

		private bool IsClickOnScrollBar(IHTMLEventObj eventObj)
		{
			var scrollWidth = htmlScrDisplay.HtmlDocument2.GetBody().parentElement.offsetWidth;
			// A click whose X lies past the width of the document's root element is treated as a
			// click on the vertical scroll bar.
			return eventObj.ClientX > scrollWidth;
		}

		private static bool IsTextLink(IHTMLElement element)
		{
			if (element?.tagName?.ToLowerInvariant() != "a" || element.GetAttribute("href", 0) == null)
				return false;
			// The href is read twice; a null href was already rejected above, so ToString is safe
			// to call here.
			return element.GetAttribute("href", 0).ToString().StartsWith("textlink:", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Reloads the HTML Display and redraws the current tab's contents
		/// </summary>
		private void UpdateDisplayOnChange()
		{
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				// Passing true reloads the current chapter. This is necessary to update the
				// highlighted verse in both enhanced resource form and non enhanced resource form.
				// It doesn't hurt, either, to do this in non enhanced resource form.
				LoadText(true);
				QueueRedrawActiveTab(false, true, false);
			});
		}

		/// <summary>
		/// Called on form load and also when using the Marble highlight buttons
		/// Updates the size as well as the display and spacing of text in the button
		/// so that everything shows as the user would expect it to visually
		/// </summary>
		/// <param name="button"></param>
		private void UpdateHighlightButtonSize(ToolStripButton button)
		{
			// Needed to update size of button with text on form load
			button.AutoSize = true;
			// Switching AutoSize on and back off makes the button measure its text once, then stay
			// at a fixed size.
			button.AutoSize = false;
			UpdateHighlightButtonState(button);
		}

		/// <summary>
		/// Toggles the light yellow highlight colors for missing/found verse references
		/// in Marble Pane.  Defaults to being activated or toggled off for the missing refs
		/// highlight button.  Deactivate from the findings pane = off
		/// Call ReloadDisplay afterwards.
		/// </summary>
		private void ToggleHighlightButton(ToolStripButton button)
		{
			button.Checked = !button.Checked;
			UpdateHighlightButtonState(button);
		}

		private void UpdateHighlightButtonState(ToolStripButton button)
		{
			var highlightChange = button.Name switch
			{
				"btnMissing" => ProjectTermHighlight.Missing,
				"btnFound" => ProjectTermHighlight.Found,
				"btnResearchTerms" => ProjectTermHighlight.BookmarkedOrMatching,
				_ => ProjectTermHighlight.None
			};

			// Sets or clears only this button's flag and keeps the others. An unknown name maps to
			// None and leaves the flags unchanged.
			selectedMarbleTermHighlight = selectedMarbleTermHighlight.SetFlag(highlightChange, button.Checked);
			// The height is fixed after AutoSize has been toggled in UpdateHighlightButtonSize.
			button.Height = 18;
		}

		/// <summary>
		/// Gets the lemma string for the given MarbleToken.
		/// </summary>
		/// <remarks>
		/// Does dedupe of the LexicalIDs, fixes a rendering issue in which the LexicalIDs are shown in a list
		/// where the reference of one LexicalID doesn't match the one before it and leads to duplicate LexicalIDs
		/// within the same LexicalLink (but doesn't fix non-contiguous LexicalIDs; looks for contiguous grouping, so that
		/// a LexicalID that appears after another LexicalID is not marked as a dupe even if it is); the Contextual
		/// Lexical IDs yield blank Lexical IDs that are removed, for example in "b.851649.4.2:;b.851649.4.3:;c.1617.2001.238648:c.1617.2001.238648;"
		/// the first two do not generate rows in the find pane nor extend the bread crumb history.
		/// </remarks>
		/// <returns>Deduped, fixed Lexical ID string of contextual IDs, wordnet IDs, and book-specific LexicalIDs, followed by a delimiter</returns>
		private static StringBuilder GetLemmaString(MarbleToken token)
		{
			string prevRef = "";
			string[] lexicalLinkArray = token.LexicalLinks.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			StringBuilder lemmaBuilder = new StringBuilder();

			foreach (string lexicalLink in lexicalLinkArray)
			{
				string[] lexicalIdArray = lexicalLink.Split(':');

				// Takes the part after the first ':' as the lexical ID. A link with no ':' throws
				// here; the empty entry after a trailing ';' in LexicalLinks is removed by the split.
				string currentRef = lexicalIdArray[1];
				// Only adjacent repeats are dropped, so for "a:x;b:x;c:y;d:x" the result is
				// "x;y;x;". An empty ID is also dropped while prevRef is still the empty string it
				// starts with.
				if (!currentRef.Equals(prevRef)) // If not duplicate lexical ID, continue
				{
					lemmaBuilder.Append(lexicalIdArray[1]);
					lemmaBuilder.Append(';');
					prevRef = currentRef;
				}
			}

			// Leaves a trailing ';' after the last kept ID; SetFilteredToken turns every ';' into
			// a space and trims, so the filter string ends up space-separated.
			return lemmaBuilder;
		}
		#endregion
	}
}
