/*
 * Stores a source word and its part-of-speech tag, removing Hebrew accent marks from the word
 * once, at construction.
 */
using System.Text.RegularExpressions;

namespace Paratext.Marble
{
	public class SourceWord
	{
		#region Member Variables
		/// <summary>
		/// Matches the cantillation marks U+0591–U+05AF plus U+05BD and U+05C3; it is static and
		/// compiled, so one instance serves every construction.
		/// </summary>
		private static readonly Regex regexCants = new Regex("[\u0591-\u05AF\u05BD\u05C3]", RegexOptions.Compiled);
		#endregion

		#region Properties
		/// ------------------------------------------------------------------------------------
		public SourceWord(string word, string pos)
		{
			Word = regexCants.Replace(word, "");
			POS = pos;
		}

		/// ------------------------------------------------------------------------------------
		public string Word { get; }

		/// ------------------------------------------------------------------------------------
		public string POS { get; }
		#endregion
	}
}
