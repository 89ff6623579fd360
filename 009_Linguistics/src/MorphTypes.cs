namespace Linguistics
{
	/// <summary>
	/// The order of members fixes their numeric values.
	/// </summary>
	public enum MorphTypes
	{
		Suffix,
		Affix,
		Prefix,
		None,
	}
}
