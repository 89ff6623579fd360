using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext.Checklists
{
	#region CLVerseDataSource base class

	/// ****************************************************************************
	/// <summary>
	/// This is the base class for verse data sources including relatively long and
	/// relatively short verses.
	/// </summary>
	/// ****************************************************************************
	internal abstract class CLVerseCellsDataSource : CLDataSource
	{
		public const string verseSectionHeadingsKey = "verseSectionHeadings";
		public const string verseFootnotesKey = "verseFootnotes";
		internal bool sortForRelativeLongest;

		#region Constructor
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CLVerseCellsDataSource"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal CLVerseCellsDataSource(ScrText scrText, ChecklistType checklistType)
			: base(scrText, checklistType)
		{
		}
		#endregion

		protected virtual bool IncludeSectionHeadings
		{
			get
			{
				string verseSectionHeadings;
				// Only the exact lowercase string "true" turns this on. A missing key or any other
				// value means false.
				return (InitializationValueMap.TryGetValue(verseSectionHeadingsKey, out verseSectionHeadings)
					&& verseSectionHeadings == "true");
			}
		}

		protected virtual bool IncludeFootnotes
		{
			get
			{
				string verseFootnotes;
				// Same rule as IncludeSectionHeadings: only the exact string "true" counts.
				return (InitializationValueMap.TryGetValue(verseFootnotesKey, out verseFootnotes)
					&& verseFootnotes == "true");
			}
		}

		#region Overrides
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// This data source merges verses together.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override bool MergeVerses
		{
			get { return true; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the tokens for the book.
		/// </summary>
		/// <param name="vref">The book.</param>
		/// <returns>A list of CLParagraphTokens.</returns>
		/// ------------------------------------------------------------------------------------
		protected override List<CLParagraphTokens> GetTokensForBook(VerseRef vref)
		{
			List<UsfmToken> toks = scrText.Parser.GetUsfmTokens(vref.BookNum);
			List<CLParagraphTokens> list = new List<CLParagraphTokens>();
			CLParagraphTokens tokens = null;
			CLParagraphTokens parasTokens = null;
			List<CLParagraphTokens> footnoteTokens = new List<CLParagraphTokens>();
			bool includeSectionHeadings = IncludeSectionHeadings;
			bool includeFootnotes = IncludeFootnotes;
			bool inNote = false;
			bool inPara = false;

			var state = new ScrParserState(scrText, vref);
			for (int i = 0; i < toks.Count; i++)
			{
				state.UpdateState(toks, i, false);
				var tok = toks[i];

				// Note tokens never go into verse text. They are either gathered as separate
				// footnote groups or dropped.
				if (state.NoteTag != null)
				{
					if (includeFootnotes)
						HandleFootnote(footnoteTokens, tok, state, tokens, ref inNote);
					continue;
				}

				// Reset on the first token outside a note, so the next \f or \x starts a new
				// footnote group.
				inNote = false;

				// A contiguous run of section-heading tokens forms one group, held in parasTokens
				// until the next verse starts.
				if (state.ParaTag != null && state.ParaTag.TextType == ScrTextType.Section)
				{
					if (includeSectionHeadings)
					{
						if (!inPara)
						{
							inPara = true;
							parasTokens = new CLParagraphTokens(state.VerseRef.Clone(), tok.Marker);
						}

						parasTokens.Tokens.Add(tok);
					}

					continue;
				}

				inPara = false;

				if (!state.IsPublishable || !state.IsVerseText)
					continue;

				// At the start of each verse, the previous verse is flushed, then its footnotes,
				// then any pending heading. The list order is therefore verse, its notes, next
				// heading.
				if (state.VerseOffset == 0)
				{
					// For Verse checklists, verse 0 does not open a group of its own.
					if (ctype != ChecklistType.Verse || state.VerseRef.VerseNum > 0)
					{
						if (tokens != null && AcceptParagraph(tokens))
							list.Add(tokens);
						tokens = new CLParagraphTokens(
							new VerseRef(state.VerseRef), null);
					}
					list.AddRange(footnoteTokens);
					footnoteTokens.Clear();

					if (parasTokens != null)
					{
						// The heading takes the reference of the verse it comes before, not the
						// one it followed.
						parasTokens.VerseRefStart = state.VerseRef.Clone();
						list.Add(parasTokens);
						parasTokens = null;
					}
				}

				if (tokens != null)
					tokens.Tokens.Add(tok);
			}
			// Flushes the last verse under the same verse 0 rule as above.
			if (ctype != ChecklistType.Verse || state.VerseRef.VerseNum > 0)
			{
				if (tokens != null && AcceptParagraph(tokens))
					list.Add(tokens);
			}
			return list;
		}

		/// <summary>
		/// Hook for subclasses to drop a verse group. By default, every group is kept.
		/// </summary>
		protected virtual bool AcceptParagraph(CLParagraphTokens paragraphTokens)
		{
			return true;
		}


		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Sets the row's score to the ratio of the text lengths of the two cells.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override void SetRowScore(CLRow row)
		{
			// When there's no second column, give it a fixed score of 1.
			if (row.Cells.Count() < 2)
			{
				row.Score = 1;
				return;
			}

			// Example: with length0 = 200 and length1 = 100, the score is 0.5 when sorting for
			// relatively long verses and 2.0 otherwise. The operands are float, so this is not
			// integer division, and the 1000 factors cancel.
			int length0 = row.Cells[0].CalculateTextLength();
			int length1 = row.Cells[1].CalculateTextLength();

			// This check also keeps the ratio below from dividing by zero.
			if (length0 == 0 || length1 == 0)
			{
				// Make it such that it shows up at the bottom of the data sheet.
				row.Score = 1000000;
				return;
			}

			if (sortForRelativeLongest)
				row.Score = (length1 * 1000.0f) / (length0 * 1000.0f);
			else
				row.Score = (length0 * 1000.0f) / (length1 * 1000.0f);
		}

		protected override bool IsSecondTextMissing(List<CLRow> rows)
		{
			// Judged from the first row only. With no rows, the second text is not treated as
			// missing.
			return rows.Count > 0 && rows[0].Cells.Count < 2;
		}
		#endregion

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the footnote.
		/// </summary>
		/// <param name="footnoteTokens">The footnote tokens.</param>
		/// <param name="tok">The tok.</param>
		/// <param name="state">The state.</param>
		/// <param name="paragraphTokens">The paragraph tokens.</param>
		/// <param name="inNote">if set to <c>true</c> [in note].</param>
		/// ------------------------------------------------------------------------------------
		static void HandleFootnote(List<CLParagraphTokens> footnoteTokens, UsfmToken tok,
			ScrParserState state, CLParagraphTokens paragraphTokens, ref bool inNote)
		{
			if (inNote)
			{
				// footnoteTokens is non-empty here, since inNote is set only after a group has
				// been added.
				footnoteTokens.Last().Tokens.Add(tok);
				return;
			}

			// Only \f and \x open a collected note. Other note markers and their content are
			// skipped, because inNote stays false.
			if (tok.Marker != "f" && tok.Marker != "x")
				return;

			inNote = true;

			// Notes are labelled with successive letters: a, b, c, ...
			var footNum = (char)('a' + footnoteTokens.Count);

			// Lettering restarts at 'a' in each verse, because footnoteTokens is cleared at every
			// verse start. The group keeps the reference of the verse that contains the note.
			var fTok = new CLParagraphTokens(state.VerseRef.Clone(), tok.Marker);
			fTok.Tokens.Add(new UsfmToken(UsfmTokenType.Character, "fm", null, null, null));
			fTok.Tokens.Add(new UsfmToken(UsfmTokenType.Text, null, footNum.ToString(), null, null));
			fTok.Tokens.Add(new UsfmToken(UsfmTokenType.End, "fm*", null, null, null));
			footnoteTokens.Add(fTok);

			// The same label is added to the verse text so the caller can be matched to its note.
			// Before any verse has started, only the note group gets it.
			if (paragraphTokens == null)
				return;

			paragraphTokens.Tokens.Add(new UsfmToken(UsfmTokenType.Character, "fm", null, null, null));
			paragraphTokens.Tokens.Add(new UsfmToken(UsfmTokenType.Text, null, footNum.ToString(), null, null));
			paragraphTokens.Tokens.Add(new UsfmToken(UsfmTokenType.End, "fm*", null, null, null));
		}
	}

	#endregion

	#region CLVersesDataSource class

	/// ****************************************************************************
	/// <summary>
	/// Retrieves the verse Cell data from a particular scripture book
	/// </summary>
	/// ****************************************************************************
	internal class CLVersesDataSource : CLVerseCellsDataSource
	{

		#region Constructor
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="T:CLVersesDataSource"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal CLVersesDataSource(ScrText scrText, ChecklistType checklistType)
			: base(scrText, checklistType)
		{
		}
		#endregion
	}
	#endregion

	#region CLRelativelyLongVersesDataSource class

	/// ****************************************************************************
	/// <summary>
	/// Retrieves the relative longest verse Cell data from a particular scripture book
	/// </summary>
	/// ****************************************************************************
	internal class CLRelativelyLongVersesDataSource : CLVerseCellsDataSource
	{
		#region Constructor
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CLRelativelyLongVersesDataSource"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal CLRelativelyLongVersesDataSource(ScrText scrText, ChecklistType checklistType)
			: base(scrText, checklistType)
		{
			// SetRowScore reads this: true scores length1 / length0, and false scores length0 /
			// length1.
			sortForRelativeLongest = true;
		}
		#endregion

		#region Overrides
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// This DataSource will only display the highest scoring rows (i.e. rows with
		/// the relative longest first column).
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override bool HighScoresOnly
		{
			get { return true; }
		}

		protected override bool IncludeSectionHeadings
		{
			get
			{
				// section headings is just noise during this consultant check
				return false;
			}
		}

		protected override bool IncludeFootnotes
		{
			get
			{
				// footnotes are just noise during this consultant check
				return false;
			}
		}
		#endregion
	}
	#endregion

	#region CLRelativelyShortVersesDataSource class

	/// ****************************************************************************
	/// <summary>
	/// Retrieves the relative shortest verse Cell data from a particular scripture book
	/// </summary>
	/// ****************************************************************************
	internal class CLRelativelyShortVersesDataSource : CLVerseCellsDataSource
	{
		#region Constructor
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CLRelativelyShortVersesDataSource"/> class.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal CLRelativelyShortVersesDataSource(ScrText scrText, ChecklistType checklistType)
			: base(scrText, checklistType)
		{
			sortForRelativeLongest = false;
		}
		#endregion

		#region Overrides
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// This DataSource will only display the highest scoring rows (i.e. rows with
		/// the relative shortest first column).
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected override bool HighScoresOnly
		{
			get { return true; }
		}

		protected override bool IncludeSectionHeadings
		{
			get
			{
				// section headings is just noise during this consultant check
				return false;
			}
		}

		protected override bool IncludeFootnotes
		{
			get
			{
				// footnotes are just noise during this consultant check
				return false;
			}
		}
#endregion
	}
	#endregion
}
