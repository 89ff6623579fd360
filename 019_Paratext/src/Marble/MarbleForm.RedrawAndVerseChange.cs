/*
 * Coalesces requests to redraw the active tab of the bottom pane into one idle-time call, then
 * does the redraw. On a filter change, the redraw passes the filter text to every tab page,
 * refreshes the tab images and points matching Biblical terms renderings windows at the filtered
 * lemma. QueueRedrawActiveTab and its idle callback share _queuedRedrawActiveTab: it is set when a
 * call is queued and cleared when that call runs. The remaining methods animate the text filter
 * box, read verse numbers from HTML spans to change the reference, open a Biblical terms tool
 * window that matches the bottom pane filter, and unhook the view-setting event on dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using SIL.Scripture;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using Paratext.Data.Themes;
using Paratext.Data.Terms.Filters;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.SubsystemInterfaces;
using Paratext.Terms;
using PtxUtils.Progress;
using PtxUtils.UI;
using ECInterfaces;
using quavitra;
using Paratext.EditMenu;

namespace Paratext.Marble
{
    public partial class MarbleForm : ParatextWindowWithMenus, IHandleListSelection, IZoomable, IMarbleWindow, IUpdateMenus
    {
        private void QueueRedrawActiveTab(bool filterChanged = false, bool dataChanged = false, bool redrawHeader = false)
        {
            if (!WasLoaded)
                return;

            // A pending request exists, so the two are merged. For example, a pending
            // (filter=true, data=false) plus a new (data=true) is not covered and becomes one
            // request of (true, true, false).
            if (_queuedRedrawActiveTab != null)
            {
                // No need to queue a redraw since the queued redraw already covers this one.
                if ((_queuedRedrawActiveTab.FilterChanged || !filterChanged)
                    && (_queuedRedrawActiveTab.DataChanged || !dataChanged)
                    && (_queuedRedrawActiveTab.RedrawHeader || !redrawHeader))
                    return;

                // Use the combined values
                filterChanged |= _queuedRedrawActiveTab.FilterChanged;
                dataChanged |= _queuedRedrawActiveTab.DataChanged;
                redrawHeader |= _queuedRedrawActiveTab.RedrawHeader;
            }

            var handler = ProgressUtils.InvokeLaterOnIdle(() =>
            {
                // The field is cleared before redrawing, so a redraw requested during
                // RedrawActiveTab queues a new call instead of merging into one that is already
                // running.
                _queuedRedrawActiveTab = null;
                RedrawActiveTab(filterChanged, dataChanged, redrawHeader);
            }, _queuedRedrawActiveTab?.EventHandler);

            _queuedRedrawActiveTab = new RedrawActiveTabParameters(handler, filterChanged, dataChanged, redrawHeader);
        }

        private void RedrawActiveTab(
            bool filterChanged,
            bool dataChanged = false,
            bool redrawHeader = false
        )
        {
            if (IsLoading || IsDisposed)
                return;

            if (filterChanged)
            {
                foreach (var tabControl in bottomPaneTabControl.TabPages)
                {
                    var marbleTabPage = GetTabPageContent((TabPage)tabControl);
                    marbleTabPage.FilterChanged(new FilterChangedEventArgs(filterBox.Text));
                    // A tab page's FilterChanged handler can dispose this form, so the loop stops
                    // before touching any more pages.
                    if (IsDisposed)
                        return;
                }
                UpdateTabImages();
                // Without a main form this returns early, which also skips the RedrawContent call
                // at the end.
                if (MainForm.Current == null)
                    return;
                foreach (var w in MainForm.Current.Windows.ParatextWindows.OfType<IBiblicalTermsRenderingsWindow>())
                {
                    // Only renderings windows showing the tracked project are refocused.
                    if (w.ScriptureText == TrackedProject)
                        w.FocusOnTerm(FilteredLemma, Reference, FilteredTargetLinks, userGeneratedUpdate: true);
                }
            }

            ActiveTab.RedrawContent(dataChanged, redrawHeader);
        }

        private void SetTextFilterActive(bool value)
        {
            if (value)
            {
                if (!isTextFilterActive)
                {
                    // Slides the combo box right by the filter box width plus a 7 pixel gap over
                    // 400 ms. The box, its clear button and its green background appear only when
                    // the slide finishes.
                    AnimationHelper.RunAnimation(400, filterBox.Left, filterBox.Left + filterBox.Width + 7,
                        v => { cbx_BottomPaneFilter.Left = v; },
                        () =>
                        {
                            filterBox.Visible = true;
                            btnClearFilter.Visible = true;
                            filterBox.BackColor = ThemeEx.GetColor(Theme.Current, "background_green");
                            btnClearFilter.BringToFront();
                        });
                }
                else
                {
                    // The filter is already shown, so only its colour and the button's z-order are
                    // refreshed.
                    filterBox.BackColor = ThemeEx.GetColor(Theme.Current, "background_green");
                    btnClearFilter.BringToFront();
                }
            }
            else
            {
                filterBox.Visible = false;
                btnClearFilter.Visible = false;
                // The filter was not shown, so the combo box snaps back at once instead of
                // animating.
                if (!isTextFilterActive)
                {
                    cbx_BottomPaneFilter.Left = filterBox.Left;
                }
                else
                {
                    AnimationHelper.RunAnimation(400, filterBox.Left + filterBox.Width + 7, filterBox.Left,
                        v => { cbx_BottomPaneFilter.Left = v; });
                }
                btnClearFilter.SendToBack();
            }

            // The flag is updated last, because the branches above compare against the previous
            // state.
            isTextFilterActive = value;
        }

        private static bool TryGetVerse(IHTMLElement htmle, out int verseNum)
        {
            verseNum = -1;

            // Only span elements whose id starts with "verse" count as verse markers.
            if (htmle.tagName.ToLowerInvariant() == "span" && !String.IsNullOrEmpty(htmle.id) && htmle.id.StartsWith("verse", StringComparison.OrdinalIgnoreCase))
            {
                string versenum = htmle.InnerText;
                // A verse range such as "3-5" yields its first verse, 3.
                if (versenum.Contains('-'))
                {
                    var split = htmle.InnerText.Split('-');
                    versenum = split[0];
                }

                // If parsing fails, TryParse returns false and sets verseNum to 0, so -1 is left
                // only for elements that are not verse spans.
                return Int32.TryParse(versenum, out verseNum);
            }

            return false;
        }

        private void ChangeVerse(int verseNum)
        {
            // The current verse is ignored, so no reference update is sent.
            if (Reference.VerseNum == verseNum)
                return;
            // Keeps the book and chapter and uses the current project's versification.
            UpdateReference(new VerseRef(Reference.BookNum, Reference.ChapterNum, verseNum, currentScrText.Settings.Versification));
        }

        private void btnShowBTTool_Click(object sender, EventArgs e)
        {
            string term = FilteredLemma;
            var window = BiblicalTermsAccess.CreateToolWindow(term, default(VerseRef), default(VerseRef), Reference,
                trackedProject, ScrollingGroup, null, false);
            // Filter index 0 maps to terms in Scripture, 1 to marked terms, and any other index to
            // all terms.
            if (cbx_BottomPaneFilter.SelectedIndex == 0)
            {
                window.UpdateFilter(TermsFactoryFilterType.All, FactoryLocationFilterType.InScripture);
            }
            else if (cbx_BottomPaneFilter.SelectedIndex == 1)
            {
                window.UpdateFilter(TermsFactoryFilterType.All, FactoryLocationFilterType.Marked);
            }
            else
            {
                window.UpdateFilter(TermsFactoryFilterType.All, FactoryLocationFilterType.All);
            }
            if (FilteredLemma != null)
            {
                window.SelectFirstAvailableTerm(new[] { FilteredLemma });
                // Old Testament books filter on the first verse, while other books filter on
                // occurrences on the page.
                var textFilterType = Canon.IsBookOT(Reference.BookNum) ? TextFilterType.FirstVerse : TextFilterType.OccurrenceOnPage;
                window.UpdateTextFilter(FilteredLemma, textFilterType, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();

                // Unsubscribes, so the setting manager's event no longer refers to this form after
                // disposal.
                UserViewSettingManager.ViewSettingChanged -= UserViewSettingManager_ViewSettingChanged;
            }
            base.Dispose(disposing);
        }
    }
}
