#region // Remarks
/// <remarks>
/// This class is used to import LST files from the UBS Concordance tool into Paratext.
/// 
/// An LST file consists of lines with the following format:
/// 
///     two leading characters
///     the topic title
///     ##                              Double pound marks
///     the verse reference             8 characters
///     $$                              Double dollar sign
///     the word in the verse
/// 
/// The word may be followed by "%%" (or "::") and an ordinal that identifies which
/// occurrence of the word in the verse this entry refers to. Anything after a space
/// following the ordinal is ignored. Where no ordinal is given, "00" is used.
/// </remarks>
#endregion

using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ConcordanceTool.Data;
using CBUtilities;
using NetLoc;
using PtxUtils.Progress;
using SIL.Scripture;

namespace ConcordanceTool
{
	public class LSTFileImporter
	{
		#region //// Variables

		private Concordance conc;
		private Dictionary<string, ConcTopic> topics;
		private TextSource textSource;
		List<string> errorLog;

		#endregion

		/// <summary>
		/// LSTFileImporter constructor. Requires a reference to the concordance that is to
		/// be imported into, along with a textSource on the text. The textSource is used
		/// to expand the "ordinal" value from the LST file into an actual starting and
		/// ending point within the text.
		/// </summary>
		/// <param name="conc"></param>
		/// <param name="textSource"></param>
		public LSTFileImporter(Concordance conc, TextSource textSource)
		{
			this.conc = conc;
			this.textSource = textSource;

			// Create a dictionary whose purpose is to quickly locate a topic in the
			// concordance if one exists with a given title (which is the key of the
			// dictionary.)
			topics = new Dictionary<string, ConcTopic>();
			// Dictionary.Add throws on a duplicate key, so the existing concordance must not hold
			// two topics with the same title.
			foreach (ConcTopic t in conc.Topics)
			{
				topics.Add(t.Title, t);
			}
		}

		/// <summary>
		/// This is the method called by the user to import a directory wherein all of the
		/// concordance bits, bobs and pieces of data were deposited by the UBS concordance
		/// tool.
		/// </summary>
		/// <param name="folderPath">the folder containing the UBS concordance data to be
		/// imported into the concordance</param>
		public void ImportDirectory(string folderPath)
		{
			// The log is rebuilt on each call, so only problems from this directory are reported.
			errorLog = new List<string>();

			// LST files go first so that their topics exist before DES descriptions and REF
			// see-also links are attached. A REF line naming a topic not yet known is logged and
			// its link dropped.
			var lstFiles = Directory.GetFiles(folderPath, "*.LST");
			Progress.Mgr.ForEach(lstFiles, (progress, file) =>
			{
				// Cancelling between files ends the import. Topics from files already read stay in
				// the concordance, and the DES and REF passes do not run.
				Progress.Mgr.EndProgressIfCancelled();
				progress.Text = Path.GetFileName(file);
				ImportLstFile(file);
			}, null);

			var desFiles = Directory.GetFiles(folderPath, "*.DES");
			foreach (string filename in desFiles)
			{
				ImportDesFile(filename);
			}

			string[] refFiles = Directory.GetFiles(folderPath, "*.REF");
			foreach (string filename in refFiles)
			{
				ImportRefFile(filename);
			}

			if (errorLog.Any())
			{
				// The log is written to the temp folder under a name fixed by the text name, so
				// each import that finds problems overwrites the previous log.
				string errorLogPath = Path.Combine(Path.GetTempPath(), conc.TextName + " LST Error Log.txt");
				File.WriteAllLines(errorLogPath, errorLog);
				MessageBox.Show(string.Format(Localizer.Str("LSTFileImporter_1",
						"Errors in files. See {0} for details"), errorLogPath), "",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// This method imports a single UBS LST file into the concordance. See the
		/// remarks in the class header for a description of the information.
		/// </summary>
		/// <param name="filename">this is the path of the LST file to import</param>
		private void ImportLstFile(string filename)
		{
			var lines = File.ReadAllLines(filename);
			foreach (string line in lines)
			{
				if (line.Length == 0)
					continue;

				// Parse the line into the constituent bits and bobs, but we'll do careful
				// error checking in case the file doesn't perfectly follow the expected
				// format.
				string topicReference, verseReference, word;
				int ordinal;
				string text;
				int start;
				int len;
				try
				{
					// Everything between the two leading characters and the first "##" becomes the
					// topic title. If "##" is missing, IndexOf returns -1, Substring throws, and
					// the catch below logs the line and skips it.
					topicReference = line.Substring(2, line.IndexOf("##", StringComparison.Ordinal) - 2);
					// The verse reference is the 8 characters right after "##". A shorter line
					// throws and is logged.
					verseReference = line.Substring(line.IndexOf("##", StringComparison.Ordinal) + 2, 8);

					// The substring delimiter is "::" in some filesets and "%%" otherwise.
					var substringDelimiter = line.Contains("::") ? "::" : "%%";

					var substringDelimiterIndex = line.IndexOf(substringDelimiter, StringComparison.Ordinal);
					string ordinalStr;
					// An index of 0 would mean the line starts with the delimiter, so only a
					// positive index counts as a delimiter after the word.
					if (substringDelimiterIndex > 0)
					{
						word = line.Substring(line.IndexOf("$$", StringComparison.Ordinal) + 2,
							line.IndexOf(substringDelimiter, StringComparison.Ordinal)
							- line.IndexOf("$$", StringComparison.Ordinal) - 2);
						ordinalStr = line.Substring(line.IndexOf(substringDelimiter, StringComparison.Ordinal) + substringDelimiter.Length);
					}
					else
					{
						// For the UBS lines, there isn't a word-index or sub-metrical index
						word = line.Substring(line.IndexOf("$$", StringComparison.Ordinal) + 2);
						ordinalStr = "00";
					}

					// The ordinal might have a space after it, followed by a further index
					// which we'll discard.
					if (ordinalStr.Contains(" "))
					{
						ordinalStr = ordinalStr.Substring(0, ordinalStr.IndexOf(" ", StringComparison.Ordinal));
					}

					// A non-numeric ordinal makes int.Parse throw, which logs the line. The
					// default "00" parses to 0.
					ordinal = int.Parse(ordinalStr);
					verseReference = IndexUtilities.UpgradeVerseRef(verseReference);

					// Skip locations in books that aren't in the canon (We don't want
					// to load in the concordance the DC books that are in the starter
					// set).
					if (!conc.Canon.Books.Contains(Canon.BookNumberToId(
						int.Parse(verseReference.Substring(0, 3)))))
					{
						continue;
					}

					// Skip this line if we don't have text attached to the verse
					text = textSource.GetVerse(verseReference);
					// A verse with no text is skipped without being logged.
					if (text == null)
					{
						continue;
					}

					// Let's figure out where this ordinal is located. UBS has data
					// supplying the topics, and an ordinal pointer to the location.
					// Instead of attempting to convert their ordinal data, we're
					// keeping with the structure of our data, which consists of
					// the verse (obviously) without regard to the ordinal, a starting
					// point, and a length.
					start = -1;
					// len starts as the length of the LST word and only changes when the
					// repeated-word search below picks a word range; when the word occurs once,
					// the match is exactly the LST word.
					len = word.Length;
					if (!text.Contains(word))
					{
						errorLog.Add(Path.GetFileName(filename) + ":" + line + ":Word " + word + " in " + verseReference + " not found.");
						continue;
					}

					// When the first and last IndexOf agree, the word occurs once in the verse and
					// the ordinal is ignored. These IndexOf calls are ordinal, like the Contains
					// check above and the searches used for the delimiters.
					if (text.IndexOf(word, StringComparison.Ordinal) == text.LastIndexOf(word, StringComparison.Ordinal))
					{
						start = text.IndexOf(word, StringComparison.Ordinal);
						// Common situation, where the word is either unique in the verse, or its
						// first occurance is the one the UBS wants to identify. Nothing more
						// to do here; we already have the two needed numbers.
					}
					else
					{
						// Here we deal with the less common situation in which there are
						// multiple occurances of the word, and we don't want the first.
						// We loop through all words, test them for a matchup agains the
						// concordance list string, and keep track of the one that is the
						// closest ot the list's supplied ordinal value.
						CharacterRange[] ranges = textSource.GetWordRanges(verseReference);
						var minDist = Int32.MaxValue;
						for (int i = 0; i < ranges.Length; i++)
						{
							// The LST ordinal is 1-based, so ordinal 3 aims at range index 2.
							// Among the ranges whose text equals the word, the nearest index wins,
							// and the strict < keeps the earlier one on a tie. With matches at
							// indexes 1 and 5 and ordinal 4, index 1 is 2 away and index 5 is 1
							// away, so 5 is chosen.
							if (text.Substring(ranges[i].First, ranges[i].Length) == word
								&& Math.Abs(i - (ordinal - 1)) < minDist)
							{
								start = ranges[i].First;
								len = ranges[i].Length;
								minDist = Math.Abs(i - (ordinal - 1));
							}
						}

						// No word range matched the text exactly. This happens when the word only
						// appears inside a longer word, such as "am" within "name". The line is
						// then dropped without an error-log entry.
						if (start == -1)
							continue;
					}
				}
				catch (Exception e)
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + line + ":" + e.GetType().Name);
					// In the event of a parsing error on an individual line, we'll ignore it
					// altogether.
					continue;
				}

				ConcTopic topic;
				if (!topics.TryGetValue(topicReference, out topic))
				{
					// Oops... this is the first occurance of this topic, so create a new one
					// for our concordance.
					topic = new ConcTopic();
					topic.Id = conc.CreateTopicId();
					topic.Title = topicReference;
					// The generalized form is taken only from the first entry that creates the
					// topic; later entries never change it.
					topic.GeneralizedForm = textSource.GetGeneralizedForm(verseReference, start, len);
					conc.AddTopic(topic);

					// And add this new topic to our dictionary
					topics.Add(topic.Title, topic);
				}

				// Add this entry for the topic
				var entry = new ConcEntry();
				entry.VerseRef = verseReference;
				// The hash records the verse text the selection was measured against.
				entry.VerseHash = textSource.GetVerseHash(verseReference);
				entry.SelStart = start;
				entry.SelLen = len;
				entry.SelText = text.Substring(start, len);
				topic.Entries.Add(entry);
			}
		}

		/// <summary>
		/// This imports a DES file. These files have two characters at the beginning of the
		/// line, a topic reference followed by a "**" delimiter
		/// and finally a description of the topic.
		/// </summary>
		/// <param name="filename"></param>
		private void ImportDesFile(string filename)
		{
			var lines = File.ReadAllLines(filename);
			foreach (string line in lines)
			{
				if (line.Length == 0)
					continue;

				// Parse the line into the constituent bits and bobs, but we'll do careful
				// error checking in case the file doesn't perfectly follow the expected
				// format.
				string topicReference, description;
				try
				{
					topicReference = line.Substring(2, line.IndexOf("**", StringComparison.Ordinal) - 2);
					description = line.Substring(line.IndexOf("**", StringComparison.Ordinal) + 2).Trim();
				}
				catch (Exception e)
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + line + ":" + e.GetType().Name);
					// In the event of a parsing error on an individual line, we'll ignore it
					// altogether.
					continue;
				}

				ConcTopic topic;
				if (!topics.TryGetValue(topicReference, out topic))
				{
					// A fringe case, but possible... this topic hasn't been seen before,
					// so create it anew.
					topic = new ConcTopic();
					topic.Id = conc.CreateTopicId();
					topic.Title = topicReference;
					// A topic created here has an empty generalized form, since a DES line carries
					// no verse to derive one from.
					topic.GeneralizedForm = "";
					conc.AddTopic(topic);

					topics.Add(topic.Title, topic);
				}

				// If a topic appears on several DES lines, the last description read wins.
				topic.Description = description;
			}
		}

		/// <summary>
		/// Imports a REF file, consisting of a topic line, a pair of hash marks, and then
		/// comma-separated topic(s) -- these topics are to be the "See Also" for the
		/// first topic listed.
		/// </summary>
		/// <param name="filename"></param>
		private void ImportRefFile(string filename)
		{
			var lines = File.ReadAllLines(filename);
			foreach (string line in lines)
			{
				if (line.Length == 0)
					continue;

				// Parse the line into the constituent bits and bobs, but we'll do careful
				// error checking in case the file doesn't perfectly follow the expected
				// format.
				string topicReference, seeAlsoTopics;
				try
				{
					topicReference = line.Substring(2, line.IndexOf("##", StringComparison.Ordinal) - 2);
					seeAlsoTopics = line.Substring(line.IndexOf("##", StringComparison.Ordinal) + 2);
				}
				catch (Exception e)
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + line + ":" + e.GetType().Name);
					// In the event of a parsing error on an individual line, we'll ignore it
					// altogether.
					continue;
				}

				ConcTopic topic;
				if (!topics.TryGetValue(topicReference, out topic))
				{
					// A fringe case, but possible... this topic hasn't been seen before,
					// so create it anew.
					topic = new ConcTopic();
					topic.Id = conc.CreateTopicId();
					topic.Title = topicReference;
					conc.AddTopic(topic);

					topics.Add(topic.Title, topic);
				}

				// The "see" topics are a comma separated list, with optional spaces between
				// that we want to ignore.
				string[] referenceList = seeAlsoTopics.Split(',');
				foreach (string reference in referenceList)
				{
					ConcTopic seeTopic;
					if (!topics.TryGetValue(reference.Trim(), out seeTopic))
					{
						// Log and ignore it if the topic isn't found
						errorLog.Add(Path.GetFileName(filename) + ":" + line + ":Topic " +
							reference.Trim() + " not found");
						continue;
					}

					// Two way link.
					if (!seeTopic.See.Contains(topic.Id))
						seeTopic.See.Add(topic.Id);
					if (!topic.See.Contains(seeTopic.Id))
						topic.See.Add(seeTopic.Id);
				}
			}
		}
	}    
}
