using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Paratext.Data
{
	public static partial class UsfmToUsx
	{
		public static void ConvertToXmlWriter(ScrText scrText, ScrStylesheet scrStylesheet, List<UsfmToken> tokens, XmlWriter writer,
			bool includeUsxElement = true, string usxVersion = null)
		{
			ConvertToXmlWriter(scrStylesheet, tokens, writer, includeUsxElement, usxVersion);
		}

		/// <summary>
		/// Write the USX of USFM text of a book of the project
		/// </summary>
		public static void ConvertToXmlWriter(ScrText scrText, int bookNum, string usfm, XmlWriter writer, bool includeUsxElement,
			string usxVersion)
		{
			ScrStylesheet scrStylesheet = scrText.ScrStylesheet(bookNum);
			ConvertToXmlWriter(scrStylesheet, UsfmToken.Tokenize(scrStylesheet, usfm), writer, includeUsxElement, usxVersion);
		}

		public static string ConvertToXmlString(ScrText scrText, int bookNum, string usfm, bool includeUsxElement)
		{
			return ConvertToXmlString(scrText.ScrStylesheet(bookNum), usfm, includeUsxElement);
		}

		public static string ConvertToXmlString(ScrText scrText, ScrStylesheet scrStylesheet, string usfm, bool includeUsxElement)
		{
			return ConvertToXmlString(scrStylesheet, usfm, includeUsxElement);
		}

		public static XmlDocument ConvertToXmlDocument(ScrText scrText, int bookNum, string usfm)
		{
			return ConvertToXmlDocument(scrText.ScrStylesheet(bookNum), usfm);
		}

		/// <param name="scrText">the project</param>
		/// <param name="scrStylesheet">style sheet of the text</param>
		/// <param name="usfm">the text</param>
		/// <param name="preserveWhitespace">keep line breaks and runs of spaces of the text</param>
		public static XmlDocument ConvertToXmlDocument(ScrText scrText, ScrStylesheet scrStylesheet, string usfm, bool preserveWhitespace)
		{
			var doc = new XmlDocument { PreserveWhitespace = true };
			using (XmlWriter writer = doc.CreateNavigator().AppendChild())
				ConvertToXmlWriter(scrStylesheet, UsfmToken.Tokenize(scrStylesheet, usfm, preserveWhitespace), writer, true);
			return doc;
		}

		/// <summary>
		/// USX of a book of peripheral material, one document per division (\periph): the key is the division's id (empty
		/// for what comes before the first division).
		/// </summary>
		public static SortedDictionary<string, string> ConvertPeripheralBook(ScrText scrText, ScrStylesheet scrStylesheet, string usfm)
		{
			var result = new SortedDictionary<string, string>();
			var idRegex = new Regex(@"\|\s*id\s*=\s*""([^""]*)""");
			string[] parts = Regex.Split(usfm, @"(?=\\periph\s)");
			string header = "";
			foreach (string part in parts)
			{
				if (!part.StartsWith("\\periph"))
				{
					header = part;
					if (part.Trim().Length > 0 && !Regex.IsMatch(part, @"\\id\s+\S+\s*(\r?\n|$)"))
						result[""] = ConvertToXmlString(scrStylesheet, part, true);
					continue;
				}
				int lineEnd = part.IndexOf('\n');
				string firstLine = lineEnd < 0 ? part : part.Substring(0, lineEnd);
				Match id = idRegex.Match(firstLine);
				string key = id.Success ? id.Groups[1].Value : (result.Count + 1).ToString();
				// Each division is a document of its own, starting with the book's \id line
				result[key] = ConvertToXmlString(scrStylesheet, header + part, true);
			}
			if (result.Count == 0)
				result[""] = ConvertToXmlString(scrStylesheet, usfm, true);
			return result;
		}
	}
}
