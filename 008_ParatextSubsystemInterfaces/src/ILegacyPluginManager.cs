namespace Paratext.SubsystemInterfaces
{
	/// <summary>The manager of the older kind of plug-ins (add-ins), set in the program's DependencyLookup</summary>
	public interface ILegacyPluginManager
	{
	}
}
