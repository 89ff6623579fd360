/*
 * Feeds notes from notes projects into another project's view as one grouped annotation per tag
 * and verse. A static map, shared by all callers, records which notes projects are switched on for
 * each viewed project, and changing it raises AnnotationsChanged for that viewed project.
 * AssignVerses rebuilds the list of note managers for the enabled projects and GetAnnotations
 * reads that list, so AssignVerses has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;

namespace Paratext.InternalShared.ProjectComments
{
    public class ConsultantNotesAnnotationSource : AnnotationSource
    {
        /// <summary>
        /// Keyed by the viewed project's Guid; each value is the set of notes-project Guids shown
        /// there. Sets are created on first use and only emptied, never dropped.
        /// </summary>
        private static readonly Dictionary<HexId, HashSet<HexId>> showAnnotations = 
            new Dictionary<HexId, HashSet<HexId>>();
        public static readonly ConsultantNotesAnnotationSource Instance = new ConsultantNotesAnnotationSource();

        private List<ParatextCommentManager> consultantNoteManagers;

        ConsultantNotesAnnotationSource() // Singleton
        { }

        #region I implement AnnotationSource

        internal void OnAnnotationsChanged(ScrText scrText)
        {
            // Only ConsultantNotes projects raise the event here, while AssignVerses accepts any
            // note type.
            if (scrText == null || scrText.Settings.TranslationInfo.Type != ProjectType.ConsultantNotes)
                return;
            AnnotationsChanged?.Invoke(this, new AnnotationsChangedEventArgs(scrText));
        }

        /// <summary>
        /// Sets whether the display status of a note project's annotations is set.
        /// </summary>
        public static void SetDisplayStatusFor(ScrText viewedScrText, ScrText noteScrText, bool status)
        {
            // The set is created on first use, so turning display off for a project with no set
            // still leaves an empty set behind.
            if (!showAnnotations.TryGetValue(viewedScrText.Guid, out HashSet<HexId> displayedNotes))
                showAnnotations[viewedScrText.Guid] = displayedNotes = new HashSet<HexId>();
            if (status)
                displayedNotes.Add(noteScrText.Guid);
            else
                displayedNotes.Remove(noteScrText.Guid);
            // Raised for the viewed project, whose view shows the notes, rather than for the notes
            // project.
            Instance.AnnotationsChanged?.Invoke(Instance, new AnnotationsChangedEventArgs(viewedScrText));
        }

        /// <summary>
        /// Gets the consultant notes projects whose annotations are displayed for a project.
        /// </summary>
        /// <returns>Empty collection or the set of consultant notes projects whose annotations are displayed.</returns>
        public static HashSet<HexId> GetNoteProjectsDisplayedFor(ScrText viewedScrText)
        {
            if (viewedScrText?.Guid != null && showAnnotations.TryGetValue(viewedScrText.Guid, 
                out HashSet<HexId> displayedNotes))
            {
                // Returns a copy, so callers cannot change the shared map.
                return new HashSet<HexId>(displayedNotes);
            }

            return new HashSet<HexId>();
        }

        /// <summary>
        /// Determines if consultant notes should be attached to an inputted viewed project
        /// </summary>
        public static bool AreAnnotationsDisplayedFor(ScrText viewedScrText, ScrText noteScrText)
        {
            // False when the viewed project or its Guid is null, or when no set exists for it yet.
            return viewedScrText?.Guid != null && showAnnotations.TryGetValue(viewedScrText.Guid, out HashSet<HexId> displayedNotes) &&
                displayedNotes.Contains(noteScrText.Guid);
        }

        /// <summary>
        /// Gets or sets the show notes callback.
        /// </summary>
        /// <value>
        /// Called when showing consultant notes annotations in other texts (such as scripture projects)
        /// </value>
        public Action<ScrText, CommentThread> ShowNotes { private get; set; }

        public void AssignVerses(ScrText viewedScrText, List<VerseRef> verses, object usfmSource)
        {
            // Rebuilt on each call from all projects, keeping note-type projects enabled for this
            // viewed project; the previous list is replaced.
            consultantNoteManagers = ScrTextCollection.ScrTexts(IncludeProjects.All)
                .Where(scr => scr.Settings.TranslationInfo.Type.IsNoteType() && AreAnnotationsDisplayedFor(viewedScrText, scr))
                .Select(ParatextCommentManager.Get)
                .ToList();
            consultantNoteManagers.ForEach(cm => cm.AssignVerses(verses));
        }

        public IEnumerable<Annotation> GetAnnotations(ScrText viewedScrText, VerseRef verseRef, string usfm)
        {
            return GetAnnotations(viewedScrText, verseRef);
        }

        public IEnumerable<Annotation> GetAnnotations(ScrText viewedScrText, VerseRef verseRef)
        {
            foreach (ParatextCommentManager manager in consultantNoteManagers)
            {
                // Display is checked again for each manager because it can be switched off after
                // AssignVerses built the list.
                if (AreAnnotationsDisplayedFor(viewedScrText, manager.ScrText))
                {
                    // Groups the manager's annotations at this verse by each thread's first tag
                    // id. E.g. threads tagged 5, 5 and 7 give two annotations with counts 2 and 1,
                    // each built on its group's first thread.
                    var groups = from annotation in
                            from CommentAnnotation ann in manager.GetAnnotations(verseRef)
                            select ann
                        group annotation by annotation.Thread.TagIds.First();
                    
                    foreach (var tagGroup in groups)
                    {
                        yield return new ConsultantNotesAnnotation(manager, tagGroup.First().Thread, verseRef,
                            tagGroup.Count(), ShowNotes);
                    }
                }
            }
        }

        public string GetCss(double zoom)
        {
            return @"
.annot_comment_todo {
	border-bottom: 1px dashed #888888;
}

.annot_comment_done {
	border-bottom: 1px dashed #888888;
}
";
        }

        public bool MaintainSelectionsOnWordBoundaries
        {
            get { return false; }
        }

        public bool AdjustForDuplicateSpaces
        {
            get { return false; }
        }

        public bool AllowAtEndOfEditableText
        {
            get { return false; }
        }

        public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;
        #endregion
    }
}
