/*
 * Abstract root base carrying a Type label; value equality is left to subclasses, and StemRoot is
 * registered for XML.
 */
using System;
using System.Xml.Serialization;

namespace Linguistics.Morph
{
	[XmlInclude(typeof(StemRoot))]
	[XmlRoot("root")]
	public abstract class Root
	{
		[XmlAttribute("type")]
		public string Type;

		public abstract override bool Equals(object obj);
		public abstract override int GetHashCode();
	}
}
