/*
 * Lets a user pick a verse and a number of revisions, then scans the project's Mercurial history
 * of StudyBibleAdditions.xml on a background thread, newest first. Each revision's additions are
 * deserialized, kept in a static cache keyed by revision, and filtered to the chosen verse. They
 * are then diffed against the parent revision or revisions, and each difference is appended to the
 * page as HTML with a button. Each button's id encodes an action, a revision and a Guid. The
 * HtmlEvent handler reads that id back to restore an old addition, or to mark a current one
 * deleted, committing before and after the save. Status and log updates are marshalled to the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Adaptor;
using quavitra;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.StudyBibleTools
{
    /// <inheritdoc />
    /// <summary>
    /// Form to enable investigation of the history of a verse when History Trails are off
    /// </summary>
    internal class StudyBibleVerseLogForm : Form
    {
        /// <summary>
        /// Static, so every instance of the form shares this lock, just as they share the cache it
        /// guards.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// A cache of previously obtained rev history of Study Bible Additions.
        /// </summary>
        private static WeakMRUCache<string, IEnumerable<UsfmModify>> _revToAdditions = new WeakMRUCache<string, IEnumerable<UsfmModify>>(20);
        private readonly ScrText _studyBibleAdditionsProject;
        private HtmlEditorAdaptor _htmlEditorAdaptor;

        /// <summary>
        /// Set by the search click handler just before the background scan starts, and read by that
        /// scan and by the verse filter.
        /// </summary>
        public VerseRef _verseRef;
        public int _numberOfRevs;

        /// <summary>
        /// The ids verseref, numberofrevs, search, status and logcontainer are looked up by string
        /// elsewhere in this class, so they must stay in step with this markup.
        /// </summary>
        private const string _form =
        @"
<div>
  Verse Ref: <input id='verseref' type='text' name='verseref'><br>
  Number of changes to scan: <input id='numberofrevs' type='text' name='numberofrevs'><br>
  <input id='search' type='button' value='Search'>
</div>
<div id='status'></div>
<hr>
<div id='logcontainer'> </div>";

        /// <summary>
        /// Initializes a new instance of the <see cref="StudyBibleVerseLogForm"/> class.
        /// </summary>
        /// <param name="studyBibleAdditionsProject">The study bible additions project.</param>
        public StudyBibleVerseLogForm(ScrText studyBibleAdditionsProject)
        {
            Text = "Verse Logging for project " + studyBibleAdditionsProject.Name;
            // The cache is static, so this also empties it for any other open instance.
            ClearRevCache();
            _studyBibleAdditionsProject = studyBibleAdditionsProject;
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        public void InitializeComponent()
        {
            WindowState = FormWindowState.Maximized;
            
            _htmlEditorAdaptor = new HtmlEditorAdaptor();
            _htmlEditorAdaptor.Dock = DockStyle.Fill;
            _htmlEditorAdaptor.Visible = true;

            Controls.Add(_htmlEditorAdaptor);
            _htmlEditorAdaptor.LoadDocument(_form);
            _htmlEditorAdaptor.HtmlEvent += (o, args) =>
                {
                    if (args?.Event?.EventType != "mouseup")
                        return;
                    if (string.IsNullOrEmpty(args.Event.SrcElement?.id))
                        return;


                    if (args.Event.SrcElement.IsInput() && args.Event.SrcElement.id == "search")
                    {
                        // Search:  Refresh results
                        var verseRef = ((HTMLInputAdaptor) _htmlEditorAdaptor.DocumentHTML.GetElementByID("verseref")).value;
                        var numberOfRevs = ((HTMLInputAdaptor)_htmlEditorAdaptor.DocumentHTML.GetElementByID("numberofrevs")).value;
                        if (!VerseRef.IsParseable(verseRef))
                        {
                            Alert.Show("Invalid verse ref");
                            return;
                        }

                        if (!int.TryParse(numberOfRevs, out _numberOfRevs))
                        {
                            Alert.Show("Invalid Number of changes - enter a number (eg. 100)");
                            return;
                        }

                        SearchButtonEnabled = false;
                        ClearResults();
                        VerseRef.TryParse(verseRef, out _verseRef);
                        var d = new ThreadStart(ThreadedPopulate);
                        d.BeginInvoke(null, null);
                    }
                    else if (args.Event.SrcElement.id.StartsWith("restore,", StringComparison.Ordinal))
                    {
                        // Undo Action:  restore/undo
                        if (!GetRevAndGuid(args, out var rev, out var guid))
                            return;
                        var additions = GetAdditionsAtRev(_studyBibleAdditionsProject.Directory, rev);
                        var changeToUndo = additions.UsfmModifyList.First(x => x.Guid == guid);
                        var newChange = _studyBibleAdditionsProject.Settings.ScrText.StudyBibleOperations.FindById(guid);
                        if (newChange != null && !newChange.Deleted)
                        {
                            _studyBibleAdditionsProject.Settings.ScrText.StudyBibleOperations.RemoveAddition(newChange);
                            newChange.Deleted = true;
                            _studyBibleAdditionsProject.Settings.ScrText.StudyBibleOperations.AddAddition(newChange);
                        }

                        _studyBibleAdditionsProject.Settings.ScrText.StudyBibleOperations.AddAddition(changeToUndo);
                        VersioningManager.Get(_studyBibleAdditionsProject).Commit(Localizer.Str("Before Undoing Study Bible Addition"), true, false);
                        _studyBibleAdditionsProject.Settings.ScrText.StudyBibleOperations.Save(-1, true);
                        VersioningManager.Get(_studyBibleAdditionsProject).Commit(Localizer.Str("After Undoing Study Bible Addition"), true, false);
                        Alert.Show("Undo/Restore complete");
                    }
                
                    else if (args.Event.SrcElement.id.StartsWith("delete,", StringComparison.Ordinal))
                    {
                        if (!GetRevAndGuid(args, out var rev, out var guid))
                            return;
                        var additionToDelete = _studyBibleAdditionsProject.Settings.ScrText.StudyBibleOperations.FindById(guid);
                        if (additionToDelete == null || additionToDelete.Deleted)
                            Alert.Show($"{guid} was not found - has it already been deleted?");
                        else
                        {
                            _studyBibleAdditionsProject.Settings.ScrText.StudyBibleOperations.RemoveAddition(additionToDelete);
                            additionToDelete.Deleted = true;
                            _studyBibleAdditionsProject.Settings.ScrText.StudyBibleOperations.AddAddition(additionToDelete);
                            VersioningManager.Get(_studyBibleAdditionsProject).Commit(Localizer.Str("Before Deleting Study Bible Addition"), true, false);
                            _studyBibleAdditionsProject.Settings.ScrText.StudyBibleOperations.Save(-1, true);
                            VersioningManager.Get(_studyBibleAdditionsProject).Commit(Localizer.Str("After Deleting Study Bible Addition"), true, false);
                            Alert.Show("Delete complete");
                        }
                    }
                };
        }

        private void ClearResults()
        {
            _htmlEditorAdaptor.DocumentHTML.GetElementByID("logcontainer").innerHTML = "";
        }

        private IHTMLElement GetSearchButton()
        {
            return _htmlEditorAdaptor.DocumentHTML.GetElementByID("search");
        }

        /// <summary>
        /// Expects ids shaped "action,rev,guid", as built in CompareAdditions. Any other number of
        /// comma parts is reported and rejected, while a malformed third part makes Guid.Parse
        /// throw.
        /// </summary>
        private static bool GetRevAndGuid(HtmlEventArgs args, out string rev, out Guid guid)
        {
            var id = args.Event.SrcElement.id;
            var parts = id.Split(',');
            guid = default(Guid);
            rev = null;
            if (parts.Length != 3)
            {
                Alert.Show("Invalid arg: " + args.Event.SrcElement.id);
                return false;
            }

            rev = parts[1];
            guid = Guid.Parse(parts[2]);
            return true;
        }

        /// <summary>
        /// Maps onto the HTML disabled attribute. It touches the document, so background code sets
        /// it through InvokeOnUIThread.
        /// </summary>
        private bool SearchButtonEnabled
        {
            get { return !GetSearchButton().HasAttribute("disabled"); }
            set
            {
                if (value)
                    GetSearchButton().RemoveAttribute("disabled", 0);
                else
                    GetSearchButton().SetAttribute("disabled", "", 0);
            }
        }

        /// <summary>
        /// Started through ThreadStart.BeginInvoke, so it runs off the UI thread.
        /// </summary>
        public void ThreadedPopulate()
        {
            try
            {
                DisplayHistoryForVerse(_verseRef, _numberOfRevs);
            }
            catch (Exception e)
            {
                // Nothing waits for this thread, so a failed search is reported here and can be run again.
                ProgressUtils.InvokeOnUIThread(() => { Alert.Show(e.Message); SearchButtonEnabled = true; });
            }
        }

        public void DisplayHistoryForVerse(VerseRef verseRef, int numberOfRevs)
        {
            var revs = Hg.Default.GetLog(_studyBibleAdditionsProject.Directory, null, null);
            // Only revisions that touched the old single additions file are scanned, newest first (GetLog gives
            // the oldest first).
            revs = revs.Where(x => x.AffectedFileNames.Contains("StudyBibleAdditions.xml")).Reverse().ToList();
            UpdateStatus(string.Format("Changes: {0} of {1}", 0, revs.Count));
            var count = 0;
            // The scan covers at most numberOfRevs entries, the newest ones. For example, 100
            // requested out of 40 matching revisions scans 40.
            for (var i = 0; i < Math.Min(numberOfRevs, revs.Count); i++)
            {
                count++;
                // Materialized once, because it is enumerated repeatedly by Contains and Any in
                // CompareAdditions.
                var newAdditions = GetAdditionsForRevInVerse(_studyBibleAdditionsProject.Directory, revs[i].Id).ToArray();
                // The first revision has no parent: all it holds was added by it.
                bool hasParent = revs[i].ParentRevNumbers.Count > 0;
                // With no parent this is empty, so CompareAdditions skips its removal loop and
                // never dereferences the null parentRev passed below.
                var parent1Additions = hasParent ? GetAdditionsForRevInVerse(_studyBibleAdditionsProject.Directory, revs[i].ParentRevNumbers[0].ToString()) : new UsfmModify[0];
                IEnumerable<UsfmModify> parent2Additions = null;
                if (revs[i].ParentRevNumbers.Count > 1)
                    parent2Additions = GetAdditionsForRevInVerse(_studyBibleAdditionsProject.Directory, revs[i].ParentRevNumbers[1].ToString());

                // A merge is compared against each parent in turn and labelled MERGE instead of a
                // user. A change that one side lacks is therefore logged once for that parent.
                if (parent2Additions == null)
                {
                    // GetLog with the same start and end yields just that revision. Its Id is
                    // needed for the restore button ids.
                    var parentRev = !hasParent ? null : Hg.Default.GetLog(_studyBibleAdditionsProject.Directory, revs[i].ParentRevNumbers[0].ToString(), revs[i].ParentRevNumbers[0].ToString()).First();
                    CompareAdditions(revs[i], newAdditions, parentRev, parent1Additions, false);
                }
                else
                {
                    var parent1Rev = Hg.Default.GetLog(_studyBibleAdditionsProject.Directory, revs[i].ParentRevNumbers[0].ToString(), revs[i].ParentRevNumbers[0].ToString()).First();
                    CompareAdditions(revs[i], newAdditions, parent1Rev, parent1Additions, true);
                    var parent2Rev = Hg.Default.GetLog(_studyBibleAdditionsProject.Directory, revs[i].ParentRevNumbers[1].ToString(), revs[i].ParentRevNumbers[1].ToString()).First();
                    CompareAdditions(revs[i], newAdditions, parent2Rev, parent2Additions, true);
                }

                UpdateStatus(string.Format("Changes: {0} of {1}", count, revs.Count));
            }
            UpdateStatus(string.Format("Changes: {0} of {1}. DONE.", count, revs.Count));
            ProgressUtils.InvokeOnUIThread(() => { SearchButtonEnabled = true; });
        }

        /// <summary>
        /// Removal entries carry the old revision's id, so that Restore can reload the addition as
        /// it stood there. Added entries carry the new revision's id, while the delete handler
        /// itself looks the addition up by Guid in the current project.
        /// </summary>
        private void CompareAdditions(HgRevision newRev, IEnumerable<UsfmModify> newAdditions, HgRevision oldRev, IEnumerable<UsfmModify> oldAdditions, bool isMerge)
        {
            string usfmContent;

            // Check for removed things
            foreach (UsfmModify addition in oldAdditions)
            {
                // Equality here is UsfmModify's own, so an item can be unequal yet share a Guid.
                // That case is treated as a change, not a removal.
                if (!newAdditions.Contains(addition))
                {
                    if (newAdditions.Any(x => x.Guid == addition.Guid))
                    {
                        // Changed
                        usfmContent = newAdditions.First(x => x.Guid == addition.Guid).UsfmContent;
                        // When only something other than UsfmContent differs, no entry is logged.
                        if (usfmContent != addition.UsfmContent)
                            AddLogEntry(string.Format("{0} : {1} : {2} Modified: <div>{3}  <-- FROM <br>{4}  <-- TO </div> - <div><button id='{5}'>Undo</button></div><hr>",
                                newRev.LocalRevisionNumber
                                , System.Net.WebUtility.HtmlEncode(newRev.Id)
                                , isMerge ? "MERGE" : System.Net.WebUtility.HtmlEncode(newRev.User)
                                , System.Net.WebUtility.HtmlEncode(addition.UsfmContent)
                                , System.Net.WebUtility.HtmlEncode(usfmContent)
                                , System.Net.WebUtility.HtmlEncode("restore," + oldRev.Id + "," + addition.Guid.ToString())));
                    }
                    else
                    {
                        // Deleted
                        AddLogEntry(string.Format("{0} : {1} Removed: {2} - <div> <button id='{3}'>Restore</button></div><hr>"
                            , newRev.LocalRevisionNumber
                            , isMerge ? "MERGE" : System.Net.WebUtility.HtmlEncode(newRev.User)
                            , System.Net.WebUtility.HtmlEncode(addition.UsfmContent)
                            , System.Net.WebUtility.HtmlEncode("restore," + oldRev.Id + "," + addition.Guid.ToString())));
                    }
                }
            }

            // Check for added things
            foreach (UsfmModify addition in newAdditions)
            {
                // Counts as added only when no old item is equal to it and none shares its Guid. A
                // same-Guid edit is therefore reported once, by the loop above.
                if (!oldAdditions.Contains(addition) && !oldAdditions.Any(x => x.Guid == addition.Guid))
                    // Added
                    AddLogEntry(string.Format("{0} : {1} Added: {2} - <div><button id='{3}'>Delete</button></div><hr>"
                        , newRev.LocalRevisionNumber
                        , isMerge ? "MERGE" : System.Net.WebUtility.HtmlEncode(newRev.User)
                        , System.Net.WebUtility.HtmlEncode(addition.UsfmContent)
                        , System.Net.WebUtility.HtmlEncode("delete," + newRev.Id + "," + addition.Guid.ToString())));
            }
        }

        public static void ClearRevCache()
        {
            lock (_lock)
            {
                _revToAdditions.Clear();
            }
        }

        /// <summary>
        /// Reads the whole additions file as it was at rev, bypassing the cache. A null result,
        /// meaning that revision has no such file, becomes an exception, which ThreadedPopulate
        /// reports during a search.
        /// </summary>
        public static StudyBibleAdditions GetAdditionsAtRev(string repodir, string rev)
        {
            var xml = Hg.Default.GetFileRevision(repodir, rev, "StudyBibleAdditions.xml");
            if (xml == null)
                throw new Exception("Invalid rev");
            using (var ms = new MemoryStream(xml))
            {
                return Memento.Deserialize<StudyBibleAdditions>(ms);
            }
        }

        /// <summary>
        /// Filters lazily on the _verseRef field, so results depend on the verse of the search in
        /// progress when enumerated.
        /// </summary>
        public IEnumerable<UsfmModify> GetAdditionsForRevInVerse(string repodir, string rev)
        {
            return GetAdditionsForRev(repodir, rev).Where(x => Equals(x.Attachment.GetVerseRef(_studyBibleAdditionsProject), _verseRef));
        }

        /// <summary>
        /// Keyed by the revision string exactly as passed, and repodir is not part of the key. The
        /// lock covers only the lookup or load, not the later enumeration of the returned list.
        /// </summary>
        private IEnumerable<UsfmModify> GetAdditionsForRev(string repodir, string rev)
        {
            lock (_lock)
            {
                return _revToAdditions.Get(rev, k => GetAdditionsAtRev(repodir, k).UsfmModifyList);
            }
        }

        /// <summary>
        /// Marshalled to the UI thread because the scan calls this from its background thread.
        /// </summary>
        public void UpdateStatus(string str)
        {
            ProgressUtils.InvokeOnUIThread(() =>
                {
                    _htmlEditorAdaptor.DocumentHTML.GetElementByID("status").innerHTML = str;
                });
        }

        /// <summary>
        /// Rebuilds the container's innerHTML with the new entry appended in its own div. Entry
        /// text is HTML-encoded by the caller, not here.
        /// </summary>
        public void AddLogEntry(string logEntry)
        {
            ProgressUtils.InvokeOnUIThread(() =>
                {
                    var el = _htmlEditorAdaptor.DocumentHTML.GetElementByID("logcontainer");
                    el.innerHTML = el.innerHTML + "<div>" + logEntry + "</div>";
                });
        }

    }
}
