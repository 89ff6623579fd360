using System;
using System.Collections.Generic;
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
