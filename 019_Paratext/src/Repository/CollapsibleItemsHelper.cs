using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Repository
{
	/// <summary>
	/// Which items of a list (by id) are expanded. An optional tool strip button expands or collapses all of them.
	/// </summary>
	public class CollapsibleItemsHelper
	{
		private readonly ToolStripButton expandCollapseButton;
		private readonly Func<IEnumerable<string>> getItemIds;
		private readonly HashSet<string> expanded = new HashSet<string>();

		/// <param name="expandCollapseButton">button expanding or collapsing all items (may be null)</param>
		/// <param name="getItemIds">gives the ids of all the items</param>
		public CollapsibleItemsHelper(ToolStripButton expandCollapseButton, Func<IEnumerable<string>> getItemIds)
		{
			this.expandCollapseButton = expandCollapseButton;
			this.getItemIds = getItemIds;
			if (expandCollapseButton != null)
			{
				expandCollapseButton.Click += (s, e) => ExpandCollapseAll(!AllItemsExpanded);
				UpdateButton();
			}
		}

		/// <summary>Raised when items were expanded or collapsed</summary>
		public event EventHandler ExpansionChanged;

		/// <summary>True when every item is expanded</summary>
		public bool AllItemsExpanded => getItemIds().All(expanded.Contains);

		public bool IsExpanded(string id)
		{
			return expanded.Contains(id);
		}

		public void ToggleExpansion(string id)
		{
			if (!expanded.Remove(id))
				expanded.Add(id);
			OnExpansionChanged();
		}

		public void ExpandCollapseAll(bool expand)
		{
			expanded.Clear();
			if (expand)
				expanded.UnionWith(getItemIds());
			OnExpansionChanged();
		}

		private void OnExpansionChanged()
		{
			UpdateButton();
			ExpansionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void UpdateButton()
		{
			if (expandCollapseButton == null)
				return;
			bool allExpanded = AllItemsExpanded;
			expandCollapseButton.Checked = allExpanded;
			expandCollapseButton.ToolTipText = allExpanded ? Localizer.Str("CollapsibleItemsHelper_1", "Collapse All") :
				Localizer.Str("CollapsibleItemsHelper_2", "Expand All");
		}
	}
}
