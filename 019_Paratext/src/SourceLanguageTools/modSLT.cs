using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Paratext.Data;

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// The source language dictionaries: installed projects of kind XmlDictionary (resources or projects).
	/// </summary>
	public static class modSLT
	{
		/// <summary>The dictionaries of the open dictionary windows, one slot each (a free slot has an empty Name)</summary>
		public static readonly DatabaseInfo[] VDictionary = Enumerable.Range(0, 20).Select(i => new DatabaseInfo()).ToArray();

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
