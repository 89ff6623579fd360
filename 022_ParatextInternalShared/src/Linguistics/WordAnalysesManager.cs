/*
 * Picks the word-analysis store for a project. If the project names a valid associated lexical
 * project handled by a registered plugin, that project is validated and used. Otherwise the
 * project's XML lexicon is used.
 */
using System.Linq;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using PtxUtils;
using Paratext.InternalShared;

namespace Paratext.Data.Linguistics
{
	public static class WordAnalysesManager
	{
		public static WordAnalyses Get(ScrText scrText)
		{
			AssociatedLexicalProject proj = scrText.Settings.AssociatedLexicalProject;
			LexiconPlugin plugin;
			if(proj.IsValid && LexiconPluginManager.Default.TryGetLexiconPlugin(proj.ApplicationType, out plugin))
			{
				// A validation failure throws instead of falling back.
				var result = plugin.ValidateLexicalProject(proj.ProjectId, scrText.Settings.LanguageID.Id);
				if(result != LexicalProjectValidationResult.Success)
					throw new LexicalProjectValidationException(result);
				// If the plugin returns null, the tab-separated analyses file built on the
				// project's lexicon is used instead.
				return plugin.GetWordAnalyses(scrText.Name, proj.ProjectId, scrText.Settings.LanguageID.Id) ??
					WordAnalysesFile.Get(scrText, LexiconManager.Get(scrText));
			}
			else
			{
				return XmlLexicon.Get(scrText);
			}
		}

		public static WordAnalyses GetInternal(ScrText scrText)
		{
			XmlLexicon xmlLex = XmlLexicon.Get(scrText);
			var tsvLex = WordAnalysesFile.Get(scrText, LexiconManager.Get(scrText));
			var tmpWordAnalyses = xmlLex.WordAnalyses.ToList();
			// Migration moves each analysis into the file store and removes it from the XML
			// lexicon, looping over a copied list. Read-only projects keep their XML analyses
			// untouched.
			if(tmpWordAnalyses.Count > 0 && scrText.FileManager.IsWritable)
			{
				// try to migrate
				foreach(WordAnalysis wa in tmpWordAnalyses)
				{
					tsvLex.AddWordAnalysis(wa);
					xmlLex.RemoveWordAnalysis(wa);
				}
			}

			return tsvLex;
		}
	}
}
