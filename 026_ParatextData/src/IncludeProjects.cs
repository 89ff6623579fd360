using System;

namespace Paratext.Data
{
	/// <summary>
	/// Which projects <see cref="ScrTextCollection.ScrTexts(IncludeProjects)"/> lists. The first four flags choose kinds
	/// of project (none set = every kind); OnlyEditable leaves out what the user can't edit.
	/// </summary>
	[Flags]
	public enum IncludeProjects
	{
		/// <summary>Projects holding scripture text (standard, back translations, daughters, study bibles ...).</summary>
		ScriptureOnly = 0x1,
		/// <summary>Installed resources.</summary>
		Resources = 0x2,
		/// <summary>Projects holding only notes.</summary>
		OnlyNotes = 0x4,
		/// <summary>Projects that are not scripture (dictionaries, XML resources ...).</summary>
		NonScripture = 0x8,
		/// <summary>Only projects the user can edit.</summary>
		OnlyEditable = 0x10,
		/// <summary>Only back translations (with ScriptureOnly).</summary>
		OnlyBackTranslations = 0x20,

		Scripture = ScriptureOnly,
		Standard = ScriptureOnly,
		ProjectTextsOnly = ScriptureOnly,
		SFMProjects = ScriptureOnly,
		AllCopyableTranslations = ScriptureOnly,
		EditableBookSubset = ScriptureOnly | OnlyEditable,
		BackTranslations = ScriptureOnly | OnlyBackTranslations,
		All = ScriptureOnly | Resources,
		BibleAndAllResources = ScriptureOnly | Resources,
		TranslationsCommentariesAndResources = ScriptureOnly | Resources,
		SourceProjects = ScriptureOnly | Resources,
		ScrTextCollection = ScriptureOnly | Resources,
		Collections = ScriptureOnly | Resources,
		UnloadedAndResources = ScriptureOnly | Resources,
		OnlySourceTexts = Resources,
		NoInternetAccess = Resources,
		ResourcePermissions = Resources,
		OnlyNoteTypes = OnlyNotes,
		ParatextProjects = ScriptureOnly | OnlyNotes | NonScripture,
		ParatextProjectsAndResources = ScriptureOnly | Resources | OnlyNotes | NonScripture,
		Everything = ScriptureOnly | Resources | OnlyNotes | NonScripture,
		AllAccessible = Everything,
		IncludeExcludedProjects = Everything,
		Editable = ScriptureOnly | OnlyEditable,
		EditableNonResource = ScriptureOnly | OnlyEditable,
		AllEditable = ScriptureOnly | OnlyNotes | NonScripture | OnlyEditable,
		EditableResources = Resources | OnlyEditable,
	}
}
