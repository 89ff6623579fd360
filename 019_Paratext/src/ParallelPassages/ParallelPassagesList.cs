using System.Collections.Generic;
using System.Xml.Serialization;

namespace Paratext.ParallelPassages
{
	/// <summary>The parallel passages catalogue (ParallelPassages/ParallelPassages.xml beside the program)</summary>
	[XmlRoot("ParallelPassages")]
	public class ParallelPassagesList
	{
		[XmlElement("PassageSet")]
		public List<ParallelPassageSet> SerializablePassages = new List<ParallelPassageSet>();
	}

	/// <summary>Verses that parallel each other</summary>
	public class ParallelPassageSet
	{
		[XmlElement("Verse")]
		public List<VerseParallel> VerseParallel = new List<VerseParallel>();
	}

	/// <summary>A verse of a set (original versification), with its parallelism in the Hebrew or Greek text</summary>
	public class VerseParallel
	{
		[XmlAttribute("ref")]
		public string VerseStr;

		[XmlAttribute("heb")]
		public string HebParallel;

		[XmlAttribute("grk")]
		public string GrkParallel;
	}
}
