using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using Paratext.InternalShared;

namespace Paratext.Data.Linguistics;

#pragma warning disable 8618


/// <summary>
/// Provides a simple interface for getting a lexicon based on defaults when no specific lexicon is
/// known about.
/// </summary>
public static class LexiconManager
{
	// Dictionary that stores validation results for the current associated lexical project database.
	// Note that the key is the app type (a string) plus the project id with : as the separator.
	private static Dictionary<string, LexicalProjectValidationResult> cachedResults = new Dictionary<string, LexicalProjectValidationResult>();

	/// <summary>
	/// Determines the lexicon implementation to used based on the currently
	/// selected lexicon database and other settings. If the selected lexicon is
	/// unavailable the internal lexicon is returned; other validation failures throw.
	/// </summary>
	public static Paratext.LexicalContracts.Lexicon Get(ScrText scrText)
	{
		AssociatedLexicalProject alp = scrText.Settings.AssociatedLexicalProject;
		LexicalProjectValidationResult result = IsValidDB(alp, scrText.Settings.LanguageID.Id,
			out var plugin);
		switch (result)
		{
			case LexicalProjectValidationResult.Valid:
				// Valid is only returned after TryGetLexiconPlugin succeeded, so plugin is set
				// here.
				return plugin!.GetLexicon(scrText.Name, alp.ProjectId, scrText.Settings.LanguageID.Id);
			case LexicalProjectValidationResult.LexiconUnavailable:
				return XmlLexicon.Get(scrText);
			default:
				throw new LexicalProjectValidationException(result);
		}
	}


	/// <summary>The project's own lexicon (its lexicon file), whichever lexicon database the project is associated with.</summary>
	public static XmlLexicon GetFileLexicon(ScrText scrText)
	{
		return XmlLexicon.Get(scrText);
	}

	/// <summary>
	/// Checks the database choice selected as valid
	/// </summary>
	/// <param name="alp">Associated lexical project database</param>
	/// <param name="langID">lexical project language ID</param>
	/// <param name="lexiconPlugin">If valid the lexicon plugin</param>
	/// <returns>The Valid values if successful.</returns>
	public static LexicalProjectValidationResult IsValidDB(AssociatedLexicalProject alp, string langID, out LexiconPlugin? lexiconPlugin)
	{
		lexiconPlugin = null;
		LexicalProjectValidationResult result = LexicalProjectValidationResult.LexiconUnavailable;

		// An invalid association or an unregistered plugin type counts as unavailable, which makes
		// Get fall back to the internal lexicon instead of throwing.
		if (!alp.IsValid || !LexiconPluginManager.Default.TryGetLexiconPlugin(alp.ApplicationType, out lexiconPlugin))
		{
			return result;
		}

		// Compute the key and use cached value if present, otherwise cache the result of the validation call.
		string key = alp.ApplicationType + ":" + alp.ProjectId;
		// The lock keeps the check-then-add atomic when several threads validate at once. A result
		// is cached for the life of the process, so a later change in the plugin's project is not
		// seen for the same key.
		lock (cachedResults)
		{
			if (!cachedResults.TryGetValue(key, out result))
			{
				// Only results that came from the plugin are cached; the early unavailable return
				// above is recomputed on every call.
				cachedResults[key] = result = lexiconPlugin.ValidateLexicalProject(alp.ProjectId, langID);
			}
		}
		return result;
	}

	/// <summary>
	/// check if Database choice selected is valid.
	/// </summary>
	/// <param name="alp">Associated lexical project database</param>
	/// <param name="langID">lexical project language ID</param>
	/// <returns>True if valid database is selected.</returns>
	public static bool IsAvailableDB(AssociatedLexicalProject alp, string langID)
	{
		// alp.IsValid is also checked inside IsValidDB; here it only skips the call for an invalid
		// association.
		return alp.IsValid && IsValidDB(alp, langID, out LexiconPlugin? lexiconPlugin) == LexicalProjectValidationResult.Valid;
	}

	/// <summary>
	/// The lexicon of the project's associated lexical project (through its plug-in); null when none is associated
	/// or it can't be opened.
	/// </summary>
	public static LexiconV2? GetAssociatedLexicon(ScrText scrText)
	{
		AssociatedLexicalProject alp = scrText.Settings.AssociatedLexicalProject;
		string langID = scrText.Settings.LanguageID.Id;
		if (IsValidDB(alp, langID, out var plugin) != LexicalProjectValidationResult.Valid)
			return null;
		return plugin!.GetLexicon(scrText.Name, alp.ProjectId, langID) as LexiconV2;
	}

	/// <summary>
	/// Determines the internal lexicon implementation to used based on the currently
	/// selected settings.
	/// </summary>
	public static Paratext.LexicalContracts.Lexicon GetInternal(ScrText scrText)
	{
		return XmlLexicon.Get(scrText);
	}
}
