/*
 * Suffix inflection that mirrors PrefixInfl: equality and hashing use the Suffix string, which is
 * serialized as the suffix attribute.
 */
using System.Xml.Serialization;

namespace Linguistics.Morph
{
	[XmlRoot("suffixInfl")]
	public class SuffixInfl : Infl
	{
		[XmlAttribute("suffix")]
		public string Suffix;

		public SuffixInfl()
		{
		}

		public SuffixInfl(string suffix)
		{
			Suffix = suffix;
		}

		public override int GetHashCode()
		{
			return Suffix.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			SuffixInfl suffix = obj as SuffixInfl;
			if (suffix == null)
				return false;
			return (suffix.GetType() == GetType() && (suffix.Suffix.Equals(Suffix)));
		}

		public override string ToString()
		{
			// An empty suffix, meaning a bare stem, prints as "<null>" rather than as an empty
			// string.
			if (Suffix.Length > 0)
				return Suffix;
			else
				return "<null>";
		}
	}
}
