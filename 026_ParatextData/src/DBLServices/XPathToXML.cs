using System.Xml;

namespace Paratext.Data.DBLServices
{
	/// <summary>Builds the XML nodes an absolute XPath names ("/a/b[2]/@c").</summary>
	public static class XPathToXML
	{
		/// <summary>Creates the elements (and last attribute) of the path that don't exist yet; "name[n]" makes sure
		/// there are n elements of that name. Returns the node the path names.</summary>
		public static XmlNode CreateXPath(XmlDocument doc, string xpath)
		{
			XmlNode node = doc;
			foreach (string step in xpath.Trim('/').Split('/'))
			{
				if (step.StartsWith("@"))
				{
					var element = (XmlElement)node;
					string name = step.Substring(1);
					if (!element.HasAttribute(name))
						element.SetAttribute(name, "");
					return element.GetAttributeNode(name);
				}
				string elementName, index, rest;
				SplitOnce(step, "[", out elementName, out index);
				SplitOnce(index, "]", out index, out rest);
				int count;
				if (!int.TryParse(index, out count))
					count = 1;
				XmlNodeList existing = node.SelectNodes(elementName);
				for (int i = existing.Count; i < count; i++)
					node.AppendChild(doc.CreateElement(elementName));
				node = node.SelectNodes(elementName)[count - 1];
			}
			return node;
		}

		/// <summary>Splits the text at the first separator (after is "" when there is none).</summary>
		public static void SplitOnce(string text, string separator, out string before, out string after)
		{
			int pos = text.IndexOf(separator, System.StringComparison.Ordinal);
			before = pos < 0 ? text : text.Substring(0, pos);
			after = pos < 0 ? "" : text.Substring(pos + separator.Length);
		}
	}
}
