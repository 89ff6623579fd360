namespace Paratext.Base
{
	/// <summary>
	/// Segment of a version number
	/// </summary>
	public enum VersionSegment
	{
		/// <summary>
		/// Segments are numbered in the order they appear in a version number.
		/// </summary>
		Major = 0,
		Minor = 1,
		Stage = 2,
		Revision = 3,
		None = 4
	}
}
