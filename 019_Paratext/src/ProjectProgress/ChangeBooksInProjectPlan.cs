/*
 * Asks whether books added to or removed from a project plan should also change the planned books
 * tracked in Assignments and Progress, and saves the change if the user agrees. Both methods
 * return at once for project types whose NeedOwnProjectLicense is false. Each method edits
 * PlannedBooks inside UpdateLock and calls Save only after the lock is released.
 */
using NetLoc;
using Paratext.Data.ProjectProgress;
using PtxUtils;
using SIL.Scripture;
using System.Collections.Generic;
using System.ComponentModel;
using Paratext.Data;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// Utility class to encapsulate the process of adding or removing books from the project plan,
    /// which may cause us to suggest adding or removing those books from assignments and progress.
    /// Mainly here to simplify testing.
    /// </summary>
    public class ChangeBooksInProjectPlan
    {
        /// <summary>
        /// The books are added only on Yes, which the question text marks as recommended.
        /// </summary>
        public virtual void Add(IComponent owner, BookSet addedBooks, ProjectProgressInfo progress)
        {
            if (!progress.ScrText.Settings.TranslationInfo.Type.NeedOwnProjectLicense())
                return;

            // The books appear in the message as their ids joined by ", ".
            if (Alert.Show(owner,
                string.Format(Localizer.Str("ChangeBooksInProjectPlan_1", "Do you want to track progress for the following book(s) in Assignments and Progress? (recommended)\n\n{0}\n\nChoose No if you do not intend to track progress for the book(s) above.\n\nYou can change this later using the Books tab in Project properties. Books included in the Project Plan are counted as part of the total estimated effort."), string.Join(", ", addedBooks.SelectedBookIds)),
                Localizer.Str("ChangeBooksInProjectPlan_2", "Add book(s) to Project Plan") + ": " + progress.ScrText.Name,
                AlertButtons.AllowNo, AlertLevel.Warning) == AlertResult.Yes)
            {
                using (progress.UpdateLock())
                {
                    progress.PlannedBooks.Add(addedBooks);
                }
                // Save runs outside the using block, so it runs after the update lock has been
                // released.
                progress.Save();
            }
        }

        public void Remove(IComponent owner, BookSet removedBooks, ProjectProgressInfo progress)
        {
            if (!progress.ScrText.Settings.TranslationInfo.Type.NeedOwnProjectLicense())
                return;

            // The question asks whether to keep tracking, so removal happens on No. No is the
            // answer the text recommends and, passed as the second button, the default.
            if (Alert.Show(owner,
                    string.Format(Localizer.Str("ChangeBooksInProjectPlan_3", "Do you want to track progress for the following book(s) in Assignments and Progress?\n\n{0}\n\nChoose No if you do not intend to track progress for the book(s) above. (recommended)\n\nYou can change this later using the Books tab in Project properties. Books included in the Project Plan are counted as part of the total estimated effort."), string.Join(", ", removedBooks.SelectedBookIds)),
                    Localizer.Str("ChangeBooksInProjectPlan_4", "Remove book(s) from Project Plan") + ": " + progress.ScrText.Name,
                    AlertButtons.AllowNo, AlertLevel.Warning, AlertDefaultButton.Second) == AlertResult.No)
            {
                using (progress.UpdateLock())
                {
                    progress.PlannedBooks.Remove(removedBooks);
                }
                progress.Save();
            }
        }

    }
}
