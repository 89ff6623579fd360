/*
 * A modal dialog that copies checked Scripture books from a "From" project into a "To" project.
 * The public constructor fills the From combo and picks defaults, builds the To list with
 * LoadToComboboxOptions, then calls ScrTextSelected, which saves pending changes in both projects
 * and calls LoadBooks. LoadBooks fills sourceAndDestFiles, SetDefaultEligibility classifies each
 * book, and ShowFileList draws one grid row per entry in the same order. On OK, CopyBooks commits
 * the target, copies the checked books and some support files, saves, and adds newly copied books
 * to the target's progress plan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Help;
using Paratext.Base.ParatextWindows;
using Paratext.BackupRestore;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using Paratext.Data.Users;
using Paratext.FileMenu;
using Paratext.ProjectMenu;
using Paratext.ProjectProgress;
using Paratext.Properties;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.IO;
using SIL.Scripture;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// Grid rows and sourceAndDestFiles stay index-aligned, and scrTexts stays index-aligned with
	/// the To combo's items; most methods depend on both pairings.
	/// </summary>
	[ParatextWMClassAttribute]
	public class CopyBooksForm : Form, ICopyBooksWindow
	{
		/// <summary>
		/// Used to suppress response to events when we're changing a cell value programmatically.
		/// </summary>
		private bool ignoreCellChanged;

		/// <summary>
		/// An internal list of file objects corresponding to the rows in the win form - in order.
		/// </summary>
		readonly List<SourceAndDestFileInfo> sourceAndDestFiles;

		/// <summary>
		/// Built fresh on each right-click in the grid, and disposed when "View differences" is
		/// chosen.
		/// </summary>
		private ContextMenu menu;
		private IContainer components;
		private HelpBoxControlProxy helpBoxControl1;

		/// <summary>
		/// OK button
		/// </summary>
		public Button cmdOK;

		/// <summary>
		/// Column 0 is the copy checkbox, 1 the From book, 2 the To book; each row's Tag holds the
		/// int index of its entry in sourceAndDestFiles.
		/// </summary>
		private DataGridView dgvFiles;
		private Label label1;
		private Label label2;
		private TableLayoutPanel PanelSelectButtons;
		/// <summary>
		/// Button for opting into selecting all books
		/// </summary>
		public Button cmdSelectAll;
		/// <summary>
		/// Shown as the empty first entry of both combo boxes.
		/// </summary>
		private readonly string noneText = Localizer.Str("CopyBooksForm_1", "Select project...");
		internal ScrTextComboBox scrTextComboBoxFromProject;
		private TableLayoutPanel tableLayoutPanel3;
		/// <summary>
		/// Button for deselecting all books
		/// </summary>
		public Button cmdDeselectAll;
		private ThemeExtender theme;
		/// <summary>
		/// Its items parallel scrTexts, so SelectedIndex can be used directly as an index into that
		/// list.
		/// </summary>
		internal SeparatorComboBox scrTextComboBoxToProject;
		private DataGridViewCheckBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column3;
		private Label lblWarning;
		private Button cmdCancel;
		/// <summary>
		/// Index 0 is always null for the "none" entry; index 1 is a blank ScrText for "New
		/// project..." unless the From project is a Study Bible.
		/// </summary>
		private List<ScrText> scrTexts = new List<ScrText>();

		/// <summary>
		/// scrText is the active project and may be null, in which case the From combo keeps its
		/// own default and the To combo starts at none.
		/// </summary>
		public CopyBooksForm(ScrText scrText) : this()
		{
			DialogRestorer.Register(this);

			sourceAndDestFiles = new List<SourceAndDestFileInfo>();

			lblWarning.Visible = true;

			bool hasBaseTranslation = scrText != null && scrText.Settings.TranslationInfo.BaseTranslationExists;

			Enum<ProjectType> transInfo =
				scrText != null ? scrText.Settings.TranslationInfo.Type : ProjectType.NotSelected;

			scrTextComboBoxFromProject.AllowNone = true;
			scrTextComboBoxFromProject.SetNoneText(noneText);
			// Only unprotected projects with at least one book can be a source; Study Bible
			// additions projects must also hold at least one addition.
			scrTextComboBoxFromProject.Load(scr => scr.IsNonProtectedText() && scr.BooksPresentSet.Count != 0 &&
				(!scr.Settings.IsStudyBibleAdditions || scr.StudyBibleOperations.AllAdditionsCount > 0), IncludeProjects.ScrTextCollection);

			// Defaults the source to the active project; the branch below replaces it for
			// auxiliary and daughter projects.
			HexId projectId = scrText?.Guid;

			// If this is an aux translation or a daughter translation, set "from" to the base translation, if present
			if (transInfo == ProjectType.Auxiliary || transInfo == ProjectType.Daughter)
			{
				if (hasBaseTranslation)
				{
					projectId = scrText.Settings.TranslationInfo.BaseProjectGuid;
				}
				else
				{
					// With no base translation, the combo's current selection is reselected, so
					// the source effectively stays unchanged.
					projectId = scrTextComboBoxFromProject.ScrTextId;
				}
			}

			scrTextComboBoxFromProject.SelectById(projectId, true);


			scrTextComboBoxToProject.MaxDropDownItems = 24;
			// Must run after the From selection is made, because the allowed targets depend on the
			// From project's type.
			LoadToComboboxOptions();

			cmdOK.Enabled = false;

			// If this is an aux translation or a daughter translation, set "to" to be the current project
			if (transInfo == ProjectType.Auxiliary || transInfo == ProjectType.Daughter)
			{
				// If the guid is not among the listed targets, the To combo stays at none.
				SelectToComboboxScrTextById(scrText.Guid);
				lblWarning.Visible = false;
			}

			ScrTextSelected(); // Causes the list of books to be updated.

			//put the "must select" label over the lower left hand corner of the scripture text list box
			lblWarning.Top -= dgvFiles.Top;
			// The label is moved into the grid so it sits over the empty list; its Top is rebased
			// from form to grid coordinates first.
			dgvFiles.Controls.Add(lblWarning);

			scrTextComboBoxFromProject.MouseWheel += scrTextComboBoxFromProject_MouseWheel;
			scrTextComboBoxToProject.MouseWheel += ScrTextComboBoxToProject_OnMouseWheel;
		}

		private CopyBooksForm()
		{
			// Localization runs after InitializeComponent because the controls must exist before
			// their text can be replaced.
			InitializeComponent();
			// ReSharper disable once LocalizableElement
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Set to each book that copies without an exception; stays 0 when nothing was copied.
		/// </summary>
		public int LastCopiedBookNum { get; set; }

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}


		/// <summary>
		/// Virtual so another plan implementation can be supplied; a new instance is created on
		/// each access.
		/// </summary>
		protected virtual ChangeBooksInProjectPlan BooksInPlan => new ChangeBooksInProjectPlan();

		/// <summary>
		/// Handle OK button being clicked.
		/// </summary>
		private void cmdOK_Click(object sender, EventArgs e)
		{
			// Per-book errors are handled inside CopyBooks, so the dialog is marked OK even if
			// some books failed.
			CopyBooks();

			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The main purpose of this form - copy the books from one project to another.
		/// </summary>
		internal void CopyBooks()
		{
			ScrText fromProject = scrTextComboBoxFromProject.ScrText;
			ScrText toProject = GetToProjectScrText();

			// Commit the current state of the "To" project first, so that anything the copy
			// overwrites can still be recovered from the repository.
			VersionedText vtTo = VersioningManager.Get(toProject);
			// Committing first means anything the copy overwrites can be recovered from the
			// repository.
			vtTo.AlwaysCommit(Localizer.Str("CopyBooksForm_2", "Before copying books to this project."));

			var copiedBooks = new BookSet();

			// Row i maps to sourceAndDestFiles[i] because ShowFileList adds rows in list order
			// with Tag equal to the row number.
			for (int rowNumber = 0; rowNumber < dgvFiles.RowCount; rowNumber++)
			{
				if (!(bool) dgvFiles[0, rowNumber].Value)
					continue;

				try
				{
					// An empty DestFile text below means the book is absent in the target, which
					// is the case LoadBooks admits only for administrators.
					var bookNum = sourceAndDestFiles[rowNumber].SourceFile.BookNum;
					//see if the "To" book should be made Administrator-only because it doesn't exist yet
					if (string.IsNullOrEmpty(sourceAndDestFiles[rowNumber].DestFile.Text) &&
						!toProject.Permissions.CanEdit(bookNum) &&
						toProject.Permissions.AmAdministrator)
					{
						// The permission entry is written under the current user's name and saved
						// before the book text is written.
						toProject.Permissions.SetPermission(toProject.User.Name, bookNum, PermissionSet.None, true);
						toProject.Permissions.Save();
					}

					if (!fromProject.Settings.IsStudyBibleAdditions)
					{
						// Replaces the target book with the full text read from the source.
						toProject.PutText(bookNum, 0, false, fromProject.GetText(bookNum), null);
					}
					else
					{
						// Study Bible additions are a bit more complex -- desired behavior is to copy just
						// the book being copied, and keep other additions unless the From project has one...
						toProject.StudyBibleOperations.RemoveAdditionsForBook(bookNum);
						// If the additions project holds its own copy of the book, the whole text
						// is copied; otherwise only that book's additions are cloned in one by
						// one.
						if (fromProject.Settings.LocalBooksPresentSet.IsSelected(bookNum))
						{
							toProject.PutText(bookNum, 0, false, fromProject.GetText(bookNum), null);
						}
						else
						{
							// As we don't want to copy the source description, just copy each addition individually...
							foreach (var addition in fromProject.StudyBibleOperations.AllAdditions
								.Where(a => a.Attachment.BookNum == bookNum))
							{
								toProject.StudyBibleOperations.AddAddition(addition.DeepClone(true));
							}
						}
					}

					LastCopiedBookNum = bookNum;
					copiedBooks.Add(bookNum);

					// For an additions target, global disconnects are refreshed and the additions
					// saved after every book, not once at the end.
					if (toProject.Settings.IsStudyBibleAdditions)
					{
						toProject.StudyBibleOperations.RefreshCachedGlobalDisconnects(null);
						toProject.StudyBibleOperations.Save(-1, true);
					}
				}
				catch (Exception except)
				{
					// OK moves on to the next checked row; Cancel stops the loop, but the
					// support-file copies, the save and the plan update below still run.
					AlertResult dialogChoice = Alert.Show(except.Message, Localizer.Str("CopyBooksForm_3", "Error when Copying"), AlertButtons.OKCancel,
										AlertLevel.Info, AlertDefaultButton.BtnOk, false);
					if (dialogChoice == AlertResult.Cancel)
					{
						break;
					}
				}
			}

			// Copy things like stylesheet and spelling dictionary

			ScrText fromScrText = scrTextComboBoxFromProject.ScrText;
			// Only the stylesheet and versification copies set this, so a copied AutoCorrect.txt
			// alone does not trigger the reload.
			bool madeCopies = false;

			// If the languages are the same, copy autocorrect, if the target doesn't already have one
			if (fromScrText.Settings.LanguageID.Id == toProject.Settings.LanguageID.Id)
			{
				// Skipped when the target already has the file, so an existing target file is
				// never replaced.
				CopyIfMissing(fromScrText, toProject, "AutoCorrect.txt");
			}

			// If the stylesheets are the same name, copy the custom stylesheet, if the target doesn't already have one
			if (fromScrText.Settings.DefaultStylesheetFileName == toProject.Settings.DefaultStylesheetFileName)
			{
				madeCopies = CopyIfMissing(fromScrText, toProject, "custom.sty");
			}

			// If the source versification extends the target, copy it over
			if (fromScrText.Settings.Versification.Name.StartsWith(toProject.Settings.Versification.Name))
			{
				// Equal names also pass, since a string starts with itself.
				madeCopies |= CopyIfMissing(fromScrText, toProject, "custom.vrs");
			}

			// Save, so current state is available to interested parties (like the repository!)
			toProject.Save();

			if (madeCopies)
			{
				// We changed file contents under the project, so we need to reload the project to notice this. But it
				// is dangerous to reload the ScrText itself, since it is presumably still in use somewhere that is not
				// prepared to handle it being recreated. So we pass false to reload only the underlying caches.
				toProject.Reload(false);
			}

			// Example: if GEN and EXO were copied and GEN is already planned, only EXO is handed
			// to the plan; books outside the target versification's Scripture books are ignored.
			ProjectProgressInfo progress = toProject.Progress;
			var plannedBooksCopied = new BookSet(
				toProject.Settings.Versification.ScriptureBooks.SelectedBookNumbers
					.Where(b => !progress.PlannedBooks.IsSelected(b) && copiedBooks.IsSelected(b)));
			if (plannedBooksCopied.Count > 0)
				BooksInPlan.Add(this, plannedBooksCopied, progress);
		}

		/// <summary>
		/// Copy the source file from the source to the destination project, if it exists in the source, but not
		/// in the destination.
		/// </summary>
		/// <returns>true if a copy is actually done, false if we did not do it</returns>
		private static bool CopyIfMissing(ScrText scrTextFrom, ScrText scrTextTo, string fileName)
		{
			// Existence is checked through each project's FileManager, but the copy itself uses
			// plain paths under each project directory.
			if (scrTextFrom.FileManager.Exists(fileName) &&
				!scrTextTo.FileManager.Exists(fileName))
			{
				string source = Path.Combine(scrTextFrom.Directory, fileName);
				string target = Path.Combine(scrTextTo.Directory, fileName);

				// Overwrite is false, matching the existence check above.
				RobustFile.Copy(source, target, false);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Handle the viewDifferences menu option being selected.
		/// </summary>
		private void viewDifferences_Click(object sender, EventArgs e)
		{
			menu.Dispose();
			menu = null;
			// CurrentRow was set to the right-clicked row in dgvFiles_CellMouseDown, and its Tag
			// gives the list index.
			var zdfi = sourceAndDestFiles[(int) dgvFiles.CurrentRow.Tag];
			CompareFiles(zdfi);
		}

		private void CompareFiles(SourceAndDestFileInfo zdf)
		{
			ScrText srcProject = scrTextComboBoxFromProject.ScrText;
			ScrText targetProject = GetToProjectScrText();
			using (DifferencesToolForm diffForm = new DifferencesToolForm(false))
			{
				// Starts the comparison at the book's first chapter, using the source project's
				// versification.
				VerseRef startAt = new VerseRef(zdf.SourceFile.BookNum, 1, 0, srcProject.Settings.Versification);
				var setupInfo = DiffToolConfigurationInfo.ForGetPutTexts(scrTextComboBoxFromProject.ScrText,
					Localizer.Str("CopyBooksForm_4", "From Project"), srcProject, null,
					Localizer.Str("CopyBooksForm_5", "To Project"), targetProject, null,
					startAt, DiffToolDisplayOptions.ShowToolbar | DiffToolDisplayOptions.ShowUncommonControls, true);
				diffForm.Setup(setupInfo, false);
				diffForm.ShowDialog();
			}
		}

		/// <summary>
		/// Handle the mouse click on the data grid rows.
		/// 1) If it's the right mouse button, show the context menu, if needed.
		/// 2) If it's the left mouse button, toggle the checkbox on this row.
		/// </summary>
		private void dgvFiles_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			// -1 is the column header row, which has no book.
			if (e.RowIndex == -1)
			{
				return;
			}

			if (e.Button == MouseButtons.Left)
			{
				if (e.RowIndex < 0)
				{
					return;
				}
				// The grid is edit-programmatically, so a left click toggles the checkbox here;
				// read-only rows are switched back by dgvFiles_CellValueChanged.
				dgvFiles[0, e.RowIndex].Value = !(bool) dgvFiles[0, e.RowIndex].Value;
				return;
			}

			// Making the clicked row current is what lets viewDifferences_Click find it later.
			dgvFiles.CurrentCell = dgvFiles.Rows[e.RowIndex].Cells[0];

			// Right Button - menu?
			int index = (int) dgvFiles.Rows[e.RowIndex].Tag;

			menu = new ContextMenu();
			switch (sourceAndDestFiles[index].ComparisonResult)
			{
				case PtwFileComparisonStates.FilesAreIdentical:
					// An item with no click handler, so it only informs.
					menu.MenuItems.Add("[" + Localizer.Str("CopyBooksForm_6", "Books are identical") + "]");
					break;
				// An empty menu is still shown for a book missing from the target.
				case PtwFileComparisonStates.DestinationFileNotFound:
					// no menu
					break;
				default:
					menu.MenuItems.Add(Localizer.Str("CopyBooksForm_7", "View differences between books"), viewDifferences_Click);
					break;
			}
			// make fake point of the right size to get the pointer positioned correctly!
			var cellRect = dgvFiles.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
			// Adding the mouse offset to the cell's rectangle gives a point in grid coordinates,
			// which matches sender.
			var fakePoint = new Point
			{
				X = cellRect.X + e.X,
				Y = cellRect.Y + e.Y
			};
			menu.Show((Control)sender, fakePoint);
		}

		/// <summary>
		/// Rebuilds the book list for the current From/To pair; callers must ensure both projects
		/// are selected, since both are dereferenced.
		/// </summary>
		internal void LoadBooks()
		{
			ScrText fromSc = scrTextComboBoxFromProject.ScrText;
			ScrText toSc = GetToProjectScrText();

			// This redefines all our arrays.
			sourceAndDestFiles.Clear();

			// Every canonical book is considered, not just books present in the source.
			BookSet booksPresentSet = Canon.AllBooks;

			foreach (var bn in booksPresentSet.SelectedBookNumbers)
			{
				// A book is listed if the user can edit it in the target, or if it is absent from
				// the target and the user is an administrator there.
				if (toSc.Permissions.CanEdit(bn) || (!toSc.Settings.BooksPresentSet.IsSelected(bn) && toSc.Permissions.AmAdministrator))
				{
					var zdf = new SourceAndDestFileInfo
					{
						SourceFile = new PtwFileInfo(fromSc, bn),
						DestFile = new PtwFileInfo(toSc, bn)
					};
					SetDefaultEligibility(zdf);

					sourceAndDestFiles.Add(zdf);
				}
			}
			ShowFileList();
		}

		/// <summary>
		/// Determines how the source and destination books compare and sets the tooltip accordingly.
		/// </summary>
		private void SetDefaultEligibility(SourceAndDestFileInfo sdfi)
		{
			// default!
			sdfi.IncludeThisFile = false;

			// The checks below run in a fixed order and stop at the first match, so an identical
			// pair is never reported as newer or older.
			ScrText fromSc = scrTextComboBoxFromProject.ScrText;
			ScrText toSc = GetToProjectScrText();

			// check for identical; do not include by default
			if (!string.IsNullOrEmpty(sdfi.DestFile.Text) &&
					fromSc.GetText(sdfi.SourceFile.BookNum) == toSc.GetText(sdfi.SourceFile.BookNum) &&
					(!fromSc.Settings.IsStudyBibleAdditions ||
					fromSc.StudyBibleOperations.GetAdditionsForBook(sdfi.SourceFile.BookNum).Count ==
					toSc.StudyBibleOperations.GetAdditionsForBook(sdfi.SourceFile.BookNum).Count))
			{
				// Identical requires a non-empty target, equal text and, for additions projects,
				// equal counts of additions for the book.
				sdfi.ComparisonResult = PtwFileComparisonStates.FilesAreIdentical;
				sdfi.ToolTipInfo = Localizer.Str("CopyBooksForm_8", "\"From\" and \"To\" books are identical");
				return;
			}

			// check for missing; do not include by default
			if (string.IsNullOrEmpty(sdfi.SourceFile.Text) ||
				fromSc.Settings.IsStudyBibleAdditions &&
				!fromSc.StudyBibleOperations.GetAdditionsForBook(sdfi.SourceFile.BookNum).Any())
			{
				// && binds tighter than ||: either the source text is empty, or the source is an
				// additions project with no additions for this book.
				sdfi.ComparisonResult = PtwFileComparisonStates.SourceFileNotFound;
				sdfi.ToolTipInfo = Localizer.Str("CopyBooksForm_9", "Book does not exist in the \"From\" project");
				return;
			}

			// check for missing dest
			if (string.IsNullOrEmpty(sdfi.DestFile.Text))
			{
				sdfi.ComparisonResult = PtwFileComparisonStates.DestinationFileNotFound;
				sdfi.ToolTipInfo = Localizer.Str("CopyBooksForm_10", "The book does not exist in the \"To\" project");
				return;
			}

			// source is newer
			if (sdfi.SourceFile.ModificationDateTime > sdfi.DestFile.ModificationDateTime)
			{
				// Example: a source modified after the target yields SourceFileIsNewer.
				sdfi.ComparisonResult = PtwFileComparisonStates.SourceFileIsNewer;
				sdfi.ToolTipInfo = Localizer.Str("CopyBooksForm_11", "The book in the \"From\" project is newer");
				return;
			}

			// source is older; warn the user
			if (sdfi.SourceFile.ModificationDateTime < sdfi.DestFile.ModificationDateTime)
			{
				sdfi.ComparisonResult = PtwFileComparisonStates.DestinationFileIsNewer;
				sdfi.ToolTipInfo = Localizer.Str("CopyBooksForm_12", "The book in the \"From\" project is older!!!");
				return;
			}

			// Reached when both books exist, their texts differ and their modification times are
			// equal.
			sdfi.ComparisonResult = PtwFileComparisonStates.NotEvaluated;
			sdfi.ToolTipInfo = "";
		}

		private void ShowFileList()
		{
			// Clearing first keeps row numbers aligned with the list indices assigned below.
			dgvFiles.RowCount = 0;
			var legend = "\n  " + Localizer.Str("CopyBooksForm_13", "Right click to view differences");
			var boldFont = new Font(Font, FontStyle.Bold);
			var normalFont = new Font(Font, FontStyle.Regular);
			// False when no From project is selected.
			var showAddition = scrTextComboBoxFromProject.ScrText?.Settings.IsStudyBibleAdditions ?? false;

			var selectedToProject = scrTexts[scrTextComboBoxToProject.SelectedIndex];
			// May be null; a null base project means no base-scope restriction.
			var baseProject = selectedToProject.Settings.TranslationInfo.BaseScrText;
			int rowNumber = 0;

			int i = -1;
			foreach (var file in sourceAndDestFiles)
			{
				i++;
				dgvFiles.Rows.Add();
				// i and rowNumber advance together, so the Tag always equals the row number.
				dgvFiles.Rows[rowNumber].Tag = i;

				var fileNotInSourceProject = file.ComparisonResult == PtwFileComparisonStates.SourceFileNotFound;
				bool inBaseProject = false;

				string checkBoxTooltip;
				// Three tooltip cases: no base and book present, book missing from source, or book
				// present with a base project.
				if (baseProject == null && !fileNotInSourceProject)
				{
					checkBoxTooltip = Localizer.Str("CopyBooksForm_14", "Check this box to copy the file");
				}
				else if (fileNotInSourceProject)
				{
					checkBoxTooltip = file.ToolTipInfo;
					if (baseProject != null)
						inBaseProject = baseProject.BooksPresentSet.SelectedBookNumbers.Contains(file.DestFile.BookNum);
				}
				else
				{
					// baseProject is non-null here, because the first branch catches the null case
					// when the source book exists.
					inBaseProject = baseProject.BooksPresentSet.SelectedBookNumbers.Contains(file.DestFile.BookNum);
					checkBoxTooltip = inBaseProject
							? Localizer.Str("CopyBooksForm_15", "Check this box to copy the file")
							: string.Format(Localizer.Str("CopyBooksForm_16", "Cannot copy {0} to {1} because {0} does not exist in the base project {2}"),
								Canon.BookNumberToId(file.DestFile.BookNum), selectedToProject.Name, baseProject.Name);
				}

				// additions can only be copied for books in the base project
				var notInBookScope = showAddition && !inBaseProject;

				// The right-click legend is shown only when both books exist, the same cases in
				// which the context menu offers a comparison.
				var addLegend = file.ComparisonResult != PtwFileComparisonStates.DestinationFileNotFound && !fileNotInSourceProject;
				ImportBooksForm.SetupDataGridRow(file, dgvFiles, rowNumber, addLegend ? legend : "", checkBoxTooltip,
					notInBookScope, notInBookScope | fileNotInSourceProject);
				// Example: an out-of-scope row whose source book is missing still gets normal
				// styling; only out-of-scope rows with a source book are grayed.
				if (!notInBookScope | fileNotInSourceProject)
				{
					ImportBooksForm.StyleDataGridRow(file, dgvFiles, rowNumber, normalFont, boldFont);
				}
				else
				{
					// gray out books outside the project scope
					dgvFiles[1, rowNumber].Style.ForeColor = SystemColors.GrayText;
					dgvFiles[2, rowNumber].Style.ForeColor = SystemColors.GrayText;
					dgvFiles[2, rowNumber].Value = Localizer.Str("CopyBooksForm_17", "Not in project scope");
				}
				rowNumber++;
			}
		}

		private void ScrTextSelected()
		{
			// OK starts disabled and is enabled only after both projects are selected and saved.
			cmdOK.Enabled = false;
			// put up the warning if the user hasn't selected both from and to projects
			lblWarning.Visible = scrTextComboBoxToProject.SelectedIndex == 0 ||
								 scrTextComboBoxFromProject.SelectedIndex == 0;

			dgvFiles.RowCount = 0;

			if (scrTextComboBoxFromProject.ScrText == null ||
				GetToProjectScrText() == null)
			{
				return;
			}

			// If pending changes cannot be saved, the method returns with an empty grid and OK
			// disabled.
			if (!scrTextComboBoxFromProject.ScrText.PersistChanges())
			{
				return;
			}

			if (!GetToProjectScrText().PersistChanges())
			{
				return;
			}

			cmdOK.Enabled = true;

			LoadBooks();
		}

		private void scrTextComboBoxFromProject_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The To list is rebuilt first because the allowed targets depend on the new source's
			// type.
			LoadToComboboxOptions();
			ScrTextSelected();
		}

		/// <summary>
		/// Handles a change in selected "To Project".
		/// </summary>
		private void scrTextComboBoxToProject_SelectedIndexChanged(object sender, EventArgs e)
		{
			var selectedProject = scrTextComboBoxFromProject.ScrText;
			// Index 1 is "New project..." only when the source is not a Study Bible; otherwise it
			// is a real project.
			if (scrTextComboBoxToProject.SelectedIndex == 1 &&
					selectedProject != null &&
					selectedProject.Settings.TranslationInfo.Type != ProjectType.StudyBible)
			{
				using (var projPropertiesForm = new ProjectPropertiesForm(null))
				{
					var selectedFromType = scrTextComboBoxFromProject.ScrText.Settings.TranslationInfo.Type;
					// A new project takes the source's type when that is Study Bible additions and
					// is Standard otherwise; the type cannot be changed in the dialog.
					projPropertiesForm.ProjectTypeValue =
						selectedFromType == ProjectType.StudyBibleAdditions
						? ProjectType.StudyBibleAdditions
						: ProjectType.Standard;
					projPropertiesForm.CanChangeProjectType = false;

					if (projPropertiesForm.ShowDialog() != DialogResult.OK)
					{
						// Setting the index raises SelectedIndexChanged again, which refreshes the
						// grid for the "none" choice.
						scrTextComboBoxToProject.SelectedIndex = 0;
						return;
					}

					// The new project must be loaded into the list before it can be selected by
					// guid.
					LoadToComboboxOptions();
					SelectToComboboxScrTextById(projPropertiesForm.Project.Guid);
				}
			}
			ScrTextSelected();
		}

		/// <summary>
		/// Suppress the scroll wheel changing the selected project
		/// </summary>
		private void scrTextComboBoxFromProject_MouseWheel(object sender, MouseEventArgs e)
		{
			((HandledMouseEventArgs)e).Handled = true;
		}

		/// <summary>
		/// Suppress the scroll wheel changing the selected project
		/// </summary>
		private void ScrTextComboBoxToProject_OnMouseWheel(object sender, MouseEventArgs e)
		{
			((HandledMouseEventArgs)e).Handled = true;
		}

		/// <summary>
		/// When closing the form, save the state of the 'to' list item.
		/// </summary>
		private void CopyBooksForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Null when the To combo has no selection.
			Paratext.Properties.Settings.Default.CreateBooksModelId = GetToProjectScrText()?.Guid;
		}

		private void cmdSelectAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < dgvFiles.RowCount; i++)
			{
				// Read-only rows are switched back right away by dgvFiles_CellValueChanged.
				dgvFiles[0, i].Value = true; // check it.
			}
		}

		private void cmdDeselectAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < dgvFiles.RowCount; i++)
			{
				dgvFiles[0, i].Value = false; // uncheck it.
			}
		}


		/// <summary>
		/// Starts at 1 to skip the null entry; if no project matches, the current selection is left
		/// as it is.
		/// </summary>
		public void SelectToComboboxScrTextById(HexId guid)
		{
			for (int i = 1; i < scrTexts.Count; i++)
			{
				if (scrTexts[i].Guid == guid)
				{
					scrTextComboBoxToProject.SelectedIndex = i;
					return;
				}
			}
		}

		internal void LoadToComboboxOptions()
		{
			// Read before LoadToCombobox resets the selection to index 0.
			ScrText toScrText = GetToProjectScrText();
			ScrText fromScrText = scrTextComboBoxFromProject.ScrText;

			if (fromScrText == null)
			{
				LoadToCombobox(
					scrText => scrText.IsNonProtectedText() &&
						scrText.Settings.TranslationInfo.Type != ProjectType.TransliterationWithEncoder &&
						!(scrText.Settings.IsStudyBiblePublication),
					IncludeProjects.ScrTextCollection);
			}
			else
			{
				// these project types can only be copied to projects of the same type
				var fromProjectType = fromScrText.Settings.TranslationInfo.Type;
				// These types may only be copied into projects of exactly the same type.
				if (fromProjectType == ProjectType.StudyBibleAdditions ||
					fromProjectType == ProjectType.StudyBible ||
					fromProjectType == ProjectType.ConsultantNotes)
				{
					LoadToCombobox(
						scrText => scrText.Settings.TranslationInfo.Type == fromProjectType,
						IncludeProjects.ScrTextCollection);
				}
				else
				{
					LoadToCombobox(
						scrText => scrText.Settings.TranslationInfo.Type == ProjectType.Standard ||
						scrText.Settings.TranslationInfo.Type == ProjectType.Auxiliary ||
						scrText.Settings.TranslationInfo.Type == ProjectType.BackTranslation ||
						scrText.Settings.TranslationInfo.Type == ProjectType.Daughter ||
						scrText.Settings.TranslationInfo.Type == ProjectType.StudyBible ||
						scrText.Settings.TranslationInfo.Type == ProjectType.TransliterationManual,
						IncludeProjects.ScrTextCollection);
				}
				// The source is removed from both lists so they stay parallel and a project cannot
				// be copied onto itself.
				scrTextComboBoxToProject.Items.Remove(fromScrText.Settings.AnnotatedName);
				scrTexts.Remove(fromScrText);
			}

			// Select the toProject, if active, otherwise pick none
			if (toScrText == null || !scrTexts.Contains(toScrText))
			{
				scrTextComboBoxToProject.SelectedIndex = 0;
			}
			else
			{
				SelectToComboboxScrTextById(toScrText.Guid);
			}
		}

		/// <summary>
		/// Rebuilds the To combo and scrTexts together, keeping them index-aligned.
		/// </summary>
		private void LoadToCombobox(Predicate<ScrText> pred, IncludeProjects includedProjects = IncludeProjects.ScrTextCollection)
		{
			scrTextComboBoxToProject.Items.Clear();
			scrTexts = new List<ScrText>();

			scrTextComboBoxToProject.Items.Add(noneText ?? Localizer.Str("CopyBooksForm_18", "None"));
			scrTexts.Add(null);
			var fromScrText = scrTextComboBoxFromProject.ScrText;
			// The "New project..." placeholder is inserted at index 1 in both lists unless the
			// source is a Study Bible.
			if (fromScrText == null || fromScrText.Settings.TranslationInfo.Type != ProjectType.StudyBible)
			{
				scrTexts.Insert(1, new ScrText(RegistrationInfo.DefaultUser));
				scrTextComboBoxToProject.Items.Insert(1, Localizer.Str("CopyBooksForm_19", "New project..."));
			}
			scrTextComboBoxToProject.SelectedIndex = 0;

			// Excludes projects that have a SourceAdditionsProjectId, and projects where the user
			// neither administers nor can edit any book.
			foreach (var scr in ScrTextCollection.ScrTexts(includedProjects)
				.Where(scr => scr.Settings.SourceAdditionsProjectId == null &&
					(scr.Permissions.AmAdministrator || scr.Permissions.GetEditableBooks().Any())))
				if (pred == null || pred(scr))
				{
					// Put a separator between the fixed entries and the projects
					if (scrTextComboBoxToProject.Items.Count == 2)
					{
						// The project added when the combo holds exactly two entries gets a
						// separator drawn before it.
						scrTextComboBoxToProject.AddStringWithSeparator(scr.Settings.AnnotatedName);
					}
					else
					{
						scrTextComboBoxToProject.Items.Add(scr.Settings.AnnotatedName);
					}
					scrTexts.Add(scr);
				}
		}

		private ScrText GetToProjectScrText()
		{
			var i = scrTextComboBoxToProject.SelectedIndex;
			if (i == -1)
				return null;
			// Index 0 yields null, and index 1 may be the unsaved "New project..." placeholder.
			return scrTexts[i];
		}

		private void dgvFiles_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// A user toggle on a read-only checkbox is undone here; the flag stops the undo from
			// being undone in turn when it raises this event again.
			if(!ignoreCellChanged && e.RowIndex >= 0 && e.ColumnIndex == 0 && dgvFiles[e.ColumnIndex, e.RowIndex].ReadOnly)
			{
				// Programmatically toggle it back...
				this.ignoreCellChanged = true;
				dgvFiles[e.ColumnIndex, e.RowIndex].Value = !(bool)dgvFiles[e.ColumnIndex, e.RowIndex].Value;
				this.ignoreCellChanged = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// components may be null because InitializeComponent never assigns it.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout, fonts and event wiring for the dialog; the grid is edit-programmatically, so the
		/// checkbox column changes only through code.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CopyBooksForm));
			this.cmdOK = new Button();
			this.dgvFiles = new DataGridView();
			this.Column1 = new DataGridViewCheckBoxColumn();
			this.Column2 = new DataGridViewTextBoxColumn();
			this.Column3 = new DataGridViewTextBoxColumn();
			this.label1 = new Label();
			this.label2 = new Label();
			this.PanelSelectButtons = new TableLayoutPanel();
			this.cmdDeselectAll = new Button();
			this.cmdSelectAll = new Button();
			this.tableLayoutPanel3 = new TableLayoutPanel();
			this.helpBoxControl1 = new HelpBoxControlProxy();
			this.scrTextComboBoxFromProject = new ScrTextComboBox();
			this.scrTextComboBoxToProject = new SeparatorComboBox();
			this.cmdCancel = new Button();
			this.lblWarning = new Label();
			this.theme = new ThemeExtender();
			((ISupportInitialize)(this.dgvFiles)).BeginInit();
			this.PanelSelectButtons.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			((ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cmdOK.BackColor = SystemColors.Control;
			this.cmdOK.Cursor = Cursors.Default;
			this.cmdOK.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.cmdOK.ForeColor = SystemColors.ControlText;
			this.cmdOK.Location = new Point(882, 1052);
			this.cmdOK.Margin = new Padding(5, 7, 5, 4);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.RightToLeft = RightToLeft.No;
			this.cmdOK.Size = new Size(212, 51);
			this.cmdOK.TabIndex = 27;
			this.cmdOK.Text = "&OK";
			this.theme.SetThemeForeColor(this.cmdOK, "text_normal");
			this.cmdOK.UseVisualStyleBackColor = false;
			this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
			// 
			// dgvFiles
			// 
			this.dgvFiles.AllowUserToAddRows = false;
			this.dgvFiles.AllowUserToDeleteRows = false;
			this.dgvFiles.AllowUserToResizeColumns = false;
			this.dgvFiles.AllowUserToResizeRows = false;
			this.dgvFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dgvFiles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.dgvFiles.BackgroundColor = SystemColors.Control;
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle1.BackColor = SystemColors.Control;
			dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
			this.dgvFiles.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dgvFiles.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvFiles.Columns.AddRange(new DataGridViewColumn[] {
				this.Column1,
				this.Column2,
				this.Column3});
			this.tableLayoutPanel3.SetColumnSpan(this.dgvFiles, 3);
			this.dgvFiles.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.dgvFiles.Location = new Point(28, 163);
			this.dgvFiles.Margin = new Padding(5, 20, 5, 4);
			this.dgvFiles.MultiSelect = false;
			this.dgvFiles.Name = "dgvFiles";
			this.dgvFiles.RowHeadersVisible = false;
			this.dgvFiles.RowTemplate.Height = 24;
			this.dgvFiles.ScrollBars = ScrollBars.Vertical;
			this.dgvFiles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dgvFiles.Size = new Size(1288, 664);
			this.dgvFiles.TabIndex = 54;
			this.dgvFiles.CellMouseDown += new DataGridViewCellMouseEventHandler(this.dgvFiles_CellMouseDown);
			this.dgvFiles.CellValueChanged += new DataGridViewCellEventHandler(this.dgvFiles_CellValueChanged);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle2.BackColor = SystemColors.Control;
			dataGridViewCellStyle2.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle2.NullValue = false;
			this.Column1.DefaultCellStyle = dataGridViewCellStyle2;
			this.Column1.FillWeight = 13F;
			this.Column1.HeaderText = "";
			this.Column1.Name = "Column1";
			this.Column1.Resizable = DataGridViewTriState.False;
			this.Column1.Width = 28;
			// 
			// Column2
			// 
			dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = SystemColors.Control;
			dataGridViewCellStyle3.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.Column2.DefaultCellStyle = dataGridViewCellStyle3;
			this.Column2.FillWeight = 111.5246F;
			this.Column2.HeaderText = "\"From\" books";
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle4.BackColor = SystemColors.Control;
			this.Column3.DefaultCellStyle = dataGridViewCellStyle4;
			this.Column3.FillWeight = 111.5246F;
			this.Column3.HeaderText = "\"To\" books";
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// label1
			// 
			this.label1.Anchor = AnchorStyles.Right;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(28, 46);
			this.label1.Margin = new Padding(5, 16, 5, 0);
			this.label1.Name = "label1";
			this.label1.Size = new Size(150, 29);
			this.label1.TabIndex = 0;
			this.label1.Text = "From project";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;
			this.theme.SetThemeForeColor(this.label1, "text_normal");
			// 
			// label2
			// 
			this.label2.Anchor = AnchorStyles.Right;
			this.label2.AutoSize = true;
			this.label2.Location = new Point(55, 106);
			this.label2.Margin = new Padding(5, 16, 5, 0);
			this.label2.Name = "label2";
			this.label2.Size = new Size(123, 29);
			this.label2.TabIndex = 1;
			this.label2.Text = "To project";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;
			this.theme.SetThemeForeColor(this.label2, "text_normal");
			// 
			// PanelSelectButtons
			// 
			this.PanelSelectButtons.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.PanelSelectButtons.ColumnCount = 2;
			this.tableLayoutPanel3.SetColumnSpan(this.PanelSelectButtons, 3);
			this.PanelSelectButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50.57471F));
			this.PanelSelectButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 49.42529F));
			this.PanelSelectButtons.Controls.Add(this.cmdDeselectAll, 1, 0);
			this.PanelSelectButtons.Controls.Add(this.cmdSelectAll, 0, 0);
			this.PanelSelectButtons.Location = new Point(28, 835);
			this.PanelSelectButtons.Margin = new Padding(5, 4, 5, 4);
			this.PanelSelectButtons.Name = "PanelSelectButtons";
			this.PanelSelectButtons.RowCount = 1;
			this.PanelSelectButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.PanelSelectButtons.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
			this.PanelSelectButtons.Size = new Size(1288, 60);
			this.PanelSelectButtons.TabIndex = 58;
			this.theme.SetThemeForeColor(this.PanelSelectButtons, "text_normal");
			// 
			// cmdDeselectAll
			// 
			this.cmdDeselectAll.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cmdDeselectAll.BackColor = SystemColors.Control;
			this.cmdDeselectAll.Cursor = Cursors.Default;
			this.cmdDeselectAll.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.cmdDeselectAll.ForeColor = SystemColors.ControlText;
			this.cmdDeselectAll.Location = new Point(656, 4);
			this.cmdDeselectAll.Margin = new Padding(5, 4, 5, 4);
			this.cmdDeselectAll.Name = "cmdDeselectAll";
			this.cmdDeselectAll.RightToLeft = RightToLeft.No;
			this.cmdDeselectAll.Size = new Size(627, 51);
			this.cmdDeselectAll.TabIndex = 44;
			this.cmdDeselectAll.Text = "Deselect all files";
			this.theme.SetThemeForeColor(this.cmdDeselectAll, "text_normal");
			this.cmdDeselectAll.UseVisualStyleBackColor = false;
			this.cmdDeselectAll.Click += new EventHandler(this.cmdDeselectAll_Click);
			// 
			// cmdSelectAll
			// 
			this.cmdSelectAll.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cmdSelectAll.BackColor = SystemColors.Control;
			this.cmdSelectAll.Cursor = Cursors.Default;
			this.cmdSelectAll.Font = new Font("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.cmdSelectAll.ForeColor = SystemColors.ControlText;
			this.cmdSelectAll.Location = new Point(5, 4);
			this.cmdSelectAll.Margin = new Padding(5, 4, 5, 4);
			this.cmdSelectAll.Name = "cmdSelectAll";
			this.cmdSelectAll.RightToLeft = RightToLeft.No;
			this.cmdSelectAll.Size = new Size(641, 51);
			this.cmdSelectAll.TabIndex = 43;
			this.cmdSelectAll.Text = "Select all files";
			this.theme.SetThemeForeColor(this.cmdSelectAll, "text_normal");
			this.cmdSelectAll.UseVisualStyleBackColor = false;
			this.cmdSelectAll.Click += new EventHandler(this.cmdSelectAll_Click);
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.ColumnCount = 3;
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.Controls.Add(this.PanelSelectButtons, 0, 3);
			this.tableLayoutPanel3.Controls.Add(this.helpBoxControl1, 0, 4);
			this.tableLayoutPanel3.Controls.Add(this.dgvFiles, 0, 2);
			this.tableLayoutPanel3.Controls.Add(this.label2, 0, 1);
			this.tableLayoutPanel3.Controls.Add(this.scrTextComboBoxFromProject, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.scrTextComboBoxToProject, 1, 1);
			this.tableLayoutPanel3.Controls.Add(this.cmdCancel, 2, 5);
			this.tableLayoutPanel3.Controls.Add(this.cmdOK, 1, 5);
			this.tableLayoutPanel3.Dock = DockStyle.Fill;
			this.tableLayoutPanel3.Location = new Point(0, 0);
			this.tableLayoutPanel3.Margin = new Padding(7);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.Padding = new Padding(23, 22, 28, 22);
			this.tableLayoutPanel3.RowCount = 6;
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 45F));
			this.tableLayoutPanel3.Size = new Size(1349, 1129);
			this.tableLayoutPanel3.TabIndex = 31;
			this.theme.SetThemeForeColor(this.tableLayoutPanel3, "text_normal");
			// 
			// helpBoxControl1
			// 
			this.helpBoxControl1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.helpBoxControl1.BorderStyle = BorderStyle.FixedSingle;
			this.tableLayoutPanel3.SetColumnSpan(this.helpBoxControl1, 3);
			this.helpBoxControl1.Text = "Copy the content of book(s) from one project to another. All books preceded by a check mark will be copied.";
			this.helpBoxControl1.Hidden = false;
			this.helpBoxControl1.Location = new Point(28, 903);
			this.helpBoxControl1.Margin = new Padding(5, 4, 5, 4);
			this.helpBoxControl1.Name = "helpBoxControl1";
			this.helpBoxControl1.Size = new Size(1288, 138);
			this.helpBoxControl1.TabIndex = 55;
			// 
			// scrTextComboBoxFromProject
			// 
			this.scrTextComboBoxFromProject.AllowNone = false;
			this.scrTextComboBoxFromProject.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel3.SetColumnSpan(this.scrTextComboBoxFromProject, 2);
			this.scrTextComboBoxFromProject.DropDownStyle = ComboBoxStyle.DropDownList;
			this.scrTextComboBoxFromProject.FormattingEnabled = true;
			this.scrTextComboBoxFromProject.Location = new Point(190, 42);
			this.scrTextComboBoxFromProject.Margin = new Padding(7, 20, 7, 4);
			this.scrTextComboBoxFromProject.Name = "scrTextComboBoxFromProject";
			this.scrTextComboBoxFromProject.Size = new Size(1124, 37);
			this.scrTextComboBoxFromProject.TabIndex = 29;
			this.theme.SetThemeForeColor(this.scrTextComboBoxFromProject, "text_normal");
			this.scrTextComboBoxFromProject.SelectedIndexChanged += new EventHandler(this.scrTextComboBoxFromProject_SelectedIndexChanged);
			// 
			// scrTextComboBoxToProject
			// 
			this.scrTextComboBoxToProject.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.scrTextComboBoxToProject.AutoAdjustItemHeight = false;
			this.tableLayoutPanel3.SetColumnSpan(this.scrTextComboBoxToProject, 2);
			this.scrTextComboBoxToProject.DrawMode = DrawMode.OwnerDrawVariable;
			this.scrTextComboBoxToProject.DropDownStyle = ComboBoxStyle.DropDownList;
			this.scrTextComboBoxToProject.FormattingEnabled = true;
			this.scrTextComboBoxToProject.Location = new Point(190, 103);
			this.scrTextComboBoxToProject.Margin = new Padding(7, 20, 7, 4);
			this.scrTextComboBoxToProject.Name = "scrTextComboBoxToProject";
			this.scrTextComboBoxToProject.SeparatorColor = Color.Black;
			this.scrTextComboBoxToProject.SeparatorMargin = 1;
			this.scrTextComboBoxToProject.SeparatorStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			this.scrTextComboBoxToProject.SeparatorWidth = 1;
			this.scrTextComboBoxToProject.Size = new Size(1124, 36);
			this.scrTextComboBoxToProject.TabIndex = 59;
			this.theme.SetThemeForeColor(this.scrTextComboBoxToProject, "text_normal");
			this.scrTextComboBoxToProject.SelectedIndexChanged += new EventHandler(this.scrTextComboBoxToProject_SelectedIndexChanged);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = DialogResult.Cancel;
			this.cmdCancel.Font = new Font("Arial", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.cmdCancel.Location = new Point(1104, 1052);
			this.cmdCancel.Margin = new Padding(5, 7, 5, 4);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new Size(212, 51);
			this.cmdCancel.TabIndex = 60;
			this.cmdCancel.Text = "&Cancel";
			this.theme.SetThemeForeColor(this.cmdCancel, "text_normal");
			this.cmdCancel.UseVisualStyleBackColor = false;
			// 
			// lblWarning
			// 
			this.lblWarning.AutoSize = true;
			this.lblWarning.Location = new Point(56, 261);
			this.lblWarning.Margin = new Padding(7, 0, 7, 0);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new Size(490, 29);
			this.lblWarning.TabIndex = 32;
			this.lblWarning.Text = "Select \"From project\" and \"To project\" above";
			this.theme.SetThemeForeColor(this.lblWarning, "text_normal");
			// 
			// CopyBooksForm
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleDimensions = new SizeF(14F, 29F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(1349, 1129);
			this.Controls.Add(this.lblWarning);
			this.Controls.Add(this.tableLayoutPanel3);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new Padding(5, 4, 5, 4);
			this.MinimumSize = new Size(912, 621);
			this.Name = "CopyBooksForm";
			this.ShowInTaskbar = false;
			this.Text = "Copy Book(s)";
			this.FormClosing += new FormClosingEventHandler(this.CopyBooksForm_FormClosing);
			((ISupportInitialize)(this.dgvFiles)).EndInit();
			this.PanelSelectButtons.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			((ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
