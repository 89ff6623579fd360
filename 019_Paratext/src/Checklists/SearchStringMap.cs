using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Data;
using PtxUtils;

// NOTE: The use of the \ufff1 and \ufff2 characters as delimiters is due to them rarely or never being used in
// the text of a checklist search phrase. \ufff2 is also not a normal letter. Therefore it is unlikely that the
// user's choice of search phrase would unintentionally contain those characters.
//
// U+FFF1: Used between items.
// U+FFF2: Used between a project's name and search phrase.

namespace Paratext.Checklists
{
	/// <summary>
	/// This class maps projects to their search phrases. It takes the search phrase in a format to
	/// be serialized between restarts of PTX, and then can handle extracting the
	/// search string per project.
	/// </summary>
	public class SearchStringMap
	{
		/// Character for separating each project search setting.
		private const char cSettingSeperator = '\ufff1';
		/// Character for separating the project name from the search string.
		private const char cSearchStringSeperator = '\ufff2';
		// Used for the internal map.
		private const string cSearchStringSeperatorStr = "\ufff2";
		
		/// <summary>
		/// Keyed by ScrText.Name. A missing key and an empty value are different:
		/// GetSearchStringFor returns null for the first and "" for the second.
		/// </summary>
		private Dictionary<string, string> searchStringMap = new Dictionary<string, string>();

		/// <summary>
		/// Construct the map appropriately.
		/// </summary>
		/// <param name="searchStringSettings">Should come from SettingsString</param>
		/// <param name="scrTexts">Optionally, to ensure at least a place holder for each ScrText
		/// in the map.</param>
		public SearchStringMap(string searchStringSettings, List<ScrText> scrTexts = null)
		{
			if (searchStringSettings != null)
			{
				// Example: "A<U+FFF2>love<U+FFF1>B<U+FFF2>grace" gives A→"love" and B→"grace".
				// Items without U+FFF2 or with an empty name are skipped, and a repeated name
				// keeps its last value.
				var settings = searchStringSettings.Split(new char[] { cSettingSeperator });
				foreach (var setting in settings)
				{
					if (setting.Contains(cSearchStringSeperatorStr))
					{
						var projectAndSearchString = setting.Split(new char[] { cSearchStringSeperator });
						if (projectAndSearchString[0].Length > 0)
							searchStringMap[projectAndSearchString[0]] = projectAndSearchString[1];
					}
				}
			}

			if (scrTexts != null)
			{
				var scrTextsWithoutData = scrTexts.Where(scr => GetSearchStringFor(scr) == null);
				foreach (var scr in scrTextsWithoutData)
					SetSearchStringFor(scr, "");
			}
		}

		public string SettingsString
		{
			get
			{
				StringBuilder builder = new StringBuilder();

				foreach (var key in searchStringMap.Keys)
				{
					builder.Append(key).Append(cSearchStringSeperator).Append(searchStringMap[key]).
						Append(cSettingSeperator);
				}

				// Removes the separator left after the last item. An empty map gives "".
				return builder.ToString().TrimEnd(new char[] { cSettingSeperator });
			}
		}

		public bool AllSearchStringsDefined
		{
			// Whitespace-only text counts as undefined. An empty map counts as all defined.
			get { return searchStringMap.Keys.All(k => !String.IsNullOrEmpty(searchStringMap[k].Trim())); }
		}

		public void SetSearchStringFor(ScrText scrText, string searchString)
		{
			searchStringMap[scrText.Name] = searchString;
		}

		/// <summary>
		/// Allows access to search strings from the map, but distinguishes between the no key present case, and the empty
		/// search string case.
		/// </summary>
		public string GetSearchStringFor(ScrText scrText)
		{
			string result;

			return searchStringMap.TryGetValue(scrText.Name, out result) ? result : null;
		}

		public void TrimSearchStrings()
		{
			Dictionary<string, string> trimmedSearchStrings = new Dictionary<string, string>();

			foreach (var pair in searchStringMap)
			{
				// Trim whitespace from all lines, and remove empty lines.
				// NOTE: This can change the search string substantially if a search string contains a blank line in it.
				var lines = pair.Value.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				string str = "";
				foreach (var line in lines)
				{
					var trimLine = line.Trim();
					if (trimLine.Length > 0)
						str += trimLine + "\r\n";
				}
				trimmedSearchStrings.Add(pair.Key, str.Trim());
			}

			// A new dictionary is built rather than changing values while the old one is being
			// enumerated.
			searchStringMap = trimmedSearchStrings;
		}
	}
}
