using PtxUtils;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>The help editor's main window, as the main program holds it.</summary>
	public interface IHelpEditorWindow
	{
	}

	/// <summary>The fields of the help editor's advanced search; a simple search puts one term in every text field.</summary>
	public interface IHelpSearchAdvancedQuery
	{
		bool IsSimpleSearch { get; }
		string TitleContent { get; set; }
		string TitleContentDoesNotHave { get; set; }
		string Keywords { get; set; }
		string Dialogs { get; set; }
		string YouTrackCases { get; set; }
		string CreatedModified { get; set; }
		string Component { get; set; }
		Enum<HelpTopicStatus>? Status { get; set; }
		Enum<HelpTopicPriority>? Priority { get; set; }
	}
}
