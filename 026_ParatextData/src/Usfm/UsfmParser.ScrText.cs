/*
 * Adds project-aware constructors to UsfmParser and UsfmParserState so parsing can be set up from
 * a ScrText. They pass on to the stylesheet-only constructors and record the project in the state.
 */
using System.Collections.Generic;
using SIL.Scripture;

namespace Paratext.Data
{
	public partial class UsfmParser
	{
		/// <summary>
		/// The state built here carries the project, so sink code can reach it through
		/// State.ScrText.
		/// </summary>
		public UsfmParser(ScrText scrText, ScrStylesheet scrStylesheet, List<UsfmToken> tokens, VerseRef verseRef,
			UsfmParserSink sink, bool tokensPreserveWhitespace = false)
			: this(scrStylesheet, tokens, new UsfmParserState(scrText, scrStylesheet, verseRef), sink, tokensPreserveWhitespace)
		{
		}

		public UsfmParser(ScrText scrText, ScrStylesheet scrStylesheet, List<UsfmToken> tokens, UsfmParserState state,
			UsfmParserSink sink, bool tokensPreserveWhitespace = false)
			: this(scrStylesheet, tokens, state, sink, tokensPreserveWhitespace)
		{
		}
	}

	public partial class UsfmParserState
	{
		/// <summary>
		/// Uses the stylesheet the project gives for the book of verseRef.
		/// </summary>
		public UsfmParserState(ScrText scrText, VerseRef verseRef)
			: this(scrText, scrText.ScrStylesheet(verseRef.BookNum), verseRef)
		{
		}

		public UsfmParserState(ScrText scrText, ScrStylesheet scrStylesheet, VerseRef verseRef)
			: this(scrStylesheet, verseRef)
		{
			// Set after the base constructor runs, so the property stays null for states made
			// without a project.
			ScrText = scrText;
		}

		/// <summary>The project of the text, when known</summary>
		public ScrText ScrText { get; protected set; }
	}
}
