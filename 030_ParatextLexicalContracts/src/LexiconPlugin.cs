using System;

namespace Paratext.LexicalContracts
{
	public enum LexicalProjectValidationResult
	{
		Valid,
		Success = Valid,
		LexiconUnavailable,
	}

	/// <summary>
	/// A program that keeps lexicons for projects, loaded as a plug-in.
	/// </summary>
	public interface LexiconPlugin : IDisposable
	{
		LexicalProjectValidationResult ValidateLexicalProject(string projectId, string langId);
		/// <summary>Lets the user pick a lexical project; false when cancelled.</summary>
		bool ChooseLexicalProject(out string projectId);
		Lexicon GetLexicon(string scrTextName, string projectId, string langId);
		/// <summary>The word analyses the plug-in keeps, or null when it keeps none.</summary>
		WordAnalyses GetWordAnalyses(string scrTextName, string projectId, string langId);
	}

	public interface LexiconPluginV2 : LexiconPlugin
	{
		new LexiconV2 GetLexicon(string scrTextName, string projectId, string langId);
	}
}
