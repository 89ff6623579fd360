namespace Paratext.Data.Plugins
{
	/// <summary>The notes of a project as the program's windows and plug-ins reach them (through DependencyLookup).</summary>
	public interface ICommentManager
	{
	}
}
