/*
 * Feeds the spelling engine word occurrences in which a frequent form sits beside a rare variant.
 * It then checks that each variant's first suggestion is the frequent form, and that a word
 * recorded as incorrect with a correction drops out of the results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Checking.Spelling;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Words;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class SpellingTests
	{
		[Test]
		public void LikelyMisspellingsAreFoundWithSuggestions()
		{
			string projects = Path.Combine(Path.GetTempPath(), "ck019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			try
			{
				File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00ee</Guid></ScriptureText>");
				ScrTextCollection.Initialize(projects, false);
				ScrText scrText = ScrTextCollection.Get("ABC");
				var wordOccs = new Dictionary<string, WordOccurrences>();
				// The counts are mesa 4 against mèsa 1, ceiling 3 against cieling 1, and Abram 3
				// against abram 1. Because keys are lowercased, Abram and abram share a key while
				// keeping their own forms.
				foreach (string word in "mesa mesa mesa mesa mèsa ceiling ceiling ceiling cieling Abram Abram Abram abram recieve".Split(' '))
					WordOccurrences.AddWordOccurrence(wordOccs, word.ToLowerInvariant(), word, new VerseRef(1, 1, 1));

				var engine = SpellingEngine.CreateDefaultSpellingEngine(scrText, wordOccs, null, SpellingStatuses.Get(scrText));
				// ToList forces the lazily produced initial results to run before the engine's
				// later calls.
				engine.GetInitialResults().ToList();
				engine.RecordSpellingIncorrect("recieve", "receive");
				// Maps each word to its first suggestion, or null when there is none. ToDictionary
				// throws if a word appears twice.
				var suggestions = engine.GetMoreResults(50).ToDictionary(r => r.Word, r => r.Suggestions.FirstOrDefault()?.SuggestedWord);

				Assert.That(suggestions["mèsa"], Is.EqualTo("mesa"));
				Assert.That(suggestions["cieling"], Is.EqualTo("ceiling"));
				Assert.That(suggestions["abram"], Is.EqualTo("Abram"));
				// Once recorded as incorrect with its correction, recieve is no longer returned as
				// a result.
				Assert.That(suggestions.ContainsKey("recieve"), Is.False);
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
