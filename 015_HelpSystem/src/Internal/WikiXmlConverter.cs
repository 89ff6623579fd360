using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Html;

namespace HelpSystem.Internal
{
	/// <summary>
	/// Converts Wiki to and from XML
	/// </summary>
	internal class WikiXmlConverter
	{
// ReSharper disable InconsistentNaming
        private const int maxSnippetDepth = 10;
// ReSharper restore InconsistentNaming

        private readonly XslCompiledTransform helpXslRev;
		private readonly Regex[] wikiRegex;
		private readonly string[] wikiReplaceText;
		private static readonly Regex snippetRegex = new Regex( @"\{snippetlink:([0-9a-f]+)\}", RegexOptions.Compiled | RegexOptions.IgnoreCase );
		private readonly HelpManagerBase helpManager;
		private static readonly Regex convertToWindowsNewLines = new Regex(@"(?<!\r)\n", RegexOptions.Compiled);

		/// <summary>
		/// Ctor
		/// </summary>
		public WikiXmlConverter(HelpManagerBase helpManager)
		{
			this.helpManager = helpManager;
			// Prepare wiki regular expression conversion
			var textReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "WikiRegex.txt"));
			var wikiRegexStrings = new List<string>();
			string textLine;
			while (null != (textLine = textReader.ReadLine()))
				wikiRegexStrings.Add(textLine);
			// The resource is read as pattern and replacement line pairs; an odd trailing line is
			// ignored.
			wikiRegex = new Regex[wikiRegexStrings.Count / 2];
			wikiReplaceText = new string[wikiRegexStrings.Count / 2];
			for (int iPair = 0; iPair < wikiRegexStrings.Count / 2; iPair++)
			{
				wikiRegex[iPair] = new Regex(wikiRegexStrings[iPair * 2], RegexOptions.Compiled | RegexOptions.Singleline);
				// Escaped \n and \r in the replacement lines are turned into real newline
				// characters.
				wikiReplaceText[iPair] = wikiRegexStrings[iPair * 2 + 1].Replace("\\n", "\n").Replace("\\r", "\r");
			}

			// Prepare rev xsl transform, which we use to convert from XML to Wiki.
			helpXslRev = new XslCompiledTransform();
			helpXslRev.Load(XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "HelpXmlToWiki.xslt")));
		}

		/// <summary>
		/// Returns the internal XML of a help wiki string.
		/// </summary>
		public string ConvertToXml(string wiki, bool catchErrors=false, bool roundTrippableFormat=false)
		{
			// Expand nested snippetlink tags.  That is, replace each snippetlink with the text of the
			// actual snippet, then see if there are any nested snippetlinks in the replaced text, etc.
			// Note that this allows recursion.
			var sXml = ReplaceSnippets(wiki, 1);

			// Convert all new lines into windows newlines.  XML reader will only accept windows formatted newlines '\r\n'.
			sXml = convertToWindowsNewLines.Replace(sXml, "\r\n");

			// In round-trippable output, & is escaped before the wiki rules run, so that entities
			// they produce stay intact.
			if (roundTrippableFormat)
				sXml = sXml.Replace("&", "&amp;");

			// Convert Wiki to XML
			for (int i = 0; i < wikiRegex.Length; i++)
				sXml = wikiRegex[i].Replace(sXml, wikiReplaceText[i]);
			// Convert all 2 space paragraph indentations to consistent indentations.
			sXml = StringUtils.NormalizeSpaces(sXml);
			// Convert plain text to XML
			sXml = "<Answer>" + sXml + "</Answer>";

			// Check for malformed/invalid XML
			XmlReader reader = XmlReader.Create(new StringReader(sXml));
			try
			{
				while (reader.Read())
				{
					// Do nothing
				}
			}
			catch (Exception ex)
			{
				// With catchErrors set, invalid XML gives back an
				// <Answer><error>message</error></Answer> document in place of throwing.
				if (!catchErrors)
					throw;

				var sb = new StringBuilder();
				var writerSettings = new XmlWriterSettings { OmitXmlDeclaration = true, NewLineChars = "\r\n" };
				var writerWiki = XmlWriter.Create(sb, writerSettings);
				writerWiki.WriteStartElement("Answer");
				writerWiki.WriteElementString("error", HtmlUtils.RemoveInvalidCharacters(ex.Message));
				writerWiki.WriteEndElement();
				writerWiki.Flush();
				return sb.ToString();
			}
			finally
			{
				reader.Close();
			}

			return sXml;
		}

		/// <summary>
		/// Expects properly formatted XML string (which we create with XmlSelect).
		/// Converts this to Wiki format (using XslTransform).
		/// </summary>
		public string ConvertToWiki(string xml)
		{
			XsltArgumentList argsList = new XsltArgumentList();
			StringBuilder sb = new StringBuilder();
			// omit XML declaration tag and add new lines.
			XmlWriterSettings writerSettings = new XmlWriterSettings { OmitXmlDeclaration = true, NewLineChars = "\r\n" };
			XmlWriter writerWiki = XmlWriter.Create(sb, writerSettings);
			// remove any existing lineMarkers
			xml = xml.Replace("\r", "").Replace("\n", " ");

			// Replace any '&' characters with a placeholder.  Since &amp; is already in the text,
			// when we transform it with any escape characters, we'll just end up with &amp;amp;
			xml = xml.Replace("&gt;", "(ampersand placeholder)gt;").Replace("&lt;",
				"(ampersand placeholder)lt;").Replace("&#35;",
					"(ampersand placeholder)#35;").Replace("&amp;",
						"(ampersand placeholder)amp;");
			// A failed transform is traced and gives back an empty string, so callers cannot tell
			// this apart from an empty answer.
			try
			{
				helpXslRev.Transform(XmlReader.Create(new StringReader(xml)), argsList, writerWiki);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message); // log this error quietly - there's no good way to notify the user
				return ""; // return an empty string because the text is probably corrupted.
			}
			writerWiki.Flush();
			// The placeholders are turned back into & only after serialization, so entities come
			// out single-escaped, for example &lt; and not &amp;lt;.
			return sb.ToString().Replace("(ampersand placeholder)", "&").Replace("<Answer>", "").Replace("<Answer/>", "").Replace("</Answer>", "").Trim();
		}

		/// <summary>
		/// Replaces all &lt;snippetlink:####&gt; tags in a wiki string with the actual snippets, supporting
		/// nested substitution up to a depth of maxSnippetDepth (10, as of this writing).
		/// </summary>
		/// <param name="wiki">The question or answer</param>
		/// <param name="depth">The recursion depth</param>
		/// <returns>The possibly modified question or answer string</returns>
		private string ReplaceSnippets(string wiki, int depth)
		{
			// Depth starts at 1, so up to 10 nested levels expand; past that, the whole text at
			// that level becomes the error string, which stops cycles.
			if (depth > maxSnippetDepth)
				return "ERROR: deep recursion of snippet replacements detected.";

			return snippetRegex.Replace(wiki, delegate(Match m)
			{
				IHelpItem hi = helpManager.FindHelpItemByLink(m.Groups[1].Value, helpManager.Language, true);
				// An unknown snippet id leaves the tag text unchanged.
				return hi == null ? m.Value : ReplaceSnippets(hi.Answer, depth + 1);
			});
		}
	}
}
