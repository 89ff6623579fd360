using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SIL.Extensions;

namespace PtxUtils
{
	/// <summary>
	/// Learns character-level replacement rules from input/output pairs and applies them to new
	/// input. Every string is padded with maxContext spaces at both ends before use.
	/// </summary>
	public class StringChangeRuleEngine
	{
		private const int maxContext = 4;
		private const int maxNoChange = 4;
		private const int minNoChange = 2;
		private const string casesFilenameEnding = "_Cases.xml";
		private const string rulesFilenameEnding = "_Rules.xml";
		private readonly string context;

		private readonly SerializableStringDictionary cases = new SerializableStringDictionary();
		private readonly Dictionary<Rule, RuleStat> ruleMap = new Dictionary<Rule, RuleStat>();
		private List<RuleStat> ruleStats = new List<RuleStat>();
		private bool createNoChangeRules = true;
		private readonly object lockObject = new object();

		public StringChangeRuleEngine()
		{
			context = new string(' ', maxContext);
		}

		public bool CreateNoChangeRules
		{
			get { return createNoChangeRules; }
			set { createNoChangeRules = value; }
		}

		public int CaseCount
		{
			get { lock(lockObject) return cases.Count; }
		}

		// Creates rules from difference of input => output
		private IEnumerable<Rule> MakeRules(string input, string output)
		{
			var diffs = DiffEngine.Diff<char>(input.ToCharArray(), output.ToCharArray());
			var changes = new List<Change>();
			// A sentinel diff at the end of both strings lets the loop compute ContextAfter for
			// the last real diff from diffs[i + 1].
			diffs.Add(new DiffEngine.Item(input.Length, output.Length, 0, 0));
			for (var i = 0; i < diffs.Count - 1; i++)
				changes.Add(new Change
					{
						Find = input.Substring(diffs[i].StartA, diffs[i].deletedA),
						Replace = output.Substring(diffs[i].StartB, diffs[i].insertedB),
						Index = diffs[i].StartA,
						ContextBefore = i > 0 ? diffs[i].StartA - (diffs[i - 1].StartA + diffs[i - 1].deletedA) : diffs[i].StartA,
						ContextAfter = diffs[i + 1].StartA - (diffs[i].StartA + diffs[i].deletedA)
					});
			// attempt to tighten the rules by concatenating consecutive changes
			var mergedChanges = new List<Change>();
			foreach (var change in changes)
			{
				if (mergedChanges.Count > 0)
				{
					var prevChange = mergedChanges[mergedChanges.Count - 1];
					var noChangeCount = change.Index - prevChange.Index - prevChange.Find.Length;
					// Changes separated by fewer than minNoChange unchanged characters are merged.
					// For example, two edits with one character between them become a single
					// change spanning all three.
					if (noChangeCount < minNoChange)
					{
						var noChange = input.Substring(change.Index - noChangeCount, noChangeCount);
						prevChange.Find += noChange + change.Find;
						prevChange.Replace += noChange + change.Replace;
						prevChange.ContextAfter = change.ContextAfter;
						continue;
					}
				}
				mergedChanges.Add(change);
			}
			changes = mergedChanges;
			// add in the unchanged segments
			if (createNoChangeRules)
			{
				// This includes the sentinel, so the unchanged tail after the last diff is also
				// covered.
				for (var i = 0; i < diffs.Count; i++)
				{
					var noChangeIndex = i > 0 ? diffs[i - 1].StartA + diffs[i - 1].deletedA : 0;
					var noChangeCount = diffs[i].StartA - noChangeIndex;
					if (noChangeCount >= minNoChange)
					{
						var noChange = input.Substring(noChangeIndex, noChangeCount);
						changes.Add(new Change { Find = noChange, Replace = noChange, Index = noChangeIndex });
					}
				}
			}
			// create the cartesian product of the changes
			var rules = new HashSet<Rule>();
			foreach (var change in changes)
			{
				if (change.Find != change.Replace)
				{
					// Each change produces one rule for every pairing of 0..maxContext characters
					// of context before and after, limited by the unchanged span on each side.
					for (var before = 0; before <= Math.Min(maxContext, change.ContextBefore); before++)
					{
						for (var after = 0; after <= Math.Min(maxContext, change.ContextAfter); after++)
						{
							// Avoid finding rules too close to the string boundary
							if (change.Index - before < maxContext - 1 ||
							    change.Index + change.Find.Length + after > input.Length - maxContext + 1)
								continue;
							var contextBefore = input.Substring(change.Index - before, before);
							var contextAfter = input.Substring(change.Index + change.Find.Length, after);
							var find = contextBefore + change.Find + contextAfter;
							var replace = contextBefore + change.Replace + contextAfter;
							// Rules made only of whitespace are dropped, because they would match
							// the padding anywhere.
							if (find.Trim().Length > 0)
								rules.Add(new Rule(find, replace));
						}
					}
				}
				else
				{
					// add a single rule for a portion of the unchanged string
					for (var length = minNoChange; length <= maxNoChange; length++)
					{
						// Identity rules of length 2 to 4 are made at every offset, so unchanged
						// text can be claimed before a shorter changing rule matches inside it.
						for (var noChangeIndex = 0; noChangeIndex <= change.Find.Length - length; noChangeIndex++)
						{
							var noChange = input.Substring(noChangeIndex + change.Index, length);
							if (noChange.Trim().Length > 0)
								rules.Add(new Rule(noChange, noChange));
						}
					}
				}
			}
			return rules;
		}

		/// <summary>
		/// Removes the specified rule.
		/// </summary>
		public void RemoveRule(string rule)
		{
			// newlines have spaces added to avoid finding rules too close to the beginning/ending
			rule = context + rule + context;
			lock (lockObject)
				cases.Remove(rule);
		}

		/// <summary>
		/// Predict a result based on a trained input using existing rules.
		/// Only indirectly changed portions of the string are passed along.
		/// Directly changed portion of the string are also returned
		/// </summary>
		public string ApplyRules(string input)
		{
			// newlines have spaces added to avoid finding rules too close to the beginning/ending
			input = context + input + context;

			// exact match
			string result;
			lock (lockObject)
			{
				// An input seen in training returns its recorded output without applying any
				// rules.
				if (cases.TryGetValue(input, out result))
					return result.Trim();
			}

			// first fragment is the unprocessed input
			var fragments = new List<Fragment> { new Fragment(input, false) };

			// keep processing rules until no new rules are applied
			RuleStat lastStat;
			// Each pass replaces one match with a processed fragment. The loop ends when no
			// unprocessed fragment matches any rule.
			do
			{
				lastStat = ApplyRules(fragments);
			} while (lastStat != null);

			// combine the fragments back into a string
			result = string.Join(null, fragments.Select(f => f.String));
			// remove the extra spaces put at the beginning and end of the result
			result = result.Trim();
			return result;
		}

		private sealed class Change
		{
			public int Index;
			public string Find;
			public string Replace;
			public int ContextBefore;
			public int ContextAfter;
		}

		/// <summary>
		/// Trains the ruleset using an input => output pair.
		/// Changed portions of the string are directly saved.
		/// </summary>
		public void Train(string input, string output)
		{
			// newlines have spaces added to avoid finding rules too close to the beginning/ending
			input = context + input + context;
			output = context + output + context;

			lock (lockObject)
			{
				// A repeated input replaces its earlier output in cases, but its rules are counted
				// again.
				cases[input] = output;

				if (input != output || createNoChangeRules)
				{
					var rules = MakeRules(input, output);

					foreach (var rule in rules)
					{
						RuleStat ruleStat;
						if (!ruleMap.TryGetValue(rule, out ruleStat))
						{
							ruleStat = new RuleStat { Rule = rule };
							// A newly created rule has its applicability counted against all
							// other cases; the current one is counted below.
							foreach (var key in cases.Keys)
							{
								if (key != input && StringUtils.FastIndexOf(key, rule.Find) >= 0)
									ruleStat.ApplicableCount++;
							}
							ruleMap[rule] = ruleStat;
						}
						ruleStat.AppliedCount++;
					}
				}
			}

			// This runs after the block above, so every rule, including a newly created one, is
			// counted once here for the current input.
			lock (lockObject)
			{
				// count the number of times the find rule is applicable
				foreach (var ruleStat in ruleMap.Values)
				{
					if (StringUtils.FastIndexOf(input, ruleStat.Rule.Find) >= 0)
						ruleStat.ApplicableCount++;
				}
			}
		}

		/// <summary>
		/// Signals to the training engine that all examples have been trained.
		/// Takes all saved differences and turns them into rules.
		/// Should be called after all partial training has occurred,
		/// and before attempting to call ApplyRules
		/// </summary>
		public void FinishTraining()
		{
			lock (lockObject)
			{
				// remove spurious rules
				foreach (var ruleStat in ruleMap.Values.ToList())
				{
					// Rules that could apply often (more than 10 inputs) but were produced fewer
					// than 3 times are treated as noise and removed.
					if (ruleStat.ApplicableCount > 10 && ruleStat.AppliedCount < 3)
						ruleMap.Remove(ruleStat.Rule);
				}
			}
			lock (lockObject)
			{
				// only keep moderately sensible rules
				ruleStats = ruleMap.Values.Where(rs => rs.Score >= 0.5).ToList();
			}
			// sort by descending length of find string, then descending score
			ruleStats.Sort();
		}

		/// <summary>
		/// Uses statistics to estimate how accurate the engine would be on producing output from a random input.
		/// </summary>
		public double EstimateSuccessRate()
		{
			double result;
			lock (lockObject)
			{
				// With no cases there is nothing to test, so the estimate is 1.0.
				if (cases.Count == 0)
					return 1.0;
				var r = new Random();
				var keys = cases.Keys.ToList();
				// use a Monte Carlo method to estimate the success rate
				result = 0;
				var trialCount = 100;
				for (var trial = 0; trial < trialCount; trial++)
				{
					var key = keys[r.Next(keys.Count)];
					var output = cases[key];
					// The key is trimmed before ApplyRules because ApplyRules pads its input
					// again. The case is set aside meanwhile, so the rules and not its recorded
					// output give the result.
					cases.Remove(key);
					var success = output.Trim() == ApplyRules(key.Trim());
					cases[key] = output;
					// This samples 100 times with replacement, so each success adds 0.01.
					if (success) result += 1.0/trialCount;
				}
			}

			// Summing 0.01 a hundred times can drift slightly above 1.0 in floating point, so the
			// result is clamped.
			return Math.Min(result, 1.0);
		}

		/// <summary>
		/// Remove all the rules that don't match the selector
		/// </summary>
		public void FilterRules(Func<Rule, bool> where)
		{
			// This changes only the sorted list that ApplyRules uses. ruleMap and the stored cases
			// keep the removed rules.
			ruleStats = ruleStats.Where(rs => where(rs.Rule)).ToList();
		}

		/// <summary>
		/// Save a set of rules
		/// </summary>
		public void SaveRules(string directory, string baseFileName)
		{
			var casesFilename = Path.Combine(directory, baseFileName + casesFilenameEnding);
			Memento.SetXml(cases, casesFilename);

			var rulesFilename = Path.Combine(directory, baseFileName + rulesFilenameEnding);
			Memento.SetXml(ruleStats, rulesFilename);
		}

		/// <summary>
		/// Reads a set of rules.  Returns false if file could not be read.
		/// </summary>
		public bool ReadRules(string directory, string baseFileName)
		{
			var casesFilename = Path.Combine(directory, baseFileName + casesFilenameEnding);
			// The local variable shadows the field. If the cases file cannot be read, the engine
			// is left unchanged.
			var cases = Memento.GetXml<SerializableStringDictionary>(casesFilename);
			if (cases == null)
				return false;

			lock (lockObject)
			{
				this.cases.Clear();
				this.cases.AddRange(cases);
			}

			var rulesFilename = Path.Combine(directory, baseFileName + rulesFilenameEnding);
			// If the rules file fails after the cases file succeeded, the new cases are already in
			// place and false is returned.
			ruleStats = Memento.GetXml<List<RuleStat>>(rulesFilename);
			if (ruleStats == null)
				return false;

			lock (lockObject)
			{
				ruleMap.Clear();
				foreach (var ruleStat in ruleStats)
					ruleMap[ruleStat.Rule] = ruleStat;
			}
			return true;
		}

		// Searches for rules in the remaining unprocessed fragments, and applies the first rule found, recursively.
		// Returns the rule used, or null if no rule found.
		private RuleStat ApplyRules(List<Fragment> fragments)
		{
			for (var i = 0; i < fragments.Count; i++)
			{
				var fragment = fragments[i];
				if (fragment.Processed)
					continue;
				// rules are already sorted, so first in the list takes precedence
				foreach (var ruleStat in ruleStats)
				{
					// determine if the beginning of the string matches this context encoding
					var foundPos = StringUtils.FastIndexOf(fragment.String, ruleStat.Rule.Find);
					if (foundPos == -1)
						continue;
					// The matched fragment is split into before, replacement and after fragments.
					// They are inserted at i in reverse order so they end up in string order.
					fragments.RemoveAt(i);
					var endPos = foundPos + ruleStat.Rule.Find.Length;
					if (endPos < fragment.String.Length)
						fragments.Insert(i, new Fragment(fragment.String.Substring(endPos), false));
					// this should always happen because context is always at the end
					fragments.Insert(i, new Fragment(ruleStat.Rule.Replace, true));
					if (foundPos > 0)
						fragments.Insert(i, new Fragment(fragment.String.Substring(0, foundPos), false));
					return ruleStat;
				}
			}
			return null;
		}

		[Serializable]
		public sealed class Rule
		{
			public string Find;
			public string Replace;

			private Rule() { }

			public Rule(string find, string replace)
			{
				Find = find;
				Replace = replace;
			}

			public override bool Equals(object obj)
			{
				var rule = obj as Rule;
				return rule != null && rule.Find == Find && rule.Replace == Replace;
			}

			public override int GetHashCode()
			{
				// Addition is order-insensitive, so swapping Find and Replace gives the same hash.
				// Equals still tells them apart.
				return Find.GetHashCode() + Replace.GetHashCode();
			}

			public override string ToString()
			{
				return string.Format("'{0}'=>'{1}'", Find, Replace);
			}
		}

		[Serializable]
		public sealed class RuleStat : IComparable<RuleStat>
		{
			public Rule Rule;
			public int AppliedCount;
			public int ApplicableCount;

			[System.Xml.Serialization.XmlIgnore]
			public double Score
			{
				// The +1 keeps the score defined when ApplicableCount is 0 and lowers rules seen
				// rarely.
				get { return (double)AppliedCount / (ApplicableCount + 1); }
			}

			[System.Xml.Serialization.XmlIgnore]
			public int Priority
			{
				get { return Rule.Find.Length; }
			}

			public override string ToString()
			{
				return string.Format("{0} {1}/{2}", Rule, AppliedCount, ApplicableCount);
			}

			public int CompareTo(RuleStat other)
			{
				// Comparing other to this gives a descending sort: longer Find first, then higher
				// Score.
				var result = other.Priority.CompareTo(Priority);
				return result != 0 ? result : other.Score.CompareTo(Score);
			}
		}

		private sealed class Fragment
		{
			public readonly string String;
			public readonly bool Processed;

			public Fragment(string str, bool processed)
			{
				String = str;
				Processed = processed;
			}
		}
	}
}
