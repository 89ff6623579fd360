/*
 * Ties a toolbar button to the selected term in a biblical terms grid. The button is enabled only
 * when the term has a link string or some dictionary has an entry for its lemma. Clicking it pops
 * up a menu of "dictionary:entry" links below the button. Each menu item opens its dictionary
 * through the IModSLT service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data.Terms;
using Paratext.SubsystemInterfaces;
using Paratext.Terms.Internal.UI;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Terms.Internal
{
	internal class DictionaryLinkAdapter
	{
		private readonly BiblicalTermsGridControl btGrid;
		private readonly ToolStripButton button;
		
		public DictionaryLinkAdapter(ToolStripButton button, BiblicalTermsGridControl btGrid)
		{
			this.btGrid = btGrid;
			this.button = button;
			button.Click += button_Click;
			btGrid.SelectedTermChanged += btGrid_SelectedTermChanged;
			UpdateButtonState();
		}

		private void btGrid_SelectedTermChanged()
		{
			UpdateButtonState();
		}

		private void button_Click(object sender, EventArgs e)
		{
			Term term = btGrid.SelectedTerm;
			if (term == null)
				return;
			ContextMenu cm = new ContextMenu();
			var other = new List<string>(term.Links);
			// A "fauna:" link also gets a matching "fauna_sp:" link; for example, "fauna:lion"
			// adds "fauna_sp:lion".
			var spname = other.Find(tl => tl.StartsWith("fauna:", StringComparison.Ordinal));
			if (spname != null)
				other.Add("fauna_sp:" + spname.Substring(spname.IndexOf(':')+1));
			// Union drops any lemma link that already appears among the term's own links.
			foreach (var link in other.Union(GetDictionaryLinksToLemma(term)))
			{
				var split = link.Split(':');
				var dictName = DependencyLookup.Get<IModSLT>().GetLocalizedDictionaryName(split[0]);
				var menuItem = new MenuItem(dictName + " - " + split[1], FollowDictionaryLink);
				menuItem.Tag = link;
				cm.MenuItems.Add(menuItem);
			}
			cm.Show(button.Owner, new System.Drawing.Point(button.Bounds.Left, button.Bounds.Bottom));
		}

		private void FollowDictionaryLink(object sender, EventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			var split = ((string)item.Tag).Split(':');
			// The dictionary part of the link is upper-cased before it is opened; the entry part
			// is passed unchanged.
			DependencyLookup.Get<IModSLT>().GoDictionary(split[0].ToUpperInvariant(), split[1], null, false);
		}

		private void UpdateButtonState()
		{
			// The enable check is queued onto the UI thread rather than run at once, including the
			// first call from the constructor.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				var term = btGrid.SelectedTerm;
				button.Enabled = term != null && (!string.IsNullOrEmpty(term.LinkString) || GetDictionaryLinksToLemma(term).Any());
			});
		}

		private IEnumerable<string> GetDictionaryLinksToLemma(Term term)
		{
			// The lookup key is the lemma without its sense number, lower-cased and decomposed to
			// Unicode FormD.
			var pureLemma = BiblicalTerms.RemoveSenseNumber(term.Lemma);
			pureLemma = pureLemma.ToLowerInvariant().Normalize(System.Text.NormalizationForm.FormD);
			var others = DependencyLookup.Get<IModSLT>().GetDictionariesWithEntry(pureLemma);
			if (others != null)
			{
				foreach (var tuple in others)
					yield return tuple.Item1 + ":" + tuple.Item2;
			}
		}
	}
}
