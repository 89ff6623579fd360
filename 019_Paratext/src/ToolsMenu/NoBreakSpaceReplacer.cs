using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Find;
using Paratext.Data.Filters;
using Paratext.Data.Languages;
using Paratext.Data.Repository;
using Paratext.EditMenu;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;
using static PtxUtils.Progress.Progress;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Implements the NoBreakSpaceReplacer tool
	/// </summary>
	public static class NoBreakSpaceReplacer
	{
		/// <summary>
		/// Finds and replaces the non-breaking space characters (0xA0) in the project with regular
		/// space characters (0x20).
		/// </summary>
		/// <param name="scrText">The project to scan</param>
		/// <param name="keepTildes">Whether tildes are left in place; otherwise they are replaced with normal spaces</param>
		public static void Replace(ScrText scrText, bool keepTildes)
		{
			// The choice only picks which confirmation and replacement path runs; both paths ask
			// the user before changing anything.
			if (keepTildes)
				ReplaceKeepingTildes(scrText);
			else
				ReplaceRemovingTildes(scrText);
		}

		/// <summary>
		/// Gets the number of occurrences of each of the given chars in the publishable text of all books present.
		/// </summary>
		/// <param name="scrText">The ScrText.</param>
		/// <param name="chars">The char(s) to count.</param>
		/// <returns></returns>
		public static Dictionary<char, int> GetCharsCount(ScrText scrText, IEnumerable<char> chars)
		{
			// Every requested char starts at zero, so a char that is never found still appears in
			// the result; a duplicate char in the input would throw here.
			var results = chars.ToDictionary(c => c, c => 0);

			var findOptions = new FindReplaceOptions
			{
				MatchOnlyInPublishableText = true,
				IgnoreWhitespaceDifferences = false,
				IgnoreUsfmMarkers = true
			};
			// Study Bible projects also search the additions marked as study content, not only the
			// base text.
			if (scrText.Settings.IsStudyBibleAdditions)
			{
				findOptions.MatchOnlyIn = MatchInOption.BaseScriptureAndThoseMarkedStudyBibleAdditions;
			}
			var matchingVerses = new List<VerseListItem>();
			var source = new FindReplaceInFiles(scrText, false, false);
			ProgressUtils.Execute("Finding characters that need to be replaced",
				CancelModes.SingleOperationNoUndo, () =>
				{
					foreach (var c in chars)
					{
						// Each char overwrites its own count with the value DoFind returns; all
						// chars share one list of matching verses.
						results[c] = source.DoFind(c.ToString(), new SelectedPassages(scrText.Settings.BooksPresentSet),
							findOptions, false, matchingVerses);
					}
				}, false);
			return results;
		}

		/// <summary>
		/// Replaces the specified chars in all books present.
		/// </summary>
		/// <param name="scrText">The ScrText.</param>
		/// <param name="chars">The chars to replace; tildes become no-break spaces, all others normal spaces.</param>
		/// <param name="progressTitle">The title of the progress bar.</param>
		/// <returns>True if successful, otherwise false.</returns>
		public static bool ReplaceChars(ScrText scrText, IEnumerable<char> chars, string progressTitle)
		{
			scrText.SuspendNotifications();
			var findOptions = new FindReplaceOptions {
				MatchOnlyInPublishableText = true,
				AdminRunWithEditPermissions = scrText.Permissions.AmAdministrator,
				IgnoreWhitespaceDifferences = false,
				IgnoreUsfmMarkers = true,
				SuppressNotFoundMessage = true,
			};
			// Cancelling is disabled because a half-finished pass would leave some chars replaced
			// and others not.
			ProgressUtils.Execute(progressTitle, CancelModes.None, () =>
			{
				using (var oProgress = Mgr.StartTask(0, chars.Count(), null))
				{
					foreach (char c in chars)
					{
						oProgress.Incr();
						// A space followed by a tilde becomes a single no-break space.
						if (c == '~')
						{
							// This must run before the plain tilde replacement, or " ~" would
							// become a space plus a no-break space instead of a single no-break
							// space.
							FindReplaceInFiles.DoReplaceOperation(scrText,
								string.Format(" {0}", c), '\xa0'.ToString(),
								findOptions,
								false, new SelectedPassages(scrText.Settings.BooksPresentSet), false, false);
						}
						// Tildes become no-break spaces and every other char becomes a normal
						// space, matching the parameter description.
						var sourceChar = (c == '~') ? '\xa0' : ' ';
						FindReplaceInFiles.DoReplaceOperation(scrText, c.ToString(), sourceChar.ToString(),
							findOptions, false, new SelectedPassages(scrText.Settings.BooksPresentSet), false, false);
					}
				}
			}, false);
			// Notifications were suspended for the whole batch and are resumed here; the method
			// returns true whenever no exception escapes.
			scrText.ResumeNotifications();
			return true;
		}

		private static void ReplaceRemovingTildes(ScrText scrText)
		{
			// Give the user a warning that tildes will be removed.
			string alertMessage =
				Localizer.Str("NoBreakSpaceReplacer_1", "This will replace all no-break spaces (currently represented by ~) with normal spaces. Continue?");
			alertMessage += "\n" + Localizer.Str("NoBreakSpaceReplacer_2", "Please refer to the Help article \"Why do I see tildes in place of spaces in my text\" for further information.");
			AlertResult result = Alert.Show(alertMessage, Localizer.Str("NoBreakSpaceReplacer_3", "Paratext"), AlertButtons.OKCancel, AlertLevel.Warning, AlertDefaultButton.Button1, false);
			// If the OK button was clicked, proceed with the conversion
			if (result != AlertResult.Ok)
				return;
			try
			{
				// Runs on the calling thread with no cancel option; any cancellation exception is
				// swallowed so the user sees no error.
				ProgressUtils.ExecuteOnSameThread("", CancelModes.None, () => FindReplaceInFiles.DoReplaceOperation(
					scrText, "~", " ", new FindReplaceOptions {IgnoreWhitespaceDifferences = false},
					false, new SelectedPassages(scrText.Settings.BooksPresentSet), false, true));
			}
			catch (ProgressCancelledException)
			{
			}
		}

		private static void ReplaceKeepingTildes(ScrText scrText)
		{
			// Give the user a warning that tildes will be kept.
			string alertMessage = Localizer.Str("NoBreakSpaceReplacer_4", "This will replace all no-break spaces with normal spaces but leave tildes (~). Continue?");
			alertMessage += "\n" + Localizer.Str("NoBreakSpaceReplacer_5", "Please refer to the Help article \"Why do I see tildes in place of spaces in my text\" for further information.");
			AlertResult result = Alert.Show(alertMessage, Localizer.Str("NoBreakSpaceReplacer_6", "Paratext"), AlertButtons.OKCancel, AlertLevel.Warning, AlertDefaultButton.Button1, false);
			// If the OK button was clicked, proceed with the conversion
			if (result != AlertResult.Ok)
				return;

			// A commit before the edit gives a restore point holding the unmodified text.
			VersionedText versionedText = VersioningManager.Get(scrText);
			versionedText.Commit("Before replacing NBSP with space", true, false);

			// Get the write lock for the project before changing any book.
			if (!scrText.Writable(0, 0))
			{
				Alert.Show(Localizer.Str("NoBreakSpaceReplacer_7", "Unable to write to text"), Localizer.Str("NoBreakSpaceReplacer_8", "Paratext"),
					AlertButtons.OK, AlertLevel.Error, AlertDefaultButton.Button1, false);
				return;
			}
			// One lock covers the whole project; a null lock means it could not be obtained and
			// nothing is changed.
			WriteLock lockObj = scrText.ObtainLock(0, 0, null, false);
			if (lockObj == null)
				return;
			int changeCount = 0;
			try
			{
				ProgressUtils.Execute("", CancelModes.SingleOperationNoUndo, () =>
				{
					using (var progressSession = Mgr.StartTask(0, scrText.Settings.BooksPresentSet.Count, null))
					{
						foreach (int bookNumber in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
						{
							progressSession.Incr();
							VerseRef vref = new VerseRef(bookNumber, 1, 0, scrText.Settings.Versification);
							// Editable is turned off only around the read so GetText returns the
							// raw book text, then turned back on for PutText.
							scrText.Settings.Editable = false;
							string bookText = scrText.GetText(vref, false, true);
							scrText.Settings.Editable = true;

							// Count occurrences of NBSP
							int occurrences = bookText.Count(c => c == '\xa0');
							// Books without no-break spaces are not rewritten, which avoids
							// needless writes.
							if (occurrences > 0)
							{
								changeCount += occurrences;

								// And replace them
								bookText = bookText.Replace('\xa0', ' ');
								scrText.PutText(vref.BookNum, 0, true, bookText, lockObj);
							}
							// Cancellation is checked after the book is written, so each book is
							// either fully converted or untouched.
							if (progressSession.Cancelled)
								break;
						}
					}
				}, false);
			}
			finally
			{
				// The lock is released even if the loop throws or is cancelled, before the closing
				// commit.
				lockObj.Release();
			}
			// The closing commit records every book changed, including a partial run after
			// cancellation.
			versionedText.Commit("After replacing NBSP with space", true, false);

			Alert.Show(string.Format(Localizer.Str("NoBreakSpaceReplacer_9", "{0} occurrence(s) replaced"), changeCount), Localizer.Str("NoBreakSpaceReplacer_10", "Paratext"),
				AlertButtons.OK, AlertLevel.Error, AlertDefaultButton.Button1, false);
		}
	}
}
