using NetLoc;

namespace Paratext.ParallelPassages
{
	/// <summary>Functions ParallelPassageView.xslt calls (namespace urn:passageXslExtensions)</summary>
	public class ParallelPassageXsltExtensions
	{
		/// <summary>The user's language form of a text the view shows</summary>
		public string Localize(string text)
		{
			return Localizer.Str(text);
		}
	}
}
