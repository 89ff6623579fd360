/*
 * Builds canon definitions from the embedded Canons XML resource, one per Canon element; ToString
 * returns the name so list controls display it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Resources;
using SIL.Scripture;

namespace Paratext.ProjectMenu
{
	/// <summary>
	/// A canon definition, filled from the Canons resource xml file.
	/// </summary>
	public class ProtoCanon
	{
		public string Name;
		public string Range;
		public string Tradition;
		public List<string> Books = new List<string>();

		public override string ToString()
		{
			return Name;
		}

		public static List<ProtoCanon> CanonList
		{
			// Reparses the resource on every access and returns a new list, so changing one result
			// never affects later calls.
			get
			{
				var doc = new XmlDocument();
				doc.LoadXml(Paratext.Properties.Resources.Canons);
				var canonList = new List<ProtoCanon>();
				// "//Canon" matches Canon elements at any depth, in document order.
				foreach (XPathNavigator node in doc.CreateNavigator().Select("//Canon"))
				{
					var canon = new ProtoCanon();
					// If a Canon lacks Name, Tradition or Range, SelectSingleNode returns null and
					// reading Value throws.
					canon.Name = node.SelectSingleNode("Name").Value;
					canon.Tradition = node.SelectSingleNode("Tradition").Value;
					canon.Range = node.SelectSingleNode("Range").Value;
					foreach (XPathNavigator book in node.Select("Books/Book"))
						canon.Books.Add(book.Value);
					canonList.Add(canon);
				}
				return canonList;
			}
		}
	}
}
