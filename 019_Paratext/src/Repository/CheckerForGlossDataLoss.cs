using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Data;
using Paratext.Data.Repository;
using PtxUtils;
using PtxUtils.Progress;
using static NetLoc.Localizer;
using static PtxUtils.StringUtils;

namespace Paratext.Repository
{
	/// <summary>
	/// Looks for revisions which would have had the effect of losing gloss data from the project.
	/// </summary>
	class CheckerForGlossDataLoss
	{
		private readonly ScrText _scrText;
		private readonly string _repository;
		private readonly VersionedText _versionedText;

		private readonly string _scriptureExt;

		/// <summary>
		/// Create a checker for a project.
		/// </summary>
		/// <param name="scrText"></param>
		public CheckerForGlossDataLoss(ScrText scrText)
		{
			_scrText = scrText;
			_repository = scrText.Directory;
			_versionedText = VersioningManager.Get(scrText);

			// Infer the extension for the Scripture file.
			var text = scrText.Settings.FileNamePostPart;
			// Keeps the text after the first dot, e.g. "MAT.SFM" gives "SFM". If there is no dot,
			// IndexOf returns -1 and the whole text is kept.
			_scriptureExt = text.Substring(text.IndexOf('.') + 1);
		}

		internal static void ParseVersion(string version, out int majorA, out int majorB, out int minorA,
			out int minorB)
		{
			majorA = 0;
			majorB = 0;
			minorA = 0;
			minorB = 0;

			if (string.IsNullOrEmpty(version))
				return;

			var parts = version.Split('.', '-');
			if (!int.TryParse(parts[0], out majorA))
				return;

			if (parts.Length <= 1)
				return;
			int.TryParse(parts[1], out majorB);

			if (parts.Length <= 2)
				return;
			int.TryParse(parts[2], out minorA);

			if (parts.Length <= 3)
				return;
			int.TryParse(parts[3], out minorB);
		}

		internal static bool IsRevInProblemRange(string versionString)
		{
			int majA, majB, minA, minB;
			ParseVersion(versionString, out majA, out majB, out minA, out minB);

			switch (majA)
			{
				case 7:
					if (majB != 6)
						return false;
					if (minA != 54)
						return false;
					if (minB > 125 || minB < 44)
						return false;
					return true;
				case 8:
					if (majB > 0)
						return false;
					if (minA > 78)
						return false;
					if (minA == 78 && minB > 0)
						return false;
					return true;
			}
			return false;
		}

		internal static IEnumerable<string> ExtractWordGlossesFromLine(string line)
		{
			// The lazy match runs from a \w marker to the nearest following \w*, so several
			// glosses on one line come back as separate matches.
			var matcher = new System.Text.RegularExpressions.Regex(@"(\\w.*?\|?.*?\\w\*)");
			var foundMatches = matcher.Matches(line);
			if (foundMatches.Count == 0)
				yield break;

			// This is a little complicated because the Glosses are a multi-part token.
			// so we don't have non-overlapping segments that we can presume to take everything between \w markers
			// nor can we necessarily deal with \w and \w* markers as our single indication of a change.
			foreach (System.Text.RegularExpressions.Match match in foundMatches)
			{
				// return each matched marker 
				yield return match.Captures[0].Value;
			}
		}

		/// <summary>
		/// Keeps an old gloss only if its inner text has some character that is neither
		/// word-forming nor word-medial punctuation, so glosses that differ only by such
		/// punctuation are not reported.
		/// </summary>
		internal static IEnumerable<string> IgnoreBeforeFalsePositives(ScrText scrText, IEnumerable<string> wordglosses)
		{
			foreach (var gloss in wordglosses)
			{
				var g = TrimStringStart(gloss, @"\w");
				g = TrimStringEnd(g.Trim(), @"\w*").Trim();
				if (g.Any(c => !scrText.CharacterCategorizer.IsWordFormingCharacter(c, true)
					&& !scrText.CharacterCategorizer.IsWordMedialPunctuation(c)))
					yield return gloss;
			}

		}
		/// <summary>
		/// Keeps a new gloss only if all of its inner text is word-forming.
		/// </summary>
		internal static IEnumerable<string> IgnoreAfterFalsePositives(ScrText scrText, IEnumerable<string> wordglosses)
		{
			foreach (var gloss in wordglosses)
			{
				var g = TrimStringStart(gloss, @"\w");
				g = TrimStringEnd(g.Trim(), @"\w*").Trim();
				if (g.All(c => scrText.CharacterCategorizer.IsWordFormingCharacter(c, true)))
					yield return gloss;
			}

		}

		/// <summary>
		/// Check versions for potential problems. If none found return null.
		/// </summary>
		public string CheckForProblems()
		{
			var resultBuilder = new StringBuilder();
			// A cancel while the log is loading ends the check with null, the same value as
			// finding no problems.
			List<HgRevision> revisions = null; 
			try
			{
				using (Progress.Mgr.StartIndefiniteTask(Str("CheckerForGlossDataLoss_1", "Getting all changes...")))
				{
					revisions = Hg.Default.GetLog(_repository);
				}
			}
			catch (ProgressCancelledException)
			{
				return null;
			}

			Progress.Mgr.ForEach(revisions.Where(r => IsRevInProblemRange(r.Summary.ApplicationVersion)),
				(projProgress, rev) =>
				{
					if (projProgress.Cancelled)
						return false;
					// skip revisions that do not have exactly one parent
					if (rev.ParentRevNumbers.Count != 1)
						return true;

					var scriptureFiles =
						rev.AffectedFileNames.Where(x =>
							x.EndsWith("." + _scriptureExt, System.StringComparison.OrdinalIgnoreCase)).ToArray();

					if (!scriptureFiles.Any())
						return true;

					// we are looking for anomalies by looking at the change diff.
					// ASSUMPTION parents[0] is always the one that the change is based off.
					var baseRev = rev.ParentRevNumbers[0];
					var modRev = rev.Id;

					foreach (var file in scriptureFiles)
					{
						string stdout;
						try
						{
							var result = Hg.Default.RunCommand(_repository,
								$"diff -bB -U 0 -r {baseRev} -r {modRev} \"{file}\"", true);
							stdout = result.StdOut;
						}
						catch (ProgressCancelledException)
						{
							return false;
						}
						var removedMarker = (string)null;
						// Pairs the first removed line with the next added line; "---" and "+++"
						// file headers are excluded by the second-character test. Removed lines
						// that come before that added line are not examined.
						foreach (var line in stdout.Split('\n'))
						{
							if (null != removedMarker && line.Length > 2 && line[0] == '+' && line[1] != '+')
							{
								// The only interesting changes are when we changed some \w markers
								// That was the only thing that happened that could cause us to lose data.

								// Saw a \w* replaced by a \w line so lets see if we see what we are looking for
								var oldWordGlosses = ExtractWordGlossesFromLine(removedMarker).ToArray();
								var newWordGlosses = ExtractWordGlossesFromLine(line).ToArray();

								// if we have an exact match for a gloss, lets eliminate that before we check for false positives.
								var exactMaches = oldWordGlosses.Intersect(newWordGlosses).ToArray();
								// If every old gloss also appears unchanged in the new line, the
								// pair is not a problem.
								var problematicDiff = !(exactMaches.Count() == oldWordGlosses.Count());
								if (problematicDiff)
								{
									oldWordGlosses = oldWordGlosses.Where(x => !exactMaches.Contains(x)).ToArray();
									newWordGlosses = newWordGlosses.Where(x => !exactMaches.Contains(x)).ToArray();
								}

								// look for situations like punctuation added or chopped off to see this is probably not an issue.
								// this is a trimmed out difference, but since I didn;t want to lose information about addition of 
								// a leading or trailing punctuation, couldn't just use the list without a check for 1
								if (problematicDiff && (oldWordGlosses.Length == 1 && newWordGlosses.Length == 1))
								{
									// hold counts to see if the difference is something like:
									// adding or removing front punctuation, or adding or removing trailing punctuation.
									//  \w?  \w*? 
									oldWordGlosses = IgnoreBeforeFalsePositives(_scrText, oldWordGlosses).ToArray();
									newWordGlosses = IgnoreAfterFalsePositives(_scrText, newWordGlosses).ToArray();
								}
								else if (problematicDiff && oldWordGlosses.Length > 1)
								{ 
									// This is handling a few odd edge cases like this one found in project QMJ
									// Not sure if there is a bug with the diff, but in this case the divHebr was removed 
									// but the gloss value fff4 showed up in both the before and after which doesn't seem right
									// so we get a false positive in this case, but really should improve the accuracy of the diff
									// utility sometime later.
									//	"-	\w divHebr|x-gloss=""\pc  \+fff4 ... 456\pc*"" x-pos=""\+cap__Noun  sg abs"" x-r4=""\pc Example 4\pc*"" \w*	"
									// "+	\w proposer|x-gloss=""\+fff4  \+fff4 ... 456\pc*"" x-pos=""\+cap__Noun sg abs"" x-r4=""\pc Example 4\pc*"" \w*		"
									// Here we will eliminate the false positive by checking if there are any removals after the 
									// exact match glosses are removed. I'm thinking this is a little cheeky way to check it, but
									// may be easier than doing it in the diff at the moment.
									problematicDiff = IgnoreBeforeFalsePositives(_scrText, oldWordGlosses).Any();
								}

								// A report needs glosses left on both sides after filtering; a
								// plain removal with nothing in its place is not reported.
								if (problematicDiff && oldWordGlosses.Any() && newWordGlosses.Any())
								{
									// We have still not eliminated the false positive but this seems good enough...
									resultBuilder.AppendFormat(
										"User {4} : possible problem change to {0}: BEFORE: {1} AFTER: {2} DATE:{3}\r\n",
										file, string.Join(",", oldWordGlosses), string.Join(",", newWordGlosses),
										rev.CommitTimeStampString, rev.User);
								}
								// Cleared after each added line so the next removal can start a
								// new pair.
								removedMarker = null;
							}

							if (removedMarker == null &&
							    line.Length > 2 && line[0] == '-' && line[1] != '-')
							{
								removedMarker = line;
							}
						}
					}

					return true;
				}, Str("CheckerForGlossDataLoss_2", "Scanning...")
			);

			return resultBuilder.Length == 0 ? null : resultBuilder.ToString();
		}

		private static string TrimStringStart(string s, string start) => s.StartsWith(start) ? s.Substring(start.Length) : s;

		private static string TrimStringEnd(string s, string end) => s.EndsWith(end) ? s.Substring(0, s.Length - end.Length) : s;
	}
}
