using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace NetLoc
{
	/// <summary>
	/// Reads and writes language files in the XLIFF 1.2 format (one trans-unit per key: the key path as id, the
	/// default text as source, the translation as target). The language id is the file's target-language; its
	/// display name and direction are header notes.
	/// </summary>
	public static class XLiffFileUtils
	{
		private static readonly XNamespace ns = "urn:oasis:names:tc:xliff:document:1.2";
		private const string combinedNameNote = "CombinedName";
		private const string rightToLeftNote = "RightToLeft";

		/// <summary>True when the file is an XLIFF document.</summary>
		public static bool IsXLiffFile(string path)
		{
			if (!File.Exists(path))
				return false;
			try
			{
				using (var reader = XmlReader.Create(path))
				{
					reader.MoveToContent();
					return reader.LocalName == "xliff";
				}
			}
			catch (XmlException)
			{
				return false;
			}
		}

		/// <summary>Reads a language from an XLIFF file or an XML language file; null when the file is neither.</summary>
		public static LocLanguage ReadLocLanguageData(string path)
		{
			if (!IsXLiffFile(path))
				return File.Exists(path) ? LocLanguage.Load(path) : null;
			var file = XDocument.Load(path).Root.Element(ns + "file");
			if (file == null)
				return null;
			var notes = file.Element(ns + "header")?.Elements(ns + "note").ToList() ?? new List<XElement>();
			return new LocLanguage
			{
				Id = (string)file.Attribute("target-language"),
				CombinedName = (string)notes.FirstOrDefault(n => (string)n.Attribute("from") == combinedNameNote),
				RightToLeft = string.Equals((string)notes.FirstOrDefault(n => (string)n.Attribute("from") == rightToLeftNote), "true",
					StringComparison.OrdinalIgnoreCase),
				Entries = TransUnits(file)
					.Where(u => u.Element(ns + "target") != null)
					.Select(u => new LocLanguageEntry((string)u.Attribute("id"), (string)u.Element(ns + "target")))
					.ToArray()
			};
		}

		/// <summary>The keys (id and source text) of an XLIFF file.</summary>
		public static List<LocKey> ReadXLiffAsLocKeys(string path)
		{
			var file = XDocument.Load(path).Root.Element(ns + "file");
			return TransUnits(file).Select(u => new LocKey((string)u.Attribute("id"), (string)u.Element(ns + "source"))).ToList();
		}

		/// <summary>Writes the language as an XLIFF file with one unit per key (the first of keys with the same path).</summary>
		public static void SaveXLiffFile(string path, LocLanguage language, IEnumerable<LocKey> keys, string productName, string productVersion)
		{
			var units = new List<XElement>();
			var seen = new HashSet<string>();
			foreach (var key in keys.Where(k => k.Path != null && seen.Add(k.Path)))
			{
				var unit = new XElement(ns + "trans-unit", new XAttribute("id", key.Path),
					new XElement(ns + "source", key.DefaultValue));
				string translation = language?[key.Path];
				if (translation != null)
					unit.Add(new XElement(ns + "target", translation));
				units.Add(unit);
			}
			var file = new XElement(ns + "file",
				new XAttribute("original", Path.GetFileName(path)),
				new XAttribute("source-language", "en"),
				new XAttribute("target-language", language?.Id ?? "en"),
				new XAttribute("datatype", "plaintext"),
				new XAttribute("product-name", productName ?? ""),
				new XAttribute("product-version", productVersion ?? ""),
				new XElement(ns + "header",
					new XElement(ns + "note", new XAttribute("from", combinedNameNote), language?.CombinedName ?? ""),
					new XElement(ns + "note", new XAttribute("from", rightToLeftNote), language != null && language.RightToLeft ? "true" : "false")),
				new XElement(ns + "body", units));
			new XDocument(new XElement(ns + "xliff", new XAttribute("version", "1.2"), file)).Save(path);
		}

		private static IEnumerable<XElement> TransUnits(XElement file)
		{
			return file?.Descendants(ns + "trans-unit") ?? Enumerable.Empty<XElement>();
		}
	}
}
