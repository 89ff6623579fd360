/*
 * Keeps the navigation toolbar (scroll-group button, back and forward history buttons, project
 * combo box and verse control) in step with whichever docked ParatextWindow of this provider is
 * active. Events from the shared window collection choose the active window, which is held only by
 * weak reference. Setting it moves the reference and scroll-group handlers onto the new window,
 * then refreshes the enabled states, project list and book set. User actions flow the other way:
 * the verse control sets the window's reference and adds it to history, the project combo opens or
 * switches projects, and the history menus move entries between the back and forward stacks before
 * jumping. Write-lock and books-present notifications are deferred to the UI thread and ignored
 * once Dispose has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.Keyboarding;
using PtxUtils.Progress;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.SubsystemInterfaces;
using NetLoc;
using ParatextBase;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;
using PtxUtils;
using PtxUtils.UI;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.Base.ParatextWindows
{
    /// <summary>
    /// This class handles the state tracking and user interface actions of the navigation toolbar
    /// of a standard Paratext window. It keeps the given ToolStripItems up to date based on the
    /// active window.
    ///
    /// This class can be instantiated by agents which use another interface to create toolstrip items.
    /// The toolstrip management is the responsibility of the caller.
    /// </summary>
    public sealed class WindowManagerHelper : IDisposable
    {
        #region Member variables

        private readonly ToolStripSplitButton scrollGroupButton;
        private readonly IActiveWindowProvider activeWindowProvider;
        private readonly ToolStripSplitButton backButton;
        private readonly ToolStripSplitButton forwardButton;
        private readonly ToolStripComboBox projectComboBox;
        private readonly ToolStripComboBoxHelper currentTextComboHelper;
        private readonly VerseControl verseControl;
        private readonly WindowCollectionBase windows;

        /// <summary>
        /// Weak, so this helper does not keep a closed window alive; the ActiveWindow getter treats
        /// a collected, disposed or re-parented target as no active window.
        /// </summary>
        private WeakReference<ParatextWindow> activeWindow;

        // Indicates this instance has been disposed, so that notifications already scheduled
        // on the main UI thread (InvokeLaterOnUIThread runs asynchronously) are ignored.
        private bool isDisposed;

        #endregion Member variables

        #region Constructor / Destructor

        /// <summary>
        /// All navigation controls start disabled and are enabled later by UpdateToolbar and
        /// UpdateButtons once a docked window of this provider becomes active. The static
        /// ScrTextCollection event and the WriteLockManager listener registered here outlive the
        /// helper until Dispose removes them.
        /// </summary>
        public WindowManagerHelper(IActiveWindowProvider activeWindowProvider, ToolStripSplitButton scrollGroupButton,
            ToolStripSplitButton backButton, ToolStripSplitButton forwardButton, ToolStripComboBox projectComboBox,
            ToolStripVerseControl uiVerseControlHost)
        {
            this.activeWindowProvider = activeWindowProvider;
            this.scrollGroupButton = scrollGroupButton;
            this.backButton = backButton;
            this.forwardButton = forwardButton;
            this.projectComboBox = projectComboBox;

            verseControl = activeWindowProvider.VerseControl;
            windows = MainWindow.BaseWindows;

            //Initialize scrollGroupButton control
            scrollGroupButton.DropDownItems.Add(CreateScrollGroupItem(Localizer.Str("WindowManagerHelper_1", "Group A"), ScrollGroup.A));
            scrollGroupButton.DropDownItems.Add(CreateScrollGroupItem(Localizer.Str("WindowManagerHelper_2", "Group B"), ScrollGroup.B));
            scrollGroupButton.DropDownItems.Add(CreateScrollGroupItem(Localizer.Str("WindowManagerHelper_3", "Group C"), ScrollGroup.C));
            scrollGroupButton.DropDownItems.Add(CreateScrollGroupItem(Localizer.Str("WindowManagerHelper_4", "Group D"), ScrollGroup.D));
            scrollGroupButton.DropDownItems.Add(CreateScrollGroupItem(Localizer.Str("WindowManagerHelper_5", "Group E"), ScrollGroup.E));
            scrollGroupButton.DropDownItems.Add(CreateScrollGroupItem(Localizer.Str("WindowManagerHelper_6", "None"), ScrollGroup.None));

            scrollGroupButton.ButtonClick += ScrollGroupButton_ButtonClick;
            scrollGroupButton.DropDownItemClicked += ScrollGroupButton_DropDownItemClicked;
            scrollGroupButton.Enabled = false;

            backButton.DropDownOpening += BackButton_DropDownOpening;
            backButton.DropDownItemClicked += BackButton_DropDownItemClicked;
            backButton.ButtonClick += BackButton_ButtonClick;
            backButton.Enabled = false;

            forwardButton.DropDownOpening += ForwardButton_DropDownOpening;
            forwardButton.DropDownItemClicked += ForwardButton_DropDownItemClicked;
            forwardButton.ButtonClick += ForwardButton_ButtonClick;
            forwardButton.Enabled = false;

            projectComboBox.DropDown += UpdateCurrentProjectDropdownWidth;

            verseControl.TextBoxGotFocus += (s, e) => KeyboardHelper.ActivateDefaultKeyboard(null);
            //this will control the default display of BookID names or BookID numbers in the verse control
            //BookIDs remain Bible textbook-centric, but UI displays may be localized numbers or names
            verseControl.GetLocalizedBookName = CanonX.BookIdToName;
            verseControl.ShowEmptyBooks = false; // disable empty books
            verseControl.VerseRefChanged += VerseControl_VerseRefChanged;
            verseControl.Enabled = false;
            verseControl.RightToLeft = Localizer.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
            // Runs before currentTextComboHelper exists; with no active window the list falls back
            // to all standard and SFM projects, and the helper is only touched when a selection
            // exists.
            UpdateTextListControl();

            // Selection changes made through the helper lead to projectComboBox_ChangeText.
            currentTextComboHelper = new ToolStripComboBoxHelper(projectComboBox, projectComboBox_ChangeText);

            WriteLockManager.Default.AddChangeListener(ChangeListener, true);
            ScrTextCollection.ScrTextBooksPresentChangedEvent += ScrTextCollection_ScrTextBooksPresentChangedEvent;

            windows.ContentDockedStateChanged += Windows_ContentDockedStateChanged;
            windows.ReferenceHistoryChanged += Windows_ReferenceHistoryChanged;
            windows.PriorityActiveContentChanged += Windows_PriorityActiveContentChanged;

            uiVerseControlHost.VerseControl.ToolTipVerseSelector =
                Localizer.Str("WindowManagerHelper_7", "Previous verse (Ctrl+\u2191)\r\nNext verse (Ctrl+\u2193)");
            uiVerseControlHost.VerseControl.ToolTipChapterSelector =
                Localizer.Str("WindowManagerHelper_8", "Previous chapter (Ctrl+F8)\r\nNext chapter (F8)");
            uiVerseControlHost.VerseControl.ToolTipBookSelector =
                Localizer.Str("WindowManagerHelper_9",
                              "Select book (Ctrl+B)\r\nPrevious book (Ctrl+F9)\r\nNext book (F9)\r\nCopy reference (Ctrl+C)\r\nPaste reference (Ctrl+V)");
            uiVerseControlHost.VerseControl.SetContextMenuLabels(Localizer.Str("WindowManagerHelper_10", "Copy"),
                Localizer.Str("WindowManagerHelper_11", "Paste"));

            // In a right-to-left UI the Alt+arrow hints swap direction, and left and right margins
            // are swapped so the spacing mirrors.
            if (Localizer.RightToLeft)
            {
                forwardButton.ToolTipText = Localizer.Str("WindowManagerHelper_12", "Go forward one reference (Alt+Left)");
                backButton.ToolTipText = Localizer.Str("WindowManagerHelper_13", "Go back one reference (Alt+Right)");
                Padding dropDownMargin = projectComboBox.Margin;
                projectComboBox.Margin = new Padding(dropDownMargin.Right, dropDownMargin.Top, dropDownMargin.Left, dropDownMargin.Bottom);
                Padding verseControlMargin = uiVerseControlHost.Margin;
                uiVerseControlHost.Margin = new Padding(verseControlMargin.Right, verseControlMargin.Top, verseControlMargin.Left, verseControlMargin.Bottom);
            }
        }
        #endregion Constructor / Destructor

        #region Properties

        /// <summary>
        /// Returns null when no window was set, the target was collected or disposed, or the window
        /// now belongs to another parent. In that last case the ReferenceChanged handler is removed
        /// and the field is cleared, so later reads return null at once.
        /// </summary>
        public ParatextWindow ActiveWindow
        {
            get
            {
                if (activeWindow == null)
                    return null;

                var aw = activeWindow.TryGetTarget(out ParatextWindow target) && !target.IsDisposed ? target : null;
                if (aw == null || aw.ParentWindow == activeWindowProvider)
                    return aw;

                aw.ReferenceChanged -= ActiveWindow_ReferenceChanged;
                activeWindow = null;
                return null;
            }
            // The value is dereferenced without a null check, so callers pass a non-null window.
            // Assigning the current window does nothing, so handlers are never attached twice.
            private set
            {
                var winOld = ActiveWindow;
                if (winOld == value)
                    return;

                if (winOld != null)
                {
                    winOld.ReferenceChanged -= ActiveWindow_ReferenceChanged;
                    winOld.ScrollingGroupChanged -= ActiveWindow_ScrollingGroupChanged;
                }

                activeWindow = new WeakReference<ParatextWindow>(value);
                value.ReferenceChanged += ActiveWindow_ReferenceChanged;
                value.ScrollingGroupChanged += ActiveWindow_ScrollingGroupChanged;
                scrollGroupButton.Text = value.ScrollingGroup != ScrollGroup.None ? value.ScrollingGroup.ToString() : "Ø";

                UpdateToolbar(value);

                UpdateBooksInVerseControl();
                // Passes the new window's text as the item to reselect after the project list is
                // rebuilt from that window's choices.
                UpdateTextListControl(OtherUtils.Target(activeWindow)?.ScriptureText);

                // A default reference would put the verse control at an empty reference, so it is
                // only copied when set.
                if (!value.Reference.IsDefault)
                    verseControl.VerseRef = value.Reference;
            }
        }

        public Enum<ScrollGroup> ActiveScrollingGroup
        {
            // Falls back to None when there is no active window, which UpdateButtons treats as "no
            // history".
            get { return ActiveWindow?.ScrollingGroup ?? ScrollGroup.None; }
        }

        public ScrText Project
        {
            get
            {
                // Off the UI thread the combo box is not read, and null is returned.
                if (!ProgressUtils.OnMainUiThread)
                    return null;

                int i = projectComboBox.SelectedIndex;
                return i != -1 ? projectComboBox.Items[i] as ScrText : null;
            }
            set
            {
                if (value == projectComboBox.SelectedItem)
                    return;

                // With no docked window of this provider, or a null value, the selection is
                // cleared rather than kept.
                if (!HaveActivePanes || value == null)
                {
                    if (currentTextComboHelper != null)
                        currentTextComboHelper.SelectedIndex = -1;
                    return;
                }

                // Matches by reference; a project that is not in the current list leaves the combo
                // with no selection (-1).
                int i;
                for (i = 0; i < projectComboBox.Items.Count; i++)
                {
                    if (projectComboBox.Items[i] == value)
                        break;
                }
                if (i >= projectComboBox.Items.Count)
                    currentTextComboHelper.SelectedIndex = -1;
                else
                    currentTextComboHelper.SelectedIndex = i;
                UpdateBooksInVerseControl();
            }
        }

        /// <summary>
        /// The first window in the collection that belongs to this provider, is docked (not Hidden
        /// or Unknown) and is not auto-hidden on the right.
        /// </summary>
        private ParatextWindow FirstActiveWindow
        {
            get
            {
                return windows.ParatextWindows.FirstOrDefault(
                    pw => pw.ParentWindow == activeWindowProvider && IsDockedWindow(pw) && pw.DockState != DockState.DockRightAutoHide);
            }
        }

        private bool HaveActivePanes
        {
            get { return FirstActiveWindow != null; }
        }

        #endregion Properties

        #region Methods

        public void Dispose()
        {
            // Set first so that callbacks already queued through InvokeLaterOnUIThread return
            // without touching the controls.
            isDisposed = true;
            windows.ReferenceHistoryChanged -= Windows_ReferenceHistoryChanged;
            windows.PriorityActiveContentChanged -= Windows_PriorityActiveContentChanged;
            windows.ContentDockedStateChanged -= Windows_ContentDockedStateChanged;
            ScrTextCollection.ScrTextBooksPresentChangedEvent -= ScrTextCollection_ScrTextBooksPresentChangedEvent;
            WriteLockManager.Default.RemoveChangeListener(ChangeListener);
        }

        // There are some cases (such as when release notes are shown on upgrade) where it is helpful
        // to force this to update immediately, rather than waiting for a lock write notification.
        public void UpdateBooksInVerseControl()
        {
            verseControl.BooksPresentSet = GetBooksPresentForVerseControl(ActiveWindow?.ScriptureText);
        }

        public void ReferenceHistoryBackward()
        {
            // Uses the provider's own active window, and only its scroll group decides which
            // history is walked; with no active window nothing happens.
            if (activeWindowProvider.ActiveWindow != null)
                windows.GoBackwards(activeWindowProvider.ActiveWindow.ScrollingGroup);
        }

        public void ReferenceHistoryForward()
        {
            if (activeWindowProvider.ActiveWindow != null)
                windows.GoForwards(activeWindowProvider.ActiveWindow.ScrollingGroup);
        }

        // Selected scrtext can be passed in, as can be very time-sensitive in setting the verse control's ScrText accessor
        public void UpdateTextListControl(ScrText selectedScrText = null)
        {
            // The selection is captured before Items.Clear so it can be restored by IndexOf
            // afterwards; an item no longer in the list gives -1.
            ScrText selectedItem = selectedScrText
                ?? (projectComboBox.SelectedIndex >= 0 ? (ScrText)projectComboBox.Items[projectComboBox.SelectedIndex] : null);
            projectComboBox.BeginUpdate();
            projectComboBox.Items.Clear();
            var pw = ActiveWindow;
            var projects = pw?.ProjectsToShowInProjectList;
            // A null list from the window means "use the default list": all standard and SFM
            // projects except secondary texts.
            if (projects == null)
            {
                projects = ScrTextCollection.ScrTexts(IncludeProjects.Standard | IncludeProjects.SFMProjects)
                    .Where(scr => !scr.IsSecondaryText);
            }
            bool foundOne = false;
            foreach (var pd in projects)
            {
                projectComboBox.Items.Add(pd);
                foundOne = true;
            }
            // If the list was empty, only the active window's own text is shown, and the combo
            // stays disabled because foundOne is still false. For example, a window offering no
            // projects but showing text X yields a disabled combo holding only X.
            if (!foundOne)
            {
                var scr = pw?.ScriptureText;
                if (scr != null)
                    projectComboBox.Items.Add(scr);
            }
            projectComboBox.Enabled = foundOne;
            projectComboBox.EndUpdate();
            if (selectedItem != null)
                currentTextComboHelper.SelectedIndex = projectComboBox.Items.IndexOf(selectedItem);
        }

        private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            // The listener may be called off the UI thread, so the work is queued there.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                if (isDisposed)
                {
                    return;
                }

                var scrText = ActiveWindow?.ScriptureText;
                // A write to the active project's data can change which books exist, so the verse
                // control's book set is rebuilt.
                if (scrText != null && writeScope.Contains(WriteScope.ProjectData(scrText)))
                    UpdateBooksInVerseControl();

                // A write covering a whole project rebuilds the project list.
                if (writeScope.ContainsEntireProject())
                    UpdateTextListControl();
            });
        }

        private void ScrTextCollection_ScrTextBooksPresentChangedEvent(object sender,
            ScrTextBooksPresentChangedEventArgs e)
        {
            // Only called when using a background process (e.g. Check for Updates), since
            // Paratext does not modify ScrTexts externally (w/o write locks)
            ProgressUtils.InvokeLaterOnUIThread(UpdateBooksInVerseControl);
        }

        /// <summary>
        /// Handles both windows of other providers and windows of this provider whose docked state
        /// changed.
        /// </summary>
        private void Windows_ContentDockedStateChanged(ParatextWindow ptWindow)
        {
            // A null window also takes this branch, because null never equals the provider.
            if (ptWindow?.ParentWindow != activeWindowProvider)
            {
                // projectComboBox is global across active windows, and should only be cleared if there are no panes showing
                if (!HaveActivePanes)
                {
                    Project = null;
                    UpdateToolbar(null);
                }
                else if (activeWindow != null && activeWindow.TryGetTarget(out var target) && target == ptWindow)
                {
                    var pw = FirstActiveWindow;
                    Project = pw.ScriptureText;
                    UpdateToolbar(pw);
                }
                return;
            }

            // If first window is added then make it the active window
            if (ActiveWindow == null && IsDockedWindow(ptWindow))
            {
                ActiveWindow = ptWindow;
            }
            else if (ptWindow != null && IsDockedWindow(ptWindow))
            {
                UpdateToolbar(ptWindow);
            }
            else if (!HaveActivePanes)
            {
                Project = null;
                UpdateToolbar(null);
            }
        }

        private void Windows_ReferenceHistoryChanged()
        {
            UpdateButtons();
        }

        private void Windows_PriorityActiveContentChanged(ParatextWindow newWindow, ParatextWindow prevWindow)
        {
            // newWindow is dereferenced, so the collection must not pass null. Windows of other
            // providers are ignored.
            if (newWindow.ParentWindow != activeWindowProvider)
                return;

            ActiveWindow = newWindow;
        }

        private void ActiveWindow_ReferenceChanged(object sender, EventArgs e)
        {
            ParatextWindow pw = (ParatextWindow)sender;
            // The event may come from a window that is no longer active, and is then ignored.
            if (ActiveWindow != pw)
                return;

            if (!pw.Reference.IsDefault)
                verseControl.VerseRef = pw.Reference;
        }

        private void VerseControl_VerseRefChanged(object sender, PropertyChangedEventArgs e)
        {
            var winActive = ActiveWindow;
            if (winActive != null)
            {
                // The flag stays set while the window's reference and history are updated, and the
                // finally block resets it even if either call throws.
                MainWindow.VerseUpdateInProgress = true;
                try
                {
                    winActive.Reference = verseControl.VerseRef.ToVerseRef();
                    // Records the window's reference as it reads back after assignment, not the
                    // verse control's value.
                    windows.AddVerseRefToHistory(winActive.Reference, winActive.ScrollingGroup);
                }
                finally
                {
                    MainWindow.VerseUpdateInProgress = false;
                }
            }
        }

        private void SetScrollGroupButtonSelection(Enum<ScrollGroup> newScrollGroup)
        {
            // Ø stands for the None group on the button face.
            scrollGroupButton.Text = newScrollGroup != ScrollGroup.None ? newScrollGroup.ToString() : "Ø";
        }

        /// <summary>
        /// Ignored unless the sender is still the active window and the provider has an active
        /// window.
        /// </summary>
        private void ActiveWindow_ScrollingGroupChanged(ParatextWindow sender, Enum<ScrollGroup> newScrollGroup)
        {
            if (ActiveWindow != sender)
                return;

            if (activeWindowProvider.ActiveWindow == null)
                return;

            // Add the reference of the active window to the history of the new group
            windows.AddVerseRefToHistory(activeWindowProvider.ActiveWindow.Reference, newScrollGroup);
            windows.RefreshAllWindowCaptions();
            UpdateButtons();
        }

        private void ScrollGroupButton_ButtonClick(object sender, EventArgs e)
        {
            scrollGroupButton.ShowDropDown();
        }

        private void ScrollGroupButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var selectedScrollGroup = (Enum<ScrollGroup>)e.ClickedItem.Tag;
            // The cast happens before this check, so a missing active window still requires a
            // valid Tag.
            if(activeWindowProvider.ActiveWindow == null) return;
            activeWindowProvider.ActiveWindow.ScrollingGroup = selectedScrollGroup;
        }

        private void BackButton_DropDownOpening(object sender, EventArgs e)
        {
            if(activeWindowProvider.ActiveWindow == null) return;
            backButton.DropDownItems.Clear();
            var backButtonStack = windows.BackButtonStack(activeWindowProvider.ActiveWindow.ScrollingGroup);
            // Entry 0 is left out of the menu. This matches UpdateButtons, which enables Back only
            // when the stack holds more than one entry. Tag stores the stack index of each entry.
            for (int i = 1; i < backButtonStack.Count; i++)
            {
                var item = new ToolStripMenuItem(backButtonStack[i].ToLocalizedString());
                item.Tag = i;
                backButton.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Worked example: back [c,b1,b2,b3] and tag 2. The entries [c,b1] are inserted at the
        /// front of the forward stack and reversed to [b1,c,...]. The jump goes to b2, and back
        /// becomes [b2,b3]. The returned stacks are changed in place.
        /// </summary>
        private void BackButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (activeWindowProvider.ActiveWindow == null)
                return;

            int tag = (int)e.ClickedItem.Tag;
            var backButtonStack = windows.BackButtonStack(activeWindowProvider.ActiveWindow.ScrollingGroup);
            // The menu was built when it opened; if the history has shrunk since, an out-of-range
            // tag is ignored.
            if (tag < 0 || tag >= backButtonStack.Count)
                return;

            var forwardButtonStack = windows.ForwardButtonStack(activeWindowProvider.ActiveWindow.ScrollingGroup);
            forwardButtonStack.InsertRange(0, backButtonStack.GetRange(0, tag));
            forwardButtonStack.Reverse(0, tag);
            VerseRef newVerseRef = backButtonStack[tag];
            backButtonStack.RemoveRange(0, tag);

            windows.GotoReference(newVerseRef, null, true);
            UpdateButtons();
        }

        private void BackButton_ButtonClick(object sender, EventArgs e)
        {
            ReferenceHistoryBackward();
        }

        private void ForwardButton_DropDownOpening(object sender, EventArgs e)
        {
            if (activeWindowProvider.ActiveWindow == null)
                return;

            forwardButton.DropDownItems.Clear();
            var forwardButtonStack = windows.ForwardButtonStack(activeWindowProvider.ActiveWindow.ScrollingGroup);
            // Unlike the back stack, every forward entry is listed, starting at index 0.
            for (int i = 0; i < forwardButtonStack.Count; i++)
            {
                var item = new ToolStripMenuItem(forwardButtonStack[i].ToLocalizedString());
                item.Tag = i;
                forwardButton.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Worked example: forward [f0,f1,f2], back [c,b1] and tag 1. The entries [f0,f1] are
        /// inserted at the front of back and reversed, giving [f1,f0,c,b1]. The jump goes to f1,
        /// and forward becomes [f2]. The range uses tag+1 because forward has no current entry at
        /// index 0.
        /// </summary>
        private void ForwardButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (activeWindowProvider.ActiveWindow == null)
                return;

            int tag = (int)e.ClickedItem.Tag;
            var forwardButtonStack = windows.ForwardButtonStack(activeWindowProvider.ActiveWindow.ScrollingGroup);
            if (tag < 0 || tag >= forwardButtonStack.Count)
                return;

            var backButtonStack = windows.BackButtonStack(activeWindowProvider.ActiveWindow.ScrollingGroup);
            backButtonStack.InsertRange(0, forwardButtonStack.GetRange(0, tag + 1));
            backButtonStack.Reverse(0, tag + 1);
            VerseRef newVerseRef = forwardButtonStack[tag];
            forwardButtonStack.RemoveRange(0, tag + 1);

            windows.GotoReference(newVerseRef, null, true);
            UpdateButtons();
        }

        private void ForwardButton_ButtonClick(object sender, EventArgs e)
        {
            ReferenceHistoryForward();
        }

        private void projectComboBox_ChangeText(object sender, EventArgs e)
        {
            // Project is read back from the combo, so a cleared selection does nothing.
            if (Project == null)
                return;
            var pw = ActiveWindow;
            // Without an active window, or when that window offers no project list (null or
            // empty), the chosen project opens in a new window; otherwise the active window
            // switches to it.
            if (pw == null || pw.ProjectsToShowInProjectList?.Any() != true)
                windows.OpenNewWindow(Project, OpenAsType.Default, false);
            else
            {
                pw.ChangeProject(Project);
                if (pw.ScriptureText != null)
                    UpdateBooksInVerseControl();
            }
        }

        private bool IsDockedWindow(ParatextWindow ptWindow)
        {
            // Only Hidden and Unknown count as undocked, so floating and auto-hide states count as
            // docked here.
            return ptWindow.DockState != DockState.Hidden && ptWindow.DockState != DockState.Unknown;
        }

        #endregion Methods

        #region Private methods

        private static ToolStripMenuItem CreateScrollGroupItem(String label, Enum<ScrollGroup> scrollGroup)
        {
            return new ToolStripMenuItem(label)
            {
                Name = "group" + scrollGroup + "ToolStripMenuItem",
                Tag = scrollGroup,
                ForeColor = Theme.Current.GetColor("text_normal")
            };
        }

        private static BookSet GetBooksPresentForVerseControl(ScrText scrText)
        {
            // With no project, every canon book is offered.
            if (scrText == null)
                return Canon.AllBooks;
            return new BookSet(scrText.BooksPresentForVerseControl);
        }

        private void UpdateToolbar(ParatextWindow ptWindow)
        {
            // Controls are enabled only for a docked window of this provider while at least one
            // docked pane exists; the scroll group also requires ScrollingGroupUserSelectable.
            var isDocked = ptWindow != null && ptWindow.ParentWindow == activeWindowProvider && IsDockedWindow(ptWindow);

            bool apanes = HaveActivePanes;

            if (isDocked)
            {
                scrollGroupButton.Enabled = apanes && ptWindow.ScrollingGroupUserSelectable &&
                    ptWindow.NavToolbarEnabled;
                verseControl.Enabled = apanes && ptWindow.NavToolbarEnabled;
                // Goes through the Project setter, which selects the text in the combo and
                // refreshes the book set.
                Project = apanes ? ptWindow.ScriptureText : null;
            }
            else
            {
                scrollGroupButton.Enabled = verseControl.Enabled = false;
                if (!apanes)
                    Project = null;
            }

            // A window that is not docked is not passed on, so UpdateButtons falls back to the
            // provider's active window.
            UpdateButtons(isDocked ? ptWindow : null);
        }

        private void UpdateButtons(ParatextWindow ptWindow = null)
        {
            // Defaults to the provider's active window. Group None disables both history buttons.
            // Forward needs at least one entry, and Back needs at least two.
            ptWindow = ptWindow ?? activeWindowProvider.ActiveWindow;
            Enum<ScrollGroup> scrollGroup = ptWindow != null ? ptWindow.ScrollingGroup : ScrollGroup.None;
            SetScrollGroupButtonSelection(scrollGroup);
            forwardButton.Enabled = scrollGroup != ScrollGroup.None && ptWindow?.NavToolbarEnabled == true &&
                windows.ForwardButtonStack(scrollGroup).Count > 0;
            backButton.Enabled = scrollGroup != ScrollGroup.None && ptWindow?.NavToolbarEnabled == true &&
                windows.BackButtonStack(scrollGroup).Count > 1;
        }

        /// <summary>
        /// Prefers a 400-pixel list but shrinks it so that it ends at the right edge of the screen
        /// showing the provider, which is cast to Control. For example, left 1700, screen right
        /// 1920 and right margin 2: since 2100 &gt; 1920, the width becomes 218.
        /// </summary>
        private void UpdateCurrentProjectDropdownWidth(object o, EventArgs e)
        {
            ToolStrip parent = projectComboBox.GetCurrentParent();
            int leftEdge = parent.RectangleToScreen(projectComboBox.Bounds).Left;
            int rightEdge = Screen.FromControl((Control)activeWindowProvider).Bounds.Right;
            const int desiredWidth = 400;

            if (leftEdge + desiredWidth > rightEdge)
            {
                projectComboBox.DropDownWidth = rightEdge - leftEdge - projectComboBox.Margin.Right;
            }
            else
                projectComboBox.DropDownWidth = desiredWidth;
        }
        #endregion Private methods
    }
}
