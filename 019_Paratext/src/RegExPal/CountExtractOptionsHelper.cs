namespace Paratext.RegExPal
{
	public static class CountExtractOptionsHelper
	{
		/// <summary>
		/// The chosen count/extract options as one line ("Count, Sort, ..."), shown above the
		/// result; extracting is the absence of Count.
		/// </summary>
		public static string ConvertOptionsToString(RunCountExtractOptions options)
		{
			string text = options.ToString();
			return (options & RunCountExtractOptions.Count) != 0 ? text : "Extract" + (options == 0 ? "" : ", " + text);
		}
	}
}
