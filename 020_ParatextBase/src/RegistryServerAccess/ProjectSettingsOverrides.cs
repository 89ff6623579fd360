using Paratext.Data;
using Paratext.Data.Languages;
using PtxUtils;

namespace Paratext.Base.RegistryServerAccess
{
	/// <summary>
	/// Values to use in place of those in the project settings
	/// </summary>
	public interface ProjectSettingsOverrides
	{
		/// <summary>
		/// Full name of the project
		/// </summary>
		string ProjectFullName { get; }

		/// <summary>
		/// Language of the project
		/// </summary>
		LanguageId ProjectLanguageId { get; }

		/// <summary>
		/// Type of the project
		/// </summary>
		Enum<ProjectType> ProjectTypeValue { get; }

		/// <summary>
		/// Id of the base project
		/// </summary>
		HexId BaseProjectGuid { get; }
	}
}
