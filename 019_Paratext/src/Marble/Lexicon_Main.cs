using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Marble
{
	#region class Lexicon_Main
	/// <summary />
	[SerializableAttribute]
	[XmlRootAttribute("Lexicon")]
	public class Lexicon_Main : List<Lexicon_Entry>
	{
	}
	#endregion

	#region class Lexicon_Entry
	/// <summary>A lexicon entry: a lemma with its base forms (homographs) and notes</summary>
	public class Lexicon_Entry
	{
		/// <summary />
		[XmlAttribute("Lemma")]
		public string Lemma;
		/// <summary>Other spellings of the lemma</summary>
		[XmlArrayItem("AlternateLemma")]
		public List<string> AlternateLemmas = new List<string>();
		/// <summary />
		[XmlArrayItem("BaseForm")]
		public List<Lexicon_BaseForm> BaseForms = new List<Lexicon_BaseForm>();
		/// <summary />
		[XmlArrayItem("Note")]
		public List<Lexicon_Note> Notes = new List<Lexicon_Note>();

		/// <summary>The base form at this index, null when there is none</summary>
		public Lexicon_BaseForm GetBaseForm(int index)
		{
			return index >= 0 && index < BaseForms.Count ? BaseForms[index] : null;
		}

		/// <summary>The meaning (of any base form) with this entry code, null when there is none</summary>
		public Lexicon_LexicalMeaning GetMeaningForCode(string entryCode)
		{
			return BaseForms.SelectMany(b => b.LEXMeanings).FirstOrDefault(m => m.LEXEntryCode == entryCode);
		}
	}
	#endregion

	#region class Lexicon_BaseForm
	/// <summary>A base form (homograph) of an entry with its meanings</summary>
	public class Lexicon_BaseForm
	{
		/// <summary />
		[XmlArrayItem("LEXMeaning")]
		public List<Lexicon_LexicalMeaning> LEXMeanings = new List<Lexicon_LexicalMeaning>();

		/// <summary>The meaning at this index, null when there is none</summary>
		public Lexicon_LexicalMeaning GetLexMeaning(int index)
		{
			return index >= 0 && index < LEXMeanings.Count ? LEXMeanings[index] : null;
		}
	}
	#endregion

	#region class Lexicon_LexicalMeaning
	/// <summary>
	/// A meaning of a base form: its senses (one per language), collocations and the source words it is the
	/// meaning of (references BBBCCCVVVWWWWW, the word position after the verse).
	/// </summary>
	public class Lexicon_LexicalMeaning
	{
		/// <summary />
		[XmlAttribute("EntryCode")]
		public string LEXEntryCode;
		/// <summary />
		[XmlArrayItem("LEXSense")]
		public List<Sense> LEXSenses = new List<Sense>();
		/// <summary />
		[XmlArrayItem("LEXCollocation")]
		public List<string> LEXCollocations = new List<string>();
		/// <summary />
		[XmlArrayItem("LEXReference")]
		public List<string> LEXReferences = new List<string>();
		/// <summary />
		[XmlArrayItem("LEXDomain")]
		public List<string> LEXDomains = new List<string>();
		/// <summary />
		[XmlArrayItem("LEXSubDomain")]
		public List<string> LEXSubDomains = new List<string>();

		/// <summary>The sense in this language, else the English one, else the first one (null when there are none)</summary>
		public Sense BestSense(string languageId)
		{
			return LEXSenses.FirstOrDefault(s => s.LanguageCode == languageId) ??
				LEXSenses.FirstOrDefault(s => s.LanguageCode == "en") ?? LEXSenses.FirstOrDefault();
		}
	}
	#endregion

	#region class Lexicon_Localization
	/// <summary />
	public class Lexicon_Localization
	{
		/// <summary />
		[XmlAttribute("LanguageCode")]
		public string LanguageCode;
		/// <summary />
		[XmlElement("DateTime")]
		public string DateTime;
	}
	#endregion

	#region class Lexicon_MeaningOfName
	/// <summary />
	public class Lexicon_MeaningOfName
	{
		/// <summary />
		[XmlAttribute("LanguageCode")]
		public string LanguageCode;
		/// <summary />
		[XmlElement("Meaning")]
		public string Meaning;
	}
	#endregion

	#region class Lexicon_Note
	/// <summary />
	public class Lexicon_Note
	{
		/// <summary />
		[XmlAttribute("Caller")]
		public int Caller;
		/// <summary />
		[XmlAttribute("LanguageCode")]
		public string LanguageCode;
		/// <summary />
		[XmlArrayItem("Reference")]
		public List<string> References;
		/// <summary />
		[XmlElement("Content")]
		public string Content;
	}
	#endregion

	#region class Lexicon_RelatedWord
	/// <summary />
	public class Lexicon_RelatedWord
	{
		/// <summary />
		public string Word;
	}
	#endregion

	#region class Link
	/// <summary />
	public class Link
	{
		/// <summary />
		public string TargetString;
		/// <summary />
		public string TargetResource;
	}
	#endregion

	#region class Sense
	/// <summary />
	public class Sense
	{
		/// <summary />
		[XmlAttribute("LanguageCode")]
		public string LanguageCode;
		/// <summary />
		[XmlElement("DefinitionLong")]
		public string DefinitionLong;
		/// <summary />
		[XmlElement("DefinitionShort")]
		public string DefinitionShort;
		/// <summary />
		[XmlArrayItem("Gloss")]
		public List<string> Glosses;
		/// <summary />
		[XmlElement("Comments")]
		public string Comments;
	}
	#endregion
}
