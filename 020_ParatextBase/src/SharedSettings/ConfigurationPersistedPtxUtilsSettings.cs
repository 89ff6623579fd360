using PtxUtils;

namespace Paratext.Base.SharedSettings
{
	/// <summary>
	/// The PtxUtils settings kept in the program's configuration settings.
	/// </summary>
	public class ConfigurationPersistedPtxUtilsSettings : IPtxUtilsSettings
	{
	}
}
