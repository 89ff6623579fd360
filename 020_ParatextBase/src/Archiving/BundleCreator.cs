using Paratext.Data.DBLServices;
using SIL.Scripture;
using System.Collections.Generic;
using System.Xml;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Creates the files of a bundle for upload
	/// </summary>
	public interface BundleCreator
	{
		/// <summary>
		/// Type of the entry being bundled
		/// </summary>
		string EntryType { get; }

		/// <summary>
		/// Check the metadata before staging, returning any problems found
		/// </summary>
		IEnumerable<string> Prevalidate(XmlDocument metadata);

		/// <summary>
		/// Stage the metadata file, returning its path
		/// </summary>
		string StageMetadataFile(XmlDocument metadata);

		/// <summary>
		/// The staged metadata file
		/// </summary>
		string MetadataFile { get; }

		/// <summary>
		/// Stage the resource files of the manifest
		/// </summary>
		IList<string> StageManifestResourceFiles();

		/// <summary>
		/// The manifest resource files that have been staged
		/// </summary>
		IList<string> StagedManifestResourceFiles { get; }

		/// <summary>
		/// Manifest resources that have not changed since the last upload
		/// </summary>
		IList<IManifestResource> UnchangedManifestResources { get; }

		/// <summary>
		/// Roles used in the publications of the last upload
		/// </summary>
		HashSet<string> RolesInLastUploadedPublications { get; }

		/// <summary>
		/// Source files to include
		/// </summary>
		IList<string> SourceFiles { get; }

		/// <summary>
		/// Books to include in the publications
		/// </summary>
		BookSet BooksToIncludeInPublications { get; }

		/// <summary>
		/// Books to include in the source
		/// </summary>
		BookSet BooksToIncludeInSource { get; }

		/// <summary>
		/// All manifest resources
		/// </summary>
		IList<IManifestResource> ManifestResources { get; }

		/// <summary>
		/// All publications
		/// </summary>
		IList<IPublication> Publications { get; }

		/// <summary>
		/// Name of the source zip file
		/// </summary>
		string SourceZipName { get; }
	}
}
