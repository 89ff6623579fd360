namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Settings a progress view hands to the view it changes to (e.g. TasksViewSettings); each view reads its own kind.
	/// </summary>
	public interface IViewSettings
	{
	}
}
