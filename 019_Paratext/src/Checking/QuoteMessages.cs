/*
 * Supplies the localized wording and message ids for the quotation check: one enum names each
 * continuer level, another names every error and trace message, and static lookups turn them into
 * strings or InventoryMessage objects. ProcessQuotationRelatedTokens inherits from this class and
 * reports through Text. It also builds its missing-continuer message by joining the
 * ContinuerExpected and NoContinuer texts around a bracketed list of the expected marks.
 */
using NetLoc;
using Paratext.Data.Checking;

namespace Paratext.Checking
{
	/// ----------------------------------------------------------------------------------------
	public class QuoteMessages
	{
		/// ------------------------------------------------------------------------------------
		public enum ContinuerLevels
		{
			/// <summary>
			/// MatchContinuers casts the position of each matched continuer (0, 1, 2) to this enum,
			/// so the order must stay top level, inner, inner-inner.
			/// </summary>
			TopLevel,
			Inner,
			InnerInner
		};

		/// ------------------------------------------------------------------------------------
		public static string ContinuerLevel(ContinuerLevels level)
		{
			// Any integer cast to this enum beyond the three named values, such as
			// (ContinuerLevels)3, falls through to the empty string rather than throwing.
			switch (level)
			{
				case ContinuerLevels.TopLevel:
					return Localizer.Str("..... Quote continuer");
				case ContinuerLevels.Inner:
					return Localizer.Str("..... Quote in quote continuer");
				case ContinuerLevels.InnerInner:
					return Localizer.Str("..... Quote in quote in quote continuer");
			}

			return "";
		}

		/// ------------------------------------------------------------------------------------
		public enum Msg
		{
			/// <summary>
			/// Values up to PrimaryQuoteRequired are user-facing errors with their own MessageId;
			/// the Trace_ values describe how a mark changed the open levels.
			/// </summary>
			NoOpener,
			NoCloser,
			ContinuerExpected,
			NoContinuer,
			Opened,
			QuoteMissing,
			QuoteOrQuoteQuoteMissing,
			AlternateQuoteRequired,
			PrimaryQuoteRequired,

			/// <summary>
			/// Each trace name pairs an action with the state it met: StillOpen means a deeper
			/// level was still open at a closer, NotOpen means no matching level was open, and
			/// AlreadyOpen means the same level was opened again.
			/// </summary>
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

		/// ------------------------------------------------------------------------------------
		public static InventoryMessage Text(Msg id)
		{
			// Builds a new InventoryMessage and localizes its string on every call.
			switch (id)
			{
				case Msg.NoOpener:
					return new InventoryMessage(
						Localizer.Str("Closing quote found without matching opening. Sometimes caused by missing continuers"),
						MessageId.Quot_CloserUnexpected
					);

				case Msg.NoCloser:
					return new InventoryMessage(
						Localizer.Str("Opening quote found without matching closing"),
						MessageId.Quot_OpenerUnexpected
					);

				// This text is only a prefix: MissingContinuers appends "[", the needed continuers
				// joined by spaces, "]." and then the NoContinuer text, so with continuers A and B
				// the English message reads "Expected[A B].Continuers are missing...".
				case Msg.ContinuerExpected:
					return new InventoryMessage(
						Localizer.Str("Expected"),
						MessageId.Quot_ContinuerExpected
					);

				case Msg.NoContinuer:
					return new InventoryMessage(
						Localizer.Str("Continuers are missing OR quote not closed - see preceding message for start"),
						MessageId.Quot_ContinuerMissingOrNotClosed
					);

				// MissingContinuers prints this at the still-open quote just before the
				// ContinuerExpected message at the paragraph marker, which is why it points to the
				// following message.
				case Msg.Opened:
					return new InventoryMessage(
						Localizer.Str("Quote opened - see following message for error"),
						MessageId.Quot_OpenedError
					);

				case Msg.QuoteMissing:
					return new InventoryMessage(
						Localizer.Str("'Quote in Quote' without a quotation mark"),
						MessageId.Quot_Level2Unexpected
					);

				case Msg.QuoteOrQuoteQuoteMissing:
					return new InventoryMessage(
						Localizer.Str("'Quote in Quote in Quote' without a quotation mark or 'Quote in Quote'"),
						MessageId.Quot_Level3Unexpected
					);

				case Msg.AlternateQuoteRequired:
					return new InventoryMessage(
						Localizer.Str("A Primary quotation mark was found when an Alternate quotation mark was expected"),
						MessageId.Quot_PrimQuotMarkFoundButAltExpected
					);

				case Msg.PrimaryQuoteRequired:
					return new InventoryMessage(
						Localizer.Str("An Alternate quotation mark was found when a Primary quotation mark was expected"),
						MessageId.Quot_AltQuotMarkFoundButPrimExpected
					);

				// Trace messages carry MessageId.None and differ only by their text.
				case Msg.Trace_InnerInnerCloser:
					return new InventoryMessage(Localizer.Str("..... Quote in quote in quote closed"), MessageId.None);

				case Msg.Trace_InnerCloser:
					return new InventoryMessage(Localizer.Str("..... Quote in quote closed"), MessageId.None);

				case Msg.Trace_Closer:
					return new InventoryMessage(Localizer.Str("..... Quote closed"), MessageId.None);

				case Msg.Trace_InnerInnerOpener:
					return new InventoryMessage(Localizer.Str("..... Quote in quote in quote opened"), MessageId.None);

				case Msg.Trace_InnerOpener:
					return new InventoryMessage(Localizer.Str("..... Quote in quote opened"), MessageId.None);

				case Msg.Trace_Opener:
					return new InventoryMessage(Localizer.Str("..... Quote opened"), MessageId.None);

				case Msg.Trace_InnerCloser_StillOpen:
					return new InventoryMessage(Localizer.Str("..... Quote in quote closed -- but quote in quote in quote was still open!"), MessageId.None);

				case Msg.Trace_Closer_StillOpen:
					return new InventoryMessage(Localizer.Str("..... Quote closed -- but quote in quote was still open!"), MessageId.None);

				case Msg.Trace_InnerInnerCloser_NotOpen:
					return new InventoryMessage(Localizer.Str("..... Quote in quote in quote closed -- but no quote in quote in quote was open!"), MessageId.None);

				case Msg.Trace_InnerCloser_NotOpen:
					return new InventoryMessage(Localizer.Str("..... Quote in quote closed -- but no quote in quote was open!"), MessageId.None);

				case Msg.Trace_Closer_NotOpen:
					return new InventoryMessage(Localizer.Str("..... Quote closed -- but no quote was open!"), MessageId.None);

				case Msg.Trace_InnerInnerOpener_AlreadyOpen:
					return new InventoryMessage(Localizer.Str("..... Quote in quote in quote opened -- but quote in quote in quote was already open!"), MessageId.None);

				case Msg.Trace_InnerOpener_AlreadyOpen:
					return new InventoryMessage(Localizer.Str("..... Quote in quote opened -- but quote in quote was already open!"), MessageId.None);

				case Msg.Trace_Opener_AlreadyOpen:
					return new InventoryMessage(Localizer.Str("..... Quote opened -- but quote was already open!"), MessageId.None);

				case Msg.Trace_InnerOpener_NotOpen:
					return new InventoryMessage(Localizer.Str("..... Quote in quote opened -- but no quote was open!"), MessageId.None);

				case Msg.Trace_InnerInnerOpener_NotOpen:
					return new InventoryMessage(Localizer.Str("..... Quote in quote in quote opened -- but no quote in quote was open!"), MessageId.None);
			}

			// Reached only when a Msg value has no case above, so adding a Msg member without a
			// matching case fails here at run time.
			throw new System.ArgumentException("Unhandled message " + id.ToString());
		}
	}
}
