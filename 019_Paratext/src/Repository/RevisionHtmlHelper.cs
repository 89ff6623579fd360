using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using static Paratext.Data.Repository.Hg;
using PtxUtils;
using PtxUtils.Progress;
using Adaptor;

namespace Paratext.Repository
{
	/// <summary>
	/// This class is intended to be used by any object that needs to construct
	/// Html representing the details of a revision.
	/// </summary>
	public class RevisionHtmlHelper : IDisposable
	{
		HgRevisionCollection allRevisions;
		RevisionHtmlOptions options;
		IHtmlEditorAdaptor htmlEditor;

		RevisionInfoLoader revisionLoader;

		/// <summary>
		/// RevisionHtmlHelper constructor
		/// </summary>
		public RevisionHtmlHelper(HgRevisionCollection allRevisions, RevisionHtmlOptions options,
			IHtmlEditorAdaptor htmlEditor)
		{
			this.allRevisions = allRevisions;
			this.options = options;
			this.htmlEditor = htmlEditor;

			if (options.AllowDetailedBookChangeStats)
			{
				revisionLoader = new RevisionInfoLoader(allRevisions);
				revisionLoader.BookChangesLoaded += revisionLoader_BookChangesLoaded;
			}
		}

		/// <summary>
		/// Implement the Dispose pattern on this class
		/// </summary>
		public void Dispose()
		{
			// Stops and joins the background thread. The event handler is not detached, so
			// callbacks already marshalled to the UI thread may still run after Dispose.
			if (revisionLoader != null)
				revisionLoader.Stop();
		}

		/// <summary>
		/// RevisionHtmlHelper supports running an optional background thread to load
		/// detailed change information about each revision. When a new set of revisions
		/// is to be processed, this function should be called to empty the queue such
		/// that the background thread then finishes and goes back to waiting for new
		/// Load calls.
		/// </summary>
		public void ClearLoadQueue()
		{
			if (revisionLoader != null)
				revisionLoader.ClearQueue();
		}

		/// <summary>
		/// Get the Html to display
		/// </summary>
		public string GetItemHtml(HgRevision hgrev, bool isExpanded, bool displayUserName)
		{
			// Note: intentionally NOT setting style width to 100% here since if
			// the HTML control already has a scroll bar, the extra length causes output in
			// horizontal scrolling region to become truncated.
			var html = new StringBuilder();
			html.Append("<td aria-expanded='").Append(isExpanded ? "true" : "false").Append("'>");

			DateTimeOffset myDateTimeLocal = hgrev.CommitTimeStamp.ToLocalTime();
			html.AppendFormat("<time title=\"{0}\">{1}</time>",
				myDateTimeLocal.GetHourMinAndOffset(),
				myDateTimeLocal.ToString("o").Substring(0, 10));

			if (displayUserName)
				html.Append("<cite>").Append(WebUtility.HtmlEncode(hgrev.User)).Append("</cite>");


			bool hadChangedBooks;
			string summaryHtml = GetSummaryHtml(hgrev, isExpanded, options.ShowBooksAsLinks, out hadChangedBooks);
			// A non-short-circuit & is used; both operands are plain bools, and GetSummaryHtml has
			// already run and may have queued background loading.
			if (options.ShowExpandCollapseButtons & hadChangedBooks)
			{
				AppendExpandCollapseButton(html, null, false, hgrev.Id);
			}

			var comment = hgrev.Summary.Comment;
			if (!string.IsNullOrEmpty(comment))
			{
				var revLanguageId = allRevisions.VersionedText.ScrText.Settings.LanguageID.Id;
				var escapedComment = RevisionChangeInfo.EscapeVernacularText(comment);
				// The vernacular span is tagged with the project's language id, while the
				// surrounding paragraph stays marked as English.
				escapedComment = escapedComment.Replace("<vern>", $"<vern lang='{revLanguageId}'>");
				html.Append("<p lang='en'>").Append(escapedComment).Append("</p>");
			}

			// describe merges
			if (hgrev.ParentRevNumbers.Count > 1)
			{
				string user1 = WebUtility.HtmlEncode(allRevisions.GetRevisionByLocalId(hgrev.ParentRevNumbers[0], false).User);
				string user2 = WebUtility.HtmlEncode(allRevisions.GetRevisionByLocalId(hgrev.ParentRevNumbers[1], false).User);
				html.Append($"<p class='note'>")
					.Append(string.Format(Localizer.Str("RevisionHtmlHelper_1", "Merged changes between {0} and {1}"), user1, user2))
					.Append("</p>");
			}

			// The revision changes (not notes) are placed last so that they come last in screen
			// reader readout for an expanded item
			if (!string.IsNullOrEmpty(summaryHtml))
				html.Append(summaryHtml);

			html.Append("</td>");

			return html.ToString();
		}

		/// <summary>
		/// Get the Html for the summary of this revision
		/// </summary>
		public string GetSummaryHtml(HgRevision hgrev, bool isExpanded, bool showBooksAsLinks, out bool hadChangedBooks)
		{
			if (!options.ShowSummary)
			{
				hadChangedBooks = false;
				return null;
			}

			RevisionChangeInfo info = allRevisions.GetSummaryFor(hgrev);

			StringBuilder html = new StringBuilder();
			hadChangedBooks = AppendBookChanges(html, info, isExpanded, showBooksAsLinks);
			AppendExtraFilesHtml(html, info);
			return html.ToString();
		}

		/// <summary>
		/// Static function to add html implementing the expand-collape button
		/// </summary>
		/// <param name="html">Output html stringBuilder</param>
		/// <param name="btnScrText">ScrText to use in creating url returned on click</param>
		/// <param name="expandCollapseAll">If true use the Expand/Collapse All version of split button</param>
		/// <param name="extraArgs">Extra args to pass to the button click handler</param>
		public static void AppendExpandCollapseButton(StringBuilder html, ScrText btnScrText,
			bool expandCollapseAll, string extraArgs = "")
		{
			// The weird div/href construction here is necessary since using just the href element it
			// was not possible to construct the arrow-type shape required.
			string tooltip = expandCollapseAll ? Localizer.Str("RevisionHtmlHelper_2", "Collapse All") :
				Localizer.Str("RevisionHtmlHelper_3", "Collapse");
			string altTooltip = expandCollapseAll ? Localizer.Str("RevisionHtmlHelper_4", "Expand All") :
				Localizer.Str("RevisionHtmlHelper_5", "Expand");
			string key = expandCollapseAll ? "toggleall" : "toggle";
			// With a null ScrText the href is just "toggle:" followed by the revision id, e.g.
			// "toggle:abc123". The link text is what the click handler receives.
			html.AppendFormat("<a href='{0}:{1}'>", key, btnScrText?.Guid?.ToString() + extraArgs);
			html.AppendFormat("<div class='collapse' title=\"{0}\">&#160;</div>", tooltip);
			html.AppendFormat("<div class='expand' title=\"{0}\">&#160;</div>", altTooltip);
			html.Append("</a>");
		}


		void revisionLoader_BookChangesLoaded(HgRevision revision, BookChanges changes)
		{
			// BookChangesLoaded is raised on the RevisionLoader thread. The DOM may only be
			// touched on the UI thread, so all element updates are marshalled there.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				// Make sure the doc still exists before trying to use it.
				if (htmlEditor is System.Windows.Forms.UserControl htmlControl
					&& htmlControl.IsDisposed)
				{
					return;
				}
				if (htmlEditor.DocumentHTML == null)
					return; // Window may not have loaded yet when UpdateDisplay called from RefreshAll

				// Must match the "revId:bookNum" id suffix written by AppendBookChanges;
				// changes.Number is used as the book number here. Elements missing from the
				// current page are skipped, e.g. a collapsed item or a revision no longer shown.
				string revChanges = revision.Id + ":" + changes.Number;

				var ed = htmlEditor.DocumentHTML.GetElementByID("chapters:" + revChanges);
				if (ed != null) ed.innerTextLegacy = changes.ChapterChangedString;

				ed = htmlEditor.DocumentHTML.GetElementByID("verses:" + revChanges);
				if (ed != null) ed.innerTextLegacy = changes.TotalVersesChanged.ToString();

				// Modified leaves the status span empty, matching the initial render. Unknown is
				// also skipped here, whereas the initial render would print "Added" for it.
				if (changes.Status != FileStatus.Modified && changes.Status != FileStatus.Unknown)
				{
					ed = htmlEditor.DocumentHTML.GetElementByID("status:" + revChanges);
					if (ed != null) ed.innerTextLegacy = (changes.Status == FileStatus.Removed) ?
						Localizer.Str("RevisionHtmlHelper_6", "Removed") :
						Localizer.Str("RevisionHtmlHelper_7", "Added");
				}
			});
		}

		private bool AppendBookChanges(StringBuilder html, RevisionChangeInfo changeInfo, bool isExpanded, bool showBooksAsLinks)
		{
			ScrText scrText = allRevisions.VersionedText.ScrText;

			// As of .2.2, we will only show the scripture SFM files in the summary,
			// since all the text in the summary will apply to Scripture only anyway.
			var fileChanges = changeInfo.FilesChanged
				.Where(fc => fc.Key == ProjectFileType.Book || fc.Key == ProjectFileType.Text)
				.SelectMany(fc => fc.Value).ToArray();
			// False here means no expand button is drawn for the item. Only SFM and Text changes
			// count as changed books, so a revision touching only other file types is not
			// expandable.
			if (fileChanges.Length == 0)
				return false;

			string revId = changeInfo.Revision.Id;
			bool didAnyBooks = false;
			bool needLoadBookChanges = false;
			// Books are sorted by number so the list follows canonical order, e.g. book 1 before
			// book 40, regardless of the order in FilesChanged.
			foreach (FileChange bc in fileChanges.OrderBy(bc => bc.File.BookNum))
			{
				int bookNum = bc.File.BookNum;
				if (!didAnyBooks)
				{
					html.Append("<ol>");
					didAnyBooks = true;
				}

				html.Append("<li");
				if (bc.WasUndone)
					html.Append(" class='undone'");

				html.Append('>');
				string usfmId = SIL.Scripture.Canon.BookNumberToId(bookNum);
				string bookName = CanonX.BookNumberToName(bookNum);
				if (showBooksAsLinks)
				{
					html.AppendFormat(
						"<a href='book:{0}:{1}:{2}' title=\"{3}\">{1}</a>",
						scrText.Guid,
						usfmId,
						revId,
						Localizer.Str("RevisionHtmlHelper_8", "Compare to Baseline Version"));
				}
				else
				{
					html.AppendFormat("<abbr title=\"{0}\">{1}</abbr>",
						bookName, usfmId);
				}

				if (options.AllowDetailedBookChangeStats & isExpanded)
				{
					html.AppendFormat("<span class='file'>{0}</span>", bookName);
					SIL.Scripture.ScrVers vers = scrText.Settings.Versification;
					BookChanges changes = changeInfo.GetCachedChangesForBook(bookNum);
					// Without cached changes the item keeps only its book link and name, and no
					// load is requested for it.
					if (changes == null)
					{
						// Intentionaly fill in nothing at all
						html.Append("</li>");
						continue;
					}
					// One LoadSummaryFor per revision covers every book, so the flag only records
					// whether any book is still unloaded.
					needLoadBookChanges |= (!changes.Loaded);
					string revChanges = revId + ":" + bookNum;

					// Books with a single chapter of a single verse under this versification get
					// no chapter or verse counts, only the status span.
					if (vers.GetLastChapter(bookNum) > 1 || vers.GetLastVerse(bookNum, 1) > 1)
					{
						html.Append("<span id='chapters:").Append(revChanges).Append("' class='chapters'>");
						if (changes.Loaded)
							html.Append(changes.ChapterChangedString);
						html.Append("</span>");
						html.Append("<span id='verses:").Append(revChanges).Append("' class='verses'>");
						if (changes.Loaded)
							html.Append(changes.TotalVersesChanged);
						html.Append("</span>");
					}
					html.Append("<span id='status:").Append(revChanges).Append("' class='status'>");
					if (changes.Loaded && changes.Status != FileStatus.Modified)
					{
						html.Append((changes.Status == FileStatus.Removed) ?
							Localizer.Str("RevisionHtmlHelper_9", "Removed") :
							Localizer.Str("RevisionHtmlHelper_10", "Added"));
					}
					html.Append("</span>");

					// Undone changes get no checkbox, so the same change cannot be undone twice.
					if (options.ShowUndoCheckboxes && !bc.WasUndone)
					{
						// Note - TSF sees the single quote in the single quote as the end of
						//  the text - better to use a (safe) double quote so the string goes
						//  through to the other end.
						html.AppendFormat(
							"<input type='checkbox' id=\"undo:{0}:{1}:{2}:{3}\"/>",
							scrText.Guid,
							bc.File.FilePath,
							revId,
							bookName
							);
					}
				}

				html.Append("</li>");
			}
			if (didAnyBooks)
				html.Append("</ol>");

			// revisionLoader is created only when AllowDetailedBookChangeStats is set. This call
			// is reached only when that option and isExpanded were both true for some book,
			// because needLoadBookChanges stays false otherwise.
			if (needLoadBookChanges)
				revisionLoader.LoadSummaryFor(changeInfo.Revision);

			return true;
		}

		private void AppendExtraFilesHtml(StringBuilder html, RevisionChangeInfo changeInfo)
		{
			// Sort the extra file types for display
			bool needListHead = false;
			// ChangeList is excluded along with the scripture types. Each remaining file type
			// appears once, sorted by its localized name rather than by enum order.
			foreach (var f in changeInfo.FilesChanged
				.Where(ci => ci.Key != ProjectFileType.Book && ci.Key != ProjectFileType.Text && ci.Key != ProjectFileType.ChangeList)
				.Select(c => c.Key.ToLocalizedString())
				.OrderBy(s => s))
			{
				if (!needListHead)
				{
					html.Append("<ul>");
					needListHead = true;
				}
				html.Append("<li><span class='file'>").Append(f).Append("</span></li>");
			}
			if (needListHead)
				html.Append("</ul>");
		}

		private sealed class RevisionInfoLoader
		{
			readonly Queue<HgRevision> revisionsToLoad = new Queue<HgRevision>();
			readonly Thread loadThread;
			readonly HgRevisionCollection revisions;
			volatile bool continueLoop = true;
			volatile bool stopLoadingInfo;

			public RevisionInfoLoader(HgRevisionCollection revisions)
			{
				this.revisions = revisions;
				loadThread = new Thread(LoadRevisionsLoop);
				loadThread.IsBackground = true;
				loadThread.Name = "RevisionLoader";
				loadThread.Priority = ThreadPriority.BelowNormal;
				loadThread.Start();
			}

			public event Action<HgRevision, BookChanges> BookChangesLoaded;

			public void ClearQueue()
			{
				stopLoadingInfo = true;
				lock (revisionsToLoad)
				{
					revisionsToLoad.Clear();
				}
			}

			public void LoadSummaryFor(HgRevision revision)
			{
				if (!continueLoop)
					throw new InvalidOperationException("Can not load summary when background thread has already ended");
				lock (revisionsToLoad)
				{
					revisionsToLoad.Enqueue(revision);
				}
			}

			public void Stop()
			{
				// Set before ClearQueue so that any LoadSummaryFor call after this point throws
				// instead of queuing work that no thread will ever take.
				continueLoop = false;
				ClearQueue();
				// Join waits for the loop to see continueLoop false, which happens within one book
				// load or one 10 ms sleep. Stop is called from Dispose, so a slow
				// GetChangesForBook delays disposal.
				loadThread.Join();
			}

			private void LoadRevisionsLoop()
			{
				while (continueLoop)
				{
					HgRevision curRev;
					lock (revisionsToLoad)
					{
						curRev = (revisionsToLoad.Count > 0) ? revisionsToLoad.Dequeue() : null;
					}
					if (curRev == null)
					{
						// Polls rather than waiting on a signal. An idle helper therefore wakes
						// roughly every 10 ms until Stop is called.
						Thread.Sleep(10);
						continue;
					}

					RevisionChangeInfo info = revisions.GetSummaryFor(curRev);
					info.PrepareForLoadingAll();
					// Reset after dequeuing so a ClearQueue call made while this thread was idle
					// does not abort the next revision; a ClearQueue during the loop below stops
					// only the remaining books of the current revision.
					stopLoadingInfo = false;
					var bookNumbersChanged = revisions.VersionedText.GetChangedBooks(curRev);
					foreach (int bookNum in bookNumbersChanged)
					{
						if (stopLoadingInfo)
							break;

						BookChanges changes = info.GetChangesForBook(bookNum);
						if (changes != null && BookChangesLoaded != null)
							BookChangesLoaded(curRev, changes);
					}
				}
			}

		}
	}
}
