/*
 * Hosts the Assignments and Progress window. It shows one of four progress views for a project, or
 * only two of them when it displays a read-only progress backup. Display either reuses an open
 * editable window for the project or opens a new panel. When the caller asks for the last viewed
 * view, the view comes from a static per-project dictionary, or else Overview for administrators
 * and Tasks for everyone else. The names yielded by GetProgressViewNames, GetIndexForViewType and
 * GetViewTypeFromIndex must agree on positions, and those positions differ between editable and
 * read-only progress.
 */
using NetLoc;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Threading;

namespace Paratext.ProjectProgress
{
    public class AssignmentsAndProgressViewsForm : ProgressViewsForm
    {
        /// <summary>
        /// Shared by every window for the life of the process and keyed by project Guid. ChangeView
        /// updates it, so a LastViewed request in Display reopens the view last chosen for that
        /// project in this session.
        /// </summary>
        private static readonly Dictionary<HexId, ProgressViewType> lastViewByProject = new Dictionary<HexId, ProgressViewType>();

        /// <summary>
        /// Positions in the scope drop-down when progress is editable; they must match the order in
        /// which GetProgressViewNames yields names.
        /// </summary>
        private const int myTasksOptionIndex = 0;
        private const int allTasksOptionIndex = 1;
        private const int tasksTableOptionIndex = 2;
        private const int stagesTableOptionIndex = 3;

        private static readonly string myTasksViewName = Localizer.Str("AssignmentsAndProgressViewsForm_2", "My Tasks");
        private static readonly string allTasksViewName = Localizer.Str("AssignmentsAndProgressViewsForm_3", "All Tasks");
        private static readonly string stagesTableViewName = Localizer.Str("AssignmentsAndProgressViewsForm_4", "Stages Table");
        private static readonly string tasksTableViewName = Localizer.Str("AssignmentsAndProgressViewsForm_5", "Tasks Table");

        /// <summary>
        /// Non-null only when a caller passes a title, as for backup windows; UpdateWindowTitle
        /// then uses it and date instead of the base title.
        /// </summary>
        private readonly string title;
        private readonly string date;
   
        /// <summary>
        /// UpdateWindowTitle is called only after title and date are stored, because the override
        /// reads both.
        /// </summary>
        protected AssignmentsAndProgressViewsForm(ScrText scrText, ProgressViewType viewType, VerseRef startReference, ReadOnlyProjectProgressInfo progress, string title, string date = "") :
            base(scrText, viewType, startReference, progress)
        {
            this.title = title;
            this.date = date;

            UpdateWindowTitle();
        }
        /// <summary>
        /// Leaves title null, so the base window title is used.
        /// </summary>
        public AssignmentsAndProgressViewsForm()
        {
        }

        public static void Display(ScrText scrText, ProgressViewType viewType, VerseRef currentRef, PtxUtils.Enum<ScrollGroup> scrollGroup,
                IViewSettings settings = null, ReadOnlyProjectProgressInfo progress = null, string title = null, string date = null)
        {
            // On a dictionary miss TryGetValue fails and the role-based default below replaces
            // viewType; for example, LastViewed for a project not changed this session gives
            // Overview to an administrator.
            if (viewType == ProgressViewType.LastViewed && !lastViewByProject.TryGetValue(scrText.Guid, out viewType))
            {
                viewType = scrText.Permissions.AmAdministrator ? ProgressViewType.Overview : ProgressViewType.Tasks;
            }

            // Only editable windows qualify, so a read-only backup window is never picked up for
            // reuse.
            var existingWindow = MainForm.Current
                .Windows
                .FindWindows<AssignmentsAndProgressViewsForm>()
                .FirstOrDefault(aapv => aapv.ScriptureText == scrText && !aapv.progress.IsReadOnly);

            //If we already have a window for this scrText that isn't a read-only progress backup, reuse it
            if (existingWindow != null && progress?.IsReadOnly != true)
            {
                // Reached only when the caller did not pass read-only progress, so each backup
                // opens in its own window; an existing window is activated, switched to the view
                // and moved to currentRef.
                existingWindow.MakeActive();
                existingWindow.ChangeView(viewType, settings);
                existingWindow.Reference = currentRef;
                return;
            }

            // With no progress passed in, the window shows the project's live progress.
            var window = new AssignmentsAndProgressViewsForm(scrText, viewType, currentRef, progress ?? scrText.Progress, title, date);

            window.ScrollingGroup = scrollGroup;
            MainForm.Current.Windows.AddWindow(window);
            MainForm.Current.Windows.ShowWindow(window, OpenAsType.Panel);
        }

        protected override ParatextWindowMemento CreateMementoInternal()
        {
            // A negative scope index means the drop-down has no selection yet, so no memento is
            // produced then either.
            if (IsDisposed || progress.IsReadOnly || GetSelectedScopeIndex() < 0)
            {
                // don't save view if it's a read-only, so that it won't be restored at next start
                return null;
            }

            // The view type is not set here; SetState chooses it again from permissions when the
            // window is restored.
            var memento = new AssignmentsAndProgressViewsFormMemento();

            memento.ScrollingGroup = ScrollingGroup;
            memento.Reference = Reference;
            memento.ScrTextName = ScriptureText.Name;
            memento.ScrTextId = ScriptureText.Guid;

            return memento;
        }

        protected override void SetState(ParatextWindowMemento memento)
        {
            base.SetState(memento);

            // A restored window ignores any saved view type and opens Overview for administrators
            // or Tasks for others; the choice is also written back into the memento.
            progressViewType = scrText.Permissions.AmAdministrator ? ProgressViewType.Overview : ProgressViewType.Tasks;
            ((ProgressViewsFormMemento)memento).ViewType = progressViewType;
        }

        #region Overrides

        public override void UpdateWindowTitle()
        {

            // Windows given a title use it, with a tooltip naming the project and the backup date;
            // all others fall back to the base title.
            if (title != null)
            {
                Text = title;
                this.DockHandler.ToolTipText = $"{Localizer.Str("AssignmentsAndProgressViewsForm_1", "Assignments and Progress (Read-only view of progress backup)")}\n{scrText} ({date})";
                return;
            }

            base.UpdateWindowTitle();
        }

        /// <summary>
        /// Editable progress yields four names in index order 0 to 3; read-only progress yields
        /// only All Tasks and Stages Table, which become indices 0 and 1.
        /// </summary>
        protected override IEnumerable<string> GetProgressViewNames()
        {
            if (!progress.IsReadOnly)
                yield return myTasksViewName;

            yield return allTasksViewName;

            if (!progress.IsReadOnly)
                yield return tasksTableViewName;

            yield return stagesTableViewName;
        }

        protected override ProgressUserControl GetProgressViewFromType(ProgressViewType viewType)
        {
            switch (viewType)
            {
                case ProgressViewType.Tasks:
                case ProgressViewType.Overview:
                    // My Tasks and All Tasks share this one control type and differ only in the
                    // view type passed in.
                    return new TasksControl(scrText, progress, viewType);
                case ProgressViewType.StagesChart:
                    return new StagesChartControl(scrText, progress);
                case ProgressViewType.TasksChart:
                    return new TasksChartControl(scrText, progress);
                default:
                    throw new ArgumentException("Unhandled view type: " + viewType.ToString());
            }
        }

        protected override SelectedBooks GetSelectedBooksForViewType(ProgressViewType viewType)
        {
            switch (viewType)
            {
                case ProgressViewType.Tasks:
                case ProgressViewType.Overview:
                case ProgressViewType.TasksChart:
                    // Task views use the current priority of the user selected in the current
                    // view, at chapter and verse detail; with no priority they fall back to a null
                    // book set at book level.
                    var selectedPriority = manager.FindCurrentPriority(CurrentView.SelectedUser);
                    if (selectedPriority != null)
                        return new SelectedBooks(selectedPriority, PassageType.ChapterVerse);

                    return new SelectedBooks((BookSet)null, PassageType.Book);
                case ProgressViewType.StagesChart:
                    // The Stages Table covers the project's planned books.
                    return new SelectedBooks(new BookSet(progress.PlannedBooks), PassageType.Simple);
                default:
                    throw new ArgumentException("Unknown viewType: " + viewType.ToString());
            }
        }

        protected override int GetIndexForViewType(ProgressViewType viewType)
        {
            // Read-only positions follow the two names yielded for a backup: Overview at 0 and
            // StagesChart at 1, while Tasks and TasksChart throw.
            if (progress.IsReadOnly)
            {
                switch (viewType)
                {
                    case ProgressViewType.Overview:
                        return 0;
                    case ProgressViewType.StagesChart:
                        return 1;
                    default:
                        throw new ArgumentException("View type is not valid in read only mode");
                }
            }
            switch (viewType)
            {
                case ProgressViewType.Tasks:
                    return myTasksOptionIndex;
                case ProgressViewType.Overview:
                    return allTasksOptionIndex;
                case ProgressViewType.TasksChart:
                    return tasksTableOptionIndex;
                case ProgressViewType.StagesChart:
                    return stagesTableOptionIndex;
                default:
                    throw new ArgumentException("Unknown view type: " + viewType.ToString());
            }
        }

        protected override ProgressViewType GetViewTypeFromIndex(int progressViewIndex)
        {
            // Must stay the inverse of GetIndexForViewType; for example, index 1 is Overview for
            // editable progress but StagesChart for read-only progress.
            if (progress.IsReadOnly)
            {
                switch (progressViewIndex)
                {
                    case 0:
                        return ProgressViewType.Overview;
                    case 1:
                        return ProgressViewType.StagesChart;
                    default:
                        throw new ArgumentException("Invalid index for read only mode: " + progressViewIndex.ToString());
                }
            }
            switch (progressViewIndex)
            {
                case myTasksOptionIndex:
                    return ProgressViewType.Tasks;
                case allTasksOptionIndex:
                    return ProgressViewType.Overview;
                case tasksTableOptionIndex:
                    return ProgressViewType.TasksChart;
                case stagesTableOptionIndex:
                    return ProgressViewType.StagesChart;
                default:
                    throw new ArgumentException("Invalid index: " + progressViewIndex.ToString());
            }
        }

        public override void ChangeView(ProgressViewType viewType, IViewSettings settings = null)
        {
            base.ChangeView(viewType, settings);

            // Recorded after the base switch so that Display with LastViewed can restore it; views
            // picked in backup windows are recorded under the same project Guid.
            lastViewByProject[scrText.Guid] = viewType;
        }

        protected override void Setup(ScrText newScrText, ProgressViewType viewType, VerseRef initialRef, ReadOnlyProjectProgressInfo progress, bool alreadySetup)
        {
            // The base setup runs first so that the view switch or the deferred combo rebuild
            // below acts on a set-up window.
            base.Setup(newScrText, viewType, initialRef, progress, alreadySetup);

            if (alreadySetup)
            {
                // redoing steps that defaulted to LastViewed if there's no window yet
                ChangeView(viewType);
            }
            else
            {
                // more complete the window set up so we can rebuild the view list without flicker
                ProgressUtils.InvokeLaterOnUIThread(UpdateProgressScopeCombo);
            }
        }

        public override void UpdateMenuStatus()
        {
            base.UpdateMenuStatus();

            // Set after the base update so the item always ends up hidden, whatever the base call
            // set.
            progressToolStripMenuItem.Visible = false;
        }
        #endregion

        #region Private
        private void UpdateProgressScopeCombo()
        {
            // Keeps the user's selection across the rebuild; with no selection (-1), the index for
            // progressViewType is used. PerformClick raises the item's Click event, so the view is
            // selected the same way a user click would select it.
            var previouslySelectedIndex = GetSelectedScopeIndex();
            AddProgressScopeOptions(GetProgressViewNames());
            cmbxProgressScope.DropDownItems[previouslySelectedIndex != -1 ? previouslySelectedIndex : GetIndexForViewType(progressViewType)].PerformClick();
        }
        #endregion

        #region Disposal
        /// <summary>
        /// Releases the designer components before the base class disposes the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion


        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private ThemeExtender theme;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.theme = new ThemeExtender();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // AssignmentsAndProgressViewsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1022, 708);
            this.Name = "AssignmentsAndProgressViewsForm";
            this.Text = "#Replace at runtime (do not localize)";
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
