namespace Paratext.Data
{
	/// <summary>
	/// Unicode normalization applied to a project's text.
	/// </summary>
	public enum ProjectNormalization
	{
		Undefined,
		NoConversion,
		NFC,
		NFD
	}
}
