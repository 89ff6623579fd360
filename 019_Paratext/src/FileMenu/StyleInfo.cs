namespace Paratext.FileMenu
{
	/// <summary>
	/// One entry of the RTF style sheet: styles with the same name and formatting are equal (one sheet number).
	/// </summary>
	internal struct StyleInfo
	{
		public bool Character;
		public string Name;
		public string RTF;
	}
}
