namespace Paratext.SubsystemInterfaces
{
	/// <summary>The interlinear window (glosses a project's text word by word against a model text)</summary>
	public interface IInterlinearWindow : IParatextWindow
	{
	}
}
