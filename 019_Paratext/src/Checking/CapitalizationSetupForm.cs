using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using Paratext.Data.Themes;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.Checking
{
	/// <summary>
	/// Form to prompt the user to perform the inventory setup so they can use the Capitalization check
	/// </summary>
	public partial class CapitalizationSetupForm : Form, IRecordCheckError
	{
		private readonly ScrText scrText;
		/// <summary>
		/// Holds at most one open form per project, keyed by project Guid. The entry is removed in
		/// OnFormClosed.
		/// </summary>
		static private Dictionary<HexId, CapitalizationSetupForm> activeForms = new Dictionary<HexId, CapitalizationSetupForm>();

		private CapitalizationCheck capitalizationCheck;
		private int[] bookNumbers;

		#region Constructor
		/// <summary>
		/// Private constructor, called by Open method. No parameters because we need to be able to
		/// initialized using NetLoc.
		/// </summary>
		private CapitalizationSetupForm()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CapitalizationSetupForm"/> class.
		/// </summary>
		/// <param name="scrText"></param>
		private CapitalizationSetupForm(ScrText scrText) : this()
		{
			this.scrText = scrText;
			DialogRestorer.Register(this);
			// The designer text holds a {0} placeholder. It is formatted once, after localization
			// in the parameterless constructor, so the localized text keeps the placeholder.
			Text = string.Format(Text, scrText.Name);
			lblDescription.Text = string.Format(lblDescription.Text, scrText.Name);

			// listen for changes to the scripture text
			WriteLockManager.Default.AddChangeListener(ChangeListener, true,
				WriteScope.EntireProject(scrText),
				WriteLockManager.ListenerScopeTypes.AllDescendantScopes, false);
		}
		#endregion Constructor

		#region Public methods
		public static void OpenFormForProject(ScrText scrText, Control owner, SelectedPassages passages)
		{
			CapitalizationSetupForm newForm;
			// A second request for the same project reuses the open form with the new book
			// selection instead of creating another window.
			if (activeForms.TryGetValue(scrText.Guid, out newForm))
			{
				int[] books = passages.BooksWithSelection.ToArray();
				// results for another book selection are stale
				if (!books.SequenceEqual(newForm.bookNumbers))
					newForm.capitalizationCheck = null;
				newForm.bookNumbers = books;
				newForm.SetupForm();
				newForm.BringToFront();
				return;
			}

			newForm = new CapitalizationSetupForm(scrText);
			newForm.bookNumbers = passages.BooksWithSelection.ToArray();

			// register form so if the check has already been run we don't need to run it again
			activeForms[scrText.Guid] = newForm;

			newForm.Show(owner);
		}
		#endregion Public methods

		#region IRecordCheckError Members

		/// <summary>
		/// The check reports through this interface, but this form reads only the setup-complete
		/// flags, so individual errors are dropped.
		/// </summary>
		public void RecordError(ITextToken token, int offset, int length, Enum<CheckType> checkType, string message,
			Enum<MessageId> messageId, VerseListItemType type = VerseListItemType.Title)
		{
			// capitalization setup does not need this
		}


		public void RecordError(VerseRef vref, string text, int selectionStart, string message, Enum<CheckType> checkType,
			Enum<MessageId> messageId, VerseListItemType type = VerseListItemType.Title)
		{
			// capitalization setup does not need this
		}

		#endregion

		#region Overridden event methods
		/// <summary>
		/// The base class will call this when the form is shown.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			SetupForm();
		}

		private void linkMarkerInventory_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MainForm.Current.Windows.FindOrCreateInventoryForm(scrText, new UncapitalizedStylesCheck());
		}

		private void linkPunctuationInventory_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MainForm.Current.Windows.FindOrCreateInventoryForm(scrText, new SentenceFinalPunctCapitalizationCheck());
		}

		private void linkMixedInventory_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MainForm.Current.Windows.FindOrCreateInventoryForm(scrText, new MixedCapitalizationCheck());
		}

		/// <summary>
		/// Closes the form when the Close button is pressed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			activeForms.Remove(scrText.Guid);

			base.OnFormClosed(e);
		}
		#endregion Overridden event methods

		#region Private methods

		/// <summary>
		/// Called when the scripture text is modified.
		/// </summary>
		/// <param name="writeLock"></param>
		/// <param name="writeScope"></param>
		private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
		{
			if (!ScrTextCollection.IsPresent(scrText))
			{
				// ScrText no longer exists just close the form
				Close();
			}

			// setup form has been modified, allow user to rerun inventory creation
			capitalizationCheck = null;
			// The button is only changed on the UI thread, so the update is queued there rather
			// than made inside the change callback.
			ProgressUtils.InvokeLaterOnUIThread(ShowUpdateButton);
		}

		/// <summary>
		/// Called when the refresh button is pressed to rerun the checks.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnUpdateInventory_Click(object sender, EventArgs e)
		{
			SetupForm();
		}

		/// <summary>
		/// Called on UI thread to show the update inventory button.
		/// </summary>
		private void ShowUpdateButton()
		{
			btnUpdateInventory.Visible = true;
			btnUpdateInventory.Enabled = true;
		}

		/// <summary>
		/// Setups up the form based on the results of the check.
		/// </summary>
		private void SetupForm()
		{
			// A null check is the signal that results are stale. ChangeListener clears it, so a
			// refresh or reopen after an edit reruns the inventories, and OpenFormForProject
			// clears it for a different book list. Otherwise this returns early.
			if (capitalizationCheck != null)
			{
				// form has already been setup, do nothing
				return;
			}

			ChecksDataSource checksDataSource = new ChecksDataSource(scrText);

			// A new check is created and initialized for every run, so no results carry over from
			// an earlier run.
			capitalizationCheck = new CapitalizationCheck();
			capitalizationCheck.Initialize(checksDataSource);

			ProgressUtils.ExecuteOnSameThread(
				Localizer.Str("CapitalizationSetupForm_CheckingInventory", "Checking inventory items"),
				CancelModes.OptionalSource,
				() =>
				{
					using (var progress = Progress.Mgr.StartTask(1, scrText.BooksPresentSet.Count))
					{
						foreach (int bookNum in bookNumbers)
						{
							progress.Text = Canon.BookNumberToId(bookNum);
							if (Progress.Mgr.Cancelled)
							{
								Close();
								return;
							}
							// Loads the book's text in the format the check asks for. It must come
							// before Run for the same book.
							checksDataSource.GetText(bookNum, 0, capitalizationCheck.NeededFormat);
							capitalizationCheck.Run(bookNum, checksDataSource, this /* IRecordCheckError */);
						}
						progress.Incr();
					}
				});

			// The three flags are read only after every selected book has been run, so they cover
			// the whole selection.
			SetupLink(linkMixedInventory, lblMixedInventoryStatus, capitalizationCheck.MixedCapitalizationSetupComplete);
			SetupLink(linkMarkerInventory, lblMarkerInventoryStatus, capitalizationCheck.UncapitalizedStylesSetupComplete);
			SetupLink(linkPunctuationInventory, lblPunctuationInventoryStatus, capitalizationCheck.SentenceCapitalizationSetupComplete);

			// The button stays disabled until the next project change calls ShowUpdateButton
			// again.
			btnUpdateInventory.Enabled = false;
		}

		/// <summary>
		/// Setups up the given link label and image based on the value of <paramref name="setupComplate"/>.
		/// </summary>
		/// <param name="link"></param>
		/// <param name="statusLabel"></param>
		/// <param name="setupComplate"></param>
		private static void SetupLink(LinkLabel link, Label statusLabel, bool setupComplate)
		{
			// Finished inventories get a disabled link in normal text colour and a checkmark.
			// Pending ones get an active link and a warning image.
			if (setupComplate)
			{
				link.Enabled = false;
				link.DisabledLinkColor = ThemeEx.GetColor(Theme.Current, "text_normal");
				statusLabel.Image = ThemeEx.GetImage(Theme.Current, "Checkmark");
			}
			else
			{
				link.Enabled = true;
				link.LinkColor = ThemeEx.GetColor(Theme.Current, "text_link");
				statusLabel.Image = ThemeEx.GetImage(Theme.Current, "warning");
			}
		}
	#endregion Private methods
	}
}
