/*
 * Defines a filter over a project's history from one search text, kept as a single setting under
 * the text filter key of a CustomCompoundFilter. Every keystroke asks the base form to refresh the
 * match status. That refresh reaches GetCurrentFilterMatches, which counts the revisions the
 * adapter accepts across the whole collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.Filters;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Repository;

namespace Paratext.Repository.Filters
{
	/// <summary>
	/// Dialog defining a filter of the versions in a project's history: the text searched for in their comments and
	/// users. Shows how many versions the filter matches.
	/// </summary>
	public class RevisionDefineFilterForm : DefineFilterForm
	{
		private readonly HgRevisionCollection allRevisions;
		private readonly RevisionsFilterSelectionAdapter filterAdapter;
		private TextBox txtSearchText;
		private Label lblSearchText;

		public RevisionDefineFilterForm(ScrText scrText, HgRevisionCollection allRevisions,
			IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers, CustomCompoundFilter filterState)
			: base(scrText, filterManagers, filterState)
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
			this.allRevisions = allRevisions;
			filterAdapter = new RevisionsFilterSelectionAdapter(scrText);
		}

		protected override CustomCompoundFilter CurrentFilterInternal
		{
			get
			{
				// An empty box gives a filter with no settings.
				var filter = new CustomCompoundFilter();
				if (!string.IsNullOrEmpty(txtSearchText.Text))
					filter.Settings.Add(new FilterSetting(RevisionsFilterSelectionAdapterBase.textFilterKey, txtSearchText.Text));
				return filter;
			}
		}

		protected override void ResetFilter()
		{
			txtSearchText.Text = "";
		}

		protected override void UpdateForSelectedItem(CustomCompoundFilter item)
		{
			// Resetting first means that a saved filter without the text setting empties the box
			// instead of leaving the previous text.
			ResetFilter();
			FilterSetting text = item.Settings.FirstOrDefault(s => s.Name == RevisionsFilterSelectionAdapterBase.textFilterKey);
			if (text != null)
				txtSearchText.Text = text.Value;
		}

		protected override void GetCurrentFilterMatches(out int allBooksMatches, out int locationFilterMatches, out string locationFilterDescription)
		{
			// Each revision's summary is looked up and tested, so the cost grows with the length
			// of the history.
			allBooksMatches = allRevisions.Count(rev => filterAdapter.AcceptRevision(allRevisions.GetSummaryFor(rev)));
			// Only the overall count is computed here; the location figures are always -1 and
			// null.
			locationFilterMatches = -1;
			locationFilterDescription = null;
		}

		protected override void UpdateAdapter()
		{
			// Counting uses the filter the adapter last received, so the count reflects the
			// current text only after this has run.
			filterAdapter.CustomCompoundFilter = CurrentFilterInternal;
		}

		private void txtSearchText_TextChanged(object sender, EventArgs e)
		{
			UpdateFilterMatchStatus();
		}

		private void InitializeComponent()
		{
			lblSearchText = new Label();
			txtSearchText = new TextBox();
			pnlFilterSpec.SuspendLayout();
			SuspendLayout();
			lblSearchText.AutoSize = true;
			lblSearchText.Location = new System.Drawing.Point(8, 12);
			lblSearchText.Name = "lblSearchText";
			lblSearchText.Text = "Comment or user contains:";
			txtSearchText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtSearchText.Location = new System.Drawing.Point(8, 32);
			txtSearchText.Name = "txtSearchText";
			txtSearchText.Size = new System.Drawing.Size(400, 20);
			txtSearchText.TextChanged += txtSearchText_TextChanged;
			pnlFilterSpec.Controls.Add(lblSearchText);
			pnlFilterSpec.Controls.Add(txtSearchText);
			ClientSize = new System.Drawing.Size(420, 200);
			Name = "RevisionDefineFilterForm";
			Text = "Versions Filter";
			pnlFilterSpec.ResumeLayout(false);
			pnlFilterSpec.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
