/*
 * Plain XmlSerializer data classes for a wordform inventory. Each wordform lists its analyses,
 * each analysis is a sequence of morphemes, and each morpheme holds one realization string tagged
 * with a morpheme type attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Linguistics.Morph
{
	[XmlRoot("wordform-inventory-interchange")]
	public class WordFormInventoryInterchange
	{
		[XmlElement("wordforms")]
		public List<WordFormInfo> WordForms;
	}

	[XmlRoot("wordform-info")]
	public class WordFormInfo
	{
		[XmlElement("wordform")]
		public string WordForm { get; set; }

		[XmlElement("analyses")]
		public List<WordFormAnalysis> Analyses;
	}

	[XmlRoot("analysis")]
	public class WordFormAnalysis
	{
		[XmlElement("morpheme-sequence")]
		public List<WordFormMorpheme> MorphemeSequence;
	}

	[XmlRoot("morpheme")]
	public class WordFormMorpheme
	{
		/// <summary>
		/// This member has no XmlElement attribute, so it is serialized under its member name,
		/// Realization.
		/// </summary>
		public WordFormRealization Realization;
	}

	[XmlRoot("realization")]
	public class WordFormRealization
	{
		[XmlAttribute("morphType")]
		public MorphemeType MorphemeType { get; set; }
		[XmlText]
		public string Realization { get; set; }
	}
}
