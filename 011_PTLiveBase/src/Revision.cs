/*
 * Models a project revision as an ordered list of files. Its Id is computed from the concatenation
 * of the file hashes in list order. Applying a change set produces a new Revision, and equality
 * requires both the same Id and the same files in order.
 */
using PtxUtils;
using System.Collections.Generic;
using System.Linq;

namespace PTLiveBase
{
    public class Revision
    {
        public readonly string Id;
        public readonly List<RevisionFile> Files;

        public Revision(List<RevisionFile> files)
        {
            Files = files;
            // File order matters: the same hashes in a different order give a different Id.
            string allHash = string.Join("", files.Select(f => f.Hash));
            Id = StringUtils.FindHashHex(allHash, 0);
        }

        public Revision ApplyChangeSet(ChangeSet changeSet)
        {
            // Builds a new list from whatever each RevisionFile.ApplyChangeSet returns; this
            // Revision's own Files list is not changed here.
            return new Revision(Files.Select(f => f.ApplyChangeSet(changeSet)).ToList());
        }

        public override int GetHashCode()
        {
            // Hashing on Id alone is consistent with Equals, since equal revisions must share the
            // same Id.
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            Revision other = obj as Revision;

            if (other == null)
                return false;

            return Id == other.Id && Files.SequenceEqual(other.Files);
        }
    }
}
