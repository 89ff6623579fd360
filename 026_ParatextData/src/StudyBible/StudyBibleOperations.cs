using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SIL.Scripture;

namespace Paratext.Data.StudyBible
{
	/// <summary>An addition whose place in the base text is gone, why, and where it is shown instead.</summary>
	public class DisconnectEntry
	{
		public DisconnectEntry(UsfmModify disconnectedAddition, DisconnectReason reason, object reasonData = null)
		{
			DisconnectedAddition = disconnectedAddition;
			Reason = reason;
			ReasonData = reasonData;
		}

		public UsfmModify DisconnectedAddition { get; }
		public DisconnectReason Reason { get; }
		public object ReasonData { get; }
		/// <summary>Where the addition is shown now (null: at its own attachment).</summary>
		public Attachment DisplayedLocation { get; set; }
	}

	/// <summary>
	/// The study Bible additions of a study Bible additions project: read from and saved to one file per book in the
	/// Additions folder (older projects: one file, StudyBibleAdditions.xml, for all books).
	/// </summary>
	public partial class StudyBibleOperations
	{
		internal const string SingleFileName = "StudyBibleAdditions.xml";
		internal const string AdditionsFolder = "Additions";

		private readonly ScrText scrText;
		private List<UsfmModify> additions;
		private readonly Dictionary<Guid, DisconnectEntry> disconnects = new Dictionary<Guid, DisconnectEntry>();

		public StudyBibleOperations(ScrText scrText)
		{
			this.scrText = scrText;
		}

		/// <summary>The addition cut to be pasted elsewhere (null when none is).</summary>
		public UsfmModify AdditionBeingCut { get; set; }

		public bool IsCutAddition(UsfmModify modify)
		{
			return AdditionBeingCut != null && AdditionBeingCut.Guid == modify.Guid;
		}

		/// <summary>True when the additions are kept in one file per book.</summary>
		public bool IsSplitFileFormat
		{
			get { return !scrText.FileManager.Exists(SingleFileName); }
		}

		private List<UsfmModify> Additions
		{
			get { return additions ?? (additions = Load()); }
		}

		public IEnumerable<UsfmModify> AllAdditions
		{
			get { return Additions; }
		}

		public int AllAdditionsCount
		{
			get { return Additions.Count; }
		}

		/// <summary>The additions the predicate selects (deleted ones only with includeDeleted).</summary>
		public List<UsfmModify> GetSelectedAdditions(Func<UsfmModify, bool> predicate, bool includeDeleted = true)
		{
			return Additions.Where(a => (includeDeleted || !a.Deleted) && predicate(a)).ToList();
		}

		public List<UsfmModify> GetAdditionsForBook(int bookNum)
		{
			return GetSelectedAdditions(a => a.Attachment.BookNum == bookNum);
		}

		public UsfmModify FindById(Guid id)
		{
			return Additions.FirstOrDefault(a => a.Guid == id);
		}

		public void AddAddition(UsfmModify modify)
		{
			Additions.Add(modify);
		}

		public void RemoveAddition(UsfmModify modify)
		{
			Additions.RemoveAll(a => a.Guid == modify.Guid);
			disconnects.Remove(modify.Guid);
		}

		/// <summary>Additions that repeat an earlier one (the same kind, place and contents; only the id differs).</summary>
		public IEnumerable<UsfmModify> Duplicates
		{
			get
			{
				var seen = new HashSet<string>();
				foreach (UsfmModify addition in Additions)
				{
					XElement xml = addition.ToXml();
					xml.Attribute("Id")?.Remove();
					if (!seen.Add(xml.ToString()))
						yield return addition;
				}
			}
		}

		/// <summary>Removes the additions and writes the additions of every book.</summary>
		public void RemoveDuplicates(IEnumerable<UsfmModify> duplicates)
		{
			foreach (UsfmModify duplicate in duplicates.ToList())
				RemoveAddition(duplicate);
			Save(-1, false);
		}

		public void RemoveAdditionsForBook(int bookNum)
		{
			Additions.RemoveAll(a => a.Attachment.BookNum == bookNum);
		}

		/// <summary>Drops what was read, so the additions are read again from the files.</summary>
		public void Reload()
		{
			additions = null;
			disconnects.Clear();
		}

		/// <summary>
		/// Writes the additions of a book (bookNum -1: of every book). A project still in the single file is written
		/// there unless forceSplit is set.
		/// </summary>
		public void Save(int bookNum, bool forceSplit)
		{
			if (!IsSplitFileFormat && !forceSplit)
			{
				scrText.FileManager.WriteAllText(SingleFileName, ToXml(Additions).ToString());
				return;
			}
			scrText.FileManager.CreateDirIfNotExist(AdditionsFolder);
			IEnumerable<int> books = bookNum == -1
				? Additions.Select(a => a.Attachment.BookNum).Concat(scrText.FileManager.ProjectFiles("*.xml", AdditionsFolder)
					.Select(f => Canon.BookIdToNumber(Path.GetFileNameWithoutExtension(f)))).Distinct()
				: new[] { bookNum };
			foreach (int book in books.Where(b => b > 0).ToList())
			{
				string fileName = BookFileName(book);
				List<UsfmModify> bookAdditions = Additions.Where(a => a.Attachment.BookNum == book).ToList();
				if (bookAdditions.Count == 0)
				{
					if (scrText.FileManager.Exists(fileName))
						scrText.FileManager.Delete(fileName);
					continue;
				}
				scrText.FileManager.WriteAllText(fileName, ToXml(bookAdditions).ToString());
			}
		}

		private static string BookFileName(int bookNum)
		{
			return Path.Combine(AdditionsFolder, Canon.BookNumberToId(bookNum) + ".xml");
		}

		private static XElement ToXml(IEnumerable<UsfmModify> list)
		{
			return new XElement("StudyBibleAdditions", list.Select(a => a.ToXml()));
		}

		private List<UsfmModify> Load()
		{
			var files = new List<string>();
			if (scrText.FileManager.Exists(SingleFileName))
				files.Add(SingleFileName);
			else if (scrText.Directory != null && Directory.Exists(Path.Combine(scrText.Directory, AdditionsFolder)))
				files.AddRange(scrText.FileManager.ProjectFiles("*.xml", AdditionsFolder).Select(f => Path.Combine(AdditionsFolder, Path.GetFileName(f))));
			return files.SelectMany(f => XElement.Parse(scrText.FileManager.ReadAllText(f)).Elements("Addition"))
				.Select(UsfmModify.FromXml).ToList();
		}

		/// <summary>True when the addition still attaches to its place in the base text.</summary>
		public bool IsConnected(UsfmModify modify)
		{
			return CheckForDisconnectCached(modify) == null;
		}

		/// <summary>Why the addition no longer attaches to its place in the base text; null when it does.</summary>
		public DisconnectEntry CheckForDisconnectCached(UsfmModify modify)
		{
			DisconnectEntry entry;
			if (disconnects.TryGetValue(modify.Guid, out entry))
				return entry;
			entry = CheckForDisconnect(modify);
			if (entry != null)
				disconnects[modify.Guid] = entry;
			return entry;
		}

		/// <summary>The disconnect entry kept for the addition; with check, the addition is checked first when none is kept.</summary>
		public DisconnectEntry GetCachedDisconnectEntryForUsfmModify(UsfmModify modify, bool check = false)
		{
			DisconnectEntry entry;
			if (disconnects.TryGetValue(modify.Guid, out entry))
				return entry;
			return check ? CheckForDisconnectCached(modify) : null;
		}

		private DisconnectEntry CheckForDisconnect(UsfmModify modify)
		{
			ScrText baseText = scrText.Settings.TranslationInfo.BaseScrText;
			if (baseText == null)
				return null;
			VerseRef vref = modify.Attachment.GetVerseRef(scrText);
			string usfm = baseText.GetText(vref, true, true);
			return UsfmModifier.FindsPlace(scrText, usfm, modify) ? null : new DisconnectEntry(modify, DisconnectReason.NotFound);
		}
	}
}
