using System.Linq;
using PtxUtils.AutoReplace;
using UnicodeHelper;

namespace Paratext.Base
{
	public static class CodepointExtensions
	{
		/// <summary>
		/// True for a character that show-whitespace draws as a mark (AutoReplaceEntry.DefaultEntries), other than
		/// the simple space.
		/// </summary>
		public static bool IsRenderedAsWhitespaceInShowWhitespace(this UCodepoint codepoint)
		{
			return codepoint.Value != 0x0020 && AutoReplaceEntry.DefaultEntries.Values.Any(e => e.UnicodeValue == codepoint.Value);
		}
	}
}
