using NetLoc;
using PtxUtils;

namespace Paratext.EditMenu
{
	/// <summary>What the find dialog asks the user while it searches.</summary>
	public static class FindSource
	{
		/// <summary>
		/// Asks whether a search that found very many results should go on (OK) or stop with the results found so far
		/// (Cancel).
		/// </summary>
		public static AlertResult AskIfSearchShouldContinue()
		{
			return Alert.Show(Localizer.Str("FindSource_1",
					"The search has found a very large number of results. Continue searching (without showing the text around each result)?"),
				Localizer.Str("FindSource_2", "Find"), AlertButtons.OKCancel, AlertLevel.Question);
		}
	}
}
