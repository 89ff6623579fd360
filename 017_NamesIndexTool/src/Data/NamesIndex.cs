using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CBUtilities.Data;
using PtxUtils;
using System.Xml.Serialization;
using CBUtilities;

namespace NamesIndexTool.Data
{
	/// <summary>
	/// Represents one names index.
	/// </summary>
	public class NamesIndex : IndexData
	{
		#region XmlText class members for settings

		#region Properties

		/// <summary>
		/// An entry needs at least this many verses to be visible, unless AlwaysShow is set.
		/// </summary>
		[XmlElement("MinOccurrences")]
		public int MinOccurrences = 2;
		public List<String> IncludedCategories = new List<string>();

		#region USFM Settings
		public string USFMIntroText = "\\\\mt Names Index\\r\\n\\\\ip Introductory paragraph";
		public NIFormat Format = new NIFormat();
		#endregion

		public string SeeString = "See";
		public string SeeAlsoString = "See Also";

		private List<NIEntry> entries = new List<NIEntry>();
		#endregion
		#endregion

		#region private members

		/// <summary>
		/// Must always hold the same entries as the list, keyed by Id. AddEntry throws on a
		/// duplicate Id, and RemoveEntry throws on an unknown Id.
		/// </summary>
		private Dictionary<int, NIEntry> entriesById = new Dictionary<int, NIEntry>();
		#endregion

		#region constructor

		public NamesIndex()
			: base()
		{
		}
		#endregion

		#region public methods

		public void AddEntry(NIEntry entry)
		{
			entries.Add(entry);
			entriesById.Add(entry.Id, entry);
		}

		/// <summary>
		/// Removes entry from internal structures.
		/// </summary>
		/// <param name="entryId">Id of entry that must be removed</param>
		public void RemoveEntry(int entryId)
		{
			// Throws KeyNotFoundException when the Id is not in the index.
			NIEntry entry = entriesById[entryId];
			entries.Remove(entry);
			entriesById.Remove(entryId);
		}

		/// <summary>
		/// Retrieve an entry by its Id.
		/// </summary>
		public NIEntry this[int id]
		{
			get
			{
				NIEntry entry;
				if (entriesById.TryGetValue(id, out entry))
				{
					return entry;
				}
				else
					return null;

			}
		}

		/// <summary>
		/// Retrieves all of the entries for this index.  Clears internal structures before putting new ones in.
		/// </summary>
		[XmlElement("Entries")]
		public NIEntry[] Entries
		{
			// Returns a copy, so callers may change See lists on the entries while they loop, but
			// adding or removing items in the array does not change the index.
			get
			{
				return entries.ToArray();
			}

			// Used by the XML deserializer. maxTopicId is reset and then recomputed as the highest
			// loaded Id, or -1 when there are no entries. Duplicate Ids throw.
			set
			{
				entriesById.Clear();
				entries.Clear();
				maxTopicId = -1;
				if (value != null)
				{
					foreach (NIEntry entry in value)
					{
						entries.Add(entry);
						entriesById.Add(entry.Id, entry);
						if (entry.Id > maxTopicId)
							maxTopicId = entry.Id;
					}
				}
			}
		}

		/// <summary>
		/// Retrieves the see entries and removes any that are not going to be included from the entry's see list.
		/// Skips entries that have been deleted.
		/// </summary>
		/// <param name="entry">NIEntry that might be in an index.</param>
		/// <returns>List of NIEntry where each one is logically "seen" from passed entry.  The list is sorted by alphabetized "See Text".</returns>
		public List<NIEntry> GetSeeEntries(NIEntry entry)
		{
			// This has a side effect: Ids that no longer resolve to an entry are removed from
			// entry.See.
			List<NIEntry> seeEntries = new List<NIEntry>(entry.See.Count);
			List<int> badIds = new List<int>();
			for (int i = 0; i < entry.See.Count; i++)
			{
				NIEntry seeEntry = this[entry.See[i]];
				if (seeEntry == null)
				{	// oops.  Bad Id.
					// Bad Ids are gathered first and removed after the loop, because removing them
					// inside the loop would shift the indices.
					badIds.Add(entry.See[i]);
					continue;
				}

				// Add it only if it has some verses in the index and it is included by the Category
				if (seeEntry.Verses.Count > 0 &&
					IsEntryIncluded(seeEntry))
				{
					seeEntries.Add(seeEntry);
				}
			}
			// Remove any bad Ids from the list of sees.
			foreach (int id in badIds)
				entry.See.Remove(id);
			seeEntries.Sort(new EntryComparer(this));
			return seeEntries;
		}

		/// <summary>
		/// Checks to see if a given entry is currently included.  We take the entry's Included property into account.
		/// Used in situations where we want to ignore the entry (like the "Remove" button).
		/// </summary>
		/// <param name="entry">NIEntry to check</param>
		/// <returns>True if entry is currently included or false.</returns>
		public bool IsEntryIncluded(NIEntry entry)
		{
			return IsEntryVisible(entry) && entry.Included;
		}

		/// <summary>
		/// Checks to see if a given entry is currently ready to be visible for someone to work with or not.
		/// We look at the category, the min occurrences, verses associated with it, if a "See" (a topic that has no
		/// verses associated might have see also's), and the entry's AlwaysShow property.
		/// </summary>
		/// <param name="entry">NIEntry to check</param>
		/// <returns>True if entry is visible in the index.</returns>
		public bool IsEntryVisible(NIEntry entry)
		{
			// Check the category to see if it is even included.
			if (entry.Category.Length > 0 && !this.IncludedCategories.Contains(entry.Category))
				return false;			// Not included because the category is excluded.

			// Check line with no verses and no sees (names that resolve to no sees or verses should be excluded).
			if (entry.Verses.Count == 0 && entry.See.Count > 0 && this.GetSeeEntries(entry).Count == 0)
				return false;			// Not included because it has no verses and no sees to resolve so it is useless.

			// Now see if the Always show attribute is set to true.
			if (entry.AlwaysShow)
				return true;			// Force items we need in index "See" references.

			// Example: with MinOccurrences 2, an entry with one verse is hidden unless AlwaysShow
			// is set.
			return entry.Verses.Count >= this.MinOccurrences;
		}
		#endregion


		#region static methods

		/// <summary>
		/// Loads a names index from the given path.
		/// </summary>
		/// <param name="path">The full path of the file.</param>
		/// <returns>The NamesIndex object, or null if the file could not be read.</returns>
		public static NamesIndex Load(String path)
		{
			// Only IOException is caught. Other failures, such as malformed XML, reach the caller.
			try
			{
				ErrorUtils.LogParameters("path", path);
				NamesIndex ni = Memento.GetGZipXml<NamesIndex>(path);
				if (ni == null)
					return null;

				// 2. Make sure the verses are in the new format.
				foreach (NIEntry entry in ni.Entries)
				{
					// Rewrites each stored verse reference in place after loading, so the rest of
					// the code sees only the upgraded form.
					for (int i = 0; i < entry.Verses.Count; i++)
						entry.Verses[i] = IndexUtilities.UpgradeVerseRef(entry.Verses[i]);
				}

				ni.Path = path;
				// A successful load also makes this index the current one for the whole
				// application.
				CBGlobal.CurrentIndex = ni;
				return ni;
			}
			catch (IOException)
			{
				// if the diretoy doesn't exist, or we don't have the right permissions
				return null;
			}
		}

		public static void Save(NamesIndex ni, String path)
		{
			// Writes gzip-compressed XML, which is the format Load reads. SaveXml writes
			// uncompressed XML, which Load does not read.
			Memento.SetGZipXml(ni, path);
		}

		public static void SaveXml(NamesIndex ni, String path)
		{
			Memento.SetXml(ni, path);
		}

		#endregion

		#region overrides

		public override void SaveIndex(string filename)
		{
			// Delegate the memento copy to our static Save
			Save(this, filename);
		}
		#endregion
	}
}
