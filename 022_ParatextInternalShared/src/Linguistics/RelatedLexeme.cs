/*
 * Pairs a lexeme with one of three relation kinds (gloss, semantic domain or lexical) and an
 * accompanying text. All three values are set once in the constructor and exposed only through
 * read-only properties.
 */
using System;
using Paratext.LexicalContracts;

namespace Paratext.Data.Linguistics
{
	public enum RelatedLexemeType
	{
		Gloss,
		SemanticDomain,
		Lexical
	};
	
	public class RelatedLexeme
	{
		private readonly Lexeme lexeme;
		private readonly RelatedLexemeType type;
		private readonly string text;
		public RelatedLexeme(Lexeme lexeme, RelatedLexemeType type, string text)
		{
			this.lexeme = lexeme;
			this.type = type;
			this.text = text;
		}
		
		public Lexeme Lexeme
		{
			get { return lexeme; }
		}
		
		public RelatedLexemeType Type
		{
			get { return type; }
		}
		
		public string Text
		{
			get { return text; }
		}
	}
}
