using Paratext.Data;

namespace Paratext.Base.SharedSettings
{
	/// <summary>
	/// The data layer's settings kept in the program's configuration settings.
	/// </summary>
	public class ConfigurationPersistedParatextDataSettings : IParatextDataSettings
	{
	}
}
