/*
 * Exposes the source language dictionaries through IModSLT by forwarding each call to modSLT; only
 * the name lookup adds logic of its own.
 */
using System;
using System.Collections.Generic;
using Paratext.SubsystemInterfaces;

namespace Paratext.SourceLanguageTools
{
	/// <summary>The source language dictionaries (modSLT) for the parts below the main program</summary>
	public class ModSLTImpl : IModSLT
	{
		public string GetLocalizedDictionaryName(string dictionaryName)
		{
			var dbInfo = new DatabaseInfo();
			// When settings load, the localized names and full name from those settings are used;
			// otherwise the found dictionary's FullName is used, and a name with neither is
			// returned unchanged.
			return dbInfo.LoadSettings(dictionaryName) ? modSLT.GetLocalizedDictionaryName(dbInfo.FullNameLocalizations, dbInfo.FullName) :
				modSLT.FindDictionary(dictionaryName)?.FullName ?? dictionaryName;
		}

		public void GoDictionary(string databaseName, string entry, string reference, bool newWindow = true) =>
			modSLT.GoDictionary(databaseName, entry, reference, newWindow);

		public IEnumerable<Tuple<string, string>> GetDictionariesWithEntry(string lemma) =>
			modSLT.GetDictionariesWithEntry(lemma);
	}
}
