using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Docked window showing one project's progress in one of several views (a ProgressUserControl), chosen in the
	/// scope drop-down. The derived window says which views there are and in which order they are listed.
	/// </summary>
	public abstract class ProgressViewsForm : ParatextWindowWithMenus, ParatextPrintableWindow
	{
		private static readonly string titleStr = Localizer.Str("ProgressViewsForm_1", "Assignments and Progress: {0}");
		private static readonly string bookNotInPlanStr = Localizer.Str("ProgressViewsForm_2", "{0} is not in the project plan.");
		private static readonly string changePlanStr = Localizer.Str("ProgressViewsForm_3", "To include it, add it to the books of the project plan.");
		private static readonly string selectChaptersStr = Localizer.Str("ProgressViewsForm_4", "Choose a book of the project plan to see its progress.");

		protected ScrText scrText;
		protected ReadOnlyProjectProgressInfo progress;
		protected ProgressViewType progressViewType;
		protected TaskAndCheckProgressManager manager;

		protected readonly ToolStripDropDownButton cmbxProgressScope = new ToolStripDropDownButton { Name = "cmbxProgressScope" };
		protected readonly ToolStripMenuItem progressToolStripMenuItem =
			new ToolStripMenuItem(Localizer.Str("ProgressViewsForm_5", "Assignments and Progress")) { Name = "progressToolStripMenuItem" };
		protected readonly ToolStripMenuItem teamProgressChartsToolStripMenuItem =
			new ToolStripMenuItem(Localizer.Str("ProgressViewsForm_6", "Progress Charts")) { Name = "teamProgressChartsToolStripMenuItem" };
		protected readonly ToolStripMenuItem bulkProgressModeToolStripMenuItem =
			new ToolStripMenuItem(Localizer.Str("ProgressViewsForm_7", "Bulk progress mode")) { Name = "bulkProgressModeToolStripMenuItem" };

		private readonly MenuStrip menuStrip = new MenuStrip { Name = "menuStrip" };
		private readonly RibbonWarningMessage ribbon = new RibbonWarningMessage { Dock = DockStyle.Top, Visible = false };
		private readonly Panel viewPanel = new Panel { Dock = DockStyle.Fill };
		private SelectedBooks selectedBooks;
		/// <summary>The book a view asked the next view to show (0: the book of the window's reference)</summary>
		private int requestedBookNum;

		protected ProgressViewsForm()
		{
			var progressMenu = new ToolStripMenuItem(Localizer.Str("ProgressViewsForm_8", "&Progress"));
			progressMenu.DropDownItems.AddRange(new ToolStripItem[] { progressToolStripMenuItem, teamProgressChartsToolStripMenuItem,
				bulkProgressModeToolStripMenuItem, printToolStripMenuItem });
			menuStrip.Items.AddRange(new ToolStripItem[] { progressMenu, cmbxProgressScope });
			progressToolStripMenuItem.Click += (s, e) => AssignmentsAndProgressViewsForm.Display(scrText, ProgressViewType.LastViewed, Reference, ScrollingGroup);
			teamProgressChartsToolStripMenuItem.Click += (s, e) => ProgressChartsViewsForm.Display(scrText, ProgressViewType.BarChartByBookAndStage, Reference);
			bulkProgressModeToolStripMenuItem.Click += (s, e) =>
			{
				manager.BulkProgressMode = !manager.BulkProgressMode;
				RefreshView();
			};
			printToolStripMenuItem.Click += (s, e) => Print();
			Controls.Add(viewPanel);
			Controls.Add(ribbon);
			Controls.Add(menuStrip);
			MainMenuStrip = menuStrip;
		}

		protected ProgressViewsForm(ScrText scrText, ProgressViewType viewType, VerseRef startReference, ReadOnlyProjectProgressInfo progress)
			: this()
		{
			Setup(scrText, viewType, startReference, progress, false);
		}

		/// <summary>The view showing now (null before the first is chosen).</summary>
		protected ProgressUserControl CurrentView { get; private set; }

		public override ScrText ScriptureText => scrText;

		#region Views of the derived window
		/// <summary>Names of the views in the order of the scope drop-down.</summary>
		protected abstract IEnumerable<string> GetProgressViewNames();

		protected abstract ProgressUserControl GetProgressViewFromType(ProgressViewType viewType);

		protected abstract SelectedBooks GetSelectedBooksForViewType(ProgressViewType viewType);

		protected abstract int GetIndexForViewType(ProgressViewType viewType);

		protected abstract ProgressViewType GetViewTypeFromIndex(int progressViewIndex);

		/// <summary>Title of the printed view.</summary>
		protected virtual string PrintTitle()
		{
			return Text;
		}
		#endregion

		/// <summary>Sets the window up for the project's progress; alreadySetup is true when the window showed a
		/// project before.</summary>
		protected virtual void Setup(ScrText newScrText, ProgressViewType viewType, VerseRef initialRef, ReadOnlyProjectProgressInfo progress, bool alreadySetup)
		{
			scrText = newScrText;
			this.progress = progress;
			progressViewType = viewType;
			manager = TaskAndCheckProgressManager.Get(newScrText);
			Reference = initialRef;
			bulkProgressModeToolStripMenuItem.Visible = !progress.IsReadOnly;
		}

		/// <summary>Fills the scope drop-down with the views' names; choosing one shows its view.</summary>
		protected void AddProgressScopeOptions(IEnumerable<string> names)
		{
			cmbxProgressScope.DropDownItems.Clear();
			foreach (string name in names)
			{
				var item = new ToolStripMenuItem(name);
				item.Click += (s, e) => ChangeView(GetViewTypeFromIndex(cmbxProgressScope.DropDownItems.IndexOf(item)));
				cmbxProgressScope.DropDownItems.Add(item);
			}
		}

		/// <summary>Index of the view chosen in the scope drop-down (-1 when none is); before the window shows its first
		/// view, that of the view it is to show.</summary>
		protected int GetSelectedScopeIndex()
		{
			int index = cmbxProgressScope.DropDownItems.OfType<ToolStripMenuItem>().ToList().FindIndex(i => i.Checked);
			return index >= 0 || CurrentView != null || cmbxProgressScope.DropDownItems.Count == 0 ? index : GetIndexForViewType(progressViewType);
		}

		/// <summary>Shows the view of the type (with the settings it is to start with).</summary>
		public virtual void ChangeView(ProgressViewType viewType, IViewSettings settings = null)
		{
			progressViewType = viewType;
			int index = GetIndexForViewType(viewType);
			for (int i = 0; i < cmbxProgressScope.DropDownItems.Count; i++)
			{
				var item = (ToolStripMenuItem)cmbxProgressScope.DropDownItems[i];
				item.Checked = i == index;
				if (item.Checked)
					cmbxProgressScope.Text = item.Text;
			}

			ProgressUserControl oldView = CurrentView;
			ProgressUserControl view = GetProgressViewFromType(viewType);
			view.SelectedUser = oldView?.SelectedUser ?? scrText.User.Name;
			view.Dock = DockStyle.Fill;
			view.SaveRequestedEvent += (s, e) => progress.Save();
			view.RefreshRequestedEvent += (s, e) => RefreshView();
			view.ViewChangedEvent += (s, args) =>
			{
				requestedBookNum = args.BookNum;
				ChangeView(args.ViewType, args.Settings);
			};
			view.SelectedBooksChangedEvent += (s, books) => selectedBooks = books;
			view.ShowBannerEvent += ShowBanner;
			CurrentView = view;
			viewPanel.Controls.Add(view);
			if (oldView != null)
			{
				viewPanel.Controls.Remove(oldView);
				oldView.Dispose();
			}

			selectedBooks = GetSelectedBooksForViewType(viewType);
			// a view of books with none chosen shows the book asked for, else the window's book
			int bookNum = requestedBookNum > 0 ? requestedBookNum : Reference.BookNum;
			requestedBookNum = 0;
			if (selectedBooks.PassageType == PassageType.Book && !selectedBooks.SelectedBookNumbers.Any() && bookNum > 0)
				selectedBooks = new SelectedBooks(bookNum);
			view.Setup(selectedBooks, settings);
			LoadView();
			UpdateMenuStatus();
		}

		/// <summary>Loads the current view again with the books it shows.</summary>
		private void RefreshView()
		{
			if (CurrentView == null)
				return;
			CurrentView.Setup(selectedBooks);
			LoadView();
		}

		private void LoadView()
		{
			if (!CurrentView.HandleNothingToDisplay())
				CurrentView.LoadData();
			CurrentView.LayoutView();
		}

		private void ShowBanner(RibbonMessageType type, ILabelSpan[] spans)
		{
			ribbon.MessageType = type;
			ribbon.SetMessage(spans);
			ribbon.Visible = true;
		}

		/// <summary>The message a view shows for a book that is not in the project plan.</summary>
		public static string BookNotInPlanMessage(int bookNum, bool showChangePlanLink = true, bool showSelectChapters = true)
		{
			string message = string.Format(bookNotInPlanStr, CanonX.BookNumberToName(bookNum));
			if (showChangePlanLink)
				message += " " + changePlanStr;
			if (showSelectChapters)
				message += " " + selectChaptersStr;
			return "<span class='bookNotInPlan'>" + message + "</span>";
		}

		#region ParatextWindow
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The window that fills its drop-down later shows its first view then.
			if (CurrentView == null && scrText != null && cmbxProgressScope.DropDownItems.Count > 0)
				ChangeView(progressViewType);
		}

		public override void UpdateWindowTitle()
		{
			if (scrText == null)
				return;
			Text = string.Format(titleStr, scrText.Name);
			DockHandler.ToolTipText = Text + "\n" + scrText;
		}

		public override void UpdateMenuStatus()
		{
			base.UpdateMenuStatus();
			printToolStripMenuItem.Enabled = CurrentView?.SupportsPrinting == true;
			bulkProgressModeToolStripMenuItem.Checked = manager?.BulkProgressMode == true;
		}

		public void Print()
		{
			if (CurrentView?.SupportsPrinting == true)
				CurrentView.Print(PrintTitle());
		}

		public override void Save()
		{
			CurrentView?.SaveChanges();
		}

		public override bool PrepareToClose()
		{
			Save();
			return true;
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
		}

		/// <summary>Shows the memento's project at the view it names.</summary>
		protected override void SetState(ParatextWindowMemento memento)
		{
			ScrText project = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName, false, false, true);
			if (project == null)
				throw new RestoreMementoException();
			Setup(project, ((ProgressViewsFormMemento)memento).ViewType, memento.Reference, project.Progress, scrText != null);
		}
		#endregion
	}
}
