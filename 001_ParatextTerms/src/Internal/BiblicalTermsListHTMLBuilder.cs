/*
 * Renders a list of terms as one self-contained HTML page: a title heading, then a bordered table
 * with six columns and one row per term. Build takes each row's gloss, category and counts from
 * the grid logic, and its renderings and notes from the project's renderings. Every text value
 * goes through Encode, so any markup in the data is shown as literal text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Terms;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// The terms list shown in the Biblical Terms window as an html page (to save or print): one row per term
	/// with its lemma, gloss, category, the project's renderings, counts and notes.
	/// </summary>
	internal class BiblicalTermsListHTMLBuilder
	{
		public string Build(BiblicalTermsGridControlLogic logic, List<Term> terms, ScrText scrText, bool transliterateLemmas,
			TermRenderings renderings, string title)
		{
			var sb = new StringBuilder();
			sb.Append("<html><head><meta charset=\"utf-8\"/><title>").Append(Encode(title)).Append("</title></head><body>");
			sb.Append("<h2>").Append(Encode(title)).Append("</h2><table border=\"1\" cellspacing=\"0\"><tr>");
			foreach (string header in new[] { Localizer.Str("Lemma"), Localizer.Str("Gloss"), Localizer.Str("Category"),
				Localizer.Str("Renderings"), Localizer.Str("Count"), Localizer.Str("Notes") })
				sb.Append("<th>").Append(Encode(header)).Append("</th>");
			sb.Append("</tr>");
			string font = scrText.Language.FontName;
			foreach (Term term in terms)
			{
				TermRendering rendering = renderings.GetRendering(term.Id);
				RenderingCounts counts = logic.GetCountsFor(term);
				sb.Append("<tr><td>").Append(Encode(term.LemmaText(transliterateLemmas))).Append("</td>");
				sb.Append("<td>").Append(Encode(logic.GetGloss(term))).Append("</td>");
				sb.Append("<td>").Append(Encode(logic.GetCategory(term))).Append("</td>");
				// The renderings cell uses the project's font so the target script shows in it.
				// Each entry is encoded before the literal <br/> joins them, so the entries 'a'
				// and 'b<' come out as a<br/>b&lt;.
				sb.Append("<td style=\"font-family:'").Append(Encode(font)).Append("'\">")
					.Append(string.Join("<br/>", rendering.RenderingsEntries.Select(Encode))).Append("</td>");
				sb.Append("<td>").Append(counts.Handled).Append('/').Append(counts.Total).Append("</td>");
				sb.Append("<td>").Append(Encode(rendering.Notes)).Append("</td></tr>");
			}
			sb.Append("</table></body></html>");
			return sb.ToString();
		}

		private static string Encode(string text)
		{
			// A null text becomes an empty string, so a missing gloss or note gives an empty cell.
			return WebUtility.HtmlEncode(text ?? "");
		}
	}
}
