/*
 * Reads DBL text metadata XML into a flat JObject whose keys are element paths with "/" turned
 * into "_", then merges that object into the GBC record's data. Simple elements pass through
 * GetSubElementValue and CopyValue. System ids are gathered into one "identification_systemId"
 * array by GetJsonSystemId. Book names come from the publications' structure via DBLMetadata. All
 * copy steps write into the same JObject, so a later step overwrites any key an earlier one set.
 */
using Chorus.Utilities;
using Newtonsoft.Json.Linq;
using Paratext.Data;
using Paratext.Data.DBLServices;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// These methods are used to copy metadata existing in DBL metadata into a gbc structure which
	///  can then be updated using Paratext scrtext data and rewritten as DBL metadata.
	/// </summary>
	public static class TextMetadataXmlFromScrTextToGbcJsonServices
	{
		/// <summary>
		/// Copies the text metadata into the GBC record: identification, system ids, language, book names and
		/// archive status. Without overrideBiblePropertiesFromTextMetadata the record keeps the values it has and
		/// takes from the metadata only the keys it lacks.
		/// </summary>
		public static void Copy(XElement metadata, GBCBible gbcBible, bool overrideBiblePropertiesFromTextMetadata)
		{
			var json = new JObject();
			foreach (string xpath in new[] { "identification/name", "identification/nameLocal", "identification/abbreviation",
				"identification/abbreviationLocal", "identification/scope", "identification/description" })
				CopySimpleElement(metadata, json, xpath);
			CopySimpleElement(metadata, json, "identification/dateCompleted", true);
			CopyAllSystemIds(metadata, json);
			CopyLanguageData(metadata, json);
			CopyBookNames(metadata, json);
			CopyToArchiveStatus(metadata, json);
			// Every collected key is a candidate. Because language_nameLocal is always present as
			// an empty string, override mode blanks any value the record had for it.
			foreach (var property in json.Properties())
			{
				if (overrideBiblePropertiesFromTextMetadata || gbcBible.Data[property.Name] == null)
					gbcBible.Data[property.Name] = property.Value;
			}
		}

		public static void CopyToArchiveStatus(XElement metadata, JObject json)
		{
			CopySimpleElement(metadata, json, "archiveStatus/archivistName");
			CopySimpleElement(metadata, json, "archiveStatus/comments");
			CopySimpleElement(metadata, json, "archiveStatus/dateArchived");
			CopySimpleElement(metadata, json, "archiveStatus/dateUpdated");
		}

		public static void CopyLanguageData(XElement metadata, JObject json)
		{
			CopySimpleElement(metadata, json, "language/ldml", true);
			CopySimpleElement(metadata, json, "language/iso");
			CopySimpleElement(metadata, json, "language/name");
			json["language_nameLocal"] = ""; // Don't know how to get this.
			CopySimpleElement(metadata, json, "language/rod", true);
			CopySimpleElement(metadata, json, "language/script");
			CopySimpleElement(metadata, json, "language/scriptCode");
			CopySimpleElement(metadata, json, "language/scriptDirection");
			CopySimpleElement(metadata, json, "language/numerals", true);
		}

		private static void CopyComplexSystemIds(XElement metadata, JObject json)
		{
			CopyDBLSystemId(metadata, json);
			CopyParatextSystemIds(metadata, json);
		}

		private static void CopyParatextSystemIds(XElement metadata, JObject json)
		{
			// A paratext entry is created even when the metadata has no such systemId, with all
			// four fields set to empty strings. A ptreg entry is added only when its element
			// exists.
			XElement systemId = metadata.Element("identification")?.XPathSelectElement("systemId[@type='paratext']");
			GetJsonSystemId(json, "paratext")["text"] = systemId?.Element("id")?.Value ?? "";
			GetJsonSystemId(json, "paratext")["name"] = systemId?.Element("name")?.Value ?? "";
			GetJsonSystemId(json, "paratext")["fullname"] = systemId?.Element("fullName")?.Value ?? "";
			GetJsonSystemId(json, "paratext")["csetid"] = systemId?.Element("csetId")?.Value ?? "";

			XElement ptregSystemId = metadata.Element("identification")?.XPathSelectElement("systemId[@type='ptreg']");
			if (ptregSystemId != null)
			{
				GetJsonSystemId(json, "ptreg")["text"] = ptregSystemId.Element("id")?.Value;
			}
		}

		internal static void CopyDBLSystemId(XElement metadata, JObject json)
		{
			// A missing or whitespace-only id attribute leaves the array without a dbl entry.
			string dblId = metadata.GetAttributeValue("id");
			if (!string.IsNullOrWhiteSpace(dblId))
				GetJsonSystemId(json, "dbl")["text"] = metadata.GetAttributeValue("id");
		}

		private static JObject GetJsonSystemId(JObject json, string type)
		{
			// Returns the entry whose type matches, creating the array and the entry on first use.
			// As a result, repeated calls for one type all edit the same object.
			JArray systemIds = (JArray)json["identification_systemId"];
			if (systemIds == null)
			{
				systemIds = new JArray();
				json["identification_systemId"] = systemIds;
			}
			foreach (JObject systemId in systemIds)
			{
				if ((string)systemId["type"] == type)
					return systemId;
			}
			JObject result = new JObject();
			result["type"] = type;
			systemIds.Add(result);
			return result;
		}

		public static void CopyBookNames(XElement metadata, JObject json)
		{
			DBLMetadata md = DBLMetadata.Create(metadata);
			JArray bookNameArray = new JArray();
			Dictionary<string, Name> bookNames = new Dictionary<string, Name>();
			// Prefer names associated with book role in structure/@all
			foreach (IPublication pub in md.Publications)
			{
				// Only structure entries whose role is one of this publication's canonical book
				// codes count, and the first publication to supply a role wins. If an entry's name
				// has no match in Names, the role stays open for a later entry.
				var books = new HashSet<string>(pub.CanonicalContentBookCodes);
				foreach (IPublicationContent structElement in
					pub.StructureContent.Where(c => c.Role.Length > 0 && books.Contains(c.Role) && !bookNames.ContainsKey(c.Role)))
				{
					if (md.Names.TryGetValue(structElement.Name, out Name name))
						bookNames[structElement.Role] = name;
				}
			}
			foreach (var kvp in bookNames)
			{
				var bookNameObj = new JObject();
				string bookCode = kvp.Key;
				Name name = kvp.Value;
				bookNameObj["code"] = bookCode;
				bookNameObj["long"] = name.Long;
				bookNameObj["short"] = name.Short;
				bookNameObj["abbr"] = name.Abbr;
				bookNameArray.Add(bookNameObj);
			}
			// The key is set even when no book names were found, in which case it holds an empty
			// array.
			json["bookNames_book"] = bookNameArray;
		}

		// this is a hack. Doesn't properly do all system ids
		public static void CopyAllSystemIds(XElement metadata, JObject json)
		{
			CopyComplexSystemIds(metadata, json);
			// After the dbl, paratext and ptreg ids are set, each systemId element except gbc sets
			// its type's text from its id child, or to an empty string if it has none.
			foreach (XElement systemId in metadata.XPathSelectElements("identification/systemId"))
			{
				string type = (string)systemId.Attribute("type");
				if (type == "gbc")
					continue;
				GetJsonSystemId(json, type)["text"] = systemId.Element("id")?.Value ?? "";
			}
		}

		public static void CopySimpleElement(XElement metadata, JObject json, string xpath, bool skipIfEmpty = false)
		{
			string elementValue = GetSubElementValue(metadata, xpath);
			CopyValue(json, xpath, skipIfEmpty, elementValue);
		}

		private static void CopyValue(JObject json, string element1, bool skipIfEmpty, string elementValue)
		{
			// Null means the element is absent, so nothing is written. An empty value is written
			// unless skipIfEmpty is set.
			if (elementValue == null)
				return;
			if (elementValue.Length == 0 & skipIfEmpty)
				return;
			// For "language/iso" the key becomes "language_iso". A value reading "true" or "false"
			// in any case is stored as a JSON boolean; anything else is stored as a string.
			string gbcKey = element1.Replace("/", "_");
			bool boolValue = false;
			if (bool.TryParse(elementValue.ToLowerInvariant(), out boolValue))
				json[gbcKey] = boolValue;
			else
				json[gbcKey] = elementValue;
		}

		/// <summary>
		/// Works like CopySimpleElement, except the caller chooses the key. Slashes in the chosen
		/// key are still replaced by underscores.
		/// </summary>
		public static void CopySimpleElementToKey(XElement metadata, JObject json, string gbcKey, string xpath, bool skipIfEmpty = false)
		{
			string elementValue = GetSubElementValue(metadata, xpath);
			CopyValue(json, gbcKey, skipIfEmpty, elementValue);
		}

		private static string GetSubElementValue(XElement metadata, string xpath, string subElement = null)
		{
			XElement element = metadata.XPathSelectElement(xpath);
			if (element == null)
				return null;
			if (!string.IsNullOrEmpty(subElement))
				element = element.Element(subElement);
			// Elements marked as xhtml by a contentType or type attribute return their inner
			// markup rather than their text. For example, <p>Hi</p> keeps its tags instead of
			// becoming "Hi".
			if (element != null && (element.GetAttributeValue("contentType") == "xhtml" || element.GetAttributeValue("type") == "xhtml"))
			{
				var thisReader = element.CreateReader();
				thisReader.MoveToContent();
				return thisReader.ReadInnerXml();
			}
			return element?.Value;
		}
	}
}
