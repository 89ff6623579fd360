using System;

namespace PtxUtils
{
	public class EscapedIniFile : IniFile
	{
		public EscapedIniFile(string filename) : base(filename)
		{
		}

		protected override string Escape(string value)
		{
			var result = "";
			var text = value;
			for (var i = 0; i < text.Length; i++)
			{
				var c = text[i];
				switch ((int)c)
				{
				case 9:
					result += "\\t";
					break;
				case 10:
					result += "\\n";
					break;
				case 13:
					result += "\\r";
					break;
				default:
					if (c > 127 || c < 32 || c == '\\')
						result += "\\u" + ((int)c).ToString("x4");
					else
						result += c;
					break;
				}
			}
			// Only a leading or trailing space becomes \s, so " a " is stored as \sa\s.
			if (result == " ")
				result = "\\s";
			if (result.StartsWith(" ", StringComparison.Ordinal))
				result = "\\s" + result.Substring(1);
			if (result.EndsWith(" ", StringComparison.Ordinal))
				result = result.Substring(0, result.Length - 1) + "\\s";
			return result;
		}

		protected override string Unescape(string value)
		{
			if (value == null)
			{
				return null;
			}
			var result = "";
			for (var i = 0; i < value.Length; i++)
			{
				var c = value[i];
				if (c == '\\')
				{
					var rest = value.Substring(i + 1);
					switch (rest[0])
					{
					// For \o, \p and \q nothing is appended and only the backslash is consumed, so
					// the letter is then copied as ordinary text.
					case 'o':
						break;
					case 'p':
						break;
					case 'q':
						break;
					case '\\':
						result += "\\";
						i++;
						break;
					case 't':
						result += "\t";
						i++;
						break;
					case 's':
						result += " ";
						i++;
						break;
					case 'r':
						result += "\r";
						i++;
						break;
					case 'n':
						result += "\n";
						i++;
						break;
					case 'u':
						result += (char)Convert.ToInt32(rest.Substring(1, 4), 16);
						// Skips the u and its four hex digits.
						i += 5;
						break;
					}
				}
				else
					result += c;
			}
			return result;
		}
	}
}
