/*
 * Shows a dialog for writing interlinear glosses into a destination project over one of four
 * scopes: the current verse, chapter or book, or all books. The constructor labels the scope
 * buttons from the current reference and restores the last chosen scope from a memento. On Output,
 * cmdOK_Click checks the destination, saves the scope and runs ExportGlosses inside a progress
 * wrapper. On success it opens the destination text, reports success and saves a changed
 * export-on-approve setting.
 */
using NetLoc;
using Paratext.Base;
using Paratext.Base.Help;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Interlinear;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using SIL.Scripture;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Paratext.Interlinear
{
	[ParatextWMClass]
	public class ExportForm : Form
	{
		private readonly InterlinearSetup setup;
		private readonly VerseRef curRef;
		private readonly InterlinearExportFormMemento memento;
		private readonly InterlinearVerseCreator verseCreator;
		private readonly VerseDataStorage verseDataStorage;
		private readonly ScrText prjText;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		public Button cmdCancel;
		private HelpBoxControlProxy helpBoxControl1;
		public Button cmdOK;
		private Panel panel1;
		private TableLayoutPanel tableLayoutPanel2;
		private RadioButton uiCurrentBook;
		private RadioButton uiCurrentChapter;
		private GroupBox groupBox1;
		private FlowLayoutPanel flowLayoutPanel1;
		private RadioButton uiCurrentVerse;
		private RadioButton uiAllBooks;
		private CheckBox uiExportOnApprove;
		private ThemeExtender theme;

		/// <summary>
		/// The chosen value is stored in InterlinearExportFormMemento and selects which
		/// InterlinearExporter method ExportGlosses calls.
		/// </summary>
		public enum Scopes
		{
			All,
			Book,
			Chapter,
			Verse
		};

		public ExportForm(ScrText prjText, InterlinearSetup setup, InterlinearVerseCreator verseCreator,
			VerseDataStorage verseDataStorage, VerseRef curRef) :
			this()
		{
			this.setup = setup;
			this.verseCreator = verseCreator;
			this.verseDataStorage = verseDataStorage;
			this.curRef = curRef.Clone();
			this.prjText = prjText;
			// Each label gets its location appended, so a reference in chapter 3, verse 16 of a
			// book gives " (Book 3)" on the chapter button.
			uiCurrentBook.Text += string.Format(" ({0})", VerseRefX.LocalizedBook(curRef));
			uiCurrentChapter.Text += string.Format(" ({0} {1})", VerseRefX.LocalizedBook(curRef), curRef.Chapter);
			uiCurrentVerse.Text += string.Format(" ({0} {1}:{2})", VerseRefX.LocalizedBook(curRef), curRef.Chapter, curRef.Verse);
			memento = MementoUI.Get<InterlinearExportFormMemento>(this);
			// If the stored scope matches none of these values, no button is checked and
			// cmdOK_Click later returns without exporting.
			if (memento.Scope == Scopes.Chapter)
				uiCurrentChapter.Checked = true;
			else if (memento.Scope == Scopes.Book)
				uiCurrentBook.Checked = true;
			else if (memento.Scope == Scopes.Verse)
				uiCurrentVerse.Checked = true;
			else if (memento.Scope == Scopes.All)
				uiAllBooks.Checked = true;
			uiExportOnApprove.Checked = setup.ExportOnApprove;
			// This replaces the designer's placeholder text with a localized label naming the
			// destination project.
			uiExportOnApprove.Text = string.Format(Localizer.Str("ExportForm_1", "Automatically output verses when approved to {0}"), setup.ExportScrTextName);
			Text += " " + setup.ExportScrTextName;
		}

		private ExportForm()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// The destination is looked up by id each time Output is pressed, so a project removed
			// after the dialog opened is reported here.
			var exportText = ScrTextCollection.FindById(setup.ExportScrTextId);
			if (exportText == null)
			{
				Alert.Show(Localizer.Str("ExportForm_2", "Destination text is not available"),
					Localizer.Str("ExportForm_3", "Paratext"));
				return;
			}
			if (!exportText.Settings.Editable)
			{
				Alert.Show(Localizer.Str("ExportForm_4", "Destination text is not editable"),
					Localizer.Str("ExportForm_5", "Paratext"));
				return;
			}
			// A versification mismatch only asks for confirmation; any answer other than OK leaves
			// the dialog open with nothing exported.
			if (exportText.Settings.Versification != prjText.Settings.Versification &&
				Alert.Show(Localizer.Str("ExportForm_6", "Source and destination have different versifications. Continue?"),
					Localizer.Str("ExportForm_7", "Paratext"), AlertButtons.OKCancel, AlertLevel.Warning) != AlertResult.OK)
			{
				return;
			}

			Scopes scope;

			if (uiCurrentBook.Checked)
				scope = Scopes.Book;
			else if (uiCurrentChapter.Checked)
				scope = Scopes.Chapter;
			else if (uiCurrentVerse.Checked)
				scope = Scopes.Verse;
			else if (uiAllBooks.Checked)
				scope = Scopes.All;
			else
				return;
			// The scope is saved before exporting, so it is remembered even when the export fails
			// or is cancelled.
			memento.Scope = scope;
			MementoUI.Set(this, memento);
			bool oldExportOnApprove = setup.ExportOnApprove;
			// The in-memory setup flag changes here, before the export; the InterlinearSetups
			// store is updated further down only after a successful export.
			setup.ExportOnApprove = uiExportOnApprove.Checked;
			// A false result, from failure or cancellation, returns while the dialog is still open
			// and shows no success message.
			if (!ExportGlosses(exportText, curRef, scope))
				return;
			MainForm.Current.Windows.FindOrCreateTextWindow(exportText, new VerseRef(), false, true);
			Alert.Show(this, Localizer.Str("ExportForm_8", "Export successful"), Localizer.Str("ExportForm_9", "Paratext"));
			if (uiExportOnApprove.Checked != oldExportOnApprove)
			{
				setup.ExportOnApprove = uiExportOnApprove.Checked;
				var setups = new InterlinearSetups(prjText);
				setups.UpdateSetup(setup, setup);
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Returns the exporter's result for the chosen scope, or false when the user cancels the
		/// progress display.
		/// </summary>
		private bool ExportGlosses(ScrText exportText, VerseRef verseRef, Scopes scope)
		{
			var exportableUsfmCreator = new ExportableUsfmCreator(exportText, prjText.DefaultStylesheet, verseCreator, verseDataStorage);
			var exporter = new InterlinearExporter(prjText, exportText, exportableUsfmCreator);
			try
			{
				var success = false;
				ProgressUtils.ExecuteOnSameThread(
					Localizer.Str("ExportForm_10", "Exporting").Fmt(VerseRefX.LocalizedBook(verseRef)),
					CancelModes.CancelWithoutPrompt, () =>
					{
						// A scope outside these cases leaves success false.
						switch (scope)
						{
							case Scopes.Verse:
								success = exporter.ExportVerse(verseRef);
								break;
							case Scopes.Chapter:
								success = exporter.ExportChapter(verseRef);
								break;
							case Scopes.Book:
								success = exporter.ExportBook(verseRef);
								break;
							case Scopes.All:
								success = exporter.ExportAll();
								break;
						}
					});
				return success;
			}
			catch (ProgressCancelledException)
			{
				// User canceled export
				return false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(ExportForm));
			tableLayoutPanel1 = new TableLayoutPanel();
			cmdCancel = new Button();
			helpBoxControl1 = new HelpBoxControlProxy();
			cmdOK = new Button();
			panel1 = new Panel();
			tableLayoutPanel2 = new TableLayoutPanel();
			groupBox1 = new GroupBox();
			flowLayoutPanel1 = new FlowLayoutPanel();
			uiCurrentBook = new RadioButton();
			uiCurrentChapter = new RadioButton();
			uiCurrentVerse = new RadioButton();
			uiAllBooks = new RadioButton();
			uiExportOnApprove = new CheckBox();
			theme = new ThemeExtender();
			tableLayoutPanel1.SuspendLayout();
			panel1.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			groupBox1.SuspendLayout();
			flowLayoutPanel1.SuspendLayout();
			((ISupportInitialize)theme).BeginInit();
			SuspendLayout();
			//
			// tableLayoutPanel1
			//
			tableLayoutPanel1.ColumnCount = 3;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.Controls.Add(cmdCancel, 2, 2);
			tableLayoutPanel1.Controls.Add(helpBoxControl1, 0, 1);
			tableLayoutPanel1.Controls.Add(cmdOK, 1, 2);
			tableLayoutPanel1.Controls.Add(panel1, 0, 0);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Margin = new Padding(2);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 3;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.Size = new Size(499, 241);
			tableLayoutPanel1.TabIndex = 0;
			theme.SetThemeForeColor(tableLayoutPanel1, "text_normal");
			//
			// cmdCancel
			//
			cmdCancel.AutoSize = true;
			cmdCancel.BackColor = SystemColors.Control;
			cmdCancel.Cursor = Cursors.Default;
			cmdCancel.DialogResult = DialogResult.Cancel;
			cmdCancel.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
			cmdCancel.ForeColor = SystemColors.ControlText;
			cmdCancel.Location = new Point(416, 215);
			cmdCancel.Margin = new Padding(2);
			cmdCancel.Name = "cmdCancel";
			cmdCancel.RightToLeft = RightToLeft.No;
			cmdCancel.Size = new Size(81, 24);
			cmdCancel.TabIndex = 3;
			cmdCancel.Text = "Cancel";
			theme.SetThemeForeColor(cmdCancel, "text_normal");
			cmdCancel.UseVisualStyleBackColor = false;
			//
			// helpBoxControl1
			//
			helpBoxControl1.BorderStyle = BorderStyle.FixedSingle;
			tableLayoutPanel1.SetColumnSpan(helpBoxControl1, 3);
			helpBoxControl1.Dock = DockStyle.Fill;
			helpBoxControl1.Text = "Writes glossed verses to the selected destination project along with USFM markers.";
			helpBoxControl1.Hidden = false;
			helpBoxControl1.Location = new Point(2, 123);
			helpBoxControl1.Margin = new Padding(2);
			helpBoxControl1.Name = "helpBoxControl1";
			helpBoxControl1.Size = new Size(495, 88);
			helpBoxControl1.TabIndex = 1;
			//
			// cmdOK
			//
			cmdOK.AutoSize = true;
			cmdOK.BackColor = SystemColors.Control;
			cmdOK.Cursor = Cursors.Default;
			cmdOK.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
			cmdOK.ForeColor = SystemColors.ControlText;
			cmdOK.Location = new Point(331, 215);
			cmdOK.Margin = new Padding(2);
			cmdOK.Name = "cmdOK";
			cmdOK.RightToLeft = RightToLeft.No;
			cmdOK.Size = new Size(81, 24);
			cmdOK.TabIndex = 2;
			cmdOK.Text = "Output";
			theme.SetThemeForeColor(cmdOK, "text_normal");
			cmdOK.UseVisualStyleBackColor = false;
			cmdOK.Click += cmdOK_Click;
			//
			// panel1
			//
			panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel1.SetColumnSpan(panel1, 3);
			panel1.Controls.Add(tableLayoutPanel2);
			panel1.Location = new Point(2, 2);
			panel1.Margin = new Padding(2);
			panel1.Name = "panel1";
			panel1.Size = new Size(495, 117);
			panel1.TabIndex = 29;
			theme.SetThemeForeColor(panel1, "text_normal");
			//
			// tableLayoutPanel2
			//
			tableLayoutPanel2.ColumnCount = 3;
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.Controls.Add(groupBox1, 0, 0);
			tableLayoutPanel2.Controls.Add(uiExportOnApprove, 0, 2);
			tableLayoutPanel2.Dock = DockStyle.Fill;
			tableLayoutPanel2.Location = new Point(0, 0);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.RowCount = 4;
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			tableLayoutPanel2.Size = new Size(495, 117);
			tableLayoutPanel2.TabIndex = 0;
			theme.SetThemeForeColor(tableLayoutPanel2, "text_normal");
			//
			// groupBox1
			//
			groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			groupBox1.AutoSize = true;
			tableLayoutPanel2.SetColumnSpan(groupBox1, 3);
			groupBox1.Controls.Add(flowLayoutPanel1);
			groupBox1.Location = new Point(3, 3);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(489, 42);
			groupBox1.TabIndex = 6;
			groupBox1.TabStop = false;
			groupBox1.Text = "Range to output";
			theme.SetThemeForeColor(groupBox1, "text_normal");
			//
			// flowLayoutPanel1
			//
			flowLayoutPanel1.AutoSize = true;
			flowLayoutPanel1.Controls.Add(uiCurrentBook);
			flowLayoutPanel1.Controls.Add(uiCurrentChapter);
			flowLayoutPanel1.Controls.Add(uiCurrentVerse);
			flowLayoutPanel1.Controls.Add(uiAllBooks);
			flowLayoutPanel1.Dock = DockStyle.Fill;
			flowLayoutPanel1.Location = new Point(3, 16);
			flowLayoutPanel1.Name = "flowLayoutPanel1";
			flowLayoutPanel1.Size = new Size(483, 23);
			flowLayoutPanel1.TabIndex = 0;
			theme.SetThemeForeColor(flowLayoutPanel1, "text_normal");
			//
			// uiCurrentBook
			//
			uiCurrentBook.AutoSize = true;
			uiCurrentBook.Location = new Point(3, 3);
			uiCurrentBook.Name = "uiCurrentBook";
			uiCurrentBook.Size = new Size(87, 17);
			uiCurrentBook.TabIndex = 0;
			uiCurrentBook.TabStop = true;
			uiCurrentBook.Text = "Current Book";
			theme.SetThemeForeColor(uiCurrentBook, "text_normal");
			uiCurrentBook.UseVisualStyleBackColor = true;
			//
			// uiCurrentChapter
			//
			uiCurrentChapter.AutoSize = true;
			uiCurrentChapter.Location = new Point(96, 3);
			uiCurrentChapter.Name = "uiCurrentChapter";
			uiCurrentChapter.Size = new Size(99, 17);
			uiCurrentChapter.TabIndex = 1;
			uiCurrentChapter.TabStop = true;
			uiCurrentChapter.Text = "Current Chapter";
			theme.SetThemeForeColor(uiCurrentChapter, "text_normal");
			uiCurrentChapter.UseVisualStyleBackColor = true;
			//
			// uiCurrentVerse
			//
			uiCurrentVerse.AutoSize = true;
			uiCurrentVerse.Location = new Point(201, 3);
			uiCurrentVerse.Name = "uiCurrentVerse";
			uiCurrentVerse.Size = new Size(89, 17);
			uiCurrentVerse.TabIndex = 2;
			uiCurrentVerse.TabStop = true;
			uiCurrentVerse.Text = "Current Verse";
			theme.SetThemeForeColor(uiCurrentVerse, "text_normal");
			uiCurrentVerse.UseVisualStyleBackColor = true;
			//
			// uiAllBooks
			//
			uiAllBooks.AutoSize = true;
			uiAllBooks.Location = new Point(296, 3);
			uiAllBooks.Name = "uiAllBooks";
			uiAllBooks.Size = new Size(69, 17);
			uiAllBooks.TabIndex = 3;
			uiAllBooks.TabStop = true;
			uiAllBooks.Text = "All Books";
			theme.SetThemeForeColor(uiAllBooks, "text_normal");
			uiAllBooks.UseVisualStyleBackColor = true;
			//
			// uiExportOnApprove
			//
			uiExportOnApprove.AutoSize = true;
			tableLayoutPanel2.SetColumnSpan(uiExportOnApprove, 3);
			uiExportOnApprove.Location = new Point(3, 71);
			uiExportOnApprove.Name = "uiExportOnApprove";
			uiExportOnApprove.Padding = new Padding(15, 0, 0, 0);
			uiExportOnApprove.Size = new Size(180, 17);
			uiExportOnApprove.TabIndex = 7;
			uiExportOnApprove.Text = "# replace me (do not localize)";
			theme.SetThemeForeColor(uiExportOnApprove, "text_normal");
			uiExportOnApprove.UseVisualStyleBackColor = true;
			//
			// ExportForm
			//
			AcceptButton = cmdOK;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cmdCancel;
			ClientSize = new Size(700, 241);
			Controls.Add(tableLayoutPanel1);
			Icon = (Icon)resources.GetObject("$this.Icon");
			MinimumSize = new Size(550, 241);
			Name = "ExportForm";
			Text = "Output range to";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			panel1.ResumeLayout(false);
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			flowLayoutPanel1.ResumeLayout(false);
			flowLayoutPanel1.PerformLayout();
			((ISupportInitialize)theme).EndInit();
			ResumeLayout(false);
		}
	}

	/// <summary>
	/// Holds the dialog state that MementoUI saves and restores between uses of ExportForm.
	/// </summary>
	public class InterlinearExportFormMemento
	{
		/// <summary>
		/// The initializer makes Chapter the scope of a newly constructed memento.
		/// </summary>
		public ExportForm.Scopes Scope = ExportForm.Scopes.Chapter;
	}
}
