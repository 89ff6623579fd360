/*
 * Keeps one names index at a time and shows its visible entries, sorted, in a list beside a
 * categories panel, with File and Edit menus that act on it. Each command first checks the state,
 * then asks the user for paths through dialogs, then hands a job to Run, which shows a wait cursor
 * and reports CBException to the user. The state that commands share is ni (copied into
 * CBGlobal.CurrentIndex by SetIndex), the changed flag and the undo history in actionManager. That
 * history is cleared when a different index is set and after an import or a merge. UpdateDisplay
 * rebuilds the list, the undo and redo items and the title after each change.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CBUtilities;
using NamesIndexTool.Data;
using NamesIndexTool.Properties;
using NetLoc;
using Paratext.Data;

namespace NamesIndexTool
{
	/// <summary>
	/// The main window of the Names Index Tool: the names index being edited, with its entries and
	/// categories, and the commands on it (menus File and Edit).
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Used by AskFile for every names-index dialog: open, save, the model choice and the merge
		/// choice.
		/// </summary>
		private const string fileFilter = "Names index (*.nix)|*.nix|All files (*.*)|*.*";
		// Longest phrase (in words) the glosser looks for in the project text.
		private const int prjPhraseLen = 3;

		/// <summary>
		/// Holds the undo and redo history; each action it performs marks the index changed and
		/// refreshes the window.
		/// </summary>
		private readonly ActionManager actionManager = new ActionManager();
		private readonly ListBox uiEntries = new ListBox();
		private readonly CategoriesControl uiCategories = new CategoriesControl();
		private readonly ToolStripMenuItem uiUndo;
		private readonly ToolStripMenuItem uiRedo;
		private readonly ToolStripMenuItem uiRecentFiles;
		/// <summary>
		/// Null until a file is opened or a new index is made; most commands return early while it
		/// is null.
		/// </summary>
		private NamesIndex ni;
		/// <summary>
		/// Set by actions, by a new index, by an import and by a merge, and cleared only by
		/// SaveFile; it adds " *" to the title and makes ConfirmDiscard ask before work is lost.
		/// </summary>
		private bool changed;

		public MainForm(string initialFile)
		{
			Text = CBGlobal.ApplicationName;
			Icon = Resources.Icon;
			Width = 800;
			Height = 600;

			var menu = new MenuStrip();
			var file = new ToolStripMenuItem(Localizer.Str("MainForm_File", "&File"));
			file.DropDownItems.Add(Localizer.Str("MainForm_New", "&New from model..."), null, (s, e) => NewFromModelCommand());
			file.DropDownItems.Add(Localizer.Str("MainForm_Open", "&Open..."), null, (s, e) => OpenCommand());
			file.DropDownItems.Add(Localizer.Str("MainForm_Save", "&Save"), null, (s, e) => SaveCommand(false));
			file.DropDownItems.Add(Localizer.Str("MainForm_SaveAs", "Save &As..."), null, (s, e) => SaveCommand(true));
			file.DropDownItems.Add(new ToolStripSeparator());
			file.DropDownItems.Add(Localizer.Str("MainForm_ImportLst", "&Import LST files..."), null, (s, e) => ImportLstCommand());
			file.DropDownItems.Add(Localizer.Str("MainForm_Merge", "&Merge names index..."), null, (s, e) => MergeCommand());
			file.DropDownItems.Add(new ToolStripSeparator());
			file.DropDownItems.Add(Localizer.Str("MainForm_ExportUsfm", "&Export USFM..."), null, (s, e) => ExportUsfmCommand());
			file.DropDownItems.Add(Localizer.Str("MainForm_WriteBook", "&Write into project book..."), null, (s, e) => WriteIntoBookCommand());
			file.DropDownItems.Add(new ToolStripSeparator());
			uiRecentFiles = new ToolStripMenuItem(Localizer.Str("MainForm_Recent", "&Recent files"));
			file.DropDownItems.Add(uiRecentFiles);
			file.DropDownItems.Add(Localizer.Str("MainForm_Exit", "E&xit"), null, (s, e) => Close());
			var edit = new ToolStripMenuItem(Localizer.Str("MainForm_Edit", "&Edit"));
			uiUndo = new ToolStripMenuItem(Localizer.Str("MainForm_Undo", "&Undo"), null, (s, e) => actionManager.Undo(), Keys.Control | Keys.Z);
			uiRedo = new ToolStripMenuItem(Localizer.Str("MainForm_Redo", "&Redo"), null, (s, e) => actionManager.Redo(), Keys.Control | Keys.Y);
			edit.DropDownItems.Add(uiUndo);
			edit.DropDownItems.Add(uiRedo);
			edit.DropDownItems.Add(Localizer.Str("MainForm_Delete", "&Delete name"), null, (s, e) => DeleteSelectedEntry());
			menu.Items.Add(file);
			menu.Items.Add(edit);

			var split = new SplitContainer { Dock = DockStyle.Fill };
			uiEntries.Dock = DockStyle.Fill;
			uiCategories.Dock = DockStyle.Fill;
			split.Panel1.Controls.Add(uiEntries);
			split.Panel2.Controls.Add(uiCategories);
			Controls.Add(split);
			// The menu is added after the fill-docked split, so docking gives the menu the top
			// edge first and the split fills what is left.
			Controls.Add(menu);
			MainMenuStrip = menu;

			actionManager.ActionPerformed += (s, e) => { changed = true; UpdateDisplay(); };
			UpdateRecentFiles();
			// This call is not wrapped in Run, so an unreadable file throws CBException out of the
			// constructor.
			if (!string.IsNullOrEmpty(initialFile))
				OpenFile(initialFile);
			UpdateDisplay();
		}

		/// <summary>
		/// The names index being edited (null before one is opened or made).
		/// </summary>
		public NamesIndex NamesIndex
		{
			get { return ni; }
		}

		public ActionManager ActionManager
		{
			get { return actionManager; }
		}

		#region Jobs
		/// <summary>
		/// Makes the names index of a project by glossing the names index of a model text.
		/// </summary>
		public void NewFromModel(string modelPath, ScrText project)
		{
			// Load returns null when the file cannot be read, which is turned into a CBException
			// for Run to report.
			NamesIndex mdlNI = NamesIndex.Load(modelPath);
			if (mdlNI == null)
				throw new CBException(string.Format(Localizer.Str("MainForm_CannotRead", "Cannot read {0}"), modelPath));
			// The project's selected books, as a canon, limit which books the model's names are
			// glossed against.
			var canon = new CustomCanon(project.BooksPresentSet.SelectedBookIds);
			// A new index object, so SetIndex also clears the undo history.
			SetIndex(NamesIndexUtilities.CreateNamesIndex(project.Guid, project.Name, canon, mdlNI, prjPhraseLen));
			changed = true;
		}

		public void OpenFile(string path)
		{
			NamesIndex loaded = NamesIndex.Load(path);
			if (loaded == null)
				throw new CBException(string.Format(Localizer.Str("MainForm_CannotRead", "Cannot read {0}"), path));
			SetIndex(loaded);
			AddRecentFile(path);
		}

		public void SaveFile(string path)
		{
			// Pushes pending edits in the categories panel into ni before it is written; without
			// this step they would be left out of the file.
			uiCategories.SaveData();
			NamesIndex.Save(ni, path);
			// The path is set only after Save returns, so a failed save keeps the old path, and a
			// later plain Save writes to this path without asking.
			ni.Path = path;
			changed = false;
			AddRecentFile(path);
			UpdateDisplay();
		}

		/// <summary>
		/// Reads the names, their verses, descriptions and links from the LST, DES, REF and TAG
		/// files of a folder.
		/// </summary>
		public void ImportLst(string folder)
		{
			// The importer adds to the open index in place rather than making a new one.
			new LSTFileImporter(ni).ImportDirectory(folder);
			actionManager.Clear();
			changed = true;
			// SetIndex gets the same object, so it would not clear the history itself; the Clear
			// above does it, because the import changed the index outside the action manager.
			SetIndex(ni);
		}

		/// <summary>
		/// Adds the names of another names index to this one.
		/// </summary>
		public void MergeFile(string path)
		{
			NamesIndex source = NamesIndex.Load(path);
			if (source == null)
				throw new CBException(string.Format(Localizer.Str("MainForm_CannotRead", "Cannot read {0}"), path));
			// Loading made the source the current index; this one stays current.
			CBGlobal.CurrentIndex = ni;
			NIMerger.Merge(ni, source);
			// Adds the source's categories that this index lacks, in the source's order, after its
			// own; categories already present are not duplicated.
			foreach (string category in source.IncludedCategories.Where(c => !ni.IncludedCategories.Contains(c)))
				ni.IncludedCategories.Add(category);
			actionManager.Clear();
			changed = true;
			SetIndex(ni);
		}
		/// <summary>
		/// Writes the USFM of the index, laid out by its export options, to a file.
		/// </summary>
		public void ExportUsfm(string path)
		{
			// The file is overwritten, and the writer is disposed even when the export throws.
			using (var writer = new StreamWriter(path))
				CreateExporter().WriteUSFM(writer);
		}

		/// <summary>
		/// Puts the USFM of the index into a book of its project (made if missing), with its layout settings.
		/// </summary>
		public void WriteIntoBook(string bookId)
		{
			CreateExporter().WriteToParatext(bookId);
		}

		private USFMExporter CreateExporter()
		{
			// Bracket styles: none, round, square.
			string[] brackets = { "", "", "(", ")", "[", "]" };
			int style = ni.Format.ExportDescBracketsStyle;
			string prefix = brackets[2 * style], postfix = brackets[2 * style + 1];
			NIFormat f = ni.Format;
			// An ExportNameStyle of 0 gives the format "{0}"; any other value gives "{0} ({1})".
			return new USFMExporter(ni, new BookInfoSource(ni.Project), f.ExportIndexLetters, f.ExportIncludeDescriptions,
				f.ExportDescNextLine, f.ExportDescIndent, f.ExportDescItalics, f.ExportRemoveNumIfDesc, prefix, postfix,
				f.ExportIncludeSees, f.ExportSeesNextLine, f.ExportNameStyle == 0 ? "{0}" : "{0} ({1})");
		}
		#endregion

		#region Commands
		private void ExportUsfmCommand()
		{
			if (ni == null)
				return;
			using (var dlg = new SaveFileDialog { Filter = "USFM (*.sfm)|*.sfm|All files (*.*)|*.*" })
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					Run(() => ExportUsfm(dlg.FileName));
			}
		}

		private void WriteIntoBookCommand()
		{
			// Writing into a book needs both an open index and a project linked to it.
			if (ni?.Project == null)
				return;
			string book = ProjectChooser.ChooseBook(this);
			if (book != null)
				Run(() => WriteIntoBook(book));
		}

		private void NewFromModelCommand()
		{
			// The discard question comes before any dialog, so the user can stop before choosing
			// files.
			if (!ConfirmDiscard())
				return;
			string modelPath = AskFile(new OpenFileDialog(), Localizer.Str("MainForm_ChooseModel", "Choose the model names index"));
			if (modelPath == null)
				return;
			ScrText project = ProjectChooser.Choose(this);
			if (project != null)
				Run(() => NewFromModel(modelPath, project));
		}

		private void OpenCommand()
		{
			if (!ConfirmDiscard())
				return;
			string path = AskFile(new OpenFileDialog(), null);
			if (path != null)
				Run(() => OpenFile(path));
		}

		private void SaveCommand(bool askPath)
		{
			if (ni == null)
				return;
			string path = ni.Path;
			// With no path yet, a plain Save acts like Save As.
			if (askPath || string.IsNullOrEmpty(path))
				path = AskFile(new SaveFileDialog(), null);
			if (path != null)
				Run(() => SaveFile(path));
		}

		private void ImportLstCommand()
		{
			if (ni == null)
				return;
			using (var dlg = new FolderBrowserDialog())
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					Run(() => ImportLst(dlg.SelectedPath));
			}
		}

		private void MergeCommand()
		{
			if (ni == null)
				return;
			string path = AskFile(new OpenFileDialog(), Localizer.Str("MainForm_ChooseMerge", "Choose the names index to merge in"));
			if (path != null)
				Run(() => MergeFile(path));
		}

		private void DeleteSelectedEntry()
		{
			// With no entry selected the pattern fails and nothing is done; the delete goes
			// through the action manager so it can be undone.
			if (uiEntries.SelectedItem is NIEntry entry)
				actionManager.DoAction(new DeleteEntryAction(ni, entry), this, Localizer.Str("MainForm_DeleteName", "Delete name"));
		}
		#endregion

		private void SetIndex(NamesIndex newIndex)
		{
			// Only a different index object clears the history; setting the same one again keeps
			// it.
			if (ni != newIndex)
				actionManager.Clear();
			ni = newIndex;
			CBGlobal.CurrentIndex = ni;
			uiCategories.LoadData(ni);
			UpdateDisplay();
		}

		private void UpdateDisplay()
		{
			uiEntries.BeginUpdate();
			uiEntries.Items.Clear();
			if (ni != null)
				uiEntries.Items.AddRange(ni.Entries.Where(ni.IsEntryVisible).OrderBy(e => e, new EntryComparer(ni)).ToArray());
			uiEntries.EndUpdate();
			uiUndo.Enabled = actionManager.CanUndo;
			// The manager's description of the next undo or redo step follows the menu word.
			uiUndo.Text = Localizer.Str("MainForm_Undo", "&Undo") + " " + actionManager.UndoDescription;
			uiRedo.Enabled = actionManager.CanRedo;
			uiRedo.Text = Localizer.Str("MainForm_Redo", "&Redo") + " " + actionManager.RedoDescription;
			Text = CBGlobal.ApplicationName + (ni == null ? "" : " - " + ni.TextName + (changed ? " *" : ""));
		}

		private void AddRecentFile(string path)
		{
			// The path moves to the front with its earlier place removed, and the list is cut to
			// 8; for example a, b, c with b opened becomes b, a, c.
			StringCollection mru = Settings.Default.MRUFiles ?? new StringCollection();
			mru.Remove(path);
			mru.Insert(0, path);
			while (mru.Count > 8)
				mru.RemoveAt(mru.Count - 1);
			Settings.Default.MRUFiles = mru;
			UpdateRecentFiles();
		}

		private void UpdateRecentFiles()
		{
			uiRecentFiles.DropDownItems.Clear();
			if (Settings.Default.MRUFiles == null)
				return;
			foreach (string path in Settings.Default.MRUFiles)
			{
				// Each menu item's handler captures its own path.
				string file = path;
				// Asks about unsaved work first, then opens through Run so a missing or unreadable
				// file is reported.
				uiRecentFiles.DropDownItems.Add(file, null, (s, e) => { if (ConfirmDiscard()) Run(() => OpenFile(file)); });
			}
		}

		private bool ConfirmDiscard()
		{
			// Nothing to lose when no index is open or nothing changed since the last save or
			// load.
			if (ni == null || !changed)
				return true;
			return MessageBox.Show(this, Localizer.Str("MainForm_Discard", "Discard the changes to the open names index?"),
				CBGlobal.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		private string AskFile(FileDialog dlg, string title)
		{
			// Callers pass a dialog made on the spot; this using disposes it.
			using (dlg)
			{
				dlg.Filter = fileFilter;
				if (title != null)
					dlg.Title = title;
				return dlg.ShowDialog(this) == DialogResult.OK ? dlg.FileName : null;
			}
		}

		/// <summary>
		/// Runs a job, telling the user of its errors.
		/// </summary>
		private void Run(Action job)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				// Only CBException is caught here; other exceptions pass on to the caller, and the
				// cursor is reset in either case.
				job();
			}
			catch (CBException ex)
			{
				ex.ReportToUser();
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only a close started by the user asks; other close reasons do not.
			if (e.CloseReason == CloseReason.UserClosing && !ConfirmDiscard())
				e.Cancel = true;
			base.OnFormClosing(e);
		}
	}
}
