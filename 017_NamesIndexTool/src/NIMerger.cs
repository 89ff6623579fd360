using System.Collections.Generic;
using NamesIndexTool.Data;

namespace NamesIndexTool
{
    /// <summary>
    /// Merges the contents of two names indexes.
    /// </summary>
    class NIMerger
    {
        /// <summary>
        /// Merges the source namesindex into the dest, giving every source entry a new ID in the dest
        /// </summary>
        public static void Merge(NamesIndex dest, NamesIndex source)
        {
            // Two passes are needed: all new IDs must exist before any See list is rewritten,
            // since a See may point to an entry later in the list.
            Dictionary<int, int> idMap = new Dictionary<int, int>();

            foreach (NIEntry entry in source.Entries)
            {
                idMap[entry.Id] = dest.CreateTopicId();
            }

            foreach (NIEntry entry in source.Entries)
            {
                entry.Id = idMap[entry.Id];
                for (int i = 0; i < entry.See.Count; i++)
                {
                    // A See ID not found among the source entries throws KeyNotFoundException.
                    entry.See[i] = idMap[entry.See[i]];
                }
                dest.AddEntry(entry);
            }
        }
    }
}
