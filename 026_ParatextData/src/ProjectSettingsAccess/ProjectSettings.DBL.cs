using System.Net;
using System.Text.RegularExpressions;

namespace Paratext.Data.ProjectSettingsAccess
{
	public partial class ProjectSettings
	{
		/// <summary>The copyright statement without its XHTML markup (the same text when it has none)</summary>
		public string CopyrightPlainText => WebUtility.HtmlDecode(Regex.Replace(Copyright, "<[^>]*>", ""));

		/// <summary>Whether the DBL text format keeps verses in paragraphs (setting DBLFormatVersedParagraphs)</summary>
		public bool DBLFormatVersedParagraphs => GetFlag("DBLFormatVersedParagraphs", false);
	}
}
