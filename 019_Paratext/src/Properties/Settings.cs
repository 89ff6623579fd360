using Paratext.SubsystemInterfaces;

namespace Paratext.Properties
{
	/// <summary>
	/// The user settings are handed to the other parts as IParatextUserSettings (see Program.StaticInitialization).
	/// </summary>
	internal sealed partial class Settings : IParatextUserSettings
	{
	}
}
