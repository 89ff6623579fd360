/*
 * Dialog that lets the user pick a number of classes and slots, builds a GrammarChecker3 model
 * from the project text, and runs its analysis in the background. The model is kept between
 * clicks, so pressing Go again continues training the same model. Changing either number discards
 * it. Results are shown in a list window when analysis finishes or is cancelled, and closing the
 * form cancels any run in progress.
 */
using System;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Find;
using Paratext.SubsystemInterfaces;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Base.Themes;

namespace Paratext.Checking.GrammarCheck
{
	[Paratext.Base.ParatextWindows.ParatextWMClassAttribute]
	public partial class GrammarCheckForm : Form
	{
		#region Member variables
		/// <summary>
		/// The limit applies to classes^slots × slots, which is the size of the algorithm's
		/// class-sequence table. For example, 5 classes and 3 slots give 125 × 3 = 375, which
		/// passes. 8 classes and 8 slots give 16,777,216 × 8 = 134,217,728, which is rejected.
		/// </summary>
		private const int maxReasonableSize = 60000000;
		private readonly ScrText scrText;
		private GrammarChecker3 gc;
		private BackgroundExecution backgroundExecution;
		#endregion

		public GrammarCheckForm(ScrText scrText)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			this.scrText = scrText;
		}

		private GrammarCheckForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		private void uiGo_Click(object sender, EventArgs e)
		{
			if (gc == null)
			{
				// For a given number of classes and slots, this is useful for deciding what file sizes are feasible
				if (Math.Pow((int)uiNumClasses.Value, (int)uiNumSlots.Value) * (int)uiNumSlots.Value > maxReasonableSize)
				{
					Alert.Show(this, Localizer.Str("GrammarCheckForm_1", "Your chosen values require too much memory for a grammar to be calculated. Try reducing the number of slots - memory usage is exponential with the number of slots."),
						Localizer.Str("GrammarCheckForm_2", "Grammar Check"));
					return;
				}
				// Building the model reads and indexes the whole project on the calling thread,
				// and this step cannot be cancelled.
				ProgressUtils.ExecuteOnSameThread(Localizer.Str("GrammarCheckForm_3", "Loading"), CancelModes.None, () =>
																																				   {
																																					   gc = new GrammarChecker3(scrText, (int)uiNumClasses.Value, (int)uiNumSlots.Value);
																																				   });
			}
			// Analysis runs in the background with a confirmation before cancelling, and any
			// exception is passed to the error reporter.
			backgroundExecution = ProgressUtils.ExecuteInBackground(this, Localizer.Str("GrammarCheckForm_4", "Analyzing"), CancelModes.RequestConfirmation, Analyze, OnCancel, ex => { Paratext.Data.ProblemReporter.ErrorReporter.Default.ReportException(ex); }, null);
		}

		private void Analyze()
		{
			// Runs 600 EM iterations. A cancel breaks out of the loop early and keeps the
			// parameters reached so far.
			gc.Analyze(600);
			DisplayResults();
			// Cleared so that closing the form after a finished run does not try to cancel it.
			backgroundExecution = null;
		}

		private void OnCancel()
		{
			DisplayResults();
		}

		private void DisplayResults()
		{
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				var listWindow = MainForm.Current.Windows.FindOrCreateListWindow(true);
				// FindErrors runs inside this UI-thread callback, so the report file is also
				// written and opened from the UI thread.
				listWindow.LoadCheckResults(new DefaultVerseListHandler(Localizer.Str("GrammarCheckForm_5", "Grammar errors"), VerseListType.GrammarCheck), gc.FindErrors(), MainForm.Current.Windows.FindOrCreateTextWindow(scrText, new SIL.Scripture.VerseRef(), false, true));
			});
		}

		#region Other form event handlers
		private void GrammarCheckForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (backgroundExecution != null)
				backgroundExecution.Cancel();
		}

		private void uiNumClasses_ValueChanged(object sender, EventArgs e)
		{
			// The designer wires both numeric controls to this handler.
			gc = null; // Whatever they did, it needs to regather the data when they up classes or slots, because DataValues may change.
		}
		#endregion
	}
}
