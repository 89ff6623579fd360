namespace Paratext.Base.RegistryServerAccess
{
	/// <summary>
	/// States that registration can be loading.
	/// </summary>
	public enum RegistrationLoadingState
	{
		/// <summary>
		/// Loading has started.
		/// </summary>
		StartedLoading,

		/// <summary>
		/// Loading has stopped.
		/// </summary>
		FinishedLoading
	}
}
