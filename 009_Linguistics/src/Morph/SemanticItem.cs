/*
 * String item naming a semantic tag, bracketed by ToString and bare in ToSimpleString; the
 * parameterless constructor lets XmlSerializer create it.
 */
using System.Xml.Serialization;

namespace Linguistics.Morph
{
    [XmlRoot("semantic")]
	public class SemanticItem: StringItem
	{
		public SemanticItem()
		{
		}

		public SemanticItem(string name)
			: base(name)
		{
		}

        public override string ToString()
        {
            return "[" + Str + "]";
        }

        public override string ToSimpleString()
        {
            return Str;
        }
	}
}
