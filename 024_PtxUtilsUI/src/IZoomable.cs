namespace PtxUtils.UI
{
	/// <summary>Something whose content can be zoomed (1.0 is normal size).</summary>
	public interface IZoomable
	{
		double Zoom { get; set; }
	}

	/// <summary>A docking window whose state is saved and restored with its layout.</summary>
	public interface PersistedDockingWindow
	{
		/// <summary>Identifies the window (and its content) in the saved layout.</summary>
		string PersistString { get; }
	}
}
