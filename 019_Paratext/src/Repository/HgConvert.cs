/*
 * Replays every revision of a Mercurial repository into a fresh repository, applying author
 * remapping, file exclusion, commit squashing and rewritten revision references along the way. The
 * constructor clones the source into the target directory. Convert then keeps two stores beside
 * one shared working directory, .hg_old holding the cloned history and .hg_new the rebuilt one,
 * and repoints the .hg junction between them. For each local revision number in order, MigrateRev
 * reads parents and statuses from the old store, sets up the new store's parent or merge, checks
 * out the revision's files from the old store and commits them to the new one, recording
 * old-to-new ids in _revIdMap. Afterwards heads left by failed merges are closed, .hg_new replaces
 * .hg, and the old store and untracked files are removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paratext.Data.Repository;
using PtxUtils;
using SIL.IO;

namespace Paratext.Repository
{
    internal class HgConvert
    {
        private readonly string _targetRepo;
        /// <summary>
        /// The merge subfolder of the target; it is deleted after each successful merge and again
        /// in FinalizeNewRepo.
        /// </summary>
        private readonly string _targetRepoMerge;

        /// <summary>
        /// Maps each source changeset id to its new-store id, or to unknownRev while that revision
        /// has produced no commit; such entries are overwritten with the id of the next real
        /// commit.
        /// </summary>
        private readonly Dictionary<string, string> _revIdMap = new Dictionary<string, string>();
        /// <summary>
        /// Source ids mapped to unknownRev since the last real commit; each commit assigns its new
        /// id to all of them and then empties the list.
        /// </summary>
        private readonly List<string> _unmappedRevs = new List<string>();

        /// <summary>
        /// New-store ids of second parents whose merge threw. The list may hold duplicates, which
        /// do no harm because closing a head the first time gives it a child and CloseHeads then
        /// skips it.
        /// </summary>
        private readonly List<string> _possibleNotClosedHeads = new List<string>(); 

        /// <summary>
        /// .hg is a junction pointing at .hg_old (cloned history) or .hg_new (rebuilt history), so
        /// hg calls on _targetRepo act on whichever store is current while sharing one working
        /// directory.
        /// </summary>
        private readonly string _hgrepo;
        private readonly string _hgrepoOld;
        private readonly string _hgrepoNew;

        /// <summary>
        /// Sentinel stored in _revIdMap for revisions that produced no commit; MigrateRev updates
        /// to tip instead when a parent still maps to it.
        /// </summary>
        public const string unknownRev = "000000000000";

        /// <summary>
        /// True while the junction points at .hg_new; SwitchToNewRepo and SwitchToOldRepo must
        /// alternate and throw otherwise.
        /// </summary>
        private bool newRepoMode;

        /// <summary>
        /// Starts as an empty handler so it can be raised without a null check; it receives the
        /// zero-based index and the total revision count.
        /// </summary>
        public event ConvertProgressHandler ConvertProgress = (x, y) => { };
        /// <summary>
        /// Optional; when set, it is offered each added, modified or uncommitted working file
        /// before every commit that is not squashed.
        /// </summary>
        public event ConvertFileHandler ConvertFile;

        /// <summary>
        /// Relative paths dropped by exact match from the added and removed lists before hg add and
        /// hg remove run.
        /// </summary>
        public string[] Exclude { private get; set; }

        /// <summary>
        /// A source commit user that is a key is replaced by its value; users that are not keys
        /// pass through unchanged. GetUniqueCommitNames lists the users that can occur.
        /// </summary>
        public Dictionary<string, string> UserMap { get; private set; }

        /// <summary>
        /// Convert all hg squashed-commits with the matching string, into single combined commits.
        /// </summary>
        public string SquashCommitsMatch { private get; set; }

        /// <summary>
        /// Returns the live map itself, so it is only complete after Convert finishes.
        /// </summary>
        public Dictionary<string, string> OldToNewMappings
        {
            get { return _revIdMap; }
        }

        /// <summary>
        /// Validates both paths, then creates toRepo and clones into it; the target must not exist
        /// yet. An empty source, a source that is not a repository, an empty target or an existing
        /// target each throw ArgumentException.
        /// </summary>
        public HgConvert(string fromRepo, string toRepo)
        {
            if (string.IsNullOrEmpty(fromRepo))
            {
                throw new ArgumentException("fromrepo");
            }

            if (!Hg.Default.IsRepository(fromRepo))
            {
                throw new ArgumentException("fromRepo - is not a valid mercurial repo.");
            }

            if (string.IsNullOrEmpty(toRepo))
            {
                throw new ArgumentException("toRepo");
            }

            if (Directory.Exists(toRepo))
            {
                throw new ArgumentException("toRepo - target directory already exists.");
            }

            Directory.CreateDirectory(toRepo);

            Hg.Default.Clone(fromRepo,
                             toRepo);

            _targetRepo = toRepo;
            _targetRepoMerge = Path.Combine(toRepo,
                                            "merge");



            _hgrepo = Path.Combine(_targetRepo,
                                   ".hg");
            _hgrepoOld = Path.Combine(_targetRepo,
                                      ".hg_old");
            _hgrepoNew = Path.Combine(_targetRepo,
                                      ".hg_new");

            // Defaults so Filter and the user lookup work when the caller sets nothing.
            Exclude = new string[] {};

            UserMap = new Dictionary<string, string>();
        }

        /// <summary>
        /// Runs every hg call in pipe mode, builds the new store, migrates revisions 0 to Count-1
        /// by local number, then closes dangling heads and swaps the stores. squashing carries
        /// across iterations so that a squashed revision's pending changes survive into the next
        /// one.
        /// </summary>
        public void Convert()
        {
            using (var pipeMode = new EnableHgPipeMode())
            {
                var log = Hg.Default.GetLog(_targetRepo);

                var squashing = false;

                InitNewRepo();

                for (var i = 0; i < log.Count; i++)
                {
                    // Restarts the pipe before revisions 100, 200 and so on, and never before
                    // revision 0.
                    if (i > 0 && i % 100 == 0)
                    {
                        pipeMode.ResetPipe();
                    }
                    // Local revision numbers are passed as strings, so the loop relies on numbers
                    // running contiguously from 0; GetCommonChildren parses them back with
                    // int.Parse.
                    MigrateRev(i.ToString(),
                               ref squashing);

                    ConvertProgress(i,
                                    log.Count);
                }

                CloseHeads();

                FinalizeNewRepo();
            }

            // Runs after pipe mode is disposed. By now .hg is the rebuilt store, so deleting
            // .hg_old drops the source history, and Purge clears files the new store does not
            // track.
            Directory.Delete(_hgrepoOld,
                             true);
            Hg.Default.Purge(_targetRepo);
        }

        /// <summary>
        /// Copies one source revision into the new store. Reads run against the old store. The new
        /// store's working parent is then set by an update or a merge, the working files are
        /// replaced by an old-store update to rev, and the new store adds, removes and commits
        /// them. skippedLastCommit is set when no commit is made; the next call then leaves the new
        /// store's working state alone so the pending changes fold into a later commit.
        /// </summary>
        private void MigrateRev(string rev,
                                ref bool skippedLastCommit)
        {
            var parents = Hg.Default.GetParents(_targetRepo,
                                                rev);

            // A root revision has no parents; "null" is Mercurial's name for the empty revision
            // and serves as the status base and in the test below.
            var parentId = parents.Count > 0
                               ? parents[0].Id
                               : "null";
            // This id keys _revIdMap. Parent ids are always already in the map, because Mercurial
            // numbers parents below their children and revisions are visited in increasing order.
            var id = Hg.Default.GetId(_targetRepo,
                                      rev,
                                      true,
                                      true);
            var log = Hg.Default.GetLog(_targetRepo,
                                        id).First();
            // Statuses from the first parent to rev supply the files this revision added and
            // removed; changed content reaches the new store through the shared working directory.
            var statuses = Hg.Default.GetStatuses(_targetRepo,
                                                  parentId,
                                                  id);

            SwitchToNewRepo();
            if (parentId != "null")
            {
                var mappedParentId = _revIdMap[parentId];
                // A parent still mapped to unknownRev has produced no commit yet, so tip stands in
                // for it.
                if (mappedParentId == unknownRev)
                {
                    mappedParentId = "tip";
                }
                // After a skipped commit the new store keeps its working parent and pending
                // changes, and this revision adds to them.
                if (!skippedLastCommit)
                {
                    Hg.Default.Update(_targetRepo,
                                      mappedParentId);
                }
            }
            else if (rev != "0")
            {
                // You should never be here, but if you jump in at a non 0 index, then multiple roots are
                // then used and started.
                Hg.Default.Update(_targetRepo,
                                  "null");
            }
            // The second parent's mapped id is merged into the new store's working directory. Its
            // files are then overwritten by the old-store update of rev below, so the commit
            // records the source merge result with both parents.
            if (parents.Count > 1)
            {
                if (parents.Count != 2)
                {
                    throw new NotImplementedException("Only support merges from two parents.");
                }

                var parentId1 = parents[1].Id;

                try
                {
                    Hg.Default.Merge(_targetRepo,
                                     _revIdMap[parentId1],
                                     false);
                    // The merge folder is removed after a successful merge; the status sweep below
                    // also excludes it with -X merge.
                    if (Directory.Exists(_targetRepoMerge))
                    {
                        Directory.Delete(_targetRepoMerge,
                                         true);
                    }
                }
                catch (HgCommandException)
                {
                    // A failed merge leaves the second parent's line as an open head, so it is
                    // recorded for CloseHeads.
                    _possibleNotClosedHeads.Add(_revIdMap[parentId1]);
                }
            }
            SwitchToOldRepo();

            try
            {
                // Replaces the shared working files with rev's content from the old store.
                Hg.Default.Update(_targetRepo,
                                  rev);
            }
            catch (HgCaseFoldingException)
            {
                // A case-folding failure skips the revision: no commit is made, it is mapped to
                // unknownRev and queued so the next commit's id replaces it. The method returns in
                // old-repo mode, which is the state the next call expects.
                skippedLastCommit = true;
                _revIdMap.Add(id,
                              unknownRev);
                _unmappedRevs.Add(id);
                return;
            }

            List<HgRevision> children = Hg.Default.GetChildren(_targetRepo,
                                                               rev);
            var squashthisLastCommit = false;
            // A revision with several children is squashed only when every child, and every
            // revision from rev through a qualifying merge found by GetCommonChildren, carries the
            // match text. An empty result from GetCommonChildren also squashes, since All is true
            // on an empty list.
            if (!string.IsNullOrEmpty(SquashCommitsMatch) &&
                children.Count > 1 &&
                children.All(x => x.Description.Contains(SquashCommitsMatch)))
            {
                var gstChildren = GetCommonChildren(_targetRepo,
                                                    rev);
                if (gstChildren.All(x => x.Description.Contains(SquashCommitsMatch)))
                {
                    squashthisLastCommit = true;
                }
            }

            SwitchToNewRepo();

            // Only Added and Removed entries need hg add or hg remove, because modified files are
            // already tracked and their new content is in the working directory. Added paths get
            // forward slashes.
            var changed = from x in statuses
                where x.Value == Hg.FileStatus.Added
                select x.Key.Replace("\\",
                                     "/");

            var removed = from x in statuses
                where x.Value == Hg.FileStatus.Removed
                select x.Key;

            changed = Filter(changed);
            if (changed.Any())
            {
                Hg.Default.Add(_targetRepo,
                               changed.ToArray());
            }

            removed = Filter(removed);
            if (removed.Any())
            {
                Hg.Default.Remove(_targetRepo,
                                  removed.ToArray());
            }


            var author = log.User;
            if (UserMap.ContainsKey(author))
            {
                author = UserMap[author];
            }

            // && binds tighter than ||. Squashing therefore needs the match in this description
            // plus either a single matching child on a non-merge revision or the multi-child case
            // above. Example with match "X": rev 3 "X a", whose only child rev 4 is "X b", is
            // squashed; if rev 4's own child lacks "X", rev 4 commits both changes and rev 3's
            // entry becomes rev 4's new id.
            var squashcommit = !string.IsNullOrEmpty(SquashCommitsMatch) &&
                               log.Description.Contains(SquashCommitsMatch) &&
                               (children.Count == 1 &&
                                children[0].Description.Contains(SquashCommitsMatch) &&
                                log.ParentRevNumbers.Count < 2 ||
                                squashthisLastCommit);
            if (!squashcommit)
            {
                skippedLastCommit = false;

                if (ConvertFile != null)
                {
                    // take a cheap sweep of all files in the repo that are in a (potentially) wrong state, and ask
                    // the caller to fix these up as needed.

                    var allStatuses = Hg.Default.GetStatuses(_targetRepo,
                                                             null,
                                                             null,
                                                             null,
                                                             "-X .hg_new -X .hg_old -X merge");
                    // Entries whose path starts with .hg are skipped, which also keeps root files
                    // such as .hgtags or .hgignore away from the callback.
                    foreach (var status in
                        allStatuses.Where(
                            x =>
                            !x.Key.StartsWith(".hg") &&
                            (x.Value == Hg.FileStatus.Added || x.Value == Hg.FileStatus.Modified ||
                             x.Value == Hg.FileStatus.Uncommitted)))
                    {
                        var file = status.Key;
                        ConvertFile(ref file,
                                    status.Value);
                    }
                }

                // check to see if we have reverted unique.id
                // this would break the resulting repo, revert and use our own.

                var notCommittedChanges = Hg.Default.GetStatuses(_targetRepo,
                                                                 null,
                                                                 null,
                                                                 "unique.id");
                // The query names unique.id alone, so any result is keyed by that name. Only a
                // Missing status is restored from the new store; other statuses are committed as
                // they are.
                if (notCommittedChanges.Any())
                {
                    if (notCommittedChanges["unique.id"] ==
                        Hg.FileStatus.Missing)
                    {
                        Hg.Default.Revert(_targetRepo,
                                          null,
                                          "unique.id");
                    }
                }

                // Commits with the mapped author, the rewritten message and the source timestamp,
                // and returns false when there is nothing to commit.
                var committed = Hg.Default.Commit(_targetRepo,
                                                  author,
                                                  NewCommitMessage(log),
                                                  log.CommitTimeStamp);
                if (!committed)
                {
                    // we are forcing a change for commit.
                    // this failure mechanism is more geared towards importing/exporting
                    // than production in which we should be doing all files.

                    ForceChangeForCommit();
                    Hg.Default.Commit(_targetRepo,
                                      author,
                                      NewCommitMessage(log),
                                      log.CommitTimeStamp);
                }

                // hg id marks a dirty working directory with a trailing +, which is stripped so
                // the stored id names the commit.
                var newId = Hg.Default.GetId(_targetRepo,
                                             null,
                                             true,
                                             true)
                                .Replace("+",
                                         "");

                // Add throws on a repeated source id; each source id is visited once.
                _revIdMap.Add(id,
                              newId);

                // Applies to all revId's that were skipped just above this one by having HG's case insensitivity.
                foreach (string r in _unmappedRevs)
                {
                    _revIdMap[r] = newId;
                }
                _unmappedRevs.Clear();
            }
            else
            {
                skippedLastCommit = true;
                _revIdMap.Add(id,
                              unknownRev);
                _unmappedRevs.Add(id);
            }
            SwitchToOldRepo();
        }

        /// <summary>
        /// Writes a new GUID into unique.id so the working directory differs from its parent, and
        /// schedules the file with hg add only when it did not exist before.
        /// </summary>
        private void ForceChangeForCommit()
        {
            var uniqueIdFilePath = Path.Combine(_targetRepo,
                                                "unique.id");
            var alreadyExists = File.Exists(uniqueIdFilePath);

            RobustFile.WriteAllText(uniqueIdFilePath,
                                    Guid.NewGuid()
                                        .ToString());
            if (!alreadyExists)
            {
                Hg.Default.Add(_targetRepo,
                               new[] { "unique.id" });
            }
        }

        /// <summary>
        /// Revision 0's message gets a conversion note with the current UTC time. When the summary
        /// lists reverted files, the description is parsed as a RevisionSummary, each reverted
        /// file's revision id is replaced by its new-store id, and the summary is re-serialised as
        /// XML with the note appended to its comment. Any other message is returned as plain text
        /// after the note.
        /// </summary>
        private string NewCommitMessage(HgRevision oldRev)
        {
            string startComment = string.Empty;
            if (oldRev.LocalRevisionNumber == 0)
            {
                startComment = string.Format("( Produced by Paratext Convert Project {0})",
                                             DateTime.Now.ToUniversalTime());
            }
            if (oldRev.Summary == null || oldRev.Summary.RevertedFiles.Count == 0)
            {
                return startComment + oldRev.Description;
            }
            string lastMatch = null;
            string lastValue = null;
            RevisionSummary summarry = RevisionSummary.Parse(oldRev.Description);
            foreach (RevertedFile file in summarry.RevertedFiles)
            {
                // Consecutive files with the same id reuse the last lookup. A failed lookup leaves
                // lastValue null, so the next file looks up again and this id becomes empty. An id
                // still mapped to unknownRev is written as that sentinel.
                if (lastMatch != file.RevisionId || lastValue == null)
                {
                    lastMatch = file.RevisionId;
                    _revIdMap.TryGetValue(lastMatch,
                                          out lastValue);
                }
                file.RevisionId = lastValue ?? "";
            }
            summarry.Comment += startComment;
            return summarry.ToXmlString();
        }

        /// <summary>
        /// Exact, case-sensitive match against Exclude, so added paths must be listed with forward
        /// slashes.
        /// </summary>
        private IEnumerable<string> Filter(IEnumerable<string> files)
        {
            return from x in files
                where !Exclude.Contains(x)
                select x;
        }

        /// <summary>
        /// Moves the clone's store to .hg_old, lets hg init create an empty .hg and moves that to
        /// .hg_new, then points a .hg junction at .hg_old. This leaves old-repo mode, matching
        /// newRepoMode's initial false.
        /// </summary>
        private void InitNewRepo()
        {
            Directory.Move(_hgrepo,
                           _hgrepoOld);
            Hg.Default.Init(_targetRepo);
            Directory.Move(_hgrepo,
                           _hgrepoNew);

            JunctionPoint.Create(_hgrepo,
                                 _hgrepoOld,
                                 true);
        }

        /// <summary>
        /// Runs after all revisions. Each recorded head that still has no children in the new store
        /// is checked out and committed with --close-branch. If any head was closed, the earlier
        /// working revision is restored and one more commit is made on it, using that revision's
        /// user and a default timestamp and forced through unique.id when nothing changed.
        /// </summary>
        private void CloseHeads()
        {
            if (!_possibleNotClosedHeads.Any())
            {
                return;
            }

            SwitchToNewRepo();
            var anyClosedOut = false;
            // Saved before updating to the heads so the working state can be returned to
            // afterwards.
            var currentId = Hg.Default.GetId(_targetRepo,
                                             null,
                                             true,
                                             false);

            foreach (var possibleHead in _possibleNotClosedHeads)
            {
                var children = Hg.Default.GetChildren(_targetRepo,
                                                      possibleHead);
                if (!children.Any())
                {
                    Hg.Default.Update(_targetRepo,
                                      possibleHead);
                    anyClosedOut = true;

                    Hg.Default.RunCommand(_targetRepo,
                                          "commit --close-branch -m \"ProjectConvert closing head\"",
                                          true);
                }
            }
            if (anyClosedOut)
            {
                Hg.Default.Update(_targetRepo,
                                  currentId);
                var currentRevId = Hg.Default.GetRevision(_targetRepo,
                                                          currentId);
                var committedCurrent = Hg.Default.Commit(_targetRepo,
                                                         currentRevId.User,
                                                         "ProjectConvert - Finished",
                                                         default(DateTimeOffset));
                if (!committedCurrent)
                {
                    ForceChangeForCommit();
                    Hg.Default.Commit(_targetRepo,
                                      currentRevId.User,
                                      "ProjectConvert - Finished",
                                      default(DateTimeOffset));
                }
            }


            SwitchToOldRepo();
        }

        /// <summary>
        /// Drops the junction and makes the rebuilt store the real .hg, then removes any merge
        /// folder; Convert deletes .hg_old afterwards.
        /// </summary>
        private void FinalizeNewRepo()
        {
            // remove junction point
            JunctionPoint.Delete(_hgrepo);
            Directory.Move(_hgrepoNew,
                           _hgrepo);

            var mergeRepo = Path.Combine(_targetRepo,
                                         "merge");
            if (Directory.Exists(mergeRepo))
            {
                Directory.Delete(mergeRepo,
                                 true);
            }
        }

        /// <summary>
        /// Only the junction target changes and the working files stay put, so the new store sees
        /// the old revision's files as local changes.
        /// </summary>
        private void SwitchToNewRepo()
        {
            if (newRepoMode)
            {
                throw new InvalidOperationException("Already in new repo mode.");
            }

            newRepoMode = true;
            JunctionPoint.Create(_hgrepo,
                                 _hgrepoNew,
                                 true);
        }

        private void SwitchToOldRepo()
        {
            if (!newRepoMode)
            {
                throw new InvalidOperationException("Already in Old repo mode.");
            }
            newRepoMode = false;
            JunctionPoint.Create(_hgrepo,
                                 _hgrepoOld,
                                 true);
        }

        /// <summary>
        /// For each merge descending from rev, finds rev's common ancestor with it. When rev is a
        /// direct child of that ancestor, it returns the log from rev through that merge; if no
        /// merge qualifies, it returns an empty list. rev must be a numeric local revision for
        /// int.Parse.
        /// </summary>
        private static List<HgRevision> GetCommonChildren(string repo,
                                                          string rev)
        {
            foreach (var other in Hg.Default.GetMergeChildren(repo,
                                                              rev))
            {
                var ancestor = Hg.Default.GetCommonAncestor(repo,
                                                            rev,
                                                            other.Id);
                if (ancestor != null)
                {
                    if (Hg.Default.GetChildren(repo, ancestor.Id)
                          .Select(x => x.LocalRevisionNumber)
                          .Contains(int.Parse(rev)))
                    {
                        return Hg.Default.GetLog(repo,
                                                 rev,
                                                 other.Id);
                    }
                }
            }
            return new List<HgRevision>();
        }

        /// <summary>
        /// Lists files larger than bytes using the fileset size('&gt;N'), then reads each one's
        /// length from disk, so the files must be present in the working directory. Example: bytes
        /// 1000 builds set:size('&gt;1000').
        /// </summary>
        public static List<Tuple<string, long>> GetFilesOverSpecifiedSize(string repo,
                                                                          int bytes)
        {
            var files = Hg.Default.GetStatuses(repo,
                                               null,
                                               null,
                                               String.Format("set:size('>{0}')",
                                                             bytes));
            return files.Select(x => new Tuple<string, long>(x.Key,
                                                             new FileInfo(Path.Combine(repo,
                                                                                    x.Key)).Length))
                .ToList();
        }

        /// <summary>
        /// Distinct source commit users, usable as UserMap keys.
        /// </summary>
        public static List<string> GetUniqueCommitNames(string repo)
        {
            var names = Hg.Default.GetLog(repo)
                          .Select(x => x.User)
                          .Distinct();
            return names.ToList();
        }

        /// <summary>
        /// Lists files removed in any revision that are absent at tip, that is, deleted and not
        /// re-added. The template prints one comma-joined line per removing revision, and a failing
        /// command or empty output gives an empty list. A file removed in several revisions appears
        /// once per revision. Example: output "a.txt,b.txt\nc.txt\n" with c.txt present at tip
        /// gives a.txt and b.txt.
        /// </summary>
        public static List<string> GetAllDeletedFiles(string repo)
        {
            var list = new List<string>();
            // first figure out which files are in the current status..
            string[] currentFiles = Hg.Default.GetFilesAvailableAtRevision(repo,
                                                                           "tip");
            var result = Hg.Default.RunCommand(repo,
                                                "log -r \"removes('**')\" --template \"{join(file_dels, ',')}\n\"",
                                                true);
            if (result.ErrorCode != 0)
            {
                return list;
            }
            if (result.StdOut.Trim() == string.Empty)
            {
                return list;
            }
            string[] multiRevFiles = result.StdOut.Split('\n');
            foreach (string multiRevFile in multiRevFiles)
            {
                if (multiRevFile.Trim() != "")
                {
                    // Trim('\r') strips the carriage return left when lines end in CRLF.
                    list.AddRange(multiRevFile.Trim('\r')
                                              .Split(',')
                                              .Where(file => !currentFiles.Contains(file)));
                }
            }
            return list;
        }
    }
}
