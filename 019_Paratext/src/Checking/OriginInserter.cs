/*
 * Inserts chapter-and-verse origin markers into cross references and footnotes across the selected
 * books of a project, and can overwrite the text of origins that already exist. Update takes the
 * project's write lock and suspends notifications, then hands each selected book to UpdateInBook.
 * UpdateInBook walks the book's USFM tokens with a parser while editing that same token list in
 * place. A book is written back only if something in it changed, and the lock and notifications
 * are restored in a finally block even when the run is cancelled.
 */
using System.Collections.Generic;
using NetLoc;
using Paratext.Data;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.Checking
{
	public class OriginInserter
	{
		private readonly ScrText scrText;
		/// <summary>
		/// The insert flags decide which notes without an origin get one, and the replace flags
		/// decide which existing xo or fr texts are overwritten; the two pairs act independently of
		/// each other.
		/// </summary>
		private readonly bool insertInXref;
		private readonly bool insertInFootnote;
		private readonly bool replaceInXref;
		private readonly bool replaceInFootnote;

		public OriginInserter(ScrText scrText, bool insertInXref, bool insertInFootnote, bool replaceInXref, bool replaceInFootnote)
		{
			this.scrText = scrText;
			this.insertInXref = insertInXref;
			this.insertInFootnote = insertInFootnote;
			this.replaceInXref = replaceInXref;
			this.replaceInFootnote = replaceInFootnote;
		}

		public void Update(BookSet books)
		{
			if (!scrText.Writable())
				return;
			// A null lock means the project could not be locked, so nothing is changed.
			var writeLock = scrText.ObtainLock();
			if (writeLock == null)
				return;
			scrText.SuspendNotifications();
			using (var progress = Progress.Mgr.StartTask(0, books.Count, Localizer.Str("OriginInserter_1", "Inserting reference origins...")))
			{
				try
				{
					// Books finished before a cancel stay written, and returning from inside the
					// loop still runs the finally block.
					foreach (var bookNum in books.SelectedBookNumbers)
					{
						// cancelled?
						if (progress.Cancelled)
							return;

						UpdateInBook(bookNum, writeLock);

						// increment progress bar
						progress.Incr();
					}
				}
				finally
				{
					scrText.ResumeNotifications(false);
					writeLock.ReleaseAndNotify(null);
				}
			}
		}

		private void UpdateInBook(int bookNum, WriteLock writeLock)
		{
			var bookTokens = scrText.Parser.GetUsfmTokens(bookNum);

			var isModified = false;
			// Starts at chapter 1 verse 0; the parser state advances as it reads the book, and
			// GetReference reads the state's current verse.
			var context = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
			var state = new UsfmParserState(scrText, scrText.ScrStylesheet(bookNum), context);
			var parser = new UsfmParser(scrText, scrText.ScrStylesheet(bookNum), bookTokens, state, null);
			// Index of the opening note marker still waiting for an origin; 0 means no such note
			// is pending.
			var noteTextIndex = 0;
			var noteIsXref = false;
			while (parser.ProcessToken())
			{
				var marker = parser.Token.Marker;
				if ((insertInXref && marker == "x") || (insertInFootnote && marker == "f"))
				{
					noteTextIndex = parser.Index;
					noteIsXref = marker == "x";
				}
				else if (marker == "xo" || marker == "fr")
				{
					// A note that already has an origin needs no insert, so the pending index is
					// dropped; the token right after the origin marker is taken to be its text and
					// may be overwritten.
					noteTextIndex = 0;
					if (replaceInXref && marker == "xo")
					{
						bookTokens[parser.Index + 1].Text = GetReference(state);
						isModified = true;
					}
					else if (replaceInFootnote && marker == "fr")
					{
						bookTokens[parser.Index + 1].Text = GetReference(state);
						isModified = true;
					}
				}
				else if (noteTextIndex > 0)
				{
					if (marker == "x*" || marker == "f*")
					{
						// insert reference origin and range into note content
						var noteOpenWrapperMarkerToken = new UsfmToken(UsfmTokenType.Note, noteIsXref ? "xo" : "fr", null, noteIsXref ? "xo*" : "fr*", null);
						var refToken = new UsfmToken(UsfmTokenType.Text, null, GetReference(state), null, null);
						// Both tokens go straight after the opening marker, ahead of any existing
						// note content; for example, a note opened at index 40 gets the origin
						// marker at 41 and its text at 42.
						bookTokens.Insert(noteTextIndex + 1, noteOpenWrapperMarkerToken);
						bookTokens.Insert(noteTextIndex + 2, refToken);
						// The list is shared with the parser, so the parser is stepped once per
						// inserted token to keep its position in line with the grown list.
						parser.ProcessToken();
						parser.ProcessToken();
						// if the note does not already have any text, insert default footnote/xref text portion immediately after origin marker
						if (!NoteContainsTextMarker(bookTokens, noteTextIndex + 3))
						{
							var xrefOrFootnoteTextToken = new UsfmToken(UsfmTokenType.Note, noteIsXref ? "xt" : "ft", null, noteIsXref ? "xt*" : "ft*", null);
							// Index plus 3 is the token after the new reference text; an xt or ft
							// marker is added there when that token is plain text or the list has
							// ended.
							bookTokens.Insert(noteTextIndex + 3, xrefOrFootnoteTextToken);
							parser.ProcessToken();
						}
						noteTextIndex = 0;
						isModified = true;
					}
				}
			}

			// The book is written back only when a note was changed; replacements also set
			// isModified.
			if (isModified)
				scrText.PutText(context.BookNum, 0, true, UsfmToken.NormalizeTokenUsfm(bookTokens, scrText, false), writeLock);
		}

		/// <summary>
		/// Returns true for any token that has a marker, including the note's own closing marker,
		/// and false when the index runs past the list or the token has no marker.
		/// </summary>
		private bool NoteContainsTextMarker(List<UsfmToken> bookTokens, int index)
		{
			// if the note end is at the end of the scripture, then there is no text marker
			if (bookTokens.Count - 1 < index)
				return false;

			// if the next token is the end of the note, then there is no text marker
			var nextMarker = bookTokens[index].Marker;
			if (string.IsNullOrEmpty(nextMarker))
				return false;

			return true;
		}

		private string GetReference(UsfmParserState state)
		{
			// For chapter 3, verse 16 and a colon separator this gives "3:16 ", and the trailing
			// space sets it apart from the note text.
			return state.VerseRef.ChapterNum + scrText.Settings.ChapterVerseSeparator + state.VerseRef.Verse + " ";
		}
	}
}
