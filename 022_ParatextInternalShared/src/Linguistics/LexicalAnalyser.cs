/*
 * Declares a word-analysis store that can also split text into lexeme clusters, guess analyses for
 * an unknown word and add new analyses.
 */
using System.Collections.Generic;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;

namespace Paratext.Data.Linguistics
{
	public interface LexicalAnalyser : WordAnalyses
	{
		IEnumerable<LexemeCluster> AnalyseText(string text, bool analysePhrases);
		IEnumerable<WordAnalysis> GuessWordAnalyses(string word);
		WordAnalysis AddWordAnalysis(string word, bool allowOnlyOne);
		WordAnalysis AddWordAnalysis(string word, string data, bool allowOnlyOne);
	}
}
