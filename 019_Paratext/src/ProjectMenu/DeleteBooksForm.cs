/*
 * Only the books the project has are offered. Delete asks for confirmation, with No as the
 * default, and then removes each chosen book's file under that book's write lock. The form stays
 * open when nothing is chosen or the user answers No, because the Delete button sets no
 * DialogResult of its own.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Filters;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.ProjectMenu
{
	/// <summary>Deletes the books of a project the user chooses (after asking to be sure).</summary>
	public class DeleteBooksForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private BookChooserControl bookChooser;
		private Button cmdOK;
		private Button cmdCancel;

		public DeleteBooksForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);
			bookChooser.Setup(scrText.BooksPresentSet, new BookSet());
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			var books = bookChooser.SelectedBooks.SelectedBookNumbers.ToList();
			if (books.Count == 0)
				return;
			string message = string.Format(Localizer.Str("DeleteBooksForm_1", "Delete these books from {0}?\n{1}"),
				scrText.Name, string.Join(" ", books.Select(Canon.BookNumberToId)));
			if (Alert.Show(this, message, Text, AlertButtons.YesNo, AlertLevel.Warning, AlertDefaultButton.Button2) != AlertResult.Yes)
				return;

			foreach (int bookNum in books)
			{
				// A book whose lock cannot be obtained is skipped without notice and stays in the
				// project.
				WriteLock writeLock = scrText.ObtainLock(bookNum);
				if (writeLock == null)
					continue;
				try
				{
					scrText.FileManager.Delete(scrText.Settings.BookFileName(bookNum));
				}
				finally
				{
					// The lock is released even if the delete throws.
					writeLock.Release();
				}
			}
			// Listeners are told once, after all books have been handled, even if some were
			// skipped.
			ScrTextCollection.OnScrTextBooksPresentChanged(scrText);
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			bookChooser = new BookChooserControl();
			cmdOK = new Button();
			cmdCancel = new Button();
			SuspendLayout();

			bookChooser.Name = "bookChooser";
			bookChooser.Location = new Point(12, 12);
			bookChooser.Size = new Size(460, 250);
			bookChooser.UseStickySelect = true;

			cmdOK.Name = "cmdOK";
			cmdOK.Text = "Delete";
			cmdOK.Location = new Point(316, 272);
			cmdOK.Click += cmdOK_Click;

			cmdCancel.Name = "cmdCancel";
			cmdCancel.Text = "Cancel";
			cmdCancel.DialogResult = DialogResult.Cancel;
			cmdCancel.Location = new Point(397, 272);

			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(484, 307);
			Controls.AddRange(new Control[] { bookChooser, cmdOK, cmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "DeleteBooksForm";
			Text = "Delete Books: {0}";
			ResumeLayout(false);
		}
	}
}
