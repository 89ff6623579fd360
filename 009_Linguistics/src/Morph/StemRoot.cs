/*
 * Root made of a literal stem string and labelled "Stem". It equals another StemRoot with the same
 * stem, and both constructors set the label, so deserialized objects carry it too.
 */
using System;
using System.Xml.Serialization;

namespace Linguistics.Morph
{
	[XmlRoot("stemRoot")]
	public class StemRoot : Root
	{
		[XmlAttribute("Stem")]
		public string Stem;

		public StemRoot()
		{
			Type = "Stem";
		}

		public StemRoot(string stem)
		{
			Type = "Stem";
			Stem = stem;
		}

		public override string ToString()
		{
			return Stem;
		}

		public override int GetHashCode()
		{
			return Stem.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			StemRoot root = obj as StemRoot;
			if (root == null)
				return false;
			return (root.GetType() == GetType() && (root.Stem.Equals(Stem)));
		}
	}
}
