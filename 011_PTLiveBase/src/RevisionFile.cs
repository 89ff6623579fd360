/*
 * Holds one named file's text together with a hash of it, and moves local edits past remote ones.
 * ApplyChangeSet finds the change set entry with this file's name and applies its diff to build a
 * new instance. OTTransform changes the local change sets in place, passing each local entry for
 * the file forward through every remote entry for that file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PTLiveBase
{
	public class RevisionFile
	{
		public readonly string Name;
		public readonly string Hash;
		public DateTime LastModified;
		public readonly string Data;

		public RevisionFile(string name, string data) : this(name, data, DateTime.MinValue)
		{
		}

		public RevisionFile(string name, string data, DateTime lastModified)
		{
			Name = name;
			// Null data becomes an empty string, so Hash and Equals always work on a string.
			Data = data ?? "";
			LastModified = lastModified;
			Hash = PtxUtils.StringUtils.FindHashHex(Data, 0);
		}

		public override int GetHashCode()
		{
			// Equal files share their data and so their hash, which keeps this consistent with
			// Equals; LastModified takes no part in either.
			return Hash.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is RevisionFile f)
				return (Name == f.Name && Data == f.Data && Hash == f.Hash);
			return false;
		}

		public RevisionFile ApplyChangeSet(ChangeSet changeSet)
		{
			ChangeSetFile f = changeSet.Files.FirstOrDefault(csf => csf.Name == Name);
			// When the change set has no entry for this file, the same instance is returned.
			return (f == null ? this : new RevisionFile(Name, f.DiffData.Apply(Data)));
		}

		/// <summary>
		/// Transform changeSets to be applied behind remoteCSList
		/// </summary>
		public static void OTTransform(ChangeSet[] remoteCSList, List<ChangeSet> localChanges, string fileName)
		{
			for (int i = 0; i < localChanges.Count; ++i)
			{
				ChangeSet cs = localChanges[i];
				int localIdx = Array.FindIndex(cs.Files, csf => csf.Name == fileName);
				if (localIdx < 0)
					continue;

				ChangeSetFile curr = cs.Files[localIdx];

				// Apply OT with remote changes
				foreach (ChangeSet rcs in remoteCSList)
				{
					ChangeSetFile rcsf = rcs.Files.FirstOrDefault(csf => csf.Name == fileName);
					if (rcsf != null)
						curr = rcsf.TransformOTForward(curr);
				}

				if (curr == null)
				{
					// Transform no longer needed; remove all previous effects from localChanges
					for (int j = i + 1; j < localChanges.Count; ++j)
					{
						int laterIdx;
						if (0 <= (laterIdx = Array.FindIndex(localChanges[j].Files, csf => csf.Name == fileName)))
						{
							// Later local edits were built on top of the dropped one, so the
							// untransformed entry is reversed out of each of them.
							ChangeSetFile reversedFile = cs.Files[localIdx].TransformOTReverse(localChanges[j].Files[laterIdx]);

							if (reversedFile == null)
							{
								// Transform no longer needed; remove file
								localChanges[j].Files = localChanges[j].Files.Where(csf => csf.Name != fileName).ToArray();
							}
							else
							{
								localChanges[j].Files[laterIdx] = reversedFile;
							}
						}
					}

					// This entry is removed only after the loop, because the loop still reads the
					// original entry at localIdx.
					cs.Files = cs.Files.Where(f => f.Name != fileName).ToArray();
				}
				else
				{
					cs.Files[localIdx] = curr;
				}
			}
		}
	}
}
