/*
 * Finds morph groups by aligning a word catalog with a catalog of semantic tags over the same
 * verses. A morph group is a root with the inflection sets and surface forms seen with it. Analyse
 * runs the stages in order: prune inflections and roots by how many words they connect, then build
 * and re-elect gloss-backed groups over five passes. It then grows those groups with more
 * inflected words found through related tags, and finally hypothesizes extra groups from words
 * nothing has claimed. Every stage shares one InflSystem and sets its root and inflection limits
 * before parsing, since ParseWord results depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Linguistics.Morph
{
	/// <summary>
	/// Performs first-stage morphological analysis
	/// </summary>
	public class MorphAnalyser
	{
		/// <summary>
		/// Shared parser whose root and inflection limits are reset by each stage below; every
		/// ParseWord result depends on the limits last set.
		/// </summary>
		private readonly InflSystem inflSystem;
		private readonly Catalog wordCat;
		private readonly Catalog semanticCat;
		/// <summary>
		/// Each catalog is wrapped in its own one-catalog set so juncture finders can be built both
		/// ways: tags to words here, words to tags in HypothesizeInflections.
		/// </summary>
		private readonly CatalogSet semanticCatSet;
		private readonly CatalogSet wordCatSet;
		private readonly JunctureFinder juncFinder;

		///--------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="T:MorphAnalyser"/> class.
		/// </summary>
		/// <param name="inflSystem">The inflection system.</param>
		/// <param name="wordCat">The word catalog.</param>
		/// <param name="semanticCat">The semantic tags catalog.</param>
		///--------------------------------------------------------------------------------
		public MorphAnalyser(InflSystem inflSystem, Catalog wordCat, Catalog semanticCat)
		{
			this.inflSystem = inflSystem;
			this.wordCat = wordCat;
			this.semanticCat = semanticCat;
			wordCatSet = new CatalogSet(wordCat.Corpus);
			wordCatSet.AddCatalog(wordCat);
			semanticCatSet = new CatalogSet(semanticCat.Corpus);
			semanticCatSet.AddCatalog(semanticCat);
			// Semantic tags are the source and words the target; MorphScorer only answers
			// viability questions, since its Score overloads throw.
			juncFinder = new JunctureFinder(semanticCatSet, wordCatSet, new MorphScorer());
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		/// Analyses this instance.
		/// </summary>
		///--------------------------------------------------------------------------------
		public List<MorphGroup> Analyse()
		{
			// Receives the inflection frequencies of the final pass, later used to limit parsing
			// and to elect hypothesized groups.
			Dictionary<Infl, int> highValueInflFreqMap;
			List<MorphGroup> glossMorphGroups = FindGlossMorphGroups(out highValueInflFreqMap);

			// collect all used surface forms
			var usedSurfs = new HashSet<string>();
			foreach (MorphGroup morphGroup in glossMorphGroups)
			{
				foreach (MorphGroupInfl morphGroupInfl in morphGroup.MorphGroupInfls)
				{
					foreach (string surf in morphGroupInfl.SurfForms)
						usedSurfs.Add(surf);
				}
			}

			// hypothesize inflections for initial morph groups
			HypothesizeInflections(glossMorphGroups, usedSurfs);

			// collect all used surface forms
			foreach (MorphGroup morphGroup in glossMorphGroups)
			{
				foreach (MorphGroupInfl morphGroupInfl in morphGroup.MorphGroupInfls)
				{
					foreach (string surf in morphGroupInfl.SurfForms)
						usedSurfs.Add(surf);
				}
			}

			// Runs after the second collection so words just attached to gloss groups are not
			// claimed again; it also resets the parser limits HypothesizeInflections left on the
			// last group's root.
			List<MorphGroup> hypMorphGroups = HypothesizeMorphGroups(highValueInflFreqMap, usedSurfs);

			// hypothesize inflections for new morph groups
			HypothesizeInflections(hypMorphGroups, usedSurfs);

			// Hypothesized groups follow the gloss-backed ones in the returned list.
			glossMorphGroups.AddRange(hypMorphGroups);
			return glossMorphGroups;
		}

		private List<MorphGroup> FindGlossMorphGroups(out Dictionary<Infl, int> highValueInflFreqMap)
		{
			List<Infl> viableInfls = FindViableInfls();
			inflSystem.LimitInfls(viableInfls);
			// Roots are counted after LimitInfls, so their counts come from parses under the
			// viable-inflection limit.
			List<Root> viableRoots = FindViableRoots();
			inflSystem.LimitRoots(viableRoots);

			// Roots and inflections are the nodes; each parse adds an edge from its root to each
			// of its inflections.
			Graph rootInflGraph = new Graph(wordCat.Entries.Count);
			using (IProgressSession session = Progress.Mgr.StartTask(0, wordCat.Entries.Count, Localizer.Str("Morphology: Re-parsing all words")))
			{
				for (int i = 0; i < wordCat.Entries.Count; i++)
				{
					session.Value = i;
					Entry wordEntry = wordCat.Entries[i];
					var wordItem = (WordItem)wordEntry.Item;
					List<ParsedWord> parWords = inflSystem.ParseWord(wordItem.Str);
					foreach (ParsedWord parWord in parWords)
					{
						foreach (Infl infl in parWord.InflSet.Infls)
							rootInflGraph.AddEdge(parWord.Root, infl);
					}
				}
			}
			// After pruning, the surviving roots and inflections become the new parse limits, and
			// each inflection's frequency is its number of live edges.
			RemoveLowConnecting(rootInflGraph);
			Dictionary<Infl, int> inflFreqMap = CreateInflFreqMap(rootInflGraph);
			HashSet<Root> rootSet = CreateRootSet(rootInflGraph);
			inflSystem.LimitRoots(rootSet);
			inflSystem.LimitInfls(inflFreqMap.Keys);

			List<MorphGroup> morphGroups = null;
			Dictionary<Infl, int> highFreqInflMorphGroupMap = inflFreqMap;
			using (IProgressSession session = Progress.Mgr.StartTask(0, 5))
			{
				// Four strict passes (tags seen at least 40 times, gloss ratio at least 0.2), each
				// rebuilding the graph from the elected groups and narrowing inflections to those
				// still connecting enough roots.
				for (int iter = 1; iter <= 4; iter++)
				{
					session.Text = string.Format(Localizer.Str("Morphology: Pass {0}/5"), iter);
					morphGroups = GenerateMorphGroups(40, 0.2, highFreqInflMorphGroupMap);

					// rebuild graph for infl finding pass
					rootInflGraph = CreateRootInflGraphFromMorphGroups(morphGroups);
					RemoveLowConnecting(rootInflGraph);
					highFreqInflMorphGroupMap = CreateInflFreqMap(rootInflGraph);
					inflSystem.LimitInfls(highFreqInflMorphGroupMap.Keys);
					session.Text = string.Empty;
					session.Incr(1);
				}

				session.Text = Localizer.Str("Morphology: Pass 5/5");
				// A looser last pass (at least 10 occurrences, ratio 0.1) produces the result,
				// electing with the frequencies from pass four.
				morphGroups = GenerateMorphGroups(10, 0.1, highFreqInflMorphGroupMap);
			}

			highValueInflFreqMap = highFreqInflMorphGroupMap;
			return morphGroups;
		}

		/// <summary>
		/// Counts, for each inflection, the distinct words having some parse that uses it, and
		/// keeps those reaching MinInflConnectivity.
		/// </summary>
		private List<Infl> FindViableInfls()
		{
			var inflWordCounts = new Dictionary<Infl, ItemCount>();
			using (IProgressSession session = Progress.Mgr.StartTask(0, wordCat.Entries.Count, Localizer.Str("Morphology: Finding viable inflections")))
			{
				for (int i = 0; i < wordCat.Entries.Count; i++)
				{
					session.Value = i;
					Entry wordEntry = wordCat.Entries[i];
					var wordItem = (WordItem)wordEntry.Item;
					List<ParsedWord> parWords = inflSystem.ParseWord(wordItem.Str);
					foreach (ParsedWord parWord in parWords)
					{
						foreach (Infl infl in parWord.InflSet.Infls)
						{
							ItemCount itemCount;
							if (!inflWordCounts.TryGetValue(infl, out itemCount))
								inflWordCounts[infl] = itemCount = new ItemCount();
							// Words are visited in increasing index, so comparing with LastWordId
							// counts a word once even when several parses carry the same
							// inflection; word 7 parsed two ways with inflection X raises X's
							// count by one.
							if (i > itemCount.LastWordId)
							{
								itemCount.WordCount++;
								itemCount.LastWordId = i;
							}
						}
					}
				}
			}

			var viableInfls = new List<Infl>();
			foreach (KeyValuePair<Infl, ItemCount> pair in inflWordCounts)
			{
				if (pair.Value.WordCount >= inflSystem.MinInflConnectivity)
					viableInfls.Add(pair.Key);
			}
			return viableInfls;
		}

		/// <summary>
		/// Same distinct-word counting as FindViableInfls, per root, keeping roots that reach
		/// MinRootConnectivity.
		/// </summary>
		private List<Root> FindViableRoots()
		{
			var rootWordCounts = new Dictionary<Root, ItemCount>();
			using (IProgressSession session = Progress.Mgr.StartTask(0, wordCat.Entries.Count, Localizer.Str("Morphology: Finding viable roots")))
			{
				for (int i = 0; i < wordCat.Entries.Count; i++)
				{
					session.Value = i;
					Entry wordEntry = wordCat.Entries[i];
					var wordItem = (WordItem)wordEntry.Item;
					List<ParsedWord> parWords = inflSystem.ParseWord(wordItem.Str);
					foreach (ParsedWord parWord in parWords)
					{
						ItemCount itemCount;
						if (!rootWordCounts.TryGetValue(parWord.Root, out itemCount))
							rootWordCounts[parWord.Root] = itemCount = new ItemCount();
						if (i > itemCount.LastWordId)
						{
							itemCount.WordCount++;
							itemCount.LastWordId = i;
						}
					}
				}
			}

			var viableRoots = new List<Root>();
			foreach (KeyValuePair<Root, ItemCount> pair in rootWordCounts)
			{
				if (pair.Value.WordCount >= inflSystem.MinRootConnectivity)
					viableRoots.Add(pair.Key);
			}
			return viableRoots;
		}

		/// <summary>
		/// Glosses each mid-frequency semantic tag into parsed words, builds candidate groups per
		/// tag and elects among them, then runs a second election over the winners of all tags.
		/// </summary>
		private List<MorphGroup> GenerateMorphGroups(int minSemanticFreq, double minRInv, Dictionary<Infl, int> inflFreqMap)
		{
			var glossMorphGroups = new List<MorphGroup>();
			int maxSemanticFreq = semanticCat.Corpus.Verses.Count;
			using (IProgressSession session = Progress.Mgr.StartTask(0, semanticCat.Entries.Count))
			{
				for (int i = 0; i < semanticCat.Entries.Count; i++)
				{
					session.Value = i;
					Entry semEntry = semanticCat.Entries[i];
					// Tags whose Count exceeds a tenth of the verse count are skipped; with 5000
					// verses and minSemanticFreq 40, only counts from 40 to 500 pass.
					if ((semEntry.Count <= (maxSemanticFreq / 10)) && (semEntry.Count >= minSemanticFreq))
					{
						List<ParsedWord> glossParsedWords = GlossSemantic(semEntry.Item);
						List<MorphGroup> morphGroups = CreateMorphGroups(glossParsedWords, minRInv);
						glossMorphGroups.AddRange(ElectMorphGroups(morphGroups, inflFreqMap));
					}
				}
			}
			return ElectMorphGroups(glossMorphGroups, inflFreqMap);
		}

		/// <summary>
		/// Skips dead nodes and root nodes; an inflection maps to the number of live edges it still
		/// has.
		/// </summary>
		private static Dictionary<Infl, int> CreateInflFreqMap(Graph rootInflGraph)
		{
			var inflFreqMap = new Dictionary<Infl, int>();
			for (int i = 0; i < rootInflGraph.NodeCount; i++)
			{
				Graph.Node node = rootInflGraph[i];
				if (node.Alive)
				{
					var infl = node.Item as Infl;
					if (infl != null)
						inflFreqMap[infl] = node.LiveEdgeCount;
				}
			}
			return inflFreqMap;
		}

		private static HashSet<Root> CreateRootSet(Graph rootInflGraph)
		{
			var rootSet = new HashSet<Root>();
			for (int i = 0; i < rootInflGraph.NodeCount; i++)
			{
				Graph.Node node = rootInflGraph[i];
				if (node.Alive)
				{
					var root = node.Item as Root;
					if (root != null)
						rootSet.Add(root);
				}
			}
			return rootSet;
		}

		/// <summary>
		/// Edges come only from the elected groups' inflection sets, so the next pruning sees which
		/// inflections the groups actually use.
		/// </summary>
		private static Graph CreateRootInflGraphFromMorphGroups(List<MorphGroup> morphGroups)
		{
			var rootInflGraph = new Graph(morphGroups.Count);
			foreach (MorphGroup morphGroup in morphGroups)
			{
				foreach (MorphGroupInfl mgInfl in morphGroup.MorphGroupInfls)
				{
					foreach (Infl infl in mgInfl.InflSet.Infls)
						rootInflGraph.AddEdge(morphGroup.Root, infl);
				}
			}
			return rootInflGraph;
		}

		/// <summary>
		/// Kills roots and inflections below their connectivity minimums and sweeps again after any
		/// kill, so a node that falls short only after a neighbour dies is still caught; stops
		/// after a sweep with no kill.
		/// </summary>
		private void RemoveLowConnecting(Graph graph)
		{
			bool noneRemoved;
			do
			{
				noneRemoved = true;
				for (int i = 0; i < graph.NodeCount; i++)
				{
					Graph.Node node = graph[i];
					if (node.Alive)
					{
						object item = node.Item;
						if (((item is Root) && (node.LiveEdgeCount < inflSystem.MinRootConnectivity)) || ((item is Infl) && (node.LiveEdgeCount < inflSystem.MinInflConnectivity)))
						{
							node.Kill();
							noneRemoved = false;
						}
					}
				}
			} while (!noneRemoved);
		}

		/// <summary>
		/// Finds the words juncturing with the tag and parses each; every parse carries the tag as
		/// gloss plus the juncture's match and source counts for CreateMorphGroups' ratio. No
		/// junctures gives an empty list.
		/// </summary>
		private List<ParsedWord> GlossSemantic(Item item)
		{
			List<Juncture> junctures = juncFinder.FindJunctures(item);
			if ((junctures == null) || (junctures.Count == 0))
				return new List<ParsedWord>();

			var glossParsedWords = new List<ParsedWord>();
			foreach (Juncture juncture in junctures)
			{
				var wordItem = (WordItem) juncture.TrgtItem;
				string str = wordItem.Str;
				List<ParsedWord> parsedWords = inflSystem.ParseWord(str);
				foreach (ParsedWord parWord in parsedWords)
				{
					parWord.GlossItem = juncture.SrcItem;
					parWord.MatchCount = juncture.MatchCount;
					parWord.SrcCount = juncture.SrcCount;
				}
				glossParsedWords.AddRange(parsedWords);
			}
			return glossParsedWords;
		}

		private List<MorphGroup> CreateMorphGroups(List<ParsedWord> parsedWords, double minRInv)
		{
			// One group per root, taking gloss item and SrcCount from that root's first parse;
			// each parse adds one inflection set with its single surface form, and parses sharing
			// a set merge.
			var morphGroupsMap = new Dictionary<Root, MorphGroup>(parsedWords.Count);
			foreach (ParsedWord parWord in parsedWords)
			{
				MorphGroup morphGroup;
				if (!morphGroupsMap.TryGetValue(parWord.Root, out morphGroup))
				{
					morphGroup = new MorphGroup();
					morphGroup.Root = parWord.Root;
					morphGroup.GlossItem = parWord.GlossItem;
					morphGroup.SrcCount = parWord.SrcCount;
					morphGroupsMap.Add(parWord.Root, morphGroup);
				}
				var morphGroupInfl = new MorphGroupInfl();
				morphGroupInfl.InflSet = parWord.InflSet;
				morphGroupInfl.SurfForms = new[] {parWord.Word};
				morphGroupInfl.MatchCount = parWord.MatchCount;
				morphGroup.AddMorphGroupInfl(morphGroupInfl);
			}

			var glossMorphGroups = new List<MorphGroup>();
			foreach (MorphGroup morphGroup in morphGroupsMap.Values)
			{
				// Fraction of the tag's occurrences matched by the group's words: SrcCount 50 with
				// match counts 6 and 5 gives 11/50 = 0.22, passing minRInv 0.2. The group also
				// needs two or more distinct inflection sets.
				double rInv = (double)morphGroup.SumMatchCount / morphGroup.SrcCount;
				if ((rInv >= minRInv) && (morphGroup.MorphGroupInfls.Length > 1))
					glossMorphGroups.Add(morphGroup);
			}
			return glossMorphGroups;
		}

		/// <summary>
		/// Current best claim on one surface form: the winning group's index, size and rarity.
		/// </summary>
		private sealed class BestMorphGroupVote
		{
			public readonly int GroupId;
			public readonly int Size;
			public readonly double Rarity;

            public BestMorphGroupVote(int groupId, int size, double rarity)
			{
				this.GroupId = groupId;
				this.Size = size;
				this.Rarity = rarity;
			}
		}

		/// <summary>
		/// Each surface form votes for one group and groups winning enough of their own forms are
		/// kept. Size adds 100 per inflection set with MatchCount over 1 and 1 otherwise, skipping
		/// sets with any inflection absent from inflFreqMap; rarity averages 1/frequency over the
		/// counted inflections.
		/// </summary>
		private static List<MorphGroup> ElectMorphGroups(List<MorphGroup> morphGroups, Dictionary<Infl, int> inflFreqMap)
		{
			var bestVotes = new Dictionary<string, BestMorphGroupVote>();
			for (int i = 0; i < morphGroups.Count; i++)
			{
				MorphGroup morphGroup = morphGroups[i];
				int size = 0;
				double rarity = 0;
				int inflCount = 0;
				foreach (MorphGroupInfl mgInfl in morphGroup.MorphGroupInfls)
				{
					bool hasUnknownInflection = mgInfl.InflSet.Infls.Any(infl => !inflFreqMap.ContainsKey(infl));
					if (hasUnknownInflection)
						continue;

					if (mgInfl.MatchCount > 1)
						size += 100;
					else
						size++;
					foreach (Infl infl in mgInfl.InflSet.Infls)
					{
						int freq = inflFreqMap[infl];
						rarity += (1.0 / freq);
						inflCount++;
					}
				}

				// A group whose size stays 0 claims no surface forms.
				if (size != 0)
				{
					rarity /= inflCount;
					foreach (MorphGroupInfl mgInfl in morphGroup.MorphGroupInfls)
					{
						foreach (string surf in mgInfl.SurfForms)
						{
							BestMorphGroupVote bestVote;
							bool foundBestVote = bestVotes.TryGetValue(surf, out bestVote);
							// A new group takes the form when it is at least 0.9 times the current
							// size and either over 1.111 times larger or no rarer; a later group
							// wins exact ties. Against size 100 and rarity 0.05, size 95 wins only
							// with rarity at most 0.05, while size 112 wins regardless.
							if (!foundBestVote || ((size >= bestVote.Size * 0.9) && ((size > bestVote.Size * 1.111) || !(rarity > bestVote.Rarity))))
							{
								bestVote = new BestMorphGroupVote(i, size, rarity);
								bestVotes[surf] = bestVote;
							}
						}
					}
				}
			}
			var voteCounts = new int[morphGroups.Count];
			foreach (BestMorphGroupVote bestVote in bestVotes.Values)
				voteCounts[bestVote.GroupId]++;

			var glossMorphGroups = new List<MorphGroup>();
			for (int i = 0; i < morphGroups.Count; i++)
			{
				MorphGroup morphGroup = morphGroups[i];
				// Needs two or more won forms and at least half its inflection-set count, rounded
				// down: a group with 5 sets needs 2 votes, one with 6 needs 3.
				if ((voteCounts[i] >= 2) && (voteCounts[i] >= morphGroup.MorphGroupInfls.Length / 2))
					glossMorphGroups.Add(morphGroup);
			}
			return glossMorphGroups;
		}

		/// <summary>
		/// Grows each group with words of its root. From the verses of its surface forms it finds
		/// the best-scoring semantic tags, then parses words juncturing with those tags and adds
		/// every parse of an unclaimed word. The root limit set for each group stays set after the
		/// loop.
		/// </summary>
		private void HypothesizeInflections(List<MorphGroup> glossMorphGroups, HashSet<string> usedSurfs)
		{
			var betaInvScorer = new BetaInvScorer();
			var inflJuncFinder = new JunctureFinder(wordCatSet, semanticCatSet, betaInvScorer);
			using (IProgressSession session = Progress.Mgr.StartTask(0, glossMorphGroups.Count, Localizer.Str("Morphology: Hypothesizing Inflections")))
			{
				foreach (MorphGroup morphGroup in glossMorphGroups)
				{
					session.Incr(1);

					// get all surface forms and verse references for those surface forms
					var singleRootSet = new List<Root>(1);
					singleRootSet.Add(morphGroup.Root);
					inflSystem.LimitRoots(singleRootSet);
					inflSystem.LimitInfls(null);
					// Verse ids of every surface form of the group, merged with
					// ReverseCatalog.Union.
					int[] surfRefs = new int[0];
					foreach (MorphGroupInfl morphGroupInfl in morphGroup.MorphGroupInfls)
					{
						foreach (string surf in morphGroupInfl.SurfForms)
						{
							var item = new WordItem(surf);
							surfRefs = ReverseCatalog.Union(surfRefs, wordCat.Reverse.LookupItemVerseSeqIds(item));
						}
					}

					// find junctures in those verses
					List<Juncture> junctures = inflJuncFinder.FindJunctures(wordCat, null, surfRefs);
					if ((junctures == null) || (junctures.Count == 0))
						continue;

					// score the junctures
					var scoredJunctures = new List<ScoredJuncture>(junctures.Count);
					foreach (Juncture juncture in junctures)
						scoredJunctures.Add(new ScoredJuncture(juncture, betaInvScorer.Score(juncture)));

					// sort the scored junctures in order of quality
					scoredJunctures.Sort(new ScoredJunctureScoreComparer());

					// create verse set from top scoring junctures gloss items
					var glossVerseRefs = new int[0];
					// Only the three best tags' verses are merged, or fewer when fewer junctures
					// were found.
					for (int j = 0; (j < 3) && (j < scoredJunctures.Count); j++)
					{
						Item glossItem = scoredJunctures[j].Juncture.TrgtItem;
						glossVerseRefs = ReverseCatalog.Union(glossVerseRefs, semanticCat.Reverse.LookupItemVerseSeqIds(glossItem));
					}

					// find all junctures in those verses
					junctures = juncFinder.FindJunctures(semanticCat, null, glossVerseRefs);
					if ((junctures == null) || (junctures.Count == 0))
						continue;

					foreach (Juncture juncture in junctures)
					{
						string wordStr = ((WordItem) juncture.TrgtItem).Str;
						// usedSurfs is not updated here, so a word added to one group stays
						// available to later groups in this loop.
						if (!usedSurfs.Contains(wordStr))
						{
							List<ParsedWord> parsedWords = inflSystem.ParseWord(wordStr);
							foreach (ParsedWord parWord in parsedWords)
							{
								var morphGroupInfl = new MorphGroupInfl();
								morphGroupInfl.InflSet = parWord.InflSet;
								morphGroupInfl.SurfForms = new[] { parWord.Word };
								morphGroupInfl.MatchCount = parWord.MatchCount;
								morphGroup.AddMorphGroupInfl(morphGroupInfl);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds groups without gloss evidence. Every unclaimed, infrequent word is parsed with
		/// any root but only high-value inflections, and parses are bucketed by root. Each root
		/// with two or more parses becomes a group, and the groups then face the same election.
		/// </summary>
		private List<MorphGroup> HypothesizeMorphGroups(Dictionary<Infl, int> highValueInflFreqMap, HashSet<string> usedSurfs)
		{
			inflSystem.LimitRoots(null);
			inflSystem.LimitInfls(highValueInflFreqMap.Keys);
			Dictionary<Root, List<ParsedWord>> parsedWordsByRoot;
			var parsedWordGroups = new List<List<ParsedWord>>();
			var glossMorphGroups = new List<MorphGroup>();
			using (IProgressSession session = Progress.Mgr.StartTask(0, wordCat.Entries.Count, Localizer.Str("Parsing Words")))
			{
				parsedWordsByRoot = new Dictionary<Root, List<ParsedWord>>();
				for (int entryIndex = 0; entryIndex < wordCat.Entries.Count; entryIndex++)
				{
					session.Value = entryIndex;
					Entry entry = wordCat.Entries[entryIndex];
					var wordItem = (WordItem) entry.Item;
					// Words whose Count exceeds a twentieth of the verse count are skipped; with
					// 5000 verses the limit is 250.
					if ((entry.Count <= wordCat.Corpus.Verses.Count / 20) && !usedSurfs.Contains(wordItem.Str))
					{
						List<ParsedWord> parsedWords = inflSystem.ParseWord(wordItem.Str);
						foreach (ParsedWord parWord in parsedWords)
						{
							List<ParsedWord> wordGroup;
							if (!parsedWordsByRoot.TryGetValue(parWord.Root, out wordGroup))
								parsedWordsByRoot[parWord.Root] = wordGroup = new List<ParsedWord>();
							wordGroup.Add(parWord);
						}
					}
				}
			}

			parsedWordGroups.AddRange(parsedWordsByRoot.Values);
			using (IProgressSession session = Progress.Mgr.StartTask(0, parsedWordGroups.Count, Localizer.Str("Morphology: Hypothesizing Groups")))
			{
				for (int i = 0; i < parsedWordGroups.Count; i++)
				{
					session.Incr(1);
					List<ParsedWord> parsedWords = parsedWordGroups[i];
					if (parsedWords.Count >= 2)
					{
						var morphGroup = new MorphGroup();
						morphGroup.Root = parsedWords[0].Root;
						foreach (ParsedWord parWord in parsedWords)
						{
							// A parse whose inflection set is already in the group adds its
							// surface form there. MatchCount is never set here, so in the election
							// each counted set adds 1 to size.
							MorphGroupInfl mgInfl = morphGroup[parWord.InflSet];
							if (mgInfl != null)
								mgInfl.AddSurfaceForm(parWord.Word);
							else
							{
								mgInfl = new MorphGroupInfl();
								mgInfl.InflSet = parWord.InflSet;
								mgInfl.SurfForms = new[] { parWord.Word };
								morphGroup.AddMorphGroupInfl(mgInfl);
							}
						}
						glossMorphGroups.Add(morphGroup);
						parsedWordGroups[i] = null; // no need to process this group again
					}
				}
			}

			glossMorphGroups = ElectMorphGroups(glossMorphGroups, highValueInflFreqMap);
			return glossMorphGroups;
		}
	}

	/// <summary>
	/// Distinct-word counter for one root or inflection; LastWordId starts at -1 so word index 0 is
	/// counted.
	/// </summary>
	internal sealed class ItemCount
	{
        public int WordCount;
        public int LastWordId = -1;
    }

    /// <summary>
    /// Scorer used only for viability checks by the tag-to-word juncture finder; both Score
    /// overloads throw NotSupportedException.
    /// </summary>
    internal sealed class MorphScorer: Scorer
	{
		public double Score(Juncture juncture)
		{
			throw new NotSupportedException();
		}

		public double Score(Item srcItem, Item trgtItem, int verseCount, int srcCount, int trgtCount, int matchCount)
		{
			throw new NotSupportedException();
		}

		public bool IsViable(Juncture junc)
		{
			// Target match ratio rescaled against the chance rate SrcCount/VerseCount: 30 of 100
			// target occurrences matched with a source in 100 of 1000 verses gives (0.3 - 0.1)/(1
			// - 0.1) ≈ 0.22, which passes.
			double trgtMatchRatio = (double) junc.MatchCount / junc.TrgtCount;
			double baseRatio = (double) junc.SrcCount / junc.VerseCount;
			trgtMatchRatio = (trgtMatchRatio - baseRatio) / (1.0 - baseRatio);
			return trgtMatchRatio > 0.2;
		}

		public bool IsViable (int srcCount, int trgtCount)
		{
			// The target may occur at most three times as often as the source; source count 10
			// allows target counts up to 30.
			return trgtCount <= (srcCount * 3);
		}
	}
}
