/*
 * Shows a project's translation priorities in a grid, one row each, with a checkbox, the display
 * name, and the books with any selected chapters. SetUp must run first: it stores the project and
 * adds rows in DefinedPriorities order, and SelectedPriorityIds relies on that order to map row
 * indexes back to priority ids. The header check-all box and the row checkboxes keep each other in
 * sync by detaching each other's handlers while updating, and either path raises
 * PrioritiesChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Themes;

namespace Paratext.Base.CommonForms
{
	public partial class PrioritySelectionControl : UserControl
	{
		private ScrText scrText;
		/// <summary>
		/// The designer's left offset for the check-all box, captured once so that repeated
		/// right-to-left mirroring always measures from the original position.
		/// </summary>
		private int? checkAllDesignLeft;

		public event EventHandler PrioritiesChanged;

		public PrioritySelectionControl()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);

			if (Theme.Current is not null)
			{
				dgvPriorities.BackgroundColor = Theme.Current.GetColor("background_window");
				dgvPriorities.DefaultCellStyle.BackColor = Theme.Current.GetColor("background_window");
				dgvPriorities.DefaultCellStyle.ForeColor = Theme.Current.GetColor("text_normal");
				dgvPriorities.ColumnHeadersDefaultCellStyle.BackColor = Theme.Current.GetColor("background_gray");
				dgvPriorities.ColumnHeadersDefaultCellStyle.ForeColor = Theme.Current.GetColor("text_normal");
				dgvPriorities.GridColor = Theme.Current.GetColor("background_gray");
				cbxCheckAll.BackColor = Theme.Current.GetColor("background_gray");
			}

			lbl_empty.Top = Top + 5;
			AdjustCheckAllLocation();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			AdjustCheckAllLocation();
		}

		public IEnumerable<string> SelectedPriorityIds
		{
			get
			{
				var priorities = TranslationPriorities.Get(scrText);
				// Row index stands for priority position, so checked row 2 yields the id of the
				// third defined priority.
				foreach (var row in dgvPriorities.Rows.Cast<DataGridViewRow>().Where(row => ((DataGridViewCheckBoxCell)row.Cells[0]).Value.Equals(true)))
					yield return priorities.DefinedPriorities.Skip(row.Index).First().Id;
			}
			set
			{
				TranslationPriorities priorities = TranslationPriorities.Get(scrText);
				foreach (var row in dgvPriorities.Rows.Cast<DataGridViewRow>())
				{
					// A row is checked only when its priority's id is in value.
					row.Cells[0].Value = value.Contains(priorities.DefinedPriorities.Skip(row.Index).First().Id);
				}
			}
		}

		public void SetUp(ScrText scrText)
		{
			this.scrText = scrText;
			dgvPriorities.Rows.Clear();
			cbxCheckAll.Checked = false;

			var priorities = TranslationPriorities.Get(scrText);
			lbl_empty.Text = string.Format(lbl_empty.Text, scrText.Name);
			bool PrioritiesListAvailable = priorities.DefinedPriorities.Any();
			// With no defined priorities, the message shows and the check-all box and headers are
			// hidden.
			lbl_empty.Visible = !PrioritiesListAvailable;
			cbxCheckAll.Visible = PrioritiesListAvailable;
			dgvPriorities.ColumnHeadersVisible = PrioritiesListAvailable;
			foreach (TranslationPriority priority in priorities.DefinedPriorities)
			{
				dgvPriorities.Rows.Add(new object[]
				{
                    false,
                    priority.DisplayName,
                    String.Join(", ", priority.BookPriorities.Select(b => b.BookId + (string.IsNullOrEmpty(b.SelectedChapters) ? "" : " " + b.SelectedChapters)))
                });
			}
		}

		private void dgvPriorities_SelectionChanged(object sender, EventArgs e)
		{
			// Clearing the selection keeps cells from showing a highlight, so checked state is
			// shown only by the checkboxes.
			dgvPriorities.ClearSelection();
		}

		private void cbxCheckAll_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// Detaching this handler stops each row update from resyncing the check-all box
				// and raising PrioritiesChanged; the event is raised once after the loop instead.
				dgvPriorities.CellValueChanged -= dgvPriorities_CellValueChanged;

				var check = cbxCheckAll.Checked;
				foreach (DataGridViewRow row in dgvPriorities.Rows)
				{
					row.Cells[0].Value = check;
				}
			}
			finally
			{
				dgvPriorities.CellValueChanged += dgvPriorities_CellValueChanged;
			}

			PrioritiesChanged?.Invoke(this, EventArgs.Empty);
		}

		private void dgvPriorities_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Clicks on the header row (index -1) are ignored, and the checkbox column toggles
			// itself, so only name or scope clicks flip the row's checkbox here.
			if (e.RowIndex < 0 || e.ColumnIndex == 0)
				return;
			DataGridViewCell cell = dgvPriorities.Rows[e.RowIndex].Cells[0];
			cell.Value = !(bool)cell.Value;
		}

		private void dgvPriorities_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (!dgvPriorities.IsHandleCreated)
				return;

			try
			{
				cbxCheckAll.CheckedChanged -= cbxCheckAll_CheckedChanged;
				cbxCheckAll.CheckedChanged -= cbxCheckAll_CheckedChanged;
				// Starts true only when rows exist, so an empty grid leaves check-all unchecked.
				bool allChecked = dgvPriorities.Rows.Count > 0;
				foreach (DataGridViewRow row in dgvPriorities.Rows)
				{
					allChecked &= row.Cells[0].Value.Equals(true);
				}
				cbxCheckAll.Checked = allChecked;
			}
			finally
			{
				cbxCheckAll.CheckedChanged += cbxCheckAll_CheckedChanged;
			}

			// Posted to run after this event returns, so the editing cell redraws with the
			// committed value.
			dgvPriorities.BeginInvoke(new Action(() => {
				dgvPriorities.RefreshEdit();
			}));

			PrioritiesChanged?.Invoke(this, EventArgs.Empty);
		}

		private void dgvPriorities_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			// Commits a checkbox click at once so CellValueChanged fires on the click, not when
			// the cell loses focus.
			dgvPriorities.CommitEdit(DataGridViewDataErrorContexts.Commit);
		}

		private void AdjustCheckAllLocation()
		{
			checkAllDesignLeft ??= cbxCheckAll.Left;
			// Only right-to-left layouts move the box, mirroring it from the right edge: width
			// 484, box 15, offset 8 gives left 461.
			if (NetLoc.Localizer.RightToLeft)
			{
				cbxCheckAll.Location = new System.Drawing.Point(Width - cbxCheckAll.Width - checkAllDesignLeft.Value, cbxCheckAll.Top);
			}
		}
	}
}
