namespace Paratext
{
	/// <summary>The start-up tasks Program reports to Progress.Mgr; the value is the task's first step.</summary>
	static class ProgressType
	{
		public const int Localization = 0;
	}
}
