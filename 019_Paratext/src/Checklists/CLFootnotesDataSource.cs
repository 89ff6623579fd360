/*
 * Groups each book's USFM tokens into one entry per footnote with marker "f", tagged with the
 * verse where the note starts.
 */
using System.Collections.Generic;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext.Checklists
{
	internal class CLFootnotesDataSource : CLDataSource
	{
		internal CLFootnotesDataSource(ScrText scrText, ChecklistType checklistType) : base(scrText, checklistType)
		{
		}

		protected override List<CLParagraphTokens> GetTokensForBook(VerseRef vref)
		{
			ScrParserState parserState = new ScrParserState(scrText, vref);
			List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(vref.BookNum);
			List<CLParagraphTokens> paragraphTokens = new List<CLParagraphTokens>();
			CLParagraphTokens pToken = null;

			for (int i = 0; i < tokens.Count; i++)
			{
				parserState.UpdateState(tokens, i);
				// Any token outside a note clears pToken, so the next note token starts a new
				// group.
				if (parserState.NoteTag != null)
				{
					if (pToken == null)
					{
						pToken = new CLParagraphTokens(new VerseRef(parserState.VerseRef), parserState.NoteTag.Marker);
						// Notes with other markers still get a group so that their tokens are
						// collected and then dropped.
						if (pToken.Marker == "f")
							paragraphTokens.Add(pToken);
					}
					pToken.Tokens.Add(tokens[i]);
				}
				else
					pToken = null;
			}

			return paragraphTokens;
		}
	}
}
