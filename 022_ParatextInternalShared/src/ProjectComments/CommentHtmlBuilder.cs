/*
 * Static helpers that turn note data into display pieces. They give a localized message for a
 * merge-conflict note, a CSS class name and tooltip for a note tag, and the conflict-resolution
 * choices open to the current user. GetTagClassName relies on GetTagIconForUser, which replaces
 * the icon type with Hidden or Locked depending on the note's status and the user's permissions.
 */
using System;
using System.Text;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.TagIcons;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.InternalShared.ProjectComments
{
    public sealed class CommentHtmlBuilder
    {
        private static readonly string verseTextConflictStr = NetLoc.Localizer.Str("CommentHtmlBuilder_1",
            "Conflicting changes were made to the verse text.");
        private static readonly string invalidVersesStr = NetLoc.Localizer.Str("CommentHtmlBuilder_2",
            "Changes made to a chapter could not be merged because some verse numbers were invalid.");
        private static readonly string verseBridgeDifferencesStr = NetLoc.Localizer.Str("CommentHtmlBuilder_3",
            "Changes made to a chapter could not be merged because verse bridging was different.");
        private static readonly string duplicateVersesStr = NetLoc.Localizer.Str("CommentHtmlBuilder_4",
            "Changes made to a chapter could not be merged because there were duplicate verses.");
        private static readonly string readErrorStr = NetLoc.Localizer.Str("CommentHtmlBuilder_5",
            "Changes made to a chapter could not be merged because a file could not be read.");
        private static readonly string verseOrderErrorStr = NetLoc.Localizer.Str("CommentHtmlBuilder_6",
            "Changes made to a chapter could not be merged because verses were not in the same order.");
        private static readonly string studyBibleChangeConflictStr = NetLoc.Localizer.Str("CommentHtmlBuilder_7",
            "Conflicting Study Bible changes were made. Type of change: {0}");
        private static readonly string studyBibleOverlappingChangesStr = NetLoc.Localizer.Str("CommentHtmlBuilder_8",
            "Overlapping Study Bible changes were made. Types of changes: {0} and {1}");
        private static readonly string studyBibleChangeDeleteConflictStr = NetLoc.Localizer.Str("CommentHtmlBuilder_9",
            "A Study Bible {0} was both changed and deleted.");
        private static readonly string unknownConflictStr = NetLoc.Localizer.Str("CommentHtmlBuilder_10",
            "Send/Receive was unable to merge conflicting changes to the text.");

        public static string ConflictMessage(Comment comment)
        {
            // Checked in turn. Only the three Study Bible types insert ConflictMessageDetails into
            // their text, and any conflict type not listed gets the general Send/Receive message.
            if (comment.ConflictType == NoteConflictType.VerseTextConflict)
                return verseTextConflictStr;
            if (comment.ConflictType == NoteConflictType.InvalidVerses)
                return invalidVersesStr;
            if (comment.ConflictType == NoteConflictType.VerseBridgeDifferences)
                return verseBridgeDifferencesStr;
            if (comment.ConflictType == NoteConflictType.DuplicateVerses)
                return duplicateVersesStr;
            if (comment.ConflictType == NoteConflictType.ReadError)
                return readErrorStr;
            if (comment.ConflictType == NoteConflictType.VerseOrderError)
                return verseOrderErrorStr;
            if (comment.ConflictType == NoteConflictType.StudyBibleChangeConflict)
                return string.Format(studyBibleChangeConflictStr, comment.ConflictMessageDetails);
            if (comment.ConflictType == NoteConflictType.StudyBibleOverlappingChanges)
                return string.Format(studyBibleOverlappingChangesStr, comment.ConflictMessageDetails);
            if (comment.ConflictType == NoteConflictType.StudyBibleChangeDeleteConflict)
                return string.Format(studyBibleChangeDeleteConflictStr, comment.ConflictMessageDetails);

            return unknownConflictStr;
        }

        /// <summary>
        /// Calculates the class name given the status of the tag in comment manager and sets the tooltip
        /// based on the current tag number.
        /// </summary>
        public static string GetTagClassName(CommentThread item, string iconTypeStr, Enum<NoteStatus> status,
            int tagNumber, ScrText scrText, out string tooltip)
        {
            StringBuilder sb = new StringBuilder();
            // Tag number 0 is looked up as tag 1.
            if (tagNumber == 0)
                tagNumber = 1;
            // The result is icon type, project name and tag CSS id joined by underscores. E.g. an
            // open note with an empty iconTypeStr, for a user with an editing role, gives the
            // Resolved icon type's text, "_", the ScrTextName, "_" and the tag's CssId.
            sb.Append(GetTagIconForUser(status, !string.IsNullOrEmpty(iconTypeStr) ? iconTypeStr : TagIconType.Resolved.ToString(), scrText));
            sb.Append('_');
            CommentTag tag = CommentTags.Get(item.ScrText).Get(tagNumber);
            sb.Append(item.ScrTextName).Append('_').Append(tag.CssId);
            tooltip = tag.Name;
            return sb.ToString();
        }

        internal static string GetTagIconForUser(Enum<NoteStatus> status, string iconTypeStr, ScrText scrText)
        {
            // Resolved notes hide their icon before permissions are even checked.
            if (status == NoteStatus.Resolved)
                return TagIconType.Hidden.ToString();

            bool isGlobalNoteType =  scrText.Settings.TranslationInfo.Type.IsGlobalNoteType();
            // Users without a role above observer get Locked, except in global note-type projects,
            // where the requested icon type is kept.
            if (!(scrText.Permissions.HaveRoleNotObserver || isGlobalNoteType))
                return TagIconType.Locked.ToString();

            return iconTypeStr;
        }

        public static ConflictResolutionOptions GetResolutionOptions(CommentThread thread)
        {
            // Offers nothing for a missing thread or for a verse reference that is invalid or
            // default.
            if (thread == null)
                return ConflictResolutionOptions.None;
            if (!thread.VerseRef.Valid || thread.VerseRef.IsDefault)
                return ConflictResolutionOptions.None;
            VerseRef verseRef = thread.VerseRef;
            ScrText scrText = thread.ScrText;
            // Because && binds tighter than ||, resolved threads give None for everyone, while an
            // administrator skips the assigned-user and edit-permission checks that apply to other
            // users.
            if (thread.Status == NoteStatus.Resolved || (thread.AssignedUser != scrText.User.Name ||
                !scrText.Permissions.CanEdit(verseRef.BookNum, verseRef.ChapterNum)) &&
                !scrText.Permissions.AmAdministrator)
                return ConflictResolutionOptions.None;

            // The project's current verse USFM must equal the first comment's stored verse after
            // space regularization; if they differ, nothing is offered.
            string acceptVerseText = scrText.Parser.GetVerseUsfmText(verseRef, true, true);
            string commentVerseText = thread.Comments[0].Verse;
            if (acceptVerseText != UsfmToken.RegularizeSpaces(commentVerseText))
                return ConflictResolutionOptions.None;

            if (scrText.Settings.IsStudyBibleAdditions)
            {
                // In Study Bible additions projects, the first comment's accepted change must
                // match a recorded operation; with no accepted change, Guid.Empty is looked up
                // instead.
                var operation = scrText.StudyBibleOperations.FindById(thread.Comments[0].AcceptedUsfmModify?.Guid ?? Guid.Empty);
                if (operation == null)
                    return ConflictResolutionOptions.None;
            }

            // Once every check passes, Accept is always offered, and Edit is added as a flag when
            // a merged USFM text can be built.
            var result = ConflictResolutionOptions.Accept;

            string customText = CommentEditHelper.GetMergedUsfm(thread);
            if (customText != null)
                result |= ConflictResolutionOptions.Edit;

            return result;
        }
    }
}
