using System.Collections.Generic;

namespace Paratext.LexicalContracts
{
	/// <summary>
	/// How a word form divides into lexemes (e.g. prefix, stem, suffix), in order.
	/// </summary>
	public interface WordAnalysis : IEnumerable<Lexeme>
	{
		string Word { get; }
		/// <summary>The gloss of the analysed word as a whole in the language, or null</summary>
		LanguageText GetAnalysisGloss(string language);
	}

	/// <summary>The word analyses of a project.</summary>
	public interface WordAnalyses
	{
		IEnumerable<WordAnalysis> WordAnalyses { get; }
		IEnumerable<WordAnalysis> GetWordAnalyses(string word);
		WordAnalysis CreateWordAnalysis(string word, IEnumerable<Lexeme> lexemes);
		void AddWordAnalysis(WordAnalysis lexemes);
		void RemoveWordAnalysis(WordAnalysis lexemes);
		void Save();
	}
}
