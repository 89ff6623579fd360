using System.Text;

namespace Paratext.Data.Terms
{
	/// <summary>Term ids as the terms lists hold them</summary>
	public static class TermExtensions
	{
		/// <summary>The id in the composed form (NFC) the terms lists use, so an id typed or passed in decomposed finds its term</summary>
		public static string NormalizeIdIfNeeded(string termId)
		{
			return termId.IsNormalized(NormalizationForm.FormC) ? termId : termId.Normalize(NormalizationForm.FormC);
		}
	}
}
