using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Find;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>A window that shows and edits the text of a project</summary>
	public interface ITextWindow : IParatextWindow
	{
		/// <summary>The window's scripture editor</summary>
		IScriptureEditorControl EditorControl { get; }
	}

	/// <summary>What other parts change in a text window's scripture editor</summary>
	public interface IScriptureEditorControl
	{
		/// <summary>Shows no-break spaces as tildes (when the project doesn't allow invisible characters)</summary>
		void SetReplaceNbspWithTilde(bool replaceNbspWithTilde);
	}

	/// <summary>The window that lists verses (search results, check results, reference lists)</summary>
	public interface IListWindow : IParatextWindow
	{
		/// <summary>Brings the list window into view</summary>
		void Show();

		/// <summary>True when the window lists no verses</summary>
		bool IsVerseListEmpty { get; }

		/// <summary>Loads a list of verses (find or check results) into the window</summary>
		void LoadFindResults(VerseListHandler listHandler, List<VerseListItem> inputList, ListWindowLoadType loadType, ScrText scrText, IParatextWindow paratextWindow, bool useQuickMode = false);

		/// <summary>Loads a list of the occurrences of a lexicon entry's lemma (base form, meaning) in a book</summary>
		void LoadFindResults(VerseListHandler listHandler, List<VerseListItem> inputList, ListWindowLoadType loadType, ScrText scrText,
			IParatextWindow paratextWindow, string lemma, int baseIndex, int meaningIndex, int bookNum, bool useQuickMode);

		/// <summary>Loads check results (their messages can be denied) of the text window's project into the window</summary>
		void LoadCheckResults(VerseListHandler listHandler, List<VerseListItem> items, ITextWindow textForm);

		/// <summary>Loads the notes and sidebars a print draft merge could not place (the first load of a run starts a new list)</summary>
		void LoadMergeResults(VerseListHandler listHandler, List<VerseListItem> items, ScrText scrText, bool firstMergeError);
	}

	/// <summary>The window that compares versions of a project's text</summary>
	public interface IDifferencesWindow : IParatextWindow
	{
	}
}
