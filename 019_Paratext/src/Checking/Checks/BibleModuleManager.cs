using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Checking.Checks
{
	/// <summary>
	/// Compares the books of a project with the Bible modules they follow (BibleModuleAssociations):
	/// every verse of the module must be in the book, and the book may have no verse the module lacks.
	/// </summary>
	public class BibleModuleManager
	{
		private static readonly Regex chapterOrVerse = new Regex(@"\\(c|v)\s+(\S+)");
		private readonly ScrText scrText;

		private BibleModuleManager(ScrText scrText)
		{
			this.scrText = scrText;
		}

		public static BibleModuleManager Get(ScrText scrText) => new BibleModuleManager(scrText);

		/// <summary>Reports each verse that differs between the book and its module (none when the book has no module)</summary>
		public void GetErrors(int bookNum, Action<ScriptureSelection, string> reportError)
		{
			string module = scrText.Settings.BibleModuleAssociations.GetAssociatedModule(bookNum);
			if (module == null)
				return;
			string modulePath = Path.Combine(scrText.Directory, module);
			if (!File.Exists(modulePath))
			{
				reportError(new ScriptureSelection(new VerseRef(bookNum, 1, 0, scrText.Settings.Versification)),
					string.Format(Localizer.Str("BibleModuleManager_1", "Bible module not found: {0}"), module));
				return;
			}
			List<VerseRef> moduleVerses = Verses(bookNum, File.ReadAllText(modulePath));
			List<VerseRef> bookVerses = Verses(bookNum, scrText.GetText(bookNum));
			foreach (VerseRef vref in moduleVerses.Except(bookVerses))
				reportError(new ScriptureSelection(vref), Localizer.Str("BibleModuleManager_2", "Verse of the module missing"));
			foreach (VerseRef vref in bookVerses.Except(moduleVerses))
				reportError(new ScriptureSelection(vref), Localizer.Str("BibleModuleManager_3", "Verse not in the module"));
		}

		private List<VerseRef> Verses(int bookNum, string usfm)
		{
			var verses = new List<VerseRef>();
			string chapter = "1";
			foreach (Match match in chapterOrVerse.Matches(usfm))
			{
				if (match.Groups[1].Value == "c")
					chapter = match.Groups[2].Value;
				else
					verses.Add(new VerseRef(Canon.BookNumberToId(bookNum), chapter, match.Groups[2].Value, scrText.Settings.Versification));
			}
			return verses;
		}
	}
}
