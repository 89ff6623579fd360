using System.Collections.Generic;
using System.ComponentModel;
using Paratext.Data;
using Paratext.Data.Interlinear;
using Paratext.Data.ProjectProgress;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>What the main program offers the parts below it (set in the program's DependencyLookup)</summary>
	public interface IParatextAccess
	{
		/// <summary>Replaces the no-break space markers (~) of a project</summary>
		INoBreakSpaceReplacer NoBreakSpaceReplacer { get; }

		// The windows and jobs the program opens on a project (or at a verse of it)
		IModalWindow CreateBibleModuleWindow(ScrText scrText);
		IModalWindow CreateCanonsWindow(ScrText scrText);
		IModalWindow CreateConvertProjectWindow(ScrText scrText);
		IModalWindow CreateInsertOriginReferencesWindow(ScrText scrText);
		IModalWindow CreateStudyBibleWindow(ScrText scrText);
		IModalWindow CreateMigrateStudyBibleWindow(ScrText scrText);
		IModalWindow CreateExportUsxWindow(ScrText scrText);
		bool PTLiveSessionManagerExists(ScrText scrText);
		void StartPTLiveSession(ScrText scrText);
		IModalWindow CreateDeleteProjectWindow(ScrText scrText);
		IModalWindow CreateProjectUsersWindow(ScrText scrText);
		IModalWindow CreateNumberSettingsWindow(ScrText scrText);
		IModalWindow CreateShareSavedLayoutWindow(ScrText scrText);
		IStudyBibleMergeProjectForm StudyBibleMergeProjectWindow(ScrText scrText);
		void OpenQuotationRulesForProject(ScrText scrText);
		INonModalWindow CreateConverterWindow(ScrText scrTextFrom, ScrText scrTextTo, VerseRef verseRef);
		void ShowCommitChangesWindow(ScrText scrText);
		IInsertCrossReferencesWindow CreateInsertCrossReferencesWindow(ScrText scrText);
		IModalWindow CreateTextBundleWindow(ScrText scrText, string formTitle = null, TextBundleMode mode = TextBundleMode.MergeExisting);
		IParatextWindow DisplayParallelPassagesWindow(ScrText scrText, Enum<ScrollGroup> scrollGroup, VerseRef reference = new VerseRef());
		InterlinearSetup SetupInterlinear(IComponent owningForm, ScrText scrText, int activeBookNum);
		void DisplayWordlistWindow(ScrText scrText, VerseRef verse, Enum<ScrollGroup> scrollGroup, InitialFilterOption initialFilter = InitialFilterOption.None, BookPriority bookPortion = null);
		void DisplayBiblicalTermsWindow(string requestedTermId, VerseRef firstVerseRef, VerseRef lastVerseRef, VerseRef currentRef, ScrText scrText, Enum<ScrollGroup> scrollGroup, Paratext.Data.Terms.BiblicalTermsInfo termListOverride = null, bool clearFilters = false);
		void DisplayInterlinearWindow(ScrText prjText, InterlinearSetup setup, VerseRef startRef, Enum<ScrollGroup> scrollGroup);
		ICopyBooksWindow CreateCopyBooksWindow(ScrText scrText);
		IModalWindow CreateDeleteBooksWindow(ScrText scrText);
		IModalWindow CreateShowBooksWindow(ScrText scrText);
		ICreateBooksWindow CreateCreateBooksWindow(ScrText scrText, int bookNum);
		IModalWindow CreateImportBooksWindow(ScrText scrText);
		void DisplayAssignmentsAndProgressWindow(ScrText scrText, ProgressViewType viewType, VerseRef verse, Enum<ScrollGroup> scrollGroup);
		void DisplayProgressChartsWindow(ScrText scrText, ProgressViewType viewType, VerseRef verse);
		void DisplayRegexPal(ScrText prjText);
		IModalWindow CreateBackupProjectWindow(ScrText scrText);
		IModalWindow CreateWrapProjectInScriptureBurritoWindow(ScrText scrText);
		IModalWindow CreateRtfExportWindow(ScrText scrText, VerseRef reference);
		INonModalWindow CreateChecklistWindow(ScrText scrText, ChecklistType checklistType);
		void PrintProjectHealthWindow(List<ScrText> scrTexts);
		IModalWindow CreateProgressPlanEditorWindow(ScrText scrText);
		INonModalWindow CreateChangeListWindow(ScrText scrText);
		void DisplayHistorySummaryWindow(ScrText scrText, VerseRef reference);
		void DisplayScriptureReferenceSettingsWindow(ScrText scrText, VerseRef reference, IComponent owner);
	}

	/// <summary>Counts and replaces characters in the books of a project</summary>
	public interface INoBreakSpaceReplacer
	{
		void Replace(ScrText scrText, bool keepTildes);

		/// <summary>How often each of the characters occurs in the project</summary>
		Dictionary<char, int> GetCharsCount(ScrText scrText, IEnumerable<char> chars);

		/// <summary>Replaces the characters (with progress shown under the title); false when cancelled</summary>
		bool ReplaceChars(ScrText scrText, IEnumerable<char> chars, string progressTitle);
	}

	/// <summary>A window shown modally</summary>
	public interface IModalWindow : System.IDisposable
	{
		/// <summary>Shows the window owned by the control (when it is one); which action button closed it</summary>
		AlertResult ShowModalWindow(IComponent owningControl = null);
	}

	/// <summary>Whether updates of installed resources are available</summary>
	public interface IResourceStatus
	{
		bool ResourceUpdatesAvailable { get; }

		/// <summary>True when the main menu does not show that updates are available</summary>
		bool HideUpdateNotificationForMainMenu { get; }

		bool UpdateForResourceAvailable(ScrText scrText);
	}
}
