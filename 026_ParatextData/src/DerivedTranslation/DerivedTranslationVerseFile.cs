using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SIL.Scripture;

namespace Paratext.Data.DerivedTranslation
{
	/// <summary>State of a verse of a derived translation (e.g. a daughter translation) against its base text.</summary>
	public enum TranslationStatus
	{
		/// <summary>The verse was changed since it was marked finished (or can't be told).</summary>
		Unspecified,
		/// <summary>The verse has no text.</summary>
		Empty,
		/// <summary>The verse was never marked finished.</summary>
		Unfinished,
		/// <summary>Marked finished, and neither it nor its base verse changed since.</summary>
		Finished,
		/// <summary>Marked finished, but the base verse changed since.</summary>
		Outdated,
		/// <summary>The base text has no verse of this reference.</summary>
		DifferentVerses,
		/// <summary>Marked finished, but the base verse was changed and the verse as well.</summary>
		BaseTextDifferent,
		/// <summary>The verse covers other verses (a bridge) than the base text's.</summary>
		VerseRangesDiffer
	}

	public static class TranslationStatusExtensions
	{
		/// <summary>True for verses that still need work.</summary>
		public static bool IsUnfinished(this TranslationStatus status)
		{
			return status != TranslationStatus.Finished && status != TranslationStatus.Empty;
		}
	}

	/// <summary>
	/// The verses of a derived translation marked finished, with the verse and its base verse as they were then. Kept in
	/// the derived project's "DerivedTranslationStatus.xml" (Verse elements with Ref, Derived and Base).
	/// </summary>
	public class DerivedTranslationVerseFile
	{
		public const string FileName = "DerivedTranslationStatus.xml";

		private static readonly Dictionary<string, DerivedTranslationVerseFile> files = new Dictionary<string, DerivedTranslationVerseFile>();
		private readonly ScrText scrText;
		private readonly Dictionary<string, FinishedVerse> verses = new Dictionary<string, FinishedVerse>();

		private DerivedTranslationVerseFile(ScrText scrText)
		{
			this.scrText = scrText;
			if (!scrText.FileManager.Exists(FileName))
				return;
			foreach (XElement elem in XDocument.Parse(scrText.FileManager.ReadAllText(FileName)).Root.Elements("Verse"))
				verses[(string)elem.Attribute("Ref")] = new FinishedVerse((string)elem.Element("Derived"), (string)elem.Element("Base"));
		}

		public static DerivedTranslationVerseFile Get(ScrText derivedScrText)
		{
			lock (files)
			{
				DerivedTranslationVerseFile file;
				if (!files.TryGetValue(derivedScrText.Directory, out file))
					files[derivedScrText.Directory] = file = new DerivedTranslationVerseFile(derivedScrText);
				return file;
			}
		}

		private static string Key(VerseRef reference)
		{
			return reference.ToString();
		}

		public void MarkFinished(VerseRef reference, string derivedUsfm, string baseUsfm)
		{
			verses[Key(reference)] = new FinishedVerse(derivedUsfm, baseUsfm);
		}

		public void ClearStatus(VerseRef reference)
		{
			verses.Remove(Key(reference));
		}

		/// <summary>State of the verse with the derived and base USFM it has now.</summary>
		/// <param name="exactReferenceInBase">false when the base text has the verse only within another range</param>
		/// <param name="foundAllReferencesInBase">false when the base text lacks verses of the reference</param>
		public TranslationStatus GetStatus(VerseRef reference, string derivedUsfm, string baseUsfm, bool exactReferenceInBase,
			bool foundAllReferencesInBase)
		{
			if (string.IsNullOrEmpty(derivedUsfm))
				return TranslationStatus.Empty;
			if (!foundAllReferencesInBase)
				return TranslationStatus.DifferentVerses;
			if (!exactReferenceInBase)
				return TranslationStatus.VerseRangesDiffer;
			FinishedVerse finished;
			if (!verses.TryGetValue(Key(reference), out finished))
				return TranslationStatus.Unfinished;
			bool derivedSame = finished.DerivedUsfm == derivedUsfm;
			bool baseSame = finished.BaseUsfm == baseUsfm;
			if (derivedSame)
				return baseSame ? TranslationStatus.Finished : TranslationStatus.Outdated;
			return baseSame ? TranslationStatus.Unspecified : TranslationStatus.BaseTextDifferent;
		}

		/// <summary>The base USFM stored for the finished verses of the book (or chapter), in verse order.</summary>
		public IEnumerable<VerseUsfm> GetStoredBaseUsfm(VerseRef reference, bool singleChapter, ScrVers versification)
		{
			var stored = new List<VerseUsfm>();
			foreach (KeyValuePair<string, FinishedVerse> pair in verses)
			{
				VerseRef vref;
				if (!VerseRef.TryParse(pair.Key, out vref))
					continue;
				vref.Versification = versification;
				if (vref.BookNum == reference.BookNum && (!singleChapter || vref.ChapterNum == reference.ChapterNum))
					stored.Add(new VerseUsfm(vref, pair.Value.BaseUsfm));
			}
			return stored.OrderBy(v => v.VerseRef.BBBCCCVVV).ToList();
		}

		public void Save()
		{
			var root = new XElement("DerivedTranslationStatus", verses.OrderBy(v => v.Key).Select(v => new XElement("Verse",
				new XAttribute("Ref", v.Key), new XElement("Derived", v.Value.DerivedUsfm), new XElement("Base", v.Value.BaseUsfm))));
			using (WriteLock writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectFile(scrText, FileName), "Derived", null, false))
			{
				scrText.FileManager.WriteAllText(FileName, new XDocument(root).ToString());
				writeLock.NotifyChange();
			}
		}

		private class FinishedVerse
		{
			public FinishedVerse(string derivedUsfm, string baseUsfm)
			{
				DerivedUsfm = derivedUsfm ?? "";
				BaseUsfm = baseUsfm ?? "";
			}

			public string DerivedUsfm { get; }
			public string BaseUsfm { get; }
		}
	}
}
