using System.Diagnostics;
using NetLoc;
using PtxUtils;

namespace Paratext.Data.Repository
{
	public partial class VersionedText
	{
		/// <summary>Tells the user that the project's history could not be changed because another process held its
		/// lock (they can try again once it is done).</summary>
		public static void HandleRepositoryLockedException(HgLockTimeOutException ex)
		{
			Trace.TraceWarning("Project history locked: {0}", ex.Message);
			Alert.Show(Localizer.Str("VersionedText_Locked",
				"Another task is using the history of this project. Wait until it is done, then try again."),
				Localizer.Str("VersionedText_LockedCaption", "Project History in Use"), AlertButtons.OK, AlertLevel.Warning);
		}
	}
}
