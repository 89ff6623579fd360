/*
 * Ordered, XML-serializable group of inflections, compared element by element.
 */
using System;
using System.Xml.Serialization;

namespace Linguistics.Morph
{
	[XmlRoot("inflSet")]
	public class InflSet
	{
		[XmlElement("infls")]
		public Infl[] Infls;

		public InflSet()
		{
		}

		public InflSet(params Infl[] infls)
		{
			Infls = infls;
		}

		public override bool Equals(object obj)
		{
			InflSet inflSet = obj as InflSet;
			if (inflSet == null)
				return false;
			if (inflSet.Infls.Length != Infls.Length)
				return false;
			for (int i = 0; i < Infls.Length; i++)
				if (!Infls[i].Equals(inflSet.Infls[i]))
					return false;
			return true;
		}

		/// <summary>
		/// The XOR of member hashes ignores order, so sets that are Equal (which needs the same
		/// order) still hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 0;
			foreach (Infl infl in Infls)
				hash ^= infl.GetHashCode();
			return hash;
		}

		public override string ToString()
		{
			// Joins members with "+"; for example, prefix "un" and an empty suffix give
			// "un+<null>".
			string str = Infls[0].ToString();
			for (int i = 1; i < Infls.Length; i++)
				str += "+" + Infls[i];
			return str;
		}
	}
}
