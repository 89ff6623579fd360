/*
 * Builds pieces of the DBL metadata JSON model from a project's settings, language, progress and
 * book names, each method returning its own JObject for callers to merge. Book name refs and book
 * codes convert both ways through the lowercase "book-" prefix.
 */
using Newtonsoft.Json.Linq;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.DBLServices;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectProgress;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;
using System.Collections.Generic;
using System.Linq;

namespace Paratext.Base.Archiving
{
	public static class ScrTextToDBLMetadataJsonModelServices
	{
		private const string bookNamePrefix = "book-";

		/// <summary>
		/// Parse out the language data from a loaded ScrText
		/// </summary>
		public static JObject ExportLanguageSettings(ScrText scrText)
		{
			return JObject.FromObject(new
			{
				language_scriptDirection = scrText.RightToLeft ? "RTL" : "LTR",
				language_ldml = scrText.Settings.LanguageID.Id
			});
		}

		/// <summary>
		/// Produce template substitutions for the values found in the given ScrText
		/// </summary>
		public static JObject ExportPtregMetadataSubstitutions(ScrText scrText)
		{
			JObject result = JsonServices.CreateWithMergeReplacements(
				DBLMetadataJsonModelServices.CreateIdentificationName(scrText.Settings.FullName),
				DBLMetadataJsonModelServices.CreateIdentificationAbbreviation(scrText.Settings.Name),
				DBLMetadataJsonModelServices.CreateLanguageIso(scrText.Settings.LanguageID.Iso6393Code),
				DBLMetadataJsonModelServices.CreateLanguageName(scrText.Settings.LanguageName));
			string script = scrText.Settings.LanguageID.Script ?? "";
			if (script.Length > 0)
			{
				result.Add("language_scriptCode", script);
				result.Add("language_script", scrText.Settings.LanguageID.GetIso15924ScriptName(true));
			}

			if (scrText.Settings.Copyright.Length > 0)
			{
				string copyrightType = scrText.Settings.CopyrightPlainText != scrText.Settings.Copyright ? "xhtml" : "plain";
				result.Add("copyright_fullStatement", new JObject(new JProperty(copyrightType, scrText.Settings.Copyright)));
			}

			return result;
		}

		public static JObject ExportProgress(ProjectProgressInfo progress)
		{
			JArray result = new JArray();
			if(progress.PlannedBooks.Count > 0)
			{
				// Only planned books with at least one completed stage are listed. Book 1 with two
				// stages done yields code "GEN", stage 2. With no planned books, an empty array is
				// still passed on.
				foreach (int bookNum in progress.PlannedBooks.SelectedBookNumbers)
				{
					int stage = progress.NumberOfStagesCompleted(bookNum);
					if (stage > 0)
						result.Add(JObject.FromObject(new
						{
							code = Canon.BookNumberToId(bookNum),
							stage = stage
						}));
				}
			}

			return DBLMetadataJsonModelServices.CreateProgress(result);
		}

		public static JObject ExportArchivedDate(ProjectSettings settings)
		{
			JObject result = new JObject();
			// A 10-character, date-only value gets a midnight time appended and is written back
			// into settings. A second call then sees 19 characters and leaves it alone. An empty
			// value adds no key.
			if (settings.DateArchived.Length == 10)
				settings.DateArchived += "T00:00:00";    //pad the date so the dblmx validator doesn't reject it
			if(settings.DateArchived != "")
				result.Add("archiveStatus_dateArchived", settings.DateArchived);
			return result;
		}

		public static JObject ExportTypeSettings(ProjectSettings settings, bool isResourceOnly)
		{
			JObject result = new JObject();
			result.Add("type_projectType", settings.TranslationInfo.Type.ToString());
			return result;
		}

		/// <summary>
		/// Get the ref value for a book element in names
		/// </summary>
		public static string GetBookNameRef(string bookCode)
		{
			return bookNamePrefix + bookCode.ToLowerInvariant();
		}

		/// <summary>
		/// Get the book code from the ref value of a book element in names
		/// </summary>
		internal static string ConvertBookNameRefToBookCode(string bookRef)
		{
			// The prefix match ignores case, and anything without the prefix yields null. For
			// example, "book-gen" becomes "GEN", which reverses GetBookNameRef.
			if (!bookRef.StartsWith(bookNamePrefix, System.StringComparison.InvariantCultureIgnoreCase))
				return null;
			return bookRef.Substring(bookNamePrefix.Length).ToUpperInvariant();
		}

		public static IDictionary<string, BookNameInfo> GetIncludedCanonicalBookNames(BookSet booksToInclude, BookNames bookNames)
		{
			Dictionary<string, BookNameInfo> result = new Dictionary<string, BookNameInfo>();
			foreach (BookNameInfo bni in bookNames.GetBookNames().Where(bn => Canon.IsCanonical(bn.BookNum)
				&& booksToInclude.IsSelected(bn.BookNum) && bn.AnyNameSet))
			{
				// The result is keyed by book code, so a later entry with the same code replaces
				// an earlier one. Non-canonical books, unselected books and books with no name set
				// are left out.
				result[bni.BookCode] = bni;
			}
			return result;
		}

		
	}
}
