/*
 * Offers a list of concordance consistency checks, runs the ticked ones in list order under a
 * progress session, and gathers their warnings into a shared list. Each check is a CheckDelegate
 * closure stored as the value of a DisplayValue; most append to the warnings list, while two only
 * show a message or a dialog. The indexes of unticked checks are remembered through MementoUI, so
 * the order in which the constructor adds checks must stay stable. When warnings are found, they
 * go to a WarningForm, and accepting that form applies corrections and ignored-warning changes
 * through the main form as one compound action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using CBUtilities;
using ConcordanceTool.Data;
using NetLoc;
using PtxUtils.UI;
using PtxUtils.Progress;

namespace ConcordanceTool
{
	public partial class RunChecksForm : Form
	{
		Concordance conc;
		TextSource textSource;
		MainForm mainForm;
		/// <summary>
		/// True only while EnableDisable sets the tri-state box, so the box's CheckStateChanged
		/// handler does not re-tick or untick every item in response.
		/// </summary>
		bool ignoreChanges = false;

		/// <summary>
		/// An item's position in this list is the index saved to and read from MementoUI.
		/// </summary>
		DisplayValueList checkItems = new DisplayValueList();
		WarningFinder warningFinder;
		/// <summary>
		/// Cleared at the start of each run and filled by the check closures.
		/// </summary>
		List<Warning> warnings = new List<Warning>();

		public RunChecksForm(Concordance conc, TextSource textSource,
			MainForm mainForm)
		{
			InitializeComponent();

			this.conc = conc;
			this.textSource = textSource;
			this.mainForm = mainForm;
			this.warningFinder = new WarningFinder(conc, textSource);

			// Adds no warnings; it only shows a message when book names have not been verified.
			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_1", "Missing \\toc lines in the Paratext project"),
				new CheckDelegate(delegate() {
					CheckForMissingBooks();
					return true;
				})));

			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_2", "Long headings"),
				new CheckDelegate(delegate() {
					LongHeadingCheckForm longForm =
						new LongHeadingCheckForm(conc, textSource);
					// The long-heading dialog appears only when long headings exist; otherwise the
					// check returns true without showing anything.
					return (!longForm.LongHeadingsPresent ||
						longForm.ShowDialog(this) == DialogResult.OK);
				})));

			// Read once when the form is built and captured by the similar-headings closure below.
			List<string> wordFormingCharacters =
				IndexUtilities.GetWordFormingCharacters(conc.TextId, conc.TextName);
			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_3", "Duplicate headings"),
				new CheckDelegate(delegate() {
					warnings.AddRange(warningFinder.FindDuplicateTitles());
					return true;
				})));

			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_4", "Similar headings"),
				new CheckDelegate(delegate() {
					// The empty-string pass always runs, and the apostrophe and hyphen passes run
					// only for characters that are not word-forming. For example, if "'" is
					// word-forming but "-" is not, the passes run with "" and "-".
					warnings.AddRange(warningFinder.FindSimilarTitles("", true));
					if (!wordFormingCharacters.Contains("'"))
					{
						warnings.AddRange(warningFinder.FindSimilarTitles("'",
							false));	// Not a filter
					}
					if (!wordFormingCharacters.Contains("-"))
					{
						warnings.AddRange(warningFinder.FindSimilarTitles("-",
							false));	// Not a filter
					}
					return true;
				})));

			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_5", "Duplicate verses"),
				new CheckDelegate(delegate() {
					warnings.AddRange(warningFinder.FindDuplicateVerses());
					return true;
				})));

			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_6", "Duplicate keywords"),
				new CheckDelegate(delegate() {
					warnings.AddRange(warningFinder.FindIdenticalEntries());
					return true;
				})));

			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_7", "Nearby verses"),
				new CheckDelegate(delegate() {
					warnings.AddRange(warningFinder.FindCloseVerses());
					return true;
				})));

			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_8", "Duplicate selections"),
				new CheckDelegate(delegate() {
					warnings.AddRange(warningFinder.FindDuplicateItems());
					return true;
				})));

			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_9", "Incompletely selected words"),
				new CheckDelegate(delegate() {
					warnings.AddRange(warningFinder.FindIncompleteWords());
					return true;
				})));

			checkItems.Add(new DisplayValue(
				NetLoc.Localizer.Str("RunChecksForm_10", "Heading/selected word mismatches"),
				new CheckDelegate(delegate() {
					warnings.AddRange(warningFinder.FindTopicEntryMismatches());
					return true;
				})));

			checkItems.AddToListBox(uiChecksList);
			// Only unticked indexes are stored, so any index not in the saved list, including a
			// check added later, starts ticked.
			List<int> checksNotToRun =
				MementoUI.Get<List<int>>(this);
			for (int i = 0; i < checkItems.Count; i++)
			{
				if (checksNotToRun.Contains(i) == false)
					uiChecksList.SetItemChecked(i, true);
			}

			EnableDisable();
		}

		/// <summary>
		/// For example, with 3 of 10 items ticked, Run is enabled and the box shows Indeterminate;
		/// with 0 ticked, Run is disabled and the box is Unchecked.
		/// </summary>
		void EnableDisable()
		{
			uiRunChecks.Enabled = (uiChecksList.CheckedItems.Count > 0);
			ignoreChanges = true;
			if (uiChecksList.CheckedItems.Count == uiChecksList.Items.Count)
				uiSelectAllNone.CheckState = CheckState.Checked;
			else if (uiChecksList.CheckedItems.Count == 0)
				uiSelectAllNone.CheckState = CheckState.Unchecked;
			else
				uiSelectAllNone.CheckState = CheckState.Indeterminate;
			ignoreChanges = false;
		}

		void CheckForMissingBooks()
		{
			// Only warns the user and does not stop the remaining checks.
			if (!textSource.BookInfoSource.BooksVerified)
			{
				MessageBox.Show(this, NetLoc.Localizer.Str("RunChecksForm_11", "You must first enter abbreviations, short and long names in Paratext using the Project > Scripture Reference Settings dialog. If this project is shared, only an administrator can do this. Then restart Concordance Builder."), "",
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void uiRunChecks_Click(object sender, EventArgs e)
		{
			// Save which checks are not being done
			List<int> dontRun = new List<int>();
			// Saved before running, so the selection is remembered even if the run is cancelled or
			// fails.
			for (int i = 0; i < checkItems.Count; i++)
			{
				if (!uiChecksList.GetItemChecked(i))
					dontRun.Add(i);
			}
			MementoUI.Set(this, dontRun);

			// When a run finds no warnings, this form stays open and can be run again, so earlier
			// results must not carry over.
			warnings.Clear();
			try
			{
				ProgressUtils.ExecuteOnSameThread(
					NetLoc.Localizer.Str("RunChecksForm_12", "Running checks"),
					CancelModes.CancelButtonWithSave,
					delegate()
					{
						using (IProgressSession sess =
							Progress.Mgr.StartTask(0, uiChecksList.CheckedItems.Count, null))
						{
							// Cancellation is tested only after a check finishes, so a check that
							// is running is never interrupted partway.
							foreach (DisplayValue dv in uiChecksList.CheckedItems)
							{
								// Perform the operation selected by the user
								(dv.Value as CheckDelegate)();
								sess.Incr(1);
								if (sess.Cancelled)
									throw new CBCancelledException();
							}
						}
					});
			}
			catch (CBException ex)
			{
				ex.ReportToUser();
				return;
			}

			// The warning form is modeless and owned by the main form, so this dialog can close
			// while its FormClosed handler stays attached.
			if (warnings.Count > 0)
			{
				WarningForm warningForm = new WarningForm(warnings,
					conc.IgnoredWarnings);
				warningForm.WarningFont = conc.Format.DisplayFont;
				warningForm.Text = NetLoc.Localizer.Str("RunChecksForm_13", "Concordance Check Warnings");
				warningForm.FormClosed +=
					new FormClosedEventHandler(warningForm_FormClosed);
				warningForm.Show(mainForm);
				Close();
			}
			else
			{
				MessageBox.Show(string.Format(
					NetLoc.Localizer.Str("RunChecksForm_14", "{0} Checks Completed Successfully - No Warnings"),
					uiChecksList.CheckedItems.Count));
			}
		}

		void warningForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			WarningForm warningForm = sender as WarningForm;
			// Only an OK result changes anything. The ignored list is rebuilt from the
			// concordance's list, adds the newly ignored warnings, then removes un-ignored ones.
			// For example, {A,B} plus ignored {C} minus non-ignored {B} gives {A,C}.
			if (warningForm.DialogResult == DialogResult.OK)
			{
				CompoundAction action = warningForm.WarningAction;
				if (action.Count > 0 || warningForm.IgnoredWarnings.Count > 0)
				{
					// Update the IgnoredWarnings list to reflect the state of that list
					// in the WarningForm. The global action is needed so that errors
					// that are now unignored can be unignored (so that they clear when
					// they are fixed).
					List<string> ignored = new List<string>(conc.IgnoredWarnings);
					ignored.AddRange(warningForm.IgnoredWarnings);
					foreach (string warning in warningForm.NonIgnoredWarnings)
						ignored.Remove(warning);

					// The corrections and the new ignored list go in one CompoundAction, so a
					// single PerformAction applies both; the description counts only the
					// corrections.
					mainForm.PerformAction(new CompoundAction(
						warningForm.WarningAction,
						new FieldAction(conc, "IgnoredWarnings",
							new List<string>(ignored))),
						string.Format(Localizer.Str("RunChecksForm_15", "Correct {0} warnings"), action.Count));
				}
			}
		}

		private void uiSelectAllNone_CheckStateChanged(object sender, EventArgs e)
		{
			if (ignoreChanges)
				return;
			// An Indeterminate state leaves every item unchanged, and EnableDisable then
			// re-derives the box from the list.
			if (uiSelectAllNone.CheckState == CheckState.Checked)
			{
				for (int i = 0; i < checkItems.Count; i++)
					uiChecksList.SetItemChecked(i, true);
			}
			else if (uiSelectAllNone.CheckState == CheckState.Unchecked)
			{
				for (int i = 0; i < checkItems.Count; i++)
					uiChecksList.SetItemChecked(i, false);
			}
			EnableDisable();
		}

		/// <summary>
		/// Because the list uses CheckOnClick, a click changes the tick, and this refreshes the Run
		/// button and the tri-state box.
		/// </summary>
		private void uiChecksList_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableDisable();
		}

		/// <summary>
		/// The signature of each check closure stored as a value in checkItems.
		/// </summary>
		private delegate bool CheckDelegate();
	}
}
