using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace PtxUtils
{
	/// <summary>
	/// Saving and restoring objects as XML: in files (plain, gzipped or as a named section of a settings
	/// file), in strings, and as per-user settings kept by key (<see cref="Get{T}"/>/<see cref="Set{T}"/>).
	/// </summary>
	public static class Memento
	{
		private static readonly ConcurrentDictionary<Type, XmlSerializer> serializers = new ConcurrentDictionary<Type, XmlSerializer>();

		/// <summary>Folder of the per-user settings saved with <see cref="Set{T}"/>.</summary>
		private static string SettingsFolder => Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
			System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "PtxUtils", "Mementos");

		/// <summary>A serializer for the type (cached, as making one is slow).</summary>
		public static XmlSerializer CreateXmlSerializer(Type type)
		{
			return serializers.GetOrAdd(type, t => new XmlSerializer(t));
		}

		/// <summary>The object saved in the file, or null when there is no such file.</summary>
		public static T GetXml<T>(string path) where T : class
		{
			if (!File.Exists(path))
				return null;
			using (var stream = File.OpenRead(path))
				return Deserialize<T>(stream);
		}

		/// <summary>The object in the XML data, or null when there is none.</summary>
		public static T GetXml<T>(byte[] data) where T : class
		{
			if (data == null)
				return null;
			using (var stream = new MemoryStream(data))
				return Deserialize<T>(stream);
		}

		/// <summary>The object in the XML read from reader; fileName only names the source in errors.</summary>
		public static T GetXml<T>(TextReader reader, string fileName) where T : class
		{
			try
			{
				return (T)CreateXmlSerializer(typeof(T)).Deserialize(reader);
			}
			catch (InvalidOperationException e)
			{
				throw new InvalidOperationException("Error reading " + fileName + ": " + e.Message, e.InnerException ?? e);
			}
		}

		/// <summary>The object saved in the named section of a settings file, or null when it is not there.</summary>
		public static T GetXml<T>(string path, string section) where T : class
		{
			if (!File.Exists(path))
				return null;
			var sectionElement = XDocument.Load(path).Root?.Element(section);
			var content = sectionElement?.Elements().FirstOrDefault();
			if (content == null)
				return null;
			using (var reader = content.CreateReader())
				return (T)CreateXmlSerializer(typeof(T)).Deserialize(reader);
		}

		public static void SetXml<T>(this T obj, string path)
		{
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			using (var writer = new StreamWriter(path, false, new UTF8Encoding(false)))
				writer.Write(ToXmlString(typeof(T), obj, true, false));
		}

		/// <summary>Saves the object as the named section of a settings file, keeping its other sections.</summary>
		public static void SetXml<T>(T obj, string path, string section)
		{
			var doc = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("configuration"));
			doc.Root.Element(section)?.Remove();
			doc.Root.Add(new XElement(section, XElement.Parse(ToXmlString(typeof(T), obj, false, true))));
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			doc.Save(path);
		}

		public static T GetGZipXml<T>(string path) where T : class
		{
			if (!File.Exists(path))
				return null;
			using (var stream = new GZipStream(File.OpenRead(path), CompressionMode.Decompress))
				return Deserialize<T>(stream);
		}

		public static void SetGZipXml<T>(T obj, string path)
		{
			using (var stream = new GZipStream(File.Create(path), CompressionMode.Compress))
				CreateXmlSerializer(typeof(T)).Serialize(stream, obj);
		}

		public static T Deserialize<T>(Stream stream) where T : class
		{
			return (T)CreateXmlSerializer(typeof(T)).Deserialize(stream);
		}

		public static T FromXmlString<T>(string xml) where T : class
		{
			return (T)FromXmlString(typeof(T), xml);
		}

		public static object FromXmlString(Type type, string xml)
		{
			using (var reader = new StringReader(xml))
				return CreateXmlSerializer(type).Deserialize(reader);
		}

		public static string ToXmlString(object obj, bool indent = true, bool omitXmlDeclaration = false)
		{
			return ToXmlString(obj.GetType(), obj, indent, omitXmlDeclaration);
		}

		public static string ToXmlString(Type type, object obj, bool indent = true, bool omitXmlDeclaration = false)
		{
			var settings = new XmlWriterSettings
			{
				Indent = indent,
				OmitXmlDeclaration = omitXmlDeclaration,
				Encoding = new UTF8Encoding(false)
			};
			using (var stream = new MemoryStream())
			{
				using (var writer = XmlWriter.Create(stream, settings))
					CreateXmlSerializer(type).Serialize(writer, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		/// <summary>A copy of the object made by writing it to XML and reading it back.</summary>
		public static T Clone<T>(T obj) where T : class
		{
			return obj == null ? null : (T)FromXmlString(typeof(T), ToXmlString(typeof(T), obj));
		}

		/// <summary>True when the two objects are written out as the same XML.</summary>
		public static bool DeepCompare<T>(T obj1, T obj2) where T : class
		{
			if (obj1 == null || obj2 == null)
				return obj1 == obj2;
			return ToXmlString(typeof(T), obj1) == ToXmlString(typeof(T), obj2);
		}

		/// <summary>The setting saved for the key type (and name), or a new T when none was saved.</summary>
		public static T Get<T>(Type key, string name = null) where T : class, new()
		{
			string path = SettingPath(key, name);
			try
			{
				return GetXml<T>(path) ?? new T();
			}
			catch (InvalidOperationException)
			{
				// An unreadable setting (e.g. from an older version) is dropped.
				return new T();
			}
		}

		public static void Set<T>(Type key, T value)
		{
			Set(key, null, value);
		}

		public static void Set<T>(Type key, string name, T value)
		{
			SetXml(value, SettingPath(key, name));
		}

		private static string SettingPath(Type key, string name)
		{
			string fileName = key.FullName + (string.IsNullOrEmpty(name) ? "" : "." + name) + ".xml";
			foreach (char c in Path.GetInvalidFileNameChars())
				fileName = fileName.Replace(c, '_');
			return Path.Combine(SettingsFolder, fileName);
		}
	}
}
