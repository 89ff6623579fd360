using System.Text.RegularExpressions;

namespace Paratext.Checking
{
	/// <summary>
	/// A left-hand side of the text converter's regex rules (TextConverterData): the pattern as the user wrote it
	/// in the project's converter regex file.
	/// </summary>
	public class ExtendedRegex : Regex
	{
		public ExtendedRegex(string pattern) : base(pattern)
		{
		}
	}
}
