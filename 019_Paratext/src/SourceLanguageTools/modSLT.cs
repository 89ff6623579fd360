using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Base.LogosResources;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// The source language dictionaries: installed projects of kind XmlDictionary (resources or projects).
	/// </summary>
	public static class modSLT
	{
		/// <summary>The dictionaries of the open dictionary windows, one slot each (a free slot has an empty Name)</summary>
		public static readonly DatabaseInfo[] VDictionary = Enumerable.Range(0, 20).Select(i => new DatabaseInfo()).ToArray();

		/// <summary>Screen position of the last click in a source language window (where its note windows open)</summary>
		public static Point gAbsoluteClickPosition;

		/// <summary>The link to the Logos program</summary>
		public static ILogosAccess gLogos => LogosAccess.SingleInstance;

		/// <summary>Major version of the running Logos program (0 or -1 when none is known)</summary>
		public static int gLogosVersion => gLogos?.GetLogosVersion() ?? 0;

		/// <summary>Index of the last installed dictionary in the gAvailableDatabase* lists (-1 when none is installed)</summary>
		public static int gAvailableDatabaseCount => GetAvailableDictionaries().Count() - 1;

		/// <summary>Names of the installed dictionaries</summary>
		public static string[] gAvailableDatabaseName => GetAvailableDictionaries().Select(d => d.Name).ToArray();

		/// <summary>Full names of the installed dictionaries, as their settings give them</summary>
		public static string[] gAvailableDatabaseFullName =>
			GetAvailableDictionaries().Select(d => LoadedSettings(d)?.FullName ?? d.FullName).ToArray();

		/// <summary>Full names of the installed dictionaries per interface language</summary>
		public static Dictionary<string, string>[] gAvailableDatabaseFullNameLocalizations =>
			GetAvailableDictionaries().Select(d => LoadedSettings(d)?.FullNameLocalizations).ToArray();

		/// <summary>Headwords of each installed dictionary that a dictionary window has loaded (null for the others)</summary>
		public static List<string>[] gAvailableDatabaseProjectIndex => GetAvailableDictionaries().Select(d =>
		{
			DatabaseInfo loaded = VDictionary.FirstOrDefault(v => v.Name == d.Name && v.EntryCount > 0);
			return loaded == null ? null : SLTDictionary.Get(loaded).Entries.ToList();
		}).ToArray();

		private static DatabaseInfo LoadedSettings(ScrText dictionary)
		{
			var dbInfo = new DatabaseInfo();
			return dbInfo.LoadSettings(dictionary.Name) ? dbInfo : null;
		}

		public static IEnumerable<ScrText> GetAvailableDictionaries() =>
			ScrTextCollection.ScrTexts(IncludeProjects.Everything).Where(s => s.IsDictionary).ToList();

		/// <summary>The installed dictionary of this name (null when none is)</summary>
		public static ScrText FindDictionary(string name) =>
			GetAvailableDictionaries().FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));

		/// <summary>Deletes an installed dictionary.</summary>
		public static void DeleteDictionary(ScrText dictionary) => ScrTextCollection.DeleteProject(dictionary);

		/// <summary>Shows the entry of the dictionary; a dictionary that is not installed shows nothing.</summary>
		public static void GoDictionary(string databaseName, string entry, string reference, bool newWindow = true)
		{
			ScrText dictionary = FindDictionary(databaseName);
			if (dictionary != null)
				OpenDictionaryWindow(dictionary, entry, reference, newWindow);
		}

		/// <summary>Opens the dictionary window (SLTDictionaryForm) on the entry: a new one, or else the dictionary window
		/// already open (a new one when none is).</summary>
		private static void OpenDictionaryWindow(ScrText dictionary, string entry, string reference, bool newWindow)
		{
			SLTDictionaryForm window = newWindow ? null : ListParatextWindows().OfType<SLTDictionaryForm>().FirstOrDefault();
			if (window == null)
			{
				int index = SLTDictionaryForm.GetEmptyDictionaryIndex();
				if (index < 0)
				{
					Alert.Show(NetLoc.Localizer.Str("Close a dictionary window first: no more can be open."), NetLoc.Localizer.Str("Dictionary"));
					return;
				}
				window = new SLTDictionaryForm { DictionaryIndex = index };
				MainForm.Current.Windows.AddWindow(window);
				MainForm.Current.Windows.ShowWindow(window);
			}
			else
				window.MakeActive();
			window.ShowDictionary(dictionary.Name, entry ?? "", reference ?? "");
		}

		/// <summary>The windows open in the main window</summary>
		public static List<ParatextWindow> ListParatextWindows() =>
			MainForm.Current?.Windows.ParatextWindows.ToList() ?? new List<ParatextWindow>();

		/// <summary>The source language text windows open in the main window</summary>
		public static List<SLTInterlinear> ListInterlinearWindows() => ListParatextWindows().OfType<SLTInterlinear>().ToList();

		/// <summary>The texts a source language text window must show for a dictionary's references into the text: "HEB/GRK"
		/// for the whole Bible, the parts of a combined text ("LXX+NT": "LXX/GRK"), else the text itself</summary>
		public static string GetCanonFromScriptureText(string scriptureText)
		{
			switch (scriptureText ?? "")
			{
				case "":
					return "";
				case "BIBLE":
				case "BIBLE+DC":
					return "HEB/GRK";
				case "ARM":
					return "HEB";
				default:
					return string.Join("/", TextSource.StringToEnums(scriptureText).Select(t => t.InternalValue));
			}
		}

		/// <summary>True when the canon of a source language text window ("HEB/GRK") holds every text of texts ("HEB")</summary>
		public static bool IsPartOfCanon(string canon, string texts)
		{
			string[] canonTexts = (canon ?? "").Split('/');
			return !string.IsNullOrEmpty(texts) && texts.Split('/').All(canonTexts.Contains);
		}

		/// <summary>Sends the verses of the dictionary's coded references (space-separated) in the source to the verse list</summary>
		public static void DoReferences(Enum<TextSource> text, string references, ListWindowLoadType loadType, SLTInterlinear window)
		{
			var codes = new List<string>();
			foreach (string code in references.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int b = 0, c = 0, v = 0, subV = 0, w = 0, m = 0;
				try
				{
					modReferences.InterpreteCode(text.InternalValue, code, ref b, ref c, ref v, ref subV, ref w, ref m);
				}
				catch (ArgumentException)
				{
					continue;
				}
				codes.Add(b.ToString("000") + c.ToString("000") + v.ToString("000") + subV.ToString("00") + w.ToString("00") + m.ToString("00"));
			}
			MainForm.Current.SendVerseList(NetLoc.Localizer.Str("Dictionary references"), loadType, GetScriptureSelections(text, codes, null), window);
		}

		/// <summary>
		/// Text of a field whose words in another script than its own (languageCode: 1037 Hebrew, 1032 Greek, else
		/// other) stand in it without codes: each run of Hebrew or Greek words gets the |h or |g codes that show it in
		/// its font.
		/// </summary>
		public static string CheckEmbeddedUnicode(string text, int languageCode)
		{
			return Regex.Replace(text, @"[\u0590-\u05FF\uFB1D-\uFB4F]+(\s+[\u0590-\u05FF\uFB1D-\uFB4F]+)*|[\u0370-\u03FF\u1F00-\u1FFF]+(\s+[\u0370-\u03FF\u1F00-\u1FFF]+)*",
				run =>
				{
					int runLanguage = GetLanguageCode(run.Value[0]);
					if (runLanguage == languageCode || IsInCodes(text, run.Index))
						return run.Value;
					string code = runLanguage == 1037 ? "|h" : "|g";
					return code + run.Value + code + "*";
				});
		}

		/// <summary>True when the position is already inside |h...|h* or |g...|g* codes</summary>
		private static bool IsInCodes(string text, int position)
		{
			Match last = Regex.Matches(text.Substring(0, position), @"\|[hg]\*?").Cast<Match>().LastOrDefault();
			return last != null && !last.Value.EndsWith("*");
		}

		/// <summary>(dictionary name, entry) of each dictionary with an entry for the lemma; null when none has</summary>
		public static IEnumerable<Tuple<string, string>> GetDictionariesWithEntry(string lemma)
		{
			var found = GetAvailableDictionaries().Select(d => Tuple.Create(d.Name, FindEntry(d, lemma))).Where(t => t.Item2 != null).ToList();
			return found.Count > 0 ? found : null;
		}

		/// <summary>The dictionary's headword (read by SLTDictionary) that is the lemma, also when the lemma comes decomposed
		/// and in lower case (as Biblical Terms gives it); null when none is.</summary>
		private static string FindEntry(ScrText dictionary, string lemma)
		{
			var dbInfo = new DatabaseInfo();
			if (!dbInfo.LoadSettings(dictionary.Name))
				return null;
			SLTDictionary entries = SLTDictionary.Get(dbInfo);
			string key = lemma.Normalize(NormalizationForm.FormD).ToLowerInvariant();
			return entries.FindMatchingEntryIndexes(lemma).Any() ? lemma :
				entries.Entries.FirstOrDefault(e => e.Normalize(NormalizationForm.FormD).ToLowerInvariant() == key);
		}

		/// <summary>The dictionary's full name in the interface language, else fullName</summary>
		public static string GetLocalizedDictionaryName(Dictionary<string, string> localizations, string fullName) =>
			localizations != null && localizations.TryGetValue(NetLoc.Localizer.Default?.LanguageId ?? "en", out string name) ? name : fullName;

		/// <summary>How the verse list takes the references, from the choice the output dialog leaves in its Tag
		/// (a ListWindowLoadType name); Initial (replace the list) for any other text</summary>
		public static ListWindowLoadType GetLoadType(string choice) =>
			Enum.TryParse(choice, out ListWindowLoadType loadType) ? loadType : ListWindowLoadType.Initial;

		/// <summary>One selection per verse of the reference codes (BBB + the source's code, as the lemma and tag
		/// files hold them), in verse order; with scrText given, in that text's versification so the verses join
		/// those of the list from it</summary>
		public static List<ScriptureSelection> GetScriptureSelections(Enum<TextSource> text, List<string> references, ScrText scrText)
		{
			IEnumerable<VerseRef> verses = SearchModule.ReferenceCodes2ListOfVerseRef(text, references);
			if (scrText != null)
				verses = verses.Select(v => { v.ChangeVersification(scrText.Settings.Versification); return v; });
			return verses.Distinct().OrderBy(v => v).Select(v => new ScriptureSelection(v)).ToList();
		}

		/// <summary>Sends the verses of the lemma and/or form in the source to the verse list: added to the
		/// list with addToExisting, else in its place.</summary>
		public static void GoSearchWindow(ParatextMainWindow mainWindow, ParatextWindow window, SLT slt, Enum<TextSource> text,
			string lemma, string form, bool addToExisting)
		{
			var forms = new List<string>();
			List<string> references = string.IsNullOrEmpty(lemma) ? slt.SearchModule.GetReferencesFromForms(text, form) :
				slt.SearchModule.GetReferencesFromLemmas(text, lemma, form, "", ref forms);
			List<ScriptureSelection> selections = GetScriptureSelections(text, references, addToExisting ? slt.GetTextForSource(text) : null);
			mainWindow.SendVerseList(string.IsNullOrEmpty(lemma) ? form : (lemma + " " + form).Trim(),
				addToExisting ? ListWindowLoadType.Add : ListWindowLoadType.Initial, selections, window);
		}

		/// <summary>Splits a standard-format line into its marker ("" when it has none) and text; false for an empty line.</summary>
		public static bool ReadSFMLine(string line, out string marker, out string text)
		{
			text = SearchModule.ParseSFMLine(line ?? "", out marker);
			return !string.IsNullOrEmpty(marker) || !string.IsNullOrEmpty(text);
		}

		/// <summary>Windows language id of the script of the character: 1037 Hebrew, 1032 Greek, 1114 Syriac, else 1033 (English)</summary>
		public static int GetLanguageCode(char c)
		{
			if (c >= '\u0590' && c <= '\u05FF' || c >= '\uFB1D' && c <= '\uFB4F')
				return 1037;
			if (c >= '\u0370' && c <= '\u03FF' || c >= '\u1F00' && c <= '\u1FFF')
				return 1032;
			return c >= '\u0700' && c <= '\u074F' ? 1114 : 1033;
		}

		/// <summary>The color as a CSS color ("#RRGGBB")</summary>
		public static string Color2RGB(Color color) => string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
	}
}
