/*
 * Holds a text's verses in insertion order, each numbered by its position, with a map from verse
 * reference to verse. Verses can be added until Seal is called, and Catalog requires a sealed
 * corpus so that its per-verse arrays match Verses.Count. IntersectCorpuses and FilterVerses build
 * new sealed corpora from existing ones, renumbering the verses they keep.
 */
using System;
using System.Collections.Generic;

using Paratext.Data;

using PtxUtils;

namespace Linguistics
{
	public sealed class Corpus
	{
		public readonly HexId Id;
		public readonly string Name;
		public string LocalizedLanguage { get; private set; }
		public readonly DateTime LastModified;
		public readonly string FontName;
		public readonly float FontSize;

		private readonly List<Verse> verses;
		private readonly Dictionary<object, Verse> refToVerse;
		private bool isSealed;

		public Corpus(HexId id, string name, string localizedLanguage, string fontName, float fontSize, DateTime lastModified)
		{
			Id = id;
			Name = name;
			LocalizedLanguage = localizedLanguage;
			LastModified = lastModified;
			FontName = id.Equals("INEU") ? "Pigiarniq" : fontName;
			FontSize = fontSize;
			this.verses = new List<Verse>(2000); // Some texts are over 2000
			this.refToVerse = new Dictionary<object, Verse>(2000);
			isSealed = false;
		}

		/// ------------------------------------------------------------------------------------
		public List<Verse> Verses
		{
			get { return verses; }
		}

		/// ------------------------------------------------------------------------------------
		public bool Sealed
		{
			get { return isSealed; }
		}

		/// ------------------------------------------------------------------------------------
		public void Seal()
		{
			isSealed = true;
		}

		/// ------------------------------------------------------------------------------------
		public void AddVerse(object verseRef, string text, StringRange[] wordRanges)
		{
			if (isSealed)
				throw new InvalidOperationException("Corpus is sealed");
			// A reference that is already present is ignored, so the first text added for it
			// stays.
			if (refToVerse.ContainsKey(verseRef))
				return;
			Verse verse = new Verse(verseRef, text, wordRanges);
			// The sequence id equals the verse's index in verses, which lets it index arrays sized
			// by Verses.Count.
			verse.seqId = verses.Count;
			refToVerse.Add(verse.VerseRef, verse);
			verses.Add(verse);
		}

		public static void IntersectCorpuses(Corpus a, Corpus b, out Corpus aprime, out Corpus bprime)
		{
			aprime = new Corpus(a.Id, a.Name, a.LocalizedLanguage, a.FontName, a.FontSize, a.LastModified);
			bprime = new Corpus(b.Id, b.Name, b.LocalizedLanguage, b.FontName, b.FontSize, b.LastModified);
			// Walking a's verses and adding to both results in step gives each kept pair the same
			// sequence id in both: if a holds refs X,Y,Z and b lacks Y, then X is 0 and Z is 1 in
			// both aprime and bprime.
			foreach (Verse averse in a.verses)
			{
				Verse bverse = b.LookupVerse(averse.VerseRef);
				if (bverse != null)
				{
					// The new verses hold the same Text string and WordRanges array as the
					// originals, not copies.
					aprime.AddVerse(averse.VerseRef, averse.Text, averse.WordRanges);
					bprime.AddVerse(bverse.VerseRef, bverse.Text, bverse.WordRanges);
				}
			}
			aprime.Seal();
			bprime.Seal();
		}

		public Corpus FilterVerses(Predicate<Verse> verseFilter)
		{
			// The result is sealed and numbers its kept verses from 0, so its sequence ids can
			// differ from those in this corpus.
			var corpus = new Corpus(this.Id, this.Name, this.LocalizedLanguage, this.FontName, this.FontSize, this.LastModified);
			foreach (var v in this.verses)
			{
				if (verseFilter(v))
				{
					corpus.AddVerse(v.VerseRef, v.Text, v.WordRanges);
				}
			}
			corpus.Seal();
			return corpus;
		}

		/// ------------------------------------------------------------------------------------
		public Verse LookupVerse(object verseRef)
		{
			Verse verse;
			refToVerse.TryGetValue(verseRef, out verse);
			return verse;
		}

		/// ------------------------------------------------------------------------------------
		public int LookupVerseSeqId(object verseRef)
		{
			// Returns -1 instead of throwing when the reference is unknown.
			Verse verse = LookupVerse(verseRef);
			if (verse == null)
				return -1;
			return verse.SeqId;
		}
	}

	/// ------------------------------------------------------------------------------------
	public class Verse : IComparable
	{
		public readonly object VerseRef;
		public readonly string Text;
		public readonly StringRange[] WordRanges;
		internal int seqId;

		internal Verse(object verseRef, string text, StringRange[] wordRanges)
		{
			VerseRef = verseRef;
			Text = text;
			WordRanges = wordRanges;
		}

		public int SeqId {
			get { return seqId; }
		}

		public int CompareTo(Object obj)
		{
			// Verses are ordered by sequence id; any argument that is not a Verse, null included,
			// throws.
			if (obj is Verse)
			{
				Verse verse = (Verse)obj;
				return seqId.CompareTo(verse.seqId);
			}
			throw new ArgumentException("Object is not a Verse");
		}
	}
}
