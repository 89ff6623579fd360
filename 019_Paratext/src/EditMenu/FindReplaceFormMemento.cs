using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Languages;
using PtxUtils;

namespace Paratext.EditMenu
{
	/// <summary>
	/// This is a class that holds the state of the Find Replace form between instantiation.
	/// It is used to hold references to several things that need to be replicated
	/// between invocations of the form.
	/// - the selections in the combo boxes
	/// - the state of the check boxes
	/// - Make it so the dialog does not POP to a new position
	/// - Make it so the user does not have to scroll the combo box
	/// </summary>
	public class FindReplaceFormMemento
	{
		/// <summary>
		/// Index of the word-restriction choice in the dialog. Every string here starts as "" and
		/// every list starts empty, so a fresh memento can be applied to the controls without null
		/// checks. Whitespace differences are ignored by default, and the other options start off.
		/// Project filters are keyed by project id, so one memento can keep separate passage
		/// choices for several projects.
		/// </summary>
		public int WordRestrictionsIndex;
		/// <summary>
		/// state of radio controls on the dialog
		/// </summary>
		public MatchInOption MatchOnlyIn;
		/// <summary>
		/// state of match case option on the dialog
		/// </summary>
		public bool MatchCase;

		/// <summary>
		/// state of ignore whitespace differences option on dialog
		/// </summary>
		public bool IgnoreWhitespaceDifferences = true;

		/// <summary>
		/// state of ignore Diacritics option on dialog
		/// </summary>
		public bool IgnoreDiacritics;
		/// <summary>
		/// Include quick references in finds
		/// </summary>
		public bool QuickReference; 
		/// <summary>
		/// Show text in context
		/// </summary>
		public bool ShowInContext;
		/// <summary>
		/// Holds the filters for each project. Only the  id's of the scrtext are stored
		/// to avoid circular references between the id and the tree view.
		/// </summary>
		public SerializableDictionary<HexId, FilterOptions> ProjectFilters = new SerializableDictionary<HexId, FilterOptions>();
		/// <summary>
		/// Text of the find box
		/// </summary>
		public string TxtFindText = "";
		/// <summary>
		/// Text of the findwhat combo box
		/// </summary>
		public string TxtFindWhatText = "";
		/// <summary>
		/// Text of the replace combo box
		/// </summary>
		public string TxtReplaceWithText = "";
		/// <summary>
		/// List of the find strings
		/// </summary>
		public List<string> TxtFindTextList = new List<string>();
		/// <summary>
		/// List of the find what strings
		/// </summary>
		public List<string> TxtFindWhatTextList = new List<string>();
		/// <summary>
		/// List of the replace with strings
		/// </summary>
		public List<string> TxtReplaceWithTextList = new List<string>();
		/// <summary>
		/// Mulit reference strings, of which there are 6
		/// </summary>
		public string TxtMulit1Text = "";
		/// <summary>
		/// Mulit reference strings, of which there are 6
		/// </summary>
		public string TxtMulit2Text = "";
		/// <summary>
		/// Mulit reference strings, of which there are 6
		/// </summary>
		public string TxtMulit3Text = "";
		/// <summary>
		/// Mulit reference strings, of which there are 6
		/// </summary>
		public string TxtMulit4Text = "";
		/// <summary>
		/// Mulit reference strings, of which there are 6
		/// </summary>
		public string TxtMulit5Text = "";
		/// <summary>
		/// Mulit reference strings, of which there are 6
		/// </summary>
		public string TxtMulit6Text = "";
		/// <summary>
		/// Remembers ShowMore section
		/// </summary>
		public bool ShowMore = false;
		/// <summary>
		/// Remembers the list control index
		/// </summary>
		public int ListIndex = 0;
	}
}
