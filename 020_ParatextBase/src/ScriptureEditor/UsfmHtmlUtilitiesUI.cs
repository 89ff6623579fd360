using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using quavitra;
using Paratext.FormattedEditor;
using Paratext.Data;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;

namespace Paratext.Base.ScriptureEditor
{
	public static class UsfmHtmlUtilitiesUI
	{
		private const int CommentNodeType = 8;

		private static readonly string noBreakSpace = '\u00a0'.ToString();

		/// <summary>
		/// Convert the HTML after the start pointer (up to the stop pointer, if given) to USFM
		/// </summary>
		public static string GetUsfmAfter(IMarkupPointer startAt, IMarkupPointer stopAt,
			Func<string, string> postProcessUsfm,
			Func<string, bool?> userClassNameFilter = null
		)
		{
			// A length of -1 means no USFM length limit. Conversion then stops only at stopAt or
			// at the end of the document.
			return GetUsfmAfter(startAt, stopAt, postProcessUsfm, -1, out _, userClassNameFilter);
		}

		/// <summary>
		/// In MSIE, IMarkupPointer.MoveToElementInScope has bugs and often moves us to the wrong scope. Therefore, we
		/// are forced to move a pointer to the outer scope element manually.
		/// </summary>
		private static MARKUP_CONTEXT_TYPE MovePointerToOuterScopeElement(IMarkupPointer pointer,
			MARKUP_CONTEXT_TYPE currentContextType, bool directionRight)
		{
			MARKUP_CONTEXT_TYPE ctx;
			var dummyFetchLen = 0;
			quavitra.IHTMLElement dummyElement;
			string dummyText;

			// Moving right across an ExitScope, or left across an EnterScope, leaves the current
			// element. The pointer keeps stepping past closing tags until it reaches a different
			// context, and that context is returned.
			var anglesMatch = directionRight && currentContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope
				|| !directionRight && currentContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope;
			var anglesDontMatch = directionRight && currentContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope
				|| !directionRight && currentContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope;

			// Text or NoScope contexts are returned unchanged and the pointer does not move.
			if (!anglesMatch && !anglesDontMatch)
				return currentContextType;

			if (anglesMatch)
			{
				do
				{
					HtmlUtilities.IMarkupPointer_Right(pointer, true, out ctx, out dummyElement, ref dummyFetchLen, out dummyText);
				} while (ctx == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope);

				return ctx;
			}
			do
			{
				HtmlUtilities.IMarkupPointer_Left(pointer, true, out ctx, out dummyElement, ref dummyFetchLen, out dummyText);
			} while (ctx == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope);

			return ctx;
		}

		private static bool IsAtStart(IMarkupPointer pointer)
		{
			if (pointer == null)
				return false;

			// The walk moves a copy of the pointer, so the caller's pointer is never moved.
			pointer = HtmlUtilities.DuplicatePointer(pointer);

			MARKUP_CONTEXT_TYPE ctx;
			IHTMLElement elem;

			int fetchLen;

			do
			{
				fetchLen = 1;
				HtmlUtilities.IMarkupPointer_Left(pointer, true, out ctx, out elem, ref fetchLen, out _);
			} while (fetchLen == 0 && ctx != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None && (elem == null || elem.tagName.ToLowerInvariant() != "body"));

			// The position counts as the start only if no text came before it, up to body or the
			// document start.
			return fetchLen != 0
				? false
				: ctx == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None || elem == null || elem.tagName.ToLowerInvariant() == "body";
		}

		private static string GetUsfmAfter(IMarkupPointer startAt, IMarkupPointer stopAt, Func<string, string> postProcessUsfm, int maxUsfmLength, out bool exact, Func<string, bool?> userClassNameFilter)
		{
			var sb = new StringBuilder();
			var ctx = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
			var elem = (quavitra.IHTMLElement)null;
			var fetchLen = -1;
			var fetchedText = (string)null;
			var gotElement = (String)null;
			// Lazy so that the leftward scan runs only when an opening div or tr is met with
			// nothing output yet.
			var isAtStart = new Lazy<bool>(() => IsAtStart(startAt));

			List<string> rubyBases = null;
			List<string> rubyGlosses = null;
			var excludeRubyGloss = true;
			string rubyTagName = null;
			var rubyBaseText = "";
			var rubyGlossText = "";

			var exitLoop = false;
			while (!exitLoop)
			{
				if (stopAt != null)
				{
					startAt.IsLeftOf(stopAt, out var isLeftOf);
					if (!isLeftOf)
						break;
				}

				if (maxUsfmLength != -1 && sb.Length >= maxUsfmLength)
					break;

				// With a stop pointer, text is fetched one character at a time so the walk cannot
				// go past stopAt. With a length limit, at most the remaining budget is fetched;
				// for example, a limit of 10 with 7 characters written fetches 3.
				if (stopAt != null)
					fetchLen = 1;
				else if (maxUsfmLength == -1)
					fetchLen = 1024;
				else
					fetchLen = maxUsfmLength - sb.Length;

				var isStartOfEditableText = IsStartOfEditableText(startAt);

				HtmlUtilities.IMarkupPointer_Right(startAt, true, out ctx, out elem, ref fetchLen, out fetchedText);
				var tagName = elem == null ? (string)null : elem.tagName.ToLowerInvariant();

				switch (ctx)
				{
					case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text:
					{
						startAt.CurrentScope(out var currentScope);

						// This branch only appends when the text is a lone no-break space followed
						// by an older 5-character ending. Any other text in this case is skipped.
						if (isStartOfEditableText && stopAt != null && fetchedText == noBreakSpace)
						{
							// check for no break space by itself at the end of the editable caller or error text (legacy case from when we used &nbsp; at the end of these to get the caret there)
							fetchLen = 1024;
							HtmlUtilities.IMarkupPointer_Right(startAt, false, out ctx, out elem, ref fetchLen, out fetchedText);
							if (ctx == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
							{
								var textLen = fetchedText.TrimEnd(' ', noBreakSpace[0]).Length;
								var keepLen = fetchedText.Length - 5;

								// Only paste the text if it's just /n + (legacy) nbsp at the end
								if (textLen + 5 <= fetchedText.Length)
								{
									if (maxUsfmLength == -1 || maxUsfmLength - sb.Length >= keepLen)
										fetchLen = 1024;
									else
										fetchLen = maxUsfmLength - sb.Length;
									HtmlUtilities.IMarkupPointer_Right(startAt, true, out ctx, out elem, ref fetchLen, out fetchedText);

									// Takes the text without its trailing 5 characters, which the
									// check above found to be only spaces or no-break spaces, or
									// as much of it as the length limit allows.
									var txt = fetchedText.Substring(0, Math.Min(keepLen, fetchedText.Length));
									sb.Append(postProcessUsfm(txt));
								}
							}
						}
						else
						{
							var currentScopeTagName = currentScope.tagName.ToLowerInvariant();
							if (isStartOfEditableText &&
								fetchedText.StartsWith(noBreakSpace, StringComparison.Ordinal) &&
								fetchedText.Length > 5 &&
								fetchedText.TrimEnd(' ', noBreakSpace[0]).Length + 5 <= fetchedText.Length)
							{
								// (legacy) The editable caller or error text is followed by &nbsp; + /n which can be pasted
								sb.Append(postProcessUsfm(fetchedText.Substring(1, fetchedText.Length - 6)));
							}
							else if (isStartOfEditableText &&
									 fetchedText.StartsWith(noBreakSpace, StringComparison.Ordinal))
							{
								// remove no break space at beginning of editable caller and error text
								sb.Append(postProcessUsfm(fetchedText.Substring(1)));
							}
							else if (rubyBases != null &&
								(currentScopeTagName == "ruby" || currentScopeTagName == "rb"))
							{
								// Ruby base and gloss text is held back until the ruby element
								// closes, and then written out as one rb marker.
								rubyBaseText += fetchedText; // used only if we have both base and gloss
							}
							else if (rubyGlosses != null && currentScopeTagName == "rt")
							{
								if (!excludeRubyGloss &&
									string.IsNullOrEmpty(currentScope.GetAttribute("placeholder", 0).ToString()))
								{
									rubyGlossText += fetchedText; // used only if we have both base and gloss
								}
							}
							else if (IsElementTextIncluded(currentScope, userClassNameFilter))
							{
								if (sb.Length != 0 && sb[sb.Length - 1] == ' ')
								{
									// Repeated single spaces are merged so paragraph breaks do not
									// produce double spaces.
									if (fetchedText == " ")
										continue;
								}

								sb.Append(postProcessUsfm(fetchedText));
							}
						}

						break;
					}

					case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope:
					{
						// A div or tr starts a new line in the editor, and in USFM that becomes
						// one separating space. No space is added when the element's text already
						// starts with one, or when a space is already before the point.
						if (tagName == "div" || tagName == "tr")
						{
							if (elem.innerTextLegacy == null || !StringUtils.StartsWith(elem.innerTextLegacy, ' '))
							{
								// inserting space between document paragraphs only if last space is missing
								if (IsElementTextIncluded(elem, userClassNameFilter) && IsElementTextIncluded(elem.parentElement, userClassNameFilter))
								{
									// Add a space for new lines
									if ((sb.Length == 0 && !isAtStart.Value && !IsSpaceBefore(startAt))
										|| (sb.Length > 0 && !Char.IsWhiteSpace(sb[sb.Length - 1])))
									{
										sb.Append(' ');
									}
								}
							}
						}

						gotElement = elem.className ?? ""; // class is not always defined
						// Classes containing usfmopen or usfmclosed carry a marker. "nested" adds
						// the + prefix, giving output such as "\+wj ".
						if (gotElement.Contains("usfmopen") || gotElement.Contains("usfmclosed"))
							sb.AppendFormat("\\{0}{1} ", gotElement.Contains("nested") ? "+" : "",
								ElementToTagName(elem));
						else if (IsStartRubyText(tagName, elem, ref excludeRubyGloss))
						{
							rubyBases = new List<string>();
							rubyGlosses = new List<string>();
							rubyTagName = tagName;
						}

						break;
					}

					case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope:
					{
						if (tagName == "body" || tagName == "html")
						{
							// Steps back so the pointer stays inside body when the end is reached.
							HtmlUtilities.IMarkupPointer_Left(startAt, true, out ctx, out elem, ref fetchLen, out fetchedText);

							if (sb.Length > 0 && sb[sb.Length - 1] != ' ')
								sb.Append(' ');

							exitLoop = true;
							break;
						}

						gotElement = elem.className ?? ""; // class is not always defined
						if (gotElement.Contains("usfmclosed"))
						{
							sb.AppendFormat("\\{0}{1}*", gotElement.Contains("nested") ? "+" : "",
								ElementToTagName(elem));
						}
						else if (rubyBases != null)
						{
							if (tagName == "rb")
							{
								// in a rb always have to reset base per WebEditor -- (some tag in base)+<rb>
								if (rubyBaseText.Length > 0 && rubyBaseText != noBreakSpace)
									rubyBases.Add(postProcessUsfm(rubyBaseText));
								rubyBaseText = "";
							}
							else if (tagName == "rt")
							{
								if (rubyGlossText.Length > 0) // non-empty rt
									rubyGlosses.Add(postProcessUsfm(rubyGlossText).Trim());
								rubyGlossText = "";
							}
							else if (rubyTagName == tagName)
							{
								// The ruby is nested when it is wrapped in a span for a USFM tag
								var parentElement = elem.parentElement;
								// A ruby wrapped in a usfm_ span is inside a character style, so
								// its rb marker gets the + prefix.
								var className = parentElement.GetAttribute("class", 0) as string;
								var nested = String.Equals(parentElement.tagName, "span",
															StringComparison.OrdinalIgnoreCase)
												&& className != null && className.Contains("usfm_");

								if (excludeRubyGloss)
									rubyBases.ForEach(baseText => sb.Append(baseText));
								else
									sb.AppendFormat("\\{0}rb {1}|{2}\\{0}rb*", nested ? "+" : "", string.Join("", rubyBases), string.Join(":", rubyGlosses));
								rubyGlosses = null; // clear ref to signal not in ruby
								rubyBases = null; // clear ref to signal not in ruby
								rubyTagName = null;
							}
						}

						break;
					}

					case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope:
					{
						// USFM that has no visible form is stored in comments starting with
						// "usfm:". The filter can hide them using the parent element's class.
						if (((quavitra.IHTMLDOMNode)elem).nodeType == CommentNodeType)
						{
							// we process comments containing usfm (may also contain other args that we can ignore)
							if (userClassNameFilter != null && userClassNameFilter.Invoke(elem.parentElement.className) == false)
								continue;

							var celem = (quavitra.IHTMLDOMNode)elem;
							if (celem.nodeValue != null && celem.nodeValue.ToString().StartsWith("usfm:", StringComparison.Ordinal))
							{
								var usfmMarkup = UsfmHtmlUtilities.ExtractEncodedUsfmComment(celem.nodeValue.ToString(), sb.Length > 0 && !Char.IsWhiteSpace(sb[sb.Length - 1]), postProcessUsfm);
								sb.Append(usfmMarkup);
							}
							// Other comments we just skip to facilitate debugging with dynamic comments
						}
						else if (tagName == "br")
						{
							// Inserting space between document paragraphs if missing
							if (IsElementTextIncluded(elem, userClassNameFilter) && IsElementTextIncluded(elem.parentElement, userClassNameFilter))
							{
								if (sb.Length == 0 || !Char.IsWhiteSpace(sb[sb.Length - 1]))
									sb.Append(' ');
							}
						}

						break;
					}

					case MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None:
						exitLoop = true;
						break;
				}
			}

			// Exact means the length limit was met exactly, and is checked further below.
			// SeekUsfmPosition relies on it.
			exact = (maxUsfmLength != -1) && (sb.Length == maxUsfmLength);
			if (ctx == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None)
				HtmlUtilities.IMarkupPointer_Left(startAt, false, out ctx, out elem, ref fetchLen, out fetchedText);
			var atText = ctx == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;
			// Move into any included elements that don't represent USFM markers
			do
			{
				fetchLen = 100;
				HtmlUtilities.IMarkupPointer_Right(startAt, false, out ctx, out elem, ref fetchLen, out fetchedText);

				if (ctx != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
					break;

				var endRuby = false;
				if (IsStartRubyText(elem != null ? elem.tagName.ToLowerInvariant() : null, elem, ref endRuby))
					break; // break out of this inner loop if find start ruby

				var className = elem.className ?? ""; // class is not always defined
				if (className.Contains("usfmopen") ||
					className.Contains("usfmclosed") ||
					!IsElementTextIncluded(elem, userClassNameFilter))
					break;

				fetchLen = 100;
				HtmlUtilities.IMarkupPointer_Right(startAt, true, out ctx, out elem, ref fetchLen, out fetchedText);

				if (className == "editabletext")
				{
					fetchLen = 1;
					HtmlUtilities.IMarkupPointer_Right(startAt, true, out ctx, out elem, ref fetchLen, out fetchedText);
					break;
				}
			} while (true);

			// Skip a leading zero width no-break space
			if (fetchedText.Length > 0 && fetchedText[0] == '\uFEFF')
			{
				fetchLen = 1;
				HtmlUtilities.IMarkupPointer_Right(startAt, true, out ctx, out elem, ref fetchLen, out fetchedText);
			}

			// Check if exact is correct -- exact should be false if trailing elements are non-editable
			startAt.CurrentScope(out var curScope);
			// When the limit is reached on content that is not included, such as a read-only
			// caller, the position is not exact unless the outer element is included.
			if (exact && !IsElementTextIncluded(curScope, userClassNameFilter))
			{
				var tempPointer = HtmlUtilities.DuplicatePointer(startAt);
				ctx = MovePointerToOuterScopeElement(tempPointer, ctx, true);

				// Check again if the element of the outer scope is not editable
				tempPointer.CurrentScope(out curScope);
				if (!IsElementTextIncluded(curScope, userClassNameFilter))
				{
					exact = false;
				}
			}
			// A position that does not end on text is exact only if it was at text before the
			// wrapper-skipping loop.
			if (ctx != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
				exact &= atText;

			return sb.ToString();
		}

		private static bool IsSpaceBefore(IMarkupPointer startAt)
		{
			var text = HtmlUtilities.DuplicatePointer(startAt);
			MARKUP_CONTEXT_TYPE ctxLeft;
			do
			{
				var fetchLen = 1024;
				// Scans left until it reaches text that is not empty and checks that text's last
				// character. It returns false if the document start is reached first.
				HtmlUtilities.IMarkupPointer_Left(text, true, out ctxLeft, out _, ref fetchLen, out var curText);
				if (ctxLeft == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text && curText.Length > 0)
				{
					return Char.IsWhiteSpace(curText[curText.Length - 1]);
				}
			} while (ctxLeft != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);

			return false;
		}

		private static bool IsStartRubyText(string tagName, quavitra.IHTMLElement elem, ref bool excludeRubyGloss)
		{
			if (tagName == "a")
			{
				// Note: Ruby links only supported in 8.0 and above format
				var elemValue = elem.GetAttribute("href", 0);
				var href = elemValue?.ToString();
				if (href != null && href.StartsWith("ruby:", StringComparison.Ordinal))
				{
					// An href ending in ":True" makes the ruby output only its base text and drops
					// the gloss.
					excludeRubyGloss = href.EndsWith(":True", StringComparison.Ordinal);
					return true;
				}
			}
			else if (tagName == "span")
			{
				var elemValue = elem.GetAttribute("id", 0);

				var id = elemValue?.ToString();
				if (id != null && id.StartsWith("ruby:", StringComparison.Ordinal))
				{
					excludeRubyGloss = false;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Seek to the position in the document given. This assumes USFM output has the iterator stop condition
		/// When the length is overstepped; exact should be true if this is the case else false
		/// </summary>
		public static bool SeekUsfmPosition(IMarkupPointer pointer, int pos, IMarkupPointer stopAt = null, Func<string, bool?> userClassNameFilter = null)
		{
			// Builds USFM only up to pos characters, which leaves the pointer at that USFM offset.
			// The string that is built is thrown away.
			GetUsfmAfter(pointer, stopAt, UsfmHtmlUtilities.LegacyPostprocessUsfm, pos, out var exact, userClassNameFilter);
			return exact;
		}

		private static bool IsStartOfEditableText(IMarkupPointer pointer)
		{
			pointer.CurrentScope(out var element);
			if (element == null || element.className != "editabletext")
				return false;

			var dummyFetchLen = -1;
			string dummyText;
			// Checks that the pointer is just after the editabletext start tag, with the element
			// entered but no text yet.
			HtmlUtilities.IMarkupPointer_Left(pointer, false, out var ctx, out _, ref dummyFetchLen, out dummyText);

			return ctx == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope;
		}

		private static bool IsElementTextIncluded(quavitra.IHTMLElement scope, Func<string, bool?> userClassNameFilter)
		{
			// The nearest ancestor whose class decides the answer wins. The user filter is asked
			// before the built-in filter at each level, and content with no deciding class is
			// included.
			for (; scope != null; scope = scope.parentElement)
			{
				var filterValue =
					userClassNameFilter?.Invoke(scope.className)
					?? ClassNameFilter(scope.className);

				if (filterValue.HasValue)
					return filterValue.Value;
			}

			return true;
		}

		/// <summary>
		/// If and only if the class clues us in, return true for include, false for exclude, or null to not care
		/// </summary>
		/// <param name="className"></param>
		/// <returns></returns>
		internal static bool? ClassNameFilter(string className)
		{
			// "exclude" is checked first, so a class containing both words excludes.
			if ((className ?? "").Contains("exclude"))
				return false;

			if ((className ?? "").Contains("include"))
				return true;

			return null;
		}

		/// <summary>
		/// Walk up the tree until we find a footnote caller object, then return it
		/// </summary>
		/// <param name="elem">Element to walk up</param>
		/// <returns>Caller element</returns>
		public static quavitra.IHTMLElement GetCallerElement(quavitra.IHTMLElement elem)
		{
			for (; elem != null; elem = elem.parentElement)
			{
				if ((elem.className ?? "").Split(' ').Any(cl => cl == "caller"))
					return elem;
			}

			return null;
		}

		/// <summary>
		/// Get the USFM for an element containing a USFM tag (span.usfm_tag)
		/// </summary>
		/// <param name="elem">Element with span.usfm_tag in className</param>
		/// <returns>USFM tag name</returns>
		public static string ElementToTagName(quavitra.IHTMLElement elem)
		{
			if (elem.className == null)
				return null;

			var clName = elem.className.Split(' ').FirstOrDefault(c => c.StartsWith("usfm_"));
			if (clName == null)
				return null;

			// A colspan holds a range index for markers that are numbered ranges. The class name
			// after the 5-character "usfm_" prefix is the base marker.
			var rangeIndex = ((object)elem.GetAttribute("colspan", 0)).ToString();
			if (!string.IsNullOrEmpty(rangeIndex))
				return ScrStylesheet.RangeMarker(clName.Substring(5), rangeIndex);

			return clName.Substring(5);
		}
	}
}
