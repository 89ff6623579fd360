/*
 * Builds the versification ingredient and reads and writes it as JSON. The project constructor
 * fills only MaxVerses, keyed by book id, with the last verse of every chapter of each canonical
 * book, leaving the mapped, excluded and partial tables empty. Serialize and DeserializeFile share
 * one settings object, so the files they write and read use the same camelCase keys.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.ScriptureBurrito.Metadata
{
	/// <summary>The versification.json ingredient: verses per chapter of each book, and mapped, excluded and partial verses</summary>
	public sealed class SBVersification
	{
		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
			Formatting = Formatting.Indented
		};

		public Dictionary<string, string[]> MaxVerses { get; set; } = new Dictionary<string, string[]>();
		public Dictionary<string, string> MappedVerses { get; set; } = new Dictionary<string, string>();
		public string[] ExcludedVerses { get; set; } = new string[0];
		public Dictionary<string, string[]> PartialVerses { get; set; } = new Dictionary<string, string[]>();

		/// <summary>
		/// Used for JSON deserialization; all tables start empty.
		/// </summary>
		public SBVersification() { }

		/// <summary>The last verse of each chapter of the books in the project's versification</summary>
		public SBVersification(ScrText scrText)
		{
			ScrVers versification = scrText.Settings.Versification;
			for (int book = 1; book <= versification.GetLastBook(); book++)
			{
				int lastChapter = versification.GetLastChapter(book);
				// Skips books outside the canon and books the versification gives no chapters.
				if (!Canon.IsCanonical(book) || lastChapter < 1)
					continue;
				// Slot chapter-1 holds that chapter's last verse as text: three chapters ending at
				// 31, 25 and 24 give ["31","25","24"].
				var verses = new string[lastChapter];
				for (int chapter = 1; chapter <= lastChapter; chapter++)
					verses[chapter - 1] = versification.GetLastVerse(book, chapter).ToString();
				MaxVerses[Canon.BookNumberToId(book)] = verses;
			}
		}

		/// <summary>Writes the versification as JSON to the project-relative path</summary>
		public void Serialize(ScrText scrText, string relPath)
		{
			// Overwrites any existing file at that path.
			File.WriteAllText(Path.Combine(scrText.Directory, relPath), JsonConvert.SerializeObject(this, settings));
		}

		public static SBVersification DeserializeFile(TextReader reader)
		{
			return JsonConvert.DeserializeObject<SBVersification>(reader.ReadToEnd(), settings);
		}
	}
}
