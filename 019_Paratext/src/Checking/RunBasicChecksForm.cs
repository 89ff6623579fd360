/*
 * Shows a dialog in which the user picks basic checks, a project, and either the current book
 * (optionally limited to a chapter range) or a chosen set of passages, and then runs those checks.
 * The constructor builds one checkbox per available check in a two-column grid and restores
 * earlier choices from application settings. Event handlers keep the chapter range ordered, write
 * choices back to settings as they change, and call UpdateState to enable or disable controls. On
 * OK, cmdOK_Click gathers the checked checks and passages, saves settings, and hands them to
 * ParatextRunBasicChecks.Run, setting the OK dialog result only when that returns true. Study
 * Bible projects get an extra "Check in" choice that decides whether the chapter/verse check may
 * run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Help;
using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Filters;
using Paratext.SubsystemInterfaces;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.Themes;
using Paratext.Properties;
using PtxUtils;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.Checking
{
	[Paratext.Base.ParatextWindows.ParatextWMClass]
	public class RunBasicChecksForm : Form
	{
		private IContainer components;
		private GroupBox groupBox1;
		/// <summary>
		/// Books present in the project now selected in uiCurrentText; it is the allowed set for
		/// the book chooser and for summaries, and is replaced when the project changes.
		/// </summary>
		private BookSet availableBooks = new BookSet();
		/// <summary>
		/// Passages used in "Choose Books" mode; it is restored from settings in the constructor
		/// and replaced by the book chooser.
		/// </summary>
		private SelectedPassages selectedBooks;
		private readonly int currentBookNumber;
		/// <summary>
		/// Computed once from the initial project's versification; each chapter combo holds exactly
		/// this many items, so index i means chapter i+1.
		/// </summary>
		private readonly int lastChapterInBook;
		private ITextWindow textForm;
		/// <summary>
		/// Set while GetChapterSettings fills both combos so that their handlers neither clamp nor
		/// save a half-applied range.
		/// </summary>
		private bool initializingChapters;

		/// <summary>
		/// Only instance of each check type that exists for BasicChecks
		/// </summary>
		private readonly List<RunCheckStatus> checkBoxes = new List<RunCheckStatus>();

		GroupBox groupBox3;
		RadioButton rdoCurrentBook;
		RadioButton rdoChooseBooks;
		Button cmdChoose;
		TextBox txtSelectedBooks;
		Label label1;
		TextBox txtCurrentBook;
		public Button cmdCancel;
		public Button cmdOK;
		private HelpBoxControlProxy uiHelpBoxControl;
		private ScrTextComboBox uiCurrentText;
		private TableLayoutPanel layoutPanelChecks;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel mainTableLayoutPanel;
		private Label lblChapterTxt;
		private ComboBox cmbxChapterStart;
		private Label lblTo;
		private ComboBox cmbxChapterEnd;
		private ThemeExtender theme;
		private Label lblSearchText;
		private ComboBox cmbxSearchText;

		/// <summary>
		/// Hidden constructor needed for the designer.
		/// </summary>
		private RunBasicChecksForm()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Constructs a "Run Basic Checks" dialog
		/// </summary>
		/// <param name="scrText">The ScrText that will be checked</param>
		public RunBasicChecksForm(ScrText scrText, int bookNumber, TextForm textForm) : this()
		{
			DialogRestorer.Register(this);
			this.textForm = textForm;
			uiCurrentText.LoadAllScripture();
			uiCurrentText.ScrText = scrText;

			var checksSource = new ChecksDataSource(scrText);
			availableBooks = new BookSet(scrText.Settings.BooksPresentSet);
			currentBookNumber = bookNumber;
			txtCurrentBook.Text = CanonX.BookNumberToName(bookNumber);
			// We can't persist the string in PassageSelection, because
			// this form may need to (one day) run checks on multiple
			// versions for any of several projects.
			string book = Paratext.Properties.Settings.Default.Check_SelectedPassagesSummary;
			// When the saved summary is the all-books message, all books present in this project
			// are selected instead of parsing the saved string, so the selection follows the
			// project's current books.
			selectedBooks = (book == BookSetX.AllBooksMessage)
				? new SelectedPassages(scrText.Settings.BooksPresentSet)
				: SelectedPassages.FromSettingString(Paratext.Properties.Settings.Default.Check_SelectedPassages);
			// An unreadable or missing saved selection falls back to the current book alone.
			if (selectedBooks == null)
			{
				selectedBooks = new SelectedPassages(new BookSet(bookNumber));
			}
			txtSelectedBooks.Text = selectedBooks.Summary(availableBooks);
			rdoCurrentBook.Checked = Paratext.Properties.Settings.Default.Check_CurrentBook;
			rdoChooseBooks.Checked = !Paratext.Properties.Settings.Default.Check_CurrentBook;
			// The schema check is offered only when Shift is exactly the held modifier while the
			// dialog is built; the quotation check is dropped for Study Bible additions or when
			// the project's quote-types check is off.
			var checks = BasicChecks.GetAllChecks().
					// Disable the schema check unless shift is held down
					Where(c => (c.Type != CheckType.Schema || PtxUtils.UI.Winforms.ControlExtensions.PortableModifierKeys == Keys.Shift) &&
						// Disable QuotationCheck for Study Bible and Non-Quote projects
						(c.Type != CheckType.QuotationTypes || (!scrText.Settings.IsStudyBibleAdditions &&
						scrText.Settings.QuoteTypesCheckEnabled))).
				ToArray();
			// Rounds half the count up, so the grid fills column by column: with 7 checks there
			// are 4 rows, column 0 takes rows 0–3 and column 1 takes rows 0–2.
			int rowCount = (checks.Length + 1) / 2;
			layoutPanelChecks.RowCount = rowCount;
			for (var i = 0; i < rowCount; i++)
				layoutPanelChecks.RowStyles.Add(new RowStyle());
			int panel1Column = 0;
			int panel1Row = 0;
			foreach (var scrCheck in checks)
			{
				var checkBox = new CheckBox
				{
					Text = scrCheck.GetLocalizedCheckName(checksSource),
					AutoSize = true,
					Margin = new Padding(2),
				};
				checkBoxes.Add(new RunCheckStatus(checkBox, scrCheck));
				layoutPanelChecks.Controls.Add(checkBox, panel1Column, panel1Row++);
				if (panel1Row >= rowCount) {
					panel1Row = 0;
					panel1Column++;
				}
			}
			// Must follow the loop, because it walks checkBoxes to read each check's saved state.
			RestoreCheckboxSettings();
			
			// A saved chapter range that belongs to another book is reset to -1, which
			// GetChapterSettings treats as the whole book.
			if(Paratext.Properties.Settings.Default.Check_LastBookNum != currentBookNumber)
			{
				Paratext.Properties.Settings.Default.Check_FirstChapter = -1;
				Paratext.Properties.Settings.Default.Check_LastChapter = -1;
			}

			// Called after the checkboxes exist, because it looks up the ChapterVerseCheck
			// checkbox among them.
			UpdateSearchText();

			var verse = new VerseRef(currentBookNumber, 1, 1, scrText.Settings.Versification);
			lastChapterInBook = verse.LastChapter;

			for (int i = 1; i <= lastChapterInBook; i++)
				cmbxChapterStart.Items.Add(i.ToString());
			for (int i = 1; i <= lastChapterInBook; i++)
				cmbxChapterEnd.Items.Add(i.ToString());

			// Must follow filling both combos, otherwise the selected indexes it assigns would be
			// out of range.
			GetChapterSettings();
			UpdateState();
		}

		/// <summary>
		/// -1 means no chapter limit: it is used in "Choose Books" mode or when the whole book is
		/// selected. For a 16-chapter book with indexes 2 and 15 this gives 3 (and LastChapter 16);
		/// with indexes 0 and 15 both give -1.
		/// </summary>
		private int FirstChapter => (!rdoChooseBooks.Checked &&
			(cmbxChapterStart.SelectedIndex != 0 || cmbxChapterEnd.SelectedIndex != lastChapterInBook - 1)) ?
			cmbxChapterStart.SelectedIndex + 1: -1;

		private int LastChapter => (!rdoChooseBooks.Checked &&
			(cmbxChapterStart.SelectedIndex != 0 || cmbxChapterEnd.SelectedIndex != lastChapterInBook - 1)) ?
			cmbxChapterEnd.SelectedIndex + 1: -1;

		/// ------------------------------------------------------------------------------------
		private void cmdChoose_Click(object sender, EventArgs e)
		{
			var chooseBooksHelpText = Localizer.Str("RunBasicChecksForm_2", "Choose the books which will be checked.");
			var choosePriorityHelpText = Localizer.Str("RunBasicChecksForm_3", "Choose the priorities to be checked. Click anywhere in a row to select or deselect that priority. Click the checkbox in the header row to select or deselect all priorities.");
			// The chooser opens preset with the current selection; on OK both the setting string
			// and the summary text are stored, since the constructor compares the summary against
			// the all-books message.
			using (var chooser = new BookChooserForm(Localizer.Str("RunBasicChecksForm_1", "Books to Check"), availableBooks, selectedBooks,
				uiCurrentText.ScrText, false, true))
			{
				chooser.BookHelpText = chooseBooksHelpText;
				chooser.PriorityHelpText = choosePriorityHelpText;
				if (chooser.ShowDialog() == DialogResult.OK)
				{
					selectedBooks = chooser.SelectedPassages;
					txtSelectedBooks.Text = selectedBooks.Summary(availableBooks);
					cmdOK.Enabled = selectedBooks.Count > 0;
					Paratext.Properties.Settings.Default.Check_SelectedPassages = selectedBooks.AsSettingString();
					Paratext.Properties.Settings.Default.Check_SelectedPassagesSummary = txtSelectedBooks.Text;
					// Switches to "Choose Books" mode, which fires rdoCurrentBook_CheckedChanged
					// if the mode changes.
					rdoChooseBooks.Checked = true;
				}
			}
		}

		/// ------------------------------------------------------------------------------------
		private void rdoCurrentBook_CheckedChanged(object sender, EventArgs e)
		{
			// Only this radio button has a handler, but both share one container, so selecting
			// either one fires it.
			Paratext.Properties.Settings.Default.Check_CurrentBook = rdoCurrentBook.Checked;
			UpdateState();
		}

		/// ------------------------------------------------------------------------------------
		private void uiCurrentText_SelectedIndexChanged(object sender, EventArgs e)
		{
			var currentScrText = uiCurrentText.ScrText;
			// A selection showing all books is rebuilt from the new project's books so it still
			// means all of them.
			if (txtSelectedBooks.Text == BookSetX.AllBooksMessage)
			{
				selectedBooks = new SelectedPassages(new BookSet(currentScrText.Settings.BooksPresentSet));
				Paratext.Properties.Settings.Default.Check_SelectedBooks = currentScrText.Settings.BooksPresentSet.Books;
			}
			availableBooks = new BookSet(currentScrText.Settings.BooksPresentSet);
			UpdateSearchText();
		}

		/// ------------------------------------------------------------------------------------
		private void cmdOK_Click(object sender, EventArgs e)
		{
			ScrText currentScrText = uiCurrentText.ScrText;
			// Results for a different project go to a text window for that project, found or
			// created at chapter 1 verse 1 of the current book.
			if (currentScrText != textForm.ScriptureText)
			{
				textForm =
					MainForm.Current.Windows.FindOrCreateTextWindow(currentScrText,
						new VerseRef(currentBookNumber, 1, 1, currentScrText.Settings.Versification), false, true);
			}
			SelectedPassages passages;
			// In current-book mode selectedBooks is ignored, and the chapter limit comes from
			// FirstChapter and LastChapter instead.
			if (rdoCurrentBook.Checked)
			{
				BookSet bookSet = new BookSet();
				bookSet.Add(currentBookNumber);
				passages = new SelectedPassages(bookSet);
			}
			else
			{
				passages = selectedBooks;
			}

			currentScrText.PersistChanges(false);

			// save checkbox settings for next call

			if (rdoCurrentBook.Checked) SaveChapterSettings();
			SaveCheckboxSettings();
			if (cmbxSearchText.Visible)
			{
				Paratext.Properties.Settings.Default.CmbxSearchText_SelectedIndex = cmbxSearchText.SelectedIndex;
			}

			var selectedChecks =
				checkBoxes
				.Where(chk => chk.IsChecked)
				.Select(chk => chk.Check)
				.ToList();
			// The last argument is true only for "Study content only" (index 0). When the combo is
			// hidden and was never set, its index is -1, so false is passed. Usage is tracked and
			// the dialog result is set only when Run reports success; otherwise the dialog stays
			// open.
			if (ParatextRunBasicChecks.Run(selectedChecks, currentScrText, passages, FirstChapter, LastChapter, textForm, cmbxSearchText.SelectedIndex == 0))
			{
				foreach (var check in selectedChecks)
				{
					UsageTracker.TrackUsage("BasicCheck", check.Type.InternalValue, "Run", check.Type.ToLocalizedString());
				}
				DialogResult = DialogResult.OK;
			}
		}

		private void cmbxSearchText_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Guards against the event firing before the constructor has built the checkboxes.
			if (checkBoxes.Count > 0)
			{
				// Non-Study-Bible projects always allow the chapter/verse check; Study Bible
				// projects allow it only for "Base text and study content" (index 1).
				var canChapterVerseCheck =
					!uiCurrentText.ScrText.Settings.IsStudyBibleAdditions ||
					cmbxSearchText.SelectedIndex == 1;
				var chkChapterVerses =
					checkBoxes
					.First(check => check.Check is ChapterVerseCheck)
					.CheckBox;
				chkChapterVerses.Enabled = canChapterVerseCheck;
				// A disabled check is also unchecked so that cmdOK_Click never runs it.
				if (!chkChapterVerses.Enabled) chkChapterVerses.Checked = false;
			}
		}

		private void cmbxChapterStart_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skipped while items are still being added or while GetChapterSettings is setting
			// both combos.
			if (cmbxChapterEnd.Items.Count == 0 || initializingChapters)
				return;

			// Make sure the "start" chapter is not greater than the "end" chapter
			if (cmbxChapterStart.SelectedIndex > cmbxChapterEnd.SelectedIndex)
				cmbxChapterEnd.SelectedIndex = cmbxChapterStart.SelectedIndex;

			SaveChapterSettings();
		}

		private void cmbxChapterEnd_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbxChapterStart.Items.Count == 0 || initializingChapters)
				return;

			// Make sure the "end" chapter is not less than the "start" chapter
			if (cmbxChapterEnd.SelectedIndex < cmbxChapterStart.SelectedIndex)
				cmbxChapterStart.SelectedIndex = cmbxChapterEnd.SelectedIndex;

			SaveChapterSettings();
		}

		/// <summary>
		/// Gets the chapter range from settings. If no valid chapter range is found in settings
		/// (or it's for a different book), it defaults to the whole book.
		/// </summary>
		private void GetChapterSettings()
		{
			// The finally block clears the flag even if assigning an index throws, for example
			// when a saved first chapter is out of range.
			initializingChapters = true;

			try
			{
				// -1 or a last chapter beyond this book selects the whole book. Otherwise saved
				// chapters 3 and 7 become indexes 2 and 6.
				if (Paratext.Properties.Settings.Default.Check_LastChapter > lastChapterInBook ||
					Paratext.Properties.Settings.Default.Check_LastChapter == -1)
				{
					// No valid settings found
					cmbxChapterStart.SelectedIndex = 0;
					cmbxChapterEnd.SelectedIndex = lastChapterInBook - 1;
				}
				else
				{
					cmbxChapterStart.SelectedIndex = Paratext.Properties.Settings.Default.Check_FirstChapter - 1;
					cmbxChapterEnd.SelectedIndex = Paratext.Properties.Settings.Default.Check_LastChapter - 1;
				}
			}
			finally
			{
				initializingChapters = false;
			}
		}

		/// <summary>
		/// Saves the selected range of chapters. Any time whole book is selected,
		/// we save it as no selection.
		/// </summary>
		private void SaveChapterSettings()
		{
			// The whole book is stored as -1/-1, matching the sentinel read by GetChapterSettings
			// and returned by FirstChapter and LastChapter.
			if (cmbxChapterStart.SelectedIndex == 0 && cmbxChapterEnd.SelectedIndex == lastChapterInBook - 1)
			{
				Paratext.Properties.Settings.Default.Check_FirstChapter = -1;
				Paratext.Properties.Settings.Default.Check_LastChapter = -1;
			}
			else
			{
				Paratext.Properties.Settings.Default.Check_FirstChapter = cmbxChapterStart.SelectedIndex + 1;
				Paratext.Properties.Settings.Default.Check_LastChapter = cmbxChapterEnd.SelectedIndex + 1;
			}
		}

		/// <summary>
		/// Enables or disables parts of the UI based on current options
		/// </summary>
		private void UpdateState()
		{
			if (rdoCurrentBook.Checked)
			{
				cmdOK.Enabled = true;
				// A single-chapter book leaves the range pickers disabled, since there is nothing
				// to choose.
				bool enableChapterPicker = lastChapterInBook > 1;
				lblChapterTxt.Enabled = lblTo.Enabled = cmbxChapterStart.Enabled = cmbxChapterEnd.Enabled =
					enableChapterPicker;
			}
			else
			{
				// "Choose Books" mode needs at least one selected passage before OK is enabled.
				cmdOK.Enabled = (selectedBooks.Count > 0);
				lblChapterTxt.Enabled = lblTo.Enabled = cmbxChapterStart.Enabled = cmbxChapterEnd.Enabled = false;
			}
		}

		private void UpdateSearchText()
		{
			var isStudyBible = uiCurrentText.ScrText.Settings.IsStudyBibleAdditions;
			lblSearchText.Visible = isStudyBible;
			cmbxSearchText.Visible = isStudyBible;
			if (!isStudyBible)
				return;
			// The saved index is applied only for Study Bible projects; for others the label and
			// combo are simply hidden.
			cmbxSearchText.SelectedIndex = Paratext.Properties.Settings.Default.CmbxSearchText_SelectedIndex;
			if (cmbxSearchText.SelectedIndex == 0 && checkBoxes.Count > 0)
			{
				// can only check chapter/verses if we're checking the base text (adaption)
				// and if we're checking the base text we can't check the adaptation
				var chkChapterVerses =
					checkBoxes
					.First(check => check.Check is ChapterVerseCheck)
					.CheckBox;
				chkChapterVerses.Enabled = false;
				chkChapterVerses.Checked = false;
			}
		}


		/// ------------------------------------------------------------------------------------
		private void RestoreCheckboxSettings()
		{
			foreach (var ctrl in checkBoxes)
			{
				// Each check stores its state under its own settings key, and the cast expects
				// that setting to hold a bool.
				ctrl.CheckBox.Checked = (bool)Paratext.Properties.Settings.Default[ctrl.Check.CheckMarkSettingsKey];
			}
		}

		/// ------------------------------------------------------------------------------------
		private void SaveCheckboxSettings()
		{
			foreach (var ctrl in checkBoxes)
			{
				Paratext.Properties.Settings.Default[ctrl.Check.CheckMarkSettingsKey] = ctrl.IsChecked;
			}
		}

		/// <summary>
		/// Pairs each generated checkbox with the check it runs; IsChecked reads the checkbox live,
		/// so no separate state is kept.
		/// </summary>
		private sealed class RunCheckStatus
		{
			public RunCheckStatus(CheckBox checkBox, ScriptureCheckBase scrCheck)
			{
				CheckBox = checkBox;
				Check = scrCheck;
			}

			public CheckBox CheckBox { get; }
			public bool IsChecked => CheckBox.Checked;
			public ScriptureCheckBase Check { get; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on an explicit dispose and only when the designer
			// created it.
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the fixed layout and wires the event handlers. The order of the cmbxSearchText
		/// items gives indexes 0 and 1 the meanings used in cmdOK_Click, UpdateSearchText and
		/// cmbxSearchText_SelectedIndexChanged.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunBasicChecksForm));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.layoutPanelChecks = new System.Windows.Forms.TableLayoutPanel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblSearchText = new System.Windows.Forms.Label();
			this.rdoChooseBooks = new System.Windows.Forms.RadioButton();
			this.txtSelectedBooks = new System.Windows.Forms.TextBox();
			this.txtCurrentBook = new System.Windows.Forms.TextBox();
			this.lblChapterTxt = new System.Windows.Forms.Label();
			this.cmbxChapterStart = new System.Windows.Forms.ComboBox();
			this.lblTo = new System.Windows.Forms.Label();
			this.cmbxChapterEnd = new System.Windows.Forms.ComboBox();
			this.cmdChoose = new System.Windows.Forms.Button();
			this.cmbxSearchText = new System.Windows.Forms.ComboBox();
			this.rdoCurrentBook = new System.Windows.Forms.RadioButton();
			this.mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.uiCurrentText = new Paratext.Base.ScrTextComboBox();
			this.uiHelpBoxControl = new Paratext.Base.Help.HelpBoxControlProxy();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.mainTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.AutoSize = true;
			this.mainTableLayoutPanel.SetColumnSpan(this.groupBox1, 4);
			this.groupBox1.Controls.Add(this.layoutPanelChecks);
			this.groupBox1.Font = new System.Drawing.Font("Arial", 8F);
			this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.groupBox1.Location = new System.Drawing.Point(7, 34);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(6);
			this.groupBox1.Size = new System.Drawing.Size(560, 150);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Check";
			this.theme.SetThemeForeColor(this.groupBox1, "text_normal");
			// 
			// layoutPanelChecks
			// 
			this.layoutPanelChecks.AutoSize = true;
			this.layoutPanelChecks.ColumnCount = 2;
			this.layoutPanelChecks.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.layoutPanelChecks.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.layoutPanelChecks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutPanelChecks.Location = new System.Drawing.Point(6, 19);
			this.layoutPanelChecks.Name = "layoutPanelChecks";
			this.layoutPanelChecks.RowCount = 1;
			this.layoutPanelChecks.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanelChecks.Size = new System.Drawing.Size(548, 125);
			this.layoutPanelChecks.TabIndex = 16;
			this.theme.SetThemeForeColor(this.layoutPanelChecks, "text_normal");
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox3.AutoSize = true;
			this.groupBox3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.mainTableLayoutPanel.SetColumnSpan(this.groupBox3, 4);
			this.groupBox3.Controls.Add(this.tableLayoutPanel1);
			this.groupBox3.Location = new System.Drawing.Point(6, 189);
			this.groupBox3.Margin = new System.Windows.Forms.Padding(2);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Padding = new System.Windows.Forms.Padding(2);
			this.groupBox3.Size = new System.Drawing.Size(562, 102);
			this.groupBox3.TabIndex = 25;
			this.groupBox3.TabStop = false;
			this.theme.SetThemeForeColor(this.groupBox3, "text_normal");
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 6;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.lblSearchText, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.rdoChooseBooks, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.txtSelectedBooks, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.txtCurrentBook, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblChapterTxt, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.cmbxChapterStart, 3, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblTo, 4, 1);
			this.tableLayoutPanel1.Controls.Add(this.cmbxChapterEnd, 5, 1);
			this.tableLayoutPanel1.Controls.Add(this.cmdChoose, 4, 2);
			this.tableLayoutPanel1.Controls.Add(this.cmbxSearchText, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.rdoCurrentBook, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 15);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(558, 85);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// lblSearchText
			// 
			this.lblSearchText.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.lblSearchText.AutoSize = true;
			this.lblSearchText.Location = new System.Drawing.Point(44, 7);
			this.lblSearchText.Name = "lblSearchText";
			this.lblSearchText.Size = new System.Drawing.Size(52, 13);
			this.lblSearchText.TabIndex = 0;
			this.lblSearchText.Text = "Check in:";
			this.theme.SetThemeForeColor(this.lblSearchText, "text_normal");
			// 
			// rdoChooseBooks
			// 
			this.rdoChooseBooks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.rdoChooseBooks.AutoSize = true;
			this.rdoChooseBooks.Font = new System.Drawing.Font("Arial", 8F);
			this.rdoChooseBooks.Location = new System.Drawing.Point(2, 60);
			this.rdoChooseBooks.Margin = new System.Windows.Forms.Padding(2);
			this.rdoChooseBooks.Name = "rdoChooseBooks";
			this.rdoChooseBooks.Size = new System.Drawing.Size(95, 18);
			this.rdoChooseBooks.TabIndex = 26;
			this.rdoChooseBooks.Text = "Choose Books";
			this.theme.SetThemeForeColor(this.rdoChooseBooks, "text_normal");
			this.rdoChooseBooks.UseVisualStyleBackColor = true;
			// 
			// txtSelectedBooks
			// 
			this.txtSelectedBooks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtSelectedBooks.BackColor = System.Drawing.SystemColors.ControlLight;
			this.tableLayoutPanel1.SetColumnSpan(this.txtSelectedBooks, 3);
			this.txtSelectedBooks.Location = new System.Drawing.Point(101, 57);
			this.txtSelectedBooks.Margin = new System.Windows.Forms.Padding(2);
			this.txtSelectedBooks.Multiline = true;
			this.txtSelectedBooks.Name = "txtSelectedBooks";
			this.txtSelectedBooks.ReadOnly = true;
			this.txtSelectedBooks.Size = new System.Drawing.Size(371, 25);
			this.txtSelectedBooks.TabIndex = 27;
			this.txtSelectedBooks.Text = "All available books";
			this.theme.SetThemeForeColor(this.txtSelectedBooks, "text_normal");
			// 
			// txtCurrentBook
			// 
			this.txtCurrentBook.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtCurrentBook.BackColor = System.Drawing.SystemColors.ControlLight;
			this.txtCurrentBook.Location = new System.Drawing.Point(101, 32);
			this.txtCurrentBook.Margin = new System.Windows.Forms.Padding(2);
			this.txtCurrentBook.Multiline = true;
			this.txtCurrentBook.Name = "txtCurrentBook";
			this.txtCurrentBook.ReadOnly = true;
			this.txtCurrentBook.Size = new System.Drawing.Size(265, 17);
			this.txtCurrentBook.TabIndex = 29;
			this.txtCurrentBook.Text = "1 Corinthians";
			this.theme.SetThemeForeColor(this.txtCurrentBook, "text_normal");
			// 
			// lblChapterTxt
			// 
			this.lblChapterTxt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblChapterTxt.AutoSize = true;
			this.lblChapterTxt.Location = new System.Drawing.Point(371, 34);
			this.lblChapterTxt.Name = "lblChapterTxt";
			this.lblChapterTxt.Size = new System.Drawing.Size(49, 13);
			this.lblChapterTxt.TabIndex = 30;
			this.lblChapterTxt.Text = "Chapters";
			this.theme.SetThemeForeColor(this.lblChapterTxt, "text_normal");
			// 
			// cmbxChapterStart
			// 
			this.cmbxChapterStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbxChapterStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbxChapterStart.FormattingEnabled = true;
			this.cmbxChapterStart.Location = new System.Drawing.Point(426, 30);
			this.cmbxChapterStart.Name = "cmbxChapterStart";
			this.cmbxChapterStart.Size = new System.Drawing.Size(45, 21);
			this.cmbxChapterStart.TabIndex = 31;
			this.theme.SetThemeForeColor(this.cmbxChapterStart, "text_normal");
			this.cmbxChapterStart.SelectedIndexChanged += new System.EventHandler(this.cmbxChapterStart_SelectedIndexChanged);
			// 
			// lblTo
			// 
			this.lblTo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblTo.AutoSize = true;
			this.lblTo.Location = new System.Drawing.Point(477, 34);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(16, 13);
			this.lblTo.TabIndex = 32;
			this.lblTo.Text = "to";
			this.theme.SetThemeForeColor(this.lblTo, "text_normal");
			// 
			// cmbxChapterEnd
			// 
			this.cmbxChapterEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbxChapterEnd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbxChapterEnd.FormattingEnabled = true;
			this.cmbxChapterEnd.Location = new System.Drawing.Point(499, 30);
			this.cmbxChapterEnd.Name = "cmbxChapterEnd";
			this.cmbxChapterEnd.Size = new System.Drawing.Size(56, 21);
			this.cmbxChapterEnd.TabIndex = 33;
			this.theme.SetThemeForeColor(this.cmbxChapterEnd, "text_normal");
			this.cmbxChapterEnd.SelectedIndexChanged += new System.EventHandler(this.cmbxChapterEnd_SelectedIndexChanged);
			// 
			// cmdChoose
			// 
			this.cmdChoose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdChoose.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.cmdChoose, 2);
			this.cmdChoose.Location = new System.Drawing.Point(476, 56);
			this.cmdChoose.Margin = new System.Windows.Forms.Padding(2);
			this.cmdChoose.Name = "cmdChoose";
			this.cmdChoose.Size = new System.Drawing.Size(80, 27);
			this.cmdChoose.TabIndex = 28;
			this.cmdChoose.Text = "Choose...";
			this.theme.SetThemeForeColor(this.cmdChoose, "text_normal");
			this.cmdChoose.UseVisualStyleBackColor = false;
			this.cmdChoose.Click += new System.EventHandler(this.cmdChoose_Click);
			// 
			// cmbxSearchText
			// 
			this.cmbxSearchText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbxSearchText.BackColor = System.Drawing.SystemColors.Window;
			this.cmbxSearchText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbxSearchText.FormattingEnabled = true;
			this.cmbxSearchText.Items.AddRange(new object[] {
            "Study content only",
            "Base text and study content"});
			this.cmbxSearchText.Location = new System.Drawing.Point(102, 3);
			this.cmbxSearchText.Name = "cmbxSearchText";
			this.cmbxSearchText.Size = new System.Drawing.Size(263, 21);
			this.cmbxSearchText.TabIndex = 34;
			this.theme.SetThemeForeColor(this.cmbxSearchText, "text_normal");
			this.cmbxSearchText.SelectedIndexChanged += new System.EventHandler(this.cmbxSearchText_SelectedIndexChanged);
			// 
			// rdoCurrentBook
			// 
			this.rdoCurrentBook.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.rdoCurrentBook.AutoSize = true;
			this.rdoCurrentBook.Checked = true;
			this.rdoCurrentBook.Font = new System.Drawing.Font("Arial", 8F);
			this.rdoCurrentBook.Location = new System.Drawing.Point(2, 31);
			this.rdoCurrentBook.Margin = new System.Windows.Forms.Padding(2);
			this.rdoCurrentBook.Name = "rdoCurrentBook";
			this.rdoCurrentBook.Size = new System.Drawing.Size(95, 18);
			this.rdoCurrentBook.TabIndex = 25;
			this.rdoCurrentBook.TabStop = true;
			this.rdoCurrentBook.Text = "Current Book";
			this.theme.SetThemeForeColor(this.rdoCurrentBook, "text_normal");
			this.rdoCurrentBook.UseVisualStyleBackColor = true;
			this.rdoCurrentBook.CheckedChanged += new System.EventHandler(this.rdoCurrentBook_CheckedChanged);
			// 
			// mainTableLayoutPanel
			// 
			this.mainTableLayoutPanel.AutoSize = true;
			this.mainTableLayoutPanel.ColumnCount = 5;
			this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.mainTableLayoutPanel.Controls.Add(this.label1, 0, 0);
			this.mainTableLayoutPanel.Controls.Add(this.uiCurrentText, 1, 0);
			this.mainTableLayoutPanel.Controls.Add(this.groupBox1, 0, 1);
			this.mainTableLayoutPanel.Controls.Add(this.groupBox3, 0, 2);
			this.mainTableLayoutPanel.Controls.Add(this.uiHelpBoxControl, 0, 3);
			this.mainTableLayoutPanel.Controls.Add(this.cmdCancel, 3, 4);
			this.mainTableLayoutPanel.Controls.Add(this.cmdOK, 2, 4);
			this.mainTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.mainTableLayoutPanel.MinimumSize = new System.Drawing.Size(563, 383);
			this.mainTableLayoutPanel.Name = "mainTableLayoutPanel";
			this.mainTableLayoutPanel.Padding = new System.Windows.Forms.Padding(4);
			this.mainTableLayoutPanel.RowCount = 5;
			this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.mainTableLayoutPanel.Size = new System.Drawing.Size(584, 411);
			this.mainTableLayoutPanel.TabIndex = 0;
			this.theme.SetThemeForeColor(this.mainTableLayoutPanel, "text_normal");
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Arial", 8F);
			this.label1.Location = new System.Drawing.Point(7, 8);
			this.label1.Name = "label1";
			this.label1.Padding = new System.Windows.Forms.Padding(1, 5, 1, 0);
			this.label1.Size = new System.Drawing.Size(42, 19);
			this.label1.TabIndex = 27;
			this.label1.Text = "Project";
			this.theme.SetThemeForeColor(this.label1, "text_normal");
			// 
			// uiCurrentText
			// 
			this.uiCurrentText.AllowNone = false;
			this.uiCurrentText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.mainTableLayoutPanel.SetColumnSpan(this.uiCurrentText, 3);
			this.uiCurrentText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.uiCurrentText.FormattingEnabled = true;
			this.uiCurrentText.Location = new System.Drawing.Point(55, 7);
			this.uiCurrentText.Name = "uiCurrentText";
			this.uiCurrentText.Size = new System.Drawing.Size(512, 21);
			this.uiCurrentText.TabIndex = 31;
			this.theme.SetThemeForeColor(this.uiCurrentText, "text_normal");
			this.uiCurrentText.SelectedIndexChanged += new System.EventHandler(this.uiCurrentText_SelectedIndexChanged);
			// 
			// uiHelpBoxControl
			// 
			this.uiHelpBoxControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.uiHelpBoxControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mainTableLayoutPanel.SetColumnSpan(this.uiHelpBoxControl, 4);
			this.uiHelpBoxControl.Text = resources.GetString("uiHelpBoxControl.HelpText");
			this.uiHelpBoxControl.Hidden = false;
			this.uiHelpBoxControl.Location = new System.Drawing.Point(6, 295);
			this.uiHelpBoxControl.Margin = new System.Windows.Forms.Padding(2);
			this.uiHelpBoxControl.Name = "uiHelpBoxControl";
			this.uiHelpBoxControl.Padding = new System.Windows.Forms.Padding(2);
			this.uiHelpBoxControl.Size = new System.Drawing.Size(562, 80);
			this.uiHelpBoxControl.TabIndex = 30;
			// 
			// cmdCancel
			// 
			this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
			this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Font = new System.Drawing.Font("Arial", 8F);
			this.cmdCancel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cmdCancel.Location = new System.Drawing.Point(479, 379);
			this.cmdCancel.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cmdCancel.Size = new System.Drawing.Size(91, 26);
			this.cmdCancel.TabIndex = 28;
			this.cmdCancel.Text = "&Cancel";
			this.theme.SetThemeForeColor(this.cmdCancel, "text_normal");
			this.cmdCancel.UseVisualStyleBackColor = false;
			// 
			// cmdOK
			// 
			this.cmdOK.BackColor = System.Drawing.SystemColors.Control;
			this.cmdOK.Cursor = System.Windows.Forms.Cursors.Default;
			this.cmdOK.Font = new System.Drawing.Font("Arial", 8F);
			this.cmdOK.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cmdOK.Location = new System.Drawing.Point(384, 379);
			this.cmdOK.Margin = new System.Windows.Forms.Padding(2);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cmdOK.Size = new System.Drawing.Size(91, 26);
			this.cmdOK.TabIndex = 27;
			this.cmdOK.Text = "&OK";
			this.theme.SetThemeForeColor(this.cmdOK, "text_normal");
			this.cmdOK.UseVisualStyleBackColor = false;
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// RunBasicChecksForm
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(584, 411);
			this.Controls.Add(this.mainTableLayoutPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(584, 460);
			this.Name = "RunBasicChecksForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Run Basic Checks";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.mainTableLayoutPanel.ResumeLayout(false);
			this.mainTableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

	}
}
