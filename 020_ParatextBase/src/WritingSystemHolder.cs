using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Base
{
	/// <summary>
	/// Stores information about a writing system. If the system is tied to a project, will store info about that project
	/// </summary>
	public sealed class WritingSystemHolder
	{
		private readonly LanguageId languageId;
		private readonly string languageName;
		private readonly ScrText scrText;

		/// <summary>
		/// Constructor for writing system holder.
		/// </summary>
		/// <param name="id">The language ID.</param>
		/// <param name="languageName">Name to use for user-defined languages.</param>
		/// <param name="scrText">The ScrText object that this holder is associated with (can be null)</param>
		public WritingSystemHolder(LanguageId id, string languageName, ScrText scrText)
		{
			languageId = id;
			// A null name falls back to the ISO 639 name, so ToString and duplicate checks always
			// have a name to work with.
			this.languageName = languageName ?? languageId.Iso639Name;
			this.scrText = scrText;
		}

		/// <summary>The language ID</summary>
		public LanguageId LanguageId
		{
			get { return languageId; }
		}

		/// <summary>Actual language name (perhaps drawn from the LDML file)</summary>
		public string LanguageName
		{
			get { return languageName; }
		}

		/// <summary>Actual Description</summary>
		public string LanguageIdStr
		{
			get { return languageId.Id; }
		}

		/// <summary>ScrText associated with this writing system, can be null</summary>
		public ScrText ScrText
		{
			get { return scrText; }
		}

		/// <summary>Returns a user friendly string representation of this object.</summary>
		/// <returns>User friendly string representation of this object.</returns>
		public override string ToString()
		{
			return LanguageIdHelper.GetDisplayLanguageName(languageName, languageId);
		}

		/// <summary>
		/// Loads all the writing systems from our known ScrText array into the given ComboBox and allows selecting a language
		///  and naming an optional language to import in addition
		/// </summary>
		/// <param name="cmbLanguage">ComboBox to load</param>
		/// <param name="id">id of an additional language to import as well</param>
		/// <param name="langName">name of an additonal language to import as well</param>
		public static void LoadLanguagesCombo(ComboBox cmbLanguage, LanguageId id = null, string langName = null)
		{
			cmbLanguage.Items.Clear();
			// Items are cleared first, so calling this again rebuilds the list instead of
			// appending to it.
			foreach (ScrText scrText in ScrTextCollection.ScrTextsWithUniqueLanguages(true))
			{
				AddIfUnique(cmbLanguage, new WritingSystemHolder(scrText.Settings.LanguageID, scrText.Settings.LanguageName, scrText));
			}
			// The extra language goes in last and is skipped when a project already shows the same
			// display name.
			if (id != null)
				AddIfUnique(cmbLanguage, new WritingSystemHolder(id, langName, null));
		}

		/// <summary>
		/// Uniqueness is judged by display string, not by LanguageId, so two holders that render
		/// alike count as duplicates; holders with no LanguageId are never added.
		/// </summary>
		private static void AddIfUnique(ComboBox cmbLanguage, WritingSystemHolder holder)
		{
			if (holder.LanguageId == null)
				return;
			foreach (object item in cmbLanguage.Items)
			{
				if (item.ToString() == holder.ToString())
					return;
			}
			cmbLanguage.Items.Add(holder);
		}
	}
}
