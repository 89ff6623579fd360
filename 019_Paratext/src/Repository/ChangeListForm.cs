/*
 * Shows revision history for one or more projects as HTML inside an embedded editor control.
 * Revisions are grouped by user, each user's group can be expanded or collapsed, and
 * administrators can undo selected book changes. Callers add projects with AddProject before the
 * form is shown. The Shown handler loads the base document and calls Redisplay, which loads each
 * project's revisions under a progress dialog and rebuilds the whole body from CreateHtml. Links
 * in the generated HTML carry "command:projectGuid:args" targets, and HtmlEditor_BeforeNavigate
 * dispatches them; toggles change the per-project CollapsibleItemsHelper state and then call
 * Redisplay again. The forSendReceiveSummary flag, fixed at construction, decides whether
 * revisions are chosen by a send/receive result or by the date picker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using NetLoc;
using PtxUtils.UI;
using PtxUtils.Progress;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.Repository;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.SubsystemInterfaces;
using Paratext.Base;
using Paratext.ToolsMenu;
using quavitra;
using PtxUtils;

namespace Paratext.Repository
{
    /// <summary>
    /// Non-modal window; PrepareToClose returns true unconditionally, so closing is never held back
    /// by this form.
    /// </summary>
    public class ChangeListForm : ParatextSnappingForm, INonModalWindow
    {
        /// <summary>
        /// Builds the designer controls and then localizes their texts; the public constructor
        /// chains here so both steps always run first.
        /// </summary>
        private ChangeListForm()
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// In summary mode the list is limited to each project's sent and received revision ids,
        /// and the date controls are hidden because they play no part in filtering. In the other
        /// mode the picker's value is the inclusive lower bound on local commit time.
        /// </summary>
        public ChangeListForm(bool forSendReceiveSummary)
            : this()
        {
            this.forSendReceiveSummary = forSendReceiveSummary;
            DialogRestorer.Register(this);
            // Defaults to 30 days before now, and MaxDate stops the user from picking a future
            // start.
            uiChangesSinceDate.Value = DateTime.Now.AddDays(-30);
            uiChangesSinceDate.MaxDate = DateTime.Now;
            // Projects are normally added after construction, so the title computed here can
            // differ from the one ChangeListForm_Shown computes later.
            SetFormTitle();
            // From here on uiChangesSinceDate_ValueChanged stops ignoring picker events.
            _setupComplete = true;
            if (forSendReceiveSummary)
            {
                uiLabelChangeSince.Visible = false;
                uiChangesSinceDate.Visible = false;
            }
        }

        /// <summary>
        /// The owner is cast to Form, so a null owner shows the window unowned, while a non-Form
        /// component throws InvalidCastException.
        /// </summary>
        public void Show(IComponent ownerWindow = null)
        {
            base.Show((Form)ownerWindow);
        }

        public bool PrepareToClose()
        {
            return true;
        }

        /// <summary>
        /// Adds a project with no send/receive result; intended for the date-filtered mode, since
        /// the summary code reads SendReceiveResult.
        /// </summary>
        public void AddProject(ScrText scrText)
        {
            projects.Add(new ChangeListProject(scrText, null));
        }

        public void AddProject(ScrText scrText, SendReceiveResult result)
        {
            // A successful result must carry both revision arrays. For any other result, missing
            // arrays are replaced with empty ones so that CreateHtml's Concat and the Contains
            // calls never see null.
            if (result.Result == SendReceiveResultEnum.Success)
            {
                if (result.RevisionsReceived == null || result.RevisionsSent == null)
                    throw new ArgumentNullException("result");
            }
            else
            {
                if (result.RevisionsReceived == null)
                    result.RevisionsReceived = new string[0];
                if (result.RevisionsSent == null)
                    result.RevisionsSent = new string[0];
            }
            projects.Add(new ChangeListProject(scrText , result));
        }

        /// <summary>
        /// Per-project state. AllRevisions stays null until LoadRevisions runs, and Redisplay and
        /// CreateHtml use that null as the "not loaded" marker.
        /// </summary>
        private sealed class ChangeListProject : IDisposable
        {
            public ChangeListProject(ScrText scrText, SendReceiveResult sendReceiveResult)
            {
                ScrText = scrText;
                SendReceiveResult = sendReceiveResult;
                // Captured once; it controls the Undo column header, the HTML options and whether
                // uiUndoSelected can be enabled.
                IsAdministrator = (ScrText != null) && ScrText.Permissions.AmAdministrator;
            }

            public readonly ScrText ScrText;
            public readonly SendReceiveResult SendReceiveResult;
            public readonly bool IsAdministrator;
            public HgRevisionCollection AllRevisions;
            public RevisionHtmlHelper HtmlHelper;
            public CollapsibleItemsHelper CollapsibleItemsHelper;

            #region Methods
            /// <summary>
            /// Only HtmlHelper holds disposable resources. The other fields are cleared so that a
            /// later LoadRevisions would rebuild everything.
            /// </summary>
            public void Dispose()
            {
                if (HtmlHelper != null)
                    HtmlHelper.Dispose();
                HtmlHelper = null;
                AllRevisions = null;
                CollapsibleItemsHelper = null;
            }

            /// <summary>
            /// Runs at most once per project. A project without a ScrText returns early and keeps
            /// AllRevisions null, so CreateHtml skips it.
            /// </summary>
            public void LoadRevisions(Adaptor.IHtmlEditorAdaptor editorAdaptor)
            {
                if (AllRevisions != null || ScrText == null)
                    return;
                AllRevisions = HgRevisionCollection.Get(ScrText, true);
                var options = new RevisionHtmlOptions(true, true, false, true,
                    IsAdministrator);
                // The helper receives the editor adaptor so it can produce row and summary HTML
                // for this project's revisions.
                HtmlHelper = new RevisionHtmlHelper(AllRevisions, options, editorAdaptor);
                // The set of collapsible keys is the distinct escaped user names. These match the
                // keys that CreateHtml passes to IsExpanded and the ":" + UserEscaped suffix
                // placed on the toggle links.
                CollapsibleItemsHelper = new CollapsibleItemsHelper(null,
                    () => AllRevisions.Select(r => r.UserEscaped).Distinct());
            }
            #endregion
        }

        /// <summary>
        /// The document can only be built once the control is shown. The embedded stylesheet gets
        /// BASEPATH replaced by the application directory URI so that relative resources resolve,
        /// then theme tokens are substituted and per-font language CSS is appended. Event handlers
        /// are attached only after the first Redisplay has filled the body.
        /// </summary>
        private void ChangeListForm_Shown(object sender, EventArgs e)
        {
            SetFormTitle();
            string css = new System.IO.StreamReader(
                Assembly.GetExecutingAssembly().
                GetManifestResourceStream(GetType(), "RevisionControl.css")).ReadToEnd()
                .Replace("BASEPATH", UriHelper.CreateUri(AppDomain.CurrentDomain.BaseDirectory).ToString());
            css = Paratext.Data.Themes.Theme.Current.ReplaceTokens(css, true);
            css += CSSCreator.CreateLanguagesCss(FontFamily.Families.Select(x => x.Name), null, true, false);
            // The stylesheet fills the {$CSS} slot of the base page, and the print-stylesheet
            // placeholder is removed.
            editorAdaptor.LoadDocument(FormattedEditorControl.BaseHtml5.Replace("{$CSS}", css).Replace("<!-- {$PrintCss} -->", ""));
            Redisplay();
            editorAdaptor.BeforeNavigate += HtmlEditor_BeforeNavigate;
            editorAdaptor.HtmlEvent += EditorAdaptor_HtmlEvent;
            editorAdaptor.AcceptsReturn = false;
        }

        /// <summary>
        /// Shift plus right-click opens the open-in-browser menu; all other HTML events are
        /// ignored.
        /// </summary>
        private void EditorAdaptor_HtmlEvent(object s, HtmlEventArgs e)
        {
            if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey)
            {
                HtmlForm.ShowOpenInBrowserMenu(editorAdaptor);
            }
        }

        /// <summary>
        /// Link targets have the form "cmd:projectGuid[:arg1[:arg2]]". For example,
        /// "toggle:{guid}:{user}" toggles one user group, "toggleall:{guid}" flips the whole
        /// project, "conflicts:{guid}" opens the notes window, and
        /// "book:{guid}:{book}:{revisionId}" opens a diff. An unparseable or unknown guid makes the
        /// lookup fail, and navigation is left alone.
        /// </summary>
        private void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            int iColon = e.Target.IndexOf(':');
            var cmd = e.Target.Substring(0, iColon);
            var rest = e.Target.Substring(iColon + 1);
            var parts = rest.Split(':');
            var uid = parts.Length > 0 ? HexId.FromStrSafe(parts[0]) : null;
            var project = projects.Find(p => p.ScrText.Guid == uid);
            if (project == null)
                return;

            switch (cmd)
            {
                case "toggle":
                    // Pending loads in every project's HtmlHelper are cleared, because Redisplay
                    // is about to replace the whole body.
                    projects.ForEach(p => { p.HtmlHelper?.ClearLoadQueue(); });
                    project.CollapsibleItemsHelper?.ToggleExpansion(parts[1]);
                    Redisplay();
                    break;
                case "toggleall":
                    projects.ForEach(p => { p.HtmlHelper?.ClearLoadQueue(); });
                    // If every item is already expanded everything collapses; otherwise everything
                    // expands.
                    project.CollapsibleItemsHelper?.ExpandCollapseAll(!project.CollapsibleItemsHelper.AllItemsExpanded);
                    Redisplay();
                    break;
                case "conflicts":
                    // Finds or creates the notes window for this project and filters it to
                    // unresolved threads, located by file.
                    var window = MainForm.Current.Windows.FindOrCreateNotesWindow(project.ScrText);
                    window.SetFilter(ThreadFactoryFilterType.Unresolved);
                    window.LocationFilterType = Data.Filters.FactoryLocationFilterType.File;
                    break;
                case "book":
                    var diffForm = new DifferencesToolForm(true);
                    // The diff starts at chapter 1, verse 0 of the linked book in the project's
                    // versification, comparing the revision whose id is the third link field.
                    var startVerse = new SIL.Scripture.VerseRef(parts[1], "1", "0", project.ScrText.Settings.Versification);
                    diffForm.Setup(
                        DiffToolConfigurationInfo.ForRevisions(project.ScrText, project.AllRevisions[parts[2]], null,
                            startVerse, DiffToolDisplayOptions.All), true);
                    MainForm.Current.Windows.AddWindow(diffForm);
                    MainForm.Current.Windows.ShowWindow(diffForm);
                    break;
            }
        }

        /// <summary>
        /// One checked undo checkbox, parsed from that checkbox element's id.
        /// </summary>
        private sealed class UndoItem
        {
            public readonly HexId ScrTextId;
            public readonly string File;
            public readonly HgRevision Revision;
            public readonly string Description;

            public UndoItem(HexId scrTextId, string file, HgRevision revision, string description)
            {
                ScrTextId = scrTextId;
                File = file;
                Revision = revision;
                Description = description;
            }
        }

        /// <summary>
        /// Collects every checked input element in the document whose id begins with "undo:". Each
        /// id is turned into an UndoItem, then all revisions are undone in one project through its
        /// VersioningManager.
        /// </summary>
        private void uiUndoSelected_Click(object sender, EventArgs e)
        {
            var items = editorAdaptor.HtmlDocument2.GetAll("//*")
                .Cast<IHTMLElement>()
                .Where(elem => elem.id != null && elem.id.StartsWith("undo:", StringComparison.Ordinal))
                .Cast<IHTMLInputElement>()
                .Where(elem => elem.@checked)
                .Cast<IHTMLElement>()
                .Select(elem => elem.id);

            var undoItems = new List<UndoItem>();
            foreach (var item in items)
            {
                // The file name is URL-escaped so that a colon inside it cannot shift the fields.
                // For example, "undo:X:a%3Ab.SFM:R:D" gives file "a:b.SFM", revision "R" and
                // description "D".
                var fields = item.Split(':');
                // format is: "undo:{scrText id}:{url escaped filename}:{HgRevision Id}:{description}"
                var scrTextId = HexId.FromStr(fields[1]);
                undoItems.Add(new UndoItem(scrTextId,
                    Uri.UnescapeDataString(fields[2]),
                    projects.First(proj => proj.ScrText.Guid == scrTextId).AllRevisions[fields[3]],
                    fields[4]));
            }

            // Nothing checked: warn and stop without changing anything.
            if (undoItems.Count == 0)
            {
                Alert.Show(this, Localizer.Str("Please select at least one change to undo."), Localizer.Str("Paratext"),
                    AlertButtons.Ok, AlertLevel.Warning);
                return;
            }

            // Only one VersioningManager is used below, so every selected change must belong to
            // the same project.
            if (undoItems.Select(u => u.ScrTextId).Distinct().Count() > 1)
            {
                Alert.Show(this, Localizer.Str("Please select changes from only one project."), Localizer.Str("Paratext"),
                    AlertButtons.Ok, AlertLevel.Warning);
                return;
            }

            var scrText = ScrTextCollection.GetById(undoItems.First().ScrTextId);
            // One undo call per revision, taking the highest local revision number first, so later
            // revisions are undone before earlier ones.
            var revisionGroups = undoItems.GroupBy(u => u.Revision)
                .OrderByDescending(g => g.Key.LocalRevisionNumber)
                .ToList();
            var versioningManager = VersioningManager.Get(scrText);
            foreach (var revisionGroup in revisionGroups)
            {
                // Distinct values are joined. For example, two files from one revision by one user
                // give one description, one user and one date in the message.
                var description = String.Format(Localizer.Str("Undid changes to {0} by {1} on {2}."),
                    String.Join(", ", revisionGroup.Select(u => u.Description).Distinct()),
                    String.Join(", ", revisionGroup.Select(u => u.Revision.User).Distinct()),
                    String.Join(", ", revisionGroup.Select(u => u.Revision.CommitTimeStamp.LocalDateTime.ToShortDateString()).Distinct()));

                // If any undo fails, the form closes at once: the remaining groups are skipped and
                // no send/receive prompt is raised.
                if (!versioningManager.UndoChange(revisionGroup.Key, revisionGroup.Select(u => u.File).ToArray(), description))
                {
                    // Something really unexpected has happened.
                    Close();
                    return;
                }
            }

            // Marks the session so that Close offers a send/receive, then rebuilds the display
            // from the already loaded revisions.
            needSendReceive = true;
            Redisplay();
        }

        /// <summary>
        /// After an undo, shared projects are passed to the send/receive prompt once the form has
        /// closed; unshared projects and sessions without an undo simply close.
        /// </summary>
        private void uiClose_Click(object sender, EventArgs e)
        {
            if (needSendReceive)
            {
                if (projects.Any(p => p.ScrText.IsProjectShared))
                {
                    Close();
                    SendReceiveProjectsForm.CoaxUserToDoASendReceive(projects.Where(p => p.ScrText.IsProjectShared).Select(p => p.ScrText));
                    return;
                }
            }
            Close();
        }

        /// <summary>
        /// Wired to the picker's CloseUp event, so the list is refiltered when the calendar
        /// drop-down closes rather than on every value change.
        /// </summary>
        private void uiChangesSinceDate_ValueChanged(object sender, EventArgs e)
        {
            if (!_setupComplete)
                return;
            SetFormTitle();
            Redisplay();
        }

        #region Members
        /// <summary>
        /// Kept in the order the projects were added; projects[0] supplies the window title.
        /// </summary>
        readonly List<ChangeListProject> projects = new List<ChangeListProject>();
        private readonly bool forSendReceiveSummary;
        /// <summary>
        /// Set only by a completed uiUndoSelected_Click run.
        /// </summary>
        private bool needSendReceive;
        /// <summary>
        /// False until the public constructor finishes.
        /// </summary>
        private bool _setupComplete;

        /// <summary>
        /// Builds one &lt;section&gt; per loaded project, holding a header, an optional
        /// send/receive summary, a conflict table and one table per user. The section class is
        /// "collapse" when all items are expanded, so the button offers the opposite action.
        /// foundUndoableChange reports whether any filtered revision in any project changed a book
        /// file.
        /// </summary>
        private string CreateHtml(out bool foundUndoableChange)
        {
            var html = new System.Text.StringBuilder();
            foundUndoableChange = false;
            foreach (var project in projects.Where(p => p.AllRevisions != null))
            {
                // Prefers the ScrText carried by the send/receive result over the one stored at
                // AddProject.
                var scrText = project.SendReceiveResult?.Project.ScrText ?? project.ScrText;
                if (scrText is null)
                    continue;

                html.AppendFormat("<section id='{0}' class='{1}'>", scrText.Guid,
                    (project.CollapsibleItemsHelper != null) && project.CollapsibleItemsHelper.AllItemsExpanded ? "collapse" : "expand");
                html.Append("<header>");
                html.Append("<h1>").Append(WebUtility.HtmlEncode(scrText.Name)).Append("</h1>");
                html.Append("<span>").Append(WebUtility.HtmlEncode(project.ScrText?.FullName)).Append("</span>");
                if (project.CollapsibleItemsHelper != null)
                    RevisionHtmlHelper.AppendExpandCollapseButton(html, scrText, true);
                html.Append("</header>");

                if (forSendReceiveSummary)
                    AppendSendReceiveSummary(html, project);

                if (project.ScrText != null)
                {
                    HgRevisionCollection filteredRevisions;
                    if (forSendReceiveSummary)
                    {
                        // Ids from both the received and the sent arrays are merged into one set
                        // for lookup, and only revisions with those ids are shown.
                        var revisionIds = new HashSet<string>(project.SendReceiveResult.RevisionsReceived.Concat(
                            project.SendReceiveResult.RevisionsSent));
                        filteredRevisions = project.AllRevisions.FilterRevisions(rev => revisionIds.Contains(rev.Id));
                    }
                    else
                    {
                        // Inclusive bound: a revision committed exactly at the picker's time is
                        // kept.
                        filteredRevisions = project.AllRevisions.FilterRevisions(
                            rev => rev.CommitTimeStamp.LocalDateTime >= uiChangesSinceDate.Value);
                    }

                    AppendConflictSummary(html, project, filteredRevisions);

                    // Uses | so that once any project has a book change, the flag stays true for
                    // the rest of the loop.
                    foundUndoableChange = foundUndoableChange |
                        filteredRevisions.Any(rev => filteredRevisions.GetSummaryFor(rev).HasChange(ProjectFileType.Book));

                    // Users appear in the order in which their first revision appears, and each
                    // group is rendered expanded or collapsed according to its helper key.
                    foreach (var userRevisions in GetRevisionsByUser(filteredRevisions))
                    {
                        var user = userRevisions.Key;
                        var revisionsForUser = userRevisions.Value;

                        if (project.CollapsibleItemsHelper.IsExpanded(user))
                            AppendExpandedUserChanges(html, project, revisionsForUser);
                        else
                            AppendCollapsedUserChanges(html, project, revisionsForUser);
                    }
                }
                html.Append("</section>");
            }
            return html.ToString();
        }

        /// <summary>
        /// Writes one paragraph for a failed result (upgrade needed, version upgraded, or generic
        /// failure, plus any failure message), one for an initial full send or receive, or
        /// otherwise two paragraphs covering what was sent and what was received.
        /// </summary>
        private static void AppendSendReceiveSummary(System.Text.StringBuilder html, ChangeListProject project)
        {
            html.Append("<div class='changes'>");
            html.Append("<p>");
            if (project.SendReceiveResult.Result != SendReceiveResultEnum.Success)
            {
                if (project.SendReceiveResult.Result == SendReceiveResultEnum.RequiresAdmin)
                    html.Append(Localizer.Str("Send/Receive was unable to upgrade this project. An administrator must upgrade it."));
                else if (project.SendReceiveResult.Result == SendReceiveResultEnum.Upgraded)
                    html.Append(Localizer.Str("Send/Receive caused the project version to be upgraded. You will need to upgrade Paratext."));
                else
                    html.Append(Localizer.Str("Send/Receive failed for this project."));

                if (project.SendReceiveResult.FailureMessage != null)
                    html.Append("</p><p>" + WebUtility.HtmlEncode(project.SendReceiveResult.FailureMessage));
            }
            else if (project.SendReceiveResult.InitialSend)
            {
                html.Append(Localizer.Str("Paratext sent the entire project."));
            }
            else if (project.SendReceiveResult.InitialReceive)
            {
                html.Append(Localizer.Str("Paratext received the entire project."));
            }
            else
            {
                // A sent revision counts only if it has exactly one parent, so revisions with any
                // other number of parents do not report your changes as sent.
                var sentFromThisDevice =
                    project.AllRevisions.Any(rev => project.SendReceiveResult.RevisionsSent != null
                                                    && project.SendReceiveResult.RevisionsSent.Contains(rev.Id)
                                                    && rev.ParentRevNumbers.Count == 1);
                if (sentFromThisDevice)
                    html.Append(Localizer.Str("Paratext sent changes that you have made."));
                else
                    html.Append(Localizer.Str("You have made no changes (since the last time Paratext sent changes)."));

                html.Append("</p><p>");
                // Any non-empty received array reports changes from others.
                if (project.SendReceiveResult.RevisionsReceived != null && project.SendReceiveResult.RevisionsReceived.Length > 0)
                    html.Append(Localizer.Str("Paratext received changes that others have made."));
                else
                    html.Append(Localizer.Str("Others have made no changes (since the last time Paratext received changes)."));
            }
            html.Append("</p>");
            html.Append("</div>");
        }

        private static void AppendConflictSummary(System.Text.StringBuilder html, ChangeListProject project,
            IEnumerable<HgRevision> filteredRevisions)
        {
            // Only book-file and additions merge messages produce conflict rows; if there are
            // none, the table is omitted entirely.
            var revisionsWithMergeConflicts = filteredRevisions.Where(rev =>
                rev.Summary.MergeMessages.Any(mm => (mm is BookFileMergeMessage) || (mm is StudyBibleAdditionsMergeMessage)))
                .ToList();
            if (revisionsWithMergeConflicts.Count == 0)
                return;

            var scrTextId = project.ScrText.Guid;
            html.Append("<table class='conflicts'>");
            html.Append("<thead><tr><th scope='col'>");
            html.Append("<span class='date'>").Append(Localizer.Str("Date")).Append("</span>");
            html.Append("<span class='conflicts'>").Append(Localizer.Str("Merge conflicts")).Append("</span>");
            html.AppendFormat("<a href='conflicts:{0}'>", scrTextId).Append(Localizer.Str("Open unresolved conflict notes list window")).Append("</a>");
            html.Append("</th></tr></thead>");
            html.Append("<tbody>");
            foreach (var rev in revisionsWithMergeConflicts)
            {
                // Book messages contribute their ConflictCount and each additions message counts
                // as one. For example, book messages with 3 and 2 conflicts plus one additions
                // message show 6.
                var noteConflicts = rev.Summary.MergeMessages.OfType<BookFileMergeMessage>()
                    .Sum(mm => mm.ConflictCount);
                noteConflicts += rev.Summary.MergeMessages.OfType<StudyBibleAdditionsMergeMessage>().Count();
                html.Append("<tr><td>");
                // The "o" round-trip format starts with yyyy-MM-dd, so taking 10 characters keeps
                // just the local date.
                html.Append("<time>").Append(rev.CommitTimeStamp.ToLocalTime().ToString("o").Substring(0, 10)).Append("</time>");
                html.Append("<span class='conflicts'>").AppendFormat(Localizer.Str("{0} conflicts"), noteConflicts).Append("</span>");
                html.Append("</td></tr>");
            }
            html.Append("</tbody>");
            html.Append("</table>");
        }

        /// <summary>
        /// Writes one row per revision for a single user, using HtmlHelper's item HTML. The caption
        /// button's ":" + UserEscaped suffix becomes parts[1] of the toggle command. The Undo
        /// header is added only for administrators.
        /// </summary>
        private static void AppendExpandedUserChanges(System.Text.StringBuilder html, ChangeListProject project,
            List<HgRevision> revisionsForUser)
        {
            html.Append("<table class='changes undoable' aria-expanded='true'>");
            html.Append("<caption><div>");
            html.Append("<cite>").Append(WebUtility.HtmlEncode(revisionsForUser[0].User)).Append("</cite>");
            RevisionHtmlHelper.AppendExpandCollapseButton(html, project.ScrText, false, ":" + revisionsForUser[0].UserEscaped);
            html.Append("</div></caption>");
            html.Append("<thead class='non-writing-mode'><tr class='headerrow'><th scope='col'>");
            html.Append("<span class='date' lang='en'>").Append(Localizer.Str("Date")).Append("</span>");
            html.Append("<span class='changes' lang='en'>").Append(Localizer.Str("Changes")).Append("</span>");
            html.AppendFormat("<span class='verses' lang='en' title=\"{0}\">", Localizer.Str("Number of changed verses in book")).Append(
                Localizer.Str("Verses")).Append("</span>");
            if (project.IsAdministrator)
                html.Append("<span class='undo' lang='en'>").Append(Localizer.Str("Undo")).Append("</span>");
            html.Append("</th></tr></thead>");
            html.Append("<tbody>");
            foreach (var rev in revisionsForUser)
            {
                html.Append("<tr>");
                html.Append(project.HtmlHelper?.GetItemHtml(rev, true, false));
                html.Append("</tr>");
            }
            html.Append("</tbody>");
            html.Append("</table>");
        }

        /// <summary>
        /// Summarises a user's revisions as one row. The synthetic revision takes its description,
        /// time and user from the first revision and gets a fresh "collapsed-" id, so it never
        /// matches a real revision id. Its Filenames become the "|"-joined union of affected files
        /// across all of the user's revisions.
        /// </summary>
        private static void AppendCollapsedUserChanges(System.Text.StringBuilder html, ChangeListProject project,
            List<HgRevision> revisionsForUser)
        {
            // build a (fake) combined summary revision
            var aggregateRevision = new HgRevision();
            aggregateRevision.Id = "collapsed-" + Guid.NewGuid();
            aggregateRevision.Description = revisionsForUser[0].Description;
            aggregateRevision.CommitTimeStampString = revisionsForUser[0].CommitTimeStampString;
            aggregateRevision.UserEscaped = revisionsForUser[0].UserEscaped;
            aggregateRevision.Filenames = revisionsForUser[0].Filenames;
            var modifiedBooks = new HashSet<string>(revisionsForUser.SelectMany(rev => rev.AffectedFileNames));
            aggregateRevision.Filenames = string.Join("|", modifiedBooks);

            // The span runs from the first revision's time to the last one's; if their calendar
            // dates differ, the caption shows both dates joined by "to", each with an hour and
            // offset tooltip.
            var from = aggregateRevision.CommitTimeStamp;
            var to = revisionsForUser[revisionsForUser.Count - 1].CommitTimeStamp;
            var isDateRange = from.Date != to.Date;
            html.Append("<table class='changes' aria-expanded='false'>");
            html.AppendFormat("<caption{0}><div>", isDateRange ? " class=dateRange" : "");
            if (isDateRange)
            {
                html.AppendFormat("<time><span title=\"{0}\">{1}</span><br>to<br><span title=\"{2}\">{3}</span></time>",
                    DateTimeUtils.GetHourMinAndOffset(from), from.ToString("o").Substring(0, 10),
                    DateTimeUtils.GetHourMinAndOffset(to), to.ToString("o").Substring(0, 10));
            }
            else
            {
                html.AppendFormat("<time title=\"{0}\">{1}</time>",
                    DateTimeUtils.GetHourMinAndOffset(from), from.ToString("o").Substring(0, 10));
            }
            AppendProgramVersion(html, revisionsForUser[0]);
            html.Append("<cite>").Append(WebUtility.HtmlEncode(aggregateRevision.User)).Append("</cite>");

            RevisionHtmlHelper.AppendExpandCollapseButton(html, project.ScrText, false,
                ":" + aggregateRevision.UserEscaped);
            bool _;
            // The out flag is not needed here. An empty summary is replaced by a list holding a
            // non-breaking space, so the caption keeps its layout.
            var summaryHtml = project.HtmlHelper?.GetSummaryHtml(aggregateRevision, false, false, out _);
            html.Append(!string.IsNullOrEmpty(summaryHtml) ? summaryHtml : "<ol><li>&#160;</li></ol>");
            html.Append("</div></caption>");
            html.Append("</table>");
        }

        /// <summary>
        /// Shows the version recorded in the given revision, marking the part that a newer release
        /// would change. Nothing is written when no version was recorded.
        /// </summary>
        private static void AppendProgramVersion(System.Text.StringBuilder html, HgRevision latestRevisionByUser)
        {
            var version = latestRevisionByUser.Summary.ApplicationVersion;
            if (String.IsNullOrEmpty(version))
                return;

            var updateVersion = "";
            var baseVersion = "";
            var segmentOfDifference = VersionSegment.None;
            // The callback may run several times, and each matching update overwrites the values
            // recorded so far, so the last match wins. Matches are alpha→alpha, beta→alpha,
            // beta→beta at Minor or larger segments, and release→alpha.
            UpdateStatusForm.CheckForVersionUpdates(version, delegate(UpdateInfo.Update update,
                VersionSegment segment,
                ReleaseType type,
                ReleaseType updateType)
            {
                if ((type == ReleaseType.Alpha && updateType == ReleaseType.Alpha)
                    || (type == ReleaseType.Beta && updateType == ReleaseType.Alpha)
                    || (type == ReleaseType.Beta && updateType == ReleaseType.Beta && segment >= VersionSegment.Minor)
                    || (type == ReleaseType.Release && updateType == ReleaseType.Alpha))
                {
                    segmentOfDifference = segment;
                    baseVersion = update.AppliesToMin;
                    updateVersion = update.Version;
                }
            });

            // With no matching update, the version is shown plainly with a generic tooltip.
            if (segmentOfDifference == VersionSegment.None)
            {
                html.AppendFormat("<div class='semver' title=\"{0}\"><span>",
                    Localizer.Str("Paratext version"));
                html.Append(WebUtility.HtmlEncode(version));
                html.Append("</span></div>");
                return;
            }

            var tooltip = String.Empty;
            // An installation-package line is added only when the differing segment orders before
            // Revision; a Revision-only difference is styled "update" and any other is styled
            // "upgrade".
            if (segmentOfDifference < VersionSegment.Revision)
                tooltip += String.Format(Localizer.Str("Newer Installation Package: {0}."), baseVersion) + "\n";

            tooltip += String.Format(Localizer.Str("Newer Automatic Update: {0}."), updateVersion);

            string firstPart;
            string secondPart;
            // Splits the recorded version into the shared leading part and the differing tail, and
            // the tail is rendered in bold.
            UpdateInfo.FindVersionDifferenceParts(version, updateVersion, out firstPart, out secondPart);
            html.AppendFormat("<div class='semver' title=\"{0}\"><span>{1}</span><strong class='{2}'>{3}</strong></div>",
                WebUtility.HtmlEncode(tooltip), WebUtility.HtmlEncode(firstPart),
                segmentOfDifference == VersionSegment.Revision ? "update" : "upgrade", WebUtility.HtmlEncode(secondPart));
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Loads any unloaded projects under a cancellable progress dialog, then replaces the body
        /// HTML and keeps the scroll position. Cancelling raises ProgressCancelledException, which
        /// is swallowed, leaving the previous display untouched. The IsDisposed checks stop work if
        /// the form was closed while progress was running.
        /// </summary>
        private void Redisplay()
        {
            try
            {
                if (projects.Any(proj => proj.AllRevisions == null))
                {
                    ProgressUtils.Execute(Localizer.Str("Loading versions..."), CancelModes.CancelImmediate,
                        delegate
                            {
                                foreach (var project in projects)
                                    project.LoadRevisions(editorAdaptor);
                            });
                }
                if (IsDisposed)
                    return;

                // Captures the scroll position before the body is replaced, so Restore can return
                // to it afterwards.
                var scrollPositionRestorer = new ScrollPositionRestorer(editorAdaptor);

                if (IsDisposed)
                    return;

                var html = CreateHtml(out bool foundUndoableChange);
                editorAdaptor.Perform(() => editorAdaptor.HtmlDocument2.GetBody().innerHTML = html);

                scrollPositionRestorer.Restore();

                // Undo is possible only when some project's user is an administrator and at least
                // one shown revision changed a book.
                uiUndoSelected.Enabled = projects.Any(proj => proj.IsAdministrator) && foundUndoableChange;
            }
            catch (ProgressCancelledException)
            {
            }
        }

        /// <summary>
        /// The title names the first project in date mode and falls back to a generic title while
        /// no project has been added.
        /// </summary>
        private void SetFormTitle()
        {
            if (forSendReceiveSummary)
                Text = Localizer.Str("Changes Sent and Received");
            else if (projects.Count > 0)
                Text = string.Format(Localizer.Str("Recent Changes: {0}"), projects[0].ScrText.Name);
            else
                Text = string.Format(Localizer.Str("Recent Changes"));
        }

        /// <summary>
        /// Drops revisions that do not have exactly one parent, then groups the rest by escaped
        /// user name, keeping first-appearance order and the input order within each group. For
        /// example, A(u1), B(u2), C(u1) gives [(u1,[A,C]), (u2,[B])].
        /// </summary>
        private static List<KeyValuePair<string, List<HgRevision>>> GetRevisionsByUser(IEnumerable<HgRevision> revisions)
        {
            var revisionsByUser = new List<KeyValuePair<string, List<HgRevision>>>();
            var filteredRevisions = revisions.Where(rev => rev.ParentRevNumbers.Count == 1); // filter out merges and branches
            foreach (var rev in filteredRevisions)
            {
                string userName = rev.UserEscaped;
                int index = revisionsByUser.FindIndex(rby => rby.Key == userName);
                List<HgRevision> list;
                if (index >= 0)
                {
                    list = revisionsByUser[index].Value;
                }
                else
                {
                    list = new List<HgRevision>();
                    revisionsByUser.Add(new KeyValuePair<string, List<HgRevision>>(userName, list));
                }
                list.Add(rev);
            }
            return revisionsByUser;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the designer components and every project that built an HtmlHelper.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                foreach (var project in projects.Where(p => p.HtmlHelper != null))
                    project.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        private TableLayoutPanel tableLayoutPanel1;
		private Button    uiUndoSelected;
		private Button    uiClose;
		private Label     uiLabelChangeSince;
		private DateTimePicker uiChangesSinceDate;

		private IContainer    components;
		/// <summary>
		/// All rendering, link navigation and reading of undo checkboxes go through this control.
		/// </summary>
		private HtmlEditorAdaptorWithoutWsPreWrap editorAdaptor;
		/// <summary>Initialize component</summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeListForm));
		    this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		    this.uiUndoSelected = new System.Windows.Forms.Button();
		    this.uiClose = new System.Windows.Forms.Button();
		    this.uiLabelChangeSince = new System.Windows.Forms.Label();
		    this.uiChangesSinceDate = new System.Windows.Forms.DateTimePicker();
		    this.editorAdaptor = new HtmlEditorAdaptorWithoutWsPreWrap();
		    this.theme = new Paratext.Base.Themes.ThemeExtender();
		    this.tableLayoutPanel1.SuspendLayout();
		    ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
		    this.SuspendLayout();
			//
			// tableLayoutPanel1
			//
			this.tableLayoutPanel1.ColumnCount = 4;
		    this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		    this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		    this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		    this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
		    this.tableLayoutPanel1.Controls.Add(this.uiUndoSelected, 0, 1);
		    this.tableLayoutPanel1.Controls.Add(this.uiClose, 3, 1);
		    this.tableLayoutPanel1.Controls.Add(this.uiLabelChangeSince, 1, 1);
		    this.tableLayoutPanel1.Controls.Add(this.uiChangesSinceDate, 2, 1);
		    this.tableLayoutPanel1.Controls.Add(this.editorAdaptor, 0, 0);
		    this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
		    this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		    this.tableLayoutPanel1.RowCount = 2;
		    this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		    this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
		    this.tableLayoutPanel1.Size = new System.Drawing.Size(616, 469);
		    this.tableLayoutPanel1.TabIndex = 2;
		    this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			//
			// uiUndoSelected
			//
			this.uiUndoSelected.AutoSize = true;
		    this.uiUndoSelected.Location = new System.Drawing.Point(3, 439);
		    this.uiUndoSelected.Name = "uiUndoSelected";
		    this.uiUndoSelected.Size = new System.Drawing.Size(144, 27);
		    this.uiUndoSelected.TabIndex = 2;
		    this.uiUndoSelected.Text = "Undo Selected Changes";
		    this.theme.SetThemeForeColor(this.uiUndoSelected, "text_normal");
		    this.uiUndoSelected.UseVisualStyleBackColor = false;
		    this.uiUndoSelected.Click += new System.EventHandler(this.uiUndoSelected_Click);
			//
			// uiClose
			//
			this.uiClose.AutoSize = true;
		    this.uiClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		    this.uiClose.Location = new System.Drawing.Point(522, 439);
		    this.uiClose.Name = "uiClose";
		    this.uiClose.Size = new System.Drawing.Size(91, 27);
		    this.uiClose.TabIndex = 1;
		    this.uiClose.Text = "Close";
		    this.theme.SetThemeForeColor(this.uiClose, "text_normal");
		    this.uiClose.UseVisualStyleBackColor = false;
		    this.uiClose.Click += new System.EventHandler(this.uiClose_Click);
			//
			// uiLabelChangeSince
			//
			this.uiLabelChangeSince.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
		    this.uiLabelChangeSince.AutoSize = true;
		    this.uiLabelChangeSince.Location = new System.Drawing.Point(153, 446);
		    this.uiLabelChangeSince.Margin = new System.Windows.Forms.Padding(3);
		    this.uiLabelChangeSince.Name = "uiLabelChangeSince";
		    this.uiLabelChangeSince.Size = new System.Drawing.Size(158, 13);
		    this.uiLabelChangeSince.TabIndex = 3;
		    this.uiLabelChangeSince.Text = "Changes Since:";
		    this.uiLabelChangeSince.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		    this.theme.SetThemeForeColor(this.uiLabelChangeSince, "text_normal");
			//
			// uiChangesSinceDate
			//
			this.uiChangesSinceDate.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
		    this.uiChangesSinceDate.CustomFormat = "";
		    this.uiChangesSinceDate.Location = new System.Drawing.Point(317, 443);
		    this.uiChangesSinceDate.Margin = new System.Windows.Forms.Padding(3, 5, 15, 3);
		    this.uiChangesSinceDate.Name = "uiChangesSinceDate";
		    this.uiChangesSinceDate.Size = new System.Drawing.Size(187, 20);
		    this.uiChangesSinceDate.TabIndex = 4;
		    this.uiChangesSinceDate.CloseUp += new System.EventHandler(this.uiChangesSinceDate_ValueChanged);
			//
			// editorAdaptor
			//
			this.editorAdaptor.AcceptsReturn = true;
		    this.editorAdaptor.AcceptsTab = false;
		    this.editorAdaptor.AlwaysCancelDefaultNavigation = false;
		    this.editorAdaptor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		    this.editorAdaptor.BackColor = System.Drawing.Color.White;
		    this.editorAdaptor.ChangeCookie = ((uint)(0));
		    this.tableLayoutPanel1.SetColumnSpan(this.editorAdaptor, 4);
		    this.editorAdaptor.CurrentElement = null;
		    this.editorAdaptor.DefaultPreamble = quavitra.EncodingType.Windows1252;
		    this.editorAdaptor.DocumentEncoding = quavitra.EncodingType.Utf8;
		    this.editorAdaptor.IsActivationEnabled = true;
		    this.editorAdaptor.IsActiveContentEnabled = true;
		    this.editorAdaptor.IsAutoCompleteEnabled = false;
		    this.editorAdaptor.IsContextMenuEnabled = true;
		    this.editorAdaptor.IsDesignMode = false;
		    this.editorAdaptor.IsDivOnEnter = false;
		    this.editorAdaptor.IsScrollBarShown = true;
		    this.editorAdaptor.Location = new System.Drawing.Point(3, 3);
		    this.editorAdaptor.MultiLineTextWraps = false;
		    this.editorAdaptor.Name = "editorAdaptor";
		    this.editorAdaptor.NeedsActivation = false;
		    this.editorAdaptor.OpenLinksInNewWindow = false;
		    this.editorAdaptor.OptionKeyPath = null;
		    this.editorAdaptor.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
		    this.editorAdaptor.SelectionBackColor = System.Drawing.Color.Empty;
		    this.editorAdaptor.SelectionBullets = false;
		    this.editorAdaptor.SelectionFont = null;
		    this.editorAdaptor.SelectionForeColor = System.Drawing.Color.Empty;
		    this.editorAdaptor.SelectionNumbering = false;
		    this.editorAdaptor.Size = new System.Drawing.Size(610, 430);
		    this.editorAdaptor.TabIndex = 5;
		    this.editorAdaptor.WhiteSpacePreWrap = false;
		    this.editorAdaptor.Zoom = 1;
			//
			// ChangeListForm
			//
			this.AcceptButton = this.uiClose;
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.CancelButton = this.uiClose;
		    this.ClientSize = new System.Drawing.Size(616, 469);
		    this.Controls.Add(this.tableLayoutPanel1);
		    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		    this.MinimumSize = new System.Drawing.Size(602, 100);
		    this.Name = "ChangeListForm";
		    this.Text = "Recent Changes";
		    this.Shown += new System.EventHandler(this.ChangeListForm_Shown);
		    this.tableLayoutPanel1.ResumeLayout(false);
		    this.tableLayoutPanel1.PerformLayout();
		    ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
		    this.ResumeLayout(false);
		}
		#endregion

		#region INonModalWindow Members
		/// <summary>
		/// Explicit interface members forward to the Form methods of the same name.
		/// </summary>
		void INonModalWindow.BringToFront()
		{
			BringToFront();
		}

		void INonModalWindow.Activate()
		{
			Activate();
		}
		#endregion

        /// <summary>
        /// Applies the theme foreground colours that InitializeComponent assigns to the layout and
        /// its controls.
        /// </summary>
        private ThemeExtender theme;
    }
}
