using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using PtxUtils;
using System.Linq;
using SIL.Scripture;
using System;

namespace Paratext.Checking
{
    /// <summary> Calling RecordOneCheck() or RecordSuccessfulCheck() with each chapter we process will keep
    /// track of the number of errors and the number of successful checks for a given checktype and update that
    /// in CheckingStatus.xml.  This is used to determine whether the Text Checking button on the toolbar needs to have
    /// a check mark or not.
    /// </summary>
    public class CheckingStatusRecorder
    {
        private readonly ScrText scrText;
        internal ErrorMessageDenials denials;
        private CheckingStatuses checkingStatuses;
        private bool canEdit;

        /// <summary>Keys are BookIds, values are hashes of the book text</summary>
        private readonly Dictionary<string, string> md5s = new Dictionary<string, string>();

        /// <summary>Keys are full check names "BookId CheckType"; unfortunately, this is so that it matches the format in CheckingStatus.xml.</summary>
        private readonly Dictionary<string, int> runningErrorCount = new Dictionary<string, int>();

        /// <summary>Keys are full check names "BookId CheckType"; unfortunately, this is so that it matches the format in CheckingStatus.xml.</summary>
        private readonly Dictionary<string, int> runningDeniedErrorCount = new Dictionary<string, int>();

        private Dictionary<IReadOnlyList<VerseListItem>, ListStateInfo> previousVerseListStates = new Dictionary<IReadOnlyList<VerseListItem>, ListStateInfo>();

        public CheckingStatusRecorder(ScrText scrText)
        {
            if (scrText.IsResourceProject)
                throw new ArgumentException("Can not record checking results for a resource");
            this.scrText = scrText;
        }

        /// <summary>
        /// The book hash is computed once per recorder, so later edits to the book are not
        /// reflected in what this recorder stores.
        /// </summary>
        private void RecordCheck(int bookNum, string checkName, int errorCount, int deniedErrorCount)
        {
            string bookId = Canon.BookNumberToId(bookNum);
            if (!md5s.ContainsKey(bookId))
            {
                md5s.Add(bookId, StringUtils.FindHashHex(scrText.GetText(bookNum), 0));
            }

            checkingStatuses.PutCheckingStatus(new CheckingStatus(bookId, checkName, md5s[bookId], errorCount, deniedErrorCount));
        }

        /// <summary>
        /// Record data for a check and book that has run and found no errors.
        /// This should be called after successfully running a check. Checks can run asynchronously so
        /// we should not call this unless the book number requested still matches what will be set in
        /// the view.
        /// </summary>
        /// <param name="checkType">Type of check, one of the CheckType enums.</param>
        /// <param name="deniedErrorCount">The number of errors that the user has denied</param>
        public void RecordSuccessfulCheck(int bookNum, Enum<CheckType> checkType, int deniedErrorCount)
        {
            // Initialization is deferred to first use; canEdit is read once, so a later change of
            // role is not seen.
            if (denials == null) Initialize();
            if (!canEdit) return;

            RecordCheck(bookNum, checkType.ToString(), 0, deniedErrorCount);
        }

        /// <summary>
        /// Record data for a check and book that is running.
        /// </summary>
        /// <param name="errorList">The list of errors so far</param>
        /// <param name="bookNum">Book number of the check</param>
        /// <param name="checkType">Type of check, one of the CheckType enums.</param>
        //
        // Because we are running checks sometimes in the background asynchronously and this function is stateful
        // we need to be careful to work correctly in the face of check runs that finish out of order.
        public void RecordOneCheck(IReadOnlyList<VerseListItem> errorList, int bookNum, Enum<CheckType> checkType)
        {
            // Don't initialize with the project on the constructor because it creates a circular reference through
            // IPanelInfo.ScrText
            if (denials == null) Initialize();
            // Observers and users without edit rights record nothing.
            if (!canEdit) return;

            // Lists are keyed by reference, so a new list instance starts from zero even with the
            // same contents.
            if (!previousVerseListStates.TryGetValue(errorList, out ListStateInfo info))
            {
                // We have not ever recorded status for this error list before, so set our initial state.
                previousVerseListStates[errorList] = info = new ListStateInfo
                {
                    Count = 0,
                };
            }
            else if (errorList.Count < info.Count || info.Count > 0 && errorList[info.Count - 1] != info.LastItem)
            {
                // The error list is no longer as long as it was.  At some point it must have been labeled with the wrong book.
                // Or else, something else must have changed that we don't understand.
                info.Count = 0;
            }

            string bookId = Canon.BookNumberToId(bookNum);
            string checkName = checkType.ToString();
            string tag = bookId + " " + checkName;
            int additionalErrors;
            int additionalDenied;

            // An overflow list counts every new entry, including the marker, as an error, and denials
            // are not applied.
            if (ListHasOverflow(errorList))
            {
                // The overflow indicator supersedes the previous errors that it replaces.
                if (errorList.Count == info.Count)
                    return;
                // The following line uses info.Count before overwriting it
                additionalErrors = errorList.Count - info.Count;
                info.Count = errorList.Count;
                additionalDenied = 0;
            }
            else
            {
                // Some lambda functions can't occur in 'assert' so we use this ugly test
                if (errorList.Skip(info.Count).Any(i => new VerseRef(i.BBBCCCVVV()).BookNum != bookNum))
                    throw new InvalidOperationException("New items in errorList passed to RecordOneCheck must all be for the specified book.");
                additionalErrors = errorList.Skip(info.Count).Count(item => !denials.IsDenied(item.MessageID,
                        item.Selection.VerseRef, item.Message, item.Selection.SelectedText));
                // For example 10 new items with 7 not denied give 3 denied.
                additionalDenied = (errorList.Count - info.Count) - additionalErrors;
                info.Count = errorList.Count;
            }

            // Totals build on earlier calls with the same book and check. A list reset to zero is
            // counted again on top of those totals.
            if (runningErrorCount.ContainsKey(tag))
            {
                additionalErrors += runningErrorCount[tag];
                additionalDenied += runningDeniedErrorCount[tag];
            }

            runningErrorCount[tag] = additionalErrors;
            runningDeniedErrorCount[tag] = additionalDenied;
            RecordCheck(bookNum, checkName, additionalErrors, additionalDenied);
            // Stored last, so the next call can tell whether the list was replaced.
            info.LastItem = errorList.LastOrDefault();
        }

        /// <summary>
        /// Return true if the last item of the list is a special "Too many errors" message overflow.
        /// </summary>
        static bool ListHasOverflow(IReadOnlyList<VerseListItem> errorList)
        {
            if (errorList.Count == 0)
                return false;
            VerseListItem lastItem = errorList[errorList.Count - 1];
            // The overflow entry is the only one with no selection and a message that starts with
            // "## ".
            return lastItem.Selection == null && lastItem.Message.StartsWith("## ", StringComparison.Ordinal);
        }

        /// <summary>
        /// Set up the denials, the checking statuses and the edit permission needed to record checks.
        /// </summary>
        void Initialize()
        {
            denials = ErrorMessageDenials.Get(scrText);
            checkingStatuses = CheckingStatuses.Get(scrText);
            canEdit = scrText.Permissions.HaveRoleNotObserver;
        }

        /// <summary>State information from the last time we recorded a checking status for a verse list</summary>
        class ListStateInfo
        {
            /// <summary>The number of items in the list when we last recorded a checking status for this list</summary>
            public int Count { get; set; }

            /// <summary>The last item in the list when we last recorded a checking status for this list</summary>
            public VerseListItem LastItem { get; set; }
        }
    }
}
