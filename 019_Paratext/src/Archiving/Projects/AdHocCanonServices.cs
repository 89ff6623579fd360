using Paratext.Base.Archiving;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using PtxUtils;
using System.Linq;
using NetLoc;
using SIL.Scripture;

namespace Paratext.Archiving.Projects
{
    #region AdHocCanonsServices
    /// <summary>
    /// These services are to be used to create an AdHoc canon (a CanonsData containing a single custom canon with a set of books present or planned) to be
    /// handed off to an archiving class that needs a custom canon to determine which books to process
    /// </summary>
    internal static class AdHocCanonServices
    {
        #region Nested Classes

        /// <summary>
        /// This is a common custom canon for the ad hoc canon(s)
        /// </summary>
        internal class AdHocCanon : CustomCanon
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public AdHocCanon() : base()
            {}
        }


        /// <summary>
        /// This canon derives from its base ad hoc canon class and adds creation methods that look at books present to create the canon
        /// </summary>
        internal class AdHocCanonBooksPresentBased : AdHocCanon
        {
            /// <summary>
            /// Builds a CanonsData holding one canon of the books the project has. Non-canonical
            /// books are included only when includePeripherals is true.
            /// </summary>
            internal static CanonsData Create(ScrText scrText, bool includePeripherals)
            {
                CanonsData canonsData = new CanonsData();
                AdHocCanonBooksPresentBased adHocCanon = new AdHocCanonBooksPresentBased() { Name = "AdHocCanon_BooksPresent" };
                // The suffix gives the two peripheral variants different names.
                adHocCanon.Name += includePeripherals ? "_IncludePeripherals" : "_ExcludePeripherals";

                foreach (int bookNum in SIL.Scripture.Canon.AllBookNumbers)
                    if (includePeripherals || SIL.Scripture.Canon.IsCanonical(bookNum))
                        if (scrText.BookPresent(bookNum, false))
                        {
                            string bookId = SIL.Scripture.Canon.BookNumberToId(bookNum);

                            adHocCanon.Books.Add(bookId);
                            // Default is set only once a book has been added, so a project with no
                            // matching books yields a non-default canon.
                            adHocCanon.Default = true;
                        }

                canonsData.Canons.Add(adHocCanon);

                return canonsData;
            }
        }


        /// <summary>
        /// This canon derives from its base ad hoc canon class and adds creation methods that look at planned books to create the canon
        /// </summary>
        internal class AdHocCanonPlannedBooksBased : AdHocCanon
        {
            #region Methods

            internal static CanonsData Create(ProjectProgressInfo progressHelper, int mininumStageComplete, bool reselectBooks = false)
            {
                CanonsData canonsData = new CanonsData();

                BookSet booksNotPlanned = new BookSet(progressHelper.ScrText.Settings.BooksPresentSet);
                booksNotPlanned.Remove(progressHelper.PlannedBooks);

                // Only canonical books count toward the prompt, even though non-canonical books
                // may also be outside the plan.
                int countBooksNotPlanned = booksNotPlanned.SelectedBookNumbers.Count(SIL.Scripture.Canon.IsCanonical);

                // When present canonical books lie outside the plan, the user is asked first. Any
                // answer other than yes returns a CanonsData with no canon.
                if ((countBooksNotPlanned > 0) && !reselectBooks) 
                    if (Alert.Show(string.Format(Localizer.Str("AdHocCanonServices_1", "There are {0} books in the project that are not in the project plan.\n\nDo you want to continue this export using the planned books?"), countBooksNotPlanned),
                        Localizer.Str("AdHocCanonServices_2", "Paratext"), AlertButtons.YesNo, AlertLevel.Question, AlertDefaultButton.Button1, false) != AlertResult.Positive)
                        return canonsData;

                AdHocCanonPlannedBooksBased adHocCanon = new AdHocCanonPlannedBooksBased() { Name = "AdHocCanon_PlannedBooks" };

                // Only canonical book numbers above zero qualify.
                foreach (int bookNum in progressHelper.PlannedBooks.SelectedBookNumbers.Where(bookNum => (bookNum > 0) && SIL.Scripture.Canon.IsCanonical(bookNum)))
                    if (progressHelper.ScrText.BookPresent(bookNum, false))
                        if (BundleCreatorServices.IncludingBooksCompletedAtStage(mininumStageComplete) || progressHelper.IsCompleteAtStage(mininumStageComplete, bookNum))
                        {
                            string bookId = SIL.Scripture.Canon.BookNumberToId(bookNum);

                            adHocCanon.Books.Add(bookId);
                        }

                // Unlike the books-present canon, Default is set even when no book qualified.
                adHocCanon.Default = true;
                canonsData.Canons.Add(adHocCanon);

                return canonsData;
            }
            #endregion
        }
        #endregion
    }
    #endregion
}
