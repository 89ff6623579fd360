// Stand-in for the XElement helper of Chorus.Utilities (Chorus version-control library) that callers use.
using System.Xml.Linq;

namespace Chorus.Utilities
{
	public static class XElementExtensions
	{
		/// <summary>The value of the named attribute, or null when the element does not have it.</summary>
		public static string GetAttributeValue(this XElement element, string attributeName)
		{
			return element.Attribute(attributeName)?.Value;
		}
	}
}
