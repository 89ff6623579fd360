/*
 * Supplies translation-status annotations for a derived translation's editor pane and keeps a
 * running count of verses that are not finished. The editor calls GetAnnotations for each verse.
 * Each call looks up the verse's status through the translation manager, adds to the count, and
 * yields an icon annotation only while ShowIcons is on. Status updates from the manager, edits to
 * the base project text and toggling ShowIcons all raise AnnotationsChanged for the derived text.
 * Dispose detaches both listeners that the constructor attaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Base;
using Paratext.Base.DerivedTranslation;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.DerivedTranslation;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;
using TranslationStatus = Paratext.Data.DerivedTranslation.TranslationStatus;

namespace Paratext.DerivedTranslation
{
	public sealed class DerivedTranslationStatusAnnotationSource : AnnotationSource
	{
		public event Action<int> UnfinishedCountChanged;
		/// <summary>
		/// Starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged = delegate { };

		private readonly DerivedTranslationManager translationManager;
		private readonly UsfmPane usfmPane;
		private int unfinishedCount;
		private bool showIcons;

		public DerivedTranslationStatusAnnotationSource(DerivedTranslationManager translationManager, UsfmPane usfmPane)
		{
			this.translationManager = translationManager;
			this.usfmPane = usfmPane;

			translationManager.StatusUpdated += StatusUpdated;
			WriteLockManager.Default.AddChangeListener(BaseScrTextChanged, true,
				WriteScope.ProjectText(translationManager.BaseScrText));
		}

		public void Dispose()
		{
			showIcons = false;
			translationManager.StatusUpdated -= StatusUpdated;
			WriteLockManager.Default.RemoveChangeListener(BaseScrTextChanged);
		}

		public bool ShowIcons
		{
			get { return showIcons; } 
			set
			{
				showIcons = value;
				AnnotationsChanged(this, new AnnotationsChangedEventArgs(translationManager.DerivedScrText));
			}
		}

		public void AssignVerses(ScrText scrText, List<VerseRef> verses, object usfmSource)
		{
		}

		public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef, string usfm)
		{
			if (!translationManager.DerivedScrText.Settings.TranslationInfo.BaseTranslationExists)
				yield break;

			// The count restarts when the pane's base reference is reached, so it covers the
			// verses requested from there on. Because this method is an iterator, nothing is
			// counted until the caller enumerates the result.
			if (verseRef.Equals(usfmPane.BaseReference))
				this.UnfinishedCount = 0;
			TranslationStatus status = translationManager.GetStatus(verseRef, usfm);
			// Verses whose ranges differ get neither a count nor an icon. Any other status that is
			// not finished is counted even when icons are hidden.
			if (status != TranslationStatus.VerseRangesDiffer)
			{
				if (status != TranslationStatus.Finished)
					this.UnfinishedCount++;

				if (ShowIcons)
				{
					yield return new TranslationStatusAnnotation(translationManager.DerivedScrText,
						translationManager, verseRef, status, usfm);
				}
			}
		}

		public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef)
		{
			return ShowIcons ? null : Enumerable.Empty<Annotation>();
		}

		public string GetCss(double zoom)
		{
			using (var font =
				new System.Drawing.Font(translationManager.DerivedScrText.Language.FontName, translationManager.DerivedScrText.Language.FontSize))
			{
				// The pixel height is capped at 30, scaled by zoom and then truncated. A height of
				// 20 at zoom 1.5 gives 30px, and a height of 40 at zoom 1 also gives 30px.
				var fontSize = font.Height;

				return @"
.annot_derivedTrans {
    margin-right:0.4em;
    vertical-align: text-top;
}
.annot_derivedTrans img {
    width:" + ((int)(Math.Min(fontSize, 30) * zoom)) +  @"px;
    height:" + ((int)(Math.Min(fontSize, 30) * zoom)) + @"px;
    vertical-align: middle; /* text-top; */
}";
			}
		}

		public bool MaintainSelectionsOnWordBoundaries
		{
			get { return false; }
		}

		public bool AdjustForDuplicateSpaces
		{
			get { return false; }
		}

		public bool AllowAtEndOfEditableText
		{
			get { return false; }
		}

		/// <summary>
		/// Edits to the base project affect the comparison, so the derived text's annotations are
		/// announced as changed.
		/// </summary>
		private void BaseScrTextChanged(WriteLock writeLock, WriteScope scope)
		{
			StatusUpdated(translationManager.DerivedScrText);
		}

		private void StatusUpdated(ScrText scrText)
		{
			AnnotationsChanged(this, new AnnotationsChangedEventArgs(scrText));
		}

		public int UnfinishedCount
		{
			get { return unfinishedCount; }
			private set
			{
				unfinishedCount = value;
				if (UnfinishedCountChanged != null)
					UnfinishedCountChanged(unfinishedCount);
			}
		}
	}
}
