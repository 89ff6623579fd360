/*
 * Loads the selected enhanced resource's chapter for the current reference and turns its token
 * stream into HTML for the main text display and the footnote pane, together with the CSS, link
 * classes and tooltips that go with it. UpdateReference decides whether a reference change needs a
 * full chapter reload through LoadText or only a scroll and a partial clearing of the bottom tabs.
 * LoadText fetches the resource and chapter tokens, posts banner and toolbar updates to the UI
 * thread, rebuilds both displays and then refreshes the tabs. GetBody and GetTooltip read the
 * terms list, renderings and analyzer that SetTrackedProject loads and ClearTrackedProject clears.
 * The server update check runs on a background thread and is skipped while internet use is
 * restricted or if a check ran in the last 24 hours.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.Data.Terms;
using Paratext.Data.Themes;
using Paratext.EditMenu;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.Xml;
using SIL.Scripture;
using SIL.Xml;

namespace Paratext.Marble
{
    public partial class MarbleForm : ParatextWindowWithMenus, IHandleListSelection, IZoomable, IMarbleWindow, IUpdateMenus
    {
        /// <summary>
        /// Moves the window to a new reference. With no resource loaded, only the stored reference
        /// changes. Otherwise a new book or chapter clears the tabs and reloads the chapter, and
        /// LoadText then refreshes the tabs itself, so refChanged stays false on that path. A
        /// verse-only change, or a supplied scroll action, keeps the loaded chapter. It clears tab
        /// data only when the scope is the current verse or the section has changed, and then
        /// scrolls.
        /// </summary>
        private void UpdateReference(VerseRef newReference, bool scrollToNewReferenceForVerseOnlyChange = true, Action scrollToVerse = null)
		{
			if (currentScrText == null)
			{
				// Note that we're intentionally not using the property setter here to avoid refreshing twice
				base.Reference = newReference;
				return;
			}

			// Converts to the resource's versification first, so the book, chapter and verse
			// comparisons below and the stored reference all use the same scheme as the loaded
			// chapter.
			newReference.ChangeVersification(currentScrText.Settings.Versification);

			bool refChanged = false;
			// A default current reference means nothing has been shown yet, so this is treated
			// like visiting a new chapter.
			if (Reference.IsDefault || (Reference.Book != newReference.Book || Reference.ChapterNum != newReference.ChapterNum))
			{
				// newly visiting this chapter or maybe the first time
				ClearData();
				base.Reference = newReference;
				// The reference must be stored before LoadText, because LoadText reads Reference
				// to pick the chapter tokens.
				LoadText(false, scrollToVerse);
			}
			else if (Reference.Verse != newReference.Verse || scrollToVerse != null)
			{
				// navigating to a different verse in the same chapter
				refChanged = true;
				// Tab contents tied to a single verse are stale as soon as the verse changes, so
				// they are always cleared.
				if (currentScope == Scope.CurrentVerse)
					ClearData();
				else if (currentScope == Scope.CurrentSection)
				{
					if (currentChapter != null)
					{
						// Sections are compared only by their start. Moving within the same
						// section keeps the tab data and the stored boundaries.
						currentChapter.GetSectionBoundaries(newReference, out string sectionStartTemp, out string sectionEndTemp);
						if (!sectionStartTemp.Equals(sectionStart))
						{
							ClearData();
							sectionStart = sectionStartTemp;
							sectionEnd = sectionEndTemp;
						}
					}
					else
					{
						ClearData();
						// Without chapter tokens no section can be found, so the boundaries are
						// reset and the tabs are cleared.
						sectionStart = sectionEnd = null;
					}
				}
				base.Reference = newReference;
				if (scrollToNewReferenceForVerseOnlyChange)
				{
					if (scrollToVerse != null)
					{
						// A caller-supplied scroll action replaces the default ScrollToVerse and
						// runs directly on the display.
						htmlScrDisplay?.Perform(scrollToVerse);
					}
					else
					{
						// Do this asynchronously as otherwise it seems the content has not updated yet.
						// Doing this when the thread is idle also is important when the Marble window is behind the
						// Main window. Otherwise there is a flurry of Invokes.
						ProgressUtils.InvokeLaterOnIdle(() => htmlScrDisplay?.Perform(() => ScrollToVerse()));
					}
				}
			}
			// Only the verse-only path sets this. The chapter path refreshes the title and tabs
			// through LoadText.
			if (refChanged)
			{
				UpdateWindowTitle();
				UpdateReferenceForTabs();
			}
		}

        /// <summary>
        /// Tells every bottom tab that the reference changed, then updates the tab icons from their
        /// new item counts. It returns early when the form is disposed, since LoadText also calls
        /// it later from a posted action.
        /// </summary>
        private void UpdateReferenceForTabs()
		{
			if (IsDisposed)
				return;

            foreach (TabPage page in bottomPaneTabControl.TabPages)
                GetTabPageContent(page).ReferenceChanged();
            UpdateTabImages();
        }

        /// <summary>
        /// Scales an image to the fixed tab image size with a transparent background.
        /// </summary>
        private static Image FixTabImage(Image image)
        {
            return ImageUtils.MakeThumbnail(image, tabImageWidth, tabImageHeight, Color.Transparent);
        }

        /// <summary>
        /// Chooses an icon for each tab from its item count after the tabs have reacted to a
        /// reference change.
        /// </summary>
        private void UpdateTabImages()
        {
            for (int i = 0; i < bottomPaneTabControl.TabCount; i++)
            {
                TabPage page = bottomPaneTabControl.TabPages[i];
                // The image list holds two icons per tab: an even index for a tab with items and
                // an odd index for an empty one. For example, tab 2 uses image 4 when it has items
                // and image 5 when it is empty.
                page.ImageIndex = GetTabPageContent(page).ItemCount > 0 ? i*2 : i*2 + 1;
            }
        }

        /// <summary>
        /// Applies the shared layout and display settings to an HTML display. The navigate handler
        /// is attached only when one is given, and each call adds it again, so a display should be
        /// set up once.
        /// </summary>
        private static void SetHtmlDisplayProperties(HtmlEditorAdaptor display, string name,
            BeforeNavigateEventHandler eventMethod)
        {
            display.AutoSize = true;
            display.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            display.BackColor = Color.White;
            display.Dock = DockStyle.Fill;

            display.DocumentEncoding = EncodingType.Undefined;
            display.IsScrollBarShown = true;
            display.Location = new Point(0, 0);
            display.MultiLineTextWraps = false;
            display.Name = name;
            display.Size = new Size(284, 261);
            display.TabIndex = 0;
            display.WhiteSpacePreWrap = false;
            if (eventMethod != null)
				display.BeforeNavigate += eventMethod;
        }

        /// <summary>
        /// Loads the resource and chapter for the current reference and rebuilds the displays. With
        /// keepCurrentChapter set, the already loaded chapter tokens are reused when present. A
        /// disposed form, a default reference or no chosen resource clears the current and pending
        /// texts and updates only the title.
        /// </summary>
        private void LoadText(bool keepCurrentChapter = false, Action scrollToVerse = null)
        {
			// noBibleSelected is a placeholder entry, compared by reference, that stands for no
			// resource being chosen.
			if (IsDisposed || Reference.IsDefault || currentBible == null || currentBible == noBibleSelected)
			{
				currentScrText = pendingScrText = null;
                UpdateWindowTitle();
                return;
            }

            currentScrText = (MarbleScrText)MarbleDataAccess.Default.GetBible(currentBible);
            // The pending text is dropped because the requested resource is now the current one.
            pendingScrText = null;

			if (currentScrText == null)
			{
				// When the resource cannot be loaded, the window closes. The close is posted to
				// the UI thread rather than done inside this method.
				ProgressUtils.InvokeLaterOnUIThread(Close);
				return;
			}

			CheckServerVersionOfResource();
			// The banner, button and tooltip updates run later on the UI thread and read
			// currentScrText at that time, not at the time they were posted.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
                showTranslationsToolStripMenuItem.Text =
                    string.Format(showTranslationsMenuItemStr, currentBible);
                if (!copyrightBannerDismissed && currentScrText.RequiresCopyrightBanner)
                {
                    rbnCopyrightWarning.SetMessage(
                        new LabelTextSpan($"{ScriptureText.Name}: {ScriptureText.CopyrightBannerText} "),
                        new KeepTogetherSpan(
                            new LabelLinkSpan("copyright:display",
                                new LabelTextSpan(Localizer.Str("MarbleForm_37", "More Info..."), null,
                                    new TextStyle(true, false, false, null, default(TextAlign), null, null)))));
                    rbnCopyrightWarning.Visible = true;
                }
                else if (!currentScrText.RequiresCopyrightBanner)
                {
                    rbnCopyrightWarning.Visible = false;
                }

                // The review banner is shown here but never hidden here. Once visible, it stays
                // visible across loads.
                if (!reviewStatusBannerDismissed && !currentScrText.ReviewCompleted)
                {
                    rbnReviewStatus.SetMessage(
                        new LabelTextSpan($"{currentScrText.Name}: {reviewStatusMessageStr}"));
                    rbnReviewStatus.Visible = true;
                }

                bool indexUpdateNeeded = MarbleDataAccess.Default.RequiredDataNeedsUpdating;
                if (indexUpdateNeeded)
                {
                    // The link target "update:index" is the key that identifies this banner link
                    // when it is clicked.
                    rbnUpdateRequiredData.SetMessage(
                        new LabelTextSpan(updateRequiredDataStr),
                        new KeepTogetherSpan(
                            new LabelLinkSpan("update:index",
                                new LabelTextSpan(clickHereStr, null,
                                    new TextStyle(true, false, false, null, default(TextAlign), null, null)))));
                    rbnUpdateRequiredData.Visible = true;
                }

                btnResearchTerms.Text = string.Format(researchableTermBtnStr, currentScrText.Name);
                toolStripHighlight.ResearchButtonText = btnResearchTerms.Text;
                btnResearchTerms.ToolTipText = string.Format(researchableBtnTooltipStr, currentScrText.Name);
                // The missing and found tooltips name the tracked project, or the no-project text
                // when none is tracked.
                btnMissing.ToolTipText = string.Format(missingBtnTooltipStr, trackedProject != null ? trackedProject.Name : noProjectStr);
                btnFound.ToolTipText = string.Format(foundBtnTooltipStr, trackedProject != null ? trackedProject.Name : noProjectStr);

                UpdateFilterText();
                UpdateWindowTitle();

            });

			// The chapter tokens are fetched again unless reuse was asked for and tokens are
			// already loaded.
			if (!keepCurrentChapter || currentChapter == null)
                currentChapter = MarbleDataAccess.Default.GetChapterTokens(currentBible, Reference);
            ReloadDisplay(true, scrollToVerse);
			// The main display is rebuilt before the footnotes. The tabs are refreshed later in a
			// posted action, once the first pane exists.
			ReloadFootnoteDisplay();
			// after the display for the first pane has been built, we can build the other tabs if necessary
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				UpdateReferenceForTabs();
			});
		}
        
        /// <summary>
        /// Starts a background check for a newer version of the resource. For example, after a
        /// check at 10:00, a load at 08:00 the next day (22 hours later) skips the check, while a
        /// load at 11:00 the next day (25 hours later) runs it.
        /// </summary>
        private void CheckServerVersionOfResource()
        {
            // Check no more than once a day
            if (InternetAccess.Status == InternetUse.Restricted ||
                lastCheckTime > DateTime.Now.AddHours(-24))
            {
                return;
            }

            // The time is stored before the thread starts, so further loads within 24 hours do not
            // start more threads.
            lastCheckTime = DateTime.Now;
            Thread checkServerForUpdateThread = new Thread(CheckServerForUpdate);
            checkServerForUpdateThread.IsBackground = true;
            checkServerForUpdateThread.Start();
        }

        /// <summary>
        /// Runs on the background thread. It compares the server manifest with lastSeenVersion for
        /// the current resource and posts any banner change to the UI thread, because it must not
        /// touch controls directly.
        /// </summary>
        private void CheckServerForUpdate()
        {
            // See if resource is ready for an update
            MarbleManifest marbleManifest = MarbleManifest.GetMarbleManifest();
            if (MarbleDataAccess.Default.HasMajorUpdate(currentScrText, lastSeenVersion, marbleManifest))
            {
                // There is a major update.
                ShowUpdateMessage();
            }
            else
            {
                // When no major update exists, any update banner shown earlier is hidden.
                ProgressUtils.InvokeLaterOnUIThread(() =>
                {
                    // There is no major update. Remove any message.
                    rbnUpdateAvailable.Visible = false;
                });
            }
        }

        /// <summary>
        /// Posts the update-available banner to the UI thread. Its link target "download:update"
        /// identifies the click.
        /// </summary>
        private void ShowUpdateMessage()
        {
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                rbnUpdateAvailable.SetMessage(
                    new LabelTextSpan(Localizer.Str("MarbleForm_38", "An updated version of this Enhanced Resource is available.") + " "),
                    new LabelLinkSpan("download:update",
                        new LabelTextSpan(Localizer.Str("MarbleForm_39", "Download now..."), null,
                            new TextStyle(true, false, "text_normal"))));
                rbnUpdateAvailable.Visible = true;
            });
        }

        /// <summary>
        /// Starts tracking a project. It returns early when neither an id nor a name is given, or
        /// when the same project is already tracked. It loads the terms list, renderings and
        /// lexical analyzer that GetBody passes to TermRenderingStatus. It then posts UI updates
        /// that read the project's highlight setting and redraw the active tab.
        /// </summary>
        private void SetTrackedProject(HexId projectId, string projectName)
        {
            if (projectId == null && string.IsNullOrEmpty(projectName))
                return;
            if (trackedProject != null && trackedProject.Guid == projectId)
                return;

            // The project is looked up by both id and name. The lines below dereference the result
            // without a null check.
            trackedProject = ScrTextCollection.GetById(projectId, projectName);
            TermsList = BiblicalTerms.GetBiblicalTerms(trackedProject.Settings.BiblicalTermsListInfo);
            renderings = TermRenderings.GetTermRenderings(trackedProject);
            analyzer = ParatextLexicalAnalyser.GetBTAnalyserForProject(trackedProject);

            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                // Read project setting
                SelectedHighlightOption = UserViewSettingManager.GetTermHighlighting(
                    trackedProject, ProjectTermHighlight.Missing);

                cbxTrackProject.Text = trackedProject.ToString();
                btnShowBTTool.Enabled = true;
                showBTToolTip.SetToolTip(btnShowBTTool, string.Format(showBTStr, projectName));
                QueueRedrawActiveTab(false, false, true);
            });
        }
        /// <summary>
        /// Stops tracking. The selection is masked with All, so it keeps only the bits it shares
        /// with All, because there is no project left to judge found or missing terms against. The
        /// text is reloaded only when the mask actually removed flags. For example, a selection of
        /// only Missing changes and triggers a reload.
        /// </summary>
        private void ClearTrackedProject()
        {
            trackedProject = null;
            TermsList = null;
            renderings = null;
            ProjectTermHighlight highlightOption = SelectedHighlightOption;
            SelectedHighlightOption = ProjectTermHighlight.All & SelectedHighlightOption;

            // Refresh only if the text needs highlighting, otherwise no need
            if (SelectedHighlightOption != highlightOption)
                LoadText();

            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                cbxTrackProject.Text = noProjectStr;
                btnShowBTTool.Enabled = false;
            });
        }

        /// <summary>
        /// Rebuilds the tracked-project menu. The first entry is the plain no-project text, and
        /// each open project follows with its ScrText kept in Tag so a selection can be mapped back
        /// to a project.
        /// </summary>
        private void PopulateTrackedProjectDropDown()
        {
            cbxTrackProject.DropDownItems.Clear();
            cbxTrackProject.DropDownItems.Add(noProjectStr);
            foreach (ScrText scrText in OpenProjects)
            {
                var newItem = new ToolStripMenuItem(scrText.ToString());
                newItem.Tag = scrText;
                cbxTrackProject.DropDownItems.Add(newItem);
            }
        }

        /// <summary>
        /// Scrolls the display to the anchor that GetBody wrote for the current reference and
        /// returns that element, or null. A reference with multiple verses uses its first verse.
        /// Verse number 0 targets the chapter heading anchor instead.
        /// </summary>
        private IHTMLElement ScrollToVerse()
        {
            if (Reference.IsDefault)
                return null;

            VerseRef verseRef = Reference.HasMultiple ? Reference.AllVerses(true).First() : Reference;

            IHTMLElement verseElem = (Reference.VerseNum > 0)
                ? htmlScrDisplay?.DocumentHTML?.GetElementByID($"verse_{verseRef.Verse}")
                : htmlScrDisplay?.DocumentHTML?.GetElementByID($"chapter_{Reference.Chapter}");

            if (verseElem == null)
			{
                Trace.TraceWarning("Could not find verse in ER text: {0}", Reference);
				return null;
			}
            // A collapsed range at the start of the element is enough to scroll the verse into
            // view, centred with verse context.
            IMarkupPointer ptrBeginning = verseElem.GetStartPointer();
            IHTMLTxtRange range = ptrBeginning.GetRangeFromPointers(ptrBeginning);
            htmlScrDisplay?.ScrollIntoViewWithContext(range, CenteringContext.Verse);

			return verseElem;
        }

        /// <summary>
        /// Builds the main text HTML from the chapter tokens in order. The chapter and verse values
        /// seen so far give each text link its verse for the rendering status. caller counts the
        /// numbered note callers. prevToken decides where separating spaces go. With no chapter
        /// loaded, it returns an empty string.
        /// </summary>
        private string GetBody()
        {
            if (currentChapter == null)
                return string.Empty;
            string chapter = null;
            string verse = null;
            int caller = 0;

            StringBuilder sbHtml = new StringBuilder();
            MarbleToken prevToken = null;
            foreach (MarbleToken token in currentChapter.Tokens)
            {
                switch (token.Type)
                {
                    case MarbleTokenType.Book:
                        sbHtml.AppendFormat("<p class=book>Book {0}</p>", token.Value);
                        break;
                    case MarbleTokenType.Chapter:
                        // The chapter_N id is the anchor that ScrollToVerse looks up for verse 0.
                        sbHtml.AppendFormat("<div id=\"chapter_{0}\" class=chapter>Chapter {0}</div>", token.Value);
                        chapter = token.Value;
                        break;
                    case MarbleTokenType.ParagraphStart:
                        // Paragraph markers become div classes prefixed with usfm_. For example, a
                        // p marker becomes class usfm_p.
                        sbHtml.AppendFormat("<div class={0}>", "usfm_" + token.Value);
                        break;
                    case MarbleTokenType.ParagraphEnd:
                        sbHtml.Append("</div>");
                        break;
                    case MarbleTokenType.CharacterStart:
                        sbHtml.AppendFormat("<span class={0}>", "usfm_" + token.Value);
                        // After a note caller, the space goes inside the new character span so the
                        // caller and the following text do not run together.
                        if(prevToken?.Type == MarbleTokenType.Note)
                        {
                            sbHtml.Append(" "); // Add a space after the note
                        }
                        break;
                    case MarbleTokenType.CharacterEnd:
                        sbHtml.Append("</span>");
                        break;
                    case MarbleTokenType.Verse:
                        // The verse_N id is the anchor that ScrollToVerse looks up. The value is
                        // also kept as the verse for the text links that follow.
                        sbHtml.AppendFormat("<span id=\"verse_{0}\" class=\"usfm_v\">{0}</span>", token.Value);
                        verse = token.Value;
                        break;
                    case MarbleTokenType.PlainText:
                        sbHtml.Append("<span>" + token.Value + "</span>");
                        break;
                    case MarbleTokenType.TextLink:
                        // A space is added before a text link that follows another link, a closed
                        // character span or a note, since these produce no whitespace of their
                        // own.
                        if(prevToken?.Type == MarbleTokenType.TextLink ||
                            prevToken?.Type == MarbleTokenType.CharacterEnd ||
                            prevToken?.Type == MarbleTokenType.Note)
                        {
                            sbHtml.Append(" "); // Add a space before the text link
                        }

                        MarbleLexicalLink lexicalLink = null;
                        if(token.LexicalLinks != null)
                        {
                            // Only the first parsed lexical link is used for classes, status and
                            // tooltip. Tokens without links are written as plain spans.
                            lexicalLink = MarbleLexicalLink.ParseLexicalLinks(token.LexicalLinks).FirstOrDefault();
                        }

                        if(lexicalLink == null)
                        {
                            //Not currently linking this (must be punctuation) - just insert the text plainly.
                            sbHtml.Append("<span>" + token.Value + "</span>");
                        }
                        else
                        {
                            // The classes combine: clickedword marks tokens aligned with the
                            // filtered target links, and selectedlemma marks other tokens that
                            // share the filtered lemma. term marks either case. unselected marks
                            // every other token while a token filter is active. For example, with
                            // a filter set, a token that matches neither gets only " unselected".
                            string hasAlignedWord = token.TargetLinks == FilteredTargetLinks ? " clickedword" : "";
                            // The filtered token itself is excluded from selectedlemma.
                            string hasLemma = token.Id != FilteredTokenId && lexicalLink != null && MarbleLexicalLink.IsAnyLemmaInLinks(token.LexicalLinks, FilteredLemma) ? " selectedlemma" : "";
                            string lemmaMarker = !string.IsNullOrEmpty(hasLemma) || !string.IsNullOrEmpty(hasAlignedWord) ? " term" : "";
                            string isFiltered = FilteredTokenId != null && string.IsNullOrEmpty(hasAlignedWord) && string.IsNullOrEmpty(hasLemma) ? " unselected" : "";
                            string spanColorClass = "";

                            TermRenderingStatus status;

                            // The verse for the status uses English versification when the
                            // resource language id is "en", and Original versification otherwise.
                            ScrVers versification = ScrVers.Original;
                            string languageId = CurrentScrText.Language.Id;

                            // Change the versification to English if English is the language
                            if (languageId == "en")
                                versification = ScrVers.English;

                            // The status is computed for every linked token, even without a
                            // tracked project, because GetTooltip reads it too.
                            status = new TermRenderingStatus(trackedProject, TermsList,
                                renderings, analyzer, lexicalLink,
                                new VerseRef(Reference.Book, chapter, verse, versification),
                                token.TargetLinks, true);

                            // With no tracked project, every link is a plain textlink. With a
                            // project and a terms list, found or denied renderings use the term
                            // class, and missing, unentered, guessed or no-verse-text statuses use
                            // missingterm.
                            if(trackedProject == null)
                            {
                                spanColorClass = $"class='textlink {lemmaMarker}{hasAlignedWord}{hasLemma}{isFiltered}{GetHighlightClass()}'";
                            }
                            else if(trackedProject != null && TermsList != null)
                            {
                                if (status.Code == TermRenderingStatusCode.RenderingFound ||
                                        status.Code == TermRenderingStatusCode.RenderingDeniedInVerse)
                                {
                                    // Status is found or denied rendering
                                    spanColorClass = $"class='term{hasAlignedWord}{hasLemma}{isFiltered}{GetHighlightClass()}'";
                                }
                                else if (status.Code == TermRenderingStatusCode.RenderingMissingInVerse ||
                                        status.Code == TermRenderingStatusCode.NoRenderingsEntered ||
                                        status.Code == TermRenderingStatusCode.GuessedRendingFound ||
                                        status.Code == TermRenderingStatusCode.NoVerseText)
                                {
                                    // Status is missing
                                    spanColorClass = $"class='missingterm {hasAlignedWord}{hasLemma}{isFiltered}{GetHighlightClass()}'";
                                }
                            }
                            // Any other case, such as a tracked project with no terms list or a
                            // status code not listed above, falls back to the textlink class.
                            if (string.IsNullOrEmpty(spanColorClass))
                            {
                                // non bible term... probably X-matching
                                spanColorClass = $"class='textlink {lemmaMarker}{hasAlignedWord}{hasLemma}{isFiltered}{GetHighlightClass()}'";
                            }

                            // The link target takes the form textlink:ID:lemmas, so a click can
                            // recover both the token and its lemmas.
                            string lemma = lexicalLink != null ? ":" + MarbleLexicalLink.GetLemmaString(token.LexicalLinks) : "";

                            sbHtml.Append("<a " + spanColorClass + " href='textlink:" + token.Id + lemma + "' " + GetTooltip(token, lexicalLink, status) + ">") ;

                            sbHtml.Append(token.Value + "</a>");
                        }
                        break;
                    case MarbleTokenType.Note:
                        string callerType = GetCallerType(token.Value);
                        // Callers of type "+" are numbered in order within the chapter.
                        // GetFootnotesHtml counts in the same way, so the callers in the text
                        // match those in the footnote pane.
                        string callerText = callerType == "+" ? GetCaller(callerType, ++caller) : GetCaller(callerType);
                        // The note's USFM text becomes the link title. It is HTML-encoded so its
                        // backslashes and quotes cannot break the attribute.
                        sbHtml.Append("<a href='note:" + token.Id + "' id='note:" + token.Id + "' title='" + WebUtility.HtmlEncode(GetNoteUsfmText(token.Value)) + "'>" + "<span class='notecallee'>" + callerText + "</span>" + "</a>");
                        break;
                    case MarbleTokenType.Reference:
                        // A reference token whose text does not parse produces no output at all.
                        if (VerseRef.TryParse(token.VerseReference, out VerseRef vr))
                        {
                            sbHtml.Append(
                                $"<a class='reficon' href='quickref:{vr.BBBCCCVVV}' title='{quickReferenceTooltipStr}'>&nbsp;</a><span class='reftext'>{token.Value}</span>");
                        }
                        break;
                }

                prevToken = token;
            }

			return sbHtml.ToString();
		}

        /// <summary>
        /// Builds the footnote pane from the chapter's note tokens, in text order, numbering "+"
        /// callers with the same counter rule as GetBody. With no chapter loaded, it returns a "No
        /// data found." message instead.
        /// </summary>
        private string GetFootnotesHtml()
        {
            if (currentChapter == null)
                return Localizer.Str("MarbleForm_41", "No data found.");

            string verse = "0";
            int footnote = 0;
            StringBuilder result = new StringBuilder();
            foreach(var token in currentChapter.Tokens)
            {
                switch(token.Type)
                {
                    case MarbleTokenType.Verse:
                        verse = token.Value;
                        break;
                    case MarbleTokenType.Note:
                        string callerType = GetCallerType(token.Value);
                        string callerText = callerType == "+" ? GetCaller(callerType, ++footnote) : GetCaller(callerType);
                        result.Append(GetNoteHtml(token.Id, currentBible, callerText, token.Value));
                        break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Reads the caller attribute from the note XML. Any failure, including a missing
        /// attribute, gives "-", which GetCaller shows as a dagger.
        /// </summary>
        protected static string GetCallerType(string noteXml)
        {
            try
            {
                var element = XElement.Parse(noteXml);
                return element.Attribute("caller").Value;
            }
            catch (Exception)
            {
                return "-";
            }
        }

        /// <summary>
        /// Only "+" callers get a generated caller from the number passed in. Every other type
        /// shows a dagger.
        /// </summary>
        private static string GetCaller(string callerType, int callerNum = 0)
        {
            if (callerType == "+")
                return UsfmXsltExtensions.GetNthCaller(null, callerNum);

            return "†"; // \u2020
        }

        /// <summary>
        /// Builds a USFM-like text from the note's char elements at any depth, as a backslash, the
        /// style, a space and the inner text. For example, a char element with style ft and text
        /// "see" gives "\ft see". A parse failure returns whatever was collected before the
        /// failure.
        /// </summary>
        private string GetNoteUsfmText(string xml)
        {
            StringBuilder result = new StringBuilder();
            try
            {
                var element = XElement.Parse(xml);
                foreach (var content in element.Descendants())
                {
                    if (content.Name != "char")
                        continue;
                    result.Append(@"\" + content.GetAttribute("style") + @" " + content.GetInnerText());
                }
            }
            catch (Exception) {}
            return result.ToString();
        }

        /// <summary>
        /// Renders one note as a floated caller followed by the note's direct char children. Any
        /// failure, such as bad XML or a missing style attribute, discards the partial HTML and
        /// returns a note that asks the user to update the named resource.
        /// </summary>
        protected string GetNoteHtml(string id, string scrName, string caller, string xml)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                var element = XElement.Parse(xml);
                sb.Append("<div class='clearfloat note " + "usfm_" + element.Attribute("style").Value + "' id='note:" + id + "'>");

                sb.Append("<div class='leadingFloat'>" + "<span class='callee notecallee'>" + caller + "</span>" + "&nbsp;" + "</div>" + "<div class='include footnote'>");
                foreach (var child in element.Elements())
                {
                    if (child.Name != "char")
                        continue;
                    // The builder never ends with a space at this point, since the opening div and
                    // each char span end with '>'. As a result every char span, including the
                    // first, is preceded by a space.
                    if (sb[sb.Length - 1] != ' ')
                        sb.Append(' ');
                    sb.Append(GetCharStyleHtml(child));
                }

                sb.Append("</div>" + "</div>");
            }
            catch(Exception)
            {
                // Show error message
                sb.Clear();
                sb.Append("<div class='clearfloat note " + "usfm_f' id='note:" + id + "'>");
                sb.Append("<div class='leadingFloat'>");
                sb.Append("<span class='callee notecallee'>"+ "†" + "</span>" + "&nbsp;");
                sb.Append("</div>");

                sb.Append("<div class='include footnote'>");
                sb.Append("<span class='usfm_ft usfmopen'>");
                sb.AppendFormat(Localizer.Str("MarbleForm_42", "To show footnotes, go to 'Paratext > Download/Install resources' and update {0}."), scrName);
                sb.Append("</span>");
                sb.Append("</div>");

                sb.Append("</div>");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes a char element as a span with class usfm_ plus its style and renders its child
        /// nodes through FormatCharacterChild. Nested char elements recurse back into this method.
        /// </summary>
        private string GetCharStyleHtml(XElement charElement)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<span class='usfm_" + charElement.Attribute("style").Value + " usfmopen'>");
            foreach (var node in charElement.Nodes())
            {
                sb.Append(FormatCharacterChild(node));
            }
            sb.Append("</span>");

            return sb.ToString();
        }

        private string FormatCharacterChild(XNode childNode)
        {
            XElement element = childNode as XElement;
            if (element?.Name == "ref")
            {
                // The loc attribute is parsed as a verse reference and encoded as BBBCCCVVV for
                // the quickref link target, in the same form GetBody uses for reference tokens.
                int bbbcccvvv = new VerseRef(element.GetAttribute("loc")).BBBCCCVVV;
                return string.Format("<a class='reficon' href='quickref:{0}' title='{1}'>&nbsp;</a><span class='reftext'>{2}</span>",
                    bbbcccvvv, quickReferenceTooltipStr, element.Value);
            }

            if (element?.Name == "char")
                return GetCharStyleHtml(element);
            
            // Nodes other than ref and char elements are written with ToString, which gives
            // XML-escaped text for text nodes and markup for other elements.
            return childNode.ToString();
        }

        /// <summary>
        /// Turns the highlight flags into class names, each with a leading space so they can be
        /// appended straight after other classes. For example, a selection of only Missing gives "
        /// showmissing ".
        /// </summary>
        private string GetHighlightClass()
        {
            bool showAll = selectedMarbleTermHighlight.HasFlag(ProjectTermHighlight.All);
            bool showExisting = selectedMarbleTermHighlight.HasFlag(ProjectTermHighlight.Existing);
            bool showMissing = selectedMarbleTermHighlight.HasFlag(ProjectTermHighlight.Missing);
            return (showAll ? " showeverylink" : "") + " " +
                    (showMissing ? " showmissing" : "") + " " +
                    (showExisting ? " showfound" : "");
        }

        /// <summary>
        /// Combines the default CSS for the resource's fonts with the top-pane stylesheet file,
        /// then replaces theme tokens. The file is read on every call, and a missing file throws.
        /// </summary>
        private string GetCSS()
        {
            string css = CSSCreator.CreateDefaultCSS(currentScrText, 1.0, FontFamily.Families.Select(f => f.Name), true);
            css += File.ReadAllText(Path.Combine(ParatextInfo.BaseFolder, @"Marble", @"MarbleTopPane.css"));

            css = Theme.Current.ReplaceTokens(css, true);
            return css;
        }

        /// <summary>
        /// Builds the title attribute for a text link, including its leading space. It shows the
        /// transliteration and source word, the part of speech, the lemma, the glosses and, where
        /// the status has one, a rendering message for the tracked project. Without a lexical link
        /// it returns an empty string, so no title is added.
        /// </summary>
        private string GetTooltip(MarbleToken token, MarbleLexicalLink link, TermRenderingStatus renderingStatus)
        {
            if(link == null)
            {
                return "";
            }
            var result = new StringBuilder();

            string sourceText = token.SourceText ?? "";
            string transliteration = "";

            if(sourceText.Length > 0)
            {
                // The bracket characters are stripped from the source text only in books outside
                // the Old Testament.
                if(!Canon.IsBookOT(Reference.BookNum))
                {
                    sourceText = sourceText.ReplaceAll(brackets, "");
                }

                transliteration = TransliterateWord(sourceText);
            }
            else
            {
                sourceText = noEntryStr;
            }

            result.AppendFormat("{0} ({1})\n", transliteration, sourceText);
            // Phrase tokens show only the phrase label, without part of speech, lemma, gloss or
            // rendering status.
            if(token.PartOfSpeech == "phrase")
            {
                result.AppendFormat("({0})", phraseStr);
            }
            else
            {
                result.AppendFormat("{0} ({1})\n", TranslatePartOfSpeech(token.PartOfSpeech, true), TranslatePartOfSpeech(token.PartOfSpeech, false));
                result.AppendFormat("Lemma: {0} ({1})\n", TransliterateWord(link.Lemma), link.Lemma);
                result.AppendFormat("{0}", GetGloss(link));

                if(renderingStatus.Code == TermRenderingStatusCode.NoRenderingsEntered)
                {
                    result.AppendLine();
                    result.AppendFormat(noRenderingsForTermStr, trackedProject.Name);
                }
                else if(renderingStatus.Code == TermRenderingStatusCode.RenderingDeniedInVerse)
                {
                    result.AppendLine();
                    result.AppendFormat(deniedRenderingStr, trackedProject.Name);
                }
                else if(renderingStatus.Code == TermRenderingStatusCode.RenderingMissingInVerse
                    || renderingStatus.Code == TermRenderingStatusCode.NoVerseText)
                {
                    result.AppendLine();
                    result.AppendFormat(missingRenderingStr, trackedProject.Name);
                }
                else if(renderingStatus.Code == TermRenderingStatusCode.GuessedRendingFound)
                {
                    result.AppendLine();
                    result.AppendFormat(guessedRenderingFoundStr, trackedProject.Name, renderingStatus.FoundRendering);
                }
                else if(renderingStatus.Code == TermRenderingStatusCode.RenderingFound)
                {
                    result.AppendLine();
                    result.AppendFormat(renderingFoundStr, trackedProject.Name, renderingStatus.FoundRendering);
                }
            }
            // The text is HTML-encoded before it goes inside the single-quoted attribute, and the
            // line breaks stay in the tooltip text.
            return " title='" + WebUtility.HtmlEncode(result.ToString()) + "'";
        }

        /// <summary>
        /// The non-greedy pattern removes each braced part separately. For example, "lord {of}
        /// hosts {x}" becomes "lord  hosts ".
        /// </summary>
        private string RemoveBraces(string gloss_str)
        {
            return Regex.Replace(gloss_str, "\\{.*?\\}", string.Empty);
        }

        /// <summary>
        /// Returns a new list in which braced parts are removed from each gloss that contains '{'.
        /// Other glosses are copied unchanged.
        /// </summary>
        private List<string> FilterGlosses(List<string> currentGlosses)
        {
            char c = '{';
            var newGlosses = new List<string>();
            foreach(string gloss in currentGlosses)
            {
                if(gloss.Contains(c))
                {
                    string cleanedGloss = RemoveBraces(gloss);
                    newGlosses.Add(cleanedGloss);
                }
                else
                {
                    newGlosses.Add(gloss);
                }
            }
            return newGlosses;
        }

        /// <summary>
        /// Looks up the lexical entry and follows the link's base-form and meaning indexes,
        /// returning the no-gloss text when the entry is missing or an index is out of range. For
        /// example, BaseForm 2 on an entry with two base forms is out of range. The sense is chosen
        /// for the resource's language, and its glosses are joined with commas after the braces are
        /// removed.
        /// </summary>
        private string GetGloss(MarbleLexicalLink link)
        {
            var entry = MarbleDataAccess.Default.GetEntry(link.DbKey);
            if (entry == null || link.BaseForm >= entry.BaseForms.Count || link.LexMeaning >= entry.BaseForms[link.BaseForm].LEXMeanings.Count)
            {
                return noGlossStr;
            }
            var lm = entry.BaseForms[link.BaseForm].LEXMeanings[link.LexMeaning];
            var sense = lm.BestSense(ScriptureText.Settings.LanguageID.Id);
            List<string> glosses = sense != null ? FilterGlosses(sense.Glosses) : null; 
            return sense != null ? string.Join(", ", glosses) : noGlossStr;
        }

        /// <summary>
        /// Picks the SDBH code set for Old Testament books and SDBG for the rest. An empty code
        /// gives the no-part-of-speech text.
        /// </summary>
        private string TranslatePartOfSpeech(string partOfSpeechCode, bool shortFormat)
        {
            if(string.IsNullOrEmpty(partOfSpeechCode))
            {
                return noPartOfSpeechStr;
            }

            string code = Canon.IsBookOT(Reference.BookNum) ? "SDBH" : "SDBG";
            return PartOfSpeechTranslator.Translate(code, partOfSpeechCode, shortFormat);
        }

		/// <summary>
		/// Empties every bottom tab. UpdateReference calls this before storing a new reference
		/// whenever the tab data is no longer valid for it.
		/// </summary>
		public void ClearData()
		{
            foreach (TabPage page in bottomPaneTabControl.TabPages)
                GetTabPageContent(page).Clear();
        }

        /// <summary>
        /// Each tab page is expected to hold a MarbleTabBase control. First throws when a page has
        /// none.
        /// </summary>
        private static MarbleTabBase GetTabPageContent(TabPage tabPage)
        {
            return tabPage.Controls.OfType<MarbleTabBase>().First();
        }

        /// <summary>
        /// Refreshes the filter tooltips and active state from the filter box text. The redraw is
        /// skipped while the form is still loading.
        /// </summary>
        private void UpdateFilterText()
        {
            SetFilterTooltips();
            SetTextFilterActive(!string.IsNullOrEmpty(filterBox.Text));
			if (!IsLoading)
            	QueueRedrawActiveTab(true, false);
        }
    }
}
