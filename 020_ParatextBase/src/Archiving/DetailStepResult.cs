/*
 * Fields-only holder grouping metadata XML, bundle creator, upload recorder, workspace and update
 * flag, with no behavior.
 */
using PtxUtils;

namespace Paratext.Base.Archiving
{
	public class DetailStepResult
	{
		public System.Xml.XmlDocument Metadata;
		public BundleCreator BundleCreator;
		public UploadRecorder UploadRecorder;
		public bool UpdatingExistingEntry;
		public ProjectWorkspaceManager projectWorkspace;
	}
}
