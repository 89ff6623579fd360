using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using UnicodeHelper;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Base class for quotation checks, containing the common errors that we were checking, before we added the
	/// quotation types errors, at which point these two flavors ended up being quite different in some ways.
	/// </summary>
	public abstract class QuotationCheckBase : ScriptureInventoryBase
	{
		public override CheckDataFormat NeededFormat
		{
			get { return CheckDataFormat.TextTokens; }
		}

		public override bool SetupComplete
		{
			get { return checksDataSource.GetParameterValue("Quotes").Trim(' ') != ""; }
		}

		public override string LocalizedSetupCommand
		{
			get
			{
				return NetLoc.Localizer.Str("QuotationCheckBase_1", "'Project > Project settings > Quotation rules'");
			}
		}

		public override void Initialize(ChecksDataSource source)
		{
			checksDataSource = source;
		}

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			List<TextTokenSubstring> references = GetReferences(source.TextTokens, "");
			foreach (TextTokenSubstring tts in references.Where(tts => !IsValid(tts.InventoryText)))
			{
				// Problems without inventory text, and whitespace problems, show only the message,
				// prefixed with "#".
				string errorText = (tts.InventoryText?.Length > 0 && !IsQuotationWhitespaceError(tts.Message.Id)) ?
					(tts.Message.Text + ": ||" + tts.InventoryText + "||") : "#" + tts.Message.Text;
				ParatextTextToken paratextTextToken = (ParatextTextToken)tts.Token;
				// Messages with MessageId.None are context traces, so they are recorded as
				// whole-verse items, not errors.
				recordError.RecordError(paratextTextToken, tts.Offset, tts.Length, Type, errorText, tts.Message.Id, tts.Message.Id != MessageId.None ? VerseListItemType.Error : VerseListItemType.WholeVerse);
			}
		}

		public override List<CMSOption> InventoryOptions
		{
			get { return null; }
		}

		/// <summary>
		/// Paragraphs in these styles, and the character runs that follow them, are skipped until
		/// the next paragraph start.
		/// </summary>
		readonly string[] ignoredParagraphStyles = { "sr", "mr", "r", "iot", "io", "io1", "io2", "io3", "io4" };

		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			CharacterCategorizer characterCategorizer = checksDataSource.CharacterCategorizer;
			var result = new List<TextTokenSubstring>();

			QuotationMarkInfo quotationMarkInfo;
			try
			{
				quotationMarkInfo = checksDataSource.ScrText.QuotationMarkInfo;
			}
			catch (InvalidQuoteSettingsException e)
			{
				throw new RequiredCheckSettingsMissingException(e.Message);
			}

			// QuotationTypes owns the unexpected and missing-expected messages, while Quotation
			// owns all others. So the two checks never report the same problem.
			Func<TextTokenSubstring, bool> include = t => (desiredKey == "" || desiredKey == t.InventoryText) &&
					((t.Message.Id == MessageId.Quot_UnexpectedQuote || t.Message.Id == MessageId.Quot_MissingExpectedQuote) ?
					CheckType.QuotationTypes : CheckType.Quotation) == this.Type;
			IQuotationRelatedTokensProcessor mainProcessor = GetProcessor(characterCategorizer, quotationMarkInfo, include, result);
			List<TextTokenSubstring> auxiliaryProblemList = GetAuxiliaryProblemList() ?? result;
			// Aux processors report only for the Quotation check. For QuotationTypes they produce
			// nothing.
			Func<TextTokenSubstring, bool> auxIncludeCheck = Type == CheckType.Quotation ? include : t => false;
			QuotationCheckProcessor auxiliaryProcessor = new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationMarkInfo,
				auxIncludeCheck, auxiliaryProblemList);
			bool inSideBar = false;
			bool inFootnote = false;
			bool inheritingStyle = false;
			// Verse markers become quote boundaries only when a continuer rule ends in "/v".
			bool includeVerseMarkers = quotationMarkInfo.ContinueAt.Any(c => c.EndsWith("/v", StringComparison.Ordinal));
			QuotationCheckProcessor sectionProcessor = new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationMarkInfo,
				auxIncludeCheck, auxiliaryProblemList);
			QuotationCheckProcessor footnoteProcessor = new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationMarkInfo,
				auxIncludeCheck, auxiliaryProblemList);
			QuotationCheckProcessor figureProcessor = new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationMarkInfo,
				auxIncludeCheck, auxiliaryProblemList);

			foreach (var tok in tokens)
			{
				if (tok.IsParagraphStart)
					inheritingStyle = ignoredParagraphStyles.Contains(tok.StyleName);

				// When we see the next sidebar marker, finalize any left-over stuff from the previous one.
				// When we see the next footnote or scripture text token, check the footnote text for left-overs.
				// Handle quote counts for sections separately.
				if (inheritingStyle)
					continue;

				if (tok.StyleName == "fig")
				{
					// Figure text has its own nesting state. Moving to another kind of content
					// first closes any open footnote and section state.
					FinalizeNonVerseMarkers(footnoteProcessor, sectionProcessor, figureProcessor);
					figureProcessor.ProcessToken(tok);
					continue;
				}

				if (tok.TextType == TextType.NoteText)
				{
					// Footnotes are not closed here, so consecutive note tokens keep the same
					// nesting until the next note start.
					FinalizeNonVerseMarkers(null, sectionProcessor, figureProcessor);
					if (tok.IsNoteStart)
					{
						footnoteProcessor.ProcessCurrentResults();
						footnoteProcessor.FinalizeResult();
						// Inside cross references (\x), only \xq quoted text is checked.
						inFootnote = tok.StyleName == "x";
					}

					if (!inFootnote || tok.StyleName == "xq")
						footnoteProcessor.ProcessToken(tok);
				}

				ParatextTextToken paratextToken = (ParatextTextToken)tok;
				if (paratextToken.TextType == TextType.Section && paratextToken.IsPublishable && paratextToken.IsParagraphStart)
				{
					FinalizeNonVerseMarkers(footnoteProcessor, sectionProcessor, figureProcessor);
					sectionProcessor.ProcessToken(tok);
					// Publishable section headings also act as boundaries in the main nesting.
					mainProcessor.CreateMarkerToken(tok);
				}
				else if (tok.TextType == TextType.ScriptureText || tok.TextType == TextType.Other)
				{
					FinalizeNonVerseMarkers(footnoteProcessor, sectionProcessor, figureProcessor);
					// sidebars don't begin with "\p", so we do the check for "final" quotation marks as the first string
					// in each sidebar paragraph
					if (tok.InSideBar)
					{
						auxiliaryProcessor.ProcessToken(tok);
						inSideBar = true;
					}
					else
					{
						// Leaving a sidebar closes its nesting state before main text resumes.
						if (inSideBar)
						{
							auxiliaryProcessor.ProcessCurrentResults();
							auxiliaryProcessor.FinalizeResult();
							inSideBar = false;
						}

						mainProcessor.ProcessToken(tok);
					}
				}
				else if (paratextToken.TextType == TextType.ChapterNumber)
				{
					mainProcessor.CreateMarkerToken(paratextToken);
				}
				else if (tok.TextType == TextType.VerseNumber)
				{
					if (includeVerseMarkers)
						mainProcessor.CreateMarkerToken(paratextToken);
					mainProcessor.AddVerseNumberToken(tok);
				}
			}

			// Both aux processors and the main processor must be flushed, or quotes still open at
			// the end of the book are never reported.
			FinalizeNonVerseMarkers(footnoteProcessor, sectionProcessor, figureProcessor);
			mainProcessor.ProcessCurrentResults();
			mainProcessor.FinalizeResult();

			auxiliaryProcessor.ProcessCurrentResults();
			auxiliaryProcessor.FinalizeResult();
			return result;
		}

		/// <summary>
		/// Subclasses can define a subclass of QuotationCheckProcessor with special behavior for a particular project.
		/// </summary>
		protected virtual IQuotationRelatedTokensProcessor GetProcessor(CharacterCategorizer characterCategorizer, QuotationMarkInfo quotationMarkInfo,
			Func<TextTokenSubstring, bool> include, List<TextTokenSubstring> quotationProblems)
		{
			return new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationMarkInfo, include, quotationProblems,
				!checksDataSource.SbaContentOnly);
		}

		/// <summary>
		/// Gets the list that receives the problems found by the auxiliary processors. When null is returned, these
		/// problems go into the main results.
		/// </summary>
		protected virtual List<TextTokenSubstring> GetAuxiliaryProblemList()
		{
			return new List<TextTokenSubstring>();
		}

		/// <summary>
		/// Wraps up quotation errors in non-verse markers, if any errors were stored in the appropriate buffer.
		/// </summary>
		private static void FinalizeNonVerseMarkers(QuotationCheckProcessor footnoteProcessor,
			QuotationCheckProcessor sectionProcessor, QuotationCheckProcessor figureProcessor)
		{
			if (footnoteProcessor != null)
			{
				footnoteProcessor.ProcessCurrentResults();
				footnoteProcessor.FinalizeResult();
			}
			if (sectionProcessor != null)
			{
				sectionProcessor.ProcessCurrentResults();
				sectionProcessor.FinalizeResult();
			}
			if (figureProcessor != null)
			{
				figureProcessor.ProcessCurrentResults();
				figureProcessor.FinalizeResult();
			}
		}

		/// <summary>
		/// This affects whether we add a "#" in front of the specified error.
		/// </summary>
		private bool IsQuotationWhitespaceError(Enum<MessageId> messageId)
		{
			return messageId == MessageId.Quot_MissingWhitespace || messageId == MessageId.Quot_IncorrectWhitespace ||
				messageId == MessageId.Quot_UnexpectedWhitespace;
		}
	}
}
