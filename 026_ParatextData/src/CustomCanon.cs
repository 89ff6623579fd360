using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// The books, in their order, that an index or a publication covers; for a publication also its id, names and
	/// which form of the books with variants (Psalm 151 within Psalms, the Letter of Jeremiah within Baruch, the
	/// partial Greek Daniel) it has.
	/// </summary>
	public class CustomCanon
	{
		[XmlAttribute] public int Id { get; set; }
		[XmlAttribute] public string Name { get; set; } = "";
		[XmlAttribute] public string Abbreviation { get; set; } = "";
		[XmlAttribute] public string Description { get; set; } = "";
		/// <summary>True for the canon a project publishes by default.</summary>
		[XmlAttribute] public bool Default { get; set; }
		[XmlAttribute] public bool Psa151inPsa { get; set; }
		[XmlAttribute] public bool LjeInBar { get; set; }
		[XmlAttribute] public bool DagPartial { get; set; }

		/// <summary>
		/// Book ids ("GEN", "EXO", ...) in canon order.
		/// </summary>
		[XmlElement("Book")]
		public List<string> Books = new List<string>();

		public CustomCanon()
		{
		}

		public CustomCanon(IEnumerable<string> bookIds)
		{
			Books.AddRange(bookIds);
		}

		[XmlIgnore]
		public BookSet BookSet
		{
			get { return new BookSet(Books); }
		}
	}

	/// <summary>The canons a project publishes (its custom_canon.xml file).</summary>
	[XmlRoot("Canons")]
	public class CanonsData
	{
		public const string FileName = "custom_canon.xml";

		[XmlElement("Canon")]
		public List<CustomCanon> Canons = new List<CustomCanon>();

		/// <summary>The canon marked default (else the first; null when there is none).</summary>
		[XmlIgnore]
		public CustomCanon DefaultCanon => Canons.FirstOrDefault(c => c.Default) ?? Canons.FirstOrDefault();

		/// <summary>The canons of the project (none when it has no canons file).</summary>
		public static CanonsData Load(ScrText scrText)
		{
			return scrText.FileManager.GetXml<CanonsData>(FileName) ?? new CanonsData();
		}

		public void Save(ScrText scrText)
		{
			scrText.FileManager.SetXml(this, FileName);
		}
	}

	/// <summary>
	/// Whether the program runs for one of its developers (then projects that are otherwise hidden
	/// are found too).
	/// </summary>
	public static class PADeveloper
	{
		public static bool IsDeveloper;

		public static void LogSupporterStatus()
		{
			System.Diagnostics.Trace.WriteLine("   Developer = " + IsDeveloper);
		}
	}
}
