using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Paratext.Data
{
	/// <summary>
	/// One change of a changes file: a regular expression and what its matches become
	/// </summary>
	public sealed class RegexReplacement
	{
		public RegexReplacement(Regex find, string replace)
		{
			Find = find;
			Replace = replace;
		}

		public Regex Find { get; }

		public string Replace { get; }
	}

	/// <summary>
	/// Applies the changes listed in a project's changes file (PrintDraftChanges.txt, DBLChanges.txt) to text. Each line of
	/// the file is "find" > "replace" (single or double quotes, a regular expression and its replacement); # starts a
	/// comment.
	/// </summary>
	public class TextMapper
	{
		private static readonly Regex groupReferenceRegex = new Regex(@"\\(\d)", RegexOptions.Compiled);
		private static readonly Regex lineRegex = new Regex(@"^\s*(['""])(.*?)\1\s*>\s*(['""])(.*?)\3\s*(#.*)?$", RegexOptions.Compiled);

		/// <summary>
		/// The changes of a file of the project (none when it is not there). Lines that can not be read are skipped.
		/// </summary>
		public List<RegexReplacement> ReadMap(ScrText scrText, string fileName)
		{
			var result = new List<RegexReplacement>();
			if (!scrText.FileManager.Exists(fileName))
				return result;
			int lineNumber = 0;
			foreach (string line in scrText.FileManager.ReadAllLines(fileName))
			{
				lineNumber++;
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
					continue;
				Match match = lineRegex.Match(line);
				try
				{
					if (match.Success)
					{
						// A group is given back as \1 in a changes file
						string replace = groupReferenceRegex.Replace(match.Groups[4].Value.Replace("$", "$$"), "${$1}");
						result.Add(new RegexReplacement(new Regex(match.Groups[2].Value, RegexOptions.Multiline), replace));
						continue;
					}
				}
				catch (System.ArgumentException)
				{
				}
				Trace.TraceWarning("{0} line {1} is not a change: {2}", fileName, lineNumber, line);
			}
			return result;
		}

		/// <summary>
		/// The text with each change applied in turn
		/// </summary>
		public string MapText(List<RegexReplacement> replacements, string text)
		{
			foreach (RegexReplacement replacement in replacements)
				text = replacement.Find.Replace(text, replacement.Replace);
			return text;
		}
	}
}
