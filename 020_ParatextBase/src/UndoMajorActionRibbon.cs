/*
 * Shows a one-line notice after a large edit to a project, with an "Undo" link that returns the
 * project to the state it had just before the edit. Setup commits pending work to the project's
 * Mercurial repository, records the resulting tip revision and makes the ribbon visible. The
 * UndoActionMessage setter then builds the label and registers a write-lock change listener. The
 * setter reads scrText, so Setup has to run first. Clicking the link restores the recorded
 * revision. Any write lock that overlaps the project repository or the watched scope dismisses the
 * ribbon, and Dismiss and Dispose both unregister the listener.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Base.Themes.HtmlUI;
using PtxUtils.Progress;

namespace Paratext.Base
{
    /// <summary>
    /// A derived ribbon class that Will be shown when we do a major action such as a mass replace
    /// or a merge history edit. It shows a message with an "Undo" button underneath.
    /// </summary>
    public class UndoMajorActionRibbon : RibbonWarningMessage
    {
        #region Member variables
        /// <summary>
        /// Project whose repository is committed, watched and restored; every other member reads
        /// it, so it must be set by Setup before use.
        /// </summary>
        private ScrText scrText;
        /// <summary>
        /// Scope whose write-lock changes dismiss the ribbon, alongside the project repository
        /// scope.
        /// </summary>
        private WriteScope watchedScopeToDismissRibbon;
        /// <summary>
        /// Repository tip taken right after the commit in Setup; the undo link restores exactly
        /// this revision.
        /// </summary>
        private HgRevision revisionToRestore;
        /// <summary>
        /// Optional; run after the restore and dismissal, and skipped when null.
        /// </summary>
        private Action postUndoCallback;
        private IContainer components;
        #endregion

        public UndoMajorActionRibbon()
        {
            InitializeComponent();
            // The handler ignores the link target, so any click on the link in this ribbon
            // performs the undo.
            LinkClicked += UndoMajorActionRibbon_LinkClicked;
        }

        /// <summary>
        /// Sets the undo action message. This message should be concise and describe what action would be undone
        /// </summary>
        /// <example>
        ///     "Mrk was renumbered"
        /// </example>
        /// <remarks>This is set as an individual property with a custom setter instead of simply setting the
        /// WarningText property so we can add the link text to undo this action.</remarks>
        public string UndoActionMessage
        {
            set
            {
                // The message is followed by a space and then a single link span whose only child
                // is the localized "Undo" text with its own style. The listener registered below
                // covers the whole project scope.
                SetMessage(new ILabelSpan[] { new LabelTextSpan(value + " ", null, null), new LabelLinkSpan("undo:undo", new ILabelSpan[] { new LabelTextSpan(Localizer.Str("UndoMajorActionRibbon_1", "Undo"), null, new TextStyle(true, false, false, (string)null, TextAlign.None, null, null)) })});
                // If a write lock is taken out on the project, we want to dismiss the ribbon as the checkin has been taken care of.
                WriteLockManager.Default.AddChangeListener(ChangeListener, true, WriteScope.EntireProject(scrText));
            }
        }

        /// <summary>
        /// Follows Visible, which Setup sets to true and the base Dismiss presumably clears.
        /// </summary>
        public bool IsDisplayed => Visible;

        /// <summary>
        /// Setup our write license and commits all pending work. Also displays this UndoRibbon.
        /// </summary>
        /// <param name="scrText">The project being altered.</param>
        /// <param name="watchedScopeToDismissRibbon">If a write lock overlapping this scope changes, the ribbon will be dismissed.</param>
        /// <param name="commitMessage">Commit message to save with the commit.</param>
        /// <param name="postUndoCallback">A callback to run after the undo is triggered. Usually used to refresh the UI</param>
        /// <returns>true on success. false if the save failed.</returns>
        public bool Setup(ScrText scrText, WriteScope watchedScopeToDismissRibbon, string commitMessage, Action postUndoCallback = null)
        {
            // These fields are stored before the commit, so a failed commit still leaves them
            // replaced.
            this.scrText = scrText;
            this.watchedScopeToDismissRibbon = watchedScopeToDismissRibbon;
            this.postUndoCallback = postUndoCallback;

            // Removes any listener from an earlier use of this ribbon; the UndoActionMessage
            // setter adds it again.
            WriteLockManager.Default.RemoveChangeListener(ChangeListener);

            // First save all committed (via the clipboard functions or the translation assistant) to the
            // hg repository.
            VersionedText text = VersioningManager.Get(scrText);
            // If the commit fails, the method returns false with the ribbon still hidden and
            // revisionToRestore unchanged.
            if (!text.Commit(commitMessage, true, false))
                return false;


            // Then save revision we just saved as our revision to restore when we undo
            revisionToRestore = Hg.Default.GetRevision(scrText.Directory, "tip");

            // Display the UI and return.
            Visible = true;
            return true;
        }

        public void DismissRibbon()
        {
            // Change notifications come through WriteLockManager, so the dismissal is queued on
            // the UI thread instead of running directly.
            ProgressUtils.InvokeLaterOnUIThread(Dismiss);
        }

        protected override void Dismiss()
        {
            base.Dismiss();
            // Unregistering here stops later lock changes from calling back into a ribbon that is
            // already gone.
            WriteLockManager.Default.RemoveChangeListener(ChangeListener);
        }

        /// <summary>
        /// Registered against the whole project by the UndoActionMessage setter. It dismisses only
        /// when the changed scope touches the repository or the watched scope.
        /// </summary>
        private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            // Add quick exit here if one of these doesn't overlap. Can't depend on them being in the right order
            // with && because scopes can contain invalid scopes for this project.
            if (writeScope.Overlaps(WriteScope.ProjectRepository(scrText))
                || writeScope.Overlaps(watchedScopeToDismissRibbon))
            {
                // If someone checks in, we don't want them to be able to undo. Getting rid of the button also makes the app seem more responsive.
                DismissRibbon();
            }
        }

        /// <summary>
        /// Handles clicking the link when the user wants to undo the action.
        /// Reverts the ScrText back to the last status stored (saved through Setup())
        /// then calls callback and restores to the last revision.
        /// </summary>
        private void UndoMajorActionRibbon_LinkClicked(string target)
        {
            // Restores every book in BooksPresentSet to the revision recorded by Setup.
            VersioningManager.Get(scrText).RestoreRevision(revisionToRestore, scrText.Settings.BooksPresentSet);
            // Runs Dismiss directly, not DismissRibbon, because a link click already arrives on
            // the UI thread. This also removes the listener before the callback refreshes the UI.
            Dismiss();
            postUndoCallback?.Invoke();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The static WriteLockManager holds a delegate that refers to this instance, so
                // the listener must be removed when the control is disposed.
                WriteLockManager.Default.RemoveChangeListener(ChangeListener);
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Icon = RibbonIconType.None;
            MessageType = RibbonMessageType.Information;
            Name = "UndoMajorActionRibbon";
            Size = new Size(54, 26);
            UnderlineLinksWhenHoverOverLabel = true;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
