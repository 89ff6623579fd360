/*
 * Builds a Corpus of verse texts and their word ranges from a Paratext project. It reuses a binary
 * cache file named after the project's Guid only when that file is newer than every existing
 * canonical book file, Settings.xml and the LDML file. Otherwise CreateCorpus parses each
 * canonical book verse by verse, seals the corpus and writes a fresh cache through SaveCorpus.
 * LoadCorpus reads fields in exactly the order SaveCorpus writes them, and returns null on a
 * version mismatch or unreadable data, so the caller rebuilds instead of failing.
 */
namespace Linguistics
{
	using System;
	using System.Diagnostics;
	using System.IO;

	using global::Paratext.Data;
	using NetLoc;
	using PtxUtils;
	using PtxUtils.Progress;
	using SIL.Scripture;

	/// <summary>Find paratext data and create a Corpus from it</summary>
	public static class Paratext
	{
		#region Constants
		/// <summary>
		/// Written first in every cache file, and LoadCorpus rejects any file whose stored string
		/// differs. Changing the layout SaveCorpus writes therefore needs a new value here, so that
		/// old caches get rebuilt.
		/// </summary>
		private const string corpusFileVersion = "1.96";
		#endregion

		/// <summary>
		/// Create a corpus from the Paratext data for the specified Paratext project. 
		/// </summary>
		public static Corpus CreateCorpus(ScrText scrText)
		{
			return CreateCorpus(scrText, ScrTextCollection.GlossingDirectory);
		}

		/// <summary>
		/// Create a corpus from the Paratext data for the specified Paratext project,
		/// i.e., create a data structure containing the words found in each verse
		/// </summary>
		/// <param name="scrText">Paratext project containing words to be extracted</param>
		/// <param name="corpusCacheBasePath">Base folder where a corpus cache is (or will be) stored</param>
		public static Corpus CreateCorpus(ScrText scrText, string corpusCacheBasePath)
		{
			string corpusCachePath = Path.Combine(corpusCacheBasePath,
				scrText.Guid + ".dat");
			if (File.Exists(corpusCachePath))
			{
				// check to see if the corpus is up to date
				DateTime corpusLastModified = File.GetLastWriteTime(corpusCachePath);
				// Becomes true as soon as one existing canonical book file is newer than the
				// cache. Book files that do not exist are skipped rather than treated as changes.
				bool modified = false;

				foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
				{
					if (Canon.IsCanonical(bookNum))
					{
						string filename = scrText.Settings.BookFileName(bookNum, false);
						if (scrText.FileManager.Exists(filename))
						{
							DateTime bookLastModified = scrText.FileManager.GetLastWriteTime(filename);
							if (bookLastModified > corpusLastModified)
							{
								modified = true;
								break;
							}
						}
					}
				}

				// A newer Settings.xml or LDML file also forces a rebuild, even when no book file
				// changed.
				if (scrText.FileManager.GetLastWriteTime("Settings.xml") > corpusLastModified)
					modified = true;

				if (scrText.FileManager.GetLastWriteTime(scrText.Settings.LdmlFileName) > corpusLastModified)
					modified = true;

				if (!modified)
				{
					// A cache that cannot be read comes back as null and falls through to a full
					// rebuild rather than an error.
					Corpus corp = LoadCorpus(corpusCachePath);
					if (corp != null)
						return corp;
				}
			}

			VerseParser parser = new VerseParser(scrText);
			// DateTime.Now becomes the corpus LastModified value, which SaveCorpus stores as
			// ticks.
			Corpus corpus = new Corpus(scrText.Guid, scrText.Settings.FullName,
				scrText.DisplayLanguageName, scrText.Language.FontName,
				scrText.Language.FontSize, DateTime.Now);
			using (IProgressSession progSess = Progress.Mgr.StartTask(
				0, scrText.Settings.BooksPresentSet.Count, Localizer.Str("Loading text...")))
			{
				foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
				{
					// Cancellation is checked once per book, before any of its verses are read.
					Progress.Mgr.EndProgressIfCancelled();
					if (!Canon.IsCanonical(bookNum))
						continue;
					foreach (VerseText verse in scrText.Parser.VerseText(bookNum, 0, true))
					{
						// Entries with a negative chapter number, or with a verse number of zero
						// or less, are left out of the corpus.
						if (verse.VerseRef.ChapterNum < 0 || verse.VerseRef.VerseNum <= 0)
							continue;
						// Words are parsed once per verse text. The same ranges are shared by
						// every reference that text covers.
						StringRange[] wordRanges = parser.ParseWords(verse.Text);
						// Each individual verse of a bridged reference is added separately with
						// the full bridged text. For example, a 3-4 bridge is stored under verse 3
						// and again under verse 4.
						foreach (SIL.Scripture.VerseRef vref in verse.VerseRef.AllVerses(false))
						{
							// References are converted to English versification and simplified, so
							// corpus keys use one versification whatever the project's own is.
							if (vref.Versification != SIL.Scripture.ScrVers.English)
								vref.ChangeVersification(SIL.Scripture.ScrVers.English);
							vref.Simplify();
							corpus.AddVerse(vref.ToString(), verse.Text, wordRanges);
						}
					}
					progSess.Incr();
				}
			}

			corpus.Seal();

			SaveCorpus(corpus, corpusCachePath);

			return corpus;
		}

		/// <summary>
		/// Save the specified corpus to a file using a serialization mechanism.
		/// </summary>
		static private void SaveCorpus(Corpus corp, string path)
		{
			BinaryWriter bw = null;
			string dir = Path.GetDirectoryName(path);
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			try
			{
				// Writes to a ".new" file and replaces the real cache only after the writer is
				// closed. A failure partway through therefore leaves any earlier cache untouched.
				FileStream stream = new FlushingStream(path + ".new");
				bw = new BinaryWriter(stream);
				bw.Write(corpusFileVersion);
				bw.Write(corp.Id.ToString());
				bw.Write(corp.Name);
				bw.Write(corp.LocalizedLanguage);
				bw.Write(corp.FontName);
				// Stored as a float to match ReadSingle in LoadCorpus.
				bw.Write((float)corp.FontSize);
				bw.Write(corp.LastModified.Ticks);
				bw.Write(corp.Verses.Count);

				using (IProgressSession progSess = Progress.Mgr.StartTask(
					0, corp.Verses.Count, Localizer.Str("Caching text...")))
				{
					foreach (Verse verse in corp.Verses)
					{
						progSess.Incr();
						bw.Write((string)verse.VerseRef);
						bw.Write(verse.Text);
						// The range count is written as UInt16 to match ReadUInt16 in LoadCorpus.
						// Each range then follows as two Int32 values, Index and then Length.
						bw.Write((UInt16)verse.WordRanges.Length);
						foreach (StringRange wordRange in verse.WordRanges)
						{
							bw.Write(wordRange.Index);
							bw.Write(wordRange.Length);
						}
					}
				}

				bw.Close();
				// Clearing bw after closing it keeps the finally block from closing it a second
				// time.
				bw = null;
				// The existing cache is deleted first so the move to the final path does not
				// collide with it.
				if (File.Exists(path))
					SIL.IO.RobustFile.Delete(path);
				SIL.IO.RobustFile.Move(path + ".new", path);
			}
			catch (IOException e)
			{
				Trace.TraceError("Failed to serialize. Reason: " + e.Message);
				// IO failures are traced and rethrown, so they surface from CreateCorpus.
				throw;
			}
			finally
			{
				if (bw != null)
					bw.Close();
			}
		}

		/// <summary>
		/// Load a corpus from a file using a serialization mechanism.
		/// Return null when the corpus data cannot be loaded.
		/// </summary>
		static private Corpus LoadCorpus(string path)
		{
			if (!File.Exists(path))
				return null;

			// The stream is closed in the finally block on every path, including the early return
			// on a version mismatch.
			FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read);
			try
			{
				BinaryReader br = new BinaryReader(stream);
				string ver = br.ReadString();
				// A cache written with a different format version is treated as absent, and the
				// caller rebuilds the corpus.
				if (!ver.Equals(corpusFileVersion))
					return null;
				HexId id = HexId.FromStr(br.ReadString());
				string name = br.ReadString();
				string lang = br.ReadString();
				string fontName = br.ReadString();
				float fontSize = br.ReadSingle();
				DateTime lastModified = new DateTime(br.ReadInt64());
				Corpus corp = new Corpus(id, name, lang, fontName, fontSize, lastModified);
				int count = br.ReadInt32();
				using (IProgressSession progSess = Progress.Mgr.StartTask(
					0, count, Localizer.Str("Loading cached text...")))
				{
					for (int i = 0; i < count; i++)
					{
						progSess.Incr();
						string vrefStr = br.ReadString();
						string verseStr = br.ReadString();
						int wordRangeCount = br.ReadUInt16();
						StringRange[] wordRanges = new StringRange[wordRangeCount];
						for (int j = 0; j < wordRangeCount; j++)
						{
							wordRanges[j].Index = br.ReadInt32();
							wordRanges[j].Length = br.ReadInt32();
						}
						corp.AddVerse(vrefStr, verseStr, wordRanges);
					}
				}

				corp.Seal();

				return corp;
			}
			catch (EndOfStreamException e)
			{
				// Truncated, unreadable or badly formatted caches yield null. Exceptions of any
				// other type are not caught here.
				Trace.TraceWarning("Failed to deserialize. Reason: " + e.Message);
				return null;
			}
			catch (IOException e)
			{
				Trace.TraceWarning("Failed to deserialize. Reason: " + e.Message);
				return null;
			}
			catch (FormatException e)
			{
				Trace.TraceWarning("Failed to deserialize. Reason: " + e.Message);
				return null;
			}
			finally
			{
				stream.Close();
			}
		}
	}
}
