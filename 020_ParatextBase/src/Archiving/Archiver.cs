/*
 * Parses bundle manifest XML into resource and atom objects, and computes and gathers MD5
 * checksums for files. Files are split into 5 MiB atoms, and each file has both per-atom and
 * whole-file checksums. GatherFileChecksums asks a checksum function for each file's whole-file
 * value (index -1), then for atoms 0, 1, 2… until it returns null. By default that function is a
 * per-call Md5CacheForFileAndAtoms, which fills the file and atom caches from one read of the
 * file. The gathered maps run both ways (path to checksum and checksum to path), so manifest
 * entries can be matched back to local files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.DBLServices;
using PtxUtils;
using PtxUtils.Progress;


namespace Paratext.Base.Archiving
{
	public partial class Archiver
	{

		/// <summary>
		/// 5 MiB, or 5,242,880 bytes: the size of each atom block that gets its own checksum.
		/// </summary>
		public const long atomBlockSize = 1024L * 1024L * 5;


		static IList<IManifestResourceAtom> CreateAtoms(XElement xeResource)
		{
			// Creates one atom per child "atom" element, in document order.
			return new List<IManifestResourceAtom>(xeResource.Elements("atom").Select(ManifestResourceAtom.Create));
		}

		public static string GetResourceFullUriPath(XElement resource)
		{
			// Walks up through the ancestors, prepending each "uri" followed by "/", and stops at
			// the first ancestor whose uri is missing or empty. For example, "a.usx" under a
			// parent with uri "release" gives "release/a.usx/", including the trailing slash.
			var result = new StringBuilder();
			var element = resource;
			// The starting element must carry a "uri" attribute, or reading .Value throws.
			var currentUri = element.Attribute("uri").Value;
			do
			{
				result.Insert(0, currentUri + "/");
				element = element?.Parent;
				currentUri = element?.Attribute("uri")?.Value;
			} while (!String.IsNullOrEmpty(currentUri));

			return result.ToString();
		}

		/// <summary>
		/// Calculates the md5 of each atom-sized block of the file, followed by the md5 of the whole file.
		/// </summary>
		public static IList<string> CalculateMd5ForAtomsThenFile(string filePath)
		{
			using (var stream = File.OpenRead(filePath))
			{
				var hashes = Paratext.Data.FileUtils.CalculateMd5PerBlockAndTotal(stream, atomBlockSize);
				// Turns each hash into a string, keeping the per-block-then-total order.
				return hashes.Select(hash => Paratext.Data.FileUtils.ConvertHashToString(hash)).ToList();
			}
		}

		internal class ManifestResourceWithAtoms : ManifestResource, IManifestResourceWithAtoms
		{
			/// <summary>
			/// "uri", "checksum" and "mimeType" are required. A missing size becomes -1, and
			/// int.Parse throws on sizes beyond int range. The checksum is lowercased so it
			/// compares with the lowercased checksums from GatherFileChecksums.
			/// </summary>
			ManifestResourceWithAtoms(XElement xeResource) : this(xeResource.Attribute("uri").Value,
				int.Parse(xeResource.Attribute("size")?.Value ?? "-1"), xeResource.Attribute("checksum").Value.ToLowerInvariant(),
				xeResource.Attribute("mimeType").Value, CreateAtoms(xeResource), GetResourceFullUriPath(xeResource)
				)
			{
			}


			ManifestResourceWithAtoms(string uri, long size, string checksum, string mimeType,
				IList<IManifestResourceAtom> atoms, string fullUri)
				: base(uri, size, checksum, mimeType)
			{
				Atoms = atoms;
			}

			public IList<IManifestResourceAtom> Atoms { get; }


			/// <summary>
			/// The constructors are private, so this is the only way to build one from values.
			/// </summary>
			public static Archiver.ManifestResourceWithAtoms Create(
				string uri, long size, string checksum, string mimeType, IList<IManifestResourceAtom> atoms, string fullUri)
			{
				return new Archiver.ManifestResourceWithAtoms(uri, size, checksum, mimeType, atoms, fullUri);
			}
		}

		internal class ManifestResourceAtom : IManifestResourceAtom
		{
		
			/// <summary>
			/// "id" is required. A missing size gives -1 and a missing checksum gives ""
			/// (lowercased otherwise). The status is parsed case-insensitively, and a missing or
			/// unrecognised status becomes None.
			/// </summary>
			ManifestResourceAtom(XElement xeResourceAtom)
			{
				Id = xeResourceAtom.Attribute("id").Value;
				Size = int.Parse(xeResourceAtom.Attribute("size")?.Value ?? "-1");
				Checksum = (xeResourceAtom.Attribute("checksum")?.Value ?? "").ToLowerInvariant();
				Status = Enum.TryParse(xeResourceAtom.Attribute("status")?.Value ?? "", ignoreCase: true, out AtomStatus status)
					? status
					: AtomStatus.None;
			}

			/// <summary>
			/// Stores the checksum as given, without lowercasing it.
			/// </summary>
			ManifestResourceAtom(string id, long size, string checksum, AtomStatus status)
			{
				Id = id;
				Size = size;
				Checksum = checksum;
				Status = status;
			}

			public static ManifestResourceAtom Create(XElement xeResourceAtom)
			{
				return new ManifestResourceAtom(xeResourceAtom);
			}

			public static ManifestResourceAtom Create(string id, long size, string checksum, AtomStatus status)
			{
				return new ManifestResourceAtom(id, size, checksum, status);
			}

			public string Checksum { get; }

			public long Size { get; }

			public string Id { get; }

			public AtomStatus Status { get; }
			
		}

		/// <summary>
		/// Keeps whole-file and per-atom MD5s keyed by path. One pass over a file fills both, so
		/// later requests for the same file don't read it again.
		/// </summary>
		internal class Md5CacheForFileAndAtoms
		{
			readonly IDictionary<string, string> fileMd5Cache = new Dictionary<string, string>();
			readonly IDictionary<AtomPath, string> atomMd5Cache = new Dictionary<AtomPath, string>();

			internal string CalculateChecksum(string filePath)
			{
				// A missing entry comes back as null, fails the pattern and falls through to
				// loading.
				if (fileMd5Cache.Get(filePath) is string md5)
					return md5;

				LoadMd5Caches(filePath);
				return fileMd5Cache.Get(filePath);
			}

			void LoadMd5Caches(string filePath)
			{
				// Holds hashes, not paths. The last one is the whole-file MD5 and the ones before
				// it are atoms in order, so a list of four gives atoms 0–2 plus the file hash.
				var filePaths = CalculateMd5ForAtomsThenFile(filePath);
				int atomIndex = 0;
				var fileMd5 = filePaths.Last();
				fileMd5Cache[filePath] = fileMd5;
				foreach (var atomMd5 in filePaths.Take(filePaths.Count - 1)) {
					atomMd5Cache[AtomPath.Create(filePath, atomIndex++)] = atomMd5;
				}
			}

			internal string CalculateChecksum(string filePath, int iAtom)
			{
				// Any negative index asks for the whole-file checksum.
				if (iAtom < 0) {
					return CalculateChecksum(filePath);
				}

				var atomPath = AtomPath.Create(filePath, iAtom);

				if (atomMd5Cache.Get(atomPath) is string cached1 ) {
					return cached1;
				}
				
				// Reached when the file has been loaded but has no entry for this atom index, for
				// example when loading produced only the file hash. The null returned for later
				// indexes is what ends the atom loop in GatherFileChecksums.
				if (iAtom >= 0 && fileMd5Cache.Get(filePath) is string fileMd5) {
					// File checksum is known but atom is not: the file is treated as a single atom.
					return iAtom == 0 ? fileMd5 : null;
				}

				// find out if file and atom exist; gets md5, calculating them if needed
				LoadMd5Caches(filePath);

				// Reached only for files not yet loaded. Returns null if the index is beyond the
				// file's atoms.
				return atomMd5Cache.Get(atomPath);
			}
		}

		[Obsolete("Replace with Archiver.AtomPath.Create(filePath, iAtom)")]
		internal static string CreateFileOrAtomChecksumKey(string filePath, int iAtom = -1)
		{
			// The key is "path/index" for an atom, or the bare path when the index is negative.
			return iAtom >= 0 ? AtomPath.Create(filePath, iAtom).ToString() : filePath;
		}

		/// <summary>
		/// Inherits Tuple equality and hashing over (path, index), so it works as a dictionary key.
		/// </summary>
		public class AtomPath : Tuple<string, int>
		{
			public static AtomPath Create(string filePath, int iAtom)
			{
				return new AtomPath(filePath, iAtom);
			}

			AtomPath(string filePath, int iAtom) : base(filePath, iAtom)
			{
			}

			public string FilePath => Item1;

			public int AtomIndex => Item2;

			public override string ToString()
			{
				// For example, path "x/a.usx" with index 2 gives "x/a.usx/2".
				return $"{FilePath}/{AtomIndex}";
			}
		}

		
		

		public static FileAndAtomChecksums GatherFileChecksums(IList<string> filePaths, Func<string, int, string> calculateMd5 = null)
		{
			var filePathToChecksum = new Dictionary<string, string>();
			var filePathAtomToChecksum = new Dictionary<AtomPath, string>();
			var checksumToFilePath = new Dictionary<string, string>();
			var checksumToFilePathAtom = new Dictionary<string, AtomPath>();
			var cache = new Md5CacheForFileAndAtoms();
			// Without a supplied function, each call uses a fresh cache, so nothing is shared
			// between calls.
			if (calculateMd5 == null) {
				calculateMd5 = (path, iAtom) => cache.CalculateChecksum(path, iAtom);
			}
			
			
			// The progress task advances one step per file.
			using (var progressSession = PtxUtils.Progress.Progress.Mgr.StartTask(0, filePaths.Count))
			{
				progressSession.Text = Localizer.Str("Archiver_11", "Gathering checksums");
				foreach (var filePath in filePaths)
				{
					// Index -1 asks for the whole-file checksum. A null result here would throw on
					// ToLowerInvariant.
					var checksum = calculateMd5(filePath, -1);
					// All checksums are lowercased before storing. If two files share a checksum,
					// the reverse map keeps the later path.
					AddDictEntryAndReverseEntry(filePathToChecksum, checksumToFilePath, filePath, checksum.ToLowerInvariant());
					var iAtom = 0;
					// A supplied function must eventually return null for some atom index, or this
					// loop never ends.
					while (true) {
						var checksumAtom = calculateMd5(filePath, iAtom);
						if (checksumAtom == null) {
							break;
						}
						var filePathAtom = AtomPath.Create(filePath, iAtom);
						AddDictEntryAndReverseEntry(filePathAtomToChecksum, checksumToFilePathAtom,
							filePathAtom, checksumAtom.ToLowerInvariant());
						iAtom++;
					}
					progressSession.Incr();
				}
				return new FileAndAtomChecksums(filePathToChecksum, filePathAtomToChecksum, checksumToFilePath, checksumToFilePathAtom);
			}
		}

		/// <summary>
		/// Overwrites existing entries in both directions. An old value's reverse entry is not
		/// removed when its key gets a new value.
		/// </summary>
		static void AddDictEntryAndReverseEntry<TKey, TValue>(IDictionary<TKey, TValue> dictionary,
			IDictionary<TValue, TKey> reverseDictionary, TKey key, TValue value)
		{
			dictionary[key] = value;
			reverseDictionary[value] = key;
		}

		public class FileAndAtomChecksums
		{
			/// <summary>
			/// The ReadOnlyDictionary objects wrap the given dictionaries rather than copying them.
			/// </summary>
			public FileAndAtomChecksums(
				IDictionary<string, string> filePathsToChecksums,
				IDictionary<AtomPath, string> atomPathsToChecksums,
				IDictionary<string, string> checksumsToFilePaths,
				IDictionary<string, AtomPath> checksumsToAtomPaths)
			{
				FilePathsToChecksums = new ReadOnlyDictionary<string, string>(filePathsToChecksums);
				AtomPathsToChecksums = new ReadOnlyDictionary<AtomPath, string>(atomPathsToChecksums);
				ChecksumsToFilePaths = new ReadOnlyDictionary<string, string>(checksumsToFilePaths);
				ChecksumsToAtomPaths = new ReadOnlyDictionary<string, AtomPath>(checksumsToAtomPaths);
			}

			public IReadOnlyDictionary<string, string> FilePathsToChecksums { get; }
			public IReadOnlyDictionary<string, string> ChecksumsToFilePaths { get; }

			public IReadOnlyDictionary<AtomPath, string> AtomPathsToChecksums { get; }
			public IReadOnlyDictionary<string, AtomPath> ChecksumsToAtomPaths { get; }

		}

		internal enum AtomStatus
		{
			/// <summary>
			/// None is used when an atom's status is missing or not recognised.
			/// </summary>
			None = 0,
			Claimed,
			Complete,
			Unclaimed,
			Taken,
			Owned
		}

		internal interface IManifestResourceAtom : IChecksumSize
		{
			string Id { get; }
			AtomStatus Status { get; }
		}

		internal interface IManifestResourceWithAtoms: IManifestResource
		{
			IList<IManifestResourceAtom> Atoms { get; }
		}

		/// <summary>
		/// Expects checksum keys with file paths as values, like ChecksumsToFilePaths. For each
		/// entry, it takes the first manifest resource with that checksum (compared lowercase) and
		/// requires its uri to end in the same file name. It throws on a missing checksum or a name
		/// mismatch.
		/// </summary>
		public static void CheckManifestFoundInFiles(DBLMetadata dm, IReadOnlyDictionary<string, string> checksums, string context = "")
		{
			foreach (var checksumOfFile in checksums)
			{
				// Despite its name, this holds the local file path, which is the dictionary value.
				var checksum = checksumOfFile.Value; 
				var manifestResources = 
					from mr 	
						in dm.ManifestResources 
					where mr.Checksum.ToLowerInvariant() == checksumOfFile.Key
					select mr;
				var manifestResource = manifestResources.FirstOrDefault();
				if (manifestResource == null)
				{
					Trace.TraceError("Metadata manifest resources did not contain checksum for current bundle file {0} : {1}",
						checksum, context);
					throw new Exception(Localizer.Str(
							"Archiver_12", "A resource file in the current bundle appears to be corrupt: ") +
						checksum);
				}
				// Only the file-name parts are compared; the directories may differ.
				var pathFile = Path.GetFileName(checksum);
				var pathResource = manifestResource.Uri;
				var resourceFile = Path.GetFileName(pathResource);
				if ( pathFile != Path.GetFileName(pathResource))
				{
					Trace.TraceError("Resource filename ({0}) does not match local filename ({1}) but has the same checksum: {2}  {3}",
						resourceFile, pathFile, manifestResource, context );
					throw new Exception(string.Format(
							Localizer.Str("Archiver_13", "There seems to be a data file mismatch between {0} and {1}"),
							checksum, pathResource));
				}
			}
		}

		/// <summary>
		/// Produces
		/// &lt;job-request&gt;&lt;client&gt;guid&lt;/client&gt;…metadata…&lt;/job-request&gt;. The
		/// metadata string must be well-formed XML or XElement.Parse throws.
		/// </summary>
		internal static XDocument ConvertMetadataToJobRequestSpec(string metadata, string clientGuid)
		{
			var metadataElement = XElement.Parse(metadata);
			var jobRequest = new XDocument(
				new XElement("job-request",
					new XElement("client", clientGuid),
					metadataElement));
			return jobRequest;
		}
	}
	
	public static class ArchiverServices
	{
		internal static bool DoMatchManifestChecksums(IEnumerable<IManifestResource> oldManifest,
			IEnumerable<IManifestResource> newManifest)
		{
			// The comparison is order-sensitive and uses the resources' own equality for each
			// pair.
			return newManifest.SequenceEqual(oldManifest);
		}
	}
}
