/*
 * Holds at most one gloss correction per source item for a source/target language pair, stored as
 * XML in the glossing directory. XmlSerializer sees the corrections only through the
 * GlossCorrections array property, which rebuilds the private dictionary when set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PtxUtils;
using Paratext.Data;

namespace Linguistics
{
	[XmlRoot("glossCorrectionList")]
	public class GlossCorrectionList
	{
		/// <summary>
		/// Keyed by SrcItem; Add replaces any existing correction for the same source item, and the
		/// indexer returns null when none exists.
		/// </summary>
		private readonly Dictionary<Item, GlossCorrection> glossCorrection;

		[XmlAttribute("srcLanguage")]
		public string SrcLanguage;

		[XmlAttribute("trgtLanguage")]
		public string TrgtLanguage;

		public GlossCorrectionList()
		{
			glossCorrection = new Dictionary<Item, GlossCorrection>();
		}

		public GlossCorrectionList(string srcLanguage, string trgtLanguage)
		{
			SrcLanguage = srcLanguage;
			TrgtLanguage = trgtLanguage;
			glossCorrection = new Dictionary<Item, GlossCorrection>();
		}

		public GlossCorrection this[Item srcItem]
		{
			get
			{
				glossCorrection.TryGetValue(srcItem, out GlossCorrection item);
				return item;
			}
		}

		[XmlElement("glossCorrections")]
		public GlossCorrection[] GlossCorrections
		{
			get => glossCorrection.Values.ToArray();
			set
			{
				// Uses Dictionary.Add, so an array holding two corrections with equal SrcItem
				// throws ArgumentException.
				glossCorrection.Clear();
				if (value != null)
				{
					foreach (GlossCorrection gloss in value)
					{
						glossCorrection.Add(gloss.SrcItem, gloss);
					}
				}
			}
		}

		public void Add(GlossCorrection item)
		{
			glossCorrection[item.SrcItem] = item;
		}

		public void Remove(Item srcItem)
		{
			glossCorrection.Remove(srcItem);
		}

		/// <summary>
		/// For languages "en" and "fr" this gives "Corrections en-fr.xml".
		/// </summary>
		public static string GetGlossCorrectionPath(string srcLanguage, string trgtLanguage)
		{
			return Path.Combine(ScrTextCollection.GlossingDirectory,
				$"Corrections {srcLanguage}-{trgtLanguage}.xml");
		}

		/// <summary>
		/// An IOException, such as a missing file, yields an empty list for the pair;
		/// deserialization errors are not caught.
		/// </summary>
		public static GlossCorrectionList LoadGlossCorrectionList(string srcLanguage, string trgtLanguage)
		{
			try
			{
				XmlSerializer ser = Memento.CreateXmlSerializer(typeof(GlossCorrectionList));
				using (TextReader tr = new StreamReader(GetGlossCorrectionPath(srcLanguage, trgtLanguage)))
				{
					return (GlossCorrectionList)ser.Deserialize(tr);
				}
			}
			catch (IOException)
			{
			}
			return new GlossCorrectionList(srcLanguage, trgtLanguage);
		}

		public void SaveGlossCorrectionList()
		{
			var ser = Memento.CreateXmlSerializer(typeof(GlossCorrectionList));
			var tw = new StreamWriter(GetGlossCorrectionPath(SrcLanguage, TrgtLanguage));
			ser.Serialize(tw, this);
			tw.Close();
		}
	}
}
