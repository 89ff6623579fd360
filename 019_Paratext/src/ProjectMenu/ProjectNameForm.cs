using System.Linq;
using System.Text;

namespace Paratext.ProjectMenu
{
	/// <summary>Naming of new projects</summary>
	public static class ProjectNameForm
	{
		/// <summary>
		/// A short name (3 to 8 letters or digits) formed from a project's long name: the initials of its words,
		/// or, when there are fewer than 3, its first letters.
		/// </summary>
		public static string FormTextNameAbbrev(string longName)
		{
			var words = (longName ?? "").Split(' ', '-', '_', '.', ',')
				.Select(w => new string(w.Where(char.IsLetterOrDigit).ToArray())).Where(w => w.Length > 0).ToList();
			var abbrev = new StringBuilder(string.Concat(words.Select(w => w[0])));
			if (abbrev.Length < 3)
				abbrev = new StringBuilder(string.Concat(words));
			while (abbrev.Length < 3)
				abbrev.Append('X');
			return abbrev.ToString(0, System.Math.Min(8, abbrev.Length));
		}
	}
}
