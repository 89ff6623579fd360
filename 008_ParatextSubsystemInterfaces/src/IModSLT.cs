using System;
using System.Collections.Generic;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>The source language dictionaries, as the parts below the main program reach them</summary>
	public interface IModSLT
	{
		/// <summary>The dictionary's name in the interface language</summary>
		string GetLocalizedDictionaryName(string dictionaryName);

		/// <summary>Shows the entry of the dictionary (in a new window or one already open)</summary>
		void GoDictionary(string databaseName, string entry, string reference, bool newWindow = true);

		/// <summary>(dictionary name, entry) of each dictionary with an entry for the lemma; null when none has</summary>
		IEnumerable<Tuple<string, string>> GetDictionariesWithEntry(string lemma);
	}
}
