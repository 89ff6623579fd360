using System;
using System.Collections.Generic;

namespace Paratext.LexicalContracts
{
	/// <summary>
	/// A lexicon: the lexemes of one language.
	/// </summary>
	public interface Lexicon
	{
		IEnumerable<Lexeme> Lexemes { get; }
		/// <summary>The languages glosses may be written in.</summary>
		IEnumerable<string> ValidLanguages { get; }
		/// <summary>The lexeme of the given id, or null.</summary>
		Lexeme this[string id] { get; }
		/// <summary>Creates a lexeme (not yet added to the lexicon).</summary>
		Lexeme CreateLexeme(LexemeType type, string lexicalForm);
		void AddLexeme(Lexeme lexeme);
		void RemoveLexeme(Lexeme lexeme);
		/// <summary>The first homograph of the type and form; a new lexeme is created and added if there is none.</summary>
		Lexeme FindOrCreateLexeme(LexemeType type, string lexicalForm);
		void Save();
		event EventHandler<LexemeAddedEventArgs> LexemeAdded;
	}

	/// <summary>
	/// A lexicon that can also search its lexemes, tell of added glosses and open a lexeme in
	/// the program that keeps it.
	/// </summary>
	public interface LexiconV2 : Lexicon
	{
		/// <summary>The first homograph of the type and form, or null.</summary>
		Lexeme FirstHomograph(LexemeType type, string lexicalForm);
		IEnumerable<Lexeme> FindMatchingLexemes(string wordForm);
		Lexeme FindClosestMatchingLexeme(string wordForm);
		bool CanOpenInLexicon { get; }
		void OpenInLexicon(Lexeme lexeme);
		event EventHandler<LexiconGlossAddedEventArgs> LexiconGlossAdded;
	}

	public class LexemeAddedEventArgs : EventArgs
	{
		public LexemeAddedEventArgs(Lexeme lexeme)
		{
			Lexeme = lexeme;
		}

		public Lexeme Lexeme { get; }
	}

	public class LexiconGlossAddedEventArgs : EventArgs
	{
		public LexiconGlossAddedEventArgs(Lexeme lexeme, LexiconSense sense, LanguageText gloss)
		{
			Lexeme = lexeme;
			Sense = sense;
			Gloss = gloss;
		}

		public Lexeme Lexeme { get; }
		public LexiconSense Sense { get; }
		public LanguageText Gloss { get; }
	}
}
