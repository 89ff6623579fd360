/*
 * Finds zero-width and special space characters and makes them visible, both as editor annotations
 * and as inline HTML spans. A static table maps each character to an abbreviation, a localized
 * tooltip, a word-list flag and an invisibility flag. GetAnnotations, MarkCharacters and both CSS
 * builders read this table. The CSS builders emit ":before" rules, keyed on the same
 * abbreviations, that display "[Abbreviation]" in dimmed small caps. Change notification and
 * disposal do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;

namespace Paratext.Base.UsfmDiff
{
	/// <summary>
	/// AnnotationSource for invisible zero-width characters
	/// </summary>
	public class ZeroWidthCharacterMarkupSource : AnnotationSource, IDisposable
	{
		/// <summary>
		/// Public, and read each time an annotation enumeration starts, so it can be switched after
		/// construction.
		/// </summary>
		public bool Enabled;

		/// <summary>
		/// The characters are distinct, so a lookup finds at most one entry. ForWordList is true
		/// only for Zwnj and Zwj, and IsInvisible is true only for U+200B through U+200F.
		/// </summary>
		private static readonly ZeroWidthCharacterInfo[] zeroWidthCharactersLabels =
		{
			new ZeroWidthCharacterInfo('\u200B', "Zwsp", Localizer.Str("ZeroWidthCharacterMarkupSource_1", "ZERO WIDTH SPACE (U+200B)"), false, true),
			new ZeroWidthCharacterInfo('\u200C', "Zwnj", Localizer.Str("ZeroWidthCharacterMarkupSource_2", "ZERO WIDTH NON-JOINER (U+200C)"), true, true),
			new ZeroWidthCharacterInfo('\u200D', "Zwj", Localizer.Str("ZeroWidthCharacterMarkupSource_3", "ZERO WIDTH JOINER (U+200D)"), true, true),
			new ZeroWidthCharacterInfo('\u200E', "Ltr", Localizer.Str("ZeroWidthCharacterMarkupSource_4", "LEFT-TO-RIGHT MARK (U+200E)"), false, true),
			new ZeroWidthCharacterInfo('\u200F', "Rtl", Localizer.Str("ZeroWidthCharacterMarkupSource_5", "RIGHT-TO-LEFT MARK (U+200F)"), false, true),
			new ZeroWidthCharacterInfo('\u2003', "Emsp", Localizer.Str("ZeroWidthCharacterMarkupSource_6", "Em Space (U+2003)"), false, false),
			new ZeroWidthCharacterInfo('\u2002', "Ensp", Localizer.Str("ZeroWidthCharacterMarkupSource_7", "En Space (U+2002)"), false, false),
			new ZeroWidthCharacterInfo('\u00A0', "Nbsp", Localizer.Str("ZeroWidthCharacterMarkupSource_8", "No-Break Space (U+00A0)"), false, false),
			new ZeroWidthCharacterInfo('\u202F', "Nnbsp", Localizer.Str("ZeroWidthCharacterMarkupSource_9", "Narrow No-Break Space (U+202F)"), false, false),
			new ZeroWidthCharacterInfo('\u2009', "Tsp", Localizer.Str("ZeroWidthCharacterMarkupSource_10", "Thin Space (U+2009)"), false, false),
			new ZeroWidthCharacterInfo('\u200A', "Hsp", Localizer.Str("ZeroWidthCharacterMarkupSource_11", "Hair Space (U+200A)"), false, false),
			new ZeroWidthCharacterInfo('\u3000', "Isp", Localizer.Str("ZeroWidthCharacterMarkupSource_12", "Ideographic Space (CJK) (U+3000)"), false, false),
			new ZeroWidthCharacterInfo('\u2060', "Wj", Localizer.Str("ZeroWidthCharacterMarkupSource_13", "Word Joiner (U+2060)"), false, false)
		};

		/// <summary>
		/// Performance optimization: Track the minimum and maximum *invisible* zero-width characters in <see cref="zeroWidthCharactersLabels"/>.
		/// A given character can thus be checked for "may be in my table" with just a couple of integer comparisons,
		/// while still allowing to add any needed characters to that table later on.
		/// Note that the min/max are not calculated for the visible characters because they're not processed by this
		/// <see cref="AnnotationSource"/>.
		/// </summary>
		private static char zeroWidthMinChar = zeroWidthCharactersLabels.Where(x => x.IsInvisible).Min(x => x.ZeroWidthChar);
		/// <summary>
		/// Both fields are computed from the table declared above them. Static initializers run in
		/// textual order, so moving these fields above the table would make them read it while it
		/// is still null. With the current table the values are U+200B and U+200F.
		/// </summary>
		private static char zeroWidthMaxChar = zeroWidthCharactersLabels.Where(x => x.IsInvisible).Max(x => x.ZeroWidthChar);

		public ZeroWidthCharacterMarkupSource(bool enabled)
		{
			Enabled = enabled;
		}

		public void AssignVerses(ScrText scrText, List<VerseRef> verses, object usfmSource)
		{
			// no need to implement this
		}

		/// <summary>
		/// Lazy iterator: Enabled is checked when enumeration begins, not when the method is
		/// called. GetEntry gets invisibleOnly false, so every table entry can match, visible
		/// spaces included. The index is the character's position in the usfm string passed in.
		/// </summary>
		public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef, string usfm)
		{
			if (!Enabled)
				yield break;
			for (var i = 0; i < usfm.Length; i++)
			{
				var c = usfm[i];
				var entry = GetEntry(c, false);
				if (entry != null)
					yield return new ZeroWidthCharacterMarkupAnnotation(verseRef, i, c, entry.Abbreviation, entry.Tooltip);
			}
		}

		public static string MarkCharacters(string text, bool wordListCharsOnly)
		{
			var sb = new StringBuilder();
			for (var i = 0; i < text.Length; i++)
			{
				var c = text[i];
				var entry = GetEntry(c, true);
				if (entry == null || wordListCharsOnly && !entry.ForWordList)
				{
					sb.Append(c);
				}
				else
				{
					sb.Append("<span class='zwmarkup_" + entry.Abbreviation + "' title='" + entry.Tooltip + "'></span>");
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends nothing when there is no current theme. Otherwise it adds one ":before" rule for
		/// each entry, or for each invisible entry when invisibleOnly is set, aimed at the
		/// zwmarkup_ classes that MarkCharacters writes. For example, Zwj gives
		/// .zwmarkup_Zwj:before showing "[Zwj]".
		/// </summary>
		public static void AppendCssForDisplay(StringBuilder css, bool invisibleOnly)
		{
			if (Theme.Current == null)
				return;
			css.AppendLine();
			foreach (var zeroWidthCharactersLabel in zeroWidthCharactersLabels.Where(e => !invisibleOnly || e.IsInvisible))
				{
					var cssText = "\n.zwmarkup_" + zeroWidthCharactersLabel.Abbreviation + ":before " +
						"\n{ \n\tcontent: \"[" + zeroWidthCharactersLabel.Abbreviation + "]\"; \n\tcolor: (color:text_dimmed); \n\tfont-variant: small-caps;\n}\n";
					css.Append(Theme.Current.ReplaceTokens(cssText, true));
				}
			css.AppendLine();
		}

		#region obsolete members of AnnotationSource
		/// <summary>
		/// Returns null rather than an empty sequence.
		/// </summary>
		public IEnumerable<Annotation> GetAnnotations(ScrText scrText, VerseRef verseRef)
		{
			// no need to implement this
			return null;
		}
		#endregion

		/// <summary>
		/// Covers every table entry and targets only annot_zwmarkup_ classes inside diffadd or
		/// diffremove elements, so marked characters outside diff spans get no label from these
		/// rules.
		/// </summary>
		public string GetCss(double zoom)
		{
			var sb = new StringBuilder();
			foreach (var zeroWidthCharactersLabel in zeroWidthCharactersLabels)
			{
				var cssText = $".diffremove .annot_zwmarkup_{zeroWidthCharactersLabel.Abbreviation}:before, " +
					$".diffadd .annot_zwmarkup_{zeroWidthCharactersLabel.Abbreviation}:before {{ " +
					$"content: \"[{zeroWidthCharactersLabel.Abbreviation}]\"; " +
					"color: (color:text_dimmed); " +
					"font-variant: small-caps;" +
					"}";
				sb.Append(Theme.Current.ReplaceTokens(cssText, true));
			}
			return sb.ToString();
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
		/// Handlers are discarded rather than stored, so subscribers are never notified.
		/// </summary>
		public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged
		{
			add { }
			remove { }
		}

		public void Dispose()
		{
			// nothing to do!
		}

		private static ZeroWidthCharacterInfo GetEntry(char c, bool invisibleOnly)
		{
			if (invisibleOnly && (c < zeroWidthMinChar || c > zeroWidthMaxChar))
				return null;
			return zeroWidthCharactersLabels.FirstOrDefault(x =>  x.ZeroWidthChar == c);
		}
	}

	/// <summary>
	/// Immutable row of the character table: the character, its abbreviation used in class names
	/// and labels, its tooltip, and the two flags that MarkCharacters and GetEntry test.
	/// </summary>
	class ZeroWidthCharacterInfo
	{
		public readonly char ZeroWidthChar;
		public readonly string Abbreviation;
		public readonly string Tooltip;
		public readonly bool ForWordList;
		public readonly bool IsInvisible;

		internal ZeroWidthCharacterInfo(char zeroWidthChar, string abbreviation, string tooltip, bool forWordList, bool isInvisible) {
			ZeroWidthChar = zeroWidthChar;
			Abbreviation = abbreviation;
			Tooltip = tooltip;
			ForWordList = forWordList;
			IsInvisible = isInvisible;
		}
	}
}
