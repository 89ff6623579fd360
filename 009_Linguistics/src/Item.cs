/*
 * Abstract base for the kinds of items that catalogs index; the XmlInclude list lets XmlSerializer
 * handle each listed subtype through an Item reference.
 */
using System.Xml.Serialization;

namespace Linguistics
{
	[XmlRoot("item")]
	[XmlInclude(typeof(WordItem))]
	[XmlInclude(typeof(StemItem))]
	[XmlInclude(typeof(LemmaItem))]
	[XmlInclude(typeof(PhraseItem))]
	[XmlInclude(typeof(Morph.SemanticItem))]
	[XmlInclude(typeof(Morph.MorphGroup))]
	public abstract class Item
	{
		protected Item()
		{
		}

		public virtual string ToSimpleString()
		{
			return ToString();
		}
	}
}
