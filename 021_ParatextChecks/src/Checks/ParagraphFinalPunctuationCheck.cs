/*
 * Finds paragraphs whose last visible text lacks sentence-final punctuation and reports them as
 * inventory entries keyed by paragraph marker. It can do the same for footnotes, cross references
 * and figures. Initialize turns the check's parameters into marker sets, a marker-sequence map and
 * a list of trailing characters to trim; the processors read these through their check reference,
 * so Initialize must run first. GetReferencesInternal walks the book's USFM tokens with a
 * UsfmParser and sends each token to one of three ParagraphFinalPunctuationProcessor instances
 * (paragraph, note, figure), all adding to one shared results list. Each processor holds one
 * pending text token and tests it only when a sentence-ending marker, chapter, note end, figure
 * end or end of input is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using NetLoc;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using PtxUtils;
using UnicodeHelper;
using static System.String;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// An inventory check: entries are a paragraph marker, or in advanced mode marker_punctuation,
	/// and Run reports each entry that IsValid rejects.
	/// </summary>
	public class ParagraphFinalPunctuationCheck : ScriptureInventoryBase
	{
		#region Configuration parameter names / values

		public const string sentenceFinalPunctuationParameter = "SentenceFinalPunctuation";
		public const string markersCheckedForFinalPunctuationParameter = "MarkersCheckedForFinalPunctuation";
		public const string markersAlwaysStartingNewSentenceParameter = "MarkersStartingNewSentencesForFinalPunctuation";
		public const string markersSkippedForFinalPunctuationParameter = "MarkersSkippedForFinalPunctuation";
		public const string checkFinalPunctuationInFootnotesParameter = "CheckFinalPunctuationInFootnotes";
		public const string checkFinalPunctuationInCrossRefsParameter = "CheckFinalPunctuationInCrossRefs";
		public const string checkFinalPunctuationInFiguresParameter = "CheckFinalPunctuationInFigures";
		public const string ignoreWhenFollowedByFinalPunctuationParameter = "IgnoreWhenFollowedByFinalPunctuationParameter";
		public const string validParagraphFinalPunctuationItems = "ValidParagraphFinalPunctuationItems";
		public const string invalidParagraphFinalPunctuationItems = "InvalidParagraphFinalPunctuationItems";

		private const string defaultSentenceEndingMarkers = "ip p b is is1 is2"; // Purposely excluding imt and imt1 / imt2, since those are unlikely to be followed by paragraphs with sentence final punctuation, and if so, the next paragraph as well as the title is probably a good thing to check.
		/// <summary>
		/// Space-separated list; ValidFinalPunctuation drops the spaces, so each remaining
		/// character counts as one allowed final character.
		/// </summary>
		private const string defaultSentenceFinalPunctuation = ". ! ?";
		private const string defaultMarkersSkipped = "qs";

		#endregion

		/// <summary>
		/// Characters stripped from the end of text before its last character is tested: the three
		/// quote settings' characters plus closing paired punctuation that is not itself valid
		/// final punctuation.
		/// </summary>
		internal List<char> charsToTrim;
		internal HashSet<string> markersToBeChecked;
		/// <summary>
		/// Maps the first marker of each "a/b" pair to every second marker paired with it, e.g.
		/// "q1/q2 q1/q3" gives q1 → [q2, q3].
		/// </summary>
		internal Dictionary<string, List<string>> markerCombos;
		/// <summary>
		/// Meeting any of these markers makes the paragraph processor test its pending token before
		/// the new marker takes effect.
		/// </summary>
		internal HashSet<string> markersAlwaysEndingSentences;
		internal HashSet<string> markersToBeSkipped;
		private bool processFootnotes;
		private bool processCrossRefs;
		private bool processFigures;

		/// <summary>
		/// Used only to leave markers out of the default lists built from the stylesheet; markers
		/// the user lists explicitly are not filtered by it.
		/// </summary>
		private static readonly HashSet<string> ignoreMissingFinalPunctuationTags = new HashSet<string>(new[] {
			// Thes tyles are paragraph styles, but the end of the chapter itself also signify the end of the paragraph, so it is appropriate to skip these styles.
			"h", "h1", "h2", "h3", "toc1", "toc2", "toc3", "toca1", "toca2", "toca3",

			// This style indicates introductory speech, which will not have sentence final punctuation.
			"ib",

			// These styles are for intro headings, which should not have sentence final punctuation.
			"is", "is1", "is2", "imt", "imt1", "imt2", "imt3", "imt4", "imte", "imte1", "imte2", "io", "iot", "io1",
			"io2", "io3", "io4", "ior", "ie", "k1", "k2",

			// These styles are captions and credits, which aren't sentences.
			"ca", "cl", "cp", "pi2", "pi3", "qa",

			// These should be handled by the "Bold text ending with sentence final punctuation" check
			// instead, and are Glyssen directives.
			"b", "li", "tr1", "tr2", "ps", "psi", "pub",

			// These are structural markers that will never end with sentence final
			// punctuation.
			"toc", "pref", "intro", "conc", "glo", "idx", "maps", "cov", "spine" });

		/// <summary>
		/// Only notes whose marker is in the enabled start lists are processed;
		/// GetReferencesInternal discards every other note's tokens.
		/// </summary>
		private static readonly string[] footnoteStartMarkers = { "f", "fe", "ef", "efe" };
		private static readonly string[] crossRefStartMarkers = { "x", "ex" };

		/// <summary>
		/// Builds a new option list on each get; the two marker defaults are computed from the
		/// project stylesheet through checksDataSource.
		/// </summary>
		public override List<CMSOption> InventoryOptions
		{
			get
			{
				var standardOptions = new List<CMSOption>();

				CMSOption option = new CMSOption(
					sentenceFinalPunctuationParameter,
					Localizer.Str("ParagraphFinalPunctuationCheck_1", "Sentence Final Punctuation"),
					Localizer.Str("ParagraphFinalPunctuationCheck_2", "List of punctuation that may be used at the end of a sentence, excluding quotation marks."),
					defaultSentenceFinalPunctuation);
				option.AllowAutoCorrect = true;
				standardOptions.Add(option);

				option = new CMSOption(
					markersCheckedForFinalPunctuationParameter,
					Localizer.Str("ParagraphFinalPunctuationCheck_3", "Markers Checked for Final Punctuation"),
					Localizer.Str("ParagraphFinalPunctuationCheck_4", "List of markers that should be checked for final punctuation."),
					DefaultMarkersToCheck(checksDataSource));
				standardOptions.Add(option);

				option = new CMSOption(
					ignoreWhenFollowedByFinalPunctuationParameter,
					Localizer.Str("ParagraphFinalPunctuationCheck_5", "Marker Sequences to Ignore"),
					Localizer.Str("ParagraphFinalPunctuationCheck_6", "When these paragraph markers occur in sequence, only the last marker in the sequence is checked for final punctuation.\r\n" +
						"\r\n" +
						"Example marker sequences:\r\n" +
						"q1/q2 q2/q3 li1/li2 li2/li3\r\n" +
						"\r\n" +
						"Explanation:\r\n" +
						"q1/q2 would never check final punctuation in any q1 in your project where it is followed by q2\r\n" +
						"\r\n" +
						"q1/q2 q2/q3 would never check final punctuation in any:\r\n" +
						"  * q1 followed by q2,\r\n" +
						"  * q2 followed by q3, or\r\n" +
						"  * q1 followed by q2, followed by q3."),
					"p/li1 p/li p/q1 p/q m/q1 m/q m/li1 m/li po/po pmo/pmo pc/pc q/q q1/q1 q1/q2 q2/q1 q2/q2 q2/q3 q3/q3 q3/q4 q4/q4 iq/iq iq1/iq1 iq1/iq2 iq2/iq1 iq2/iq2 iq2/iq3 iq3/iq3 qm/qm qm1/qm1 qm1/qm2 qm2/qm1 qm2/qm2 qm2/qm3 qm3/qm3 qc/qc li/li lh/li1 li1/li1 li1/li2 li2/li2 li2/li3 li3/li3 li3/li4 li4/li4 ili/ili ili1/ili1 ili1/ili2 ili2/ili2 lim/lim lim1/lim1 lim1/lim2 lim2/lim2 lim2/lim3 lim3/lim3 lim3/lim4 lim4/lim4");
				standardOptions.Add(option);

				option = new CMSOption(
					markersAlwaysStartingNewSentenceParameter,
					Localizer.Str("ParagraphFinalPunctuationCheck_7", "Markers that Start New Sentence"),
					Localizer.Str("ParagraphFinalPunctuationCheck_8", "List of markers that always start a new sentence so paragraphs before these should have sentence final punctuation."),
					DefaultSentenceEndingMarkers(checksDataSource));
				standardOptions.Add(option);

				option = new CMSOption(
					markersSkippedForFinalPunctuationParameter,
					Localizer.Str("ParagraphFinalPunctuationCheck_9", "Markers Skipped During Processing"),
					Localizer.Str("ParagraphFinalPunctuationCheck_10", "List of character style markers that will be skipped during processing. This is for markers like \\qs that can occur after the end of the sentence."),
					defaultMarkersSkipped);
				standardOptions.Add(option);

				option = new CMSOption(
					checkFinalPunctuationInFootnotesParameter,
					Localizer.Str("ParagraphFinalPunctuationCheck_11", "Check Final Punctuation in Footnotes"),
					Localizer.Str("ParagraphFinalPunctuationCheck_12", "'Yes' means that the final punctuation of footnotes should be checked."),
					"No");
				standardOptions.Add(option);

				option = new CMSOption(
					checkFinalPunctuationInCrossRefsParameter,
					Localizer.Str("ParagraphFinalPunctuationCheck_13", "Check Final Punctuation in Cross References"),
					Localizer.Str("ParagraphFinalPunctuationCheck_14", "'Yes' means that the final punctuation of cross references should be checked."),
					"No");
				standardOptions.Add(option);

				option = new CMSOption(
					checkFinalPunctuationInFiguresParameter,
					Localizer.Str("ParagraphFinalPunctuationCheck_15", "Check Final Punctuation in Figures"),
					Localizer.Str("ParagraphFinalPunctuationCheck_16", "'Yes' means that the final punctuation of figures should be checked."),
					"No");
				standardOptions.Add(option);

				return standardOptions;
			}
		}

		protected override string ValidItemsParameterName => validParagraphFinalPunctuationItems;
		protected override string InvalidItemsParameterName => invalidParagraphFinalPunctuationItems;
		public override IEnumerable<string> AlwaysValidItems => Enumerable.Empty<string>();

		public override string InventoryColumnHeader
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => Localizer.Str("ParagraphFinalPunctuationCheck_17", "Marker");
		}

		public override string CheckName => "Markers Missing Final Sentence Punctuation";

		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			var results = new List<TextTokenSubstring>();

			// The stylesheet is taken for the current book, while the default marker lists use
			// book 1's stylesheet.
			var sheet = checksDataSource.ScrText.ScrStylesheet(checksDataSource.BookNum);
			var vr = new SIL.Scripture.VerseRef(checksDataSource.BookNum, 1, 0, checksDataSource.ScrText.Settings.Versification);
			var parser = new UsfmParser(checksDataSource.ScrText, sheet, checksDataSource.UsfmTokens, vr, null);

			// Only the paragraph processor passes true, which makes it test endings solely for
			// markers in markersToBeChecked; the note and figure processors test any tag they
			// hold.
			var pfpProc = new ParagraphFinalPunctuationProcessor(this, checksDataSource, true, results);
			var notefpProc = new ParagraphFinalPunctuationProcessor(this, checksDataSource, false, results);
			var figfpProc = new ParagraphFinalPunctuationProcessor(this, checksDataSource, false, results);

			var noteStartMarkers = new List<string>();
			if (processFootnotes)
				noteStartMarkers.AddRange(footnoteStartMarkers);
			if (processCrossRefs)
				noteStartMarkers.AddRange(crossRefStartMarkers);
			var inNote = false;

			// Both flags are decided once from the whole token list; when neither is set, every
			// token is processed.
			var studyBibleOnly = checksDataSource.SbaContentOnly || (checksDataSource.MarkStudyBibleContent && tokens.All(t => t.IsStudyBibleContent || t.TextType == TextType.StudyBible || t.TextType == TextType.NoteContent));
			var noStudyBible = checksDataSource.MarkStudyBibleContent && tokens.All(t => !t.IsStudyBibleContent);
			var resetLastProcessors = false;
			while (parser.ProcessToken())
			{
				// Tokens outside the wanted content are skipped, but the first such token after
				// processed ones flushes the pending paragraph and note. resetLastProcessors makes
				// that flush happen once per switch, so a paragraph's last text is never tested
				// against a marker from the other content.
				if ((studyBibleOnly && !parser.State.InStudyBibleContent) || (noStudyBible && parser.State.InStudyBibleContent))
				{
					if (resetLastProcessors)
					{
						if (inNote)
						{
							notefpProc.FinalProcessing();
							inNote = false;
						}
						pfpProc.FinalProcessing(); //Also process the final paragraph in the previous "book"
						resetLastProcessors = false;
					}
					continue;
				}

				resetLastProcessors = true;
				// Figure tokens never reach the paragraph processor: the \fig token stores the
				// figure tag, and the ending token (marker null) supplies the text that is tested.
				if (parser.State.IsFigure)
				{
					if (processFigures)
					{
						if (parser.Token.Marker == "fig")
						{
							figfpProc.StartFigure(parser);
						}
						else if (parser.Token.Marker == null)
						{
							// Token is ending token (of \fig or of something else)
							figfpProc.EndFigure(parser);
						}
					}
					continue;
				}

				// for footnotes, we won't focus on sentence type, we want to know if the footnote ends with punctuation
				if (parser.State.NoteTag != null)
				{
					// The first token of a note stores the note tag as the tag to test, through
					// SetTokenValues; later tokens of the same note go through ProcessToken.
					if (noteStartMarkers.Contains(parser.State.NoteTag.Marker))
					{
						if (!inNote)
						{
							inNote = true;
							notefpProc.SetTokenValues(parser, parser.State.NoteTag);
						}
						else
							notefpProc.ProcessToken(parser);
					}
					continue;
				}
				// The first non-note token after a note closes it, so the note's last text is
				// tested before paragraph processing resumes.
				if (inNote)
				{
					notefpProc.FinalProcessing();
					inNote = false;
				}
				pfpProc.ProcessToken(parser);
			}
			// End of input counts as the end of any open note and of the last paragraph.
			if (inNote)
				notefpProc.FinalProcessing();
			pfpProc.FinalProcessing();

			return results;
		}

		public override PtxUtils.Enum<CheckType> Type => CheckType.ParagraphFinalPunctuation;

		public override CheckDataFormat NeededFormat => CheckDataFormat.TextTokens;

		// Run as part of the punctuation check, which has the check mark.
		public override string CheckMarkSettingsKey => "";

		public override string LocalizedSetupCommand =>
			Localizer.Str("ParagraphFinalPunctuationCheck_19", "'Tools > Checking inventories > Markers missing final sentence punctuation'");

		/// <summary>
		/// Fills every field the processors read, then calls base.Initialize last so the base sees
		/// the finished configuration.
		/// </summary>
		public override void Initialize(ChecksDataSource source)
		{
			var quoteCharsToTrim = new[] {
				source.ScrText.Settings.Quotes.ToString(),
				source.ScrText.Settings.InnerQuotes.ToString(),
				source.ScrText.Settings.InnerInnerQuotes.ToString()
			}.SelectMany(qu => qu).Where(c => c != '|');  // Remove the pipe as it is no longer used in quote parameter.

			List<char> wordFinalPunc = ValidFinalPunctuation(source);

			/* Add "close" quote chars to a new list */
			charsToTrim = quoteCharsToTrim.Distinct().ToList();

			MatchedPairsCheck.MatchedPairCategorizer mpc = new MatchedPairsCheck.MatchedPairCategorizer(source);

			// E.g. if ")" closes a pair and is not listed as final punctuation, "word.)" is
			// trimmed to "word." and passes.
			charsToTrim.AddRange(from closingPunct in mpc.ClosingPuncts where !wordFinalPunc.Contains(closingPunct) select closingPunct);

			if (source.ShowSentenceFinalAdvanced) //Clicking Advanced button adds in default advanced sentence punctuations
			{
				// Seeding happens only when the valid-items list is empty, so entries already set
				// by the user are kept.
				if (source.GetParameterValue(validParagraphFinalPunctuationItems) == Empty)
				{
					source.SetParameterValue(validParagraphFinalPunctuationItems, DefaultAdvancedValidItems(source));
				}
			}

			string markersCheckParameterValue = source.GetParameterValue(markersCheckedForFinalPunctuationParameter);
			if (IsNullOrEmpty(markersCheckParameterValue))
				markersCheckParameterValue = DefaultMarkersToCheck(source);

			markersToBeChecked = new HashSet<string>(markersCheckParameterValue.Split(' '));

			// This parameter has no empty-value fallback; tokens without exactly one slash are
			// ignored, e.g. "q1/q2 q2/q3 x" gives q1 → [q2] and q2 → [q3].
			markersCheckParameterValue = source.GetParameterValue(ignoreWhenFollowedByFinalPunctuationParameter);
			markerCombos = new Dictionary<string, List<string>>();
			foreach (string[] markers in markersCheckParameterValue.Split(' ').Select(m => m.Split('/')).Where(c => c.Length == 2))
			{
				List<string> combos;
				if (!markerCombos.TryGetValue(markers[0], out combos))
					markerCombos[markers[0]] = combos = new List<string>();
				combos.Add(markers[1]);
			}

			string markersAlwaysParameterValue = source.GetParameterValue(markersAlwaysStartingNewSentenceParameter);
			if (IsNullOrEmpty(markersAlwaysParameterValue))
				markersAlwaysParameterValue = DefaultSentenceEndingMarkers(source);
			markersAlwaysEndingSentences = new HashSet<string>(markersAlwaysParameterValue.Split(' '));

			markersAlwaysParameterValue = source.GetParameterValue(markersSkippedForFinalPunctuationParameter);
			if (IsNullOrEmpty(markersAlwaysParameterValue))
				markersAlwaysParameterValue = defaultMarkersSkipped;
			markersToBeSkipped = new HashSet<string>(markersAlwaysParameterValue.Split(' '));

			processFootnotes = source.GetParameterValue(checkFinalPunctuationInFootnotesParameter).StartsWith("Y");
			processCrossRefs = source.GetParameterValue(checkFinalPunctuationInCrossRefsParameter).StartsWith("Y");
			processFigures = source.GetParameterValue(checkFinalPunctuationInFiguresParameter).StartsWith("Y");

			base.Initialize(source);
		}

		/// <summary>
		/// Each entry's reported position is the token's verse offset plus the entry's own offset.
		/// </summary>
		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			var excep = Localizer.Str("ParagraphFinalPunctuationCheck_18", "Punctuation missing at end of paragraph");
			foreach (var item in GetReferences(source.TextTokens, ""))
			{
				if (!IsValid(item))
				{
					var ptTok = (ParatextTextToken)item.Token;
					recordError.RecordError(ptTok.VerseRef, "", ptTok.VerseOffset + item.Offset, "#" + excep, Type, MessageId.FinalPuncPara_ParaEndPuncMissing, VerseListItemType.Main);
				}
			}
		}

		/// <summary>
		/// Shared by Initialize, DefaultAdvancedValidItems and each processor; an empty or missing
		/// setting falls back to ". ! ?", giving ['.', '!', '?'].
		/// </summary>
		public static List<char> ValidFinalPunctuation(ChecksDataSource source)
		{
			string sentenceFinalPunctuation = source.GetParameterValue(sentenceFinalPunctuationParameter);
			if (string.IsNullOrEmpty(sentenceFinalPunctuation))
				sentenceFinalPunctuation = defaultSentenceFinalPunctuation;
			return sentenceFinalPunctuation.Where(c => c != ' ').ToList();
		}

		/// <summary>
		/// Joins matching markers with single spaces; the stylesheet of book 1 is used whatever
		/// book is checked.
		/// </summary>
		private static string DefaultMarkersToCheck(ChecksDataSource source)
		{
			const ScrTextProperties requiredProperties = ScrTextProperties.paragraph | ScrTextProperties.publishable;
			StringBuilder sb = new StringBuilder();
			foreach (ScrTag tag in source.ScrText.ScrStylesheet(1).Tags)
			{
				// Requiring both flags selects only publishable paragraph tags, and tags listed as never ending with sentence punctuation are
				// excluded.
				if (tag.StyleType == ScrStyleType.Paragraph && (tag.TextType == ScrTextType.VerseText || tag.TextType == ScrTextType.Other) &&
					(tag.TextProperties & requiredProperties) == requiredProperties && !Enumerable.Contains(ignoreMissingFinalPunctuationTags, tag.Marker))
				{
					if (sb.Length != 0)
						sb.Append(" ");
					sb.Append(tag.Marker);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds every marker_punctuation pair, e.g. markers "p m" and punctuation ". !" give "p_.
		/// p_! m_. m_!", the same form CheckPrevToken gives InventoryText in advanced mode. Note
		/// and figure markers are added only when their options start with "Y".
		/// </summary>
		private static string DefaultAdvancedValidItems(ChecksDataSource source)
		{
			StringBuilder bldr = new StringBuilder();
			var finalPuncts = ValidFinalPunctuation(source);
			foreach (var marker in DefaultMarkersToCheck(source).Split(' '))
				AddItemForMarker(bldr, finalPuncts, marker);
			if (source.GetParameterValue(checkFinalPunctuationInFootnotesParameter).StartsWith("Y"))
			{
				foreach (var marker in footnoteStartMarkers)
					AddItemForMarker(bldr, finalPuncts, marker);
			}
			if (source.GetParameterValue(checkFinalPunctuationInCrossRefsParameter).StartsWith("Y"))
			{
				foreach (var marker in crossRefStartMarkers)
					AddItemForMarker(bldr, finalPuncts, marker);
			}
			if (source.GetParameterValue(checkFinalPunctuationInFiguresParameter).StartsWith("Y"))
				AddItemForMarker(bldr, finalPuncts, "fig");

			return bldr.ToString();
		}

		private static void AddItemForMarker(StringBuilder bldr, List<char> finalPuncts, string marker)
		{
			foreach (var finalPunct in finalPuncts)
			{
				if (bldr.Length != 0)
					bldr.Append(" ");
				bldr.Append(marker + "_" + finalPunct);
			}
		}

		/// <summary>
		/// Always starts from the constant list and appends section-type paragraph markers, so a
		/// leading separator is always needed.
		/// </summary>
		private static string DefaultSentenceEndingMarkers(ChecksDataSource source)
		{
			const ScrTextProperties requiredProperties = ScrTextProperties.paragraph | ScrTextProperties.publishable;
			StringBuilder sb = new StringBuilder(defaultSentenceEndingMarkers);

			foreach (ScrTag tag in source.ScrText.ScrStylesheet(1).Tags)
			{
				if (tag.StyleType == ScrStyleType.Paragraph && tag.TextType == ScrTextType.Section &&
					(tag.TextProperties & requiredProperties) == requiredProperties && !Enumerable.Contains(ignoreMissingFinalPunctuationTags, tag.Marker))
				{
					sb.Append(" ");
					sb.Append(tag.Marker);
				}
			}
			return sb.ToString();
		}
	}

	#region ParagraphFinalPunctuationProcessor

	/// <summary>
	/// Holds at most one pending text token with its verse position and the tag whose ending it
	/// represents; CheckPrevToken tests it and clears it.
	/// </summary>
	internal class ParagraphFinalPunctuationProcessor
	{
		private readonly ParagraphFinalPunctuationCheck check;
		private readonly ChecksDataSource checksDataSource;
		private readonly List<TextTokenSubstring> results;
		private readonly bool processingParagraphs;
		private readonly ScrStylesheet styleSheet;
		private readonly CharacterCategorizer charCat;
		private readonly List<char> wordFinalPunc;

		/// <summary>
		/// Null means nothing is pending; a non-publishable token also clears it.
		/// </summary>
		private UsfmToken prevToken;
		private SIL.Scripture.VerseRef prevVerse;
		private int prevVerseOffset;
		private ScrTag prevTag;
		/// <summary>
		/// The paragraph, or the note or figure tag, whose ending is tested; inventory entries are
		/// keyed by its marker.
		/// </summary>
		private ScrTag prevParaTag;

		internal ParagraphFinalPunctuationProcessor(ParagraphFinalPunctuationCheck check, ChecksDataSource checksDataSource, bool processingParagraphs, List<TextTokenSubstring> results)
		{
			this.check = check;
			this.checksDataSource = checksDataSource;
			this.results = results;
			this.processingParagraphs = processingParagraphs;
			this.styleSheet = checksDataSource.ScrText.ScrStylesheet(checksDataSource.BookNum);
			this.charCat = checksDataSource.ScrText.CharacterCategorizer;
			this.prevVerse = new SIL.Scripture.VerseRef(checksDataSource.BookNum, 1, 0, checksDataSource.ScrText.Settings.Versification);
			this.wordFinalPunc = ParagraphFinalPunctuationCheck.ValidFinalPunctuation(checksDataSource);
		}

		internal void ProcessToken(UsfmParser parser)
		{
			// Skipping the whole token keeps text such as a \qs marker's text, which may follow
			// the sentence end, from becoming the pending token.
			if (parser.State.CharTag != null && check.markersToBeSkipped.Contains(parser.State.CharTag.Marker))
				return;    // Pretend this character marker isn't here

			var tag = parser.Token.Marker != null ? styleSheet.GetTag(parser.Token.Marker) : null;
			// Triggers are a marker in the always-ending set, \d after a checked paragraph, or \c
			// unless the next raw token is \nb, which continues the paragraph across the chapter.
			// Nothing is tested when no token is pending.
			if (tag != null && prevToken != null &&
				(check.markersAlwaysEndingSentences.Contains(tag.Marker) ||
				(tag.Marker == "d" && check.markersToBeChecked.Contains(prevParaTag.Marker)) ||
				(tag.Marker == "c" && GetTokenMarker(parser.Index + 1) != "nb")))
			{   // Before starting a new sentence, process the previous token and see if it's lacking final puncutation.
				CheckPrevToken(tag);
			}

			if (tag != null)
			{
				prevTag = tag;
				if (tag.StyleType == ScrStyleType.Paragraph)
					prevParaTag = tag;
			}

			// Only text tokens in checked paragraphs or in notes become pending; text of only
			// whitespace and trimmable quotes is ignored, so "word." followed by a token holding
			// just a closing quote keeps "word." pending.
			if (tag == null && (IsParaToCheck(parser.State.ParaTag) || parser.State.NoteTag != null))
			{
				if (parser.Token.Text != null && !IsNullOrEmpty(TrimEndQuotesAndWhitespace(parser.Token.Text)))
				{   // If this token contains anything other than whitespace or end quotes/quation marks,
					// remember it so that we can check later if it has any (permitted) sentence final puntuation on it
					SetTokenValues(parser, prevTag);
				}
			}
		}

		/// <summary>
		/// Peeks at the raw token list; past the end it returns null, so a final \c is treated as
		/// not followed by \nb.
		/// </summary>
		private string GetTokenMarker(int index)
		{
			if (index >= checksDataSource.UsfmTokens.Count)
				return null;
			return checksDataSource.UsfmTokens[index].Marker;
		}

		/// <summary>
		/// The verse reference is cloned so later parser movement does not change the stored
		/// position. prevParaTag changes only when tag is the current note tag or a figure is open,
		/// which is how notes and figures become the tested unit.
		/// </summary>
		internal void SetTokenValues(UsfmParser parser, ScrTag tag)
		{
			prevToken = parser.State.IsPublishable ? parser.Token : null;
			prevVerse = parser.State.VerseRef.Clone();
			prevVerseOffset = parser.State.VerseOffset;
			if (parser.State.NoteTag == tag || parser.State.IsFigure)
				prevParaTag = tag;
		}

		/// <summary>
		/// Tests without a current tag, so marker-sequence pairs never suppress this final test.
		/// </summary>
		internal void FinalProcessing()
		{
			if (prevToken != null)
				CheckPrevToken();
		}

		internal void StartFigure(UsfmParser parser)
		{
			ScrTag tag = styleSheet.GetTag(parser.Token.Marker);
			SetTokenValues(parser, tag);
		}

		/// <summary>
		/// The ending token's text replaces the pending token and is tested at once against the tag
		/// stored by StartFigure.
		/// </summary>
		internal void EndFigure(UsfmParser parser)
		{
			if (parser.Token.Text != null)
			{
				prevToken = parser.Token;
				CheckPrevToken();
			}
		}

		/// <summary>
		/// currentTag is the marker that triggered the test; null means end of input, note or
		/// figure.
		/// </summary>
		private void CheckPrevToken(ScrTag currentTag = null)
		{
			if (prevParaTag == null || (processingParagraphs && !check.markersToBeChecked.Contains(prevParaTag.Marker)))
				return;

			List<string> combos;
			// E.g. pending text in q1 with the pair "q1/q2" and currentTag q2 returns without
			// clearing prevToken, so the test moves to the end of the sequence.
			if (currentTag != null && check.markerCombos.TryGetValue(prevParaTag.Marker, out combos) &&
				combos.Contains(currentTag.Marker))
				return;

			var trimmedWord = (prevToken.Text != null) ? TrimEndQuotesAndWhitespace(prevToken.Text) : "";
			var lastChar = trimmedWord.LastOrDefault();

			// Text that trims to nothing gives '\0' and records nothing. In advanced mode every
			// ending is recorded, even valid ones, and the valid and invalid item lists decide.
			// E.g. "amen.”" with ” trimmable becomes "amen.", which passes in normal mode and is
			// recorded as "p_." in advanced mode.
			if (lastChar != default(char) && (!wordFinalPunc.Contains(lastChar) || checksDataSource.ShowSentenceFinalAdvanced))
			{
				var token = new ParatextTextToken(prevToken.Text, prevVerse, prevVerseOffset);
				var ttSubstring = new TextTokenSubstring(token, trimmedWord.Length, 0);

				// include problem punctuation as part of the inventory entry, unless standard punctuation
				ttSubstring.InventoryText = prevParaTag.Marker;
				// Only punctuation is appended, so a paragraph ending in a letter is recorded as
				// just its marker, e.g. "p".
				if (checksDataSource.ShowSentenceFinalAdvanced && charCat.IsPunctuation(lastChar))
					ttSubstring.InventoryText += "_" + lastChar;

				results.Add(ttSubstring);
			}

			// Clearing prevents the same token being tested twice, e.g. by a trigger and then by
			// FinalProcessing.
			prevToken = null;
		}

		private bool IsParaToCheck(ScrTag paraTag)
		{
			return paraTag != null && paraTag.StyleType == ScrStyleType.Paragraph && check.markersToBeChecked.Contains(paraTag.Marker);
		}

		/// <summary>
		/// Scans backward past whitespace and charsToTrim; text made only of those returns an empty
		/// string.
		/// </summary>
		private string TrimEndQuotesAndWhitespace(string text)
		{
			var index = text.Length - 1;
			while (index >= 0 && (char.IsWhiteSpace(text[index]) || check.charsToTrim.Contains(text[index])))
				index--;
			return text.Substring(0, index + 1);
		}
	}
	#endregion
}
