/*
 * Prefix inflection with equality and hashing on the Prefix string, stored as an XML attribute;
 * the parameterless constructor serves XmlSerializer.
 */
using System;
using System.Xml.Serialization;

namespace Linguistics.Morph
{
	[XmlRoot("prefixInfl")]
	public class PrefixInfl : Infl
	{
		[XmlAttribute("prefix")]
		public string Prefix;

		public PrefixInfl()
		{
		}

		public PrefixInfl(string prefix)
		{
			Prefix = prefix;
		}

		public override int GetHashCode()
		{
			return Prefix.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			PrefixInfl prefix = obj as PrefixInfl;
			if (prefix == null)
				return false;
			// Equality requires the exact same runtime type as well as an equal prefix string.
			return (prefix.GetType() == GetType() && (prefix.Prefix.Equals(Prefix)));
		}

		public override string ToString()
		{
			if (Prefix.Length > 0)
				return Prefix;
			else
				return "<null>";
		}
	}
}
