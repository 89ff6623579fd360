/*
 * Pairs a namespace URI with a local name as a value that compares equal only when both strings
 * match, and splits text into tokens on a fixed list of whitespace characters.
 */
using System;
using System.Collections;

namespace PtxUtils.Tenuto
{
	public struct XmlName {
		public readonly string uri;
		public readonly string local;
		public XmlName(string uri, string local) {
			this.uri = uri;
			this.local = local;
		}
		public override bool Equals(object rhs) {
			if (!(rhs is XmlName)) return false;
			return this == (XmlName) rhs;
		}
		public override int GetHashCode() {
			return uri.GetHashCode() ^ local.GetHashCode();
		}
		public static bool operator==(XmlName lhs, XmlName rhs) {
			return lhs.uri == rhs.uri && lhs.local == rhs.local;
		}
		public static bool operator!=(XmlName lhs, XmlName rhs) {
			return !(lhs == rhs);
		}
    }

    internal static class StringTokenizer
    {
        static private readonly char[] whitespaces = { '\x9', '\xA', '\xB', '\xC', '\xD', '\x20', '\xA0', '\x2000', '\x2001', '\x2002', '\x2003', '\x2004', '\x2005', '\x2006', '\x2007', '\x2008', '\x2009', '\x200A', '\x200B', '\x3000', '\xFEFF' };

        /// <summary>
        /// Strips leading whitespace, takes the text up to the next separator as a token, then
        /// repeats on the rest, so separator runs yield no empty tokens; e.g. "a  b" gives "a",
        /// "b". Empty or all-whitespace input gives an empty array.
        /// </summary>
        internal static string[] Tokenize(string s)
        {
            ArrayList result = new ArrayList();
            while (true)
            {
                // The second trim also removes listed characters that TrimStart() alone keeps.
                s = s.TrimStart().TrimStart(whitespaces);
                int index = s.IndexOfAny(whitespaces);
                if (index < 0)
                {
                    if (s.Length > 0) result.Add(s);
                    return (string[])result.ToArray(typeof(string));
                }
                else
                {
                    result.Add(s.Substring(0, index));
                    s = s.Substring(index);
                }
            }
        }
    }
}
