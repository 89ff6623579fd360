/*
 * Lists, read-only, each book in the project's BooksPresentSet.SelectedBookNumbers. Each row gives
 * the book id, the book name, its file name from the project settings, and the file's last write
 * time in the short "g" date-and-time pattern. The only button is Close.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.ProjectMenu
{
	/// <summary>Shows the books of a project: each book's name, file and when it was last changed.</summary>
	public class ShowBooksForm : Form, IModalWindow
	{
		private ListView lstBooks;
		private Button cmdClose;

		public ShowBooksForm(ScrText scrText)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Text = string.Format(Text, scrText.Name);
			foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers)
			{
				// The file name comes from the project's naming settings and is passed on to the
				// FileManager to look up when the file was last written.
				string fileName = scrText.Settings.BookFileName(bookNum);
				lstBooks.Items.Add(new ListViewItem(new[] { Canon.BookNumberToId(bookNum), CanonX.BookNumberToName(bookNum),
					fileName, scrText.FileManager.GetLastWriteTime(fileName).ToString("g") }));
			}
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void InitializeComponent()
		{
			lstBooks = new ListView();
			cmdClose = new Button();
			SuspendLayout();

			lstBooks.Name = "lstBooks";
			lstBooks.View = View.Details;
			lstBooks.FullRowSelect = true;
			lstBooks.Location = new Point(12, 12);
			lstBooks.Size = new Size(460, 300);
			lstBooks.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lstBooks.Columns.Add("Book", 50);
			lstBooks.Columns.Add("Name", 150);
			lstBooks.Columns.Add("File", 120);
			lstBooks.Columns.Add("Last changed", 120);

			cmdClose.Name = "cmdClose";
			cmdClose.Text = "Close";
			cmdClose.DialogResult = DialogResult.Cancel;
			cmdClose.Location = new Point(397, 322);
			cmdClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			CancelButton = cmdClose;
			ClientSize = new Size(484, 357);
			Controls.AddRange(new Control[] { lstBooks, cmdClose });
			MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "ShowBooksForm";
			Text = "Books: {0}";
			ResumeLayout(false);
		}
	}
}
