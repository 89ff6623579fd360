using System.Collections.Generic;

namespace Paratext.Base.CommonForms
{
	/// <summary>A named selection of texts saved by the user (a text collection).</summary>
	public class SavedScrTextList
	{
		public string Name { get; set; }

		/// <summary>The chosen texts, by name (required texts are not among them).</summary>
		public List<string> ScrTextNames { get; set; } = new List<string>();

		/// <summary>Where the required Hebrew/Greek text goes in the list.</summary>
		public int HebGrkIndex { get; set; }

		/// <summary>Where the required project goes in the list.</summary>
		public int ScrProjectIndex { get; set; }

		public override string ToString() => Name;
	}

	/// <summary>The user's saved text selections, kept in the settings folder's TextLists.config.</summary>
	public class SavedScrTextLists : List<SavedScrTextList>
	{
	}
}
