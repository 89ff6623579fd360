namespace Paratext.Data
{
	/// <summary>
	/// The USFM tokens of the project's text, read through its parser (which keeps them until the text changes).
	/// </summary>
	public partial class ScrText
	{
		private ScrParser parser;

		public ScrParser Parser
		{
			get { return parser ?? (parser = new ScrParser(this)); }
		}

		partial void OnBookTextChanged(int bookNum)
		{
			parser?.ClearCaches();
		}
	}
}
