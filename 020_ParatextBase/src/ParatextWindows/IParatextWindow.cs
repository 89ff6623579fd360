using Paratext.Base.RegistryServerAccess;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Paratext.Base.ParatextWindows
{
#pragma warning disable 1591

	/// <summary>
	/// Implemented by a ParatextWindow that can provide the main Paratext menu if one is specified and desired. <br />
	/// All other ParatextWindows will get a small forms with forward and back buttons.
	/// <br />
	/// NOTE: this is also implemented in NotesWindow
	/// </summary>
	public interface IUpdateMenus
	{
		/// <summary>
		/// Set all menus enabled or disabled based on parameter
		/// </summary>
		void SetAllMenus(bool enabled);

		/// <summary>
		/// Update the menu status
		/// </summary>
		void UpdateMenuStatus();
	}

	/// <summary>
	/// Anything that wants to specify that a form is printable. <br/>
	/// This should not be a control that implements IPrintable.
	/// </summary>
	public interface ParatextPrintableWindow
	{
		/// <summary>
		/// Prints the window's contents.
		/// </summary>
		void Print();
	}

	/// <summary>
	/// What window categories are quick reference implementing
	/// </summary>
	[Flags]
	public enum WindowCategory
	{
		/// <summary>
		/// Zero means no category; the other values are single bits that can be combined, e.g. Tool
		/// | ProjectIndependent is 0x5.
		/// </summary>
		Default = 0x0,
		/// <summary>Tools use this. eg Word list, Settings tools, Biblical terms tool</summary>
		Tool = 0x1,
		/// <summary>Resources such as Notes, reference text, study bible</summary>
		Resource = 0x2,
		/// <summary>Comparable for resources which are (possibly) not tied to a project</summary>
		ProjectIndependent = 0x4,
		/// <summary>
		/// Menu manager will turn off much of the project menu.<br />
		/// These are windows that implement their own menu like ProjectProgress (and others).
		/// </summary>
		ReducedProjectMenu = 0x8,
		/// <summary>
		/// This flag is used to associate windows with specific menu and toolbar tag property.
		/// <br />MenuManager sets the Tag property for all ToolStripMenuItems in the menu given.
		/// </summary>
		ProjectProgress = 0x10,
		/// <summary>
		/// This flags is used to associate windows with specific menu and toolbar tag property.
		/// <br />MenuManager sets the Tag property for all ToolStripMenuItems in the menu given.
		/// </summary>
		ConsultantNotes = 0x20,

		/// <summary>
		/// consider explicit inclusion of Project Settings when a plugin elects to hide them
		/// </summary>
		IncludeProjectSettings = 0x40,

		/// <summary>Resources kept with a project (e.g. parallel passages)</summary>
		LocalResource = 0x80,
		/// <summary>Windows showing the text of a resource of their own kind (enhanced resources)</summary>
		Text = 0x100,
		/// <summary>Windows listing the results of searches and checks</summary>
		Analysis = 0x200,
		/// <summary>Source language dictionary windows</summary>
		Dictionary = 0x400,
		/// <summary>Windows that show and work on a project's scripture text (e.g. the interlinear window)</summary>
		ScriptureText = 0x800,
		/// <summary>Windows showing one place in several books at once (text collections)</summary>
		Book = 0x1000
	}

	/// <summary>
	/// What type of window should OpenParatextWindow() try to open
	/// </summary>
	public enum OpenAsType
	{
		/// <summary>Use value in the designer - this is the default</summary>
		Default = -1,
		/// <summary>Open the window as a floating window</summary>
		Floating = 0,
		/// <summary>Open the window as a tab under the current window</summary>
		Tab = 1,
		/// <summary>Open the window as a panel to the right of the current window</summary>
		Panel = 2,
        /// <summary>Open the window as tab beside the FlatUsfm Collection and existing Text Collections</summary>
        TextCollection = 3,
		/// <summary>Open the window in AutoHide state</summary>
		AutoHide = 4
	}

	/// <summary>
	/// How to open a <see cref="ParatextWindow"/>
	/// </summary>
	public enum OpenWindowBehavior
	{
		/// <summary>The <see cref="ParatextMainWindow"/> was loading</summary>
		QuickReference,
		/// <summary>Load the <see cref="ParatextWindow"/> into an existing instance</summary>
		UseExisting,
		/// <summary>Open a new <see cref="ParatextWindow"/></summary>
		ForceNew
	}

	/// <summary>
	/// Interface that should be used in place of the main Paratext window so 
	/// that the mainform doesn't have to be instantiated with all its associated objects. 
	/// </summary>
	public interface ParatextMainWindow 
	{
		/// <summary>
		/// Loads and brings the window into view
		/// </summary>
        /// <param name="loadType">The type to use when loading the verses</param>
		/// <param name="selections">The selections to load/display</param>
		void SendVerseList(string header, ListWindowLoadType loadType, List<ScriptureSelection> selections, ParatextWindow textForm);

	    /// <summary>
	    /// True if the current verse list is empty
	    /// </summary>
	    bool IsVerseListEmpty { get; }

        /// <summary>
        /// True if the selection redisplay to either a referenced project or the default project is in the queue
        /// </summary>
        /// <remarks>
        /// This prevents large numbers of unnecessary text fetches + updates in linked windows
        /// </remarks>
	    bool VerseUpdateInProgress { get; set; }

        /// <summary>
        /// Main window reference
        /// </summary>
        VerseRef Reference { get; }

        /// <summary>
        /// Basic interface WindowCollection
        /// </summary>
        WindowCollectionBase BaseWindows { get; }

        /// <summary>True once the main window was closed</summary>
        bool IsDisposed { get; }

		/// <summary>
		/// The main window bounds
		/// </summary>
		Rectangle Bounds { get; }

		/// <summary>
		/// The right-to-left property of the main window
		/// </summary>
		RightToLeft RightToLeft { get; }

		/// <summary>
		/// All open <see cref="ParatextWindow"/>s
		/// </summary>
		IEnumerable<ParatextWindow> ParatextWindows { get; }

	    /// <summary>
	    /// All open <see cref="ScrText"/> projects with edit rights
	    /// </summary>
	    IEnumerable<ScrText> OpenEditableProjects { get; }

		/// <summary>
		/// All available dictionaries
		/// </summary>
		IEnumerable<ScrText> AvailableDictionaries { get; }

		/// <summary>
		/// Indicates whether the main window will bring up a prompt for a choice of projects when
		/// the user next clicks on the Project Menu button
		/// </summary>
		bool IgnoreNextMenuRequest { get; }

		/// <summary>
		/// Add biblical term to appropriate project
		/// </summary>
		void AddToProjectBiblicalTerms(ScrText scrText, string lemma, string transliteration, string gloss, List<string> categoryIds, List<VerseRef> references);

		/// <summary>
		/// Tell the view to display this scripture reference for the specified project
		/// </summary>
		void DisplayReference(ParatextWindow callingWindow, ScrText scrText, VerseRef verseRef, bool makeScrolledWindowActive);

		/// <summary>
		/// Show the help search control
		/// </summary>
		void MoveToHelpSearch();

		/// <summary>
		/// Open the notes window for the given project at the given reference
		/// </summary>
		void OpenNotesWindowFor(ScrText project, VerseRef desiredStartingRef);

		/// <summary>
		/// find the open dictionary with the given name
		/// </summary>
		ScrText FindDictionary(string name);

		/// <summary>
		/// Go to a dictionary entry in the given database. "" uses current text's dictionary entry,
		/// null causes new dictionary window to be opened.
		/// </summary>
		void GoDictionary(string databaseName, string entry="");

		/// <summary>
		/// Bring up the project editing dialog
		/// </summary>
		void OpenProject();

		/// <summary>
		/// Save all open projects
		/// </summary>
		void SaveAll();

		/// <summary>
		/// Show the project properties dialog
		/// </summary>
		void ShowProjectProperties(ScrText scrText, int tabIndex = 0);

		/// <summary>
		/// Show the comment list dialog
		/// </summary>
		void ShowCommentList(string dialogCaption, bool setUnresolvedConflictFlag = false);

		/// <summary>
		/// Display the language settings tool for some particular project
		/// </summary>
		/// <param name="scrText">the project whose language settings we wish to display</param>
		/// <param name="displayTab">the tab we wish to display</param>
		void DisplayLanguageSettingsTool(ScrText scrText, string displayTab);

		/// <summary>
		/// Display a message in the information ribbon
		/// </summary>
		void DisplayInformationRibbonMessage(List<Paratext.Base.Themes.HtmlUI.ILabelSpan> msgSpans);

	}

	/// <summary>
	/// Kind of change made to the tab layout.
	/// </summary>
	public enum LayoutChangeType
	{
		/// <summary>
		/// No layout change.
		/// </summary>
		None,
		/// <summary>
		/// A tab was moved.
		/// </summary>
		MovedTab,
		/// <summary>
		/// A tab was closed.
		/// </summary>
		ClosedTab,
		/// <summary>
		/// A tab was opened.
		/// </summary>
		OpenedTab,
		// The names other callers use: an undock (no tab opened or closed) is a tab move.
		MoveTab = MovedTab,
		CloseTab = ClosedTab,
		Close = ClosedTab,
		OpenTab = OpenedTab,
		Undock = MovedTab
	}

	/// <summary>
	/// The interface to objects that want to receive access to the WindowCollection so they
	/// can keep them updated when the window ordering changes.
	/// </summary>
	public interface IWindowCollection
	{
		/// <summary>
		/// The list of open PT windows
		/// </summary>
		IEnumerable<ParatextWindow> ParatextWindows { get; }

		/// <summary>
		/// Find this Assembly Qualified Type name in the given Type array
		/// </summary>
		Type FindAssemblyType(string assemblyQualifiedTypeName);

		/// <summary>
		/// Called to add the given window to the list—not used for reopening
		/// </summary>
		/// <param name="ptWindow">The newly opened window</param>
		void AddWindow(IParatextWindow ptWindow);
    }
}
