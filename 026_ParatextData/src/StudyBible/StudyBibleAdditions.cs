using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Paratext.Data.StudyBible
{
	/// <summary>
	/// The contents of a study Bible additions file (a StudyBibleAdditions element holding Addition elements), read
	/// and written by the XML serializer, e.g. a copy of the file taken from the project's history.
	/// </summary>
	[XmlRoot("StudyBibleAdditions")]
	public class StudyBibleAdditions : IXmlSerializable
	{
		public List<UsfmModify> UsfmModifyList { get; } = new List<UsfmModify>();

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			XElement root = XElement.Load(reader.ReadSubtree());
			reader.Read();
			UsfmModifyList.AddRange(root.Elements("Addition").Select(UsfmModify.FromXml));
		}

		public void WriteXml(XmlWriter writer)
		{
			foreach (UsfmModify addition in UsfmModifyList)
				addition.ToXml().WriteTo(writer);
		}
	}
}
