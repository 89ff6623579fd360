/*
 * Reads and writes a project's term renderings as names, using the Guess flag as approval. Each
 * write runs under termRenderings.UpdateLock(true). Casing goes through the given character
 * categorizer.
 */
using System.Linq;
using Paratext.Data;
using Paratext.Data.Terms;

namespace Paratext.Terms.Internal.NameAdaptor
{
	internal class TermRenderingsNameDestination : NameDestination
	{
        public TermRenderingsNameDestination(TermRenderings termRenderings,
			CharacterCategorizer characterCategorizer)
		{
			this.termRenderings = termRenderings;
			this.characterCategorizer = characterCategorizer;
		}

        public string GetName(string id)
		{
			// Returns the first search string, or "" when the rendering has none.
			return termRenderings.GetRendering(id).GetMatcher().SearchStrings.FirstOrDefault() ?? "";
		}

        public void SetName(string id, string name)
        {
            using (termRenderings.UpdateLock(true))
            {
                var termRendering = termRenderings.GetRendering(id);
                // Read before the entries are replaced, which would make SearchStrings non-empty.
                // So a name set on an empty rendering stays a guess until SetApproved(id, true).
                var wasGuess = termRendering.Guess ||
                               !termRendering.GetMatcher().SearchStrings.Any();
                // All existing entries are replaced by the single name.
                termRenderings.GetRendering(id).RenderingsEntries = new[] { name };
                termRendering.Guess = wasGuess;
            }
        }

        public bool GetApproved(string id)
        {
            var rendering = termRenderings.GetRendering(id);
            // A rendering with no search strings is never approved, even when Guess is false.
            return !rendering.Guess && rendering.GetMatcher().SearchStrings.Any();
        }

        public void SetApproved(string id, bool approved)
        {
            using (termRenderings.UpdateLock(true))
            {
                var termRendering = termRenderings.GetRendering(id);
                // Only the Guess flag changes; the rendering's entries are kept.
                termRendering.Guess = !approved;
            }
        }

		public string CaseName(string name)
		{
			return characterCategorizer.ToTitleCase(name);
		}

        public string ToLowerCase(string name)
		{
			return characterCategorizer.ToLower(name);
		}

		readonly TermRenderings termRenderings;
		readonly CharacterCategorizer characterCategorizer;
	}
}
