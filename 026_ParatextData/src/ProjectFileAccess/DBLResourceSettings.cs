using System.Xml.Linq;
using System.Xml.XPath;

namespace Paratext.Data.ProjectFileAccess
{
	/// <summary>
	/// What the Digital Bible Library says of a resource project: read from the DBL metadata (metadata.xml) the
	/// resource carries. Empty values when it carries none.
	/// </summary>
	public class DBLResourceSettings
	{
		public const string MetadataFileName = "metadata.xml";

		public DBLResourceSettings(ProjectFileManager fileManager)
		{
			if (!fileManager.Exists(MetadataFileName))
				return;
			XDocument metadata = XDocument.Parse(fileManager.ReadAllText(MetadataFileName));
			LanguageIso639_3 = metadata.XPathSelectElement("/DBLMetadata/language/iso")?.Value;
		}

		/// <summary>ISO 639-3 code of the resource's language (null when not given)</summary>
		public string LanguageIso639_3 { get; }
	}
}
