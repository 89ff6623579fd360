/*
 * Dictionary that writes itself as XML with one item element per entry, holding the serialized key
 * followed by the serialized value, and reads that layout back. The key and value serializers are
 * static, so all instances with the same type arguments share them. The string subclass adds an
 * entry-by-entry copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace PtxUtils
{
	[Serializable]
	[XmlRoot("dictionary")]
	public class SerializableDictionary<TKey, TValue>
		: Dictionary<TKey, TValue>, IXmlSerializable
	{
		private static XmlSerializer keySerializer = Memento.CreateXmlSerializer(typeof(TKey));
		private static XmlSerializer valueSerializer = Memento.CreateXmlSerializer(typeof(TValue));

		public XmlSchema GetSchema()
		{
			return null;
		}

		#region IXmlSerializable Members
		public void ReadXml(XmlReader reader)
		{
			// The empty flag must be read before Read() moves past the start tag, because an empty
			// element has no end tag to consume.
			var wasEmpty = reader.IsEmptyElement;
			reader.Read();

			if (wasEmpty)
				return;

			while (reader.NodeType != XmlNodeType.EndElement)
			{
				if (reader.NodeType == XmlNodeType.Whitespace)
				{
					reader.MoveToContent();
					continue;
				}

				reader.ReadStartElement("item");

				var key = (TKey)keySerializer.Deserialize(reader);
				var value = (TValue)valueSerializer.Deserialize(reader);

				// Indexer assignment means a repeated key keeps its last value instead of
				// throwing.
				this[key] = value;

				reader.ReadEndElement();
				reader.MoveToContent();
			}

			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			var nsMgr = new XmlSerializerNamespaces();
			// Mapping the empty prefix to the empty namespace stops the serializer from adding xsi
			// and xsd declarations to each key and value element.
			nsMgr.Add(string.Empty, string.Empty);

			foreach (var kvp in this)
			{
				writer.WriteStartElement("item");
				keySerializer.Serialize(writer, kvp.Key, nsMgr);
				valueSerializer.Serialize(writer, kvp.Value, nsMgr);
				writer.WriteEndElement();
			}
		}
		#endregion
	}

	[Serializable]
	public class SerializableStringDictionary : SerializableDictionary<string, string>
	{
		public SerializableStringDictionary Clone()
		{
			var result = new SerializableStringDictionary();
			foreach (var pair in this)
				result[pair.Key] = pair.Value;
			return result;
		}
	}
}
