using System;
using System.Collections.Generic;
using System.Linq;
using PtxUtils;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.Users;
using SIL.Scripture;

namespace Paratext.Checks
{
	/// <summary>
	/// A small tool to help record the CheckingStatus of checks that have been run.
	/// </summary>
	public class CheckingStatusRecorder
	{
		private readonly ScrText scrText;

		/// <summary>
		/// All existing denials for the project
		/// </summary>
		protected ErrorMessageDenials denials;

		private CheckingStatuses checkingStatuses;
		// Indicates whether or not the current user can alter the checking status in the specified project.
		private bool canEdit;

		private readonly Dictionary<string, string> md5s = new Dictionary<string, string>();
		private readonly Dictionary<string, int> runningErrorCount = new Dictionary<string, int>();
		private readonly Dictionary<string, int> runningDeniedErrorCount = new Dictionary<string, int>();
		private class ListStateInfo
		{
			public int Count { get; set; }
			public VerseListItem LastItem { get; set; }
		}

		private Dictionary<IReadOnlyList<VerseListItem>, ListStateInfo> previousVerseListStates = new Dictionary<IReadOnlyList<VerseListItem>, ListStateInfo>();

		public CheckingStatusRecorder(ScrText scrText)
		{
			if (scrText.IsResourceProject)
			{
				throw new ArgumentException("Can not record checking results for a resource");
			}
			this.scrText = scrText;
		}

		private void RecordCheck(int bookNum, string checkName, int errorCount, int deniedErrorCount)
		{
			var bookID = Canon.BookNumberToId(bookNum);
			// The hash is taken once per book for the life of this recorder, so text edited
			// between runs keeps the first hash.
			if (!md5s.ContainsKey(bookID))
			{
				md5s.Add(bookID, StringUtils.FindHashHex(scrText.GetText(bookNum), 0));
			}
			checkingStatuses.PutCheckingStatus(new CheckingStatus(bookID, checkName, md5s[bookID], errorCount, deniedErrorCount));
		}

		/// <summary>
		/// Record the idea that a check has been run, and no problems were found.
		/// </summary>
		public void RecordSuccessfulCheck(int bookNum, Enum<CheckType> checkType, int deniedErrorCount)
		{
			// Denials, statuses and permissions load lazily on first use. A null denial set is
			// taken to mean not yet loaded.
			if (denials == null)
				Initialize();

			if (!canEdit)
				return;

			RecordCheck(bookNum, checkType.ToString(), 0, deniedErrorCount);
		}

		/// <summary>
		/// Record the idea that a check has been run, and found problems.
		/// </summary>
		/// <remarks>This overload facilitates the common case that a checking process adds new items to a list until it runs
		/// out of steam (due to the list running out of room). In this case, a check may be rerun multiple times until no
		/// additional errors are found, and each of those multiple checks should record their progress. Rather than relying
		/// on the process to track the errors found in successive runs or requiring the other overload to be called after the
		/// final run and only passing the new errors, this overload takes the full list as it currently exists and uses an internal
		/// record of previously passed lists to determine what's new and what's old. The reason this works well is that a check
		/// will never remove an item from the list - only add items to the list. This method actually makes use of this fact in the
		/// most efficient way possible.
		/// </remarks>
		public void RecordOneCheck(IReadOnlyList<VerseListItem> errorList, int bookNum, Enum<CheckType> checkType)
		{
			if (denials == null)
				Initialize();

			if (!canEdit)
				return;

			ListStateInfo listStateInfo;
			// Lists are keyed by reference, so a caller that reuses one list object across runs
			// keeps its progress. A new list starts counting from zero.
			if (!previousVerseListStates.TryGetValue(errorList, out listStateInfo))
				previousVerseListStates[errorList] = listStateInfo = new ListStateInfo { Count = 0 };
			else if (errorList.Count < listStateInfo.Count //e.g., if the user had selected a character to check that didn't exist before and then deleted that character elsewhere, the list would now be smaller than the last time it was checked.
				|| (listStateInfo.Count > 0 && (object)errorList[listStateInfo.Count - 1] != (object)listStateInfo.LastItem )) // e.g., the UI is keeping a single object for the list, but clearing it out each time a new check is run. Also handles case where list has been cleared out below the current count.
			{
				listStateInfo.Count = 0;
			}

			var bookID = Canon.BookNumberToId(bookNum);
			var checkName = checkType.ToString();
			var sentinelKey = bookID + " " + checkName;
			int cumErrors;
			int cumDenied;

			// When the last item is an overflow marker (no selection, message starting with "##
			// "), every new item is counted as an error and no denials are checked. An unchanged
			// overflowing list records nothing.
			if (ListHasOverflow(errorList))
			{
				if (errorList.Count == listStateInfo.Count)
					return;
				cumErrors = errorList.Count - listStateInfo.Count;
				listStateInfo.Count = errorList.Count;
				cumDenied = 0;
			}
			else
			{
				// Only items past the previous count are checked, because a check only appends. An
				// earlier item for another book is never re-examined.
				if (errorList.Skip(listStateInfo.Count).Any(i => new VerseRef(i.BBBCCCVVV()).BookNum != bookNum))
					throw new InvalidOperationException("New items in errorList passed to RecordOneCheck must all be for the specified book.");

				// For example, with 3 items recorded before and 8 now, of which 2 are denied, this
				// gives 3 new errors and 2 new denied.
				cumErrors = errorList.Skip(listStateInfo.Count).Count(item => !denials.IsDenied(item.MessageID, item.Selection.VerseRef, item.Message, item.Selection.SelectedText));
				cumDenied = errorList.Count - listStateInfo.Count - cumErrors;
				listStateInfo.Count = errorList.Count;
			}
			// Totals build up per book and check across calls, so repeated runs against a list
			// that fills up add to the earlier counts instead of replacing them.
			if (runningErrorCount.ContainsKey(sentinelKey))
			{
				cumErrors += runningErrorCount[sentinelKey];
				cumDenied += runningDeniedErrorCount[sentinelKey];
			}
			runningErrorCount[sentinelKey] = cumErrors;
			runningDeniedErrorCount[sentinelKey] = cumDenied;
			RecordCheck(bookNum, checkName, cumErrors, cumDenied);
			// The last object is remembered so the next call can detect a list that was cleared
			// and refilled to the same length or beyond.
			listStateInfo.LastItem = errorList.LastOrDefault();
		}

		private static bool ListHasOverflow(IReadOnlyList<VerseListItem> errorList)
		{
			if (errorList.Count == 0)
				return false;

			var lastItem = errorList[errorList.Count - 1];
			// Ordinal comparison keeps the marker test independent of the current culture.
			return lastItem.Selection == null && lastItem.Message.StartsWith("## ", StringComparison.Ordinal);
		}

		private void Initialize()
		{
			denials = ErrorMessageDenials.Get(scrText);
			checkingStatuses = CheckingStatuses.Get(scrText);
			canEdit = scrText.Permissions.HaveRoleNotObserver;
		}
	}
}
