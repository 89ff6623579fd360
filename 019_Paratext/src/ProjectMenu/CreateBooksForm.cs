/*
 * The book chooser offers only the books the project lacks, and preselects bookNum if it is one of
 * them. The model combo starts with "(none)" and then lists every other project; the model used
 * last time is preselected from settings. On OK, each chosen book is created through a
 * ScriptureTemplate built on the model (null for "(none)"). The model's Guid is then saved for
 * next time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Filters;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.ProjectMenu
{
	/// <summary>
	/// Creates the books the user chooses among those the project lacks: empty, with chapter (and verse) numbers,
	/// or as a copy of the book of a model project.
	/// </summary>
	public class CreateBooksForm : Form, ICreateBooksWindow
	{
		private readonly ScrText scrText;
		private BookChooserControl bookChooser;
		private CheckBox chkChapters;
		private CheckBox chkVerses;
		private Label lblModel;
		private ComboBox cmbModel;
		private Button cmdOK;
		private Button cmdCancel;

		public CreateBooksForm(ScrText scrText, int bookNum)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);

			var missing = new BookSet(Canon.AllBookNumbers.Where(b => !scrText.BookPresent(b)));
			bookChooser.Setup(missing, missing.IsSelected(bookNum) ? new BookSet(bookNum) : new BookSet());

			cmbModel.Items.Add(Localizer.Str("CreateBooksForm_1", "(none)"));
			cmbModel.Items.AddRange(ScrTextCollection.ScrTexts(IncludeProjects.ScrTextCollection)
				.Where(s => s != scrText).Cast<object>().ToArray());
			ScrText model = ScrTextCollection.FindById(Properties.Settings.Default.CreateBooksModelId, refreshIfMissing: false);
			// Falls back to "(none)" when the saved model no longer exists or is not in the list.
			cmbModel.SelectedItem = model != null && cmbModel.Items.Contains(model) ? model : cmbModel.Items[0];
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void cmbModel_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A book copied from a model keeps its own chapters and verses.
			chkChapters.Enabled = chkVerses.Enabled = cmbModel.SelectedIndex == 0;
		}

		private void chkChapters_CheckedChanged(object sender, EventArgs e)
		{
			// Verse numbers are offered only with chapter numbers and no model. Unchecking
			// chapters also clears verses.
			chkVerses.Enabled = chkChapters.Checked && cmbModel.SelectedIndex == 0;
			if (!chkChapters.Checked)
				chkVerses.Checked = false;
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// "(none)" is a string, so this cast gives null.
			ScrText model = cmbModel.SelectedItem as ScrText;
			var template = new ScriptureTemplate(model);
			// The chosen books are read into a list before any book is created.
			foreach (int bookNum in bookChooser.SelectedBooks.SelectedBookNumbers.ToList())
				template.CreateOneBook(scrText, bookNum, chkChapters.Checked, chkVerses.Checked);
			// Saved as null when no model is chosen.
			Properties.Settings.Default.CreateBooksModelId = model?.Guid;
			// OK has no DialogResult of its own, so the form closes only here, after the books are
			// created.
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			bookChooser = new BookChooserControl();
			chkChapters = new CheckBox();
			chkVerses = new CheckBox();
			lblModel = new Label();
			cmbModel = new ComboBox();
			cmdOK = new Button();
			cmdCancel = new Button();
			SuspendLayout();

			bookChooser.Name = "bookChooser";
			bookChooser.Location = new Point(12, 12);
			bookChooser.Size = new Size(460, 250);
			bookChooser.UseStickySelect = true;

			chkChapters.Name = "chkChapters";
			chkChapters.Text = "Create chapter numbers";
			chkChapters.Location = new Point(12, 272);
			chkChapters.AutoSize = true;
			chkChapters.Checked = true;
			chkChapters.CheckedChanged += chkChapters_CheckedChanged;

			chkVerses.Name = "chkVerses";
			chkVerses.Text = "Create verse numbers";
			chkVerses.Location = new Point(30, 296);
			chkVerses.AutoSize = true;

			lblModel.Name = "lblModel";
			lblModel.Text = "Copy books from:";
			lblModel.Location = new Point(12, 327);
			lblModel.AutoSize = true;

			cmbModel.Name = "cmbModel";
			cmbModel.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbModel.Location = new Point(130, 324);
			cmbModel.Size = new Size(342, 21);
			cmbModel.SelectedIndexChanged += cmbModel_SelectedIndexChanged;

			cmdOK.Name = "cmdOK";
			cmdOK.Text = "OK";
			cmdOK.Location = new Point(316, 360);
			cmdOK.Click += cmdOK_Click;

			cmdCancel.Name = "cmdCancel";
			cmdCancel.Text = "Cancel";
			cmdCancel.DialogResult = DialogResult.Cancel;
			cmdCancel.Location = new Point(397, 360);

			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(484, 395);
			Controls.AddRange(new Control[] { bookChooser, chkChapters, chkVerses, lblModel, cmbModel, cmdOK, cmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "CreateBooksForm";
			Text = "Create Books: {0}";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
