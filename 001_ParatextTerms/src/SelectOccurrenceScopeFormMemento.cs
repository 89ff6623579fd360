namespace Paratext.Terms
{
	/// <summary>
	/// Saved state for the occurrence-scope chooser; it holds only the chosen scope.
	/// </summary>
	public class SelectOccurrenceScopeFormMemento
	{
		#region Member Variables

		/// <summary>
		/// Gets the user-selected occurrence scope
		/// </summary>
		public GlossaryOccurrenceScope Scope;

		#endregion
	}
}
