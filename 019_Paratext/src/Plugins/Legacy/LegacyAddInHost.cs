/*
 * Every call looks its project up again by short name, so no project is held between calls; the
 * only state kept is the plugin manager, which places each add-in's data files. Key-term calls
 * pick a list with TermsList and turn its terms into contract objects with KeyTerms. Project text
 * goes out through ScrExtractor objects that the add-in configures and then calls. References that
 * cross the boundary are converted with InVersification. Work for the main window is queued with
 * OnMainWindow and the call returns before it runs, so those calls report neither a result nor a
 * failure.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AddInSideViews;
using Contracts;
using Paratext.Base.Keyboarding;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.Terms;
using SIL.Scripture;

namespace Paratext.Plugins.Legacy
{
	/// <summary>
	/// What the program offers the older kind of add-ins (IHostContract), answered from its projects, biblical terms,
	/// settings and main window. Add-ins call it from their own process, so what the main window does for them is done
	/// on its thread later. A project is named by its short name; a reference is a BBBCCCVVV number; a key term list by
	/// its type (BiblicalTermsListType: Major, All, Pt, Pt6, or Project for the project's own list).
	/// </summary>
	internal sealed class LegacyAddInHost : ContractBase, IHostContract
	{
		/// <summary>
		/// Used only to work out the path of each add-in's data file.
		/// </summary>
		private readonly LegacyPluginManager manager;

		public LegacyAddInHost(LegacyPluginManager manager)
		{
			this.manager = manager;
		}

		#region Key terms
		public IListContract<IKeyTermContract> GetFactoryKeyTerms(string listTypeName, string glossLanguageId)
		{
			// The range 0 to int.MaxValue means no range, so KeyTerms keeps terms with no
			// occurrences. A type of "Project" throws here, because no project is given to
			// TermsList.
			return KeyTerms(TermsList(listTypeName, null), glossLanguageId, 0, int.MaxValue);
		}

		public IListContract<IKeyTermContract> GetFactoryKeyTerms(string listTypeName, string glossLanguageId, int firstBCV, int lastBCV)
		{
			// With a real range, a term with no occurrence inside it is dropped. The bounds are
			// compared as BBBCCCVVV numbers in the list's own versification and are not converted:
			// 40001001 to 40028020 keeps only terms that occur in book 40.
			return KeyTerms(TermsList(listTypeName, null), glossLanguageId, firstBCV, lastBCV);
		}

		public IListContract<IKeyTermContract> GetProjectKeyTerms(string projectName, string glossLanguageId)
		{
			// Uses whatever list the project's settings name, whatever its type.
			return KeyTerms(BiblicalTerms.GetBiblicalTerms(Project(projectName).Settings.BiblicalTermsListInfo), glossLanguageId, 0, int.MaxValue);
		}

		public IListContract<string> GetProjectTermRenderings(string projectName, string termId, bool guessIfNotRendered)
		{
			TermRendering rendering = TermRenderings.GetTermRenderings(Project(projectName)).GetRendering(termId);
			// A rendering marked as a guess is returned only when the add-in asks for guesses. An
			// unknown term or a refused guess gives an empty list, never null.
			bool take = rendering != null && (!rendering.Guess || guessIfNotRendered);
			return CollectionAdapters.ToIListContract(take ? rendering.RenderingsEntries.ToList() : new List<string>());
		}

		public IListContract<int> GetTermOccurrences(string listTypeName, string projectName, string termId)
		{
			ScrText scrText = Project(projectName);
			// The project here serves both to pick its own list, for type Project, and to supply
			// the versification below.
			Term term = TermsList(listTypeName, scrText).GetIfPresent(termId);
			// Unlike KeyTerms, these occurrences are converted into the project's versification. A
			// term missing from the list gives an empty list.
			return CollectionAdapters.ToIListContract(term == null ? new List<int>() :
				term.VerseRefs().Select(vref => InVersification(vref, scrText.Settings.Versification)).ToList());
		}

		public void LookUpKeyTerm(string projectName, IListContract<string> terms)
		{
			ScrText scrText = Project(projectName);
			// The ids are read now, while the add-in's call is still running; the queued job only
			// runs later.
			List<string> termIds = CollectionAdapters.ToIList(terms).ToList();
			// the biblical terms tool opens on the project, showing only the terms named
			OnMainWindow(main =>
			{
				SubsystemInterfaces.IBiblicalTermsWindow window = BiblicalTermsAccess.CreateToolWindow(null, new VerseRef(), new VerseRef(), new VerseRef(),
					scrText, main.Windows.GlobalScrollingGroup, null, true);
				// Each id is regex-escaped and the ids are joined into one anchored alternation,
				// so ids "A" and "B.1" become "regex:^(A|B\.1)$" and match whole ids only.
				window.UpdateTextFilter("regex:^(" + string.Join("|", termIds.Select(Regex.Escape)) + ")$", TextFilterType.OrListOfRegex);
			});
		}

		public string GetProjectKeyTermListType(string projectName)
		{
			// The enum's name, the same text that TermsList parses back.
			return Project(projectName).Settings.BiblicalTermsListInfo.ListType.ToString();
		}

		public string GetKeyTermListName(string listTypeName, string projectName)
		{
			// An empty or null project name passes null, so for type Project TermsList throws.
			return TermsList(listTypeName, string.IsNullOrEmpty(projectName) ? null : Project(projectName)).Info.Display;
		}

		/// <summary>A standard list by its type, or the list the project uses (type Project)</summary>
		private static BiblicalTerms TermsList(string listTypeName, ScrText scrText)
		{
			// Enum.Parse throws ArgumentException for a name not in BiblicalTermsListType.
			// Matching is case-sensitive, and a numeric string is also accepted.
			var listType = (BiblicalTermsListType)Enum.Parse(typeof(BiblicalTermsListType), listTypeName);
			// Only type Project reads scrText; for the other types the project is ignored.
			return BiblicalTerms.GetBiblicalTerms(listType == BiblicalTermsListType.Project ?
				scrText?.Settings.BiblicalTermsListInfo ?? throw new ArgumentException("A project list needs its project") :
				new BiblicalTermsInfo(listType));
		}

		/// <summary>The terms with their occurrences between the two references (the list's own versification); a term's
		/// category is the place of its first category among the program's term categories (-1: none)</summary>
		private static IListContract<IKeyTermContract> KeyTerms(BiblicalTerms list, string glossLanguageId, int firstBCV, int lastBCV)
		{
			TermLocalizations localizations = TermLocalizations.GetTermLocalizations(glossLanguageId, "en");
			// The category ids in their order. A term's Category sent to the add-in is its index
			// in this list.
			List<string> categories = localizations.Categories.Select(c => c.Id).ToList();
			var keyTerms = new List<IKeyTermContract>();
			foreach (Term term in list.Terms)
			{
				// Both bounds are inclusive.
				List<int> occurrences = term.VerseRefs().Select(vref => vref.BBBCCCVVV).Where(bcv => bcv >= firstBCV && bcv <= lastBCV).ToList();
				// Terms without occurrences are skipped only when the range has been narrowed.
				// With 0 and int.MaxValue they are kept, with an empty occurrence list.
				if (occurrences.Count == 0 && (firstBCV > 0 || lastBCV < int.MaxValue))
					continue;
				// The localized gloss is preferred; if it is missing or empty, the term's own
				// gloss is used.
				string gloss = localizations.GetTermLocalization(term.Id)?.Gloss;
				// Only the first category id counts. An id not found among the categories also
				// gives -1, through IndexOf.
				keyTerms.Add(new KeyTerm(string.IsNullOrEmpty(gloss) ? term.Gloss : gloss, term.Id, occurrences,
					term.CategoryIds.Count == 0 ? -1 : categories.IndexOf(term.CategoryIds[0])));
			}
			return CollectionAdapters.ToIListContract(keyTerms);
		}

		/// <summary>
		/// Holds values fixed when it is built.
		/// </summary>
		private sealed class KeyTerm : ContractBase, IKeyTermContract
		{
			private readonly List<int> occurrences;

			public KeyTerm(string term, string id, List<int> occurrences, int category)
			{
				Term = term;
				Id = id;
				this.occurrences = occurrences;
				Category = category;
			}

			public string Term { get; }
			public string Id { get; }
			/// <summary>
			/// Each read wraps the same list in a new contract.
			/// </summary>
			public IListContract<int> BcvOccurrences => CollectionAdapters.ToIListContract(occurrences);
			public int Category { get; }
		}
		#endregion

		#region Project text and settings
		public IScrExtractorContract GetScriptureExtractor(string projectName, int type)
		{
			// The cast accepts any int. Extract treats every kind other than Usfm as plain text.
			return new ScrExtractor(Project(projectName), (ExtractorType)type);
		}

		/// <summary>Extracts the verses of a range of references (in the project's versification) from the project's
		/// text, with or without the verse numbers and notes</summary>
		private sealed class ScrExtractor : ContractBase, IScrExtractorContract
		{
			private readonly ScrText scrText;
			private readonly ExtractorType kind;

			public ScrExtractor(ScrText scrText, ExtractorType kind)
			{
				this.scrText = scrText;
				this.kind = kind;
			}

			/// <summary>
			/// The add-in sets these before calling Extract. Both are false until set, so by
			/// default verse numbers and notes are left out.
			/// </summary>
			public bool IncludeVerseNumbers { private get; set; }
			public bool IncludeNotes { private get; set; }

			public string Extract(int startBBBCCCVVV, int endBBBCCCVVV)
			{
				// Both ends are read in the project's versification.
				var start = new VerseRef(startBBBCCCVVV, scrText.Settings.Versification);
				var end = new VerseRef(endBBBCCCVVV, scrText.Settings.Versification);
				var kept = new List<UsfmToken>();
				// The end marker awaited while inside a note; null outside a note.
				string noteEnd = null;
				// Builds one token list per book, from the start book to the end book. The start
				// book begins at start and the end book stops at end; books in between run from
				// 1:0 to 999:999, which is the whole book. If the end book comes before the start
				// book, the count is negative and Enumerable.Range throws
				// ArgumentOutOfRangeException.
				IEnumerable<VerseTokens> verses = Enumerable.Range(start.BookNum, end.BookNum - start.BookNum + 1).SelectMany(book =>
					scrText.Parser.GetVerseTokensList(scrText.Parser.GetUsfmTokens(book),
						book == start.BookNum ? start : new VerseRef(book, 1, 0, start.Versification),
						book == end.BookNum ? end : new VerseRef(book, 999, 999, end.Versification), true));
				foreach (VerseTokens verse in verses)
				{
					foreach (UsfmToken token in verse.Tokens)
					{
						// A note start sets the marker that will close it: the token's EndMarker,
						// or else its marker plus "*", so \f waits for \f*.
						if (noteEnd == null && token.Type == UsfmTokenType.Note)
							noteEnd = token.EndMarker ?? token.Marker + "*";
						// This is taken before the end check, so the note's closing marker still
						// counts as in the note and is dropped along with it.
						bool inNote = noteEnd != null;
						if (inNote && token.Type == UsfmTokenType.End && token.Marker == noteEnd)
							noteEnd = null;
						if ((IncludeNotes || !inNote) && (IncludeVerseNumbers || token.Type != UsfmTokenType.Verse))
							kept.Add(token);
					}
				}
				// USFM output joins the kept tokens back into marked-up text.
				if (kind == ExtractorType.Usfm)
					return UsfmToken.Join(kept, false).Trim();
				// Plain text keeps only text tokens, plus each verse token's data followed by a
				// space. All other markers drop out.
				return string.Concat(kept.Select(token => token.Type == UsfmTokenType.Text ? token.Text :
					token.Type == UsfmTokenType.Verse ? token.Data + " " : "")).Trim();
			}
		}

		public void GetProjectFontInfo(string projectName, out string name, out float size)
		{
			ScrText scrText = Project(projectName);
			name = scrText.Settings.DefaultFont;
			size = scrText.Settings.DefaultFontSize;
		}

		public string GetProjectLanguageId(string projectName, string operation)
		{
			// Null when the project has no language id.
			return Project(projectName).Settings.LanguageID?.Id;
		}

		public bool GetProjectRtoL(string projectName)
		{
			return Project(projectName).RightToLeft;
		}

		public string GetProjectVersificationName(string projectName)
		{
			return Project(projectName).Settings.Versification.Name;
		}

		public string GetCssStylesheet(string projectName)
		{
			// The stylesheet is given the name of every font family installed on the machine.
			return CSSCreator.CreateUsfmCss(Project(projectName), 1.0, false, System.Drawing.FontFamily.Families.Select(f => f.Name));
		}

		public string GetProjectSetting(string projectName, string settingName)
		{
			return Project(projectName).Settings.GetSetting(settingName, null);
		}

		public string GetFigurePath(string projectName, bool local)
		{
			string folder = Project(projectName).Directory;
			// Local figures live under "local/figures" in the project folder; the others live
			// under "figures".
			return local ? Path.Combine(folder, "local", "figures") : Path.Combine(folder, "figures");
		}

		public string GetProjectKeyboard(string projectName)
		{
			// Null when no keyboard is found for the project.
			return KeyboardHelper.GetKeyboard(Project(projectName), false)?.Id;
		}

		private static ScrText Project(string projectName)
		{
			return ScrTextCollection.Get(projectName);
		}
		#endregion

		#region The add-ins' own data
		public string GetPlugInData(string pluginLocation, string projectName, string dataIdentifier)
		{
			// The path depends on the add-in's location, the project and the identifier. A missing
			// file gives null, not an empty string.
			string path = manager.DataFilePath(pluginLocation, projectName, dataIdentifier);
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		public bool PutPlugInData(string pluginLocation, string projectName, string dataIdentifier, string data)
		{
			string path = manager.DataFilePath(pluginLocation, projectName, dataIdentifier);
			// The folder is created first so that the first write succeeds. The result is always
			// true; a failed write throws instead.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, data);
			return true;
		}

		public DateTime GetPlugInDataLastModifiedTime(string pluginLocation, string projectName, string dataIdentifier)
		{
			string path = manager.DataFilePath(pluginLocation, projectName, dataIdentifier);
			// A missing file gives DateTime.MinValue.
			return File.Exists(path) ? File.GetLastWriteTime(path) : DateTime.MinValue;
		}

		public void WriteLineToLog(string pluginLocation, string line)
		{
			// Lines are prefixed with the add-in's file name without extension: a location ending
			// "Checker.dll" gives "Checker".
			Trace.TraceInformation("{0}: {1}", Path.GetFileNameWithoutExtension(pluginLocation), line);
		}
		#endregion

		#region The program, its settings and references
		public string ApplicationName => "Paratext";
		public string ApplicationVersion => ParatextInfo.ParatextVersion.ToString();
		public string UserName => RegistrationInfo.DefaultUser.Name;

		public string GetApplicationSetting(string settingName)
		{
			try
			{
				// An unknown setting name gives null instead of throwing; a setting whose value is
				// null also gives null.
				return Properties.Settings.Default[settingName]?.ToString();
			}
			catch (SettingsPropertyNotFoundException)
			{
				return null;
			}
		}

		public int GetCurrentRef(string versificationName)
		{
			// The main window's current reference, converted into the versification the add-in
			// names.
			return InVersification(MainForm.Current.Reference, new ScrVers(versificationName));
		}

		public void GotoReference(int bbbcccvvv, string versificationName, string projectName)
		{
			// The reference is built now, in the add-in's versification; the navigation happens
			// later.
			var vref = new VerseRef(bbbcccvvv, new ScrVers(versificationName));
			OnMainWindow(main =>
			{
				// Without a project name, every window in the global scrolling group moves. With
				// one, the reference is shown in that project.
				if (string.IsNullOrEmpty(projectName))
					main.Windows.GotoReference(vref, null, true);
				else
					main.DisplayReference(null, Project(projectName), vref, true);
			});
		}

		public int GetLastChapter(int bookNum, string vrsName)
		{
			return new ScrVers(vrsName).GetLastChapter(bookNum);
		}

		public int GetLastVerse(int bookNum, int chapterNum, string vrsName)
		{
			return new ScrVers(vrsName).GetLastVerse(bookNum, chapterNum);
		}

		public int ChangeVersification(int reference, string vrsSourceName, string vrsDestName)
		{
			return InVersification(new VerseRef(reference, new ScrVers(vrsSourceName)), new ScrVers(vrsDestName));
		}

		private static int InVersification(VerseRef vref, ScrVers versification)
		{
			// The conversion is made on a clone, so the reference passed in keeps its own
			// versification.
			vref = vref.Clone();
			vref.ChangeVersification(versification);
			return vref.BBBCCCVVV;
		}

		/// <summary>Does the job on the main window's thread, when it gets to it (the add-in waits for nothing)</summary>
		private static void OnMainWindow(Action<MainForm> job)
		{
			// The form is captured now, so the job runs against this instance. BeginInvoke returns
			// at once, and an exception in the job is raised on the main window's thread, not to
			// the add-in.
			MainForm main = MainForm.Current;
			main.BeginInvoke(new Action(() => job(main)));
		}
		#endregion
	}
}
