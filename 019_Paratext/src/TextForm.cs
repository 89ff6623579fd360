using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.InternalShared.ProjectComments;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext
{
	/// <summary>
	/// The text window: a project's text (a chapter, or the whole book) in the scripture editor, edited and saved
	/// there. Moving to another chapter or book loads that one (unsaved edits are saved or dropped as the user says).
	/// </summary>
	public class TextForm : ParatextWindow, ITextWindow
	{
		private ScrText scrText;
		/// <summary>Whether the view can be chosen for the book of the project: module specification views only for books
		/// with an associated Bible module, the study Bible additions view only for a study Bible additions project</summary>
		public static bool IsViewSelectable(ScrText scrText, ScriptureView view, int bookNum)
		{
			if (view.IsModuleSpecification)
				return scrText.Settings.BibleModuleAssociations.GetAssociatedModule(bookNum) != null;
			return !view.IsStudyBibleAdditions() || scrText.Settings.IsStudyBibleAdditions;
		}

		/// <summary>A checkable item for each notes project: checked when its notes are shown in the text; clicking
		/// shows or hides them</summary>
		public static ToolStripItem[] GetNoteProjectMenuItems(ScrText scrText)
		{
			return ScrTextCollection.ScrTexts(IncludeProjects.All)
				.Where(scr => scr.Settings.TranslationInfo.Type.IsNoteType())
				.Select(noteScrText => (ToolStripItem)new ToolStripMenuItem(noteScrText.Name, null, (s, e) =>
					{
						var item = (ToolStripMenuItem)s;
						item.Checked = !item.Checked;
						ConsultantNotesAnnotationSource.SetDisplayStatusFor(scrText, noteScrText, item.Checked);
					})
					{ Checked = ConsultantNotesAnnotationSource.AreAnnotationsDisplayedFor(scrText, noteScrText) })
				.ToArray();
		}

		private ScriptureView view;
		private bool byChapter = true;
		private VerseRef loadedRef;

		public TextForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			Editor.ReferenceChanged += (s, e) => base.Reference = Editor.Reference;
			Editor.AutoSaveChanges = Properties.Settings.Default.TextForm_AutoSaveChanges;
		}

		public TextForm(ScrText scrText, VerseRef verseRef) : this()
		{
			this.scrText = scrText;
			Reference = verseRef;
		}

		/// <summary>The editor showing the text</summary>
		public ScriptureEditorControl Editor { get; private set; }

		public IScriptureEditorControl EditorControl => Editor;

		public override ScrText ScriptureText => scrText;

		public override VerseRef Reference
		{
			get { return base.Reference; }
			set
			{
				base.Reference = value;
				if (scrText == null || value.IsDefault)
					return;
				if (loadedRef.IsDefault || loadedRef.BookNum != value.BookNum || byChapter && loadedRef.ChapterNum != value.ChapterNum)
					LoadText(value);
				Editor.Reference = value;
			}
		}

		private void LoadText(VerseRef verseRef)
		{
			if (!loadedRef.IsDefault && !Editor.PromptAndSave())
				return;
			view = view ?? ScriptureViewSource.Instance.GetDefaultScriptureView(scrText, verseRef);
			Editor.LoadText(scrText, scrText, scrText, view, verseRef, byChapter);
			loadedRef = verseRef;
			UpdateWindowTitle();
		}

		public override void Save()
		{
			if (Editor.Modified)
				Editor.Save();
		}

		public override bool PrepareToClose() => Editor.PromptAndSave();

		public override void UpdateWindowTitle()
		{
			Text = scrText == null ? Localizer.Str("Text") : scrText.Name;
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			return new TextFormMemento { ViewName = view?.Name, ByChapter = byChapter };
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
			var textMemento = (TextFormMemento)memento;
			scrText = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName);
			byChapter = textMemento.ByChapter;
			if (!string.IsNullOrEmpty(textMemento.ViewName))
				view = ScriptureViewSource.Instance.GetViewByName(textMemento.ViewName);
			loadedRef = new VerseRef();
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			// RestoreMemento has set the reference (without loading), so the text is loaded here
			Reference = base.Reference;
		}

		private void InitializeComponent()
		{
			Editor = new ScriptureEditorControl { Dock = DockStyle.Fill };
			Controls.Add(Editor);
			ClientSize = new System.Drawing.Size(600, 500);
		}
	}
}
