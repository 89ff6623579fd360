using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Interlinear;
using Paratext.Data.Linguistics;
using PtxUtils;

namespace Paratext.Interlinear
{
	/// <summary>
	/// This gets used when lexical analysis data is out of synch with interlinear data.  The algorithm
	/// will try to preserve interlinear glosses, but possibly remove some that are dependent on lexical
	/// analysis boundaries that have changed.  In the case of a lexical analysis that has cross verse
	/// boundaries, you may need to find this out in addition to the current verse in order for this
	/// to work reliably for the current verse.
	/// </summary>
	///
	public class VerseDataRescuer
	{
		/// <summary>
		/// If every cluster id still exists, the data is left untouched. Otherwise each cluster
		/// keeps its gloss data only where its LexemesId can be matched by position to a current
		/// lexeme cluster, and it takes that cluster's text range.
		/// </summary>
		public void Rescue(VerseData verseData, List<LexemeCluster> lexemeClusters)
		{
			ILookup<string, LexemeCluster> lexClustsById = lexemeClusters.ToLookup(lc => lc.Id);
			ILookup<string, ClusterData> verseClustsByLexemesId = verseData.Clusters.ToLookup(vc => vc.LexemesId);
			if (verseData.Clusters.All(vc => lexClustsById.Contains(vc.Id)))
			{
				// It's all good.
				return;
			}

			// only consider lexeme clusters referenced in the verse data
			// this speeds things up and may increase the accuracy of the judgments.
			lexemeClusters =
				lexemeClusters.Where(lc => verseClustsByLexemesId.Contains(lc.LexemesId)).OrderBy(lc => lc.TextRange.Index).ToList();
			// Both sides are sorted by text position so that the longest-common-subsequence match
			// follows reading order.
			List<ClusterData> orderedVerseClusterDatas = verseData.Clusters.OrderBy(cd => cd.TextRange.Index).ToList();
			var updatedVerseClusterDatas = new List<ClusterData>();

			// Matching is done separately for each cluster type. Every pass is given all of the
			// verse's cluster data, though.
			foreach (LexemeClusterType clusterType in EnumUtils.GetValues<LexemeClusterType>())
			{
				var orderedLexemeClustersOfCorrectType = lexemeClusters.Where(lc => lc.Type == clusterType).ToList();
				updatedVerseClusterDatas.AddRange(FindBestMatches(orderedLexemeClustersOfCorrectType, orderedVerseClusterDatas));
			}

			verseData.Clusters = updatedVerseClusterDatas;
		}

		private IEnumerable<ClusterData> FindBestMatches(List<LexemeCluster> lexemeClusters, IEnumerable<ClusterData> clusterDatas)
		{
			var listCopy = new List<ClusterData>(clusterDatas);
			// With a single entry, the match goes to the lexeme cluster with the same LexemesId
			// that lies nearest in text position. For example, with entries at 10 and 40 and old
			// data at 35, the one at 40 wins.
			if (listCopy.Count == 1)
			{
				var lc = lexemeClusters.Where(li => li.LexemesId == listCopy[0].LexemesId)
					.OrderBy(li => Math.Abs(li.TextRange.Index - listCopy[0].TextRange.Index))
					.FirstOrDefault();
				if (lc != null)
				{
					listCopy[0].TextRange = lc.TextRange;
					return listCopy;
				}

				listCopy.RemoveAt(0);
				return listCopy;
			}

			var lcsFinder = new LongestCommonSubsequenceFinder<string, string>();
			List<int> indices = lcsFinder.Find(
				listCopy.Select(vc => vc.LexemesId).ToList(),
				lexemeClusters.Select(lc => lc.LexemesId).ToList(),
				(x, y) => x == y);
			// The loop runs backwards so that RemoveAt(i) does not shift entries that are still to
			// be visited. An index of -1 means there was no counterpart, and the entry is dropped.
			for (int i = indices.Count - 1; i >= 0; i--)
			{
				if (indices[i] == -1)
				{
					listCopy.RemoveAt(i);
					continue;
				}

				listCopy[i].TextRange = lexemeClusters[indices[i]].TextRange;
			}

			return listCopy;
		}
	}
}
