/*
 * String-based catalog item for one word, serialized under the XML element "word".
 */
using System.Xml.Serialization;

namespace Linguistics
{
	[XmlRoot("word")]
	public class WordItem : StringItem
	{
		public WordItem()
		{
		}

		public WordItem(string word)
			: base(word)
		{
		}
	}
}
