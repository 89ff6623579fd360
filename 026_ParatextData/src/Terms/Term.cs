using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SIL.Scripture;

namespace Paratext.Data.Terms
{
	/// <summary>
	/// One occurrence of a term, kept in the list file as a reference id: the verse's BBBCCCVVV
	/// number, which may be followed by the position of the word in the verse.
	/// </summary>
	public class Verse
	{
		public Verse()
		{
		}

		public Verse(VerseRef verseRef)
		{
			VerseRef = verseRef;
		}

		/// <summary>The reference id as in the list file</summary>
		[XmlText]
		public string VerseText
		{
			get { return verseText ?? VerseRef.BBBCCCVVV.ToString("000000000"); }
			set
			{
				string text = value.Trim();
				VerseRef = new VerseRef(int.Parse(text.Substring(0, 9)), ScrVers.Original);
				verseText = text;
			}
		}
		private string verseText;

		[XmlIgnore]
		public VerseRef VerseRef
		{
			get { return verseRef; }
			set
			{
				verseRef = value;
				verseText = null;
			}
		}
		private VerseRef verseRef;

		public override string ToString()
		{
			return VerseRef.ToString();
		}
	}

	/// <summary>
	/// A biblical term of a term list: its lemma (with a sense number in its id when it has
	/// several), gloss, categories, semantic domains and the verses it occurs in.
	/// </summary>
	public class Term
	{
		[XmlAttribute]
		public string Id { get; set; }

		public string Language { get; set; }
		public string Transliteration { get; set; }
		public string Gloss { get; set; }

		/// <summary>The gloss a project list gives its own terms.</summary>
		public string LocalGloss { get; set; }

		/// <summary>Semantic domains, separated by ';'</summary>
		[XmlElement("Domain")]
		public string SemanticDomain { get; set; }

		[XmlElement("Category")]
		public List<string> CategoryIds { get; set; } = new List<string>();

		/// <summary>Links to dictionary entries, separated by ';'</summary>
		[XmlElement("Links")]
		public string LinkString { get; set; }

		[XmlArray("References"), XmlArrayItem("Verse")]
		public List<Verse> References { get; set; } = new List<Verse>();

		[XmlIgnore]
		public string Lemma => BiblicalTerms.RemoveSenseNumber(Id);

		[XmlIgnore]
		public IEnumerable<string> SemanticDomains => Split(SemanticDomain);

		[XmlIgnore]
		public IEnumerable<string> Links => Split(LinkString);

		public IEnumerable<VerseRef> VerseRefs()
		{
			return References.Select(v => v.VerseRef);
		}

		/// <summary>The lemma, or its transliteration when asked for and present.</summary>
		public string LemmaText(bool transliterate)
		{
			return transliterate && !string.IsNullOrEmpty(Transliteration) ? Transliteration : Lemma;
		}

		/// <summary>
		/// Sort key: OT terms before NT ones (and deuterocanonical ones after both unless they
		/// sort with the NT), then the lemma text.
		/// </summary>
		public string GetSortLemma(bool transliterate, bool sortNTAndDCTogether)
		{
			int group = 0;
			if (References.Count > 0)
			{
				int bookNum = References[0].VerseRef.BookNum;
				if (Canon.IsBookNT(bookNum))
					group = 1;
				else if (!Canon.IsBookOTNT(bookNum))
					group = sortNTAndDCTogether ? 1 : 2;
			}
			return group + LemmaText(transliterate);
		}

		/// <summary>A copy of the term; a deep copy has its own category and reference lists.</summary>
		public Term Clone(bool deep)
		{
			var term = (Term)MemberwiseClone();
			if (deep)
			{
				term.CategoryIds = new List<string>(CategoryIds);
				term.References = new List<Verse>(References);
			}
			return term;
		}

		public override string ToString()
		{
			return Id;
		}

		private static IEnumerable<string> Split(string list)
		{
			return (list ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
		}
	}
}
