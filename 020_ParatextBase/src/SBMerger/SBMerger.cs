using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;
using UnicodeHelper;
using Paratext.Data;
using System.Text.RegularExpressions;

namespace Paratext.Base.SBMerger
{
	/// <summary>For a given vref, merges text with Study Bible notes and sidebar notes.</summary>
	public class SBMerger
	{
		public const string sectionHeadingRE = @"(\\(z?m?s\d?|r) .*\r\n)(\\(z?m?s\d?|z?m?r|z?s?r|i\w+)\b.*\r\n)*";
		private const string preChapter1RE = @"(\\id .*\n)(.*\n)*\\c\s+1\s*\n";
		private const string footnoteRE = @"\\f .*?\\f\*";
		private const string xrefRE = @"\\x .*?\\x\*";
		private const string notesFileXrefRE = @"\\ex .*?(\\ex\*|(?=\\(v |c |esb|ef|z?m?s\d?|z?m?r|z?s?r|r|ex ))|(?=\r\n))";
		private const string extendedFootnoteRE = @"\\ef.*?(\\ef\*|(?=\\(v |c |esb |ef |z?m?s|r |ex ))|(?=\r\n))";
		private const string sidebarRE = @"\\esb.*\r\n(\\(?!v |c |ef |esb ).*\r\n)*";
		private const string extendedFootnoteInMergedTextRE = @"(?s)\\ef.*?\\ef\*";
		private const string sidebarInMergedTextRE = @"(?s)\\esb.*?\\esb\*";
		private SBText baseText;
		public string MergedText;
		public string MergedNotes;
		public List<SBFragment> UnmatchedNotes;
		public List<SBFragment> UnmatchedSidebars;
		public List<SBFragment> ExtraNoteMaterial;
		public List<SBFragment> ExtraSidebarMaterial;
		private List<string> paragraphMarkers = new List<string> { @"p", @"m", @"nb", @"c" };
		public List<string> IgnoreInQuotedText = new List<string>();
		public List<string> IgnoreInText = new List<string>();

		/// <summary>
		/// Option to place notes below the enclosing quote.
		/// This option gets read from scrText.Settings when SetMergeOptions() is called.
		/// </summary>
		public bool PlaceNotesAtEndOfQuotedText = true;
		public bool WordsAreSeparated = true;
		public bool IncludeFootnotes = true;
		public bool IncludeCrossReferences = true;
		private readonly VerseRef verseRef;
		private readonly ScrText scrText;

		public SBMerger(ScrText scrText) : this(scrText, new VerseRef(1, 0, 0, ScrVers.English)) { }

		public SBMerger(ScrText scrText, VerseRef vref)
		{
			this.scrText = scrText;
			this.verseRef = vref.Clone();
			// Extraction starts at chapter 0 verse 0 so the material before chapter 1 can be
			// recognised.
			this.verseRef.ChapterNum = 0;
			this.verseRef.VerseNum = 0;
		}

		/// <summary>
		/// Read merge options from the scrText settings and the stylesheet.
		/// </summary>
		public void SetMergeOptions(int bookNum)
		{
			IncludeFootnotes = scrText.Settings.IncludeFootnotes;
			IncludeCrossReferences = scrText.Settings.IncludeCrossReferences;
			PlaceNotesAtEndOfQuotedText = scrText.Settings.PlaceNotesAtEndOfQuotedText;
			var quotesToIgnore = scrText.Settings.IgnoreInQuotedText;
			// An empty setting leaves the current list as it is and does not clear it.
			if (quotesToIgnore != "")
				IgnoreInQuotedText = new List<string> {quotesToIgnore};
			var textToIgnore = scrText.Settings.IgnoreInText;
			if (textToIgnore != "")
				IgnoreInText = new List<string> {textToIgnore};

			// Replaces the default paragraph markers with every paragraph style in the book's
			// stylesheet.
			paragraphMarkers = scrText.ScrStylesheet(bookNum).Tags
				.Where(tag => tag.StyleType == ScrStyleType.Paragraph)
				.Select(tag => tag.Marker).ToList();
		}

		/// <summary>For given text and notes, merges the notes into the text.</summary>
		public string Merge(string originalText, string notes, string sidebars)
		{
			// A trailing CRLF lets the line-based patterns, which end in \r\n, match the final
			// line.
			originalText = originalText.Trim() + "\r\n"; // for easier regex pattern-matching at end
			// Chapter and verse markers are moved to their own lines so the verse references are
			// detected consistently.
			notes = PlaceCsAndVsAtStartOfLines(notes).Trim() + "\r\n"; // ... ditto
			sidebars = PlaceCsAndVsAtStartOfLines(sidebars).Trim() + "\r\n"; // ... ditto

			// Footnotes and cross references are removed before extraction, so they are never
			// fragments and never reach the merged output.
			if (!IncludeFootnotes)
				originalText = Regex.Replace(originalText, footnoteRE, "", RegexOptions.Singleline);
			if (!IncludeCrossReferences)
				originalText = Regex.Replace(originalText, xrefRE, "", RegexOptions.Singleline);

			List<SBFragment> originalFragments;
			ExtractFragmentsFromOriginalText(originalText, out originalFragments);
			List<SBFragment> noteFragments;
			ExtractFragmentsFromNotesText(notes, out noteFragments);
			MergeFragments(originalFragments, noteFragments);
			UnmatchedNotes = noteFragments.Where(f => f.Error != "").ToList();

			// Merge in sidebars (esb)
			List<SBFragment> sidebarFragments;
			ExtractFragmentsFromSidebarsText(sidebars, out sidebarFragments);
			MergeSidebarsFragments(originalFragments, sidebarFragments);
			UnmatchedSidebars = sidebarFragments.Where(f => f.Error != "").ToList();

			// Build merged text
			string newMergedText = BuildMergedText(originalFragments);
			SplitTextAndNotes(newMergedText);

			return newMergedText;
		}

		/// <summary>splits text into MergedText and MergedNotes using footnote/sidebar callers</summary>
		/// <param name="text">merged text</param>
		private void SplitTextAndNotes(string text)
		{
			var textStringBuilder = new System.Text.StringBuilder();
			var notesStringBuilder = new System.Text.StringBuilder();
			int noteNum = 0;

			// Sidebar and extended-footnote patterns use (?s) so they can span lines; plain
			// footnotes and cross references are matched on a single line only.
			var matches = new Regex(sidebarInMergedTextRE + "|" + footnoteRE + "|" + extendedFootnoteInMergedTextRE + "|" + xrefRE);
			int pos = 0;
			foreach (Match m in matches.Matches(text))
			{
				// Get the non-note portion of the text
				if (m.Index > pos)
				{
					var nonNoteText = text.Substring(pos, m.Index - pos);
					textStringBuilder.Append(nonNoteText);
				}

				string noteText = text.Substring(m.Index, m.Length);
				// Line breaks inside a note are written as the literal characters \r\n so each
				// note fits on one line of MergedNotes. ParseNotes reverses this.
				noteText = noteText.Replace("\r\n", @"\r\n");

				// Remove the end marker of extended footnotes and sidebars
				if (noteText.EndsWith(@"\ef*"))
					noteText = noteText.Substring(0, noteText.Length - @"\ef*".Length);
				if (noteText.EndsWith(@"\esb*"))
					noteText = noteText.Substring(0, noteText.Length - @"\esb*".Length);

				// Remove fq in Bible Knowledge footnotes
				noteText = Regex.Replace(noteText, @"\\fq [^\\]*\\fs", @"\fs");

				// The caller is the marker name without its backslash, for example "ef" or "esb".
				// Numbering then makes it unique: the third note, if it is an \ef, becomes \f
				// ef3\f*.
				var caller = noteText.Substring(1).Split()[0];
				noteNum++;
				textStringBuilder.Append(@"\f " + caller + noteNum.ToString() + @"\f*");
				// Note numbers start at 1 and follow text order. MergedTextAndNotes reads them
				// back as one-based indexes into the parsed note lines.
				notesStringBuilder.Append(caller + noteNum.ToString() + " " + noteText + "\r\n");
				pos = m.Index + m.Length;
			}
			if (pos < text.Length)
				textStringBuilder.Append(text.Substring(pos));

			MergedText = textStringBuilder.ToString();
			MergedNotes = notesStringBuilder.ToString();
		}

		/// <summary>
		/// Look for a base text character (letter, number, or punctuation) which occurs surrounded
		/// by blanks. If any are found, then words are not separated by intervening spaces.
		/// </summary>
		public void DetermineIfWordsAreSeparated(string text)
		{
			WordsAreSeparated = true;
			foreach (UCodepoint codePoint in text.Codepoints())
				if (CharacterCategorizer.IsSingleCharacterWord(codePoint))
				{
					WordsAreSeparated = false;
					break;
				}
		}

		#region Extract original text from Bible text

		/// <summary>For given verse, finds all the fragments that may be affected by notes</summary>
		private void ExtractFragmentsFromOriginalText(string originalText, out List<SBFragment> fragments)
		{
			// Put original text into SBText class
			baseText = new SBText(verseRef);
			ExtactFragments(preChapter1RE + "|" +
				sectionHeadingRE + "|" +
				footnoteRE + "|" + xrefRE, originalText, baseText, out fragments);
		}

		private void ExtactFragments(string rePattern, string inputText, SBText sbText, out List<SBFragment> fragments)
		{
			// Returns a list of fragments (these are moved before sorting by offset and merging with notes)

			fragments = new List<SBFragment>();

			var sbFragment = new Regex(rePattern);
			int pos = 0;
			bool chapter1Pending = true; // workaround for starting updates to sbText.lastRef
			foreach (Match m in sbFragment.Matches(inputText))
			{
				// Move the non-sbFragment portion of the text
				if (m.Index > pos)
				{
					var nonFragment = inputText.Substring(pos, m.Index - pos);
					sbText.Add(nonFragment);
				}

				// Extract the sbFragment
				var sbf = new SBFragment();
				// Offset counts only the non-fragment text added so far. Fragments are therefore
				// positioned in the stripped base text, not in the input, and BuildMergedText
				// splices them back by this offset.
				sbf.Offset = sbText.Offset;
				sbf.OriginalOffset = m.Index;
				sbf.Text = inputText.Substring(m.Index, m.Length);
				sbf.VerseRef = sbText.LastRef.Clone();
				fragments.Add(sbf);

				// this is a hack to make sure we handle the preChapter1RE matches
				if (chapter1Pending && sbText.LastRef.ChapterNum == 0)
				{
					sbText.LastRef = sbText.LastRef.UpdateChapter(1);
					chapter1Pending = false;
				}

				pos = m.Index + m.Length;
			}
			if (pos < inputText.Length)
				sbText.Add(inputText.Substring(pos));
			sbText.DoneAdding();
		}

		private string PlaceCsAndVsAtStartOfLines(string text)
		{
			text = Regex.Replace(text, @"\s*\\c\s+", "\r\n\\c ").Trim() + "\r\n";
			text = Regex.Replace(text, @"\s*\\v\s+", "\r\n\\v ");
			return text;
		}

		#endregion Extract original text from Bible text
		#region Process notes

		private void ExtractFragmentsFromNotesText(string notesText, out List<SBFragment> fragments)
		{
			// Some files have "ip" inserted in the middle of footnotes. (Remove "\pi", "\p\pi" and "\p\ip")
			notesText = Regex.Replace(notesText, @"(\s*\\(ip|pi|p))?\s*(\\v \S+)\s*", "\r\n$3\r\n");

			var extractedFragments = new SBText(verseRef);
			ExtactFragments(preChapter1RE + "|" + // Workaround, so we can initialize lastRef.Verse
				sectionHeadingRE + "|" +
				footnoteRE + "|" + extendedFootnoteRE + "|" + notesFileXrefRE, notesText, extractedFragments, out fragments);
			foreach (var fragment in fragments)
			{
				// A note cut off by the next marker or a line end has its closing marker added, so
				// every note fragment is terminated.
				if (fragment.Text.StartsWith(@"\ef") && !fragment.Text.TrimEnd().EndsWith(@"\ef*"))
					fragment.Text += @"\ef*";
				if (fragment.Text.StartsWith(@"\ex") && !fragment.Text.TrimEnd().EndsWith(@"\ex*"))
					fragment.Text += @"\ex*";
			}

			if (scrText != null && scrText.NotesScrText != null)
				ExtraNoteMaterial = extractedFragments.CheckForExtraParts(scrText.NotesScrText);
			else
				ExtraNoteMaterial = new List<SBFragment>();
		}

		private void ExtractFragmentsFromSidebarsText(string sidebarsText, out List<SBFragment> fragments)
		{
			string normalizedText = sidebarsText;
			if (scrText != null && scrText.SidebarsScrText != null)
				normalizedText = UsfmToken.NormalizeUsfm(scrText.SidebarsScrText, verseRef.BookNum, sidebarsText);

			var extractedFragments = new SBText(verseRef);

			ExtactFragments(sidebarRE, normalizedText, extractedFragments, out fragments);
			// The first match can be the \id header; it is not a sidebar.
			if (fragments.Count > 0 && fragments[0].Marker == "id")
				fragments.RemoveAt(0);
			foreach (var f in fragments)
			{
				f.Text = Regex.Replace(f.Text, @"\\esbe\s*", "");
				// A bare \esb followed by a non-space gets a space, so it reads as the marker.
				f.Text = Regex.Replace(f.Text, @"\\esb(?![ ])", @"\esb ");
				// Each sidebar is closed with \esbe and any \esbe already present is removed
				// first, so there is exactly one.
				f.Text += "\\esbe\r\n";
			}

			if (scrText != null && scrText.SidebarsScrText != null)
				ExtraSidebarMaterial = extractedFragments.CheckForExtraParts(scrText.SidebarsScrText);
			else
				ExtraSidebarMaterial = new List<SBFragment>();
		}

		#endregion Process notes

		#region Merge text and notes

		private void MergeFragments(List<SBFragment> fragments, List<SBFragment> fragmentsToBeMerged)
		{
			using (IIndefiniteProgressSession progress = Progress.Mgr.StartIndefiniteTask(null))
			{
				foreach (var noteFragment in fragmentsToBeMerged)
				{
					progress.Incr();
					if (noteFragment.Matches(@"\\id "))
					{
						MergePreChapter1Fragment(noteFragment, fragments);
					}
					else if (noteFragment.IsReplaced && MergeReplacedFragment(noteFragment, fragments))
					{
						// If we replaced a note then we're all done.
					}
					else
					{
						noteFragment.FindMatchingOffset(baseText, this, paragraphMarkers, scrText);
						// Notes that found no position are left out here and reported through
						// UnmatchedNotes.
						if (noteFragment.Error == "")
							fragments.Add(noteFragment);
					}
				}
			}
			// Sorting after all notes are added puts notes in position among the original
			// footnotes and headings before BuildMergedText walks them.
			fragments.Sort();
		}

		private void MergeSidebarsFragments(List<SBFragment> fragments, List<SBFragment> fragmentsToBeMerged)
		{
			using (IIndefiniteProgressSession progress = Progress.Mgr.StartIndefiniteTask(null))
			{
				foreach (var noteFragment in fragmentsToBeMerged)
				{
					progress.Incr();
					noteFragment.FindMatchingOffsetForSidebar(baseText, this, paragraphMarkers, scrText);
					if (noteFragment.Error == "")
						fragments.Add(noteFragment);
				}
			}
			fragments.Sort();
		}

		private static void MergePreChapter1Fragment(SBFragment fragment, List<SBFragment> fragments)
		{
			// \id text may go before \c1.  It should be merged in with original \id fragment.
			if (fragments.Count == 0)
				fragments.Add(fragment);
			else
			{
				Match matchNote = Regex.Match(fragment.Text, @"(?s)(\\id [^\n]*?\r\n)((?:\\(?:h\d?|toc\d|ide|rem)\s[^\n]*\n)*)(.*)");
				Match matchText = Regex.Match(fragments[0].Text, @"(?s)(\\id [^\n]*?\r\n)((?:\\(?:h\d?|toc\d|ide|rem)\s[^\n]*\n)*)(.*)");
				string someNoteMarkers = matchNote.Groups[2].Value;
				string noteEnding = matchNote.Groups[3].Value;
				string textIdLine = matchText.Groups[1].Value;
				string someTextMarkers = matchText.Groups[2].Value;
				string textEnding = matchText.Groups[3].Value;
				// Note values win when present; an empty group falls back to the text's. The \id
				// line always comes from the text.
				string mergedMarkers = someNoteMarkers != "" ? someNoteMarkers : someTextMarkers;
				string mergedEnding = noteEnding != "" ? noteEnding : textEnding;
				fragments[0].Text = textIdLine + mergedMarkers + mergedEnding;
			}
		}

		private bool MergeReplacedFragment(SBFragment fragment, List<SBFragment> fragments)
		{
			bool foundMatch = false;
			for (int i = 0; i < fragments.Count; i++)
			{
				// Compares references as strings so that versification objects do not affect
				// equality. If the verse occurs twice, the first replacement stays and the note is
				// marked with an error.
				if (fragments[i].IsReplaced && fragments[i].VerseRef.ToString() == fragment.VerseRef.ToString())
				{
					if (foundMatch)
					{
						string error = Localizer.Str("SBMerger_1", "The verse {0} occurs multiple times in project {1}");
						fragment.Error = string.Format(error, fragment.VerseRef, scrText.Name);
						break;
					}
					foundMatch = true;
					fragment.Offset = fragments[i].Offset;
					// The replacement takes the position of the replaced fragment, so it keeps the
					// original placement in the text.
					fragments[i] = fragment;
				}
			}
			return foundMatch;
		}

		private string BuildMergedText(List<SBFragment> fragments)
		{
			int moved = 0;
			var stringBuilder = new System.Text.StringBuilder();
			foreach (var fragment in fragments)
			{
				// Fragments must be sorted by offset. Several fragments at the same offset are
				// written back to back, and base text is copied only forward.
				if (fragment.Offset > moved)
				{
					stringBuilder.Append(baseText.Text.Substring(moved, fragment.Offset - moved));
					moved = fragment.Offset;
				}
				stringBuilder.Append(fragment.Text);
			}
			if (moved < baseText.Text.Length)
				stringBuilder.Append(baseText.Text.Substring(moved));
			return stringBuilder.ToString();
		}

		#endregion Merge text and notes

		#region parse Merged text and Notes

		/// <summary>split merged text and notes, and intersperse notes into the text</summary>
		/// <returns>merged text</returns>
		public string MergedTextAndNotes()
		{
			var notes = ParseNotes(MergedNotes);
			// extract sidebars
			string sidebars = "";
			// The capture group keeps the separators. Odd indexes hold note callers or \c markers,
			// and even indexes hold the text between them.
			var text = System.Text.RegularExpressions.Regex.Split(MergedText, @"(\\f \S+\\f\*|\\c )");
			for (int i = 1; i < text.Length; i += 2)
			{
				if (text[i].StartsWith(@"\c "))
				{
					// Sidebars collected within a chapter are appended to the text just before the
					// next \c, and the remainder after the last chapter.
					text[i - 1] += sidebars; // put sidebars at end of chapter
					sidebars = "";
				}
				else if (ExtractNoteType(text[i]) == "esb")
				{
					// sidebars are put at the end
					sidebars += notes[ExtractNoteNumber(text[i]) - 1];
					text[i] = "";
				}
				else
				{
					//footnotes are given '- ' or '+ ' markers depending on how they are merged in
					text[i] = notes[ExtractNoteNumber(text[i]) - 1];
				}
			}
			return string.Join("", text) + sidebars;
		}

		/// <summary>returns int at end of string</summary>
		private int ExtractNoteNumber(string noteRef)
		{
			// The caller has no digits, so \D+ stops at the note number. For example "\f ef12\f*"
			// gives 12.
			string noteNum = System.Text.RegularExpressions.Regex.Match(noteRef, @"\\f \D+(\d+)").Groups[1].Value;
			return int.Parse(noteNum);
		}

		/// <summary>returns all non-number characters of a string</summary>
		private string ExtractNoteType(string noteRef)
		{
			return System.Text.RegularExpressions.Regex.Match(noteRef, @"\\f (\D+)").Groups[1].Value;
		}

		/// <summary>converts \\r\\n to "\r\n" format</summary>
		private string[] ParseNotes(string text)
		{
			//split lines and identify caller
			var notes = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < notes.Length; i++)
			{
				string note = notes[i];
				note = note.Replace(@"\r\n", "\r\n");

				// Remove the caller so we can add a different caller.
				note = note.Split(new[] { ' ' }, 2)[1];

				//Add '+' or '-' to the beginning of the note marker so it stands out and can be known when pasting.
				var noteParts = note.Split(new[] { ' ' }, 2);
				if (noteParts.Length > 1)
				{
					if (noteParts[1].StartsWith(@"\"))
					{
						// \ef and \erq notes are marked "- " and other notes "+ ". This applies
						// only when the body starts with a marker.
						var cueChar = noteParts[0] == "\\ef" || noteParts[0] == "\\erq" ? "- " : "+ ";
						noteParts[1] = cueChar + noteParts[1];
					}
					note = noteParts[0] + " " + noteParts[1];
				}

				var noteTag = noteParts[0] + "*"; //get the USFM tag of the note and create its ending tag
				note = note.Trim();
				// Restores the end marker that SplitTextAndNotes removed from extended footnotes
				// and sidebars.
				if (!note.EndsWith(noteTag))
					note += noteTag;
				notes[i] = note;
			}

			return notes;
		}

		#endregion parse Merged text and Notes
	}

	#region SBText class

	public class SBText
	{
		public int Offset;
		public VerseRef LastRef;
		public string Text;
		private readonly List<VerseRef> verseRefs = new List<VerseRef>();
		private readonly List<int> verseOffsets = new List<int>();
		private Dictionary<string, VerseOffset> verseMap;
		private readonly System.Text.StringBuilder textParts = new System.Text.StringBuilder();

		public SBText(VerseRef vref)
		{
			LastRef = vref.Clone();
		}

		public void Add(string text)
		{
			textParts.Append(text);
			UpdateVerseRef(text);
			Offset += text.Length;
		}

		public void DoneAdding()
		{
			this.Text = textParts.ToString();
		}

		public List<SBFragment> CheckForExtraParts(ScrText scrText)
		{
			var extraParts = new List<SBFragment>();

			var tokens = UsfmToken.Tokenize(scrText, this.LastRef.BookNum, this.Text, false);
			var sState = new ScrParserState(scrText, new VerseRef(this.LastRef.BookNum, 1, 0, scrText.Settings.Versification));
			// Only the first non-blank publishable text after each verse marker is reported, not
			// every following token.
			bool okSoFar = false; // becomes true once we've had some text
			string partialVerse = "";
			for (int i = 0; i < tokens.Count; i++)
			{
				sState.UpdateState(tokens, i, false);
				if (tokens[i].Marker != null)
					partialVerse = "\\" + tokens[i].Marker + " ";

				// sudden verse marker : check only partial verse
				if (tokens[i].Marker == "v") { partialVerse = ""; okSoFar = false; }

				// if there has been some text and we're in a publishable section
				// flag as an error
				if (!okSoFar && sState.IsPublishable && tokens[i].Text != null && tokens[i].Text.Trim() != "")
				{
					okSoFar = true;
					string iText = partialVerse + tokens[i].Text;
					string recText = Localizer.Str("SBText_1", "The markup of following text was not valid: ");

					var fragment = new SBFragment
					{
						Text = iText,
						Error = "***(" + scrText.Name + ") " + recText + " " + iText,
						VerseRef = new VerseRef(sState.VerseRef),
					};
					extraParts.Add(fragment);
				}
			}
			return extraParts;
		}

		/// <summary>
		/// Gets a verse's start and end offset
		/// </summary>
		/// <param name="vref"> target verse</param>
		/// <param name="nextVerseOffset">start offset of next verse</param>
		/// <returns>start offset of verse</returns>
		public int GetVerseOffset(VerseRef vref, out int nextVerseOffset)
		{
			// Chapter 1 verse 0 is what material before the first chapter carries. It maps to the
			// span from the start of the text to the first recorded marker, or to the whole text
			// if there is none.
			if (vref.ChapterNum == 1 && vref.VerseNum == 0) //preChapter1RE is the only case.
			{
				nextVerseOffset = verseOffsets.Count > 0 ? verseOffsets[0] : Text.Length;
				return 0;
			}
			if (verseMap == null)
				BuildVerseMap();

			// Tries each verse covered by the reference in turn and uses the first one present in
			// the map, so a bridged note reference still finds a verse that was marked singly.
			foreach (string verse in vref.AllVerses(false).Select(vr => vr.ToString()))
			{
				VerseOffset verseOffset;
				if (verseMap.TryGetValue(verse, out verseOffset))
				{
					nextVerseOffset = verseOffset.EndOffset;
					return verseOffset.StartOffset;
				}
			}
			// Callers handle invalid offsets
			// (No need to throw exception if index out of bounds)
			nextVerseOffset = -1;
			return -1;
		}

		private void BuildVerseMap()
		{
			verseMap = new Dictionary<string, VerseOffset>();
			for (int i = 0; i < verseRefs.Count; i++)
			{
				foreach (string verse in verseRefs[i].AllVerses(false).Select(vr => vr.ToString()))
				{
					int start = verseOffsets[i];
					// A verse ends where the next recorded marker begins its text; the last one
					// runs to the end of Text. A chapter marker also ends the preceding verse,
					// because it is recorded in the same lists.
					int end = i + 1 < verseOffsets.Count ? verseOffsets[i + 1] : Text.Length;
					// Bridged verses such as 3-4 are stored under each single verse, so a later
					// entry with the same key overwrites an earlier one.
					verseMap[verse] = new VerseOffset { StartOffset = start, EndOffset = end };
				}
			}
		}

		private void UpdateVerseRef(string text)
		{
			var chapterVerseTaggedText = new Regex(@"\\(c|v)\s+\S+\s*");
			foreach (Match m in chapterVerseTaggedText.Matches(text))
			{
				var tag = m.Value.Split();
				if (tag[0] == "\\c")
				{
					this.LastRef.Chapter = tag[1];
					this.LastRef.VerseNum = 0;
				}
				else
				{
					this.LastRef.Verse = tag[1];
				}
				// Records the offset just past the \c or \v marker and its number, so a verse's
				// text starts after its marker. Each entry pairs with the LastRef clone added
				// next; BuildVerseMap relies on the two lists staying the same length and in step.
				verseOffsets.Add(this.Offset + m.Index + m.Length);
				verseRefs.Add(this.LastRef.Clone());
			}
		}
	}

	#endregion SBText class

	/// <summary>
	/// Stores offsets for start and end of each verse in text
	/// </summary>
	class VerseOffset
	{
		public int StartOffset;
		public int EndOffset;
	}
}
