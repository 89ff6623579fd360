/*
 * Shows the translation status of one verse of a derived translation as an icon with hover text,
 * and lets a click on the icon change that status through the DerivedTranslationManager. The
 * status, reference and USFM are fixed when the annotation is built. The selection is computed
 * lazily on first access: for verse 0 it parses the chapter USFM to find where publishable text
 * begins, otherwise it starts at offset 0. Clicking clears a Finished status, and marks
 * Unfinished, Outdated or DifferentVerses as finished, the last only after the user confirms.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using PtxUtils;
using SIL.Scripture;
using Paratext.Data;
using Paratext.Data.DerivedTranslation;
using Paratext.Base.DerivedTranslation;
using NetLoc;
using Paratext.InternalShared.ScriptureEditor;

namespace Paratext.DerivedTranslation
{
    /// <summary>
    /// Implements an annotation that is displayed at the start of a verse to indicate the translation status of the verse.
    /// </summary>
    public sealed class TranslationStatusAnnotation: Annotation
    {
        private readonly DerivedTranslationManager translationManager;
        private readonly ScrText derivedScrText;
        private readonly VerseRef reference;
        private readonly TranslationStatus translationStatus;
        private readonly string usfm;
        private Lazy<ScriptureSelection> scriptureSelection;

        internal TranslationStatusAnnotation(ScrText derivedScrText, DerivedTranslationManager translationManager, VerseRef verseRef, TranslationStatus translationStatus, string usfm)
        {
            this.derivedScrText = derivedScrText;
            this.translationManager = translationManager;
            this.translationStatus = translationStatus;
            this.usfm = usfm;
            this.reference = verseRef.Clone();
            // Lazy defers the USFM parse until ScriptureSelection is first read. Only verse 0, the
            // chapter start before any verse, needs a computed offset; every other verse starts at
            // offset 0.
            this.scriptureSelection = new Lazy<ScriptureSelection>(() => new ScriptureSelection(this.reference, "", this.reference.VerseNum == 0 ? FindFirstPublishableTextInChapter() : 0));
        }

        public ScriptureSelection ScriptureSelection => scriptureSelection.Value;
        public ScriptureSelection RecalculatedScriptureSelection { get; set; }

        public string Style => "derivedTrans";

        public string Icon
        {
            get
            {
                switch (this.translationStatus)
                {
                    case TranslationStatus.Finished:
                        // If CreateUri returns null, the ?. yields null and concatenation still
                        // produces just "/Finished.png", so the getter does not throw on that
                        // path.
                        return UriHelper.CreateUri(Path.Combine(ParatextInfo.BaseFolder, "DerivedTranslation"))?.ToString() + "/Finished.png";
                    case TranslationStatus.Outdated:
                        return UriHelper.CreateUri(Path.Combine(ParatextInfo.BaseFolder, "DerivedTranslation"))?.ToString() + "/Outdated.png";
                    // BaseTextDifferent and Empty share the Missing icon; Unfinished and any other
                    // status fall through to default.
                    case TranslationStatus.BaseTextDifferent:
                    case TranslationStatus.Empty:
                        return UriHelper.CreateUri(Path.Combine(ParatextInfo.BaseFolder, "DerivedTranslation"))?.ToString() + "/Missing.png";
                    case TranslationStatus.DifferentVerses:
                        return UriHelper.CreateUri(Path.Combine(ParatextInfo.BaseFolder, "DerivedTranslation"))?.ToString() + "/Mismatched.png";
                    default:
                        return UriHelper.CreateUri(Path.Combine(ParatextInfo.BaseFolder, "DerivedTranslation"))?.ToString() + "/Unfinished.png";
                }
            }
        }

        /// <summary>
        /// Returns false when the click is off the icon or the user lacks edit permission for the
        /// chapter. Otherwise it returns true even for BaseTextDifferent and Empty, which change
        /// nothing.
        /// </summary>
        public bool Click(int button, bool onIcon, object control, Coordinates point)
        {
            if (!onIcon || !derivedScrText.Permissions.CanEdit(reference.BookNum, reference.ChapterNum, null, Paratext.Data.Users.PermissionSet.DraftingCheckingReadNotes))
                return false;

            switch (this.translationStatus)
            {
                case TranslationStatus.Finished:
                    this.translationManager.ClearStatus(reference);
                    break;

                case TranslationStatus.Unfinished:
                case TranslationStatus.Outdated:
                case TranslationStatus.DifferentVerses:
                    MarkAsFinished(this.translationManager, this.translationStatus, reference);
                    break;
            }

            return true;
        }

        public string HoverText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                switch (this.translationStatus)
                {
                    case TranslationStatus.Finished:
                        return Localizer.Str("TranslationStatusAnnotation_1", "Finished");

                    case TranslationStatus.Unfinished:
                        return Localizer.Str("TranslationStatusAnnotation_2", "Unfinished");

                    case TranslationStatus.Outdated:
                        return Localizer.Str("TranslationStatusAnnotation_3", "Outdated verse text");

                    case TranslationStatus.DifferentVerses:
                        return Localizer.Str("TranslationStatusAnnotation_4", "Inconsistent verse number");

                    case TranslationStatus.BaseTextDifferent:
                        return Localizer.Str("TranslationStatusAnnotation_5", "Verse not found in base text");

                    case TranslationStatus.Empty:
                        return Localizer.Str("TranslationStatusAnnotation_6", "Empty verse in base text");

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// For DifferentVerses the user must confirm with Yes; any other answer returns with the
        /// status unchanged. All other statuses are marked finished without asking.
        /// </summary>
        public static void MarkAsFinished(DerivedTranslationManager manager, TranslationStatus status, VerseRef reference)
        {
            if (status == TranslationStatus.DifferentVerses)
            {
                var result = Alert.Show(Localizer.Str("TranslationStatusAnnotation_7", "The verse numbers present in the derived text do not exactly match the verse numbers present in the base text.\n Do you want to allow this here?"),
                    Localizer.Str("TranslationStatusAnnotation_8", "Paratext"), AlertButtons.YesNo, AlertLevel.Warning, 0, false);

                if (result != AlertResult.Yes)
                    return;
            }

            manager.MarkAsFinished(reference);
        }

        /// <summary>
        /// Returns the offset within verse 0 where the first publishable text starts, or 0 if none
        /// is found before the parser passes the reference. Each publishable token saves its marker
        /// and verse offset. When a later publishable token carries text, the index is taken as the
        /// saved offset plus the marker length plus 2, for the backslash and the trailing space.
        /// For example, a "p" marker at offset 10 gives 10 + 1 + 2 = 13.
        /// </summary>
        private int FindFirstPublishableTextInChapter()
        {
            var sheet = derivedScrText.ScrStylesheet(reference.BookNum);
            var tokens = UsfmToken.Tokenize(derivedScrText, reference.BookNum, usfm, false);
            var p = new UsfmParser(derivedScrText, sheet, tokens, reference, null);

            int sceIndex = 0;
            string sceMarker = null;
            int sceTokenIndex = 0;

            // Parse the USFM until we get to the verse as if we're printing it.
            while (p.ProcessToken())
            {
                // Once the parser reaches a later verse, the chapter start has been fully scanned.
                if (p.State.VerseRef > reference)
                {
                    break;
                }

                if (p.State.IsPublishable)
                {
                    if (sceMarker != null)
                    {
                        // Only count actual text past the start of the last sce token.
                        if (!string.IsNullOrEmpty(p.Token.Text))
                        {
                            sceIndex = sceTokenIndex + sceMarker.Length + 2;
                            // Text after a \c marker is only the chapter number, so the search
                            // continues past it and stops at the first text after any other
                            // marker.
                            if (sceMarker != "c")
                                break;
                        }
                    }

                    // Every publishable token overwrites the saved marker and offset, so the index
                    // is measured from the token just before the text.
                    sceMarker = p.Token.Marker;
                    sceTokenIndex = p.State.VerseOffset;
                }
            }

            return sceIndex;
        }
    }
}
