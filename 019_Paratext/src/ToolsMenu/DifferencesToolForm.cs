using System;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.AutoReplace;
using Paratext.Base.ParatextWindows;
using Paratext.Base.UsfmDiff;
using Paratext.Data;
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
			Text = scrText1 == null ? Localizer.Str("Compare Texts") :
				string.Format(Localizer.Str("Compare Texts: {0} - {1}"), scrText1.Name, scrText2?.Name ?? scrText1.Name);
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			return new DifferencesToolFormMemento { TwoPane = chkTwoPane.Checked, ScrTextName2 = scrText2?.Name, ScrTextId2 = scrText2?.Guid };
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			var diffMemento = (DifferencesToolFormMemento)memento;
			chkTwoPane.Checked = diffMemento.TwoPane;
			scrText1 = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName);
			scrText2 = ScrTextCollection.FindById(diffMemento.ScrTextId2, diffMemento.ScrTextName2);
		}

		protected override void SetState(ParatextWindowMemento memento)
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
