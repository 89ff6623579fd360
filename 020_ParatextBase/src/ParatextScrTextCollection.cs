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

		/// <param name="migrateProjectIfNeeded">brings a project up to date (null: no migration)</param>
		/// <param name="getBible">finds the bible of an enhanced resource by name (the collection does not ask for them)</param>
		public ParatextScrTextCollection(Func<ScrText, UnsupportedReason> migrateProjectIfNeeded = null,
			Func<string, object> getBible = null)
		{
			this.migrateProjectIfNeeded = migrateProjectIfNeeded;
		}

		protected override void MigrateProjectIfNeeded(ScrText scrText)
		{
			migrateProjectIfNeeded?.Invoke(scrText);
		}
	}
}
