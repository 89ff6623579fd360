using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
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

		/// <summary>Opens the dictionary window (SLTDictionaryForm) on the entry.</summary>
		private static void OpenDictionaryWindow(ScrText dictionary, string entry, string reference, bool newWindow)
		{
			throw new NotSupportedException("The dictionary window (SLTDictionaryForm) is not in the build yet: " +
				dictionary.Name + " " + entry);
		}

		/// <summary>(dictionary name, entry) of each dictionary with an entry for the lemma; null when none has</summary>
		public static IEnumerable<Tuple<string, string>> GetDictionariesWithEntry(string lemma)
		{
			var found = GetAvailableDictionaries().Where(d => HasEntry(d, lemma)).Select(d => Tuple.Create(d.Name, lemma)).ToList();
			return found.Count > 0 ? found : null;
		}

		/// <summary>True when the dictionary's entries (read by SLTDictionary) hold the lemma.</summary>
		private static bool HasEntry(ScrText dictionary, string lemma)
		{
			var dbInfo = new DatabaseInfo();
			return dbInfo.LoadSettings(dictionary.Name) && SLTDictionary.Get(dbInfo).FindMatchingEntryIndexes(lemma).Any();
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
