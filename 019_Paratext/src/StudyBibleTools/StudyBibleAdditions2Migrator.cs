using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.StudyBibleTools
{
    /// <summary>
    /// Holds code to migrate study bible additions to the format used by version 9.4
    /// </summary>
    public static class StudyBibleAdditions2Migrator
    {
        /// <summary>
        /// Migrates the specified project to the latest file format (for 9.4)
        /// </summary>
        public static void MigrateFileFormat(ScrText scrText)
        {
            // A project already in the split layout is left untouched, so running the migration
            // again does nothing.
            if (scrText.StudyBibleOperations.IsSplitFileFormat)
                return;

            // Ensure the folder exists and save all:
            scrText.FileManager.CreateDirIfNotExist("Additions");

            // The old single file is deleted below, so any additions must first be written to the
            // split layout or they would be lost.
            var saveWithoutUpdate = scrText.StudyBibleOperations.AllAdditionsCount > 0;
            if (saveWithoutUpdate)
            {
                scrText.StudyBibleOperations.Save(-1, true);   // Force the split file format
                // Reload so the in-memory additions match what was just written in the split
                // layout.
                scrText.StudyBibleOperations.Reload();
            }

            // Remove the old file
            scrText.FileManager.Delete("StudyBibleAdditions.xml");

            // Lift loose locks on the split directory, so the reconstruction worker doesn't fail
            var lck = WriteLockManager.Default.ObtainLock(WriteScope.ProjectFile(scrText, "Additions"), "", null, false);
            // ObtainLock can return null when no lock is granted, so the release is skipped then.
            lck?.ReleaseAndNotify(null);
        }


        /// <summary>
        /// Performs all the migration steps and confirms the changes to a Hg repository.
        /// </summary>
        public static void MigrateAndConfirm(ScrText scrText)
        {
            // Only study Bible additions projects are migrated; a null project is ignored.
            if (scrText == null || !scrText.Settings.IsStudyBibleAdditions)
                return; // Nothing to do

            // Commit unsaved changes before update
            var rev = VersioningManager.Get(scrText);
            // This commit gives a revision holding the project as it was before migration, kept
            // apart from the migration's own edits.
            rev.Commit(Localizer.Str("Before updating to Paratext 9.4 Study Bible Additions format"), true, false); // Force a Hg commit

            //
            // STEP 1: Ensure the data format is updated - to what we were using before adjacent additions changes
            //
            MigrateFileFormat(scrText);

            //
            // STEP 2: Fix word-attached notes and adjacent paragraphs - requires (1) above and the code below:
            //
            MigrateWordAttachedNotes(scrText);
            // Anchors are updated after word-attached notes become selection attachments and after
            // the split format exists, as the step 2 comment says.
            StudyBibleOperations.UpdateNoteAttachments(scrText);
            StudyBibleOperations.UpdateSidebarAttachments(scrText);

            // Merging runs after the anchor updates, so additions are grouped by their updated
            // attachments.
            MigrateAdjacentParagraphs(scrText);
            // Raising the minimum version stops older Paratext versions that lack adjacent
            // additions ordering from opening the migrated data.
            scrText.Settings.MinParatextDataVersion = ParatextInfo.MinParatextVersionSupportingAdjacentAdditionsOrdering;
            scrText.Save(); // Force save to Settings.xml

            //
            // Final Step: Force Hg commit: (causes recompile of additions, and mirror repos update etc.)
            //
            rev.Commit(Localizer.Str("After updating to Paratext 9.4 Study Bible Additions format"), true, false); // Force a Hg commit
            // In a shared project, other users get the new layout only after a Send/Receive, so
            // the user is told and prompted.
            if (scrText.IsProjectShared)
            { 
                var msg = Localizer.Str("You must now Send/Receive this project: ") + scrText.Name;
                Alert.Show(msg, Localizer.Str("Send/Receive: ") + scrText.Name);
                Paratext.Repository.SendReceiveProjectsForm.CoaxUserToDoASendReceive(new[] { scrText }, false, true);
            }
            Alert.Show(string.Format(Localizer.Str("{0}: Update to latest Study Bible format complete."), scrText.Name), Localizer.Str("Paratext"));
        }




        public static void MigrateWordAttachedNotes(ScrText scrText)
        {
            Paratext.Data.StudyBible.StudyBibleOperations.UpdateWordAttachedNotesToSelectionAttachments(scrText);
        }



        public static void MigrateAdjacentParagraphs(ScrText scrText)
        {
            // Only verses with two or more added paragraphs can hold duplicates, so verses with a
            // single paragraph are skipped.
            var verseAdditionsToCombine = scrText.StudyBibleOperations.AllAdditions
                .Where(a => a.Type == ModificationType.AddParagraph)
                .GroupBy(a => a.Attachment.VerseRefStr)
                .Where(g => g.Count() >= 2);
            
            foreach (var verseAdditions in verseAdditionsToCombine)
            {
                CombineAdjacentAddedParagraphs(scrText, verseAdditions.ToList());
            }
            
            // Saved even when nothing was merged, which again writes the split layout.
            scrText.StudyBibleOperations.Save(-1, true);
        }


        /// <summary>
        /// Combines adjacent added paragraphs.
        /// </summary>
        /// <param name="verseAdditions">The verse additions.</param>
        private static void CombineAdjacentAddedParagraphs(ScrText scrText, IEnumerable<UsfmModify> verseAdditions)
        {
            // Combines duplicate paragraph additions
            var duplicateAdditions = verseAdditions
                .GroupBy(a => $"{a.Attachment.UsfmMarker}_{a.Attachment.DuplicatesTotal}_{a.Attachment.DuplicatesIndex}")
                .Where(g => g.Count() > 1);
            // Additions with the same marker, duplicate total and duplicate index sit at the same
            // place. For example, two "p_1_0" paragraphs become one.
            foreach (var additionGroup in duplicateAdditions)
            {
                var modify = additionGroup.First();
                foreach (var modification in additionGroup.Skip(1))
                {
                    // Content is appended in group order, so the first addition's text comes first
                    // and later texts follow it.
                    modify.SetUsfmContent(modify.UsfmContent + modification.UsfmContent, scrText, modification.Attachment.BookNum, true);
                    scrText.StudyBibleOperations.RemoveAddition(modification);
                }
            }
        }
    }
}
