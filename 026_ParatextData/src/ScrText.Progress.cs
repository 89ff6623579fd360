using Paratext.Data.ProjectProgress;

namespace Paratext.Data
{
	/// <summary>
	/// The progress plan of a project and the progress on it (read from its ProjectProgress.xml when first asked for).
	/// </summary>
	public partial class ScrText
	{
		private ProjectProgressInfo progress;

		public ProjectProgressInfo Progress
		{
			get { return progress ?? (progress = new ProjectProgressInfo(this)); }
		}
	}
}
