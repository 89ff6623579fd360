using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PtxUtils.AutoReplace;
using UnicodeHelper;

namespace Paratext.Data.AutoReplace
{
	/// <summary>
	/// Typing white space and invisible characters: each character (<see cref="AutoReplaceEntry"/>) may have a
	/// sequence which, when typed, is replaced by it. The user's sequences are kept in AutoReplace.xml in the
	/// settings folder: <c>&lt;AutoReplace&gt;&lt;Entry Code="nbsp" ReplaceVal="~"/&gt;...&lt;/AutoReplace&gt;</c>.
	/// </summary>
	public class AutoReplaceAdapter
	{
		public const string FileName = "AutoReplace.xml";

		private static AutoReplaceAdapter adapter;

		private AutoReplaceAdapter()
		{
			Entries = AutoReplaceEntry.DefaultEntries.ToDictionary(e => e.Key, e => e.Value);
			string path = SettingsPath;
			if (path == null || !File.Exists(path))
				return;
			foreach (XElement element in XDocument.Load(path).Root?.Elements("Entry") ?? Enumerable.Empty<XElement>())
			{
				if (Entries.TryGetValue((string)element.Attribute("Code") ?? "", out AutoReplaceEntry entry) && entry.CanHaveShortcut)
					entry.ReplaceVal = (string)element.Attribute("ReplaceVal") ?? "";
			}
		}

		/// <summary>The user's autoreplace (read from the settings folder on first use)</summary>
		public static AutoReplaceAdapter Adapter => adapter ?? (adapter = new AutoReplaceAdapter());

		/// <summary>The characters, by code</summary>
		public Dictionary<string, AutoReplaceEntry> Entries { get; }

		/// <summary>True when the character is one of the autoreplace characters (given as entry)</summary>
		public static bool IsAutoReplaceChar(UCodepoint codepoint, out AutoReplaceEntry entry)
		{
			entry = Adapter.Entries.Values.FirstOrDefault(e => e.UnicodeValue == codepoint.Value);
			return entry != null;
		}

		/// <summary>Keeps the typed sequence of the entry's character (in the settings folder)</summary>
		public void SaveAutoReplaceEntry(AutoReplaceEntry entry)
		{
			Entries[entry.Code] = entry;
			string path = SettingsPath;
			if (path == null)
				return;
			new XDocument(new XElement("AutoReplace", Entries.Values.Where(e => e.CanHaveShortcut)
				.Select(e => new XElement("Entry", new XAttribute("Code", e.Code), new XAttribute("ReplaceVal", e.ReplaceVal ?? ""))))).Save(path);
		}

		/// <summary>
		/// Replaces a sequence typed just before the caret by its character. Returns false (and the text unchanged) when
		/// no sequence was typed.
		/// </summary>
		public bool AutoReplace(string text, int selectionStart, out string newText, out int newSelectionStart)
		{
			newText = text;
			newSelectionStart = selectionStart;
			if (string.IsNullOrEmpty(text) || selectionStart <= 0 || selectionStart > text.Length)
				return false;
			string typed = text.Substring(0, selectionStart);
			AutoReplaceEntry entry = Entries.Values.Where(e => !string.IsNullOrEmpty(e.ReplaceVal))
				.OrderByDescending(e => e.ReplaceVal.Length)
				.FirstOrDefault(e => typed.EndsWith(e.ReplaceVal, System.StringComparison.Ordinal));
			if (entry == null)
				return false;
			int start = selectionStart - entry.ReplaceVal.Length;
			string character = entry.UnicodeChar.ToString();
			newText = text.Substring(0, start) + character + text.Substring(selectionStart);
			newSelectionStart = start + character.Length;
			return true;
		}

		private static string SettingsPath => ScrTextCollection.SettingsDirectory == null ? null :
			Path.Combine(ScrTextCollection.SettingsDirectory, FileName);
	}
}
