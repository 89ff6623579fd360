/*
 * While Enabled, annotates every codepoint of a verse's USFM that AutoReplaceAdapter reports as an
 * AutoReplace character. GetCss supplies CSS that draws each such character's mark before it.
 * Turning Enabled on or off raises AnnotationsChanged, so views fetch their annotations again.
 * Each annotation's style, "autoreplace_" + code, pairs with a selector built in GetCss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.AutoReplace;
using Paratext.Data.Themes;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.AutoReplace;
using SIL.Scripture;
using UnicodeHelper;

namespace Paratext.Base.AutoReplace
{
	/// <summary>
	/// Shows white space and invisible characters (the AutoReplace characters) in a scripture view: when Enabled,
	/// each such character of a verse is annotated and drawn with its visible mark.
	/// </summary>
	public class AutoReplaceAnnotationSource : AnnotationSource
	{
		private bool enabled;

		public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				// The event is raised only on a real change, and it names no project.
				if (enabled == value)
					return;
				enabled = value;
				AnnotationsChanged?.Invoke(this, new AnnotationsChangedEventArgs(null));
			}
		}

		public bool MaintainSelectionsOnWordBoundaries => false;

		public bool AdjustForDuplicateSpaces => false;

		public bool AllowAtEndOfEditableText => false;

		public void AssignVerses(ScrText scrText, List<VerseRef> verses, object usfmSource)
		{
		}

		public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef, string usfm)
		{
			if (!enabled || usfm == null)
				yield break;
			// The index is a UTF-16 offset into usfm, and a codepoint outside the Basic
			// Multilingual Plane adds 2. This keeps each selection lined up with the string.
			int index = 0;
			foreach (UCodepoint codepoint in usfm.Codepoints())
			{
				string text = codepoint.ToString();
				if (AutoReplaceAdapter.IsAutoReplaceChar(codepoint, out AutoReplaceEntry entry))
					yield return new CharacterAnnotation(new ScriptureSelection(verseRef, text, index), entry);
				index += text.Length;
			}
		}

		public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef)
		{
			// This source builds annotations only from the USFM text given to the other overload.
			return null;
		}

		/// <summary>Each character's mark (the text of its HtmlChar) is drawn before it.</summary>
		public string GetCss(double zoom)
		{
			var css = new StringBuilder();
			foreach (AutoReplaceEntry entry in AutoReplaceAdapter.Adapter.Entries.Values)
			{
				// The mark is the text between the last ">" and the closing "</span>" of HtmlChar;
				// when there is no match, the mark is empty.
				string mark = Regex.Match(entry.HtmlChar, ">([^<]*)</span>$").Groups[1].Value;
				css.Append(".annot_autoreplace_" + entry.Code + ":before { content: \"" + mark + "\"; color: (color:text_dimmed); }\n");
			}
			// Replaces theme tokens such as (color:text_dimmed) with the current theme's values.
			return Theme.Current.ReplaceTokens(css.ToString(), true);
		}

		private sealed class CharacterAnnotation : Annotation
		{
			private readonly AutoReplaceEntry entry;

			public CharacterAnnotation(ScriptureSelection selection, AutoReplaceEntry entry)
			{
				ScriptureSelection = selection;
				this.entry = entry;
			}

			public ScriptureSelection ScriptureSelection { get; }

			public ScriptureSelection RecalculatedScriptureSelection { get; set; }

			/// <summary>
			/// Matches the ".annot_autoreplace_" + code selectors written by GetCss.
			/// </summary>
			public string Style => "autoreplace_" + entry.Code;

			public string Icon => null;

			public bool Click(int button, bool onIcon, object control, Coordinates point)
			{
				return false;
			}

			public string HoverText => entry.Name;
		}
	}
}
