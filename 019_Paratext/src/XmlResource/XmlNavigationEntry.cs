/*
 * Plain data holders: a key paired with XML text, and a list of entry strings that XmlSerializer
 * maps to an "entries" root with one "entry" element per string.
 */
using System.Collections.Generic;

namespace Paratext.XmlResource 
{
    public class XmlNavigationEntry
    {
        public string Key { get; set; }
        public string Xml { get; set; }

        public XmlNavigationEntry() { }
    }

    #region XML entries class
    [System.Xml.Serialization.XmlRoot("entries")]
    public class XmlDictionaryEntries
    {
        [System.Xml.Serialization.XmlElement("entry")]
        public List<string> Entries { get; set; }
        public XmlDictionaryEntries() { }
    }
    #endregion
}
