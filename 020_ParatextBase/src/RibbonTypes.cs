namespace Paratext.Base
{
	/// <summary>
	/// What kind of ribbon alignment do we want?
	/// </summary>
	public enum RibbonAlignment
	{
		/// <summary> Left aligned control </summary>
		Left,
		/// <summary> Right aligned control </summary>
		Right,
		/// <summary> Horiz centered control </summary>
		Center,
		/// <summary> Centered inside the host window </summary>
		WindowRelative
	}

	/// <summary>
	/// Structure to indicate which icon to use with error/warning 
	/// messages in the Paratext ribbon error control
	/// </summary>
	public enum RibbonIconType
	{
		/// <summary>use warning icon</summary>
		Warning,
		/// <summary>use error icon</summary>
		Error,
		/// <summary>Don't display any icon</summary>
		None,
		/// <summary>use information icon</summary>
		INFO,
		/// <summary>use question icon</summary>
		QuestionIcon,
		/// <summary>a hint: the information icon</summary>
		LightBulb = INFO,
		Helpful = INFO,
		Exclamation = Warning,
		WARNING = Warning,
		StatusWarning = Warning
	}

	/// <summary>
	/// Structure to indicate the type of message we want to display in the Paratext ribbon
	/// </summary>
	public enum RibbonMessageType
	{
		/// <summary> Old-style - just a black message</summary>
		Plain,

		/// <summary> A white message with a gradient from black to white on each side </summary>
		DialogBlend,

		/// <summary>Use the Information2 pane with a blue icon </summary>
		Information,

		/// <summary>Use the Information2 pane with a red icon </summary>
		Warning,

		/// <summary>Use the Information2 pane with a yellow icon </summary>
		Error,

		/// <summary> A message embedded in the main window's ribbon (plain look) </summary>
		EmbeddedFMG,

		info = Information,
		Helpful = Information,
		Question = Information,
		MessageWarning = Warning,
		ScreenWarning = Warning
	}

	/// <summary>
	/// Per-project term rendering highlight settings
	/// </summary>
	[System.Flags] // note, our SerializableDictionary templates now require an explicit non-zero value and the enum to be flag-based
	public enum ProjectTermHighlight
	{
		/// <summary> We were actually told not to highlight anything </summary>
		None = 0x0,

		/// <summary> Highlight terms that are missing a rendering </summary>
		Missing = 0x1,

		/// <summary> Highlight terms that have been found in the project text </summary>
		Found = 0x2,

		/// <summary>Highlight terms that have researchable renderings</summary>
		Researchable = 0x4,

		/// <summary>Highlight the renderings of the terms found in the text (text windows)</summary>
		Term = 0x8,

		/// <summary>Highlight the guessed renderings found in the text (text windows)</summary>
		GuessedRendering = 0x10,

		/// <summary>The names the enhanced resource window uses: research terms (highlighting that depends on no
		/// project; it shows every link) and found renderings</summary>
		Research = Researchable,
		ResearchTerms = Researchable,
		BookmarkedOrMatching = Researchable,
		All = Researchable,
		Existing = Found
	}
}
