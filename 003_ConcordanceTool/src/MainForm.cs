using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CBUtilities;
using ConcordanceTool.Data;
using ConcordanceTool.Properties;
using NetLoc;
using Paratext.Data;

namespace ConcordanceTool
{
	/// <summary>
	/// The main window of the Concordance Builder: the concordance being edited, with its headings,
	/// and the commands on it (menus File and Edit).
	/// </summary>
	public partial class MainForm : Form
	{
		private const string fileFilter = "Concordance (*.cnc)|*.cnc|All files (*.*)|*.*";
		// Longest phrase (in words) the glosser looks for in the project text.
		private const int prjPhraseLen = 3;

		private readonly ActionManager actionManager = new ActionManager();
		private readonly ListBox uiEntries = new ListBox();
		private readonly ToolStripMenuItem uiUndo;
		private readonly ToolStripMenuItem uiRedo;
		private readonly ToolStripMenuItem uiRecentFiles;
		private Concordance conc;
		private TextSource textSource;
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
			file.DropDownItems.Add(Localizer.Str("MainForm_Merge", "&Merge concordance..."), null, (s, e) => MergeCommand());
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
			edit.DropDownItems.Add(Localizer.Str("MainForm_Delete", "&Delete heading"), null, (s, e) => DeleteSelectedTopic());
			edit.DropDownItems.Add(Localizer.Str("MainForm_Verify", "&Verify against the text"), null, (s, e) => Run(() => VerifyText()));
			edit.DropDownItems.Add(Localizer.Str("MainForm_Checks", "Run &checks..."), null, (s, e) => ChecksCommand());
			edit.DropDownItems.Add(Localizer.Str("MainForm_Quotations", "Choose &quotations..."), null, (s, e) => QuotationsCommand());
			edit.DropDownItems.Add(Localizer.Str("MainForm_Layout", "&Layout options..."), null, (s, e) => LayoutCommand());
			edit.DropDownItems.Add(Localizer.Str("MainForm_ViewByVerse", "View by &verse..."), null, (s, e) => ViewByVerseCommand());
			AddEntriesMenuItem(edit);
			menu.Items.Add(file);
			menu.Items.Add(edit);

			uiEntries.Dock = DockStyle.Fill;
			Controls.Add(uiEntries);
			Controls.Add(menu);
			MainMenuStrip = menu;

			actionManager.ActionPerformed += (s, e) => { changed = true; UpdateDisplay(); };
			UpdateRecentFiles();
			if (!string.IsNullOrEmpty(initialFile))
				OpenFile(initialFile);
			UpdateDisplay();
		}

		/// <summary>
		/// The concordance being edited (null before one is opened or made).
		/// </summary>
		public Concordance Concordance
		{
			get { return conc; }
		}

		public ActionManager ActionManager
		{
			get { return actionManager; }
		}

		#region Jobs
		/// <summary>
		/// Does an action on the concordance so that it can be undone.
		/// </summary>
		public void PerformAction(UndoableAction action, string description)
		{
			actionManager.DoAction(action, this, description);
		}

		/// <summary>
		/// Makes the concordance of a project by glossing the concordance of a model text.
		/// </summary>
		public void NewFromModel(string modelPath, ScrText project)
		{
			Concordance mdlConc = Concordance.Load(modelPath);
			if (mdlConc == null)
				throw new CBException(string.Format(Localizer.Str("MainForm_CannotRead", "Cannot read {0}"), modelPath));
			var canon = new CustomCanon(project.BooksPresentSet.SelectedBookIds);
			SetConcordance(ConcordanceUtilities.CreateConcordance(project.Guid, project.Name, canon, mdlConc, prjPhraseLen, true));
			changed = true;
		}

		public void OpenFile(string path)
		{
			Concordance loaded = Concordance.Load(path);
			if (loaded == null)
				throw new CBException(string.Format(Localizer.Str("MainForm_CannotRead", "Cannot read {0}"), path));
			SetConcordance(loaded);
			AddRecentFile(path);
		}

		public void SaveFile(string path)
		{
			Concordance.Save(conc, path);
			conc.Path = path;
			changed = false;
			AddRecentFile(path);
			UpdateDisplay();
		}

		/// <summary>
		/// Reads the headings, their quotations, descriptions and links from the LST, DES and REF
		/// files of a folder.
		/// </summary>
		public void ImportLst(string folder)
		{
			new LSTFileImporter(conc, TextSource).ImportDirectory(folder);
			actionManager.Clear();
			changed = true;
			SetConcordance(conc);
		}

		/// <summary>
		/// Adds the headings of another concordance of the same text to this one.
		/// </summary>
		public void MergeFile(string path)
		{
			Concordance source = Concordance.Load(path);
			if (source == null)
				throw new CBException(string.Format(Localizer.Str("MainForm_CannotRead", "Cannot read {0}"), path));
			// Loading made the source the current index; this one stays current.
			CBGlobal.CurrentIndex = conc;
			ConcMerger.Merge(conc, source, TextSource);
			actionManager.Clear();
			changed = true;
			SetConcordance(conc);
		}

		/// <summary>
		/// Checks the quotations against the project's text as it is now, placing again those whose verses changed
		/// (by hand where their words can't be found). False when some stay unplaced.
		/// </summary>
		public bool VerifyText()
		{
			// The verses read before (kept by the text source) may have changed since.
			textSource = null;
			bool verified = ConcVerifier.VerifyAndCorrect(conc, TextSource, this, out bool changesMade);
			if (changesMade)
			{
				actionManager.Clear();
				changed = true;
				UpdateDisplay();
			}
			return verified;
		}

		/// <summary>
		/// Takes the layout options shown in a layout control into the concordance.
		/// </summary>
		public void ApplyLayout(ConcFormatControl layout)
		{
			layout.SaveData();
			changed = true;
			UpdateDisplay();
		}

		/// <summary>
		/// Writes the USFM of the index, laid out by its export options, to a file.
		/// </summary>
		public void ExportUsfm(string path)
		{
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
			int style = conc.Format.ExportDescBracketsStyle;
			string prefix = brackets[2 * style], postfix = brackets[2 * style + 1];
			ConcFormat f = conc.Format;
			return new USFMExporter(conc, TextSource, f.ExportIndexLetters, f.ExportIncludeDescriptions,
				f.ExportDescNextLine, f.ExportDescIndent, f.ExportDescItalics, f.ExportRemoveNumIfDesc, prefix, postfix,
				f.ExportIncludeSees, f.ExportSeesNextLine, false);
		}
		/// <summary>
		/// The text of the project the concordance covers.
		/// </summary>
		private TextSource TextSource
		{
			get
			{
				if (textSource == null || textSource.ScrText != conc.Project)
					textSource = conc.Project == null ? null : new TextSource(conc.Project);
				return textSource;
			}
		}
		#endregion

		#region Commands
		private void ExportUsfmCommand()
		{
			if (conc == null)
				return;
			using (var dlg = new SaveFileDialog { Filter = "USFM (*.sfm)|*.sfm|All files (*.*)|*.*" })
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					Run(() => ExportUsfm(dlg.FileName));
			}
		}

		private void WriteIntoBookCommand()
		{
			if (conc?.Project == null)
				return;
			string book = ProjectChooser.ChooseBook(this);
			if (book != null)
				Run(() => WriteIntoBook(book));
		}

		private void NewFromModelCommand()
		{
			if (!ConfirmDiscard())
				return;
			string modelPath = AskFile(new OpenFileDialog(), Localizer.Str("MainForm_ChooseModel", "Choose the model concordance"));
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
			if (conc == null)
				return;
			string path = conc.Path;
			if (askPath || string.IsNullOrEmpty(path))
				path = AskFile(new SaveFileDialog(), null);
			if (path != null)
				Run(() => SaveFile(path));
		}

		private void ImportLstCommand()
		{
			if (conc == null)
				return;
			using (var dlg = new FolderBrowserDialog())
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					Run(() => ImportLst(dlg.SelectedPath));
			}
		}

		private void MergeCommand()
		{
			if (conc == null)
				return;
			string path = AskFile(new OpenFileDialog(), Localizer.Str("MainForm_ChooseMerge", "Choose the concordance to merge in"));
			if (path != null)
				Run(() => MergeFile(path));
		}

		private void ChecksCommand()
		{
			if (conc?.Project == null)
				return;
			using (var dlg = new RunChecksForm(conc, TextSource, this))
				dlg.ShowDialog(this);
		}

		private void QuotationsCommand()
		{
			if (conc?.Project == null)
				return;
			using (var dlg = new Form { Text = Localizer.Str("MainForm_QuotationsTitle", "Choose quotations"), Width = 800, Height = 600,
				StartPosition = FormStartPosition.CenterParent })
			{
				var quotations = new CutStrings.CutStringControl { Dock = DockStyle.Fill };
				dlg.Controls.Add(quotations);
				quotations.CutChanged += (s, e) => changed = true;
				// Automatic choice of quotations changes the entries too.
				changed = true;
				dlg.Shown += (s, e) => Run(() => quotations.Setup(conc, TextSource));
				dlg.ShowDialog(this);
			}
			UpdateDisplay();
		}

		private void LayoutCommand()
		{
			if (conc == null)
				return;
			using (var dlg = new Form { Text = Localizer.Str("MainForm_LayoutTitle", "Layout options"), Width = 600, Height = 420,
				StartPosition = FormStartPosition.CenterParent })
			{
				var layout = new ConcFormatControl { Dock = DockStyle.Fill };
				var ok = new Button { Text = Localizer.Str("MainForm_OK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				dlg.Controls.Add(layout);
				dlg.Controls.Add(ok);
				dlg.AcceptButton = ok;
				layout.LoadData(conc, TextSource);
				if (dlg.ShowDialog(this) == DialogResult.OK)
					Run(() => ApplyLayout(layout));
			}
		}

		/// <summary>Puts Edit > Add entries by keyword in the menu (MainForm.AddEntries.cs, built with AddEntriesForm).</summary>
		partial void AddEntriesMenuItem(ToolStripMenuItem edit);

		private void ViewByVerseCommand()
		{
			if (conc?.Project == null)
				return;
			// Opens at the first quotation of the selected heading, else at the first verse of the first book.
			string bbbcccvvv = (uiEntries.SelectedItem as ConcTopic)?.Entries.FirstOrDefault()?.VerseRef ??
				(conc.Canon.BookSet.FirstSelectedBookNum * 1000000 + 1001).ToString("D9");
			using (var dlg = new ViewByVerseForm(conc, TextSource, bbbcccvvv, actionManager))
			{
				dlg.ShowDialog(this);
				if (dlg.GotoTopic != null)
					uiEntries.SelectedItem = dlg.GotoTopic;
			}
		}

		private void DeleteSelectedTopic()
		{
			if (uiEntries.SelectedItem is ConcTopic topic)
				PerformAction(new DeleteTopicAction(conc, topic), Localizer.Str("MainForm_DeleteHeading", "Delete heading"));
		}
		#endregion

		private void SetConcordance(Concordance newConc)
		{
			if (conc != newConc)
				actionManager.Clear();
			conc = newConc;
			CBGlobal.CurrentIndex = conc;
			UpdateDisplay();
		}

		private void UpdateDisplay()
		{
			uiEntries.BeginUpdate();
			uiEntries.Items.Clear();
			if (conc != null)
				uiEntries.Items.AddRange(conc.Topics.OrderBy(t => t, new TopicComparer(conc)).ToArray());
			uiEntries.EndUpdate();
			uiUndo.Enabled = actionManager.CanUndo;
			uiUndo.Text = Localizer.Str("MainForm_Undo", "&Undo") + " " + actionManager.UndoDescription;
			uiRedo.Enabled = actionManager.CanRedo;
			uiRedo.Text = Localizer.Str("MainForm_Redo", "&Redo") + " " + actionManager.RedoDescription;
			Text = CBGlobal.ApplicationName + (conc == null ? "" : " - " + conc.TextName + (changed ? " *" : ""));
		}

		private void AddRecentFile(string path)
		{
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
				string file = path;
				uiRecentFiles.DropDownItems.Add(file, null, (s, e) => { if (ConfirmDiscard()) Run(() => OpenFile(file)); });
			}
		}

		private bool ConfirmDiscard()
		{
			if (conc == null || !changed)
				return true;
			return MessageBox.Show(this, Localizer.Str("MainForm_Discard", "Discard the changes to the open concordance?"),
				CBGlobal.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		private string AskFile(FileDialog dlg, string title)
		{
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
			if (e.CloseReason == CloseReason.UserClosing && !ConfirmDiscard())
				e.Cancel = true;
			base.OnFormClosing(e);
		}
	}
}
