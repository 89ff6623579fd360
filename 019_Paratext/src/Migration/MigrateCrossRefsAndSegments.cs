using System.Linq;

namespace Paratext.Migration
{
	/// <summary>Rules for the characters migrated into a writing system's character sets (callers, verse segments, ...)</summary>
	public static class MigrateCrossRefsAndSegments
	{
		/// <summary>False for entries holding a control character (not a character a set can show)</summary>
		public static bool NoControlCharacters(string value)
		{
			return !value.Any(char.IsControl);
		}
	}
}
