// Stand-in for the XElement extension methods of SIL.Xml (SIL core library) that callers use.
using System.Linq;
using System.Xml.Linq;

namespace SIL.Xml
{
	public static class XElementExtensions
	{
		/// <summary>The text content of the element and all its descendants.</summary>
		public static string GetInnerText(this XElement element)
		{
			return element.Value;
		}

		/// <summary>The markup of the element's child nodes, without the element's own tags.</summary>
		public static string GetInnerXml(this XElement element)
		{
			return string.Concat(element.Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
		}

		/// <summary>The markup of the element including its own tags.</summary>
		public static string GetOuterXml(this XElement element)
		{
			return element.ToString(SaveOptions.DisableFormatting);
		}
	}
}
