using System.Collections.Generic;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// Parser state of a project's text that a caller moves forward token by token (UpdateState), without a sink.
	/// </summary>
	public class ScrParserState : UsfmParserState
	{
		private UsfmParser parser;
		private List<UsfmToken> parserTokens;

		public ScrParserState(ScrText scrText, VerseRef verseRef)
			: this(scrText, scrText.ScrStylesheet(verseRef.BookNum), verseRef)
		{
		}

		public ScrParserState(ScrText scrText, ScrStylesheet scrStylesheet, VerseRef verseRef)
			: base(scrText, scrStylesheet, verseRef)
		{
		}

		private ScrParserState(ScrParserState other)
			: base(other)
		{
			ScrText = other.ScrText;
		}

		/// <summary>
		/// Update the state with tokens[index], the token after the last one given (or any other, which then restarts from it)
		/// </summary>
		public void UpdateState(List<UsfmToken> tokens, int index, bool preserveWhitespace = false)
		{
			if (parser == null || parserTokens != tokens)
			{
				parserTokens = tokens;
				parser = new UsfmParser(ScrStylesheet, tokens, this, null, preserveWhitespace);
			}
			if (Index != index - 1)
			{
				Index = index - 1;
				Token = index > 0 ? tokens[index - 1] : null;
			}
			parser.ProcessToken();
		}

		/// <summary>
		/// A copy that goes on from here by itself
		/// </summary>
		public ScrParserState CloneWithParser()
		{
			var clone = new ScrParserState(this);
			if (parserTokens != null)
			{
				clone.parserTokens = parserTokens;
				clone.parser = new UsfmParser(ScrStylesheet, parserTokens, clone, null);
			}
			return clone;
		}

		public override object Clone()
		{
			return new ScrParserState(this);
		}

		/// <summary>
		/// The reference of the first verse from tokens[startIndex] on (e.g. the verse a section heading comes before)
		/// </summary>
		public static VerseRef GetVerseAfterSection(ScrParserState state, List<UsfmToken> tokens, int startIndex, bool preserveWhitespace)
		{
			for (int i = startIndex; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i, preserveWhitespace);
				if (tokens[i].Type == UsfmTokenType.Verse)
					break;
			}
			return state.VerseRef;
		}
	}
}
