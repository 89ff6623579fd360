/*
 * Checks every concordance entry against the current verse text and moves keyword positions when
 * the text has shifted. VerifyAndCorrect runs Verify under a progress display. If any entry can't
 * be placed automatically, it opens a manual correction dialog. Verify changes entries in place
 * and reports whether all of them ended up with a valid selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Languages;
using PtxUtils.Progress;
using ConcordanceTool.Data;
using CBUtilities;

namespace ConcordanceTool
{
	public class ConcVerifier
	{
		/// <summary>
		/// Returns true when all entries verify or the dialog reports them fully corrected.
		/// changesMade is false only when verification throws or the dialog is not closed with OK.
		/// </summary>
		public static bool VerifyAndCorrect(Concordance conc, TextSource textSource, IWin32Window parentWindow,
			out bool changesMade)
		{
			bool success = true;
			changesMade = false;

			try
			{
				ProgressUtils.ExecuteOnSameThread(NetLoc.Localizer.Str("ConcVerifier_1", "Verifying Concordance"), CancelModes.CancelImmediately,
					delegate()
					{
						success = Verify(conc, textSource);
					});
			}
			catch (CBException cbe)
			{
				cbe.ReportToUser();
				return false;
			}

			if (!success)
			{
				var manualCorrectionForm = new ManualCorrectionForm(conc, textSource);
				if (manualCorrectionForm.ShowDialog(parentWindow) == DialogResult.OK)
				{
					changesMade = true;
					return manualCorrectionForm.FullyCorrected;
				}
				return false;
			}

			changesMade = true;

			return true;
		}

		/// <summary>
		/// Handles four cases for each entry. A first-time entry without a hash gets its hash and
		/// SelText recorded. An empty SelText fails. A missing position is found by a unique
		/// whole-word search. A changed hash triggers relocation. Entries whose hash matches and
		/// that already have a position are left alone.
		/// </summary>
		private static bool Verify(Concordance conc, TextSource textSource)
		{
			bool success = true;
			ScrText scrText = textSource.ScrText;

			Progress.Mgr.ForEach(conc.Topics, delegate(ConcTopic topic)
			{
				CBCancelledException.CheckCancel();
				foreach (ConcEntry entry in topic.Entries)
				{
					Progress.Mgr.EndProgressIfCancelled();
					string verseHash = textSource.GetVerseHash(entry.VerseRef);
					if (entry.VerseHash.Length == 0)
					{
						entry.VerseHash = verseHash;
						string verse = textSource.GetVerse(entry.VerseRef) ?? "";
						// With a 20-character verse, SelStart 18 and SelLen 3 gives 21 > 20, so
						// the selection is cleared and verification fails.
						if (entry.SelStart >= verse.Length || entry.SelStart + entry.SelLen > verse.Length)
						{
							entry.SelStart = ConcEntry.None;
							success = false;
						}
						else
							entry.SelText = verse.Substring(entry.SelStart, entry.SelLen);
					}
					else if (String.IsNullOrEmpty(entry.SelText))
						success = false;
					else if (entry.SelStart == ConcEntry.None)
					{
						string verse = textSource.GetVerse(entry.VerseRef) ?? "";
						List<MatchRange> instances = new List<MatchRange>(
							scrText.Language.SearchTextAll(verse, 0, entry.SelText,
								new FindReplaceOptions { MatchCase = true, MatchAtBeginningOfWord = true, MatchAtEndOfWord = true }));

						entry.SelStart = ConcEntry.None;
						entry.SelLen = ConcEntry.None;
						entry.CutStart = ConcEntry.None;
						entry.CutLen = ConcEntry.None;
						entry.ManualCut = false;
						entry.VerseHash = verseHash;

						// Zero matches and more than one match both fail, because the text alone
						// cannot decide which occurrence is meant.
						if (instances.Count == 1)
						{
							entry.SelStart = instances[0].Start;
							entry.SelLen = instances[0].Length;
						}
						else
							success = false;
					}
					else if (!verseHash.Equals(entry.VerseHash) &&
						entry.SelStart != ConcEntry.None && entry.SelLen != ConcEntry.None)
					{
						Console.WriteLine("Verse {0} altered:", entry.VerseRef);

						int origSelStart = entry.SelStart;
						int origSelLen = entry.SelLen;

						entry.SelStart = ConcEntry.None;
						entry.SelLen = ConcEntry.None;
						entry.CutStart = ConcEntry.None;
						entry.CutLen = ConcEntry.None;
						entry.ManualCut = false;
						entry.VerseHash = verseHash;

						string verse = textSource.GetVerse(entry.VerseRef) ?? "";

						// Did the vernacular text somehow get normalized or otherwise alter in length?

						if (origSelStart + origSelLen <= verse.Length && verse.Substring(origSelStart, origSelLen).Equals(entry.SelText) &&
							textSource.IsRangeWordBoundary(entry.VerseRef, origSelStart, origSelLen))
						{
							entry.SelStart = origSelStart;
							entry.SelLen = origSelLen;
							Console.WriteLine("Verse {0} rescued", entry.VerseRef);
						}
						else if (origSelStart + origSelLen + 1 <= verse.Length &&
							verse.Substring(origSelStart + 1, origSelLen).Equals(entry.SelText) &&
							textSource.IsRangeWordBoundary(entry.VerseRef, origSelStart + 1, origSelLen))
						{
							entry.SelStart = origSelStart + 1;
							entry.SelLen = origSelLen;
							Console.WriteLine("Verse {0} rescued", entry.VerseRef);
						}
						else if (origSelStart + origSelLen - 1 <= verse.Length && origSelStart > 0 &&
							verse.Substring(origSelStart - 1, origSelLen).Equals(entry.SelText) &&
							textSource.IsRangeWordBoundary(entry.VerseRef, origSelStart - 1, origSelLen))
						{
							entry.SelStart = origSelStart - 1;
							entry.SelLen = origSelLen;
							Console.WriteLine("Verse {0} rescued", entry.VerseRef);
						}
						else if (verse.IndexOf(entry.SelText, StringComparison.Ordinal) != -1 &&
							verse.IndexOf(entry.SelText, StringComparison.Ordinal) == verse.LastIndexOf(entry.SelText, StringComparison.Ordinal))
						{
							int newSelStart = verse.IndexOf(entry.SelText, StringComparison.Ordinal);
							int newSelLen = entry.SelText.Length;

							if (textSource.IsRangeWordBoundary(entry.VerseRef, newSelStart, newSelLen))
							{
								entry.SelStart = newSelStart;
								entry.SelLen = newSelLen;
								Console.WriteLine("Verse {0} rescued", entry.VerseRef);
							}
						}

						if (entry.SelStart == ConcEntry.None)
						{
							success = false;
						}
					}
				}
			});

			return success;
		}
	}
}
