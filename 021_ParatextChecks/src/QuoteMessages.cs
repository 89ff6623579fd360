/*
 * Builds the localized message objects that the quotation check reports, mapping each Msg id and
 * its loosely typed details to text and a MessageId. Text checks the count and runtime types of
 * the details for its case, formats the marks and code points into a localized template, and
 * returns an InventoryMessage. Error cases carry specific Quot_ ids, while the Trace_ cases return
 * step-by-step nesting notes tagged MessageId.None. ContinuerLevel supplies similar labels for
 * continuer depths, and CoalesceEquivalentQuoteTypes changes a caller's set of quote types in
 * place so that Generic counts as Primary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Checking;
using GlyssenCharacters;
using PtxUtils;
using UnicodeHelper;

namespace Paratext.Checks
{
	public class QuoteMessages
	{
		/// <summary>
		/// Three nesting depths of quote continuers, in order from the outermost to the third
		/// level; ContinuerLevel turns each into its label.
		/// </summary>
		public enum ContinuerLevels
		{
			TopLevel,
			Inner,
			InnerInner
		}

		/// <summary>
		/// Message ids accepted by Text; each id expects its own number and types of details,
		/// checked inside its switch case.
		/// </summary>
		public enum Msg
		{
			NoOpener,
			NoCloser,
			NoCloserForAlternate,
			QuoteOpenTooLong,
			NoContinuer,
			NoContinuerOrNotClosed,
			WrongUseOfClosingQuote,
			Opened,
			QuoteMissing,
			QuoteOrQuoteQuoteMissing,
			AlternateQuoteRequired,
			PrimaryQuoteRequired,
			UnexpectedQuote,
			MissingExpectedQuote,
			IncorrectWhitespaceAfterQuote,
			IncorrectWhitespaceBeforeQuote,
			MissingWhitespaceAfterQuote,
			MissingWhitespaceBeforeQuote,
			UnexpectedWhitespaceAfterQuote,
			UnexpectedWhitespaceAfterContinuer,
			UnexpectedWhitespaceBeforeQuote,
			Trace_InnerInnerCloser,
			Trace_InnerCloser,
			Trace_Closer,
			Trace_InnerInnerOpener,
			Trace_InnerOpener, 
			Trace_Opener,
			Trace_InnerCloser_StillOpen,
			Trace_Closer_StillOpen,
			Trace_InnerInnerCloser_NotOpen,
			Trace_InnerCloser_NotOpen, 
			Trace_Closer_NotOpen,
			Trace_InnerInnerOpener_AlreadyOpen,
			Trace_InnerOpener_AlreadyOpen,
			Trace_Opener_AlreadyOpen,
			Trace_InnerOpener_NotOpen,
			Trace_InnerInnerOpener_NotOpen
		}

		/// <summary>
		/// Returns a localized label for the given depth, or an empty string for any value outside
		/// the three defined members, such as an integer cast to the enum.
		/// </summary>
		public static string ContinuerLevel(ContinuerLevels level)
		{
			switch (level)
			{
				case ContinuerLevels.TopLevel:
					return NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_1", "..... First-level quote continuer");
				case ContinuerLevels.Inner:
					return NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_2", "..... Second-level quote continuer");
				case ContinuerLevels.InnerInner:
					return NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_3", "..... Third-level quote continuer");
			}

			return "";
		}

		/// <summary>
        /// Gets the message corresponding to the specified message id and (possibly zero) details objects.
		/// </summary>
		public static InventoryMessage Text(Msg id, params object[] details)
		{
			// Holds a chosen template or finished text for the cases that build their wording in
			// steps before formatting it.
			string msg = "";

			// Each case either returns a message or breaks; a break falls through to the
			// ArgumentException at the end, so details of the wrong shape throw rather than yield
			// a message.
			switch (id)
			{
				case Msg.WrongUseOfClosingQuote:
					// Only the first detail is used and it is cast to string, so a non-string
					// value there throws InvalidCastException instead of reaching the
					// ArgumentException.
					if (details != null && details.Length >= 1)
					{
						string s = ((string)details[0]).ToHexString().Trim();
						return new InventoryMessage(
							string.Format(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_4", @"Closing quote [ {0} ] found as a word medial character. Sometimes caused when a closing quote is incorrectly used as an apostrophe"), s),
							MessageId.Quot_WordMedialCloser);
					}
					break;
				case Msg.NoOpener:
					// Needs exactly two details: a bool that picks the wording which also names
					// apostrophe misuse, then the closing mark itself.
					if (details != null && details.Length == 2)
					{
						if (details[0] is bool checkQuoteType)
						{
							// Takes the text of a QuotationMarkToken first and otherwise a plain
							// string; any other type leaves s null, so the case breaks and throws.
							string s = (details[1] as QuotationMarkToken)?.Tts.Text ?? details[1] as string;
							if (s != null)
							{
								return new InventoryMessage(
									string.Format(
									    checkQuoteType ? 
									    NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_5", "Closing quote [ {0} ] found without matching opening. Caused by a missing opening quote, a missing continuer, a closing quote mark used as an apostrophe, or incorrectly defined continuer rules") : 
									    NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_6", "Closing quote [ {0} ] found without matching opening. Caused by a missing opening quote, a missing continuer, or incorrectly defined continuer rules"),
										s.ToHexString()), MessageId.Quot_CloserUnexpected);
							}
						}
					}
					break;
				// Ignores any details and always returns the same wording.
				case Msg.NoCloser:
					// Varying depths for this are commonly reported at the very end of a text file when the
					// final quote is missing its closing pair. Everything to this point may be fine.
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_7", "Opening quote mark found without matching closing quote mark"), MessageId.Quot_OpenerUnexpected);
				case Msg.NoCloserForAlternate:
					// Expects the level as an int in details[0] and the primary and alternate
					// marks as strings; details[2] is cast without a type check. For example (2,
					// primary, alternate) picks the second-level wording.
					if (details != null && details.Length == 3 && details[0] is int && details[1] is string)
					{
						// A level other than 1, 2 or 3 leaves msg empty, so string.Format returns
						// empty text and the message is still returned.
						switch ((int) details[0])
						{
							case 1:
								msg = NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_8", "A first-level primary quote [ {0} ] opened, but first-level alternate quote [ {1} ] already open");
								break;
							case 2:
								msg = NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_9", "A second-level primary quote [ {0} ] opened, but second-level alternate quote [ {1} ] already open");
								break;
							case 3:
								msg = NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_10", "A third-level primary quote [ {0} ] opened, but third-level alternate quote [ {1} ] already open");
								break;
						}

						string primaryMark = ((string) details[1]).ToHexString().Trim();
						string alternateMark = ((string) details[2]).ToHexString().Trim();

						return new InventoryMessage(
							string.Format(msg, primaryMark, alternateMark),
							MessageId.Quot_OpenAfterAlternate);
					}
					break;
				case Msg.QuoteOpenTooLong:
					// Without exactly one string detail this falls back to the wording without a
					// verse instead of throwing; with "5" it reads "possibly missing before verse
					// 5".
					if (details == null || details.Length != 1 || !(details[0] is string))
					{
						return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_11", "Closing quote mark is possibly missing in this verse"), MessageId.Quot_VerseUnexpected);
					}
					else
					{
						return new InventoryMessage(string.Format(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_12", "Closing quote mark is possibly missing before verse {0}"), details[0]), MessageId.Quot_VerseUnexpected);
					}
				case Msg.NoContinuerOrNotClosed:
					// Needs at least one detail and all of them strings; they are joined with
					// single spaces, so ("a", "b") shows as [a b].
					if (details != null && details.Length >= 1 && !details.Any(d => !(d is string)))
					{
						return new InventoryMessage(
							string.Format(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_13", "Expected continuers [{0}] are missing OR quote not closed; see preceding message"),
								string.Join(" ", details)), MessageId.Quot_ContinuerMissingOrNotClosed);
					}

					break;
				case Msg.NoContinuer:
					// Same detail rule as the previous case, but with wording that does not
					// mention an unclosed quote.
					if (details != null && details.Length >= 1 && !details.Any(d => !(d is string)))
					{
						return new InventoryMessage(
							string.Format(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_14", "Expected continuers [{0}] are missing; see preceding message"),
								string.Join(" ", details)), MessageId.Quot_ContinuerMissing);
					}

					break;
				case Msg.Opened:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_15", "Quote opened; see following message for error"), MessageId.Quot_OpenedError);
				case Msg.QuoteMissing:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_16", "Second-level quote mark found without a preceding first-level quote"), MessageId.Quot_Level2Unexpected);
				case Msg.QuoteOrQuoteQuoteMissing:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_17", "Third-level quote mark found without a preceding second-level quote"), MessageId.Quot_Level3Unexpected);
				case Msg.AlternateQuoteRequired:
					// details[0] is the alternate opener, shown as it is; details[1] is the closer
					// found; details[2] is the expected closer and may be null.
					if (details != null && details.Length >= 3)
					{
						string alternateOpener = details[0].ToString();
						string foundCloser = details[1].ToString().ToHexString();
						string expectedCloser = details[2]?.ToString();
						// A null or empty expected closer selects wording saying no closer was
						// expected, and only two placeholders are filled.
						if (string.IsNullOrEmpty(expectedCloser))
							return new InventoryMessage(
								string.Format(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_18", "Quote opened with alternate quote mark [{0}]. No closing quote mark expected, but normal closing quote mark [{1}] found"), alternateOpener, foundCloser),
								MessageId.Quot_PrimQuotMarkFoundButAltExpected);
						expectedCloser = expectedCloser.ToHexString();
						// The template puts the expected closer at {2} before the found closer at
						// {1}, so the argument order differs from the order in the text.
						return new InventoryMessage(
							string.Format(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_19", "Quote opened with alternate quote mark [{0}]. Expected closing alternate quote mark [{2}], but normal closing quote mark [{1}] found"), alternateOpener, foundCloser, expectedCloser),
							MessageId.Quot_PrimQuotMarkFoundButAltExpected);
					}
					break;
				case Msg.PrimaryQuoteRequired:
					// Both marks are inserted as given, without the ToHexString step that other
					// cases apply.
					if (details != null && details.Length >= 2)
					{
						return new InventoryMessage(
							string.Format(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_20", "Alternate quote mark [{0}] found when normal quote mark [{1}] expected"), details[0], details[1]),
							MessageId.Quot_AltQuotMarkFoundButPrimExpected);
					}
					break;
				case Msg.UnexpectedQuote:
					// This case never throws: with details they are joined by " / ", so ("a", "b")
					// shows as [a / b]; with none it uses the wording about other texts.
					msg = (details != null && details.Any()) ?
						string.Format(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_21", "Quote mark found where it possibly should not occur [{0}]"), string.Join(" / ", details)) :
						NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_22", "Quote mark found in a verse where it is not used in other texts");
					return new InventoryMessage(msg, MessageId.Quot_UnexpectedQuote);
				case Msg.MissingExpectedQuote:
					msg = (details != null && details.Any()) ?
						string.Format(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_23", "Quote mark missing where it possibly should occur [{0}]"), string.Join(" / ", details)) :
						NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_24", "Quote mark missing where it possibly should occur");
					return new InventoryMessage(msg, MessageId.Quot_MissingExpectedQuote);
				case Msg.IncorrectWhitespaceAfterQuote:
				case Msg.IncorrectWhitespaceBeforeQuote:
					// The before and after variants share one shape: two chars, which are
					// formatted as U+ with at least four uppercase hex digits, so a char of value
					// 160 shows as U+00A0.
					if (details != null && details.Length == 2)
					{
						if (details[0] is char quoteChar)
						{
                            if (details[1] is char wsChar)
                            {
								// Only the template differs between the two ids; the arguments and
								// MessageId are the same for both.
								msg = id == Msg.IncorrectWhitespaceAfterQuote ?
									NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_IncorrectWSAfter", "Expected whitespace [{0}] is missing after quote mark; other whitespace found: [{1}]") :
									NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_IncorrectWSBefore", "Expected whitespace [{0}] is missing before quote mark; other whitespace found: [{1}]");
								msg = string.Format(msg, $"U+{(int) quoteChar:X4}", $"U+{(int) wsChar:X4}");
								return new InventoryMessage(msg, MessageId.Quot_IncorrectWhitespace);
							}
						}
					}
					break;
				case Msg.MissingWhitespaceAfterQuote:
				case Msg.MissingWhitespaceBeforeQuote:
					// Here the first detail is the whitespace char, shown as a code point, and the
					// second is context text inserted unchanged.
					if (details != null && details.Length == 2)
					{
						if (details[0] is char wsChar)
						{
							if (details[1] is string text)
							{
								msg = id == Msg.MissingWhitespaceAfterQuote ?
									NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_MissingWSAfter", "Expected whitespace [{0}] is missing after quote mark: {1}") :
									NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_MissingWSBefore", "Expected whitespace [{0}] is missing before quote mark: {1}");
								msg = string.Format(msg, $"U+{(int) wsChar:X4}", text);
								return new InventoryMessage(msg, MessageId.Quot_MissingWhitespace);
							}
						}
					}
					break;
				case Msg.UnexpectedWhitespaceAfterQuote:
				case Msg.UnexpectedWhitespaceAfterContinuer:
				case Msg.UnexpectedWhitespaceBeforeQuote:
					// Three ids share one shape, a single whitespace char, and the id only picks
					// which of three templates is used.
					if (details != null && details.Length == 1)
					{
						if (details[0] is char wsChar)
						{
							msg = id == Msg.UnexpectedWhitespaceBeforeQuote ?
								NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_UnexpectedWSBefore", "Closing quote mark preceded by unexpected whitespace: {0}{1}") : id == Msg.UnexpectedWhitespaceAfterQuote ? 
									NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_UnexpectedWSAfterQuote", "Opening quote mark followed by unexpected whitespace: {0}{1}") :
									NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_UnexpectedWSAfterContinuer", "Continuing quote mark followed by unexpected whitespace: {0}{1}");
							// The second placeholder stays empty unless the char is known to the
							// auto-replace adapter, so the text ends right after the code point.
							string autoReplaceMsgPart = "";
							// When the adapter recognizes the char, its entry name is appended in
							// parentheses, giving text like "U+00A0 (name)".
							if (Paratext.Data.AutoReplace.AutoReplaceAdapter.IsAutoReplaceChar((UCodepoint)wsChar,
								out var entry))
							{
								autoReplaceMsgPart = $" ({entry.Name})";
							}

							msg = string.Format(msg, $"U+{(int) wsChar:X4}", autoReplaceMsgPart);
							return new InventoryMessage(msg, MessageId.Quot_UnexpectedWhitespace);
						}
					}
					break;
				// Trace cases take no details and use MessageId.None, which sets them apart from
				// the error messages that carry a specific Quot_ id.
				case Msg.Trace_InnerInnerCloser:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_25", "..... Third-level quote closed"), MessageId.None);
				case Msg.Trace_InnerCloser:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_26", "..... Second-level quote closed"), MessageId.None);
				case Msg.Trace_Closer:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_27", "..... First-level quote closed"), MessageId.None);
				case Msg.Trace_InnerInnerOpener:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_28", "..... Third-level quote opened"), MessageId.None);
				case Msg.Trace_InnerOpener:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_29", "..... Second-level quote opened"), MessageId.None);
				case Msg.Trace_Opener:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_30", "..... First-level quote opened"), MessageId.None);
				// The StillOpen and NotOpen variants describe a close or open that does not match
				// the current nesting depth rather than a clean step.
				case Msg.Trace_InnerCloser_StillOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_31", "..... Second-level quote closed, but third-level quote still open"), MessageId.None);
				case Msg.Trace_Closer_StillOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_32", "..... First-level quote closed, but second-level quote still open"), MessageId.None);
				case Msg.Trace_InnerInnerCloser_NotOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_33", "..... Third-level quote closed without an opening third-level quote mark"), MessageId.None);
				case Msg.Trace_InnerCloser_NotOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_34", "..... Second-level quote closed without an opening second-level quote mark"), MessageId.None);
				case Msg.Trace_Closer_NotOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_35", "..... First-level quote closed without an opening first-level quote mark"), MessageId.None);
				case Msg.Trace_InnerInnerOpener_AlreadyOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_36", "..... Third-level quote opened, but third-level quote already open"), MessageId.None);
				case Msg.Trace_InnerOpener_AlreadyOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_37", "..... Second-level quote opened, but second-level quote already open"), MessageId.None);
				case Msg.Trace_Opener_AlreadyOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_38", "..... First-level quote opened, but first-level quote already open"), MessageId.None);
				case Msg.Trace_InnerOpener_NotOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_39", "..... Second-level quote opened, but no first-level quote open"), MessageId.None);
				case Msg.Trace_InnerInnerOpener_NotOpen:
					return new InventoryMessage(NetLoc.Localizer.Str("ProcessQuotationRelatedTokens_40", "..... Third-level quote opened, but no second-level quote open"), MessageId.None);
			}

			// Reached both by an id that has no case and by a case above whose details did not
			// match the expected shape.
			throw new ArgumentException("Unhandled message " + id);
		}

		/// <summary>
		/// Coalesces QuoteTypes that are closely enough related that we don't want to cause
		/// an error.
		/// </summary>
		internal static void CoalesceEquivalentQuoteTypes(HashSet<QuoteType> qtSet)
		{
			// Currently, all we do is consider generic as the same as primary.
			if (qtSet.Contains(QuoteType.Generic))
			{
				// If Primary is already present, Add does nothing, so a set holding both Generic
				// and Primary ends up with only Primary.
				qtSet.Remove(QuoteType.Generic);
				qtSet.Add(QuoteType.Primary);
			}
	}
	}
}
