namespace Paratext.Base.ParatextWindows
{
	/// <summary>The second pane a window shows beside its main one</summary>
	public enum TwoPaneViewType
	{
		None,
		Preview,
		Properties,
		Help,
		Translation
	}
}
