// Stand-in for the outside scripture-reference library: a versification as references use it (limits of books,
// chapters and verses, and mapping verses between versifications through the Original one).
using System;
using System.IO;
using System.Linq;

namespace SIL.Scripture
{
	/// <summary>
	/// A versification. Two ScrVers are equal when they stand for the same versification data.
	/// </summary>
	public sealed class ScrVers
	{
		private readonly string name;
		private Versification versInfo;

		public ScrVers(ScrVersType type)
		{
			name = type.ToString();
		}

		/// <summary>
		/// A standard versification by name ("English", ...) or a customized one. IsPresent tells whether a
		/// versification of that name exists.
		/// </summary>
		public ScrVers(string name)
		{
			this.name = name ?? throw new ArgumentNullException(nameof(name));
		}

		public ScrVers(Versification versification)
		{
			versInfo = versification ?? throw new ArgumentNullException(nameof(versification));
			name = versification.Name;
		}

		internal Versification VersInfo
		{
			get
			{
				if (versInfo == null)
					versInfo = Versification.Table.Implementation.Get(name);
				return versInfo ?? throw new InvalidOperationException("Versification " + name + " is not present.");
			}
		}

		/// <summary>True if the versification's data can be had</summary>
		public bool IsPresent => versInfo != null || (versInfo = Versification.Table.Implementation.Get(name)) != null;

		public static ScrVers Original => new ScrVers(ScrVersType.Original);
		public static ScrVers English => new ScrVers(ScrVersType.English);
		public static ScrVers Septuagint => new ScrVers(ScrVersType.Septuagint);

		public string Name => name;

		public ScrVersType Type => IsPresent ? VersInfo.Type :
			Enum.TryParse(name, out ScrVersType type) && Enum.IsDefined(typeof(ScrVersType), type) ? type : ScrVersType.Unknown;

		public bool IsCustomized => IsPresent && VersInfo.IsCustomized;

		public string FullPath => IsPresent ? VersInfo.FullPath : null;

		/// <summary>The standard versification this customized one is based on (null if not customized)</summary>
		public ScrVers BaseVersification => VersInfo.BaseVersification == null ? null : new ScrVers(VersInfo.BaseVersification);

		public int GetLastBook() => VersInfo.GetLastBook();

		public int GetLastChapter(int bookNum) => VersInfo.GetLastChapter(bookNum);

		public int GetLastVerse(int bookNum, int chapterNum) => VersInfo.GetLastVerse(bookNum, chapterNum);

		/// <summary>The canonical books the versification gives chapters and verses for</summary>
		public BookSet ScriptureBooks => new BookSet(Canon.AllBookNumbers.Where(b => Canon.IsCanonical(b) && VersInfo.HasBook(b)));

		/// <summary>The first verse of the chapter (or of a later chapter of the book) that is not excluded</summary>
		public VerseRef? FirstIncludedVerse(int bookNum, int chapterNum)
		{
			for (int chapter = chapterNum; chapter <= GetLastChapter(bookNum); chapter++)
			{
				for (int verse = 1; verse <= GetLastVerse(bookNum, chapter); verse++)
				{
					var vref = new VerseRef(bookNum, chapter, verse, this);
					if (!vref.IsExcluded)
						return vref;
				}
			}
			return null;
		}

		/// <summary>True if the verse (a BBBCCCVVV number) is left out of this versification</summary>
		public bool IsExcluded(int bbbcccvvv) => VersInfo.excluded.Contains(bbbcccvvv);

		/// <summary>The segments a verse is split into (e.g. "a", "b"), or null if it isn't split</summary>
		public string[] VerseSegments(int bbbcccvvv)
		{
			return VersInfo.segments.TryGetValue(bbbcccvvv, out string[] segs) ? segs : null;
		}

		/// <summary>
		/// Maps a verse (a BBBCCCVVV number) of the given versification to this one, through the Original versification.
		/// A null or equal versification leaves the verse as it is.
		/// </summary>
		public int ChangeVersification(int bbbcccvvv, ScrVers fromVersification)
		{
			if (fromVersification == null || fromVersification == this)
				return bbbcccvvv;
			if (!fromVersification.VersInfo.toOriginal.TryGetValue(bbbcccvvv, out int original))
				original = bbbcccvvv;
			return VersInfo.fromOriginal.TryGetValue(original, out int mapped) ? mapped : original;
		}

		/// <summary>
		/// Maps a reference, which may hold a range or sequence of verses, to this versification.
		/// Returns false if its verses no longer fall within one chapter (newRef then starts at the first one).
		/// </summary>
		public bool ChangeVersificationWithRanges(VerseRef vref, out VerseRef newRef)
		{
			newRef = vref.Clone();
			return newRef.ChangeVersificationWithRanges(this);
		}

		/// <summary>Maps the reference (which may hold a range) to this versification</summary>
		public void ChangeVersification(ref VerseRef vref)
		{
			vref.ChangeVersification(this);
		}

		/// <summary>Writes this versification as .vrs text</summary>
		public void Save(string path)
		{
			using (var writer = new StreamWriter(path))
				VersInfo.Write(writer);
		}

		public override bool Equals(object obj)
		{
			return obj is ScrVers other && string.Equals(other.name, name, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(name);
		}

		public static bool operator ==(ScrVers a, ScrVers b)
		{
			return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
		}

		public static bool operator !=(ScrVers a, ScrVers b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
