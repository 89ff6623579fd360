using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using SIL.IO;

namespace Paratext
{
	/// <summary>
	/// This is a class to support switching back and forth between users.
	/// </summary>
	public static class UserSwitchingHelper
	{
		/// <summary>
		/// The file lists one user per line, and the most recently registered user is always on the
		/// last line.
		/// </summary>
		private const string fileName = "localUsers.txt";

		/// <summary>
		/// Get the set of machine (i.e., global) users
		/// </summary>
		public static IEnumerable<string> MachineUsers
		{
			get
			{
				var settingsPath = Path.Combine(ScrTextCollection.SettingsDirectory, fileName);
				// A missing or unreadable file gives an empty sequence instead of an exception.
				// Blank lines and mixed CR/LF endings are dropped by the split.
				return ErrorUtils.IgnoreErrors("Will use empty list on errors",
					() => RobustFile.ReadAllText(settingsPath).Split(new[] { '\n', '\r' },System.StringSplitOptions.RemoveEmptyEntries)) ?? Enumerable.Empty<string>();
			}
		}

		public static string LastUser
		{
			private get
			{
				// Returns an empty string rather than null when no user has been recorded.
				return MachineUsers.LastOrDefault() ?? "";
			}
			set
			{
				// Skipping the write when the value is already last keeps startup from rewriting
				// the file every time.
				string lastUser = MachineUsers.LastOrDefault();
				if (lastUser == value)
					return; // no change
				var sb = new StringBuilder();
				// Any earlier entry for the same user is removed, so each user appears once. For
				// example, "A,B,C" set to "A" becomes "B,C,A".
				foreach (var user in MachineUsers.Where(u => u != value))
					sb.AppendLine(user);
				sb.AppendLine(value);
				var filepath = Path.Combine(ScrTextCollection.SettingsDirectory, fileName);

				RobustFile.WriteAllText(filepath, sb.ToString());
			}
		}

		/// <summary>
		/// Prepare for switching from one user to another.  We have to commit all projects locally
		/// on this machine so the changes don't show up as preparatory changes by the user we are switching to.
		/// </summary>
		public static void PrepareForUserChange(string forcedUserName = null)
		{
			// Developers skip the commit step entirely.
			if (!PADeveloper.IsDeveloper)
			{
				// Just get uncommitted changes from all projects saved by the previous user.
				PtxUtils.Progress.ProgressUtils.Execute(Localizer.Str("UserSwitchingHelper_1", "Preparing Paratext for a different user..."), CancelModes.ForgotToProvideInformation, delegate
				{
					// Don't allow someone to switch to a guest user when they have local
					// changes queued up.  Commit to their local repository just in order to
					// track the changes for the future.  (TE-1932 - part 1)
					var scrTextsToCommit = ScrTextCollection.ScrTexts(
						IncludeProjects.SourceProjects | IncludeProjects.EditableResources).
						Where(scr => scr.Settings.Editable).ToList();
					PtxUtils.Progress.Progress.Mgr.ForEach(scrTextsToCommit, scrText =>
					{
						VersionedText versionedText = VersioningManager.Get(scrText);
						if (versionedText.HasUncommittedChanges())
						{
							// The commit goes to the local repository only and is recorded under
							// forcedUserName, so the edits are credited to the previous user.
							versionedText.Commit(
								Localizer.Str("UserSwitchingHelper_2", "Before changing registered user"),
								null, false, forcedUserName);
						}
					});
				});
			}
		}

		/// <summary>
		/// Handle detection of a user change at startup.
		/// </summary>
		public static void HandleSwitchedUser(bool performProjectCommits)
		{
			// The previous user must be read before the setter below overwrites the last entry.
			string lastUser = LastUser;
			string user = RegistrationInfo.DefaultUser.Name;
			// Commits happen only when a previous user is known and differs from the current one.
			// The first run, with an empty file, commits nothing.
			if (performProjectCommits && !string.IsNullOrEmpty(lastUser) && lastUser != user)
			{
				// When switching users, we need to remember the current state of things.
				PrepareForUserChange(lastUser.ToSafeText());
			}
			// Guests are never recorded, so a later non-guest is compared with the last non-guest
			// user.
			if (!RegistrationInfo.DefaultUser.IsGuest)
				LastUser = user;
		}
	}
}
