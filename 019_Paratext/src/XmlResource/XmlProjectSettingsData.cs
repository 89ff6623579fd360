namespace Paratext.XmlResource
{
	/// <summary>
	/// Contents of an XML resource project's XmlProjectSettings.xml: how the resource's XML is
	/// navigated (the settings XmlScrTextUtility and the resource window take).
	/// </summary>
	public class XmlProjectSettingsData
	{
		public XmlNavigationScheme NavigationScheme { get; set; }
		/// <summary>The resource's text is USX.</summary>
		public bool IsUsx { get; set; }
		/// <summary>XPath finding a chapter ({0} "GEN 3", or {0} book and {1} chapter).</summary>
		public string BcvChapterQuery { get; set; }
		/// <summary>XPath finding a book ({0} the book code).</summary>
		public string BcvBookQuery { get; set; }
	}
}
