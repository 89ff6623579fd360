using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Paratext.Data.Archiving;
using SmartFormat;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Writes data of the DBL metadata JSON model into metadata XML. A model key names its place in the XML with
	/// '_' between the steps ("format_bitRate" is format/bitRate); a key of one step with a value is an attribute
	/// of the root ("id"). An array gives one element per item: an object item is named by its "type" ("resource",
	/// "content") or by the prefix its keys share ("relation_id" is a relation), else by the array's name without
	/// its plural s ("names" holds name); a value item is a book code (&lt;book code="MAT"/&gt;). An item's keys of
	/// one step with a value are its attributes. Below the root, items go into the element above the array when the
	/// array's name is their plural ("manifest_resources" puts the resources in manifest, "atoms" in their resource).
	/// </summary>
	public static class DBLMetadataJsonModelToXmlServices
	{
		/// <summary>The metadata XML of the JSON model (a DBLMetadata element)</summary>
		public static XElement Export(JObject jsonModel, SmartFormatter smart)
		{
			return Fork(new XElement("DBLMetadata"), jsonModel, smart);
		}

		/// <summary>The metadata version (typeVersion) the templates give entries of the type</summary>
		public static string DBLMetadataTemplateVersion(string typeMedium)
		{
			return JsonServices.GetString(DBLMetadataJsonModelServices.CreateTypeSignature(typeMedium,
				MetadataTemplateServices.CreateSmartFormatter()), "typeVersion", null);
		}

		/// <summary>
		/// A copy of the metadata with the new data written in: values replace the text of their element (made
		/// when missing; null removes it), objects give their properties below their element, arrays replace the
		/// items of their element.
		/// </summary>
		public static XElement Fork(XElement oldXml, JObject newData, SmartFormatter smart)
		{
			var result = new XElement(oldXml);
			WriteProperties(result, newData, "", null);
			return result;
		}

		/// <summary>Keys of items not named by a type whose values are elements (the texts of publications and book names)</summary>
		private static readonly string[] itemTextKeys =
			{ "name", "nameLocal", "abbreviation", "abbreviationLocal", "description", "descriptionLocal", "abbr", "short", "long" };

		/// <summary>Keys of one step with a value are attributes of the element; the rest are written below it</summary>
		private static void WriteProperties(XElement element, JObject data, string prefix, string[] textKeys)
		{
			foreach (var property in data.Properties())
			{
				string name = property.Name.Substring(prefix.Length);
				if (!name.Contains('_') && property.Value is JValue value && textKeys?.Contains(name) != true)
					element.SetAttributeValue(name, value.Type == JTokenType.Null ? null : value.ToString());
				else
					Write(element, name.Split('_'), property.Value);
			}
		}

		private static void Write(XElement parent, string[] path, JToken value)
		{
			var array = value as JArray;
			string arrayName = path.Last();
			// (an empty array's items are named as untyped items would be, so it replaces them in the same place)
			string itemName = array == null ? null : array.Count > 0 ? ItemName(array.First, arrayName) : arrayName.TrimEnd('s');
			if ((path.Length > 1 || parent.Parent != null) && itemName + "s" == arrayName)
				path = path.Take(path.Length - 1).ToArray();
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
			else if (array != null)
			{
				element.Elements(itemName).Remove();
				foreach (JToken item in array)
					AddItem(element, item, arrayName);
			}
			else
				element.Value = value.ToString();
		}

		private static void AddItem(XElement container, JToken item, string arrayName)
		{
			var element = new XElement(ItemName(item, arrayName));
			container.Add(element);
			if (!(item is JObject obj))
			{
				element.SetAttributeValue("code", item.ToString());
				return;
			}
			string prefix = SharedPrefix(obj);
			bool typed = JsonServices.GetString(obj, "type", null) != null;
			WriteProperties(element, new JObject(obj.Properties().Where(p => p.Name != "type")),
				prefix == null ? "" : prefix + "_", typed ? null : itemTextKeys);
		}

		private static string ItemName(JToken item, string arrayName)
		{
			if (!(item is JObject obj))
				return "book";
			return JsonServices.GetString(obj, "type", null) ?? SharedPrefix(obj) ?? arrayName.TrimEnd('s');
		}

		/// <summary>The first step all the keys share ("relation" of relation_id and relation_type), else null</summary>
		private static string SharedPrefix(JObject obj)
		{
			var firstSteps = obj.Properties().Select(p => p.Name.Contains('_') ? p.Name.Split('_')[0] : null).Distinct().ToList();
			return firstSteps.Count == 1 ? firstSteps[0] : null;
		}
	}
}
