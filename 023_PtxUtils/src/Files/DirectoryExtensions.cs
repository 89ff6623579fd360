using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PtxUtils.Files
{
	/// <summary>Directory helpers that behave the same on every platform.</summary>
	public static class DirectoryExtensions
	{
		/// <summary>
		/// Files of the directory (not its subdirectories) matching the pattern (* and ?), ignoring case as
		/// Windows does, also on case-sensitive file systems. Empty when the directory does not exist.
		/// </summary>
		public static string[] GetFiles(this string directory, string searchPattern)
		{
			if (!Directory.Exists(directory))
				return new string[0];
			var regex = new Regex("^" + Regex.Escape(searchPattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$",
				RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
			return Directory.GetFiles(directory).Where(f => regex.IsMatch(Path.GetFileName(f))).OrderBy(f => f).ToArray();
		}
	}
}
