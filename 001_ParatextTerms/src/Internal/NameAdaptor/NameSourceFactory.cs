/*
 * Builds the name sources: transliteration first, then one per available term localization
 * language, then one per editable project that has letters and some renderings. AllSources yields
 * them lazily in that order, tracking progress and checking for cancellation, while Create
 * rebuilds one source from its string id.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Terms;
using PtxUtils.Progress;

namespace Paratext.Terms.Internal.NameAdaptor
{
	internal class NameSourceFactory
	{
		public IEnumerable<NameSource> AllSources
		{
			get
			{
				yield return new TransliterationNameSource();

				// As an iterator, this task starts only when enumeration reaches it, and each
				// increment runs after the consumer asks for the next source.
				using (IProgressSession progress = Progress.Mgr.StartTask(0, TermLocalizations.LanguagesAvailable.Count(), null))
				{
					foreach (string langID in TermLocalizations.LanguagesAvailable)
					{
						Progress.Mgr.EndProgressIfCancelled();

						yield return new TermLocalizationNameSource(langID, TermLocalizations.GetTermLocalizations(langID, "En"));
						progress.Incr(1);
					}
				}

				// Materialized so its count can size the progress task.
				List<ScrText> projects = ScrTextCollection.ScrTexts(IncludeProjects.EditableBookSubset).ToList();
				using (IProgressSession progress = Progress.Mgr.StartTask(0, projects.Count, null))
				{
					foreach (ScrText project in projects)
					{
						// Exclude projects with no "letters" -- the stemming code will fail, and such projects wouldn't have a useful set of
						// renderings, anyway.
						if (!project.CharacterCategorizer.Letters.Any())
							continue;

						Progress.Mgr.EndProgressIfCancelled();

						TermRenderings renderings = TermRenderings.GetTermRenderings(project);
						// Projects without renderings are skipped but still counted toward
						// progress.
						if (renderings.SomeRenderingsPresent)
							yield return new TermRenderingNameSource(renderings, project);

						progress.Incr(1);
					}
				}
			}
		}

		public NameSource Create(string sourceId)
		{
			if (sourceId == TransliterationNameSource.Id)
				return new TransliterationNameSource();

			if (sourceId.StartsWith("localization:"))
			{
				// For example, "localization:fr" gives the language id "fr".
				string langId = sourceId.Substring("localization:".Length);
				return new TermLocalizationNameSource(langId, TermLocalizations.GetTermLocalizations(langId, "En"));
			}

			if (sourceId.StartsWith("project:"))
			{
				string projectName = sourceId.Substring("project:".Length);
				ScrText project = ScrTextCollection.Get(projectName, false, false);
				if (project != null)
				{
					return new TermRenderingNameSource(TermRenderings.GetTermRenderings(project), project);
				}
			}

			// Unrecognised ids, and project ids whose project is not found, give null.
			return null;
		}
	}
}
