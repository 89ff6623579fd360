namespace Paratext.Data.Checking
{
	/// <summary>
	/// Where a project's numbers may have spaces (between a number and the text around it), as its number check
	/// settings say. Some kinds go by more than one name.
	/// </summary>
	public enum NumberSpacingType
	{
		/// <summary>Spaces may stand before and after numbers</summary>
		OptionalSpaces,
		/// <summary>No space stands between numbers and the text around them</summary>
		NoSpace,
		NoSpaces = NoSpace,
		/// <summary>A space stands before numbers</summary>
		SpaceBefore,
		/// <summary>A space stands after numbers</summary>
		SpaceAfter,
	}

	/// <summary>
	/// How a project writes ordinal numbers, as its number check settings say.
	/// </summary>
	public enum NumberOrdinalType
	{
		/// <summary>Ordinals are not marked in a way the check knows</summary>
		None,
		/// <summary>An ordinal is the number with one of the project's ordinal endings appended</summary>
		Suffix,
		Appended = Suffix,
	}
}
