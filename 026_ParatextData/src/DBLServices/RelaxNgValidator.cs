using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Commons.Xml.Relaxng;

namespace Paratext.Data.DBLServices
{
	/// <summary>
	/// Validates XML against a RELAX NG schema (XML syntax), keeping each error with the node it was found at.
	/// </summary>
	public partial class RelaxNgValidator
	{
		private readonly RelaxngPattern grammar;

		public RelaxNgValidator(string schema)
		{
			using (var reader = new XmlTextReader(new StringReader(schema)))
				grammar = RelaxngPattern.Read(reader);
			grammar.Compile();
		}

		public RelaxNgValidator(Stream schema) : this(new StreamReader(schema).ReadToEnd())
		{
		}

		/// <summary>The messages of the last validation</summary>
		public List<string> ErrorMessages { get; } = new List<string>();

		/// <summary>The element each message of the last validation was found at</summary>
		public List<XPathNavigator> ErrorNodes { get; } = new List<XPathNavigator>();

		/// <summary>The errors of the last validation</summary>
		public virtual IEnumerable<string> Errors => ErrorMessages;

		/// <summary>Whether the XML is valid; the errors are kept in ErrorMessages and ErrorNodes</summary>
		public bool Validate(string xml)
		{
			ErrorMessages.Clear();
			ErrorNodes.Clear();
			var errorPlaces = new List<(int line, int position)>();
			using (var reader = new RelaxngValidatingReader(new XmlTextReader(new StringReader(xml)), grammar))
			{
				reader.ReportDetails = true;
				reader.InvalidNodeFound += (source, message) =>
				{
					ErrorMessages.Add(message);
					var lineInfo = (IXmlLineInfo)source;
					errorPlaces.Add((lineInfo.LineNumber, lineInfo.LinePosition));
					return true;
				};
				while (reader.Read())
				{
				}
			}

			if (ErrorMessages.Count > 0)
			{
				// Each error is placed at the last element that starts at or before where it was found.
				var elements = new List<XPathNavigator>();
				XPathNodeIterator iterator = new XPathDocument(new StringReader(xml)).CreateNavigator().Select("//*");
				while (iterator.MoveNext())
					elements.Add(iterator.Current.Clone());
				foreach (var (line, position) in errorPlaces)
					ErrorNodes.Add(elements.LastOrDefault(e => ((IXmlLineInfo)e).LineNumber < line ||
						(((IXmlLineInfo)e).LineNumber == line && ((IXmlLineInfo)e).LinePosition <= position)) ?? elements[0]);
			}
			return ErrorMessages.Count == 0;
		}
	}
}
