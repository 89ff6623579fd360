/*
 * Abstract inflection base: subclasses supply value equality, and XmlInclude lets serialization
 * handle both subclasses.
 */
using System.Xml.Serialization;

namespace Linguistics.Morph
{
	[XmlInclude(typeof(SuffixInfl))]
	[XmlInclude(typeof(PrefixInfl))]
	[XmlRoot("infl")]
	public abstract class Infl
	{
		public abstract override bool Equals(object obj);
		public abstract override int GetHashCode();
	}
}
