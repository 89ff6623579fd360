/*
 * Collects quotation problems into a shared result list through an include filter, and can
 * surround each error with trace entries as context. When the VerboseQuotes parameter is "Yes", up
 * to five traces before an error are buffered and output with it, and up to five traces after it
 * are output directly. Trace entries carry MessageId.None, which QuotationCheckBase.Run records as
 * whole-verse items.
 */
using System;
using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Add this to the kinds of quotation processors that whose "ProcessToken" or "ProcessNote", for the purposes
	/// of checks, can return trace messages
	/// </summary>
	public class QuotationCheckProcessor: ProcessQuotationRelatedTokens, IQuotationRelatedTokensProcessor
	{
		readonly int precedingContextMax;
		readonly int followingContextMax;
		/// <summary>
		/// Counts the traces output since the last error. Starting it at the maximum means no
		/// following context is output before the first error.
		/// </summary>
		int followingContextInd;
		readonly Func<TextTokenSubstring, bool> include;
		readonly List<TextTokenSubstring> result;
		readonly List<QuotationMarkToken> precedingContext = new List<QuotationMarkToken>();

		public QuotationCheckProcessor(ChecksDataSource source, CharacterCategorizer characterCategorizer,
			QuotationMarkInfo categorizer, Func<TextTokenSubstring, bool> include,
			List<TextTokenSubstring> result, bool isForScriptureContent = false)
			: base(source, characterCategorizer, categorizer, isForScriptureContent)
		{
			this.include = include ?? throw new ArgumentNullException(nameof(include));
			this.result = result;
			if (source.GetParameterValue("VerboseQuotes") == "Yes")
			{
				precedingContextMax = 5;
				followingContextMax = 5;
			}

			followingContextInd = followingContextMax;
		}

		protected override void PrintTrace(QuotationRelatedToken qmTok, QuoteMessages.ContinuerLevels message)
		{
			HandlePrecedingMissingQuotesOrClosers(qmTok);
			PrintTrace(qmTok, new InventoryMessage(QuoteMessages.ContinuerLevel(message), MessageId.None, null));
		}

		protected override void PrintTrace(QuotationRelatedToken qmTok, QuoteMessages.Msg message)
		{
			HandlePrecedingMissingQuotesOrClosers(qmTok);
			PrintTrace(qmTok, QuoteMessages.Text(message));
		}

		protected override void PrintError(QuotationRelatedToken qrTok, InventoryMessage message)
		{
			// In a scenario such as " and “"
			// the first quotation will not raise an error (since a closing quotation mark is not strictly required at the end of a chapter),
			// so the matching error, initially marked as an "opener" to the quotation, should not be included as a preceding error.
			if (message.Id != MessageId.Quot_MissingExpectedQuote)
			{
				HandlePrecedingMissingQuotesOrClosers(qrTok);
			}

			// The first message on a substring wins. If the filter rejects it, the message is
			// cleared and the method returns before followingContextInd is reset, so no
			// following-context window opens.
			if (qrTok.Tts.Message == null)
			{
				qrTok.Tts.Message = message;
				if (include(qrTok.Tts))
					OutputPrecedingContextAndError(qrTok);
				else
				{
					qrTok.Tts.Message = null;
					return;
				}
			}
			else if (message.Id != MessageId.Quot_VerseUnexpected)
			{
				// A substring already holding a verse-unexpected message gets a copy carrying the
				// new message, so both are reported. Any other existing message blocks the new
				// one.
				if (qrTok is QuotationMarkToken quotationMarkToken && qrTok.Tts.Message.Id == MessageId.Quot_VerseUnexpected)
				{
					TextTokenSubstring oldTts = qrTok.Tts;
					qrTok = new QuotationMarkToken(
						new TextTokenSubstring(oldTts.Token, oldTts.Offset, oldTts.Length),
						quotationMarkToken.Level);
					qrTok.Tts.Message = message;
					OutputPrecedingContextAndError(qrTok);
				}
			}

			followingContextInd = 0;
		}

		private void PrintPrecedingContext()
		{
			foreach (QuotationMarkToken pcToken in precedingContext)
			{
				OutputError(pcToken);
			}

			precedingContext.Clear();
		}

		private void OutputError(QuotationRelatedToken qrTok)
		{
			if (include(qrTok.Tts))
				result.Add(qrTok.Tts);
		}

		private void OutputPrecedingContextAndError(QuotationRelatedToken qrTok)
		{
			PrintPrecedingContext();
			OutputError(qrTok);
		}

		private void PrintTrace(QuotationRelatedToken qmTok, InventoryMessage message)
		{
			var newQmTok = new QuotationMarkToken(
				new TextTokenSubstring(qmTok.Tts.Token, qmTok.Tts.Offset, qmTok.Tts.Length)
				{ Message = message },
				quotationCategorizer);
			// Inside the window after an error, traces go straight out and the preceding buffer is
			// emptied. Otherwise they are kept, dropping the oldest beyond the maximum; for
			// example, with a maximum of 5, six traces before an error leave the last five.
			if (followingContextInd < followingContextMax)
			{
				OutputError(newQmTok);
				followingContextInd++;
				precedingContext.Clear();
				return;
			}

			if (precedingContextMax == 0)
				return;

			if (precedingContext.Count >= precedingContextMax)
				precedingContext.RemoveAt(0);
			precedingContext.Add(newQmTok);
		}
	}
}
