using Paratext.Data;

namespace Paratext.Checks
{
	/// <summary>
	/// A processor that the quotation checks feed with the text tokens of the main text, in order, and
	/// then ask to work out and give their results (see <see cref="ProcessQuotationRelatedTokens"/>).
	/// </summary>
	public interface IQuotationRelatedTokensProcessor
	{
		void ProcessToken(ITextToken tok);

		void AddVerseNumberToken(ITextToken tok);

		void CreateMarkerToken(ITextToken tok);

		void ProcessCurrentResults();

		void FinalizeResult();
	}
}
