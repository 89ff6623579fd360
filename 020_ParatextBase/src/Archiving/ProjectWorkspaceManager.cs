using System.Collections.Generic;
using System.Xml;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Manages the metadata and bundle files of a project's workspace
	/// </summary>
	public interface ProjectWorkspaceManager
	{
		/// <summary>
		/// Stores the metadata document for the project's workspace.
		/// </summary>
		void SaveMetadata(XmlDocument metadata);

		XmlDocument GetMetadata();

		IList<string> GetBundleFiles();

		/// <summary>
		/// Archives the stored metadata, separately from the bundle files.
		/// </summary>
		void ArchiveMetadata();

		void ArchiveBundleFiles();
	}
}
