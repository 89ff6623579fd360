using System.Collections.Generic;

namespace Paratext.Data.Checking.Spelling
{
	/// <summary>
	/// The spelling statuses of the words of a project.
	/// </summary>
	public interface ISpellingStatuses
	{
		/// <summary>The status of the word (state Unknown when no status is kept for it)</summary>
		SpellingStatus GetSpellingStatus(string word);

		/// <summary>The words a status is kept for</summary>
		IEnumerable<SpellingStatus> KnownSpellingEntries { get; }

		void RecordSpellingCorrect(string word, string specificCase);

		void RecordSpellingIncorrect(string word, string correction);

		void RecordSpellingUnknown(string word);
	}

	/// <summary>
	/// What every set of spelling statuses can do through <see cref="ISpellingStatuses"/>.
	/// </summary>
	public static class SpellingStatusesExtensions
	{
		/// <summary>Records the word of the given project as correctly spelled, in the given case</summary>
		public static void RecordSpelling(this ISpellingStatuses statuses, ScrText scrText, string word, string specificCase)
		{
			statuses.RecordSpellingCorrect(word, specificCase);
		}

		/// <summary>Writes statuses kept in a project's spelling status file to the file</summary>
		public static void Save(this ISpellingStatuses statuses)
		{
			(statuses as SpellingStatuses)?.Save();
		}
	}
}
