using System.Collections.Generic;
using System.Linq;
using Paratext.LexicalContracts;
using PtxUtils;

namespace Paratext.Data.Linguistics
{
	/// <summary>
	/// What a cluster stands for. Callers name the same kinds in two ways: a whole word is
	/// Word (Normal, Single), a division of a word into morphemes is WordParse (Parse, Hybrid).
	/// </summary>
	public enum LexemeClusterType
	{
		Word,
		Normal = Word,
		Single = Word,
		WordParse,
		Parse = WordParse,
		Hybrid = WordParse,
		Phrase,
	}

	/// <summary>
	/// A word analysis found at a place in a text: the lexemes a stretch of text (a word or a
	/// phrase) is made of.
	/// </summary>
	public sealed class LexemeCluster
	{
		public LexemeCluster(WordAnalysis morphology, StringRange textRange)
			: this(morphology, textRange, false)
		{
		}

		public LexemeCluster(WordAnalysis morphology, StringRange textRange, bool isGuess)
		{
			Morphology = morphology;
			TextRange = textRange;
			IsGuess = isGuess;
		}

		public WordAnalysis Morphology { get; }
		public StringRange TextRange { get; set; }
		/// <summary>True when the analysis was guessed rather than approved</summary>
		public bool IsGuess { get; }

		public IEnumerable<Lexeme> Lexemes => Morphology;

		/// <summary>Identifies the lexemes, whatever their place in the text</summary>
		public string LexemesId => string.Join("/", Morphology.Select(l => l.Id));

		/// <summary>Identifies the cluster in its verse: its place and its lexemes</summary>
		public string Id => TextRange.Index + "-" + TextRange.Length + "/" + LexemesId;

		public LexemeClusterType Type
		{
			get
			{
				List<Lexeme> lexemes = Morphology.ToList();
				if (lexemes.Count == 1)
				{
					switch (lexemes[0].Type)
					{
						case LexemeType.Phrase:
						case LexemeType.PhraseGroup:
							return LexemeClusterType.Phrase;
						case LexemeType.Word:
						case LexemeType.HomographGroup:
							return LexemeClusterType.Word;
					}
				}
				return LexemeClusterType.WordParse;
			}
		}

		public override string ToString()
		{
			return Id;
		}
	}
}
