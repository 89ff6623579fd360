/*
 * Finds, for each verse, the biblical terms of the settings project that occur there and annotates
 * the text matched by each term's renderings. The Highlight flags choose whether ordinary and
 * guessed renderings are shown. A term made active through SetActiveTerm is always shown in its
 * own verse. Active terms and live instances are held in static lists, so SetActiveTerm can make
 * every view of a project refresh. Dispose removes an instance from that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Data.Linguistics;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base
{
	/// <summary>
	/// Highlights in a scripture view the renderings of the project's biblical terms found in each verse: those of
	/// terms (Highlight has Term), guessed ones (GuessedRendering), and always the rendering of the term made active
	/// for the project and verse (SetActiveTerm, e.g. by the enhanced resource window).
	/// </summary>
	public class BiblicalTermAnnotationSource : AnnotationSource, IDisposable
	{
		/// <summary>
		/// Holds every live instance; Dispose removes it again.
		/// </summary>
		private static readonly List<BiblicalTermAnnotationSource> sources = new List<BiblicalTermAnnotationSource>();
		/// <summary>
		/// Maps a project Guid to its active term and that term's verse; a null value means no term
		/// is active. The dictionary is shared by all views and locked on itself.
		/// </summary>
		private static readonly Dictionary<HexId, Tuple<Term, VerseRef>> activeTerms = new Dictionary<HexId, Tuple<Term, VerseRef>>();
		private readonly ScrText settingsScrText;
		private ProjectTermHighlight highlight;

		/// <param name="settingsScrText">the project whose terms list and renderings are shown</param>
		public BiblicalTermAnnotationSource(ScrText settingsScrText)
		{
			this.settingsScrText = settingsScrText;
			// Each access to the static lists locks the list itself.
			lock (sources)
				sources.Add(this);
		}

		public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;

		public ProjectTermHighlight Highlight
		{
			get { return highlight; }
			set
			{
				if (highlight == value)
					return;
				highlight = value;
				AnnotationsChanged?.Invoke(this, new AnnotationsChangedEventArgs(settingsScrText));
			}
		}

		/// <summary>Makes the term (null: none) the active one of the project in the verse; its views show it.</summary>
		public static void SetActiveTerm(ScrText project, Term term, VerseRef reference)
		{
			lock (activeTerms)
				activeTerms[project.Guid] = term == null ? null : Tuple.Create(term, reference);
			List<BiblicalTermAnnotationSource> projectSources;
			lock (sources)
				projectSources = sources.Where(s => s.settingsScrText == project.SettingsScrText).ToList();
			foreach (var source in projectSources)
				source.AnnotationsChanged?.Invoke(source, new AnnotationsChangedEventArgs(project));
		}

		public bool MaintainSelectionsOnWordBoundaries => false;

		public bool AdjustForDuplicateSpaces => false;

		public bool AllowAtEndOfEditableText => false;

		public void AssignVerses(ScrText scrText, List<VerseRef> verses, object usfmSource)
		{
		}

		public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef, string usfm)
		{
			Tuple<Term, VerseRef> active;
			lock (activeTerms)
				activeTerms.TryGetValue(scrText.Guid, out active);
			// The active term applies only in its own verse and is ignored in every other verse.
			if (active != null && !active.Item2.Equals(verseRef))
				active = null;
			bool showTerms = highlight.HasFlag(ProjectTermHighlight.Term);
			bool showGuesses = highlight.HasFlag(ProjectTermHighlight.GuessedRendering);
			// Returns nothing when there is no text, or when neither flag is set and no term is
			// active here.
			if (usfm == null || (!showTerms && !showGuesses && active == null))
				return Enumerable.Empty<Annotation>();

			var terms = BiblicalTerms.GetBiblicalTerms(settingsScrText.Settings.BiblicalTermsListInfo);
			var renderings = TermRenderings.GetTermRenderings(settingsScrText);
			var analyser = ParatextLexicalAnalyser.GetBTAnalyserForProject(settingsScrText);
			var annotations = new List<Annotation>();
			// Each of a term's references is converted to the verse's versification. References
			// whose conversion fails are skipped, and the rest must match book, chapter and verse.
			foreach (Term term in terms.Terms.Where(t => t.VerseRefs().Any(v => v.ChangeVersification(verseRef.Versification) && v.BBBCCCVVV == verseRef.BBBCCCVVV)))
			{
				TermRendering rendering = renderings.GetRendering(term.Id);
				bool isActive = active != null && active.Item1.Id == term.Id;
				// The active term gets bt_activeterm whatever the flags say. A guessed rendering
				// gets bt_guessed only with GuessedRendering, and any other rendering gets bt_term
				// only with Term. For example, with only Term set, a guessed rendering is skipped
				// unless its term is active.
				string style = isActive ? "bt_activeterm" : rendering.Guess ? (showGuesses ? "bt_guessed" : null) : (showTerms ? "bt_term" : null);
				// A term with no renderings defined is skipped, even when it is active.
				if (style == null || !rendering.HasRenderingsDefined)
					continue;
				foreach (StringRange range in rendering.GetMatcher().GetAllMatches(usfm, analyser, scrText, true))
				{
					// Each match's index and length cut the matched text out of usfm, and the
					// hover text is the term's lemma.
					annotations.Add(new TermAnnotation(new ScriptureSelection(verseRef, usfm.Substring(range.Index, range.Length), range.Index),
						style, term.Lemma));
				}
			}
			return annotations;
		}

		public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef)
		{
			return null;
		}

		public string GetCss(double zoom)
		{
			// The class names are "annot_" followed by the styles chosen in GetAnnotations.
			return ".annot_bt_term { border-bottom: 1px solid #4a90d9; }\n" +
				".annot_bt_guessed { border-bottom: 1px dashed #d9a04a; }\n" +
				".annot_bt_activeterm { background-color: #ffe08a; }\n";
		}

		public void Dispose()
		{
			// An instance that is not disposed stays in the static list and keeps receiving
			// SetActiveTerm notices.
			lock (sources)
				sources.Remove(this);
		}

		private sealed class TermAnnotation : Annotation
		{
			public TermAnnotation(ScriptureSelection selection, string style, string hoverText)
			{
				ScriptureSelection = selection;
				Style = style;
				HoverText = hoverText;
			}

			public ScriptureSelection ScriptureSelection { get; }

			public ScriptureSelection RecalculatedScriptureSelection { get; set; }

			public string Style { get; }

			public string Icon => null;

			public bool Click(int button, bool onIcon, object control, Coordinates point)
			{
				return false;
			}

			public string HoverText { get; }
		}
	}
}
