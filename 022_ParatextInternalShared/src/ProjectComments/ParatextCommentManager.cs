namespace Paratext.InternalShared.ProjectComments
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Paratext.Data;
    using Paratext.Data.Plugins;
    using Paratext.Data.ProjectComments;
    using Paratext.Data.Terms;
    using Paratext.InternalShared.ScriptureEditor;
    using PtxUtils;
    using SIL.Scripture;

    /// <summary>
    /// Class that manages a collection of comments for a ScrText
    /// </summary>
    /// <remarks>This creates a Paratext-specific implementation of the ICommentManager interface
    /// of the PluginSystem.  The comment manager owns a CommentManager object as a delegate.</remarks>
    public class ParatextCommentManager : ICommentManager
    {
        #region Instance Fields

        /// <summary>The CommentManager instance</summary>
        protected readonly CommentManager manager;

        /// <summary>Dictionary of Scripture selections for each thread Id, recalculated on the fly after anchor strings
        /// in manager.ScrText have changed.
        /// </summary>
        protected Dictionary<string, ScriptureSelection> RecalculatedScriptureSelections =
            new Dictionary<string, ScriptureSelection>();

        /// <summary>
        /// Cache of which notes have which verses in them in manager.ScrText.Settings.Versification
        /// </summary>
        private readonly Dictionary<VerseRef, List<AttachedAnnotationInfo>> commentAssignments =
            new Dictionary<VerseRef, List<AttachedAnnotationInfo>>();

        /// <summary>
        /// Cache of the verse assigned to each thread
        /// </summary>
        private readonly Dictionary<string, VerseRef> verseAssignments = new Dictionary<string, VerseRef>();

        // Synchronization object to ensure that requests to commentAssignments or verseAssignments do
        // not happen simultaneously in two different threads
        private readonly object syncObject = new object();

        #endregion

        #region Static fields

        /// <summary>MRU cache of CommentManagers, keyed by project GUID</summary>
        protected static readonly WeakMRUCache<HexId, ParatextCommentManager> commentManagers =
            new WeakMRUCache<HexId, ParatextCommentManager>(0);

        /// <summary>
        /// Method used to create new ParatextCommentManagers.
        /// </summary>
        protected static Func<ScrText, ParatextCommentManager> ParatextCommentManagerFactory = scrText =>
            new ParatextCommentManager(scrText);

        #endregion

        #region Constructor

        /// <summary>Constructor</summary>
        /// <param name="scrText">The project for which these comments apply</param>
        protected ParatextCommentManager(ScrText scrText)
        {
            manager = CommentManager.Get(scrText);
            // Every change to a thread in the underlying manager clears this object's caches
            // through manager_ThreadUpdated.
            manager.ThreadUpdated += manager_ThreadUpdated;
            // Every AnnotationsChanged raised here is passed on to both annotation sources for
            // this project.
            AnnotationsChanged += (sender, e) =>
                CommentAnnotationSource.Instance.OnAnnotationsChanged(scrText);
            AnnotationsChanged += (sender, e) =>
                ConsultantNotesAnnotationSource.Instance.OnAnnotationsChanged(scrText);
        }

        #endregion

        #region Properties / Events

        /// <summary>Gets the internal comment manager</summary>
        public CommentManager Manager
        {
            get { return manager; }
        }

        /// <summary>Fires when there are changes to the annotations (change to a comment thread)</summary>
        public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;

        #endregion

        #region CommentManager-like methods

        /// <summary>
        /// Gets the ParatextCommentManagers for the specified list of ScrTexts.
        /// </summary>
        public static List<ParatextCommentManager> GetCommentManagers(List<ScrText> scrTexts)
        {
            // Get is called once per project in order, so the result lines up with scrTexts, and a
            // project listed twice returns the same manager twice.
            return scrTexts.Select(Get).ToList();
        }

        /// <summary>
        /// Gets the managed comment manager for the specified ScrText.  Avoids duplicate
        /// instantiation of the comment manager
        /// </summary>
        public static ParatextCommentManager Get(ScrText scrText)
        {
            // The lock makes lookup and creation one step, so two threads asking for the same
            // project get a single shared manager.
            lock (commentManagers)
            {
                // The factory lambda ignores its argument and uses scrText. The cache key is the
                // project Guid.
                return commentManagers.Get(scrText.Guid,
                    scr => ParatextCommentManagerFactory(scrText));
            }
        }

        /// <summary>
        /// Removes a ScrText's comment manager from memory - typically used for deleted projects
        /// or during testing
        /// </summary>
        public static void RemoveCommentManager(ScrText scrText)
        {
            lock (commentManagers)
            {
                // After removal, the next Get for this project builds a new manager with empty
                // caches.
                commentManagers.RemoveKey(scrText.Guid);
            }
        }

        /// <summary>Gets the comment count</summary>
        public int CommentCount
        {
            get { return manager.CommentCount; }
        }

        /// <summary>Gets the <see cref="ScrText"/></summary>
        public ScrText ScrText
        {
            get { return manager.ScrText; }
        }

        /// <summary>Adds a comment</summary>
        public void AddComment(Comment comment)
        {
            manager.AddComment(comment);
        }

        /// <summary>Removes the comment</summary>
        public void RemoveComment(Comment comment)
        {
            manager.RemoveComment(comment);
        }

        /// <summary>Finds the thread in the manager with the specified Guid</summary>
        public CommentThread FindThread(string threadId)
        {
            return manager.FindThread(threadId);
        }

        /// <summary>
        /// Finds all the threads in the manager according to the delegate passed as the first
        /// argument.  Does not find deleted, resolved, or On Hold threads if activeOnly is true.
        /// </summary>
        /// <param name="shouldThreadBeIncluded">Function determines whether a thread should be included in the
        /// list.  Called after testing the status, active, and deleted threads with the latter two arguments</param>
        /// <param name="activeOnly">true to find only active threads, false (default) to find deleted, resolved,
        /// and on hold as well</param>
        /// <param name="includeBaseTextNotes">True to include base text notes, false to exclude them</param>
        /// <returns></returns>
        public IEnumerable<CommentThread> FindThreads(
            Func<CommentThread, bool> shouldThreadBeIncluded,
            bool activeOnly = false,
            bool includeBaseTextNotes = false
            )
        {
            return manager.FindThreads(shouldThreadBeIncluded, activeOnly, includeBaseTextNotes);
        }

        /// <summary>
        /// Finds all the threads in the manager.  Does not find deleted, resolved, or On Hold threads
        /// if activeOnly is true.
        /// </summary>
        /// <param name="activeOnly">true to find only active threads, false (default) to find deleted, resolved,
        /// and on hold as well</param>
        /// <returns></returns>
        public List<CommentThread> FindThreads(
            bool activeOnly = false)
        {
            return manager.FindThreads(activeOnly);
        }

        /// <summary>
        /// Gets the user file name used by the CommentManager
        /// </summary>
        /// <param name="userName">The username for which you need a filename</param>
        public string GetUserFileName(string userName = null)
        {
            return manager.GetUserFileName(userName);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Tells the manager that all the annotations are associated with the given verses
        /// </summary>
        public void AssignVerses(List<VerseRef> verses)
        {
            // A null or empty list returns at once and leaves both caches as they were, so markers
            // from the last assignment stay in place.
            if (verses == null ||
                verses.Count == 0)
            {
                return;
            }

            // Only the first verse is checked, so every verse in the list must share one
            // versification. All keys in the caches are kept in the project's own versification.
            VerseRef refOfFirstVerse = verses[0];

            // First, ensure that we're using the right versification scheme.
            if (refOfFirstVerse.Versification != manager.ScrText.Settings.Versification)
            {
                var newVerses = new List<VerseRef>(verses.Count);
                foreach (VerseRef verse in verses)
                {
                    // Each verse is converted on a clone held in a new list, so the list the
                    // caller passed in keeps its original versification.
                    VerseRef newVerse = verse.Clone();
                    newVerse.ChangeVersification(manager.ScrText.Settings.Versification);
                    newVerses.Add(newVerse);
                }

                verses = newVerses;
            }

            lock (syncObject)
            {
                // Only the per-verse cache is rebuilt here. verseAssignments is kept so the verse
                // a thread got last time can be reused below.
                commentAssignments.Clear();

                // Only references in chapters that appear in the given verses are considered.
                // Threads anchored elsewhere get no assignment from this call.
                HashSet<int> chapters = new HashSet<int>(verses.Select(v => v.BBBCCC));

                // Cache verse references by BBBCCCVVVS string for faster lookups later
                Dictionary<string, VerseRef> versesByKey = new Dictionary<string, VerseRef>(verses.Count);
                foreach (VerseRef vref in verses)
                {
                    // If two entries share a BBBCCCVVVS key, the later one wins the exact-match
                    // lookup.
                    versesByKey[vref.BBBCCCVVVS] = vref;
                }

                // Note projects skip threads that match nothing. Other projects force such threads
                // onto the first verse.
                bool isNoteProject = manager.ScrText.Settings.TranslationInfo.Type.IsNoteType();

                // Only active threads are assigned, so deleted, resolved and on-hold threads get
                // no marker.
                foreach (var thread in manager.FindThreads(activeOnly: true))
                {
                    if (!thread.IsBTNote &&
                         !thread.IsSpellingNote     // We don't assign these here - they appear in the
                                                    // process of running SpellChecking and don't need an
                                                    // assignment for refreshing because they are
                                                    // recomputed every time we show the text.
                        )
                    {
                        // A thread is tried once for each verse it references in the shown
                        // chapters, so one thread can end up under several verses.
                        foreach (var threadRef in thread.AllReferencedVerses().Where(r => chapters.Contains(r.BBBCCC)))
                        {
                            try
                            {
                                // Look first for an exact match to part of the comment (usually the first)
                                VerseRef vref;
                                // When the key is missing, vref stays default. Each later step
                                // runs only while vref.IsDefault, so the first step that matches
                                // decides.
                                versesByKey.TryGetValue(threadRef.BBBCCCVVVS, out vref);

                                if (vref.IsDefault)
                                {
                                    // Otherwise, if the first verse we found on a previous round
                                    // matches the comment, use it
                                    if (!verseAssignments.TryGetValue(thread.Id, out vref) ||
                                        !verses.Contains(vref))
                                    {
                                        // Otherwise leave it to be found
                                        vref = default(VerseRef);
                                    }
                                }

                                if (vref.IsDefault)
                                {
                                    // Otherwise, if we have any verse matching by verse number (not sub-verse)
                                    // use that
                                    vref = verses.FirstOrDefault(v =>
                                                                v.BBBCCC == threadRef.BBBCCC &&
                                                                VerseRef.AreOverlappingVersesRanges(v.Verse,
                                                                    threadRef.Verse));
                                }

                                if (vref.IsDefault)
                                {
                                    // Otherwise if we have a verse matching EXACTLY, use it
                                    vref = verses.FirstOrDefault(v => v.BBBCCCVVV == threadRef.BBBCCCVVV);
                                }

                                if (vref.IsDefault)
                                {
                                    // Otherwise try closest match: the last verse that comes
                                    // BEFORE the note.
                                    VerseRef closestCommentVerset =
                                        verses.LastOrDefault(v => v.BBBCCCVVV < threadRef.BBBCCCVVV);
                                    vref = closestCommentVerset;
                                }

                                if (vref.IsDefault)
                                {
                                    if (isNoteProject)

                                    { // For anything but notes, we have to put it somewhere.
                                        // This can happen while reversal notes are still
                                        // being generated, at which point the vref's are about
                                        // to become valid.
                                        continue;
                                    }

                                    // Placing the thread on the first verse means a note that
                                    // comes before every listed verse still shows a marker.
                                    vref = verses[0];
                                }

                                // This is overwritten for each reference of the thread, so the
                                // last reference that resolves is the one remembered for the next
                                // call.
                                verseAssignments[thread.Id] = vref;

                                List<AttachedAnnotationInfo> threads;

                                if (!commentAssignments.TryGetValue(vref, out threads))
                                {
                                    commentAssignments[vref] =
                                        threads = new List<AttachedAnnotationInfo>();
                                }

                                // Threads are compared by reference. When several references of
                                // one thread land on the same verse, only the first is kept, along
                                // with its own threadRef.
                                if (!threads.Exists(ann => ann.Thread == thread))
                                {
                                    threads.Add(new AttachedAnnotationInfo(thread, threadRef));
                                }
                            }
                            catch (Exception e)
                            {
                                // An error is logged for that one reference only. The rest of the
                                // thread's references and the other threads are still assigned.
                                Trace.TraceError($"Error assigning comment: {e.Message}");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if there is a comment existing within the verse reference range
        /// </summary>
        /// <param name="verseRef">A verse reference</param>
        public bool HasCommentForVerse(VerseRef verseRef)
        {
            // Cache keys are in the project's versification, so a reference in another
            // versification has to be converted before lookup.
            if (verseRef.Versification != manager.ScrText.Settings.Versification)
            {
                verseRef = verseRef.Clone();
                verseRef.ChangeVersification(manager.ScrText.Settings.Versification);
            }

            List<AttachedAnnotationInfo> assignments = null;

            lock (syncObject)
            {
                // The lookup needs the exact VerseRef key that AssignVerses stored. A verse
                // outside the last assigned list finds nothing.
                commentAssignments.TryGetValue(verseRef, out assignments);
            }

            // A verse with no entry in the cache gives false, as it also does before AssignVerses
            // has run.
            return (assignments?.Count > 0);
        }

        /// <summary>
        /// Clears the cache of references to notes in the given thread, so that they will
        /// be recomputed the next time the cache is requested.
        /// </summary>
        /// <param name="thread">The comment thread to clear references to, or null to clear
        /// references to all threads</param>
        public void ClearCacheFor(CommentThread thread)
        {
            lock (syncObject)
            {
                // A null thread drops every recalculated selection. Otherwise only that thread's
                // selection is dropped.
                if (thread == null)
                {
                    RecalculatedScriptureSelections.Clear();
                }
                else
                {
                    RecalculatedScriptureSelections.Remove(thread.Id);
                }
                // Both verse caches are always emptied in full, whichever thread changed. Markers
                // stay empty until AssignVerses runs again.
                verseAssignments.Clear();
                commentAssignments.Clear();
            }
        }

        /// <summary>
        /// Retrieves the recalculated scripture selections from the dictionary, synchronizing with all other
        /// changes to that dictionary.
        /// </summary>
        /// <param name="threadId">The thread Id, which is used as the key in the dictionary</param>
        /// <param name="scriptureSelection">The scripture selection to retrieve, or null if no selection
        /// has been recalculated yet for this thread</param>
        public bool TryGetRecalculatedScriptureSelections(string threadId,
            out ScriptureSelection scriptureSelection)
        {
            lock (syncObject)
            {
                return RecalculatedScriptureSelections.TryGetValue(threadId, out scriptureSelection);
            }
        }

        /// <summary>
        /// Sets the recalculated scripture selection in the dictionary, synchronizing with all other
        /// changes to that dictionary.
        /// </summary>
        /// <param name="threadId">The thread Id, which is used as the key in the dictionary</param>
        /// <param name="value">The scripture selection to set </param>
        public void SetRecalculatedScriptureSelections(string threadId, ScriptureSelection value)
        {
            lock (syncObject)
            {
                RecalculatedScriptureSelections[threadId] = value;
            }
        }

        /// <summary>
        /// Loads the comments
        /// </summary>
        public void Load()
        {
            manager.Load();
            // Listeners are told only after loading has finished, so they see the loaded threads.
            OnAnnotationsChanged();
        }

        /// <summary>
        /// Saves the comments
        /// </summary>
        public void Save(bool notify = true)
        {
            manager.Save(notify);
            // The event is raised even when notify is false. Only the underlying Save gets the
            // notify flag.
            OnAnnotationsChanged();
        }

        /// <summary>
        /// Saves the comment for only the specified user.
        /// </summary>
        public void SaveUser(string username, bool notify = true, bool acceptUserName = false)
        {
            // Unlike Save, this does not raise AnnotationsChanged.
            manager.SaveUser(username, notify, acceptUserName);
        }

        /// <summary>
        /// Raises the AnnotationsChanged event
        /// </summary>
        public void OnAnnotationsChanged()
        {
            // The sender is the inner CommentManager, not this wrapper.
            AnnotationsChanged?.Invoke(manager, new AnnotationsChangedEventArgs(manager.ScrText));
        }

        /// <summary>
        /// Returns annotations that are attached to the verse.
        /// </summary>
        public IEnumerable<Annotation> GetAnnotations(VerseRef verseRef)
        {
            // This calls the private FindThreads(VerseRef) overload, which reads only the cache
            // filled by AssignVerses. It yields nothing when the cache is empty.
            foreach (var ann in FindThreads(verseRef))
            {
                // Resolved threads are filtered out here as well as in the cache, so they never
                // get a marker.
                if (ann.Thread.Status != NoteStatus.Resolved)
                {
                    // The annotation carries the verse the thread itself referenced, which can
                    // differ from the verse it was filed under.
                    yield return new CommentAnnotation(this, ann.Thread, ann.VerseRef);
                }
            }
        }

        /// <summary>
        /// Creates a biblical term note
        /// </summary>
        /// <param name="term">The term for which to create the note</param>
        public CommentThread CreateBiblicalTermNote(Term term)
        {
            return manager.CreateBiblicalTermNote(term);
        }

        /// <summary>
        /// Creates a comment thread
        /// </summary>
        /// <param name="textScrText">The ScrText associated with the ScriptureSelection where the note will
        ///             initially be created and attached</param>
        /// <param name="scriptureSelection">Scripture references where the comment is initially attached</param>
        /// <param name="status">The status for the new thread</param>
        public CommentThread CreateThread(ScrText textScrText, ScriptureSelection scriptureSelection,
            Enum<NoteStatus> status)
        {
            return manager.CreateThread(textScrText, scriptureSelection, status);
        }

        /// <summary>
        /// Creates a comment thread with the given tag.
        /// </summary>
        /// <param name="textScrText">The ScrText associated with the ScriptureSelection where the note will
        ///             initially be created and attached</param>
        /// <param name="selection">Scripture references where the comment is initially attached</param>
        /// <param name="status">The status for the new thread</param>
        /// <param name="tagToApply">The initial tag to apply to the thread (if any)</param>
        /// <param name="extraHeadingInfo">Info for base text notes affecting the note heading, if there are notes</param>
        /// <param name="biblicalTermId">Biblical term for which to create the note, or null</param>
        /// <param name="hideNoteInText">True to hide the note in the main editor</param>
        public CommentThread CreateThread(ScrText textScrText, ScriptureSelection selection, Enum<NoteStatus> status,
            CommentTag tagToApply, TermNoteHeadingInfo extraHeadingInfo, string biblicalTermId,
            bool hideNoteInText)
        {
            return manager.CreateThread(textScrText, selection, status, tagToApply, extraHeadingInfo,
                biblicalTermId, hideNoteInText);
        }

        /// <summary>
        /// Opens the user interface (if it is supported) to edit the thread
        /// </summary>
        /// <param name="thread">Thread to edit</param>
        /// <param name="threadIsNew">True if the thread is not in the comment manager's comments and was just
        /// created</param>
        /// <param name="allowChangingTags">True to allow changing the tags, false if only looking for text</param>
        /// <param name="selection"></param>
        /// <param name="isReadOnly">Whether the comment should be readonly</param>
        public virtual void EditCommentThread(CommentThread thread, bool threadIsNew, bool allowChangingTags = true,
            ScriptureSelection selection = null, bool isReadOnly = false)
        {
            throw new NotImplementedException("EditCommentThread");
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Event handler for the CommentManager's ThreadUpdated event: clears the class's cache to prepare for
        /// recalculation.
        /// </summary>
        private void manager_ThreadUpdated(CommentThread thread)
        {
            ClearCacheFor(thread);
        }
        #endregion

        #region Private support members
        /// <summary>
        /// Class for comment assignments
        /// </summary>
        private sealed class AttachedAnnotationInfo
        {
            /// <summary>The note thread</summary>
            public readonly CommentThread Thread;

            /// <summary>A verse in the note thread</summary>
            public readonly VerseRef VerseRef;

            public AttachedAnnotationInfo(CommentThread thread, VerseRef verseRef)
            {
                Thread = thread;
                // VerseRef is the thread's own reference, which may differ from the verse this
                // entry is filed under in commentAssignments.
                VerseRef = verseRef;
            }
        }

        /// <summary>
        /// Finds all the comment threads that apply to the given VerseRef
        /// </summary>
        /// <param name="verseRef">The reference whose threads we want</param>
        /// <returns>An enumerable collection of the threads</returns>
        private IEnumerable<AttachedAnnotationInfo> FindThreads(VerseRef verseRef)
        {
            // The same conversion as in HasCommentForVerse is done, because cache keys use the
            // project's versification.
            if (verseRef.Versification != manager.ScrText.Settings.Versification)
            {
                verseRef = verseRef.Clone();
                verseRef.ChangeVersification(manager.ScrText.Settings.Versification);
            }

            List<AttachedAnnotationInfo> ret = null;
            lock (syncObject)
            {
                commentAssignments.TryGetValue(verseRef, out ret);
            }
            // Callers never receive null; a verse with no entry yields an empty sequence.
            return ret ?? Enumerable.Empty<AttachedAnnotationInfo>();
        }
        #endregion
    }
}
