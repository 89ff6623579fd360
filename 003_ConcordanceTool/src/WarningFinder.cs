/*
 * Scans a concordance's topics and their indexed entries for probable editing problems and returns
 * them as Warning objects, each with a localized message, a key string, and options that carry fix
 * actions (field changes, topic merges, entry deletions). Find runs the checks in a fixed order
 * and calls CBCancelledException.CheckCancel between them. Each check builds its own list, mostly
 * by recording the first topic or entry seen under a normalized key in a dictionary and reporting
 * later ones that collide with it. Fixes are expressed as action objects attached to options, not
 * made by the checks themselves. FindIdenticalEntries is public but Find does not call it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using ConcordanceTool.Data;
using CBUtilities;
using PtxUtils;
using NetLoc;
using Progress = PtxUtils.Progress.Progress;

namespace ConcordanceTool
{
	public class WarningFinder
	{
		/// <summary>
		/// Source of the topics, their entries, the canon used for sorting, and the project's
		/// character categorizer.
		/// </summary>
		private Concordance conc;
		/// <summary>
		/// Supplies verse text, word ranges, generalized word forms and conversion of BBBCCCVVV
		/// references for display.
		/// </summary>
		private TextSource textSource;

		public WarningFinder(Concordance conc, TextSource textSource)
		{
			this.conc = conc;
			this.textSource = textSource;
		}

		public List<Warning> Find()
		{
			List<Warning> warnings = new List<Warning>();
			// Decides only which optional title passes run: a pass that strips a character runs
			// only when that character is not in this list.
			List<String> wordFormingChars = IndexUtilities.GetWordFormingCharacters(conc.TextId, conc.TextName);
			CBCancelledException.CheckCancel();
			warnings.AddRange(FindDuplicateTitles());
			CBCancelledException.CheckCancel();
			// Case-insensitive pass with nothing removed, so titles such as "Faith" and "faith"
			// are paired.
			warnings.AddRange(FindSimilarTitles("", true));
			CBCancelledException.CheckCancel();
			if (!wordFormingChars.Contains("'"))
			{
				warnings.AddRange(FindSimilarTitles("'", false));
				CBCancelledException.CheckCancel();
			}
			if (!wordFormingChars.Contains("-"))
			{
				Progress.Mgr.EndProgressIfCancelled();
				warnings.AddRange(FindSimilarTitles("-", false));
				CBCancelledException.CheckCancel();
			}
			// Every list is appended in call order, so title warnings always come before verse and
			// entry warnings in the result.
			warnings.AddRange(FindDuplicateVerses());
			CBCancelledException.CheckCancel();
			warnings.AddRange(FindCloseVerses());
			CBCancelledException.CheckCancel();
			warnings.AddRange(FindDuplicateItems());
			CBCancelledException.CheckCancel();
			warnings.AddRange(FindIncompleteWords());
			CBCancelledException.CheckCancel();
			warnings.AddRange(FindTopicEntryMismatches());

			return warnings;
		}

		/// <summary>
		/// Groups topics on title plus description, so two topics titled "Faith" with different
		/// descriptions are not reported here. Each group of two or more gives one warning with two
		/// options: number every member, or merge the rest into the first.
		/// </summary>
		public List<Warning> FindDuplicateTitles()
		{
			List<Warning> warnings = new List<Warning>();
			Dictionary<String, List<ConcTopic>> topicsByTitleDesc = new Dictionary<String, List<ConcTopic>>();

			foreach (ConcTopic topic in conc.Topics)
			{
				List<ConcTopic> topicsWithSameTitleDesc;
				if (!topicsByTitleDesc.TryGetValue(topic.Title + "/" + topic.Description, out topicsWithSameTitleDesc))
				{
					topicsWithSameTitleDesc = new List<ConcTopic>();
					topicsByTitleDesc.Add(topic.Title + "/" + topic.Description, topicsWithSameTitleDesc);
				}
				topicsWithSameTitleDesc.Add(topic);
			}

			// Progress advances once per group, not once per topic.
			using (var progress = Progress.Mgr.StartTask(0, topicsByTitleDesc.Count))
			{
				foreach (var topicsWithSameTitle in topicsByTitleDesc.Values)
				{
					if (topicsWithSameTitle.Count > 1)
					{
						Warning warning = new Warning(String.Format(Localizer.Str("WarningFinder_1", "Heading \"{0}\" appears {1} times"), topicsWithSameTitle[0].Title, topicsWithSameTitle.Count),
							String.Format("DupTitle:{0}", topicsWithSameTitle[0].Title));
						CompoundAction numberAction = new CompoundAction();
						// Numbering starts at the first topic too: three "Faith" topics become
						// "Faith (1)", "Faith (2)" and "Faith (3)".
						for (int i = 0; i < topicsWithSameTitle.Count; i++)
						{
							ConcTopic topic = topicsWithSameTitle[i];
							numberAction.AddAction(new FieldAction(topic, "Title", String.Format("{0} ({1})", topic.Title, i + 1)));
						}
						warning.AddOption(Localizer.Str("WarningFinder_2", "Autonumber duplicate headings by appending \" (1)\", \" (2)\", etc."), numberAction);
						CompoundAction action = new CompoundAction();
						// Starts at 1 because the first topic in the group is the one every other
						// topic is merged with.
						for (int i = 1; i < topicsWithSameTitle.Count; i++)
						{
							action.AddAction(new MergeTopicsAction(conc, topicsWithSameTitle[0], topicsWithSameTitle[i]));
						}
						warning.AddOption(Localizer.Str("WarningFinder_3", "Merge duplicate headings"), action);

						warnings.Add(warning);
					}
					progress.Incr();
				}
			}

			return warnings;
		}

		/// <summary>
		/// Only the first topic under each normalized title is stored, and each later match is
		/// compared with it, so three similar titles give two warnings, both naming the first
		/// topic. With extract "-", "well-being" and "wellbeing" both normalize to "wellbeing" and
		/// are paired.
		/// </summary>
		public List<Warning> FindSimilarTitles(string extract, bool ignoreCase)		// remove character sequence (e.g. "-", apostrophe) from title
		{
			List<Warning> warnings = new List<Warning>();
			Dictionary<string, ConcTopic> topicsByTitle = new Dictionary<string, ConcTopic>();

			Progress.Mgr.ForEach(conc.Topics, (ConcTopic topic) =>
			{
				// An empty extract leaves the title unchanged, so the first pass in Find can rely
				// on case folding alone.
				string title = extract != "" ? topic.Title.Replace(extract, "") : topic.Title;
				if (ignoreCase)
					title = conc.Project.CharacterCategorizer.ToLower(title);
				ConcTopic topicWithSimilarTitle;
				if (topicsByTitle.TryGetValue(title, out topicWithSimilarTitle))
				{
					// Exactly equal titles are skipped here because FindDuplicateTitles already
					// reports them.
					if (topic.Title.Equals(topicWithSimilarTitle.Title))
						return;

					Warning warning = new Warning(String.Format(Localizer.Str("WarningFinder_4", "Headings \"{0}\" and \"{1}\" are very similar"), topicWithSimilarTitle.Title, topic.Title),
							String.Format("SimTitle:{0}:{1}", topicWithSimilarTitle.Title, topic.Title));
					string mergeDescription1 = topicWithSimilarTitle.Description.Length > 0 ? String.Format(Localizer.Str("WarningFinder_5", "Merge together as \"{0}\" - {1}"), topicWithSimilarTitle.Title, topicWithSimilarTitle.Description) :
						String.Format(Localizer.Str("WarningFinder_6", "Merge together as \"{0}\""), topicWithSimilarTitle.Title);
					string mergeDescription2 = topic.Description.Length > 0 ? String.Format(Localizer.Str("WarningFinder_7", "Merge together as \"{0}\" - {1}"), topic.Title, topic.Description) :
						String.Format(Localizer.Str("WarningFinder_8", "Merge together as \"{0}\""), topic.Title);
					// The two options pass the topics to MergeTopicsAction in opposite orders, and
					// each option's text names the topic whose title and description it offers to
					// keep.
					warning.AddOption(mergeDescription1, new MergeTopicsAction(conc, topicWithSimilarTitle, topic));
					warning.AddOption(mergeDescription2, new MergeTopicsAction(conc, topic, topicWithSimilarTitle));

					warnings.Add(warning);
				}
				else
				{
					topicsByTitle.Add(title, topic);
				}
			});

			return warnings;
		}

		/// <summary>
		/// Works on one topic at a time. A sorted copy of its entries is walked so topic.Entries
		/// keeps its order. The first entry for each VerseRef is stored. A later entry for the same
		/// verse is reported only when its selection start or length differs; an exact repeat is
		/// passed over silently.
		/// </summary>
		public List<Warning> FindDuplicateVerses()
		{
			List<Warning> warnings = new List<Warning>();

			Progress.Mgr.ForEach(conc.Topics, (ConcTopic topic) =>
			{
				Dictionary<string, ConcEntry> entryByRef = new Dictionary<string, ConcEntry>();
				List<ConcEntry> entries = new List<ConcEntry>(topic.Entries);
				entries.Sort(new EntryComparer(conc.Canon));
				foreach (ConcEntry entry in entries)
				{
					ConcEntry entryWithSameVerseRef;
					if (entryByRef.TryGetValue(entry.VerseRef, out entryWithSameVerseRef))
					{
						if (entry.SelStart != entryWithSameVerseRef.SelStart || entry.SelLen != entryWithSameVerseRef.SelLen)
						{
							string verse = textSource.GetVerse(entry.VerseRef);
							StringBuilder text = new StringBuilder();
							text.AppendFormat(Localizer.Str("WarningFinder_9", "Verse {0} appears more than once under heading \"{1}\"\n"), textSource.BBBCCCVVVToVerseRef(entry.VerseRef).ToString(), topic.Title);
							// Wraps both selections in brackets within the verse text. For "In the
							// beginning", with one selection at 0 length 2 and the other at 7
							// length 9, this gives "[In] the [beginning]".
							for (int pos = 0; pos < verse.Length; pos++)
							{
								if (pos == entry.SelStart || pos == entryWithSameVerseRef.SelStart)
									text.Append("[");
								text.Append(verse[pos]);
								if (pos == entry.SelStart + entry.SelLen - 1 || pos == entryWithSameVerseRef.SelStart + entryWithSameVerseRef.SelLen - 1)
									text.Append("]");
							}
							Warning warning = new Warning(text.ToString(),
								String.Format("DupVerse:{0}:{1}", entry.VerseRef, topic.Title));
							// "Second" means the entry that comes later in the canon sort order,
							// and "first" the stored one it collided with.
							warning.AddOption(String.Format(Localizer.Str("WarningFinder_10", "Remove second indexed item \"{0}\""), entry.SelText),
								new DeleteEntriesAction(topic, entry));
							warning.AddOption(String.Format(Localizer.Str("WarningFinder_11", "Remove first indexed item \"{0}\""), entryWithSameVerseRef.SelText),
								new DeleteEntriesAction(topic, entryWithSameVerseRef));

							warnings.Add(warning);
						}
					}
					else
					{
						entryByRef.Add(entry.VerseRef, entry);
					}
				}
			});

			return warnings;
		}

		/// <summary>
		/// Compares only neighbouring entries after the sort. A pair is reported when the first six
		/// characters of their references match and the number in characters 6 to 8 rises by at
		/// most 3. For example, "001002010" and "001002012" differ by 2 and are reported. Equal
		/// references give 0 and are reported as well. A reference shorter than nine characters, or
		/// non-digits in that slice, make Substring or Int32.Parse throw.
		/// </summary>
		public List<Warning> FindCloseVerses()
		{
			List<Warning> warnings = new List<Warning>();

			Progress.Mgr.ForEach(conc.Topics, (ConcTopic topic) =>
			{
				CBCancelledException.CheckCancel();
				List<ConcEntry> entries = new List<ConcEntry>(topic.Entries);
				entries.Sort(new EntryComparer(conc.Canon));
				Progress.Mgr.EndProgressIfCancelled();
				for (int entryIndex = 1; entryIndex < entries.Count; entryIndex++)
				{
					Progress.Mgr.EndProgressIfCancelled();
					ConcEntry previousEntry = entries[entryIndex - 1];
					ConcEntry entry = entries[entryIndex];
					if (previousEntry.VerseRef.Substring(0, 6) == entry.VerseRef.Substring(0, 6))
					{
						int previousChapter = Int32.Parse(previousEntry.VerseRef.Substring(6, 3));
						int chapter = Int32.Parse(entry.VerseRef.Substring(6, 3));
						if (chapter - previousChapter <= 3)
						{
							StringBuilder text = new StringBuilder();
							text.AppendFormat(Localizer.Str("WarningFinder_12", "Verse {0} and verse {1} under heading \"{2}\" are very close to each other\n"),
								textSource.BBBCCCVVVToVerseRef(previousEntry.VerseRef).ToString(), textSource.BBBCCCVVVToVerseRef(entry.VerseRef).ToString(), topic.Title);
							// The message lists both verses on separate lines, each prefixed by
							// its display reference, with that entry's own selection bracketed.
							string verse = textSource.GetVerse(previousEntry.VerseRef);
							text.AppendFormat("{0} : ", textSource.BBBCCCVVVToVerseRef(previousEntry.VerseRef).ToString());
							for (int pos = 0; pos < verse.Length; pos++)
							{
								if (pos == previousEntry.SelStart)
									text.Append("[");
								text.Append(verse[pos]);
								if (pos == previousEntry.SelStart + previousEntry.SelLen - 1)
									text.Append("]");
							}
							text.AppendLine();
							text.AppendFormat("{0} : ", textSource.BBBCCCVVVToVerseRef(entry.VerseRef).ToString());
							verse = textSource.GetVerse(entry.VerseRef);
							for (int pos = 0; pos < verse.Length; pos++)
							{
								if (pos == entry.SelStart)
									text.Append("[");
								text.Append(verse[pos]);
								if (pos == entry.SelStart + entry.SelLen - 1)
									text.Append("]");
							}
							Warning warning = new Warning(text.ToString(),
								String.Format("CloseVerse:{0}:{1}", previousEntry.VerseRef, topic.Title));
							// The first option deletes the later entry in sort order, and the
							// second deletes the earlier one.
							warning.AddOption(String.Format(Localizer.Str("WarningFinder_13", "Remove second verse \"{0}\""), textSource.BBBCCCVVVToVerseRef(entry.VerseRef).ToString()),
								new DeleteEntriesAction(topic, entry));
							warning.AddOption(String.Format(Localizer.Str("WarningFinder_14", "Remove first verse \"{0}\""), textSource.BBBCCCVVVToVerseRef(previousEntry.VerseRef).ToString()),
								new DeleteEntriesAction(topic, previousEntry));

							warnings.Add(warning);
						}
					}
				}
			});

			return warnings;
		}

		/// <summary>
		/// One dictionary spans all topics, keyed on verse, selection start and selection length.
		/// The first topic to index a selection owns the key. A repeat inside the same topic is
		/// ignored. A repeat under another topic is reported against the owner, so three topics
		/// indexing the same item give two warnings, both naming the first.
		/// </summary>
		public List<Warning> FindDuplicateItems()
		{
			List<Warning> warnings = new List<Warning>();
			Dictionary<Tuple<string, int, int>, Tuple<ConcTopic, ConcEntry>> topicEntryByVerseRefSelStart = new Dictionary<Tuple<string, int, int>, Tuple<ConcTopic, ConcEntry>>();

			Progress.Mgr.ForEach(conc.Topics, (ConcTopic topic) =>
			{
				foreach (ConcEntry entry in topic.Entries)
				{
					var key = Tuple.Create<string, int, int>(entry.VerseRef, entry.SelStart, entry.SelLen);
					var topicAndEntry = Tuple.Create<ConcTopic, ConcEntry>(topic, entry);
					Tuple<ConcTopic, ConcEntry> topicAndEntryWithSameKey;
					if (topicEntryByVerseRefSelStart.TryGetValue(key, out topicAndEntryWithSameKey))
					{
						if (topicAndEntryWithSameKey.Item1 != topic)
						{
							Warning warning = new Warning(String.Format(Localizer.Str("WarningFinder_15", "Item \"{0}\" in {1} is indexed under both \"{2}\" and \"{3}\""),
								entry.SelText, textSource.BBBCCCVVVToVerseRef(entry.VerseRef).ToString(), topicAndEntryWithSameKey.Item1.Title, topic.Title),
								String.Format("DupItem:{0}:{1}:{2}", entry.SelText, topicAndEntryWithSameKey.Item1.Title, topic.Title));
							// The first option removes the entry from the current topic, and the
							// second removes the stored entry from the topic that indexed it
							// first.
							warning.AddOption(String.Format(Localizer.Str("WarningFinder_16", "Remove verse from \"{0}\""), topic.Title),
								new DeleteEntriesAction(topic, entry));
							warning.AddOption(String.Format(Localizer.Str("WarningFinder_17", "Remove verse from \"{0}\""), topicAndEntryWithSameKey.Item1.Title),
								new DeleteEntriesAction(topicAndEntryWithSameKey.Item1, topicAndEntryWithSameKey.Item2));

							warnings.Add(warning);
						}
					}
					else
					{
						topicEntryByVerseRefSelStart.Add(key, topicAndEntry);
					}
				}
			});

			return warnings;
		}

		/// <summary>
		/// Adding topic.Id to the key restricts matches to repeats within one topic. Only the later
		/// copy is offered for removal, and the stored first copy stays.
		/// </summary>
		public List<Warning> FindIdenticalEntries()
		{
			List<Warning> warnings = new List<Warning>();
			Dictionary<Tuple<int, string, int, int>, Tuple<ConcTopic, ConcEntry>> topicEntryByVerseRefSelStart = new Dictionary<Tuple<int, string, int, int>, Tuple<ConcTopic, ConcEntry>>();

			Progress.Mgr.ForEach(conc.Topics, (ConcTopic topic) =>
			{
				CBCancelledException.CheckCancel();
				foreach (ConcEntry entry in topic.Entries)
				{
					Progress.Mgr.EndProgressIfCancelled();
					var key = Tuple.Create<int, string, int, int>(topic.Id, entry.VerseRef, entry.SelStart, entry.SelLen);
					var topicAndEntry = Tuple.Create<ConcTopic, ConcEntry>(topic, entry);
					Tuple<ConcTopic, ConcEntry> topicAndEntryWithSameKey;
					if (topicEntryByVerseRefSelStart.TryGetValue(key, out topicAndEntryWithSameKey))
					{
						Warning warning = new Warning(String.Format(Localizer.Str("WarningFinder_18", "Item \"{0}\" in {1} under {2} is duplicated"), entry.SelText,
							textSource.BBBCCCVVVToVerseRef(entry.VerseRef).ToString(), topicAndEntryWithSameKey.Item1.Title),
							String.Format("DupItem:{0}:{1}:{2}", entry.SelText, topicAndEntryWithSameKey.Item1.Title, topic.Title));
						warning.AddOption(String.Format(Localizer.Str("WarningFinder_19", "Remove verse from \"{0}\""), topic.Title),
							new DeleteEntriesAction(topic, entry));

						warnings.Add(warning);
					}
					else
					{
						topicEntryByVerseRefSelStart.Add(key, topicAndEntry);
					}
				}
			});

			return warnings;
		}

		/// <summary>
		/// Flags an entry when its selection does not start where some word range starts, or does
		/// not end where some word range ends. A selection that covers two whole words passes,
		/// because it starts at one word and ends at another. If word range 4 has length 5, a
		/// selection at 4 with length 3 ends at 7, where no word ends, so it is flagged.
		/// </summary>
		public List<Warning> FindIncompleteWords()
		{
			List<string> wordFormingChars = IndexUtilities.GetWordFormingCharacters(conc.TextId, conc.TextName);
			List<Warning> warnings = new List<Warning>();
			Progress.Mgr.ForEach(conc.Topics, (ConcTopic topic) =>
			{
				CBCancelledException.CheckCancel();
				foreach (ConcEntry entry in topic.Entries)
				{
					Progress.Mgr.EndProgressIfCancelled();
					string verse = textSource.GetVerse(entry.VerseRef);
					CharacterRange[] wordRanges = textSource.GetWordRanges(entry.VerseRef);
					// if either the beginning or end is not aligned with a word boundary
					ConcEntry entryCopy = entry;
					if (!wordRanges.Any((CharacterRange wr) => wr.First == entryCopy.SelStart) ||
						!wordRanges.Any((CharacterRange wr) => wr.First + wr.Length == entryCopy.SelStart + entryCopy.SelLen))
					{
						Warning warning = new Warning(String.Format(Localizer.Str("WarningFinder_20", "Keyword \"{0}\" in {3} might not include entire word(s) in {1}:\r\n{2}"),
							entry.SelText, textSource.BBBCCCVVVToVerseRef(entry.VerseRef).ToString(), verse, topic.Title),
							String.Format("IncWord:{0}:{1}:{2}", entry.SelText, entry.VerseRef, entry.SelStart));
						// The warning is kept only when at least one word range overlaps the
						// selection. The fix expands to the first overlapping word only, so a
						// selection spanning the end of one word and the start of the next becomes
						// just the first word.
						List<CharacterRange> overlappingRanges = wordRanges.Where((CharacterRange wr) => StringRange.Overlaps(wr.First, wr.Length, entry.SelStart, entry.SelLen)).ToList();
						if (overlappingRanges.Count > 0)
						{
							CharacterRange overlappingRange = overlappingRanges[0];
							string overlappingWord = verse.Substring(overlappingRange.First, overlappingRange.Length);
							warning.AddOption(String.Format(Localizer.Str("WarningFinder_21", "Expand to include all of \"{0}\""), overlappingWord),
								new CompoundAction(new FieldAction(entry, "SelStart", overlappingRange.First),
									new FieldAction(entry, "SelLen", overlappingRange.Length), new FieldAction(entry, "SelText", overlappingWord)));
							warnings.Add(warning);
						}
					}
				}
			});
			return warnings;
		}

		public List<Warning> FindTopicEntryMismatches()
		{
			List<Warning> warnings = new List<Warning>();
			Progress.Mgr.ForEach(conc.Topics, (ConcTopic topic) =>
			{
				foreach (ConcEntry entry in topic.Entries)
				{
					// The title is lowercased and cut at the first "(" and then at the first "[",
					// so "Shepherd (good)" is compared as "shepherd ".
					string topicTitle = topic.TitleWithoutOptionalNumber.ToLower();
					if (topicTitle.Contains("("))
						topicTitle = topicTitle.Substring(0, topicTitle.IndexOf("("));
					if (topicTitle.Contains("["))
						topicTitle = topicTitle.Substring(0, topicTitle.IndexOf("["));
					string entryText = entry.SelText.ToLower();
					string verse = textSource.GetVerse(entry.VerseRef);
					// A title that contains the whole entry text is always accepted. An empty
					// selection is always contained, so the division below never has a zero
					// denominator.
					if (!topicTitle.Contains(entryText))
					{
						// Similarity is one minus the edit distance over the longer length,
						// clamped to the range 0 to 1. Distance 6 over a longest length of 8 gives
						// 0.25, which is not below the threshold, so there is no warning. Distance
						// 7 gives 0.125, which produces a warning.
						int distance = StringUtils.LevenshteinDistance(topicTitle, entryText);
						double factor = 1.0 - (1.0 * distance / Math.Max(topicTitle.Length, entryText.Length));
						if (factor > 1.0)
							factor = 1.0;
						if (factor < 0.0)
							factor = 0.0;
						if (factor < 0.25)
						{
							Warning warning = new Warning(String.Format(Localizer.Str("WarningFinder_22", "Keyword \"{0}\" might not belong under heading \"{1}\" in {2}:\r\n{3}"), entry.SelText, topic.Title,
								textSource.BBBCCCVVVToVerseRef(entry.VerseRef).ToString(), verse),
								String.Format("TopicEntryMismatch:{0}:{1}:{2}", topic.Title, entry.SelText, entry.VerseRef));
							// Removal is always offered. The loop below adds one retarget option
							// for every word in the verse whose generalized form matches the
							// topic's.
							warning.AddOption(String.Format(Localizer.Str("WarningFinder_23", "Remove verse from heading {0}"), topic.Title), new DeleteEntriesAction(topic, entry));
							CharacterRange[] wordRanges = textSource.GetWordRanges(entry.VerseRef);
							foreach (CharacterRange wordRange in wordRanges)
							{
								// A topic with an empty generalized form gets no retarget options.
								// A retarget also resets CutStart and CutLen to ConcEntry.None.
								if (textSource.GetGeneralizedForm(entry.VerseRef, wordRange.First, wordRange.Length) == topic.GeneralizedForm && topic.GeneralizedForm != "")
								{
									string word = verse.Substring(wordRange.First, wordRange.Length);
									warning.AddOption(String.Format(Localizer.Str("WarningFinder_24", "Change keyword to {0}"), word),
										new CompoundAction(new FieldAction(entry, "SelStart", wordRange.First), new FieldAction(entry, "SelLen", wordRange.Length),
										new FieldAction(entry, "SelText", word), new FieldAction(entry, "CutStart", ConcEntry.None), new FieldAction(entry, "CutLen", ConcEntry.None)));
								}
							}
							warnings.Add(warning);
						}
					}
				}
			});
			return warnings;
		}
	}
}
