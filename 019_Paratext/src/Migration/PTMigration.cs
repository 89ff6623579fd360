using System;
using System.Collections.Generic;
using NetLoc;
using Paratext.Data;
using PtxUtils;

namespace Paratext.Migration
{
	/// <summary>
	/// Brings projects written by an older program version up to date as they are loaded or restored.
	/// </summary>
	public static class PTMigration
	{
		/// <summary>The steps, in the order they run (the language before the notes, which name it)</summary>
		private static readonly List<Func<PTMigrationStepBase>> steps = new List<Func<PTMigrationStepBase>>
		{
			() => new MigrateMessageDenials(),
			() => new MigrateLanguage(),
			() => new MigrateComments(),
			() => new MigrateInterlinearData(),
		};

		public static UnsupportedReason MigrateProjectIfNeeded(ScrText scrText)
		{
			if (!scrText.NeedsMigration)
				return UnsupportedReason.Supported;
			return MigrateWithErrorHandling(scrText, false) ? UnsupportedReason.Supported : UnsupportedReason.CannotLoad;
		}

		/// <summary>Runs every step on the project; false when one fails (told to the user when showError)</summary>
		public static bool MigrateWithErrorHandling(ScrText scrText, bool showError)
		{
			try
			{
				foreach (var step in steps)
					step().Run(scrText);
				return true;
			}
			catch (Exception e)
			{
				if (showError)
					Alert.Show(string.Format(Localizer.Str("Project {0} could not be migrated: {1}"), scrText.Name, e.Message));
				return false;
			}
		}
	}
}
