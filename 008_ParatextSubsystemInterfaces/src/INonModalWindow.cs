namespace Paratext.SubsystemInterfaces
{
	/// <summary>A window shown beside the main window (not modally), which the main window can bring forward</summary>
	public interface INonModalWindow
	{
		void BringToFront();
		void Activate();
	}
}
