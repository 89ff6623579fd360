using System;
using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>
	/// Which verse of a ranged caller a cross reference origin (\xo, \fr) gives.
	/// </summary>
	public enum OriginRangeOption
	{
		/// <summary>The origin gives the caller's verse as written</summary>
		None,
		/// <summary>The origin gives the first verse of a ranged caller</summary>
		FirstVerseRefInRange,
		/// <summary>The origin gives the last verse of a ranged caller</summary>
		LastVerseRefInRange,
		/// <summary>The origin gives the caller's whole range</summary>
		ExactVerseInRange,
		/// <summary>The origin gives any verse within the caller's range</summary>
		SpecifiedVerseInCallerRange,
		/// <summary>A note in a verse bridge names the whole bridge (e.g. 3-5)</summary>
		EntireVerseBridge,
		/// <summary>A note in a verse bridge names the verse of the translation it is spread to</summary>
		SpreadTranslationVerse
	}

	/// <summary>
	/// The books of a project that follow a Bible module (book code = module file, in the setting
	/// BibleModuleAssociations, one pair a line).
	/// </summary>
	public sealed class BibleModuleAssociations
	{
		private readonly Dictionary<int, string> modules = new Dictionary<int, string>();

		public BibleModuleAssociations(string setting)
		{
			foreach (string[] pair in setting.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(line => line.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2))
				modules[Canon.BookIdToNumber(pair[0].Trim())] = pair[1].Trim();
		}

		/// <summary>The module file the book follows (null: none)</summary>
		public string GetAssociatedModule(int bookNum) => modules.TryGetValue(bookNum, out string module) ? module : null;
	}

	public partial class ProjectSettings
	{
		/// <summary>Which verse of a ranged caller a cross reference origin gives</summary>
		public OriginRangeOption OriginRangeSetting
		{
			get { return Enum.TryParse(GetSetting("OriginRangeSetting"), out OriginRangeOption value) ? value : OriginRangeOption.None; }
			set { SetSetting("OriginRangeSetting", value.ToString()); }
		}

		/// <summary>The books of the project that follow a Bible module</summary>
		public BibleModuleAssociations BibleModuleAssociations => new BibleModuleAssociations(GetSetting("BibleModuleAssociations"));
	}
}
