namespace Paratext.XmlResource 
{
    /// <summary>
    /// This class defines the "mapping" of an context-sensitive XML node name and its anchor-type tag attribute
    /// </summary>
    public class XmlLinkTag
    {
        public string XmlNodeNameMap { get; set; }
        public string XmlAttributeHrefMap { get; set; }

        public XmlLinkTag() { }
    }
}
