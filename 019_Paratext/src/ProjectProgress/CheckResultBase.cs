using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Checks;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using SIL.Scripture;
using NetLoc;
using Paratext.Data;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Base class for check results. Check results provide the additional information about a check that is
	/// needed for displaying its results to the user. They also tell whether and why the check has already
	/// been set up.
	/// </summary>
	public abstract class CheckResultBase : TaskResultBase
	{
		// ReSharper disable InconsistentNaming
		protected readonly ChecksDataSource cds;
		protected readonly int bookNum;
		// ReSharper restore InconsistentNaming
		public abstract void ShowRemainingWork(int chapterNum = 0, string userName = null);
		public abstract void ShowRemainingWork(BookPriority bookPortion, string userName);

		/// <summary>
		/// Takes the book number from the data source, so cds must not be null here, although the
		/// other constructor accepts null.
		/// </summary>
		protected CheckResultBase(ChecksDataSource cds, Check check)
			: this(cds, cds.BookNum, check)
		{
		}

		protected readonly string missingBackTranslationStr =
			Localizer.Str("CheckX_6", "Back translation project {0} is missing");

		protected readonly string missingBaseTranslationStr =
			Localizer.Str("CheckX_7", "Base project {0} is missing");

		protected readonly string biblicalTermsUnavailableStr =
			Localizer.Str("CheckX_8", "Biblical Terms list for project not available");

		protected CheckResultBase(ChecksDataSource cds, int bookNum, Check check)
			: base(check)
		{
			this.cds = cds;
			this.bookNum = bookNum;

			SetupMessage = Localizer.Str("CheckX_9", "Setup required");
		}

		protected ScrText ScrText
		{
			// A null data source yields a null ScrText rather than throwing.
			get { return cds == null ? null : cds.ScrText; }
		}

		public sealed override string Description
		{
			// Task must be a Check, or this cast throws.
			get { return ((Check)Task).GetDescription(ScrText); }
		}

		/// <summary>
		/// Whether the check needs to be set up (e.g., because some specific information
		/// needed by a check is missing). Set by subclasses.
		/// </summary>
		public bool SetupNeeded { get; protected set; }

		/// <summary>
		/// If the check needs to be set up, message giving info about what exactly is needed.
		/// To be localized by the subclass.
		/// </summary>
		public string SetupMessage { get; protected set; }

		/// <summary>
		/// Subclasses that track attribution override this; the default reports no users.
		/// </summary>
		public virtual IEnumerable<UserIssueCount> GetUserIssues(BookPriority portion = null)
		{
			return Enumerable.Empty<UserIssueCount>();
		}

		/// <summary>
		/// Get users (plus possibly a "Team" pseudo-user), with the number of attributable
		/// issues connected with that user. Will only include user "Team" if <paramref name="exactMatch"/>
		/// is <c>false</c> and the project does not track attribution. If you aren't interested in
		/// whether attribution is tracked, pass <c>false</c>.
		/// </summary>
		public IEnumerable<UserIssueCount> GetUserIssues(string userName, BookPriority portion = null,
			bool exactMatch = false)
		{
			// With exactMatch false, "Team" entries are kept for any userName; passing null for
			// userName matches only entries whose name is null.
			return GetUserIssues(portion).Where(u => u.UserName == userName || (!exactMatch && u.UserName == "Team"));
		}

		protected void GenerateErrorsForAllVerses(ScrVers versification)
		{
			// Chapters and verses start at 1 and the upper bounds are inclusive. One reference is
			// added per verse the versification defines for this book, so a book with 2 chapters
			// of 3 and 4 verses adds 7.
			for (var chapter = 1; chapter <= versification.GetLastChapter(bookNum); chapter++)
			{
				for (var verse = 1; verse <= versification.GetLastVerse(bookNum, chapter); verse++)
				{
					issueRefs.Add(new VerseRef(bookNum, chapter, verse, versification));
				}
			}
		}
	}

	public sealed class UserIssueCount : IComparable<UserIssueCount>
	{
		public readonly string UserName;
		public readonly int NumberIssues;

		public UserIssueCount(string userName, int numberIssues)
		{
			UserName = userName;
			NumberIssues = numberIssues;
		}

		/// <summary>
		/// "" and "Team" are not real users; CompareTo puts them after every ordinary name.
		/// </summary>
		public bool SpecialName => UserName == "" || UserName == "Team";

		public int CompareTo(UserIssueCount other)
		{
			// Ordinary names compare ordinally, so "Zed" sorts before "adam" because uppercase
			// code points are lower.
			if (!SpecialName && !other.SpecialName)
				return string.CompareOrdinal(UserName, other.UserName);
			if (SpecialName && !other.SpecialName)
				return 1;
			if (!SpecialName && other.SpecialName)
				return -1;
			if (UserName == other.UserName)
				return 0;
			// Both names are special and differ, so "Team" sorts before "". The full order is
			// ordinary names, then "Team", then "" last.
			return UserName == "" ? 1 : -1;
		}
	}
}
