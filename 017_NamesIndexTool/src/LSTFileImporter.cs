/*
 * Imports a folder of text files into a NamesIndex. List files create topic entries and their
 * verse references, then description, cross-reference and tag files fill in fields of those
 * entries. All passes find topics through one name-to-entry dictionary, which is seeded from the
 * index and grows as list files add topics. Lines that fail to parse, and unknown topics, go to an
 * error log that is written to a temp file and reported in a message box. At the end, the
 * categories in use become the index's included categories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CBUtilities;
using NamesIndexTool.Data;
using NetLoc;
using PtxUtils.Progress;
using SIL.Scripture;


namespace NamesIndexTool
{
	public class LSTFileImporter
	{

		private readonly NamesIndex ni;
		/// <summary>
		/// Keyed by entry name. The constructor throws if the index already holds two entries with
		/// the same name, because Dictionary.Add rejects duplicate keys.
		/// </summary>
		private readonly Dictionary<string, NIEntry> entries;
		/// <summary>
		/// Created at the start of each ImportDirectory call. The private import methods write to
		/// it, so they can only run from there.
		/// </summary>
		private List<string> errorLog;

		public LSTFileImporter(NamesIndex ni)
		{
			this.ni = ni;

			entries = new Dictionary<string, NIEntry>();

			foreach (var e in ni.Entries)
			{
				entries.Add(e.Name, e);
			}
		}

		public void ImportDirectory(string folderPath)
		{
			errorLog = new List<string>();

			string[] files = Directory.GetFiles(folderPath, "*.LST");
			Progress.Mgr.ForEach(files, (file) =>
			{
				ImportLstFile(file);
			});
			CBCancelledException.CheckCancel();


			// Only the LST pass creates entries, so the later passes follow it. Topics those
			// passes don't find are logged rather than created.
			files = Directory.GetFiles(folderPath, "*.DES");
			foreach (var file in files)
			{
				ImportDesFile(file);
			}
			CBCancelledException.CheckCancel();


			files = Directory.GetFiles(folderPath, "*.REF");
			foreach (var file in files)
			{
				ImportRefFile(file);
			}
			CBCancelledException.CheckCancel();


			files = Directory.GetFiles(folderPath, "*.TAG");
			foreach (var file in files)
			{
				ImportTagFile(file);
			}
			CBCancelledException.CheckCancel();

			if (errorLog.Any())
			{
				var tmpName = Path.Combine(Path.GetTempPath(), ni.TextName + " LST Error Log.txt");
				// WriteAllLines replaces any log left by an earlier import of the same text.
				File.WriteAllLines(tmpName, errorLog);

				MessageBox.Show(
					string.Format(
						Localizer.Str("LSTFileImporter_2_1", "Errors in files. See {0} for details"),
						tmpName),
					"",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}

			CBCancelledException.CheckCancel();

			// Build up the category list
			var cats = ni.Entries.Where(entry => entry.Category.Length > 0).Select(entry => entry.Category)
				.ToList();
			ni.IncludedCategories = ListUtilities.FindUniqueItems(cats);
		}

		private void ImportLstFile(string filename)
		{

			var inputs = File.ReadAllLines(filename);
			foreach (var input in inputs)
			{
				if (input.Length == 0)
				{
					continue;
				}

				string topic;
				string reference;

				try
				{
					// The first two characters are skipped, the topic runs up to the first "##",
					// and the reference is the next eight characters. For example,
					// "--Abraham##12345678" gives "Abraham" and "12345678". Without "##", IndexOf
					// returns -1, the length becomes -3 and Substring throws, so the line is
					// logged and skipped.
					topic = input.Substring(2, input.IndexOf("##", StringComparison.Ordinal) - 2);
					reference = input.Substring(input.IndexOf("##", StringComparison.Ordinal) + 2, 8);
					reference = IndexUtilities.UpgradeVerseRef(reference);
				}
				catch (Exception e)
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + input + ":" + e.GetType().Name);
					continue;
				}

				// Parses the first three characters of the upgraded reference as a book number.
				// Verses in books outside the index's canon are dropped without logging.
				if (!ni.Canon.Books.Contains(Canon.BookNumberToId(int.Parse(reference.Substring(0, 3)))))
					continue;

				if (!entries.TryGetValue(topic, out NIEntry entry))
				{
					// New topics go into both the index and the dictionary, so later lines and the
					// DES, REF and TAG passes can find them.
					entry = new NIEntry();
					entry.Id = ni.CreateTopicId();
					entry.Name = topic;
					ni.AddEntry(entry);
					entries.Add(entry.Name, entry);
				}

				entry.Verses.Add(reference);
			}
		}

		private void ImportDesFile(string filename)
		{

			var inputs = File.ReadAllLines(filename);
			foreach (var input in inputs)
			{
				if (input.Length == 0)
				{
					continue;
				}

				string topic;
				string description;

				try
				{
					topic = input.Substring(2, input.IndexOf("**", StringComparison.Ordinal) - 2);
					// Takes everything after the first "**", trimmed. A later line for the same
					// topic replaces the earlier description.
					description = input.Substring(input.IndexOf("**", StringComparison.Ordinal) + 2).Trim();
				}
				catch (Exception e)
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + input + ":" + e.GetType().Name);
					continue;
				}

				if (!entries.TryGetValue(topic, out NIEntry entry))
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + input + ":DES File Entry " + topic + " not found");
				}
				else
				{
					entry.Description = description;
				}
			}

		}

		private void ImportRefFile(string filename)
		{

			var inputs = File.ReadAllLines(filename);
			foreach (var input in inputs)
			{
				if (input.Length == 0)
				{
					continue;
				}

				string topic;
				string references;

				try
				{
					topic = input.Substring(2, input.IndexOf("##", StringComparison.Ordinal) - 2);
					references = input.Substring(input.IndexOf("##", StringComparison.Ordinal) + 2);
				}
				catch (Exception e)
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + input + ":" + e.GetType().Name);
					continue;
				}

				if (!entries.TryGetValue(topic, out NIEntry entry))
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + input + ":REF File Entry " + topic + " not found");
				}
				else
				{
					// Each comma-separated name is linked both ways: each entry's See gets the
					// other's id. The Contains checks keep repeated links out. An unknown name is
					// logged, and the remaining names are still processed.
					var topics = references.Split(',');
					foreach (var t in topics)
					{
						if (!entries.TryGetValue(t.Trim(), out NIEntry refEntry))
						{
							errorLog.Add(Path.GetFileName(filename) + ":" + input + ":REF File Reference " + t.Trim() + " not found");
						}
						else
						{
							if (!refEntry.See.Contains(entry.Id))
							{
								refEntry.See.Add(entry.Id);
							}
							if (!entry.See.Contains(refEntry.Id))
							{
								entry.See.Add(refEntry.Id);
							}
						}
					}
				}
			}
		}

		private void ImportTagFile(string filename)
		{

			var inputs = File.ReadAllLines(filename);
			foreach (var input in inputs)
			{
				if (input.Length == 0)
				{
					continue;
				}
				// Only TAG files treat lines starting with "//" as skippable.
				if (input.StartsWith("//", StringComparison.Ordinal))
				{
					continue;
				}

				string topic;
				string category;

				try
				{
					topic = input.Substring(2, input.IndexOf("%%", StringComparison.Ordinal) - 2);
					category = input.Substring(input.IndexOf("%%", StringComparison.Ordinal) + 2).Trim();
				}
				catch (Exception e)
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + input + ":" + e.GetType().Name);
					continue;
				}

				if (!entries.TryGetValue(topic, out NIEntry entry))
				{
					errorLog.Add(Path.GetFileName(filename) + ":" + input + ":TAG File Entry " + topic + " not found");
				}
				else
				{
					// A later tag line for the same topic overwrites the earlier category.
					entry.Category = category;
				}
			}

		}
	}

}
