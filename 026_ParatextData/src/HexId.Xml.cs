using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Paratext.Data
{
	/// <summary>An id in saved XML (window layouts, settings) is its hexadecimal string.</summary>
	public sealed partial class HexId : IXmlSerializable
	{
		/// <summary>For the XML serializer only</summary>
		private HexId()
		{
		}

		public XmlSchema GetSchema() => null;

		public void ReadXml(XmlReader reader)
		{
			bytes = FromStrSafe(reader.ReadElementContentAsString())?.bytes ?? new byte[0];
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteString(Id);
		}
	}
}
