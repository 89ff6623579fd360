/*
 * Supplies names from a project's term renderings, keyed by term id and sorted by name text.
 * Letters and lowercasing come from the given project's character categorizer rather than from the
 * names.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Terms;

namespace Paratext.Terms.Internal.NameAdaptor
{
	internal class TermRenderingNameSource : NameSource
	{
		public TermRenderingNameSource(
			TermRenderings termRenderings, ScrText scrText)
		{
			this.termRenderings = termRenderings;
			this.scrText = scrText;
		}

		public IEnumerable<KeyValuePair<string, string>> Names
		{
			get
			{
				var namesList = new List<KeyValuePair<string, string>>();
				foreach (var term in BiblicalTerms.GetNameTerms())
				{
					if (termRenderings.HasRendering(term.Id))
					{
						var termRendering = termRenderings.GetRendering(term.Id);
						// Renderings with no search string or with more than one are skipped, so
						// each name is a single search string.
						if (termRendering.GetMatcher().SearchStrings.Count() == 1)
						{
							namesList.Add(new KeyValuePair<string, string>(term.Id,
								termRendering.GetMatcher().SearchStrings.First()));
						}
					}
				}
				return namesList.OrderBy(kvp => kvp.Value);
			}
		}

		public IEnumerable<string> Characters
		{
			get
			{
				// The letter list comes from the project's letter inventory, lowercased by the
				// project, whether or not a name uses it.
				return scrText.CharacterCategorizer.Letters.Select(l =>
						scrText.CharacterCategorizer.ToLower(l))
					.Distinct();
			}
		}

		/// <summary>
		/// The id and display name come from the project that owns termRenderings.
		/// </summary>
		public string SourceId => "project:" + termRenderings.ScrText.Name;

		public string LocalizedName => termRenderings.ScrText.Name;

		public string ToLowerCase(string name)
		{
			return scrText.CharacterCategorizer.ToLower(name);
		}

		public ScrText ScrText => scrText;

		readonly TermRenderings termRenderings;
		readonly ScrText scrText;
	}
}
