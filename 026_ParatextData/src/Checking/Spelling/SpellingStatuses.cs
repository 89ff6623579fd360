/*
 * Keeps a word-to-status dictionary per project, loaded from the project's XML file when Get first
 * asks for it and shared through a weak table keyed on the project object. The record methods
 * change only this dictionary, and nothing reaches the file until Save writes all of it. Reread
 * loads the file again and drops changes not yet saved. Unknown is shown by the word having no
 * entry: GetSpellingStatus makes a new Unknown status for such a word, and RecordSpellingUnknown
 * removes the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Paratext.Data.Checking.Spelling
{
	/// <summary>
	/// The spelling statuses of a project's words, kept in the project's SpellingStatus.xml:
	/// <c>&lt;SpellingStatus&gt;&lt;Status Word="abraham" State="Correct" SpecificCase="Abraham"/&gt;
	/// &lt;Status Word="teh" State="Incorrect" Correction="the"/&gt;...&lt;/SpellingStatus&gt;</c>
	/// </summary>
	public class SpellingStatuses : ISpellingStatuses
	{
		public const string FileName = "SpellingStatus.xml";

		/// <summary>State of a correctly spelled word</summary>
		public const SpellingStates StatusCorrect = SpellingStates.Correct;

		/// <summary>
		/// The weak table holds an entry only while its project object is referenced elsewhere, so
		/// a later Get for a new project object reads the file again.
		/// </summary>
		private static readonly ConditionalWeakTable<ScrText, SpellingStatuses> statusesForProject =
			new ConditionalWeakTable<ScrText, SpellingStatuses>();

		private readonly ScrText scrText;
		private readonly Dictionary<string, SpellingStatus> statuses = new Dictionary<string, SpellingStatus>();

		private SpellingStatuses(ScrText scrText)
		{
			this.scrText = scrText;
			Read();
		}

		/// <summary>Reads the statuses of the project again when they were loaded (its files changed underneath).</summary>
		internal static void Reread(ScrText scrText)
		{
			if (statusesForProject.TryGetValue(scrText, out SpellingStatuses result))
				result.Read();
		}

		private void Read()
		{
			// Clearing first makes words no longer in the file disappear on Reread.
			statuses.Clear();
			if (!scrText.FileManager.Exists(FileName))
				return;
			XDocument doc = XDocument.Parse(scrText.FileManager.ReadAllText(FileName));
			foreach (XElement element in doc.Root?.Elements("Status") ?? Enumerable.Empty<XElement>())
			{
				string word = (string)element.Attribute("Word");
				// Entries without a word or with an unparsable State are skipped; when a Word
				// appears twice, the later entry wins.
				if (string.IsNullOrEmpty(word) || !Enum.TryParse((string)element.Attribute("State"), out SpellingStates state))
					continue;
				statuses[word] = new SpellingStatus(word, state, (string)element.Attribute("SpecificCase"),
					(string)element.Attribute("Correction"));
			}
		}

		/// <summary>The spelling statuses of the given project (read once, then shared)</summary>
		public static SpellingStatuses Get(ScrText scrText)
		{
			return statusesForProject.GetValue(scrText, s => new SpellingStatuses(s));
		}

		public SpellingStatus GetSpellingStatus(string word)
		{
			// The Unknown status made here is not stored, so KnownSpellingEntries never lists it.
			return statuses.TryGetValue(word, out SpellingStatus status) ? status : new SpellingStatus(word, SpellingStates.Unknown);
		}

		public IEnumerable<SpellingStatus> KnownSpellingEntries => statuses.Values;

		public void RecordSpellingCorrect(string word, string specificCase)
		{
			statuses[word] = new SpellingStatus(word, SpellingStates.Correct, specificCase);
		}

		public void RecordSpellingIncorrect(string word, string correction)
		{
			statuses[word] = new SpellingStatus(word, SpellingStates.Incorrect, null, correction);
		}

		public void RecordSpellingUnknown(string word)
		{
			statuses.Remove(word);
		}

		/// <summary>Writes the statuses to the project's spelling status file</summary>
		public void Save()
		{
			// Ordinal sorting by word keeps the file order stable between saves; null SpecificCase
			// or Correction adds no attribute, since XElement skips null content.
			var root = new XElement("SpellingStatus", statuses.Values.OrderBy(s => s.Word, StringComparer.Ordinal).Select(s =>
				new XElement("Status", new XAttribute("Word", s.Word), new XAttribute("State", s.State),
					s.SpecificCase == null ? null : new XAttribute("SpecificCase", s.SpecificCase),
					s.Correction == null ? null : new XAttribute("Correction", s.Correction))));
			scrText.FileManager.WriteAllText(FileName, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + root);
		}
	}
}
