/*
 * Opens a list chooser of semantic domains, each shown by its gloss and identified by its id, with
 * the given selection preselected, and returns the chooser's result.
 */
using NetLoc;
using Paratext.Base.CommonForms;
using Paratext.Data.Terms;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Paratext.Terms.Internal
{
	internal static class SemanticDomainChooserForm
	{
		public static List<string> Select(IWin32Window owningWindow, List<string> selectedDomains)
		{
			return ListChooserForm.Show(owningWindow,
				TermLocalizations.Localizations.Domains.Select(dom => new KeyValuePair<string, string>(dom.Gloss,
					dom.Id)), selectedDomains, Localizer.Str("SemanticDomainChooserForm_1", "Choose Semantic Domains"),
				Localizer.Str("SemanticDomainChooserForm_2", "A semantic domain is a group of words with related meanings. Only terms relating to the selected domain(s) will be shown."),
				"SemanticDomainChooserForm", true, true);
		}
	}
}
