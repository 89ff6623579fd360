/*
 * Predicts how names will be spelled in a target project. Each source name first has its
 * characters replaced using a mapping table, and then a rule engine rewrites the result.
 * TrainAllNames collects every approved target name, pairs it with its lowercased source name, and
 * trains the engine on those pairs. AdaptAllNames then writes a predicted name for every entry
 * that is not yet approved. Training input and adapt input both pass through the same
 * substitution, so the rules are learned and applied on the same substituted form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Terms.Internal.NameAdaptor
{
	internal class NameAdaptor
	{
		private readonly StringChangeRuleEngine ruleEngine;
		private readonly Regex substitutionRegex;
		private readonly Dictionary<string, string> substitutions;

		public NameAdaptor(IEnumerable<KeyValuePair<string, string>> characterMappings,
			StringChangeRuleEngine ruleEngine)
		{
			this.ruleEngine = ruleEngine;
			// Regular expression OR expression must match the longest alternatives first
			var regex = string.Join("|",
				characterMappings.OrderByDescending(kvp => kvp.Key.Length)
					.Select(kvp => Regex.Escape(kvp.Key)));
			// Longer keys come first in the pattern, so with keys "a" and "ae" the pattern is
			// "ae|a", and "aei" is replaced as one "ae" match.
			substitutionRegex = new Regex(regex);
			// ToDictionary throws if two mappings share a key.
			substitutions = characterMappings.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
		}

		public void Train(string before, string after)
		{
			ruleEngine.Train(Substitute(before), after);
			ruleEngine.FinishTraining();
		}

		public void Train(IEnumerable<KeyValuePair<string, string>> beforeAfters)
		{
			foreach (var beforeAfter in beforeAfters)
				ruleEngine.Train(Substitute(beforeAfter.Key), beforeAfter.Value);
			ruleEngine.FinishTraining();
		}

		public string Adapt(string before)
		{
			var substituted = Substitute(before);
			return ruleEngine.ApplyRules(substituted);
		}

		private string Substitute(string before)
		{
			// With no mappings the pattern is empty and matches at every position, and
			// ReplaceMatch would throw on those empty matches. This check returns the input
			// unchanged instead.
			if (substitutions.Count == 0)
				return before;
			return substitutionRegex.Replace(before, ReplaceMatch);
		}

		private string ReplaceMatch(Match match)
		{
			string replacement;
			if (substitutions.TryGetValue(match.Value, out replacement))
				return replacement;
			throw new System.ArgumentException("Match value " + match.Value + " not found");
		}

		public void AdaptAllNames(NameSource nameSource, NameDestination nameDestination)
		{
			// The names are materialized first so that their count can set the progress total.
			var names = nameSource.Names.ToList();
			using (var progress = Progress.Mgr.StartTask(0, names.Count))
			{
				foreach (var kvp in names)
				{
					Progress.Mgr.EndProgressIfCancelled();
					progress.Incr();
					progress.Text = kvp.Value;
					// Approved names are never overwritten.
					if (nameDestination.GetApproved(kvp.Key))
						continue;
					// The source lowercases the name, Adapt substitutes characters and applies the
					// rules, and the destination restores casing.
					nameDestination.SetName(kvp.Key, nameDestination.CaseName(Adapt(nameSource.ToLowerCase(kvp.Value))));
				}
			}
		}

		public void TrainAllNames(NameSource nameSource, NameDestination nameDestination)
		{
			var data = new List<KeyValuePair<string, string>>();
			foreach (var kvp in nameSource.Names)
			{
				if (!nameDestination.GetApproved(kvp.Key))
					continue;
				// Both sides are lowercased to match the lowercased input that AdaptAllNames
				// passes to Adapt.
				data.Add(new KeyValuePair<string, string>(nameSource.ToLowerCase(kvp.Value), nameDestination.ToLowerCase(nameDestination.GetName(kvp.Key))));
			}
			Train(data);
		}
	}
}
