using System.Collections.Generic;
using Paratext.LexicalContracts;

namespace Paratext.Data.Linguistics;

/// <summary>
/// The lexicon the interlinearizer works in: with the project set to work with its associated lexical project
/// (FieldWorks: read or write) that project's lexicon, kept until the project's lexical settings change
/// (DropLexicon); otherwise, or when it can't be opened, the project's own lexicon.
/// </summary>
public static class IntegratedLexicalProvider
{
	private static readonly Dictionary<HexId, LexiconV2> integratedLexicons = new Dictionary<HexId, LexiconV2>();

	public static LexiconV2 GetLexicon(ScrText scrText, bool useIntegratedLexicon)
	{
		if (useIntegratedLexicon && scrText.Settings.FlexIntegration != FlexIntegrationMode.ParatextOnly)
		{
			lock (integratedLexicons)
			{
				if (!integratedLexicons.TryGetValue(scrText.Guid, out var lexicon))
				{
					lexicon = LexiconManager.GetAssociatedLexicon(scrText);
					if (lexicon != null)
						integratedLexicons[scrText.Guid] = lexicon;
				}
				if (lexicon != null)
					return lexicon;
			}
		}
		return XmlLexicon.Get(scrText);
	}

	/// <summary>Forgets the project's integrated lexicon, so the next GetLexicon opens it as the settings now say</summary>
	public static void DropLexicon(ScrText scrText)
	{
		lock (integratedLexicons)
			integratedLexicons.Remove(scrText.Guid);
	}

	/// <summary>True when the project works with its associated lexical project but that project can't be opened</summary>
	public static bool RequiredFieldWorksProjectNotAvailable(ScrText scrText)
	{
		AssociatedLexicalProject alp = scrText.Settings.AssociatedLexicalProject;
		return scrText.Settings.FlexIntegration != FlexIntegrationMode.ParatextOnly && alp.IsValid &&
			!LexiconManager.IsAvailableDB(alp, scrText.Settings.LanguageID.Id);
	}
}
