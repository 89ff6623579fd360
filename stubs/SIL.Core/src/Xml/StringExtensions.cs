// Stand-in for the string extension method of SIL.Xml (SIL core library) that callers use to cut
// one element out of XML text.
using System;

namespace SIL.Xml
{
	public static class StringExtensions
	{
		/// <summary>
		/// The text of the element that begins at start (which points at its '&lt;'): the whole
		/// element when it closes itself, else through its matching end tag (elements of the same
		/// name inside it are counted). Names are matched ignoring case. When no end tag follows,
		/// only the start tag is returned.
		/// </summary>
		public static string GetElementText(this string xml, string elementName, int start)
		{
			int startTagEnd = FindTagEnd(xml, start);
			if (startTagEnd < 0)
				return xml.Substring(start);
			if (xml[startTagEnd - 1] == '/')
				return xml.Substring(start, startTagEnd - start + 1);

			string openTag = "<" + elementName;
			string closeTag = "</" + elementName;
			int depth = 1;
			int pos = startTagEnd + 1;
			while (pos < xml.Length)
			{
				int tagStart = xml.IndexOf('<', pos);
				if (tagStart < 0)
					break;
				int tagEnd = FindTagEnd(xml, tagStart);
				if (tagEnd < 0)
					break;
				if (IsTag(xml, tagStart, closeTag))
				{
					if (--depth == 0)
						return xml.Substring(start, tagEnd - start + 1);
				}
				else if (IsTag(xml, tagStart, openTag) && xml[tagEnd - 1] != '/')
					depth++;
				pos = tagEnd + 1;
			}
			return xml.Substring(start, startTagEnd - start + 1);
		}

		/// <summary>Whether the tag at tagStart begins with the given text followed by the end of the name.</summary>
		private static bool IsTag(string xml, int tagStart, string tagPrefix)
		{
			if (string.Compare(xml, tagStart, tagPrefix, 0, tagPrefix.Length, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			int after = tagStart + tagPrefix.Length;
			return after < xml.Length && (char.IsWhiteSpace(xml[after]) || xml[after] == '>' || xml[after] == '/');
		}

		/// <summary>Position of the '&gt;' closing the tag that begins at tagStart, skipping quoted attribute values.</summary>
		private static int FindTagEnd(string xml, int tagStart)
		{
			char quote = '\0';
			for (int i = tagStart + 1; i < xml.Length; i++)
			{
				char c = xml[i];
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
				}
				else if (c == '"' || c == '\'')
					quote = c;
				else if (c == '>')
					return i;
			}
			return -1;
		}
	}
}
