/*
 * Single shared source that feeds a scripture project's note threads into the scripture view as
 * annotations. Verse assignment and annotation lookup are both handed to that project's
 * ParatextCommentManager, and the change event fires only for scripture-type projects.
 */
using System;
using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.TagIcons;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;

namespace Paratext.InternalShared.ProjectComments
{
    public class CommentAnnotationSource : AnnotationSource
    {
        public static readonly CommentAnnotationSource Instance = new CommentAnnotationSource();

        CommentAnnotationSource() // Singleton
        { }

        #region I implement AnnotationSource
        
        const string unreadNoteInScrView = "span.unread img { background-color: #ffff99; position: relative; bottom: -1px; /* negative of border-width to align baseline */ border-width: 1px; border-style: solid; border-color: #808080; }";
        const string readNoteInScrView = "span.read img { background-color: transparent; position: relative; bottom: 0px; border-width: 0px; border-style: none; }";
        const string toDoStyle = ".annot_comment_todo { border-bottom: 1px dashed #888888; }";
        const string doneStyle = ".annot_comment_done { border-bottom: 1px dashed #888888; }";

        internal void OnAnnotationsChanged(ScrText scrText)
        {
            // Null and non-scripture projects raise no event.
            if (scrText == null || !scrText.Settings.TranslationInfo.Type.IsScripture())
                return;
            AnnotationsChanged?.Invoke(this, new AnnotationsChangedEventArgs(scrText));
        }

        /// <summary>
        /// usfmSource is ignored; the manager works from the verse list alone.
        /// </summary>
        public void AssignVerses(ScrText scrText, List<VerseRef> verses, object usfmSource)
        {
            ParatextCommentManager manager = ParatextCommentManager.Get(scrText);
            manager.AssignVerses(verses);
        }

        public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef, string usfm)
        {
            return GetAnnotations(scrText, verseRef);
        }

        public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef)
        {
            ParatextCommentManager manager = ParatextCommentManager.Get(scrText);
            // Yielded lazily, so the manager is queried only when the caller enumerates.
            foreach (var annotation in manager.GetAnnotations(verseRef))
                yield return annotation;
        }

        public string GetCss(double zoom)
        {
            // zoom has no effect; the same four rules come back each time, separated by newlines.
            return toDoStyle + Environment.NewLine + doneStyle + Environment.NewLine +
                    unreadNoteInScrView + Environment.NewLine + readNoteInScrView + Environment.NewLine;
        }

        public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;

        #endregion I implement AnnotationSource

        #region Style properties

        public bool MaintainSelectionsOnWordBoundaries
        {
            // True keeps note selections on whole words; the consultant notes source returns false
            // here.
            get { return true; }
        }

        public bool AdjustForDuplicateSpaces
        {
            get { return false; }
        }

        public bool AllowAtEndOfEditableText
        {
            get { return false; }
        }

        #endregion Style properties
    }
}
