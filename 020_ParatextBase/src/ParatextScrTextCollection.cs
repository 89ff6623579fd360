using System;
using Paratext.Data;

namespace Paratext.Base
{
	/// <summary>
	/// The program's projects collection: projects written by older versions are migrated as they load, by the
	/// program's migration (when given).
	/// </summary>
	public class ParatextScrTextCollection : ScrTextCollection
	{
		private readonly Func<ScrText, UnsupportedReason> migrateProjectIfNeeded;
		private readonly Func<string, object> getBible;

		/// <param name="migrateProjectIfNeeded">brings a project up to date (null: no migration)</param>
		/// <param name="getBible">finds the bible of an enhanced resource by name; the enhanced resources the collection loads
		/// are the objects it gives (the program's own kind of project)</param>
		public ParatextScrTextCollection(Func<ScrText, UnsupportedReason> migrateProjectIfNeeded = null,
			Func<string, object> getBible = null)
		{
			this.migrateProjectIfNeeded = migrateProjectIfNeeded;
			this.getBible = getBible;
		}

		protected override ScrText CreateScrText(string projectFolder)
		{
			ScrText scrText = base.CreateScrText(projectFolder);
			return scrText.IsMarbleResource ? getBible?.Invoke(scrText.Name) as ScrText ?? scrText : scrText;
		}

		protected override void MigrateProjectIfNeeded(ScrText scrText)
		{
			migrateProjectIfNeeded?.Invoke(scrText);
		}
	}
}
