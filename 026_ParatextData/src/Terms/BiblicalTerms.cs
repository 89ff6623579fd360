using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using SIL.Scripture;

namespace Paratext.Data.Terms
{
	/// <summary>
	/// A biblical terms list: the terms of one list file (standard or kept in a project), by id.
	/// </summary>
	[XmlRoot("BiblicalTermsList")]
	public class BiblicalTerms
	{
		/// <summary>The list file a project keeps its own terms in</summary>
		public const string ProjectListFileName = "ProjectBiblicalTerms.xml";
		/// <summary>The list of terms the user adds to from other lists</summary>
		public const string MyListFileName = "MyBiblicalTerms.xml";

		private static readonly Dictionary<BiblicalTermsInfo, BiblicalTerms> loadedLists = new Dictionary<BiblicalTermsInfo, BiblicalTerms>();
		private Dictionary<string, Term> termsById;

		[XmlElement("Term")]
		public List<Term> TermsList { get; set; } = new List<Term>();

		[XmlIgnore]
		public BiblicalTermsInfo Info { get; private set; }

		[XmlIgnore]
		public IEnumerable<Term> Terms => TermsList;

		[XmlIgnore]
		public string Caption => Info?.Display ?? "";

		[XmlIgnore]
		public bool IsProjectBiblicalTerms => Info != null && Info.ListType.IsProjectList();

		[XmlIgnore]
		public bool IsMyBiblicalTerms => Info != null && Info.ListType.IsProjectList() && Path.GetFileName(Info.FileName) == MyListFileName;

		/// <summary>Only project lists can be edited; the standard lists ship read-only.</summary>
		[XmlIgnore]
		public bool IsEditable => IsProjectBiblicalTerms;

		/// <summary>A list chosen for checking (the standard lists are the reference ones).</summary>
		[XmlIgnore]
		public bool IsCheckListBiblicalTerms => Info != null && !Info.ListType.IsProjectList();

		[XmlIgnore]
		public bool ContainsDomainsOrCategories => TermsList.Any(t => !string.IsNullOrEmpty(t.SemanticDomain) || t.CategoryIds.Count > 0);

		[XmlIgnore]
		public WriteScope WriteScope => IsProjectBiblicalTerms ? WriteScope.ProjectFile(Info.ScrText, Info.FileName) : WriteScope.AllProjects();

		#region Getting lists
		public static BiblicalTerms GetBiblicalTerms(BiblicalTermsInfo info)
		{
			lock (loadedLists)
			{
				if (!loadedLists.TryGetValue(info, out BiblicalTerms terms))
				{
					terms = Load(info);
					loadedLists[info] = terms;
				}
				return terms;
			}
		}

		/// <summary>The terms list a project keeps of its own (empty until terms are added).</summary>
		public static BiblicalTerms GetProjectBiblicalTerms(ScrText scrText)
		{
			return GetBiblicalTerms(new BiblicalTermsInfo(ProjectListFileName, scrText, BiblicalTermsListType.Project));
		}

		/// <summary>The user's own list, kept in the settings folder's "My Biblical Terms" folder.</summary>
		public static BiblicalTerms GetMyBiblicalTerms()
		{
			return GetBiblicalTerms(new BiblicalTermsInfo(Path.Combine(ScrTextCollection.SettingsDirectory, "MyBiblicalTerms", MyListFileName),
				null, BiblicalTermsListType.Project));
		}

		/// <summary>The proper names of all terms (category PN).</summary>
		public static IEnumerable<Term> GetNameTerms()
		{
			return GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.All)).Terms.Where(t => t.CategoryIds.Contains("PN"));
		}

		public static bool ListExists(ScrText scrText)
		{
			return File.Exists(new BiblicalTermsInfo(ProjectListFileName, scrText, BiblicalTermsListType.Project).FullPath);
		}

		public static BiblicalTerms CreateEmptyListForExport()
		{
			return new BiblicalTerms();
		}

		public static void SaveExportedList(BiblicalTerms list, string filePath)
		{
			list.WriteTo(filePath);
		}

		private static BiblicalTerms Load(BiblicalTermsInfo info)
		{
			BiblicalTerms terms;
			string path = info.FullPath;
			if (File.Exists(path))
			{
				using (var reader = new StreamReader(path))
					terms = (BiblicalTerms)new XmlSerializer(typeof(BiblicalTerms)).Deserialize(reader);
			}
			else if (info.ListType.IsProjectList())
				terms = new BiblicalTerms(); // a project's own list starts empty
			else
				throw new FileNotFoundException("Biblical terms list not found", path);
			terms.Info = info;
			return terms;
		}
		#endregion

		#region Terms
		public Term GetIfPresent(string id)
		{
			if (termsById == null)
			{
				termsById = new Dictionary<string, Term>();
				foreach (Term term in TermsList)
					termsById[term.Id] = term;
			}
			termsById.TryGetValue(id, out Term result);
			return result;
		}

		public Term Get(string id)
		{
			return GetIfPresent(id) ?? throw new ArgumentException("No term " + id + " in " + Caption, nameof(id));
		}

		/// <summary>The versification of the references in the list file</summary>
		[XmlIgnore]
		public ScrVers Versification => ScrVers.Original;

		/// <summary>Adds the term, replacing a term of the same id.</summary>
		public void Add(Term term)
		{
			AddMultiple(new[] { term });
		}

		/// <summary>Adds the terms; a term of an id already here replaces the one here only when asked.</summary>
		public void AddMultiple(IEnumerable<Term> terms, bool replaceExisting = true)
		{
			foreach (Term term in terms.ToList())
			{
				Term existing = GetIfPresent(term.Id); //
				if (existing != null && !replaceExisting)
					continue;
				if (existing != null)
					TermsList[TermsList.IndexOf(existing)] = term;
				else
					TermsList.Add(term);
				termsById[term.Id] = term;
			}
		}

		public void RemoveMultiple(IEnumerable<string> termIds)
		{
			var ids = new HashSet<string>(termIds);
			TermsList.RemoveAll(t => ids.Contains(t.Id));
			termsById = null;
		}

		/// <summary>Adds the terms of the other list that this list lacks.</summary>
		public void MergeWith(BiblicalTerms other)
		{
			AddMultiple(other.Terms.Where(t => GetIfPresent(t.Id) == null).Select(t => t.Clone(true)));
		}

		public void Clear()
		{
			TermsList.Clear();
			termsById = null;
		}

		/// <summary>The first term with one of the reference ids (as in the list file, e.g. "04000200200008")</summary>
		public Term GetTermByReference(string[] referenceIds)
		{
			var ids = new HashSet<string>(referenceIds);
			return TermsList.FirstOrDefault(t => t.References.Any(v => ids.Contains(v.VerseText)));
		}

		/// <summary>
		/// The term of the lemma that occurs in the verse (null when there is none); lemmaFound
		/// tells whether the list has the lemma at all. A lemma from a resource has no sense
		/// number and is compared with the terms' lemmas, another one is a term id.
		/// </summary>
		public Term GetMatchingTerm(string lemma, VerseRef verseRef, out bool lemmaFound, bool lemmaIsFromER)
		{
			List<Term> terms = TermsOfLemma(lemma, lemmaIsFromER);
			lemmaFound = terms.Count > 0;
			var vref = new VerseRef(verseRef);
			vref.ChangeVersification(Versification);
			return terms.FirstOrDefault(t => t.References.Any(v => v.VerseRef.BBBCCCVVV == vref.BBBCCCVVV));
		}

		/// <summary>
		/// The term of the lemma at one of the reference ids, else the term of the lemma that
		/// occurs in the verse (see GetMatchingTerm).
		/// </summary>
		public Term GetTerm(string[] referenceIds, string lemma, VerseRef verseRef, out bool lemmaFound, bool lemmaIsFromER)
		{
			var ids = new HashSet<string>(referenceIds);
			Term term = TermsOfLemma(lemma, lemmaIsFromER).FirstOrDefault(t => t.References.Any(v => ids.Contains(v.VerseText)));
			Term matching = GetMatchingTerm(lemma, verseRef, out lemmaFound, lemmaIsFromER);
			return term ?? matching;
		}

		private List<Term> TermsOfLemma(string lemma, bool lemmaIsFromER)
		{
			return TermsList.Where(t => (lemmaIsFromER ? t.Lemma : t.Id) == lemma).ToList();
		}

		/// <summary>Whether this list is a project list of another project than the given one.</summary>
		public bool IsDifferentProjectBiblicalTermsThan(ScrText scrText)
		{
			return IsProjectBiblicalTerms && Info.ScrText != scrText;
		}

		/// <summary>Writes a project list to its file; the shipped lists are read only and not written.</summary>
		public void Save()
		{
			if (!IsEditable)
				return;
			WriteTo(Info.FullPath);
		}

		private void WriteTo(string path)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var writer = new StreamWriter(path))
				new XmlSerializer(typeof(BiblicalTerms)).Serialize(writer, this);
		}
		#endregion

		#region Ids and references
		private static readonly Regex senseNumber = new Regex(@"-\d+$");

		/// <summary>A term id is its lemma, with "-n" appended for the nth sense of a lemma with several.</summary>
		public static string RemoveSenseNumber(string id)
		{
			return senseNumber.Replace(id ?? "", "");
		}

		/// <summary>
		/// The lemmas of a term id (an id of a phrase holds its lemmas separated by spaces), simplified for comparing
		/// (see StringUtils.NormalizeLemma).
		/// </summary>
		public static List<string> ParseLemmasFromTermId(string id, string language)
		{
			return RemoveSenseNumber(id).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(lemma => PtxUtils.StringUtils.NormalizeLemma(lemma, language, false)).ToList();
		}

		/// <summary>Splits a list of reference ids (as in the list files, e.g. "04000200200008") separated by spaces, ',' or ';'.</summary>
		public static string[] ParseReferenceList(string references)
		{
			return (references ?? "").Split(new[] { ' ', ',', ';', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		}
		#endregion
	}
}
