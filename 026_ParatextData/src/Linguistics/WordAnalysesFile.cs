using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Paratext.LexicalContracts;

namespace Paratext.Data.Linguistics
{
	/// <summary>
	/// The word analyses of a project over a lexicon (its own or a plug-in's), kept in the
	/// project's WordAnalyses.tsv: one analysis a line, the word then the ids of its lexemes,
	/// separated by tabs.
	/// </summary>
	public sealed class WordAnalysesFile : WordAnalyses
	{
		public const string FileName = "WordAnalyses.tsv";

		private static readonly Dictionary<ScrText, WordAnalysesFile> loaded = new Dictionary<ScrText, WordAnalysesFile>();

		private readonly ScrText scrText;
		private readonly List<WordAnalysis> analyses = new List<WordAnalysis>();

		private WordAnalysesFile(ScrText scrText, Lexicon lexicon)
		{
			this.scrText = scrText;
			if (!scrText.FileManager.Exists(FileName))
				return;
			foreach (string line in scrText.FileManager.ReadAllLines(FileName))
			{
				string[] fields = line.Split('\t');
				if (fields.Length < 2)
					continue;
				List<Lexeme> lexemes = fields.Skip(1).Select(id => lexicon[id]).ToList();
				// an analysis with a lexeme the lexicon no longer holds is dropped
				if (lexemes.All(l => l != null))
					analyses.Add(CreateWordAnalysis(fields[0], lexemes));
			}
		}

		public static WordAnalysesFile Get(ScrText scrText, Lexicon lexicon)
		{
			lock (loaded)
			{
				if (!loaded.TryGetValue(scrText, out WordAnalysesFile file))
					loaded[scrText] = file = new WordAnalysesFile(scrText, lexicon);
				return file;
			}
		}

		public IEnumerable<WordAnalysis> WordAnalyses
		{
			get { lock (analyses) return analyses.ToList(); }
		}

		public IEnumerable<WordAnalysis> GetWordAnalyses(string word)
		{
			lock (analyses)
				return analyses.Where(a => a.Word == word).ToList();
		}

		public WordAnalysis CreateWordAnalysis(string word, IEnumerable<Lexeme> lexemes)
		{
			return new LexemeAnalysis(word, lexemes);
		}

		public void AddWordAnalysis(WordAnalysis analysis)
		{
			var added = new LexemeAnalysis(analysis.Word, analysis);
			lock (analyses)
			{
				if (!analyses.Contains(added))
					analyses.Add(added);
			}
		}

		public void RemoveWordAnalysis(WordAnalysis analysis)
		{
			lock (analyses)
				analyses.Remove(new LexemeAnalysis(analysis.Word, analysis));
		}

		public void Save()
		{
			var text = new StringBuilder();
			foreach (WordAnalysis analysis in WordAnalyses)
				text.Append(analysis.Word).Append('\t').Append(string.Join("\t", analysis.Select(l => l.Id))).Append('\n');
			scrText.FileManager.WriteFileCreatingBackup(FileName, path => File.WriteAllText(path, text.ToString()));
		}
	}
}
