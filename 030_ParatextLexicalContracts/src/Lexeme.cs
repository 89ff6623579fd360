using System.Collections.Generic;

namespace Paratext.LexicalContracts
{
	/// <summary>
	/// An entry of a lexicon: a form of some type with its senses.
	/// </summary>
	public interface Lexeme
	{
		/// <summary>Identifies the lexeme within its lexicon (type, form and homograph).</summary>
		string Id { get; }
		LexemeType Type { get; }
		string LexicalForm { get; }
		string DisplayString { get; }
		string CitationForm { get; }
		int HomographNumber { get; }
		IEnumerable<LexiconSense> Senses { get; }
		LexiconSense AddSense();
		void RemoveSense(LexiconSense sense);
		IEnumerable<LexicalRelation> LexicalRelations { get; }
		IEnumerable<string> AlternateForms { get; }
	}

	/// <summary>One meaning of a lexeme, with its glosses in one or more languages.</summary>
	public interface LexiconSense
	{
		string Id { get; }
		IEnumerable<LanguageText> Glosses { get; }
		/// <summary>Sets the gloss of this sense in the given language.</summary>
		LanguageText AddGloss(string language, string text);
		void RemoveGloss(string language);
		IEnumerable<LexiconSemanticDomain> SemanticDomains { get; }
	}

	/// <summary>A text in a language, e.g. a gloss.</summary>
	public interface LanguageText
	{
		string Language { get; }
		string Text { get; }
	}

	public interface LexiconSemanticDomain
	{
		string Name { get; }
	}

	/// <summary>A named relation (e.g. synonym) from one lexeme to another.</summary>
	public interface LexicalRelation
	{
		string Name { get; }
		Lexeme Lexeme { get; }
	}
}
