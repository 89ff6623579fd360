using System.Collections.Generic;
using System.Linq;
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

		/// <summary>The projects that are back translations of this one (tasks may need to edit them).</summary>
		public IEnumerable<ScrText> FindBackTranslationScrTexts()
		{
			return ScrTextCollection.ScrTexts(IncludeProjects.Everything).Where(scr => scr.Settings.TranslationInfo.IsBackTranslationFor(this));
		}
	}
}
