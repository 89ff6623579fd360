using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace PtxUtils.Html
{
	public class HtmlUtils
	{
		// regular expressions
		private static readonly Regex entityRegex;
		private static readonly Regex htmlRegex;

		// Regular expression to remove space and tab characters after > (but not over a line break) and before < (but not over a line break)
		private static readonly Regex removeSpaceBetweenTags;

		// Contains all of the html entities
		private static Dictionary<string, string> entities;

		/// <summary>
		/// static constructor, sets up regular expressions and other stuff
		/// </summary>
		static HtmlUtils()
		{
			// Only named or alphanumeric entities match; '#' is not in the class, so numeric
			// references are not touched.
			entityRegex = new Regex(@"&[A-Za-z0-9]+;", RegexOptions.Compiled);

			// Group 4 is the tag name, group 6 captures each attribute, group 8 its name, group 9
			// its value only when one is present, and group 10 the closing "/>" or ">".
			htmlRegex = new Regex(@"(</?)(\??)([\w-]+:)?([\w-]+)((\s+([\w-]+:)?([\w-]+)(?:\s*=\s*("".*?""|'.*?'|[^'""> ]+))?)+\s*|\s*)(/?>)",
				RegexOptions.Compiled | RegexOptions.Singleline);
			// Whitespace between tags is removed unless it follows "</span>" or "<td>" or precedes
			// a span or image tag, so spacing beside inline content survives.
			removeSpaceBetweenTags = new Regex(@"(?<!<\/span>|<td>)(?<=>)\s+(?=<)(?!<span|<img|<image)", RegexOptions.Compiled);

			entities = new Dictionary<string, string>();
			SetupEntities();
		}

		/// <summary>
		/// Cleans html of bad html elements
		/// </summary>
		/// <param name="html">html to clean</param>
		/// <returns>clean html</returns>
		public static string CleanHtml(string html)
		{
			// Tags are cleaned before entities are numbered, and invalid characters are replaced
			// last, so characters from every earlier step are covered.
			var clean = CleanTags(html);
			clean = entityRegex.Replace(clean, EvaluateEntity);
			// Only CRLF pairs are removed; a lone CR or LF stays.
			clean = clean.Replace("\r\n", "");

			clean = RemoveInvalidCharacters(clean);

			return clean;
		}

		public static string RemoveInsignificantSpacesBetweenTags(string html)
		{
			return removeSpaceBetweenTags.Replace(html, "");
		}

		public static string RemoveInvalidCharacters(string clean)
		{
			var sb = new StringBuilder(clean);
			for (var i = 0; i < sb.Length; i++)
			{
				var ch = sb[i];

				// we have to convert any character that isn't TAB, LF or CR
				// and that is within a certain range (U+FFFE and U+FFFF) to be safe
				if (ch < 0x20 || ch > 0xfffd)
					if (ch != '\t' && ch != '\n' && ch != '\r')
						sb[i] = ' ';

				// now clean up any surrogate pairs that are incomplete
				// if we encounter the first half of a surrogate pair (U+D800 - U+DBFF) check to see if it is followed by the second half
				// if not, stick a space in it's place
				if (ch >= 0xd800 && ch <= 0xdbff)
				{
					// A high surrogate at the end of the text has nothing after it and is
					// replaced.
					var nextChar = (i < sb.Length - 1) ? sb[i + 1] : ' ';
					if (nextChar < 0xdc00 || nextChar > 0xdfff)
						sb[i] = ' ';
				}
				// if we encounter the second half of a surrogate pair (U+DC00 - U+DFFF) check to see if it is preceeded by the first half
				// if not, stick a space in it's place
				if (ch >= 0xdc00 && ch <= 0xdfff)
				{
					// This reads the buffer after earlier replacements, so a low surrogate whose
					// high half was already replaced is replaced too.
					var prevChar = (i > 0) ? sb[i - 1] : ' ';
					if (prevChar < 0xd800 || prevChar > 0xdbff)
						sb[i] = ' ';
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// cleans tags of invalid tags, and closes open tags
		/// (basically just makes sure everything is proper xml)
		/// </summary>
		/// <param name="html">Badly formed html that should be cleaned and corrected</param>
		/// <returns>Fresh, clean html</returns>
		private static string CleanTags(string html)
		{
			// Set up stack of open tags
			var tagStack = new List<string>();

			// The stack is shared by every match, so tags are tracked in document order across the
			// whole string.
			html = htmlRegex.Replace(html, match => EvaluateTag(match, tagStack));

			// close any remaining tags
			for (var i = tagStack.Count - 1; i >= 0; i--)
				html = html + "</" + tagStack[i] + ">";

			return html;
		}

		/// <summary>
		/// Evaluates each tag and makes sure it's correct
		/// </summary>
		/// <param name="match">current regex match</param>
		/// <param name="tagStack">stack of tags</param>
		/// <returns>updated tag</returns>
		private static string EvaluateTag(Match match, List<string> tagStack)
		{
			var beginning = match.Groups[1].Value;
			var question = match.Groups[2].Value;
			var fullTag = match.Groups[4].Value;
			var end = match.Groups[10].Value;

			// don't want to mess with processing instructions
			if (question.Length > 0)
				return "";

			fullTag = fullTag.ToLowerInvariant();

			// track which tags are open
			if (beginning == "<" && end == ">")
			{
				// these don't need a close tag
				if (fullTag == "img" || fullTag == "br")
				{
					end = "/>";
				}
				else
				{
					tagStack.Add(fullTag);
				}
			}

			var sb = new StringBuilder();

			// close out open tags that need to be closed
			if (beginning == "</")
			{
				// LastIndexOf matches the innermost open tag of that name, so nested tags of the
				// same name close in the right order.
				var index = tagStack.LastIndexOf(fullTag);

				// if we couldn't find the starting tag, has already been closed, so dump it
				if (index == -1)
					return "";

				// Tags opened after the matching one are closed first. With stack [div, p, b],
				// "</p>" emits "</b></p>" and leaves [div].
				for (var i = tagStack.Count - 1; i > index; i--)
					sb.AppendFormat("</{0}>", tagStack[i]);

				tagStack.RemoveRange(index, tagStack.Count - index);
			}

			sb.Append(beginning);
			sb.Append(fullTag);

			int valueIndex = 0;
			// cleans attributes
			for (var i = 0; i < match.Groups[6].Captures.Count; i++)
			{
				if (!match.Groups[6].Captures[i].Value.Contains("="))
				{
					// An attribute without a value repeats its name as the value, so "checked"
					// becomes checked="checked".
					sb.AppendFormat(" {0}=\"{0}\"", match.Groups[8].Captures[i].Value);
				}
				else
				{
					sb.Append(" ");
					sb.Append(match.Groups[8].Captures[i].Value);
					sb.Append("=");
					// Group 9 holds captures only for attributes that have a value, so it needs
					// its own counter; indexing it by i would shift after an attribute without
					// '='. For "a b=1", i is 1 but valueIndex is 0.
					var value = match.Groups[9].Captures[valueIndex].Value;
					// Angle brackets inside values are escaped so the output stays well-formed
					// XML; quotes are left as they are.
					value = value.Replace("<", "&lt;").Replace(">", "&gt;");
					if (value.StartsWith("\"") || value.StartsWith("'"))
					{
						sb.Append(value);
					}
					else
					{
						sb.Append("\"");
						sb.Append(value);
						sb.Append("\"");
					}
					++valueIndex;
				}
			}

			sb.Append(end);
			return sb.ToString();
		}

		/// <summary>
		/// Replaces a named html entity with its numeric equivalent
		/// </summary>
		/// <param name="match">the result of a match against the html</param>
		/// <returns>numeric entity, or the original text if the entity is unknown</returns>
		private static string EvaluateEntity(Match match)
		{
			// The leading '&' and trailing ';' are stripped, so "&nbsp;" looks up "nbsp".
			var entity = match.Value.Substring(1, match.Value.Length - 2);
			// Lookup is case-sensitive: "Agrave" and "agrave" are distinct entries, and unknown
			// names, including numeric ones like "&#65;" that the pattern never matches, are left
			// unchanged.
			if (!entities.TryGetValue(entity, out string value))
				return match.Value;

			return "&#x" + value + ";";
		}

		/// <summary>
		/// adds entries to the entity map
		/// </summary>
		private static void SetupEntities()
		{
			// Values are hex code points written into "&#x...;"; keys must be unique or Add throws
			// during static construction.
			entities.Add("nbsp", "00A0");
			entities.Add("iexcl", "00A1");
			entities.Add("cent", "00A2");
			entities.Add("pound", "00A3");
			entities.Add("curren", "00A4");
			entities.Add("yen", "00A5");
			entities.Add("brvbar", "00A6");
			entities.Add("sect", "00A7");
			entities.Add("uml", "00A8");
			entities.Add("copy", "00A9");
			entities.Add("ordf", "00AA");
			entities.Add("laquo", "00AB");
			entities.Add("not", "00AC");
			entities.Add("shy", "00AD");
			entities.Add("reg", "00AE");
			entities.Add("macr", "00AF");
			entities.Add("deg", "00B0");
			entities.Add("plusmn", "00B1");
			entities.Add("sup2", "00B2");
			entities.Add("sup3", "00B3");
			entities.Add("acute", "00B4");
			entities.Add("micro", "00B5");
			entities.Add("para", "00B6");
			entities.Add("middot", "00B7");
			entities.Add("cedil", "00B8");
			entities.Add("sup1", "00B9");
			entities.Add("ordm", "00BA");
			entities.Add("raquo", "00BB");
			entities.Add("frac14", "00BC");
			entities.Add("frac12", "00BD");
			entities.Add("frac34", "00BE");
			entities.Add("iquest", "00BF");
			entities.Add("Agrave", "00C0");
			entities.Add("Aacute", "00C1");
			entities.Add("Acirc", "00C2");
			entities.Add("Atilde", "00C3");
			entities.Add("Auml", "00C4");
			entities.Add("Aring", "00C5");
			entities.Add("AElig", "00C6");
			entities.Add("Ccedil", "00C7");
			entities.Add("Egrave", "00C8");
			entities.Add("Eacute", "00C9");
			entities.Add("Ecirc", "00CA");
			entities.Add("Euml", "00CB");
			entities.Add("Igrave", "00CC");
			entities.Add("Iacute", "00CD");
			entities.Add("Icirc", "00CE");
			entities.Add("Iuml", "00CF");
			entities.Add("ETH", "00D0");
			entities.Add("Ntilde", "00D1");
			entities.Add("Ograve", "00D2");
			entities.Add("Oacute", "00D3");
			entities.Add("Ocirc", "00D4");
			entities.Add("Otilde", "00D5");
			entities.Add("Ouml", "00D6");
			entities.Add("times", "00D7");
			entities.Add("Oslash", "00D8");
			entities.Add("Ugrave", "00D9");
			entities.Add("Uacute", "00DA");
			entities.Add("Ucirc", "00DB");
			entities.Add("Uuml", "00DC");
			entities.Add("Yacute", "00DD");
			entities.Add("THORN", "00DE");
			entities.Add("szlig", "00DF");
			entities.Add("agrave", "00E0");
			entities.Add("aacute", "00E1");
			entities.Add("acirc", "00E2");
			entities.Add("atilde", "00E3");
			entities.Add("auml", "00E4");
			entities.Add("aring", "00E5");
			entities.Add("aelig", "00E6");
			entities.Add("ccedil", "00E7");
			entities.Add("egrave", "00E8");
			entities.Add("eacute", "00E9");
			entities.Add("ecirc", "00EA");
			entities.Add("euml", "00EB");
			entities.Add("igrave", "00EC");
			entities.Add("iacute", "00ED");
			entities.Add("icirc", "00EE");
			entities.Add("iuml", "00EF");
			entities.Add("eth", "00F0");
			entities.Add("ntilde", "00F1");
			entities.Add("ograve", "00F2");
			entities.Add("oacute", "00F3");
			entities.Add("ocirc", "00F4");
			entities.Add("otilde", "00F5");
			entities.Add("ouml", "00F6");
			entities.Add("divide", "00F7");
			entities.Add("oslash", "00F8");
			entities.Add("ugrave", "00F9");
			entities.Add("uacute", "00FA");
			entities.Add("ucirc", "00FB");
			entities.Add("uuml", "00FC");
			entities.Add("yacute", "00FD");
			entities.Add("thorn", "00FE");
			entities.Add("yuml", "00FF");
			entities.Add("OElig", "0152");
			entities.Add("oelig", "0153");
			entities.Add("Scaron", "0160");
			entities.Add("scaron", "0161");
			entities.Add("Yuml", "0178");
			entities.Add("fnof", "0192");
			entities.Add("circ", "02C6");
			entities.Add("tilde", "02DC");
			entities.Add("Alpha", "0391");
			entities.Add("Beta", "0392");
			entities.Add("Gamma", "0393");
			entities.Add("Delta", "0394");
			entities.Add("Epsilon", "0395");
			entities.Add("Zeta", "0396");
			entities.Add("Eta", "0397");
			entities.Add("Theta", "0398");
			entities.Add("Iota", "0399");
			entities.Add("Kappa", "039A");
			entities.Add("Lambda", "039B");
			entities.Add("Mu", "039C");
			entities.Add("Nu", "039D");
			entities.Add("Xi", "039E");
			entities.Add("Omicron", "039F");
			entities.Add("Pi", "03A0");
			entities.Add("Rho", "03A1");
			entities.Add("Sigma", "03A3");
			entities.Add("Tau", "03A4");
			entities.Add("Upsilon", "03A5");
			entities.Add("Phi", "03A6");
			entities.Add("Chi", "03A7");
			entities.Add("Psi", "03A8");
			entities.Add("Omega", "03A9");
			entities.Add("alpha", "03B1");
			entities.Add("beta", "03B2");
			entities.Add("gamma", "03B3");
			entities.Add("delta", "03B4");
			entities.Add("epsilon", "03B5");
			entities.Add("zeta", "03B6");
			entities.Add("eta", "03B7");
			entities.Add("theta", "03B8");
			entities.Add("iota", "03B9");
			entities.Add("kappa", "03BA");
			entities.Add("lambda", "03BB");
			entities.Add("mu", "03BC");
			entities.Add("nu", "03BD");
			entities.Add("xi", "03BE");
			entities.Add("omicron", "03BF");
			entities.Add("pi", "03C0");
			entities.Add("rho", "03C1");
			entities.Add("sigmaf", "03C2");
			entities.Add("sigma", "03C3");
			entities.Add("tau", "03C4");
			entities.Add("upsilon", "03C5");
			entities.Add("phi", "03C6");
			entities.Add("chi", "03C7");
			entities.Add("psi", "03C8");
			entities.Add("omega", "03C9");
			entities.Add("thetasym", "03D1");
			entities.Add("upsih", "03D2");
			entities.Add("piv", "03D6");
			entities.Add("ensp", "2002");
			entities.Add("emsp", "2003");
			entities.Add("thinsp", "2009");
			entities.Add("zwnj", "200C");
			entities.Add("zwj", "200D");
			entities.Add("lrm", "200E");
			entities.Add("rlm", "200F");
			entities.Add("ndash", "2013");
			entities.Add("mdash", "2014");
			entities.Add("lsquo", "2018");
			entities.Add("rsquo", "2019");
			entities.Add("sbquo", "201A");
			entities.Add("ldquo", "201C");
			entities.Add("rdquo", "201D");
			entities.Add("bdquo", "201E");
			entities.Add("dagger", "2020");
			entities.Add("Dagger", "2021");
			entities.Add("bull", "2022");
			entities.Add("hellip", "2026");
			entities.Add("permil", "2030");
			entities.Add("prime", "2032");
			entities.Add("Prime", "2033");
			entities.Add("lsaquo", "2039");
			entities.Add("rsaquo", "203A");
			entities.Add("oline", "203E");
			entities.Add("frasl", "2044");
			entities.Add("euro", "20AC");
			entities.Add("image", "2111");
			entities.Add("weierp", "2118");
			entities.Add("real", "211C");
			entities.Add("trade", "2122");
			entities.Add("alefsym", "2135");
			entities.Add("larr", "2190");
			entities.Add("uarr", "2191");
			entities.Add("rarr", "2192");
			entities.Add("darr", "2193");
			entities.Add("harr", "2194");
			entities.Add("crarr", "21B5");
			entities.Add("lArr", "21D0");
			entities.Add("uArr", "21D1");
			entities.Add("rArr", "21D2");
			entities.Add("dArr", "21D3");
			entities.Add("hArr", "21D4");
			entities.Add("forall", "2200");
			entities.Add("part", "2202");
			entities.Add("exist", "2203");
			entities.Add("empty", "2205");
			entities.Add("nabla", "2207");
			entities.Add("isin", "2208");
			entities.Add("notin", "2209");
			entities.Add("ni", "220B");
			entities.Add("prod", "220F");
			entities.Add("sum", "2211");
			entities.Add("minus", "2212");
			entities.Add("lowast", "2217");
			entities.Add("radic", "221A");
			entities.Add("prop", "221D");
			entities.Add("infin", "221E");
			entities.Add("ang", "2220");
			entities.Add("and", "2227");
			entities.Add("or", "2228");
			entities.Add("cap", "2229");
			entities.Add("cup", "222A");
			entities.Add("int", "222B");
			entities.Add("there4", "2234");
			entities.Add("sim", "223C");
			entities.Add("cong", "2245");
			entities.Add("asymp", "2248");
			entities.Add("ne", "2260");
			entities.Add("equiv", "2261");
			entities.Add("le", "2264");
			entities.Add("ge", "2265");
			entities.Add("sub", "2282");
			entities.Add("sup", "2283");
			entities.Add("nsub", "2284");
			entities.Add("sube", "2286");
			entities.Add("supe", "2287");
			entities.Add("oplus", "2295");
			entities.Add("otimes", "2297");
			entities.Add("perp", "22A5");
			entities.Add("sdot", "22C5");
			entities.Add("lceil", "2308");
			entities.Add("rceil", "2309");
			entities.Add("lfloor", "230A");
			entities.Add("rfloor", "230B");
			entities.Add("lang", "2329");
			entities.Add("rang", "232A");
			entities.Add("loz", "25CA");
			entities.Add("spades", "2660");
			entities.Add("clubs", "2663");
			entities.Add("hearts", "2665");
			entities.Add("diams", "2666");
		}
	}
}
