using PtxUtils;
using Paratext.Data;

namespace Paratext.Interlinear
{
	/// <summary>
	/// This class represents the memento for an InterlinearSetupForm.
	/// </summary>
	public class InterlinearSetupFormMemento
	{
		#region Properties

		/// <summary>
		/// Map of project ID to the last used glossing language.
		/// </summary>
		public SerializableDictionary<HexId, string> LastUsedLanguages = new SerializableDictionary<HexId, string>();
		#endregion
	}
}
