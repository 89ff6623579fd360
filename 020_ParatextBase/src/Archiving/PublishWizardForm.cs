/*
 * Runs a three-step wizard (details, metadata, create) that builds a DBL bundle and then either
 * exports it to disk or submits it. stepControls works as a stack whose count is the current step.
 * NextStep validates the top control and pushes the next one, the Back button pops it, and
 * DisplayStep shows the top control and refreshes the buttons and step labels. Results from the
 * details step are kept in fields and later passed to the metadata control and to BundlePublisher.
 * Without a DBL login, the final step is limited to exporting to disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using NetLoc;
using Paratext.Data;
using Paratext.Data.DBLServices;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.Extensions;
using PtxUtils.UI;
using static NetLoc.ParatextLocalizer;
using static NetLoc.Localizer;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// A wizard form for preparing and exporting a set of metadata and associated files for DBL submission.
	/// </summary>
	public partial class PublishWizardForm : Form, INonModalWindow
	{
		private readonly ScrText scrText;
		/// <summary>
		/// Holds one control per step reached so far; its count picks the branch in NextStep and
		/// the label that HighlightStep marks.
		/// </summary>
		private readonly List<Control> stepControls = new List<Control>();
		private readonly List<Label> stepLabels;
		private bool hasLoginToDBL;
		private XmlDocument metadata;
		private BundleCreator bundleCreator;
		private UploadRecorder uploadRecorder;
		public bool submittedToDBL;
		private bool updateExistingEntry;
		private ProjectWorkspaceManager projectWorkspace;
		private readonly Func<DBLUser> createUser;
		private DBLUser user;
		private readonly Func<DBLUser, bool, ProjectWorkspaceManager, EditMetadataControl> createMetadataControl;
		private readonly Func<ScrText, DBLUser, Control> createDBLDetailsControl;
		private readonly string title;

		private PublishWizardForm()
		{
			InitializeComponent();
			this.Ctrl();
		}

		public PublishWizardForm(ScrText scrText, Func<DBLUser> createUser, Func<DBLUser, bool, ProjectWorkspaceManager, EditMetadataControl> createMetadataControl, Func<ScrText, DBLUser, Control> createDBLDetailsControl, string title)
		{
			InitializeComponent();
			this.Ctrl();

			this.scrText = scrText;
			this.createUser = createUser;
			this.createMetadataControl = createMetadataControl;
			this.createDBLDetailsControl = createDBLDetailsControl;
			this.title = title;
			// The order must match the step order, because label i is highlighted when
			// stepControls.Count - 1 equals i, and the label count (3) defines the final step.
			stepLabels = new List<Label>
			{
				uiStep2Label,
				uiStep3Label,
				uiStep5Label
			};
		}

		/// <summary>
		/// stepControls is empty at load, so NextStep builds the first (details) step.
		/// </summary>
		private void ExportWizardForm_Load(object sender, EventArgs e)
		{
			Text = title;
			NextStep();
		}

		private DBLUser GetDBLUser()
		{
			// Callers get null without a login, so the step controls are created with no user.
			if (!hasLoginToDBL) return null;

			return user;
		}

		private void NextStep()
		{
			// Count 0 builds the details step, 1 reads the details and adds the metadata step, and
			// 2 saves the metadata and adds the create step.
			switch (stepControls.Count)
			{
				case 0:
					try
					{
						// When internet use is unauthorized, no login is attempted, so
						// hasLoginToDBL stays false and the warning below is shown.
						if (InternetAccess.Status != InternetUse.Unauthorized)
						{
							using (var loginForm = new DBLLoginForm(createUser()))
							{
								if (loginForm.ShowDialog() == DialogResult.OK)
								{
									user = loginForm.User;
									hasLoginToDBL = true;
								}
							}
						}

						if (!hasLoginToDBL)
						{
							// Not logged into DBL. So user has failed or aborted DBL login.
							Alert.Show(Localizer.Str("PublishWizardForm_1", "Continuing without a DBL login requires publishing to disk only."),
								Localizer.Str("PublishWizardForm_2", "Paratext"));
						}

						stepControls.Add(createDBLDetailsControl(scrText, GetDBLUser()));
					}
					catch (InvalidOperationException exception)
					{
						Alert.Show(exception.Message, Localizer.Str("PublishWizardForm_3", "Paratext"));
						// Returning here skips DisplayStep, so the form keeps whatever it showed
						// before (nothing, on first load).
						return;
					}

					break;
				case 1:
					{
						// The top control is expected to be the DetailStep added by branch 0; any
						// other type makes this cast throw.
						var detailsStep = (DetailStep) stepControls[stepControls.Count - 1];
						try
						{
							var detailStepResult = detailsStep.GetResults();
							metadata = detailStepResult.Metadata;
							bundleCreator = detailStepResult.BundleCreator;
							uploadRecorder = detailStepResult.UploadRecorder;
							updateExistingEntry = detailStepResult.UpdatingExistingEntry;
							projectWorkspace = detailStepResult.projectWorkspace;
						}
						catch (InvalidOperationException exception)
						{
							Alert.Show(exception.Message, Localizer.Str("PublishWizardForm_4", "Paratext"));
							return;
						}
						catch (ProgressCancelledException)
						{
							// A cancelled progress leaves the wizard silently on the details step.
							return;
						}
						// Now that we know the entry type, we can prevalidate the bundle before asking for more metadata.
						if (!PrevalidateBundle())
						{
							return;
						}

						// now display the metadata form
						Control metadataControl;
						// Only text, audio and print entries can get a metadata step; any other type
						// throws.
						switch (EntryType)
						{
							case "text":
							case "audio":
							case "print":
								metadataControl = createMetadataControl(GetDBLUser(), updateExistingEntry, projectWorkspace);
								break;
							default:
								throw new NotSupportedException();
						}
						stepControls.Add(metadataControl);
					}
					break;
				case 2:
					try
					{
						// SaveData signals invalid metadata with InvalidOperationException, which
						// keeps the user on the metadata step.
						metadata = ((EditMetadataControl) stepControls.Last()).SaveData();
					}
					catch (InvalidOperationException)
					{
						Alert.Show(Localizer.Str("PublishWizardForm_5", "Errors in metadata. Correct before continuing."),
							Localizer.Str("PublishWizardForm_6", "Paratext"));
						return;
					}

					var nextControl = new PublishStepControl();
					// Without a login there is no DBL user to submit as, so the create step is
					// restricted to export.
					if (!hasLoginToDBL)
						nextControl.OnlyExport = true;
					stepControls.Add(nextControl);
					break;
			}
			DisplayStep();
		}

		/// <summary>
		/// Passes when there is no bundle creator, and fails on any prevalidation error or on a
		/// cancelled progress.
		/// </summary>
		private bool PrevalidateBundle()
		{
			if (bundleCreator != null)
			{
				try
				{
					string[] bundleErrors = bundleCreator.Prevalidate(metadata).ToArray();
					if (bundleErrors.Length > 0)
					{
						DisplayBundleErrors(bundleErrors);
						return false;
					}
				}
				catch (ProgressCancelledException)
				{
					return false;
				}
			}
			return true;
		}

		private void DisplayBundleErrors(IEnumerable<string> errors)
		{
			// Only the first ten errors are listed, to keep the alert short.
			Alert.Show(Localizer.Str("PublishWizardForm_7", "Errors:") + "\r\n " + string.Join("\r\n ", errors.Take(10)),
				Localizer.Str("PublishWizardForm_8", "Publish to DBL"));
		}

		private void DisplayStep()
		{
			// The panel holds one step at a time; removing it detaches the previous step without
			// disposing it, so Back can show it again.
			if (uiPanel.Controls.Count > 0)
				uiPanel.Controls.RemoveAt(0);

			SuspendLayout();
			uiPanel.SuspendLayout();
			stepControls.Last().SuspendLayout();
			uiPanel.Controls.Add(stepControls.Last());

			var control = stepControls.Last() as EditMetadataControl;
			// The HasLoaded check means returning to the metadata step keeps the user's edits
			// instead of reloading from metadata.
			if (control != null && !control.HasLoaded)
			{
				control.LoadData(metadata);
			}
			stepControls.Last().Dock = DockStyle.Fill;
			stepControls.Last().ResumeLayout();
			uiPanel.ResumeLayout();
			ResumeLayout();

			HighlightStep();
			// With three labels, count 3 enables only Create and Back, and count 1 disables Back.
			uiPublish.Enabled = stepControls.Count == stepLabels.Count;
			uiNext.Enabled = stepControls.Count < stepLabels.Count;
			uiBack.Enabled = stepControls.Count > 1;
		}

		private void HighlightStep()
		{
			for (var i = 0; i < stepLabels.Count; i++)
			{
				// For example, a count of 2 highlights index 1, "2. Metadata".
				if (i == stepControls.Count - 1)
				{
					stepLabels[i].ForeColor = Color.White;
					stepLabels[i].BackColor = Color.DarkBlue;
				}
				else
				{
					stepLabels[i].ForeColor = Color.Gray;
					stepLabels[i].BackColor = Color.LightGray;
				}
			}
		}

		/// <summary>
		/// Parsed from metadata on each access, so it reflects whatever the details step last
		/// returned.
		/// </summary>
		private string EntryType => DBLMetadata.Create(metadata).TypeMedium;

		private void uiNext_Click(object sender, EventArgs e)
		{
			NextStep();
		}

		private void uiBack_Click(object sender, EventArgs e)
		{
			// Pops and disposes the current step, then drops any null entries so that a real
			// control is on top.
			var removed = stepControls.Last();
			stepControls.Remove(removed);
			removed.Dispose();
			while (stepControls.Last() == null)
			{
				stepControls.Remove(stepControls.Last());
			}
			DisplayStep();
		}

		private void uiPublish_Click(object sender, EventArgs e)
		{
			var publisher = new BundlePublisher(scrText, bundleCreator, metadata,
				null, null, GetDBLUser());

			// Reads the final step's choice, which is forced to true when there is no login.
			bool onlyExport = ((PublishStepControl) stepControls.Last()).OnlyExport;
			if (onlyExport)
			{
				uiFolderBrowserDialog.Description = Localizer.Str("PublishWizardForm_9", "Select folder for bundles");
				if (uiFolderBrowserDialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
			}

			// The lambda either opens the export folder or records the DBL submission and launches
			// its page, then closes the form.
			publisher.Publish(
				onlyExport,
				uiFolderBrowserDialog.SelectedPath,
				this,
				() =>
				{
					if (onlyExport)
					{
						// show the directory where they exported the files
						if (Directory.Exists(publisher.ExportedDirPath))
						{
							ProcessExtensions.OpenLinkInSystemBrowser(publisher.ExportedDirPath);
						}
					}
					else
					{
						// Public so that callers can tell after closing whether the bundle went to
						// DBL.
						submittedToDBL = true;
						projectWorkspace?.ArchiveMetadata();
						projectWorkspace?.ArchiveBundleFiles();
						var dblMetadata = DBLMetadata.Create(metadata);
						uploadRecorder?.RecordUpload(dblMetadata);

						// open the edit page
						Archiver.LaunchBrowser(dblMetadata.Id);
					}
					Close();
				});
		}

		private void uiClose_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
