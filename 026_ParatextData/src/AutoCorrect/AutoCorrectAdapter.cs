using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Paratext.Data.AutoCorrect
{
	/// <summary>
	/// One autocorrect rule: text that, when typed, is replaced by other text.
	/// </summary>
	public class AutoCorrectEntry
	{
		public AutoCorrectEntry(string typed, string replacement)
		{
			Typed = typed;
			Replacement = replacement;
		}

		/// <summary>The text typed</summary>
		public string Typed { get; }

		/// <summary>The text it is replaced with</summary>
		public string Replacement { get; }
	}

	/// <summary>
	/// Autocorrect while typing: the text just typed (before the caret) is replaced by the rule typed for it. The rules
	/// are lines "typed-->replacement" (lines starting with '#' are comments) of a project's AutoCorrect.txt, or of
	/// the Greek, Hebrew and Syriac files beside the program (for typing those scripts on a Latin keyboard).
	/// </summary>
	public class AutoCorrectAdapter
	{
		public const string FileName = "AutoCorrect.txt";
		private const string separator = "-->";

		private static readonly Lazy<AutoCorrectAdapter> greek = new Lazy<AutoCorrectAdapter>(() => FromProgramFile("Greek.txt"));
		private static readonly Lazy<AutoCorrectAdapter> hebrew = new Lazy<AutoCorrectAdapter>(() => FromProgramFile("Hebrew.txt"));
		private static readonly Lazy<AutoCorrectAdapter> syriac = new Lazy<AutoCorrectAdapter>(() => FromProgramFile("Syriac.txt"));

		private readonly List<AutoCorrectEntry> entries;

		public AutoCorrectAdapter(IEnumerable<string> lines)
		{
			entries = new List<AutoCorrectEntry>();
			foreach (string line in lines)
			{
				int sep = line.IndexOf(separator, StringComparison.Ordinal);
				if (line.StartsWith("#") || sep <= 0)
					continue;
				entries.Add(new AutoCorrectEntry(line.Substring(0, sep), line.Substring(sep + separator.Length)));
			}
			// Longest typed text first, so "th" is tried before "t"
			entries = entries.OrderByDescending(e => e.Typed.Length).ToList();
		}

		/// <summary>The autocorrect rules of a project (none when it has no AutoCorrect.txt)</summary>
		public AutoCorrectAdapter(ScrText scrText)
			: this(scrText.FileManager.Exists(FileName) ? scrText.FileManager.ReadAllLines(FileName) : new string[0])
		{
		}

		/// <summary>Typing Greek letters on a Latin keyboard</summary>
		public static AutoCorrectAdapter Greek => greek.Value;

		/// <summary>Typing Hebrew letters on a Latin keyboard</summary>
		public static AutoCorrectAdapter Hebrew => hebrew.Value;

		/// <summary>Typing Syriac letters on a Latin keyboard</summary>
		public static AutoCorrectAdapter Syriac => syriac.Value;

		public IEnumerable<AutoCorrectEntry> Entries => entries;

		/// <summary>
		/// Replaces the text typed just before the caret when a rule is typed for it. Returns false (and the text
		/// unchanged) when no rule applies.
		/// </summary>
		public bool AutoCorrect(string text, int selectionStart, out string newText, out int newSelectionStart)
		{
			newText = text;
			newSelectionStart = selectionStart;
			if (string.IsNullOrEmpty(text) || selectionStart <= 0 || selectionStart > text.Length)
				return false;
			string typed = text.Substring(0, selectionStart);
			AutoCorrectEntry entry = entries.FirstOrDefault(e => typed.EndsWith(e.Typed, StringComparison.Ordinal));
			if (entry == null)
				return false;
			int start = selectionStart - entry.Typed.Length;
			newText = text.Substring(0, start) + entry.Replacement + text.Substring(selectionStart);
			newSelectionStart = start + entry.Replacement.Length;
			return true;
		}

		private static AutoCorrectAdapter FromProgramFile(string fileName)
		{
			string path = Path.Combine(ParatextInfo.BaseFolder, "AutoCorrect", fileName);
			return new AutoCorrectAdapter(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
		}
	}
}
