using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using PtxUtils;

namespace Paratext.Data.Interlinear
{
	/// <summary>
	/// The interlinear data of a verse: the clusters chosen in it with the senses (glosses)
	/// chosen for their lexemes, the punctuation around glosses, and the hash of the verse text
	/// as it was when the verse was approved (null while not approved).
	/// </summary>
	public class VerseData
	{
		public string Hash { get; set; }

		[XmlArrayItem("Cluster")]
		public List<ClusterData> Clusters { get; set; } = new List<ClusterData>();

		[XmlArrayItem("Punctuation")]
		public List<PunctuationData> Punctuations { get; set; } = new List<PunctuationData>();

		/// <summary>A hash of the verse text, to see whether the text changed since approval</summary>
		public static string ComputeHash(string text)
		{
			using (var md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("X2")));
		}

		public VerseData Clone()
		{
			return new VerseData
			{
				Hash = Hash,
				Clusters = Clusters.Select(c => c.Clone()).ToList(),
				Punctuations = Punctuations.Select(p => new PunctuationData { TextRange = p.TextRange, BeforeText = p.BeforeText, AfterText = p.AfterText }).ToList()
			};
		}
	}

	/// <summary>A cluster chosen in a verse: where it stands, its lexemes with their chosen senses</summary>
	public class ClusterData
	{
		public StringRange TextRange { get; set; }

		[XmlArrayItem("Lexeme")]
		public List<LexemeData> Lexemes { get; set; } = new List<LexemeData>();

		/// <summary>True when the cluster (a phrase) was excluded at this place</summary>
		[XmlAttribute]
		public bool Excluded { get; set; }

		/// <summary>Same as the LexemesId of the cluster it was made from</summary>
		[XmlIgnore]
		public string LexemesId => string.Join("/", Lexemes.Select(l => l.LexemeId));

		/// <summary>Same as the Id of the cluster it was made from</summary>
		[XmlIgnore]
		public string Id => TextRange.Index + "-" + TextRange.Length + "/" + LexemesId;

		public bool Matches(LexemeCluster cluster)
		{
			return Id == cluster.Id;
		}

		public ClusterData Clone()
		{
			return new ClusterData
			{
				TextRange = TextRange,
				Excluded = Excluded,
				Lexemes = Lexemes.Select(l => new LexemeData { LexemeId = l.LexemeId, SenseId = l.SenseId }).ToList()
			};
		}
	}

	public class LexemeData
	{
		[XmlAttribute]
		public string LexemeId { get; set; }

		/// <summary>The sense chosen for the lexeme here (null: none chosen)</summary>
		[XmlAttribute]
		public string SenseId { get; set; }
	}

	/// <summary>Punctuation to put before and after the gloss of the text at a place</summary>
	public class PunctuationData
	{
		public StringRange TextRange { get; set; }
		public string BeforeText { get; set; }
		public string AfterText { get; set; }
	}

	/// <summary>
	/// The interlinear data of a book for one gloss language:
	/// Interlinear_{language}/Interlinear_{language}_{book}.xml in the project.
	/// </summary>
	public sealed class InterlinearDataFile
	{
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<VerseEntry>), new XmlRootAttribute("InterlinearData"));

		private readonly ScrText scrText;
		private readonly string book;
		private string glossLanguage;
		private string relativePath;
		private readonly SortedDictionary<int, VerseData> verses = new SortedDictionary<int, VerseData>();

		private InterlinearDataFile(ScrText scrText, string glossLanguage, string book)
		{
			this.scrText = scrText;
			this.book = book;
			this.glossLanguage = glossLanguage;
			relativePath = GetRelativePath(glossLanguage, book);
			if (scrText.FileManager.Exists(relativePath))
			{
				using (TextReader reader = scrText.FileManager.OpenFileForRead(relativePath))
				{
					foreach (VerseEntry entry in (List<VerseEntry>)serializer.Deserialize(reader))
						verses[entry.Ref] = entry.Data;
				}
			}
		}

		public static string GetRelativePath(string glossLanguage, string book)
		{
			return Path.Combine("Interlinear_" + glossLanguage, "Interlinear_" + glossLanguage + "_" + book + ".xml");
		}

		public static InterlinearDataFile Get(ScrText scrText, string glossLanguage, string book)
		{
			return new InterlinearDataFile(scrText, glossLanguage, book);
		}

		/// <summary>The data of the verse (empty data for a verse with none)</summary>
		public VerseData GetVerseData(SIL.Scripture.VerseRef verseRef)
		{
			lock (verses)
			{
				if (!verses.TryGetValue(verseRef.BBBCCCVVV, out VerseData data))
					verses[verseRef.BBBCCCVVV] = data = new VerseData();
				return data;
			}
		}

		public void SetVerseData(SIL.Scripture.VerseRef verseRef, VerseData verseData)
		{
			lock (verses)
				verses[verseRef.BBBCCCVVV] = verseData;
		}

		public IEnumerable<KeyValuePair<SIL.Scripture.VerseRef, VerseData>> GetAllVerseData()
		{
			lock (verses)
			{
				return verses.Select(kvp => new KeyValuePair<SIL.Scripture.VerseRef, VerseData>(
					new SIL.Scripture.VerseRef(kvp.Key, scrText.Settings.Versification), kvp.Value)).ToList();
			}
		}

		/// <summary>
		/// Runs the action holding the write lock of the file, then saves the file. Throws
		/// LockNotObtainedException when the file is being written elsewhere.
		/// </summary>
		public void DoActionDuringWriteLockThenSave(Action action)
		{
			WriteScope scope = WriteScope.ProjectFile(scrText, relativePath);
			WriteLock writeLock = WriteLockManager.Default.ObtainLock(scope, relativePath, null, false);
			if (writeLock == null)
				throw new LockNotObtainedException("Interlinear data is being written elsewhere: " + relativePath);
			try
			{
				action();
				Save();
			}
			finally
			{
				writeLock.ReleaseAndNotify(scope);
			}
		}

		/// <summary>
		/// Points chosen senses at their replacements; the map is keyed by lexeme id followed by
		/// sense id (a null replacement leaves the lexeme with no sense chosen).
		/// </summary>
		public void FixGlossIds(Dictionary<string, string> senseReplacementMap)
		{
			lock (verses)
			{
				foreach (LexemeData lexeme in verses.Values.SelectMany(v => v.Clusters).SelectMany(c => c.Lexemes))
				{
					if (lexeme.SenseId != null && senseReplacementMap.TryGetValue(lexeme.LexemeId + lexeme.SenseId, out string replacement))
						lexeme.SenseId = replacement;
				}
			}
		}

		/// <summary>Keeps the data under the new gloss language from now on (it is saved to that language's file).</summary>
		public void RenameGlossLanguage(string oldLanguage, string newLanguage)
		{
			if (!string.Equals(glossLanguage, oldLanguage, StringComparison.OrdinalIgnoreCase))
				return;
			glossLanguage = newLanguage;
			relativePath = GetRelativePath(newLanguage, book);
		}

		/// <summary>
		/// Takes the verses of the other file (of the same book) that this one has no choices
		/// for; chosen senses the lexicon no longer holds are dropped.
		/// </summary>
		public void MergeWith(InterlinearDataFile other, Lexicon lexicon)
		{
			lock (verses)
			{
				foreach (KeyValuePair<int, VerseData> verse in other.verses)
				{
					if (verses.TryGetValue(verse.Key, out VerseData existing) && existing.Clusters.Count > 0)
						continue;
					VerseData data = verse.Value.Clone();
					foreach (LexemeData lexeme in data.Clusters.SelectMany(c => c.Lexemes))
					{
						Lexeme known = lexicon[lexeme.LexemeId];
						if (known == null || !known.Senses.Any(s => s.Id == lexeme.SenseId))
							lexeme.SenseId = null;
					}
					verses[verse.Key] = data;
				}
			}
		}

		public void Save()
		{
			List<VerseEntry> entries;
			lock (verses)
			{
				// verses with nothing chosen are not written
				entries = verses.Where(kvp => kvp.Value.Clusters.Count > 0 || kvp.Value.Punctuations.Count > 0 || kvp.Value.Hash != null)
					.Select(kvp => new VerseEntry { Ref = kvp.Key, Data = kvp.Value }).ToList();
			}
			scrText.FileManager.WriteFileCreatingBackup(relativePath, path =>
			{
				using (var writer = new StreamWriter(path))
					serializer.Serialize(writer, entries);
			});
		}

		[XmlType("Verse")]
		public class VerseEntry
		{
			[XmlAttribute("Ref")]
			public int Ref { get; set; }

			public VerseData Data { get; set; }
		}
	}
}
