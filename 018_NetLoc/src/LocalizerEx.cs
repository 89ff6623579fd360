using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PtxUtils.Files;

namespace NetLoc
{
	/// <summary>
	/// Various extensions to Localizer to provide some custom behaviour
	/// </summary>
	public static class LocalizerEx
	{
		/// <summary>
		/// Gets appropriate icon for window if the <see cref="Localizer"/> object has one
		/// </summary>
		/// <param name="l">The <see cref="Localizer"/></param>
		/// <returns>The icon or <c>null</c></returns>
		public static System.Drawing.Icon GetIcon(this Localizer l)
		{
			// Only ParatextLocalizer carries an icon; any other Localizer yields null here and
			// ignores SetIcon.
			var pl = l as ParatextLocalizer;
			return (pl != null) ? pl.Icon : null;
		}

		/// <summary>
		/// Sets appropriate icon for window if the <see cref="Localizer"/> object has one
		/// </summary>
		/// <param name="l">The <see cref="Localizer"/></param>
		/// <param name="icon">The icon.</param>
		public static void SetIcon(this Localizer l, System.Drawing.Icon icon)
		{
			var pl = l as ParatextLocalizer;
			if (pl != null)
				pl.Icon = icon;
		}

		/// <summary>
		/// Create ToolStripMenuItems for languages when a single language selector accepts all control types.
		/// </summary>
		/// <returns>Array of ToolStripItems.</returns>
		public static ToolStripItem[] CreateLanguagesSwitchMenu(this Localizer l, MethodInvoker before, MethodInvoker after)
		{
			var pl = l as ParatextLocalizer;
			// Without a ParatextLocalizer or a data path there are no language files, so an empty
			// array comes back rather than null.
			if (pl == null || pl.LocDataPath == null)
				return new ToolStripItem[0];
			var items = new List<ToolStripItem>();
			foreach (var lang in l.ReadLanguageFiles())
			{
				var mnuLang = new ToolStripMenuItem(lang.CombinedName);
				mnuLang.Tag = lang.Id;
				// Equals is an ordinal, case-sensitive comparison, so ids that differ only in case
				// are not checked.
				mnuLang.Checked = lang.Id.Equals(l.LanguageId);
				// Copied into a local so each item's handler keeps its own language id.
				string langId = lang.Id;
				// Each click runs before, then switches the language, then runs after; either
				// callback may be null.
				mnuLang.Click += (object sender, EventArgs e) => {
					before?.Invoke();
					l.LanguageId = langId;
					after?.Invoke();
				};
				items.Add(mnuLang);
			}
			return items.ToArray();
		}

		/// <summary>
		/// Read LocLanguage objects from all xml files found in a specified DI-DataPath, recognizing xml language
		/// resource files and newer xlf container format for the same. As an example: "DialogAdapters.xlf" with
		/// its "DialogAdapters.de.xml" (and optionally "DialogAdapters.de.Markup.xml") resource files.
		/// </summary>
		public static IEnumerable<LocLanguage> ReadLanguageFiles(this Localizer l)
		{
			var localizer = l as ParatextLocalizer;
			// Lazy iterator: the directory is read only when enumerated, and again on each new
			// enumeration.
			if (localizer?.LocDataPath == null)
				yield break;

			// Shared by both loops, so a language id seen first in an .xlf file hides a later .xml
			// file with the same id.
			var codes = new HashSet<string>();

			// First, return languages supplied by .xlf multi-language container files
			foreach (var fName in DirectoryExtensions.GetFiles(localizer.LocDataPath, "*.xlf"))
			{
				var lang = XLiffFileUtils.ReadLocLanguageData(fName);
				if (IsValidAndUnique(lang, codes))
					yield return lang;
			}

			// Iterate over all xml's, skipping the key conversion file
			foreach (var fName in DirectoryExtensions.GetFiles(localizer.LocDataPath, "*.xml"))
			{
				// This file sits beside the language files but holds key conversions, not a
				// language, so it is skipped.
				if (Path.GetFileName(fName) == "newToOldLocKeys.xml")
					continue;
				var lang = LocLanguage.Load(fName);
				if (IsValidAndUnique(lang, codes))
					yield return lang;
			}
		}

		/// <summary>
		/// Create ToolStripMenuItems for languages.
		/// </summary>
		/// <param name="checkedLanguageId">The language id to be checked. Other items will be unchecked.</param>
		/// <param name="action">The action to be performed when a new language item is clicked.</param>
		/// <returns>Array of ToolStripItems.</returns>
		public static ToolStripItem[] CreateLanguagesMenu(this Localizer l,
			string checkedLanguageId, ParatextLocalizer.LanguageMenuSelectedDelegate action)
		{
			var pl = l as ParatextLocalizer;
			if (pl == null || pl.LocDataPath == null)
				return new ToolStripItem[0];
			var items = new List<ToolStripItem>();
			foreach (var lang in l.ReadLanguageFiles())
			{
				var mnuLang = new ToolStripMenuItem(lang.CombinedName);
				mnuLang.Checked = lang.Id.Equals(checkedLanguageId);

				string langId = lang.Id; // Prepare closure
				mnuLang.Click += (object sender, EventArgs e) => { action(langId); };
				items.Add(mnuLang);
			}
			return items.ToArray();
		}

		/// <summary>
		/// Order matters: codes.Add runs last, so an id is recorded only when the language also has
		/// a CombinedName.
		/// </summary>
		static bool IsValidAndUnique(LocLanguage lang, HashSet<string> codes)
		{
			return
				!string.IsNullOrEmpty(lang?.Id) &&
				!string.IsNullOrEmpty(lang.CombinedName) &&
				codes.Add(lang.Id);
		}
	}
}
