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
		/// <summary>No restriction on the morphology: the type found when there is none to apply.</summary>
		All = None,
		Unrestricted = None,
	}
}
