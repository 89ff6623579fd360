using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using PtxUtils.Html;
using quavitra;

namespace Paratext.FormattedEditor
{
	[System.Serializable]
	class XhtmlChangingException: System.ArgumentException
	{
		public XhtmlChangingException(): base()
		{ }
	}
	public static class XHtmlGenerator
	{
		/// <summary>
		/// Writes an element with only its id and class attributes; all other attributes are
		/// dropped. Node types other than text, comment and element produce no output.
		/// </summary>
		public static void FromNode(IHTMLDOMNode parent, IHTMLDOMNode node, XmlWriter xml,
			Dictionary<IHTMLDOMNode, IHTMLDOMNode> seenNodes, Dictionary<IHTMLDOMNode, IHTMLDOMNode> failsafeNodes)
		{
			// if the node is already in the node cache, then we don't need to handle it
			if (seenNodes.ContainsKey(node))
			{
				return;
			}

			// add it to the node cache
			seenNodes[node] = node;

			if (failsafeNodes.ContainsKey(node))
			{
				FailsafeFromNode(node, xml);
				return;
			}

			// node can change when the HTML engine reformats it. When that happens, take a different path!
			try
			{
				// Reading nodeValue throws ArgumentException when the HTML engine has reformatted
				// the node.
				var test = node.nodeValue;
			}
			catch (System.ArgumentException)
			{
				// The parent is marked so a retry writes it through FailsafeFromNode.
				if (parent != null) failsafeNodes[parent] = parent;
				throw new XhtmlChangingException();
			}
			if (node.nodeType == 3 /*TEXT_NODE*/ )
			{
				xml.WriteString(HtmlUtils.RemoveInvalidCharacters(node.nodeValue.ToString()));
			}
			else if (node.nodeType == 8 /*COMMENT_NODE*/)
			{
				xml.WriteComment(node.nodeValue != null ? node.nodeValue.ToString() : "");
			}
			else if (node.nodeType == 1 /* ELEMENT_NODE */)
			{
				string name = node.nodeName.ToLowerInvariant();
				if (name.Length == 0)
				{
					name = "empty";
				}
				// An empty name becomes "empty"; EncodeLocalName then escapes characters that are
				// not valid in XML names.
				name = System.Xml.XmlConvert.EncodeLocalName(name);
				xml.WriteStartElement(name);

				IHTMLElement element = (IHTMLElement)node;
				string id = element.id;
				if (id != null)
				{
					xml.WriteAttributeString("id", id);
				}
				var className = element.GetAttribute("className", 0);
				if (className != null)
				{
					xml.WriteAttributeString("class", className.ToString());
				}

				// recursion
				IHTMLDOMChildrenCollection childNodes = node.childNodes;
				foreach (IHTMLDOMNode child in childNodes)
				{
					FromNode(node, child, xml, seenNodes, failsafeNodes);
				}

				xml.WriteEndElement();
			}
		}

		/// <summary>
		/// Last resort method for coverting HTML to XML. The outer HTML of the node is
		/// cleaned up, loaded as XML and written to the output.
		/// </summary>
		internal static void FailsafeFromNode(IHTMLDOMNode node, XmlWriter xml)
		{

			var xmlDoc = new System.Xml.XmlDocument();
			string outerHtml = ((IHTMLElement)node).outerHTML.Trim();
			Trace.TraceWarning("Failsafe reading: {0}", outerHtml);
			outerHtml = PtxUtils.Html.HtmlUtils.CleanHtml(outerHtml);
			Trace.TraceWarning("Cleaned html: {0}", outerHtml);
			xmlDoc.PreserveWhitespace = true;
			xmlDoc.LoadXml(outerHtml);
			xmlDoc.FirstChild.WriteTo(xml);
		}
	}
}
