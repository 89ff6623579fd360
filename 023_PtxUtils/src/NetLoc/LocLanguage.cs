using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace NetLoc
{
	/// <summary>
	/// The localized strings of one language, stored as an XML file: an id ("de"), a name to show
	/// ("Deutsch (German)"), the writing direction and one entry (key path and text) per string.
	/// </summary>
	[XmlRoot("LocLanguage")]
	public class LocLanguage
	{
		private LocLanguageEntry[] entries = new LocLanguageEntry[0];
		private Dictionary<string, LocLanguageEntry> byPath;

		[XmlAttribute("Id")]
		public string Id { get; set; }

		[XmlAttribute("CombinedName")]
		public string CombinedName { get; set; }

		[XmlAttribute("RightToLeft")]
		public bool RightToLeft { get; set; }

		[XmlElement("Entry")]
		public LocLanguageEntry[] Entries
		{
			get { return entries; }
			set
			{
				entries = value ?? new LocLanguageEntry[0];
				byPath = null;
			}
		}

		/// <summary>Text stored under the path, or null when the language lacks it; setting adds or replaces the entry.</summary>
		public string this[string path]
		{
			get
			{
				if (path == null)
					return null;
				return Index.TryGetValue(path, out var entry) ? entry.Value : null;
			}
			set
			{
				if (Index.TryGetValue(path, out var entry))
					entry.Value = value;
				else
				{
					entry = new LocLanguageEntry(path, value);
					entries = entries.Concat(new[] { entry }).ToArray();
					byPath[path] = entry;
				}
			}
		}

		private Dictionary<string, LocLanguageEntry> Index
		{
			get
			{
				if (byPath == null)
				{
					byPath = new Dictionary<string, LocLanguageEntry>();
					foreach (var entry in entries.Where(e => e?.Path != null))
						byPath[entry.Path] = entry;
				}
				return byPath;
			}
		}

		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(LocLanguage));

		/// <summary>Reads a language file; null when the file is not one.</summary>
		public static LocLanguage Load(string path)
		{
			try
			{
				using (var stream = File.OpenRead(path))
					return (LocLanguage)serializer.Deserialize(stream);
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		public void Save(string path)
		{
			using (var stream = File.Create(path))
				serializer.Serialize(stream, this);
		}
	}

	/// <summary>One localized string of a language.</summary>
	public class LocLanguageEntry
	{
		public LocLanguageEntry()
		{
		}

		public LocLanguageEntry(string path, string value)
		{
			Path = path;
			Value = value;
		}

		[XmlAttribute("Path")]
		public string Path { get; set; }

		[XmlText]
		public string Value { get; set; }
	}
}
