/*
 * XML-serializable classes for an Abbreviations root element holding repeated AbbEntry child
 * elements, each with key and def attributes read into string properties.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Paratext.Marble
{
    [System.SerializableAttribute()]
    [DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Abbreviations
    {
        /// <summary>
        /// Each AbbEntry element becomes one array item; with no such elements the array is left
        /// null by XmlSerializer.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("AbbEntry")]
        public AbbreviationsAbbEntry[] Items { get; set; }
    }

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class AbbreviationsAbbEntry
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string key { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string def { get; set; }
    }
}
