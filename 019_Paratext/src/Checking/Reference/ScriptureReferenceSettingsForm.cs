/*
 * Fills a two-tab dialog from a project's settings and book names, and writes them all back when
 * OK is clicked. The constructor needs InitializeComponent to run first, because that call creates
 * the controls and the punctuation text boxes it fills. cmdOK_Click saves the project settings
 * first and the book names second, then closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;

namespace Paratext.Checking.Reference
{
	/// <summary>
	/// Edits how a project writes scripture references: the punctuation between books, chapters and verses, which
	/// book names cross references (\xt) and parallel passages (\r) use, and the names of its books. OK marks the
	/// reference settings as reviewed.
	/// </summary>
	public class ScriptureReferenceSettingsForm : Form
	{
		/// <summary>
		/// Maps each kind of book name to the \toc marker that holds it; for example, ShortName
		/// maps to toc2.
		/// </summary>
		private static readonly Dictionary<BookNameSource, string> tocMarkers = new Dictionary<BookNameSource, string>
		{
			{ BookNameSource.LongName, "toc1" }, { BookNameSource.ShortName, "toc2" }, { BookNameSource.Abbreviation, "toc3" }
		};

		/// <summary>
		/// InitializeComponent pairs this array with its labels array by index, so both must keep
		/// the same order and length.
		/// </summary>
		private static readonly Setting[] punctuationSettings =
		{
			Setting.ChapterVerseSeparator, Setting.RangeIndicator, Setting.SequenceIndicator, Setting.ChapterRangeSeparator,
			Setting.ChapterNumberSeparator, Setting.BookSequenceSeparator, Setting.ReferenceFinalPunctuation, Setting.ReferenceExtraMaterial
		};

		private readonly ScrText scrText;
		/// <summary>
		/// InitializeComponent fills this with one TextBox per entry of punctuationSettings. The
		/// constructor and cmdOK_Click then read and write those boxes by Setting.
		/// </summary>
		private readonly Dictionary<Setting, TextBox> punctuation = new Dictionary<Setting, TextBox>();
		private TabControl tabs;
		private TableLayoutPanel table;
		private CheckBox chkNoSpace;
		private ComboBox cmbXtSource;
		private ComboBox cmbRSource;
		private DataGridView dgvBookNames;
		private Button cmdOK;
		private Button cmdCancel;

		public ScriptureReferenceSettingsForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			// The title text still holds a {0} placeholder at this point, so the project name goes
			// in after localization.
			Text = string.Format(Text, scrText.Name);

			foreach (Setting setting in punctuationSettings)
				punctuation[setting].Text = scrText.Settings.GetSetting(setting);
			chkNoSpace.Checked = scrText.Settings.NoSpaceBetweenBookAndChapter;
			// The combo items stay BookNameSource values. The Format handlers below only change
			// the text shown, so cmdOK_Click can cast SelectedItem straight back to the enum.
			var sources = new object[] { BookNameSource.Abbreviation, BookNameSource.ShortName, BookNameSource.LongName };
			var sourceTexts = new Dictionary<BookNameSource, string> { { BookNameSource.Abbreviation, Localizer.Str("Abbreviation") },
				{ BookNameSource.ShortName, Localizer.Str("Short name") }, { BookNameSource.LongName, Localizer.Str("Long name") } };
			cmbXtSource.Format += (s, e) => e.Value = sourceTexts[(BookNameSource)e.ListItem];
			cmbRSource.Format += (s, e) => e.Value = sourceTexts[(BookNameSource)e.ListItem];
			cmbXtSource.Items.AddRange(sources);
			cmbRSource.Items.AddRange(sources);
			cmbXtSource.SelectedItem = scrText.Settings.XtSource;
			cmbRSource.SelectedItem = scrText.Settings.RSource;

			BookNames names = scrText.BookNames;
			// The grid gets one row per book that is either present or already named, in ascending
			// book-number order. For example, present books {40, 41} and named books {1, 40} give
			// rows 1, 40 and 41.
			foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers.Union(names.GetBookNames().Select(b => b.BookNum)).OrderBy(b => b))
			{
				dgvBookNames.Rows.Add(Canon.BookNumberToId(bookNum), names.GetName(bookNum, BookNameSource.Abbreviation),
					names.GetName(bookNum, BookNameSource.ShortName), names.GetName(bookNum, BookNameSource.LongName));
			}
		}

		/// <summary>Shows the settings of the project (modally, owned by owner when it is a window).</summary>
		public static void DisplayForm(ScrText scrText, IComponent owner)
		{
			using (var form = new ScriptureReferenceSettingsForm(scrText))
				form.ShowDialog(owner as IWin32Window);
		}

		/// <summary>Whether the book has the \toc marker that holds the given kind of book name.</summary>
		public static bool BookContainsTocMarker(ScrText scrText, List<UsfmToken> usfmTokens, int bookNum, BookNameSource source)
		{
			// Returns true when any paragraph token carries the marker mapped from source.
			return usfmTokens.Any(t => t.Type == UsfmTokenType.Paragraph && t.Marker == tocMarkers[source]);
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// Commits any cell still being edited, so its text reaches the loop below.
			dgvBookNames.EndEdit();
			ProjectSettings settings = scrText.Settings;
			foreach (Setting setting in punctuationSettings)
				settings.SetSetting(setting, punctuation[setting].Text);
			settings.NoSpaceBetweenBookAndChapter = chkNoSpace.Checked;
			settings.XtSource = (BookNameSource)cmbXtSource.SelectedItem;
			settings.RSource = (BookNameSource)cmbRSource.SelectedItem;
			settings.ReferenceSettingsHaveBeenReviewed = true;
			scrText.Save();

			foreach (DataGridViewRow row in dgvBookNames.Rows)
			{
				// Column 0 is read-only and holds the book id written by the constructor.
				int bookNum = Canon.BookIdToNumber((string)row.Cells[0].Value);
				// An empty cell reads as null; it is stored as an empty string, and other values
				// are trimmed.
				scrText.BookNames.SetAbbreviation(bookNum, ((string)row.Cells[1].Value ?? "").Trim());
				scrText.BookNames.SetShortName(bookNum, ((string)row.Cells[2].Value ?? "").Trim());
				scrText.BookNames.SetLongName(bookNum, ((string)row.Cells[3].Value ?? "").Trim());
			}
			scrText.BookNames.Save();
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Puts the label in column 0 and the control in column 1 of the next free row, then
		/// increments RowCount. Rows therefore appear in the order of the calls.
		/// </summary>
		private T AddRow<T>(string name, string label, T control) where T : Control
		{
			control.Name = name;
			table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
			table.Controls.Add(control, 1, table.RowCount++);
			return control;
		}

		private void InitializeComponent()
		{
			tabs = new TabControl { Name = "tabs", Location = new Point(12, 12), Size = new Size(560, 340) };
			table = new TableLayoutPanel { Name = "table", ColumnCount = 2, Dock = DockStyle.Fill };
			dgvBookNames = new DataGridView
			{
				Name = "dgvBookNames", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
				RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
			};
			cmdOK = new Button { Name = "cmdOK", Text = "OK", Location = new Point(416, 362) };
			cmdCancel = new Button { Name = "cmdCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(497, 362) };
			cmdOK.Click += cmdOK_Click;
			SuspendLayout();

			string[] labels = { "Chapter-verse separator:", "Verse range indicator:", "Verse sequence indicator:", "Chapter range separator:",
				"Chapter sequence separator:", "Book sequence separator:", "Final punctuation:", "Extra material (e.g. a b):" };
			for (int i = 0; i < punctuationSettings.Length; i++)
				punctuation[punctuationSettings[i]] = AddRow("txt" + punctuationSettings[i], labels[i], new TextBox { Width = 120 });
			chkNoSpace = AddRow("chkNoSpace", "", new CheckBox { Text = "No space between book and chapter", AutoSize = true });
			cmbXtSource = AddRow("cmbXtSource", "Book names in cross references:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160, FormattingEnabled = true });
			cmbRSource = AddRow("cmbRSource", "Book names in parallel passages:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160, FormattingEnabled = true });

			dgvBookNames.Columns.Add("colBook", "Book");
			dgvBookNames.Columns.Add("colAbbreviation", "Abbreviation");
			dgvBookNames.Columns.Add("colShortName", "Short name");
			dgvBookNames.Columns.Add("colLongName", "Long name");
			dgvBookNames.Columns[0].ReadOnly = true;

			var tabPunctuation = new TabPage("Punctuation") { Name = "tabPunctuation" };
			tabPunctuation.Controls.Add(table);
			var tabBookNames = new TabPage("Book names") { Name = "tabBookNames" };
			tabBookNames.Controls.Add(dgvBookNames);
			tabs.TabPages.Add(tabPunctuation);
			tabs.TabPages.Add(tabBookNames);

			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(584, 397);
			Controls.AddRange(new Control[] { tabs, cmdOK, cmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "ScriptureReferenceSettingsForm";
			Text = "Scripture Reference Settings: {0}";
			ResumeLayout(false);
		}
	}
}
