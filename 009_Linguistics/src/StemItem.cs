namespace Linguistics
{
	using System.Xml.Serialization;

	/// <summary>
	/// A Stem Item represents the stem of a word, shown with a hyphen on each side.
    /// </summary>
    [XmlRoot("stem")]
    public class StemItem : StringItem
    {
        public StemItem()
        {
        }
        public StemItem(string word)
            : base(word)
        {}

		public override string ToString()
		{
			// The hyphens are only for display; ToSimpleString returns the bare stem.
			return "-" + Str + "-";        
        }

		public override string ToSimpleString()
		{
			return Str;
		}
    }

}
