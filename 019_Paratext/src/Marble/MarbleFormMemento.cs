#region

using System.Linq;
using NetLoc;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.EditMenu;
using Paratext.Marble;

#endregion

namespace Paratext.Marble
{
	/// <summary>For saving and restoring MarbleForm settings.</summary>
	public class MarbleFormMemento : ParatextWindowMemento
	{
		#region Fields
		#region Fields for the followed project
		/// <summary>Name of the project that is followed</summary>
		public string FollowedProject;
		/// <summary>Id of the project that is followed</summary>
		public HexId FollowedProjectId;
		#endregion Fields for the followed project

		#region Fields for saving from Resource Tab
		///<summary>Zoom factor of the Scripture Text pane</summary>
		public double ScripturePaneZoom = 1.0;
		///<summary>The SplitterPercentage is determined by an on-screen control</summary>
		public int SplitterPercentage;
		///<summary>Indicates mode for sorting dictionary entries</summary>
		public MarbleForm.SortOrders sortOrder;
		///<summary>Switch to indicate sorting order is forward or backward</summary>
		public bool sortForward;
		#endregion Fields for saving from Resource Tab

		#region Fields for toolbar state
		/// <summary>Show translations in results</summary>
		public bool showTranslations = true;
		/// <summary>Show original language in results</summary>
		public bool showOriginalLanguage = true;
		/// <summary>Show Hebrew script in results</summary>
		public bool showHebrewScript = true;
		/// <summary>Show Greek script in results</summary>
		public bool showGreekScript = true;
		/// <summary>Show Hebrew transliterations in results</summary>
		public bool showHebrewTransliteration = true;
		/// <summary>Show Greek transliterations in results</summary>
		public bool showGreekTransliteration = true;
		/// <summary>Whether the copyright banner was dismissed</summary>
		public bool CopyrightBannerDismissed;
		/// <summary>Whether the banner about Resource Review Status was dismissed</summary>
		public bool reviewStatusBannerDismissed;
		/// <summary>Show glosses</summary>
		public bool showGlosses;
		/// <summary>Show which words are found in Scripture</summary>
		public bool showFoundStatuses;
		#endregion Fields for toolbar state

		#region Fields for saving in Lexicon tab
		/// <summary>Whether the lexicon tab is collapsed</summary>
		public bool SecondaryViewCollapsed = true;

		/// <summary>Zoom factor of the lexicon pane</summary>
		public double SecondaryViewZoom = 1.0;

		/// <summary>Size of the lexicon pane</summary>
		public int SecondaryViewSize;

		/// <summary>
		/// The last version of the program that the user ran.
		/// </summary>
		public string LastSeenVersion;

		/// <summary>ParatextWindowMemento doesn't store the full name of the project</summary>
		public string ScrTextFullName;

		/// <summary>Highlight mode in MARBLE Term Panel</summary>
		public ProjectTermHighlight SelectedMarbleTermHighlight;
		#endregion Fields for saving in Lexicon tab
		#endregion Fields

		#region Public Properties

		/// <summary>
		/// The saved settings name the window type by the assembly-qualified name of MarbleForm.
		/// Renaming MarbleForm, or moving it to another namespace or assembly, changes this string.
		/// </summary>
		public override string WindowType => typeof(MarbleForm).AssemblyQualifiedName;

		/// <summary>
		/// Looks up localizer key "MarbleForm_43" and falls back to the English "Enhanced
		/// resource". The key must stay the same or existing translations stop applying.
		/// </summary>
		public override string LocalizedName => Localizer.Str("MarbleForm_43", "Enhanced resource");
		#endregion Public Properties
	}
}
