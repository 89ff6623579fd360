using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Marble
{
	/// <summary>
	/// One piece of an enhanced resource's text as it is stored in its books' token files (see MarbleBookTokens):
	/// a book, chapter or verse marker, the start or end of a paragraph or character run, plain text, a note, a
	/// reference, or a word or phrase linked to the source language (TextLink).
	/// </summary>
	public class MarbleToken
	{
		[XmlAttribute]
		public MarbleTokenType Type;

		/// <summary>The text (or the marker, number or note text) of the token</summary>
		[XmlAttribute]
		public string Value;

		/// <summary>Identifies the token within its book</summary>
		[XmlAttribute]
		public string Id;

		/// <summary>Links to lexicon entries: "dictionary:lemma:indices" separated by ';' (see MarbleLexicalLink)</summary>
		[XmlAttribute]
		public string LexicalLinks;

		/// <summary>The source-language words (references BBBCCCVVVWWWWW, separated by spaces) the token renders</summary>
		[XmlAttribute]
		public string TargetLinks;

		/// <summary>Keys of the encyclopedia entries of the token</summary>
		[XmlAttribute]
		public string ThematicLinks;

		/// <summary>Ids of the images of the token</summary>
		[XmlAttribute]
		public string ImageLinks;

		/// <summary>The whole phrase when the token is one part of a phrase ("…" between the parts), else null</summary>
		[XmlAttribute]
		public string PhraseText;

		/// <summary>The source-language text the token renders</summary>
		[XmlAttribute]
		public string SourceText;

		/// <summary>Part of speech of the source word ("phrase" for phrases)</summary>
		[XmlAttribute]
		public string PartOfSpeech;

		/// <summary>The verse a Reference token refers to</summary>
		[XmlAttribute]
		public string VerseReference;

		/// <summary>
		/// True when the token has links of the given kind and, when a filter text is given, they (or, except for a
		/// filter from the dictionary tab, the token's text) hold the filter text.
		/// </summary>
		public bool Matches(MarbleLinkType linkType, string filterText, MarbleForm.FilterOrigin filterClickOrigin)
		{
			string links = GetLinks(linkType);
			if (string.IsNullOrEmpty(links))
				return false;
			if (string.IsNullOrEmpty(filterText))
				return true;
			if (linkType == MarbleLinkType.Lexical && MarbleLexicalLink.IsAnyLemmaInLinks(links, filterText))
				return true;
			if (filterClickOrigin == MarbleForm.FilterOrigin.DictionaryTab)
				return false;
			return links.Contains(filterText) || (PhraseText ?? Value ?? "").Contains(filterText);
		}

		private string GetLinks(MarbleLinkType linkType)
		{
			switch (linkType)
			{
				case MarbleLinkType.Lexical:
					return LexicalLinks;
				case MarbleLinkType.Thematic:
					return ThematicLinks;
				case MarbleLinkType.Image:
				case MarbleLinkType.Map:
					return ImageLinks;
				default:
					return TargetLinks;
			}
		}

		/// <summary>Adds the token's rendering to the list of translations, once.</summary>
		public void AddToTranslations(List<string> translations)
		{
			string translation = PhraseText ?? Value;
			if (!string.IsNullOrEmpty(translation) && !translations.Contains(translation))
				translations.Add(translation);
		}

		/// <summary>The source-language words (references) the token renders</summary>
		internal IEnumerable<string> TargetReferences =>
			(TargetLinks ?? "").Split(new[] { ' ', ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries);

		internal bool RendersReference(string reference) => TargetReferences.Any(r => r == reference);
	}
}
