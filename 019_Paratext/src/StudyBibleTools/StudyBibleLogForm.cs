/*
 * Shows the project's history revisions that touched StudyBibleAdditions.xml or anything under
 * Additions/, one details row each. Each row keeps its HgRevision in Tag, so SelectedRevision
 * returns the selected revision, or null when none is selected. The list and button panel are
 * protected, so derived forms can add buttons that act on the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Repository;

namespace Paratext.StudyBibleTools
{
	/// <summary>The changes (revisions) of the Study Bible Additions of a project: when, by whom and what.</summary>
	public class StudyBibleLogForm : Form
	{
		protected readonly ScrText additionsText;

		public StudyBibleLogForm(ScrText additionsText)
		{
			this.additionsText = additionsText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Localizer.Str("Study Bible Additions changes: {0}"), additionsText.Name);
			foreach (HgRevision revision in AdditionsRevisions(additionsText))
				lstRevisions.Items.Add(new ListViewItem(new[] { revision.LocalRevisionNumber.ToString(),
					revision.CommitTimeStamp.LocalDateTime.ToString("g"), revision.User, revision.Description }) { Tag = revision });
		}

		protected HgRevision SelectedRevision => lstRevisions.SelectedItems.Cast<ListViewItem>().FirstOrDefault()?.Tag as HgRevision;

		/// <summary>Whether the file (path in the project) holds Study Bible Additions.</summary>
		internal static bool IsAdditionsFile(string fileName)
		{
			// Backslashes become slashes so both separators match. For example,
			// "Additions\GEN.xml" passes the folder test, while "Other/StudyBibleAdditions.xml"
			// fails both tests.
			fileName = fileName.Replace('\\', '/');
			return fileName == "StudyBibleAdditions.xml" || fileName.StartsWith("Additions/", StringComparison.Ordinal);
		}

		/// <summary>The revisions of the project that changed its additions, newest first.</summary>
		internal static List<HgRevision> AdditionsRevisions(ScrText scrText)
		{
			// Called only for its effect before the log is read; its result is discarded.
			VersioningManager.Get(scrText);
			// A revision is kept if any one of its affected files passes IsAdditionsFile; the
			// highest local revision number comes first.
			return Hg.Default.GetLog(scrText.Directory).Where(r => r.AffectedFileNames.Any(IsAdditionsFile))
				.OrderByDescending(r => r.LocalRevisionNumber).ToList();
		}

		#region Windows Form Designer generated code

		protected ListView lstRevisions;
		protected FlowLayoutPanel buttons;

		private void InitializeComponent()
		{
			lstRevisions = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
			lstRevisions.Columns.Add("#", 50);
			lstRevisions.Columns.Add("Date", 120);
			lstRevisions.Columns.Add("User", 100);
			lstRevisions.Columns.Add("Description", 300);
			buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
			var btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
			buttons.Controls.Add(btnClose);
			Controls.Add(lstRevisions);
			Controls.Add(buttons);
			CancelButton = btnClose;
			ClientSize = new System.Drawing.Size(600, 400);
			StartPosition = FormStartPosition.CenterParent;
		}

		#endregion
	}
}
