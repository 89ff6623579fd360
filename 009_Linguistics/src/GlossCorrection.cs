/*
 * Pairs a source item with the target item it should be glossed as; the empty constructor, used by
 * XmlSerializer, keeps the default score of 1.
 */
using System.Xml.Serialization;

namespace Linguistics
{
	[XmlRoot("glossCorrection")]
	public class GlossCorrection
	{
		[XmlElement("srcItem")]
		public Item SrcItem;

		[XmlElement("trgtItem")]
		public Item TrgtItem;

		[XmlElement("score")]
		public double Score = 1;

		public GlossCorrection()
		{
		}

		public GlossCorrection(Item srcItem, Item trgtItem, double score)
		{
			SrcItem = srcItem;
			TrgtItem = trgtItem;
			Score = score;
		}
	}
}
