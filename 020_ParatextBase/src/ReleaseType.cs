namespace Paratext.Base
{
	/// <summary>
	/// Kind of release
	/// </summary>
	public enum ReleaseType
	{
		/// <summary>
		/// Values run from least to most stable release.
		/// </summary>
		Alpha = 0,
		Beta = 1,
		Release = 2
	}
}
