/*
 * Maps each QuoteType to a localized label for display, with English fallback text for each key.
 */
using System;
using GlyssenCharacters;
using NetLoc;

namespace Paratext.Checks
{
	static class QuoteTypeUiStrings
	{
		public static string GetLocalizedString(this QuoteType type)
		{
			switch (type)
			{
				case QuoteType.Normal:
				// Interruptions show the same "Normal" label as ordinary quotes.
				case QuoteType.Interruption:
					return Localizer.Str("QuoteTypeUiStrings_1", "Normal");
				case QuoteType.Continuation:
					return Localizer.Str("QuoteTypeUiStrings_2", "Continued quotation");
				case QuoteType.SelfQuote:
					return Localizer.Str("QuoteTypeUiStrings_3", "Self quote");
				case QuoteType.Indirect:
					return Localizer.Str("QuoteTypeUiStrings_4", "Indirect");
				case QuoteType.Potential:
					return Localizer.Str("QuoteTypeUiStrings_5", "Potential");
				case QuoteType.Hypothetical:
					return Localizer.Str("QuoteTypeUiStrings_6", "Hypothetical");
				case QuoteType.OtherSource:
					return Localizer.Str("QuoteTypeUiStrings_7", "Quotation from another source");
				default:
					// Any value without a case, including a cast integer, throws here instead of
					// returning a label.
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}
	}
}
