/*
 * Runs checks against the USFM of a single verse and turns the errors they report into
 * ScriptureChecksAnnotation objects for the editor. The constructor merges the data formats that
 * the checks need, and AssignVerses initializes the checks. Each GetAnnotations call loads the
 * verse into a private data source and runs the checks, which call back into RecordError.
 * RecordError builds annotations through GetAnnotation, merging adjacent errors of one type and
 * capping the count. All of this is skipped while Enabled is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.UI;
using SIL.Scripture;
using UnicodeHelper;

namespace Paratext.Checking
{
	public class ScriptureChecksAnnotationSource : AnnotationSource, IRecordAnnotationCheckError
	{
		/// <summary>
		/// RecordError stops adding once the list holds more than 50, so at most 51 annotations are
		/// kept per verse.
		/// </summary>
		private const int maxAnnotationsOnVerse = 50;

		/// <summary>
		/// Reused across calls: it is cleared at the start of each GetAnnotations and returned
		/// directly, so a caller that keeps the result sees it refilled on the next call.
		/// </summary>
		private readonly List<ScriptureChecksAnnotation> annotationsForVerse = new List<ScriptureChecksAnnotation>();

		private readonly IAnnotationCheck[] checks;
		private readonly AnnotationChecksDataSource dataSource;
		private readonly CharacterCategorizer cc;
		private readonly CheckDataFormat checkDataFormat;

		private bool enabled;

		public ScriptureChecksAnnotationSource(ScrText scrText, params IAnnotationCheck[] checks)
		{
			this.checks = checks;
			dataSource = new AnnotationChecksDataSource(scrText);
			cc = scrText.CharacterCategorizer;
			checkDataFormat = CheckDataFormat.None;
			foreach (var check in checks)
			{
				// The data source is later filled only with the formats in this union.
				checkDataFormat |= check.NeededFormat;
			}
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				// The event is raised on every set, even when the value does not change.
				enabled = value;
				AnnotationsChanged?.Invoke(this, new AnnotationsChangedEventArgs(dataSource.ScrText));
			}
		}

		public void AssignVerses(ScrText newScrText, List<VerseRef> verses, object usfmSource)
		{
			if (!Enabled)
				return;

			foreach (var check in checks)
			{
				check.Initialize(dataSource);
			}
		}

		public IEnumerable<Annotation> GetAnnotations(ScrText newScrText, VerseRef verseRef, string usfm)
		{
			if (!Enabled)
				return Enumerable.Empty<Annotation>();

			dataSource.GetTextForUsfm(usfm, verseRef, checkDataFormat);
			annotationsForVerse.Clear();

			foreach (var check in checks)
			{
				check.RunAnnotationCheck(dataSource, this);
			}
			return annotationsForVerse;
		}

		public IEnumerable<Annotation> GetAnnotations(ScrText newScrText, VerseRef verseRef)
		{
			if (!Enabled)
				return Enumerable.Empty<Annotation>();
			// Without USFM no checks run; when enabled, this overload returns null rather than an
			// empty sequence.
			return null;
		}

		public string GetCss(double zoom)
		{
			// Red top and bottom borders over a half-transparent pink fill; the zoom is not used,
			// and the selector carries the checkError name from ScriptureChecksAnnotation.Style.
			return ".annot_checkError { border-top: 1px solid #FF0000; border-bottom: 1px solid #FF0000; background-color: rgba(255,204,204,0.5); }";
		}

		public bool MaintainSelectionsOnWordBoundaries => false;
		public bool AdjustForDuplicateSpaces => false;
		public bool AllowAtEndOfEditableText => false;

		public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;

		public void RecordError(ITextToken token, int offset, int length, Enum<CheckType> checkType)
		{
			// The cap is checked before merging, so once it is exceeded even adjacent errors are
			// dropped.
			if (annotationsForVerse.Count > maxAnnotationsOnVerse)
				return;
			var annotation = GetAnnotation((ParatextTextToken)token, offset, length, checkType);
			if (annotationsForVerse.Count > 0)
			{
				var lastAnnotation = annotationsForVerse[annotationsForVerse.Count - 1];
				var lastSelection = lastAnnotation.ScriptureSelection;
				var currentSelection = annotation.ScriptureSelection;
				// For example, a previous error at 10 with text "ab" ends at 12, so a same-type
				// error "c" at 12 is appended to give "abc", and one character is cut from the old
				// context after.
				if (lastAnnotation.CheckType == checkType && lastSelection.StartPosition + lastSelection.SelectedText.Length == currentSelection.StartPosition)
				{
					lastSelection.SelectedText += currentSelection.SelectedText;
					lastSelection.ContextAfter = lastSelection.ContextAfter.Substring(currentSelection.SelectedText.Length);
					return;
				}
			}
			annotationsForVerse.Add(annotation);
		}

		private ScriptureChecksAnnotation GetAnnotation(ParatextTextToken tok, int offset, int length, Enum<CheckType> checkType)
		{
			// errorItem keeps the text as reported; only the highlighted selection is extended.
			string errorItem = tok.Text.Substring(offset, length);
			var selected = errorItem;
			// extend the highlight for diacritics
			while (offset > 0 && (length + offset < tok.Text.Length - 1) && (selected.All(c => cc.IsDiacritic((UCodepoint)c))))
			{
				// When diacritics follow their base, the selection moves left by one and grows by
				// one to take in the base, so offset 5 length 1 becomes offset 4 length 2;
				// otherwise it grows rightward. The loop stops once the selection holds a
				// non-diacritic, or at the start or near the end of the token.
				if (cc.DiacriticsFollowBaseCharacters)
					offset--;
				length++;
				selected = tok.Text.Substring(offset, length);
			}

			// Offsets become verse-relative by adding the token's own offset within the verse.
			int startPosition = tok.VerseOffset + offset;
			string contextBefore = tok.Text.Substring(0, offset);
			string contextAfter = tok.Text.Substring(offset + length);
			var scrSel = new ScriptureSelection(tok.VerseRef, selected, startPosition, contextBefore, contextAfter);
			return new ScriptureChecksAnnotation(dataSource.ScrText, scrSel, errorItem, checkType);
		}
		
		private sealed class AnnotationChecksDataSource : ChecksDataSource
		{
			public AnnotationChecksDataSource(ScrText scrText) : base(scrText)
			{
			}

			/// <summary>
			/// Fields for formats not requested keep their values from the previous call; text
			/// tokens are built from USFM tokens, so either format triggers tokenizing.
			/// </summary>
			public void GetTextForUsfm(string usfm, VerseRef vref, CheckDataFormat neededFormat)
			{
				bookNum = vref.BookNum;
				if ((neededFormat & CheckDataFormat.Usfm) != 0)
					bookUsfm = usfm;
				if ((neededFormat & CheckDataFormat.UsfmTokens) != 0 || (neededFormat & CheckDataFormat.TextTokens) != 0)
					usfmTokens = UsfmToken.Tokenize(scrText, bookNum, usfm, false);
				if ((neededFormat & CheckDataFormat.TextTokens) != 0)
					textTokens = scrText.Parser.GetTextTokens(vref, usfmTokens, false, false);
			}

			public override void GetText(int book, int chapter, CheckDataFormat neededFormat)
			{
				// This source only gets its text through GetTextForUsfm, from a single verse's
				// USFM.
				throw new NotImplementedException("GetText is not implemented for the AnnotationChecksDataSource. Call GetTextForUsfm instead.");
			}
		}
	}
}
