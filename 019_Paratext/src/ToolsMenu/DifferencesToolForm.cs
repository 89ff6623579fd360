using System;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.AutoReplace;
using Paratext.Base.ParatextWindows;
using Paratext.Base.UsfmDiff;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext.ToolsMenu
{
	/// <summary>Compare Texts: the differences between two texts (two projects, or versions of one), chapter by chapter.</summary>
	public class DifferencesToolForm : ParatextWindow, IDifferencesWindow
	{
		private readonly bool verseHistoryView;
		private ScrText scrText1;
		private ScrText scrText2;
		private ScrDiffControl diffControl;
		private DiffToolConfigurationInfo configInfo;

		public DifferencesToolForm() : this(false)
		{
		}

		/// <param name="verseHistoryView">the window shows the history of verses (no navigation between texts)</param>
		public DifferencesToolForm(bool verseHistoryView)
		{
			this.verseHistoryView = verseHistoryView;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			foreach (ComboBox combo in new[] { cmbText1, cmbText2 })
				combo.Items.AddRange(ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly).Select(s => (object)s.Name).ToArray());
		}

		public override ScrText ScriptureText => scrText1;

		public override VerseRef Reference
		{
			get { return diffControl.IsReady ? diffControl.Reference : base.Reference; }
			set
			{
				base.Reference = value;
				if (diffControl.IsReady)
					diffControl.Reference = value;
			}
		}

		/// <summary>Compares the projects: the first (which can be edited) with the second.</summary>
		public void Compare(ScrText text1, ScrText text2, VerseRef verseRef)
		{
			scrText1 = text1;
			scrText2 = text2;
			Compare(text1, text1, text1, text2, verseRef);
		}

		/// <summary>Compares the text of getText1 (saved through putText1, when not null) with getText2.</summary>
		public void Compare(ScrText scrText, IGetText getText1, IPutText putText1, IGetText getText2, VerseRef verseRef)
		{
			scrText1 = scrText;
			if (verseRef.IsDefault)
				verseRef = new VerseRef(scrText.BooksPresentSet.SelectedBookNumbers.FirstOrDefault(), 1, 0, scrText.Settings.Versification);
			base.Reference = verseRef;
			ScriptureView view = ScriptureViewSource.Instance.GetDefaultScriptureView(scrText, verseRef);
			diffControl.Setup(scrText, getText2, getText1, putText1, verseRef, true, chkTwoPane.Checked, false, view, true, false,
				verseHistoryView, ThreeWayState.Off);
			UpdateWindowTitle();
		}

		/// <summary>
		/// Shows the texts or revisions the configuration names (a revision read from the project's repository,
		/// no revision: the project's current text, which the first pane can edit) and compares them.
		/// </summary>
		/// <param name="writeScopes">what the window's edits write besides the text (not yet used: the revision
		/// chooser and the locking of extra scopes are left out)</param>
		public void Setup(DiffToolConfigurationInfo info, bool fromRevisionList /* true when opened from a list of revisions */, WriteScope[] writeScopes = null)
		{
			configInfo = info;
			IGetText getText1 = info.TextGetter1;
			IPutText putText1 = info.TextPutter1;
			IGetText getText2 = info.TextGetter2;
			if (info.CreatedFromRevisions)
			{
				getText1 = info.Revision1 == null ? info.ScrText1 : new RevisionText(info.ScrText1, info.Revision1);
				putText1 = info.Revision1 == null ? info.ScrText1 : null;
				getText2 = info.Revision2 == null ? info.ScrText2 : new RevisionText(info.ScrText2, info.Revision2);
			}
			Compare(info.ScrText1, getText1, putText1, getText2, info.InitialVerseRef);
			scrText2 = info.ScrText2;
			UpdateWindowTitle();
		}

		/// <summary>The text of the books of a project at a revision of its repository.</summary>
		private sealed class RevisionText : IGetText
		{
			private readonly ScrText scrText;
			private readonly HgRevision revision;

			public RevisionText(ScrText scrText, HgRevision revision)
			{
				this.scrText = scrText;
				this.revision = revision;
			}

			public event EventHandler<TextChangedEventArgs> TextChanged = (a, b) => { };

			public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
			{
				byte[] data = Hg.Default.GetFileRevision(scrText.Directory, revision.Id, scrText.Settings.BookFileName(vref.BookNum));
				string text = data == null ? "" : scrText.BookEncoding.GetString(data);
				if (!singleChapter || vref.ChapterNum == 0)
					return text;
				var chapters = ScrText.SplitIntoChapters(scrText.Name, vref.BookNum, text);
				return vref.ChapterNum <= chapters.Count ? chapters[vref.ChapterNum - 1] : "";
			}
		}

		/// <summary>Saves the comparison of the current chapter as an HTML file.</summary>
		public void ExportHtml(string path, Action afterSave = null)
		{
			diffControl.ExportHtml(path, afterSave);
		}

		private void btnCompare_Click(object sender, EventArgs e)
		{
			if (cmbText1.SelectedItem == null || cmbText2.SelectedItem == null)
				return;
			Compare(ScrTextCollection.Get((string)cmbText1.SelectedItem), ScrTextCollection.Get((string)cmbText2.SelectedItem),
				new VerseRef());
		}

		public override void Save()
		{
			if (diffControl.IsReady)
				diffControl.Save();
		}

		public override bool PrepareToClose() => !diffControl.IsReady || diffControl.PromptAndSave();

		public override void UpdateWindowTitle()
		{
			if (configInfo?.WindowTitleFormatString != null)
				Text = string.Format(configInfo.WindowTitleFormatString, Localizer.Str("Compare Texts"), scrText1?.Name,
					configInfo.FilterStartRef, configInfo.FilterEndRef);
			else if (configInfo?.PaneCaption1 != null)
				Text = string.Format(Localizer.Str("Compare Texts: {0} - {1}"), configInfo.PaneCaption1, configInfo.PaneCaption2);
			else
				Text = scrText1 == null ? Localizer.Str("Compare Texts") :
				string.Format(Localizer.Str("Compare Texts: {0} - {1}"), scrText1.Name, scrText2?.Name ?? scrText1.Name);
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			return new DifferencesToolFormMemento { TwoPane = chkTwoPane.Checked, ScrTextName2 = scrText2?.Name, ScrTextId2 = scrText2?.Guid };
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
			var diffMemento = (DifferencesToolFormMemento)memento;
			chkTwoPane.Checked = diffMemento.TwoPane;
			scrText1 = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName);
			scrText2 = ScrTextCollection.FindById(diffMemento.ScrTextId2, diffMemento.ScrTextName2);
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			if (scrText1 != null && scrText2 != null)
				Compare(scrText1, scrText2, memento.Reference);
		}

		#region Windows Form Designer generated code

		private ComboBox cmbText1;
		private ComboBox cmbText2;
		private CheckBox chkTwoPane;

		private void InitializeComponent()
		{
			var toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
			cmbText1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
			cmbText2 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
			chkTwoPane = new CheckBox { Text = "Two panes", AutoSize = true };
			var btnCompare = new Button { Text = "Compare" };
			btnCompare.Click += btnCompare_Click;
			toolbar.Controls.AddRange(new Control[] { cmbText1, cmbText2, chkTwoPane, btnCompare });
			diffControl = new ScrDiffControl { Dock = DockStyle.Fill };
			Controls.Add(diffControl);
			Controls.Add(toolbar);
			ClientSize = new System.Drawing.Size(700, 500);
		}

		#endregion
	}
}
