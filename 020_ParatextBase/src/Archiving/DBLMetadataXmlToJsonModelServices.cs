/*
 * Turns DBL metadata XML into a JSON model by running it through a SmartFormat template and
 * parsing the resulting text. The second Export overload surrounds that result with defaults for a
 * given type and medium.
 */
using Newtonsoft.Json.Linq;
using Paratext.Data.Archiving;
using Paratext.Data.DBLServices;
using SmartFormat;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;

namespace Paratext.Base.Archiving
{
	public static class DBLMetadataXmlToJsonModelServices
	{
		public static string UnescapeXml(string xml)
		{
			// Wrapping lets the parser unescape entities, e.g. "&amp;" becomes "&".
			return System.Security.SecurityElement.FromString("<wrapped>" + xml + "</wrapped>")?.Text;
		}

		public static JObject Export(XElement dblMetadataXml, SmartFormatter smart = null,
			string template = "{:template(dblMetadataModelJson)}")
		{
			// The XML element is formatted with element deserialization and XML unescaping as
			// callbacks, so the template must produce text that parses as a JSON object.
			string jsonString = MetadataTemplateServices.SmartFormatData(
					dblMetadataXml,
					template,
					DBLMetadataXElementExtensions.DeserializeData,
					UnescapeXml);
			return JsonServices.RawParse<JObject>(jsonString);
		}

		public static JObject Export(XElement xeBase, string typeMedium, SmartFormatter smart = null)
		{
			JObject withBase = Export(xeBase, smart);
			JObject typeSignature = DBLMetadataJsonModelServices.CreateTypeSignature(typeMedium, smart);
			// The defaults are built from the type signature, then combined with the base export
			// and the signature itself, in that order.
			JObject defaults = DBLMetadataJsonModelServices.ExportDefaults(typeSignature, smart);
			return JsonServices.CreateWithMergeReplacements(defaults, withBase, typeSignature);
		}
	}
}
