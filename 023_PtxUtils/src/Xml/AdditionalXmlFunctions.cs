using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using PtxUtils.Progress;
using System.Xml.XPath;
namespace PtxUtils.Xml
{
	public static class XElementExtensions
	{
		public static string GetAttribute(this XElement element, string name, string defaultValue = "")
		{
			return element.Attribute(name)?.Value ?? defaultValue;
		}

		public static XElement RenameElement(this XElement e, string newName)
		{
			// Attributes and child elements are attached to the new element; the next line then
			// sets its Value.
			var newE = new XElement(newName, e.Attributes(), e.Elements());
			// Setting Value replaces all content with the concatenated text, so the child elements
			// added above do not survive.
			newE.Value = e.Value;
			return newE;
		}

		public static XAttribute RenameAttribute(this XAttribute e, string newName)
		{
			// Only name and value carry over; the original attribute stays where it is.
			return new XAttribute(newName, e.Value);
		}
	}

	/// <summary>
	/// This class is for deserializing an XML document into objects.  It handles serialization in
	/// parallel which can provide a significant speed up.
	/// </summary>
	public class XmlParallelDeserializer<T> : IXmlParallelDeserializer<T>
		where T : class, new()
	{
		private Dictionary<string, ParallelFieldDeserializer> _parallelFieldDeserializers = new Dictionary<string, ParallelFieldDeserializer>();
		private Dictionary<string, FieldDeserializer> _fieldDeserializers = new Dictionary<string, FieldDeserializer>();
		private Dictionary<string, FieldReader> _fieldReaders = new Dictionary<string, FieldReader>();


		private class FieldReader
		{
			public Type type = null;
			public Action<T, object> assign = null;
		}

		private class FieldDeserializer : FieldReader
		{
			public XmlSerializer serializer = null;

			public object Deserialize(string str)
			{
				using (TextReader txtRead = new StringReader(str))
				{
					return serializer.Deserialize(txtRead);
				}
			}
		}

		private class ParallelFieldDeserializer : FieldDeserializer
		{
			public Action<T, object[]> assign = null;
		}

		/// <summary>
		/// Add a rule for parallel processing of a nested xml block with the given name and type of 0 to many instances of the block.
		///
		/// This will call "assign" with an object[] containing each instance of the block (such as list for a field).  It will also
		/// parallel serialize each one.
		/// </summary>
		public void AddParallelDeserializingRule<T1>(string field, Action<T, object[]> assign)
		{
			if (_parallelFieldDeserializers.ContainsKey(field) || _fieldDeserializers.ContainsKey(field))
				throw new ArgumentException("rule already added for this name.");

			// The root name is the rule's field name, so each captured block deserializes from its
			// own element name.
			_parallelFieldDeserializers.Add(field, new ParallelFieldDeserializer()
			{
				serializer = new XmlSerializer(typeof(T1), new XmlRootAttribute(field)),
				assign = assign,
				type = typeof(T1)
			});
		}

		public void AddDeserializingRule<T1>(string field, Action<T, object> assign)
		{
			if (_parallelFieldDeserializers.ContainsKey(field) || _fieldDeserializers.ContainsKey(field))
				throw new ArgumentException("rule already added for this name.");

			_fieldDeserializers.Add(field, new FieldDeserializer()
			{
				assign = assign,
				serializer = new XmlSerializer(typeof(T1), new XmlRootAttribute(field)),
				type = typeof(T1)
			});
		}

		public void AddSimpleRule<T1>(string field, Action<T, object> assign)
		{
			// Only the parallel and full deserializer tables are checked here, so a simple rule
			// that repeats a simple rule's name throws from Dictionary.Add instead.
			if (_parallelFieldDeserializers.ContainsKey(field) || _fieldDeserializers.ContainsKey(field))
				throw new ArgumentException("rule already added for this name.");

			_fieldReaders.Add(field, new FieldReader()
			{
				assign = assign,
				type = typeof(T1)
			});
		}

		/// <summary>
		/// Deserialize an object of type T from an xml file.  Will parallel deserialize any parts of the xml
		/// based on the parallel rules from AddParallelDeserializingRule.
		/// </summary>
		public T FromFile(string filename)
		{
			// load the data from the file.
			using (var xmlReader = XmlReader.Create(filename))
				return FromReader(xmlReader);
		}

		/// <summary>
		/// Deserialize an object of type T from an xml string.  Will parallel deserialize any parts of the xml
		/// based on the parallel rules from AddParallelDeserializingRule.
		/// </summary>
		public T FromXmlString(string xml)
		{
			using (var xmlReader = XmlReader.Create(new StringReader(xml)))
				return FromReader(xmlReader);
		}

		/// <summary>
		/// Deserialize an object of type T from the given XmlReader.
		/// </summary>
		protected T FromReader(XmlReader xmlReader)
		{
			Dictionary<string, List<string>> toProcess = new Dictionary<string, List<string>>();
			T ret = new T();
			xmlReader.MoveToContent();

			// reading an element leaves the reader on the following node already
			bool alreadyAdvanced = false;
			// ReadOuterXml and ReadElementContentAs already move past the element, so calling Read
			// again would skip the following node.
			while (alreadyAdvanced || xmlReader.Read())
			{
				alreadyAdvanced = false;
				// Elements with no rule are stepped into, so a matching element nested at any
				// depth is still picked up.
				if (xmlReader.IsStartElement())
				{
					string name = xmlReader.Name;
					if (_parallelFieldDeserializers.TryGetValue(name, out var deserializer))
					{
						List<string> list;
						if (!toProcess.TryGetValue(name, out list))
							list = toProcess[name] = new List<string>();
						// Parallel blocks are only captured as text here; deserializing waits
						// until the whole document has been read.
						list.Add(xmlReader.ReadOuterXml());
						alreadyAdvanced = true;
					}
					else if (_fieldDeserializers.TryGetValue(xmlReader.Name, out var fieldDeserializer))
					{
						// Ordinary rules are deserialized and assigned immediately, in document
						// order.
						fieldDeserializer.assign(ret, fieldDeserializer.Deserialize(xmlReader.ReadOuterXml()));
						alreadyAdvanced = true;
					}
					else if (_fieldReaders.TryGetValue(xmlReader.Name, out var fieldReader))
					{
						fieldReader.assign(ret, xmlReader.ReadElementContentAs(fieldReader.type, null));
						alreadyAdvanced = true;
					}
				}
			}

			// Every parallel rule runs, so its assign is called even when no block was found, with
			// an empty array.
			ProgressUtils.RunInParallel(_parallelFieldDeserializers.Keys, name =>
			{
				var deserializer = _parallelFieldDeserializers[name];
				List<string> list;
				if (!toProcess.TryGetValue(name, out list))
					list = new List<string>();
				// Each worker writes only its own index, so the array keeps document order without
				// locking.
				object[] items = new object[list.Count];
				Parallel.ForEach(
					list,
					(s, state, index) =>
				{
					items[index] = deserializer.Deserialize(s);
				});
				// The assign calls for different fields can run at the same time, so they must not
				// touch shared state unsafely.
				deserializer.assign(ret, items);
			}, null);

			return ret;
		}
	}
}
