using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.Ruby;
using SIL.Scripture;
using Paratext.Data.Users;
using XamarinUtils = PtxUtils.XamarinUtils;
using StringUtils = PtxUtils.StringUtils;
using UriHelper = PtxUtils.UriHelper;

namespace Paratext.InternalShared.ScriptureEditor
{
	/// <summary>
	/// Helper object the XSL transforms call through the "urn:usfmextensions" namespace. Members
	/// marked Preserve are reached only by name from the stylesheet, so renaming or removing one
	/// breaks the transform, not the build.
	/// </summary>
	public class UsfmXsltExtensions
	{
		private readonly ScrStylesheet scrStylesheet;
		/// <summary>
		/// Remembers the last non-blank verse passed to CurrentVerse so the stylesheet can ask
		/// again without passing one; starts at "0" before any verse is seen.
		/// </summary>
		private string _currentVerse = "0";

		public UsfmXsltExtensions(ScrStylesheet scrStylesheet)
		{
			this.scrStylesheet = scrStylesheet;
		}
		/// <summary>
		/// Replaceable so tests can produce fixed link ids instead of new random GUIDs.
		/// </summary>
		public static Func<string> CreateGuid = () => Guid.NewGuid().ToString();
		#region Extensions called from XSL

		[XamarinUtils.Preserve]
		public static string AddRubyMarkup(string scrTextId, string text, string verse, string styles)
		{
			// Escape first, so the ruby HTML added below is the only markup in the result and the
			// base text can't inject tags.
			text = StringUtils.EscapeHtml(text, false);
			ScrText scrText = ScrTextCollection.GetById(HexId.FromStr(scrTextId));

			// Only apply ruby markup to ruby glosses, make sure they're nested correctly.
			List<string> rbMarkers = scrText.DefaultStylesheet.GetTag("rb").OccursUnderList;
			// Every style in the pipe-separated chain must be allowed under "rb"; one outside
			// style turns ruby off for the whole run. An empty styles string splits to one empty
			// part, which is tested the same way.
			bool onlyNestedRubyGlosses = true;
			foreach (string part in styles.Split('|'))
			{
				onlyNestedRubyGlosses &= rbMarkers.Contains(part);
			}

			// Move on if everything is okay
			if (!onlyNestedRubyGlosses || !RubyGlossing.HasGlosses(scrText))
				return RenderSpaces(scrTextId, text, true);

			// Add ruby markup everywhere there's a match found.
			StringBuilder strBldr = new StringBuilder();
			FindRubyGlossesInText(scrText, text, (baseText, glosses) =>
			{
				// These are guesses from the gloss files, so isGuess is true; a single meaning
				// gets the "oneGloss" class, anything else "multiOrZeroGloss".
				AppendRubyHtml(strBldr, baseText, glosses, verse, true, scrText.RubyGlossing.MeaningCount(baseText) == 1);
			}, (nonRubyChar, index) =>
			{
				// Only a space at offset 0 of this run is made non-breaking; other spaces pass
				// through unchanged, and other non-breaking spaces become '~', as RenderSpaces
				// does.
				if (nonRubyChar == ' ' && index == 0)
					// Don't allow the browser to break before a single space.
					// It's a hack to make spaces between ruby-markup words disappear in read-only environments.
					strBldr.Append('\u00A0');
				else
					strBldr.Append(nonRubyChar == '\u00A0' ? '~' : nonRubyChar);
			});
			return strBldr.ToString();
		}

		/// <summary>
		/// This method accepts a ScrText object, text (which is to be parsed for ruby gloss parts) and two callback
		/// lambda expressions. The first call back is called when a ruby gloss is found and the second is called
		/// when there is text identified that is not a ruby gloss.
		/// </summary>
		[XamarinUtils.Preserve]
		public static void FindRubyGlossesInText(ScrText scrText, string text, Action<string, string[]> foundRuby, Action<char, int> foundNonRuby)
		{
			// Grab the next match found.
			int startOfNextNonRubyString = 0;
			// Locations are taken to come in increasing offset order. Each one flushes the plain
			// characters since the last match before reporting the ruby.
			foreach (RubyLocation rubyLocation in scrText.RubyGlossing.FindRubyLocationsInText(text))
			{
				for (int i = startOfNextNonRubyString; i < rubyLocation.Offset; ++i)
				{
					foundNonRuby?.Invoke(text[i], i);
				}

				// Find base text and meanings data
				string baseText = rubyLocation.Ruby != null ? rubyLocation.Ruby.BaseText : text[rubyLocation.Offset].ToString();
				// Only the first meaning ranked by count is shown; other meanings are not rendered
				// here.
				var selectedMeaning = rubyLocation.Ruby != null ? scrText.RubyGlossing.GetMeaningsByCount(rubyLocation.Ruby.BaseText).FirstOrDefault() : null;
				var glosses = selectedMeaning != null ? selectedMeaning.Meaning.Glosses : new[] { "&#160;" };

				// Invoke the callback
				foundRuby(baseText, glosses);
				// Skip past the base text so its characters are not also reported as non-ruby
				// text.
				startOfNextNonRubyString = rubyLocation.Offset + baseText.Length;
			}

			// Append any trailing non-ruby text
			for (int i = startOfNextNonRubyString; i < text.Length; ++i)
			{
				// Runs even when nothing matched, so text with no ruby is reported one character
				// at a time. Unlike foundNonRuby, foundRuby is called without a null check.
				foundNonRuby?.Invoke(text[i], i);
			}
		}


		[XamarinUtils.Preserve]
		public static string GetRubyHtml(string scrTextId, string baseText, string glossText, string verse, bool createLinks)
		{
			StringBuilder strBldr = new StringBuilder();
			// Gloss text written in the markup is parsed here, not looked up, so isGuess is false
			// and hasOneMeaning is true, and no guess class is added.
			string[] glosses = UsfmToken.ParseRubyGlosses(glossText, createLinks);
			AppendRubyHtml(strBldr, baseText, glosses, verse, false, true, null, createLinks);
			return strBldr.ToString();
		}

		[XamarinUtils.Preserve]
		public static void AppendRubyInnerHtml(StringBuilder strBldr, string baseText, string[] glosses, bool isGuess, bool hasOneMeaning)
		{
			// Compose the class string (used as tooltips on the web)
			List<string> classNames = new List<string>(2);

			// Render guesses differently (these are where local gloss files overlap with base text)
			if (isGuess)
				classNames.Add(hasOneMeaning ? "oneGloss" : "multiOrZeroGloss");

			// Multi-color rendering where each glyph corresponds to a different gloss
			int rubyColumnCount = Math.Max(baseText.Length, glosses.Length);
			// More than one gloss gives one ruby element per column, pairing base character i with
			// gloss i. Example: base "ABC" with glosses x,y gives 3 columns; the third rt is a
			// placeholder and every rt gets the "invalid" class.
			if (glosses.Length > 1)
			{
				// Check if any of the glosses are more than supported
				if (baseText.Length != glosses.Length)
					classNames.Add("invalid");

				string rtClassString = classNames.Count > 0 ? " class='" + string.Join(" ", classNames) + "'" : "";
				for (int colIndex = 0; colIndex < rubyColumnCount; colIndex++)
				{
					string basePlaceholder = colIndex < baseText.Length ? "" : " placeholder='true'";
					string glossPlaceholder = colIndex < glosses.Length ? "" : " placeholder='true'";

					strBldr.Append("<ruby>");
					strBldr.AppendFormat("<rb{0}>{1}</rb>", basePlaceholder, baseText.Length > colIndex ? baseText[colIndex].ToString() : "&#160;");
					strBldr.AppendFormat("<rt{0}{1}>{2}</rt>", rtClassString, glossPlaceholder, glosses.Length > colIndex && glosses[colIndex].Length > 0 ? glosses[colIndex] : "&#160;");
					strBldr.Append("</ruby>");
				}
				return;
			}

			// Single or zero meaning rendering where all the glyphs are under a single gloss
			rubyColumnCount = Math.Max(rubyColumnCount, 1);
			strBldr.Append("<ruby><rbc>");
			for (int colIndex = 0; colIndex < rubyColumnCount; colIndex++)
			{
				string basePlaceholder = colIndex < baseText.Length ? "" : " placeholder='true'";
				strBldr.AppendFormat("<rb{0}>{1}</rb>", basePlaceholder, baseText.Length > colIndex ? baseText[colIndex].ToString() : "&#160;");
			}

			// A single empty gloss, or no glosses at all, writes a placeholder rt holding a
			// non-breaking space.
			bool hasGloss = glosses.Length == 1 && glosses[0].Length > 0;
			if (baseText == "")
				classNames.Add("invalid");
			string rtcClassString = classNames.Count > 0 ? " class='" + string.Join(" ", classNames) + "'" : "";
			// rbspan equals the column count so the one gloss sits across all the base characters.
			strBldr.AppendFormat("</rbc><rtc><rt rbspan='{0}'{1}{2}>{3}</rt></rtc></ruby>", rubyColumnCount, rtcClassString, hasGloss ? "" : " placeholder='true'", hasGloss ? glosses[0] : "&#160;");
		}

		/// <summary>
		/// Href layout is ruby:guid:base:verse:isGuess. The fields are joined with ':' and not
		/// escaped, so a base text or verse that contains ':' changes how many fields there are.
		/// </summary>
		[XamarinUtils.Preserve]
		public static string GetLinkHref(string baseText, string verse, bool isGuess, ref string guid)
		{
			if (guid == null)
				guid = CreateGuid();
			return $"ruby:{guid}:{baseText}:{verse}:{isGuess}";
		}

		[XamarinUtils.Preserve]
		public static void AppendRubyHtml(StringBuilder strBldr, string baseText, string[] glosses, string verse, bool isGuess, bool hasOneMeaning, string guid = null, bool createLinks = true)
		{
			// Parsed markup that has no glosses writes nothing at all; a guess still writes an
			// empty ruby box.
			if (glosses.Length == 0 && !isGuess)
				return;

			string href = GetLinkHref(baseText, verse, isGuess, ref guid);
			if (createLinks)
				strBldr.Append("<a href='" + href + "' id='" + guid + "'>");
			else
				strBldr.Append("<span id='ruby:" + guid + "' contenteditable='false'>");
			AppendRubyInnerHtml(strBldr, baseText, glosses, isGuess, hasOneMeaning);
			strBldr.Append(createLinks ? "</a>" : "</span>");
		}

		[XamarinUtils.Preserve]
		public static string GetStyleAttributeStr(string scrTextId, string bookId, int attributeCount, string markerName, string attributeName, string attributeValue)
		{
			ScrText scrText = ScrTextCollection.FindById(HexId.FromStr(scrTextId));
			if (scrText != null)
			{
				ScrStylesheet stylesheet;
				if (string.IsNullOrEmpty(bookId))
					stylesheet = scrText.DefaultStylesheet;
				else
					stylesheet = scrText.ScrStylesheet(Canon.BookIdToNumber(bookId));
				// The bare value form is used only when this is the marker's default attribute and
				// the only one present; otherwise name="value" is written. An unknown project
				// always gets the named form.
				bool isDefaultAtt = stylesheet.GetTag(markerName).DefaultAttribute.ToString() == attributeName;
				if (isDefaultAtt && attributeCount == 1)
					return attributeValue;
			}
			return attributeName + "=\"" + attributeValue + "\"";
		}

		/// Replace spaces with non-breaking spaces so they don't collapse in html
		[XamarinUtils.Preserve]
		public static string RenderSpaces(string scrTextId, string str, bool nbspToTilde)
		{
			// For scripture such as cuneiform where we do not modify the scripture, don't modify spaces
			ScrText scrText = ScrTextCollection.FindById(HexId.FromStr(scrTextId));
			// Projects that allow invisible characters keep their text as is, so both the tilde
			// swap and the space changes are skipped.
			if (scrText != null && nbspToTilde && scrText.Settings.AllowInvisibleChars)
				nbspToTilde = false;
			// A lone single space is returned unchanged, so a separator between inline elements
			// stays breakable.
			if (String.Equals(str, " "))
				return str;
			if (scrText != null && scrText.Settings.AllowInvisibleChars)
				return str;
			StringBuilder bldr = new StringBuilder(str);
			for (int i = 0; i < str.Length; i++)
			{
				if (str[i] == ' ')
				{
					// A space becomes non-breaking only at the start, or next to other whitespace,
					// so runs of spaces don't collapse in HTML. Single spaces inside a word run
					// stay breakable. Example: "a  b" gives "a", nbsp, nbsp, "b".
					if (i == 0)
						bldr[i] = '\u00A0';
					else if (i > 0 && char.IsWhiteSpace(str[i - 1]))
						bldr[i] = '\u00A0';
					else if (i < str.Length - 1 && char.IsWhiteSpace(str[i + 1]))
						bldr[i] = '\u00A0';
				}
				else if (nbspToTilde && str[i] == '\u00A0')
				{
					// Shows a non-breaking space as '~' so it can be seen in the editor.
					bldr[i] = '~';
				}
			}
			return bldr.ToString();
		}

		[XamarinUtils.Preserve]
		public static string ReplaceNbspWithTilde(string scrTextId, string str)
		{
			// For scripture such as cuneiform where we do not modify the scripture, don't render nbsps as tildes
			ScrText scrText = ScrTextCollection.FindById(HexId.FromStr(scrTextId));
			if (scrText != null && scrText.Settings.AllowInvisibleChars)
				return str;
			return str.Replace('\u00A0', '~');
		}

		[XamarinUtils.Preserve]
		public static string DisplayWordBreakChars(string text, string scrTextId)
		{
			// For display in the translation editor,
			// We need to convert the word break chars to non-breaking characters for display.
			ScrText scrText = ScrTextCollection.FindById(HexId.FromStr(scrTextId));

			if (scrText == null)
				return text;

			// Mapping from a word-break character to the character shown for it; an empty mapping
			// returns the text as is.
			var charsToReplace = scrText.Language.WordBreakCharMapping;

			if (charsToReplace.Count == 0)
				return text;

			StringBuilder bldr = new StringBuilder(text);
			for (int i = 0; i < bldr.Length; i++)
			{
				char newChar;
				if (charsToReplace.TryGetValue(bldr[i], out newChar))
				{
					bldr[i] = newChar;
				}
			}
			return bldr.ToString();
		}

		[XamarinUtils.Preserve]
		public static string FindScaledFigurePath(string scrTextId, string figName)
		{
			// FromStrSafe is used here instead of FromStr, and bad or empty names return "" rather
			// than throwing.
			ScrText scrText = ScrTextCollection.FindById(HexId.FromStrSafe(scrTextId));

			if (scrText == null || string.IsNullOrEmpty(figName) ||
				(figName.IndexOfAny(Path.GetInvalidPathChars())) >= 0)
			{
				return "";
			}
			string resultPath = GetFullyQualifiedFigureSearchPath(scrText, figName);

			// If there is no file at the resulting path and the scrTextFile is the study bible additions, try again using
			// the settings scrText. This is needed because the study bible additions projects are often configured
			// to use figures from the base scrText.
			if (!File.Exists(resultPath) && scrText.Settings.IsStudyBibleAdditions)
			{
				resultPath = GetFullyQualifiedFigureSearchPath(scrText.SettingsScrText, figName);
			}

			// '%' is escaped first so a literal percent in a file name isn't read as a
			// percent-encoded escape in the URI.
			return UriHelper.CreateUri(resultPath.Replace("%", "%25")).ToString();
		}

		/// <summary>
		/// Returns the Nth caller from statically defined rules based on the caller string.
		/// </summary>
		[XamarinUtils.Preserve]
		public static string GetNthCaller(string callers, int n)
		{
			// A null or blank caller list falls back to a through z.
			if (callers == null || callers.Trim() == "")
				callers = "a b c d e f g h i j k l m n o p q r s t u v w x y z";
			string[] callerArray = callers.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// n is 1-based and wraps around. Example: with 26 callers, n=27 gives "a". n of 0 or
			// less gives a negative index and throws.
			return callerArray[(n - 1) % callerArray.Length];
		}

		/// <summary>
		/// Removes verse, chapter and note markers and paragraph tokens from the given usfm
		/// </summary>
		[XamarinUtils.Preserve]
		public string FilterNonNoteContent(string usfm)
		{
			// remove verse markers and note opening/closing markers
			const string regex = @"\\(v|c|f|x|id|fe|ef|ex)($| )";
			// Each marker is dropped only when it is followed by a space or ends the text, so
			// longer markers such as \va or \fr are kept.
			usfm = Regex.Replace(usfm, regex, "");
			return UsfmToken.ToUsfm(UsfmToken.Tokenize(scrStylesheet, usfm)
				.Where(t => t.Type != UsfmTokenType.Paragraph));
		}

		[XamarinUtils.Preserve]
		public string CurrentVerse(string verse)
		{
			// Blank input reads the remembered verse without changing it.
			if (string.IsNullOrWhiteSpace(verse))
				return _currentVerse;
			return _currentVerse = verse;
		}

		[XamarinUtils.Preserve]
		public string RangeMarker(string baseMarker, string colspan)
		{
			return ScrStylesheet.RangeMarker(baseMarker, colspan);
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Writes name="value" pairs for a marker's attribute list, starting with '|' before the
		/// first and a space between the rest; empty values are skipped.
		/// </summary>
		private static void AddAttribute(StringBuilder bldr, string attrValue, PtxUtils.Enum<AttributeName> attrName)
		{
			if (!String.IsNullOrEmpty(attrValue))
			{
				bldr.Append(bldr.Length == 0 ? "|" : " ");
				bldr.Append($"{attrName}=\"{attrValue}\"");
			}
		}

		/// <summary>
		/// Get fully quantified file path for a given file name. If there is no file present and the file
		/// has an unsupported extension, it is assumed that the file can be swapped with a jpg.
		/// </summary>
		/// <param name="scrText"></param>
		/// <param name="figName"></param>
		/// <returns></returns>
		private static string GetFullyQualifiedFigureSearchPath(ScrText scrText, string figName)
		{
			// Tries the name as given, then the same name with a .jpg extension.
			string resultPath = scrText.FileManager.MakeSureFigureIsAccessible(figName);

			// If a file isn't present, try to use a jpeg in place of whatever file we tried. This covers the conversion where jpeg
			// figures are/are not shared across different figure types.
			if (!File.Exists(resultPath))
			{
				resultPath = scrText.FileManager.MakeSureFigureIsAccessible(Path.ChangeExtension(figName, ".jpg"));
			}

			return resultPath;
		}

		#endregion
	}
}
