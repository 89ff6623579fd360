using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using SmartFormat;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Writes data of the DBL metadata JSON model into metadata XML. A model key names its place in the XML with
	/// '_' between the steps ("format_bitRate" is format/bitRate); a key of one step with a value is an attribute
	/// of the root ("id").
	/// </summary>
	public static class DBLMetadataJsonModelToXmlServices
	{
		/// <summary>
		/// A copy of the metadata with the new data written in: values replace the text of their element (made
		/// when missing; null removes it), objects give their properties below their element.
		/// </summary>
		public static XElement Fork(XElement oldXml, JObject newData, SmartFormatter smart)
		{
			var result = new XElement(oldXml);
			foreach (var property in newData.Properties())
			{
				if (!property.Name.Contains('_') && property.Value is JValue rootValue)
					result.SetAttributeValue(property.Name, rootValue.Type == JTokenType.Null ? null : rootValue.ToString());
				else
					Write(result, property.Name.Split('_'), property.Value);
			}
			return result;
		}

		private static void Write(XElement parent, string[] path, JToken value)
		{
			XElement element = parent;
			foreach (string step in path)
			{
				XElement child = element.Element(step);
				if (child == null)
				{
					if (value.Type == JTokenType.Null)
						return;
					element.Add(child = new XElement(step));
				}
				element = child;
			}
			if (value.Type == JTokenType.Null)
				element.Remove();
			else if (value is JObject obj)
			{
				foreach (var property in obj.Properties())
					Write(element, property.Name.Split('_'), property.Value);
			}
			else
				element.Value = value.ToString();
		}
	}
}
