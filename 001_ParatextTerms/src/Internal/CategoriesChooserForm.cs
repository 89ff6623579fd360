/*
 * Shows a localized chooser listing every term category as a pair of its gloss and id. The
 * currently selected domains are passed in as the starting selection, and the chooser's result
 * list is returned as is.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.CommonForms;
using Paratext.Data.Terms;
using PtxUtils;

namespace Paratext.Terms.Internal
{
	internal static class CategoriesChooserForm
	{
		public static List<string> Select(IWin32Window owningWindow, List<string> selectedDomains)
		{
			return ListChooserForm.Show(owningWindow,
				TermLocalizations.Localizations.Categories.Select(cat => new KeyValuePair<string, string>(cat.Gloss, cat.Id)),
				selectedDomains,
				Localizer.Str("CategoriesChooserForm_1", "Choose Categories"),
				Localizer.Str("CategoriesChooserForm_2", "Choose which categories you wish to display."),
				"CategoriesChooserForm", true, true);
		}
	}
}
