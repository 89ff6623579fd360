// Stand-in for the string extension methods of SIL.Extensions (SIL core library) that callers use.
using System.IO;
using System.Linq;

namespace SIL.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Returns the text with every character that may not stand in a file name replaced by
		/// the given character.
		/// </summary>
		public static string SanitizeFilename(this string fileName, char replacement)
		{
			char[] invalid = Path.GetInvalidFileNameChars();
			return new string(fileName.Select(c => invalid.Contains(c) ? replacement : c).ToArray());
		}
	}
}
