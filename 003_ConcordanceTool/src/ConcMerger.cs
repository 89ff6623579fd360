using System.Collections.Generic;
using Paratext.Data;
using CBUtilities;
using ConcordanceTool.Data;

namespace ConcordanceTool
{
	/// <summary>
	/// Class to merge two concordances together
	/// </summary>
	class ConcMerger
	{
		/// <summary>
		/// Source topics are rewritten in place and added to dest, so source must not be used after
		/// the merge.
		/// </summary>
		public static void Merge(Concordance dest, Concordance source, TextSource destTextSource)
		{
			Dictionary<int, int> idMap = new Dictionary<int, int>(); // map from source topic id to dest topid id.

			// Add the topics from the source into the end of the destination.
			foreach (ConcTopic topic in source.Topics)
				idMap[topic.Id] = dest.CreateTopicId();
			// Every source id must be mapped before any topic is rewritten, because a See
			// reference may point to a topic later in the list.
			foreach (ConcTopic t in source.Topics)
			{
				t.Id = idMap[t.Id]; // fix up the ids to fit.
				for (int i = 0; i < t.See.Count; i++)
				{
					t.See[i] = idMap[t.See[i]];
				}
				dest.AddTopic(t);
			}
			// Deal with duplicate verses and entries and titles. First find them, then process them. BracketWarns
			// don't make any sense here.
			WarningFinder w = new WarningFinder(dest, destTextSource);
			foreach (Warning warn in w.FindDuplicateTitles())
			{
				// Option 1 is taken for duplicate titles, unlike the verse and item passes below,
				// which take option 0.
				warn.OptionActions[1].Do();
			}
			foreach (Warning warn in w.FindDuplicateVerses())
			{
				warn.OptionActions[0].Do(); // merge them (as opposed to discarding the source versions).
			}
			foreach (Warning warn in w.FindDuplicateItems())
			{
				warn.OptionActions[0].Do(); // merge them (as opposed to discarding the source versions).
			}
		}
	}
}
