/*
 * Names the two morpheme kinds and their lowercase XML serialization spellings.
 */
using System.Xml.Serialization;

namespace Linguistics.Morph
{
	public enum MorphemeType
	{
		/// <summary>
		/// XmlSerializer writes and reads this value as "prefix".
		/// </summary>
		[XmlEnum("prefix")]
		Prefix,
		[XmlEnum("suffix")]
		Suffix
	}

}
