/*
 * Stands for a group of notes from one notes project that share a tag at a verse, shown as a
 * single icon in another project's view. It reuses CommentAnnotation for the thread but narrows
 * the selection to the verse. It always draws the tag's Resolved icon, and an icon click passes
 * the project and thread to a supplied callback.
 */
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.TagIcons;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using SIL.Scripture;
using System;

namespace Paratext.InternalShared.ProjectComments
{
    public class ConsultantNotesAnnotation : CommentAnnotation
    {
        /// <summary>
        /// Number of notes in the group, shown in the hover text.
        /// </summary>
        readonly int annotationCount;
        readonly Action<ScrText, CommentThread> showNotes;
        public ConsultantNotesAnnotation(ParatextCommentManager manager, CommentThread thread, VerseRef verseRef,
            int annotationCount, Action<ScrText, CommentThread> showNotes) : base(manager, thread, verseRef)
        {
            this.annotationCount = annotationCount;
            this.showNotes = showNotes;
        }

        public override ScriptureSelection ScriptureSelection
        {
            get
            {
                // To avoid getting multiple ScrRef spans on this note, we copy only the first part
                var verseRef = base.ScriptureSelection.VerseRef;
                return new ScriptureSelection(verseRef, "", 0, "", "");
            }
        }

        public override string Icon
        {
            get
            {
                // No Hidden check is made here, unlike the base Icon, so the icon shows whatever
                // the note's status.
                CommentTag tag = CommentTags.Get(Thread.ScrText).Get(Thread.TagIds.First());
                ITagIcon iconName = TagIconManager.GetIcon(tag.Icon, Thread.ScrText);
                return UriHelper.CreateAbsoluteUri(iconName.IconFile(TagIconType.Resolved)).ToString();
            }
        }

        public override bool Click(int button, bool onIcon, object control, Coordinates point)
        {
            // Without a callback, icon clicks are left unhandled.
            if (onIcon && showNotes != null)
            {
                showNotes(Thread.ScrText, Thread);
                return true;
            }
            return false;
        }

        public override string HoverText
        {
            get
            {
                CommentThread noteThread = Thread;
                // E.g. a count of 3 gives "Notes Project: " with the project name, then "3
                // consultant note(s) found" on a second line, before localization.
                return string.Format(NetLoc.Localizer.Str("ConsultantNotesAnnotation_1",
                    "Notes Project: {0}\n{1} consultant note(s) found"), 
                    noteThread.ScrTextName, annotationCount);
            }
        }
    }
}
