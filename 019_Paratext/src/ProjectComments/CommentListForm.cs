using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Users;
using SIL.Scripture;

namespace Paratext.ProjectComments
{
	/// <summary>The Notes window: the note threads of one or more projects, one line each, ordered by verse.</summary>
	public class CommentListForm : ParatextWindow
	{
		private readonly List<ScrText> scrTexts = new List<ScrText>();
		private SortType sortType = SortType.Verse;
		private List<CommentTag> unresolvedTagFilter;
		private ListView lstThreads;

		/// <summary>Back color of the threads the user has not read.</summary>
		public static Color HighlightColor { get; set; } = Color.LightYellow;

		/// <summary>Raised when the user asks for the history of a note's verse.</summary>
		public static event Action<VerseRef, ScrText> RequestVerseHistory;

		/// <summary>Used when the window is restored from a memento.</summary>
		public CommentListForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public CommentListForm(IEnumerable<ScrText> scrTexts) : this()
		{
			this.scrTexts.AddRange(scrTexts);
			LoadThreads();
			UpdateWindowTitle();
		}

		public override ScrText ScriptureText => scrTexts.FirstOrDefault();

		/// <summary>The comment managers of the listed projects.</summary>
		public IEnumerable<CommentManager> CommentManagers => scrTexts.Select(CommentManager.Get);

		/// <summary>Id of the selected thread (null when none is selected).</summary>
		public string SelectedThreadId => (lstThreads.SelectedItems.Cast<ListViewItem>().FirstOrDefault()?.Tag as CommentThread)?.Id;

		/// <summary>Shows only unresolved threads that have one of the tags.</summary>
		public void SetUnresolvedFilterWithTags(List<CommentTag> tags)
		{
			unresolvedTagFilter = tags;
			LoadThreads();
		}

		private ThreadFilterSelectionAdapter filterAdapter;

		/// <summary>The status and location filters (made for the listed projects when first set)</summary>
		private ThreadFilterSelectionAdapter FilterAdapter
		{
			get
			{
				if (filterAdapter == null)
				{
					filterAdapter = new ThreadFilterSelectionAdapter(scrTexts, null) { CurrentVerseRef = Reference };
					filterAdapter.FilterChanged += LoadThreads;
				}
				return filterAdapter;
			}
		}

		/// <summary>Lists all threads, or those not resolved</summary>
		public void SetFilter(ThreadFactoryFilterType filterType)
		{
			FilterAdapter.CompoundFilter = filterType == ThreadFactoryFilterType.All ? new CompoundFilter<CommentThread>() :
				new CompoundFilter<CommentThread>(true, FilterAdapter, "", new StatusFilter(StatusFilter.StatusTypes.Unresolved));
		}

		/// <summary>Lists the threads accepted by the saved (custom) filter</summary>
		public void SetCustomFilter(CustomCompoundFilter filter)
		{
			FilterAdapter.CustomCompoundFilter = filter;
		}

		/// <summary>Lists the threads in the chapters of the book portion (the whole book when its chapters are not one
		/// range), at the reference</summary>
		public void SetLocationFilter(BookPriority bookPortion, VerseRef reference)
		{
			FilterAdapter.CurrentVerseRef = reference;
			if (!bookPortion.IsWholeBook && bookPortion.IsChapterRange(out int first, out int last))
				FilterAdapter.UpdateVerseRangeFilter(new VerseRef(bookPortion.BookNum, first, 0, reference.Versification),
					new VerseRef(bookPortion.BookNum, last, reference.Versification.GetLastVerse(bookPortion.BookNum, last), reference.Versification));
			else
				FilterAdapter.UpdateBookFilter(new BookSet(bookPortion.BookNum));
		}

		/// <summary>Lists the threads at the references of one of the built-in location filters</summary>
		public FactoryLocationFilterType LocationFilterType
		{
			set => FilterAdapter.FactoryLocationFilter = value;
		}

		private bool ShouldList(CommentThread thread)
		{
			if (filterAdapter != null && !filterAdapter.Accept(thread))
				return false;
			if (unresolvedTagFilter == null)
				return true;
			return thread.Status != NoteStatus.Resolved && unresolvedTagFilter.Any(t => thread.TagIds.Contains(t.Id));
		}

		private Comparison<CommentThread> Comparer
		{
			get
			{
				switch (sortType)
				{
					case SortType.Date: return CommentComparer.DateComparer;
					case SortType.Assigned: return CommentComparer.AssignedToComparer;
					default: return CommentComparer.VerseComparer;
				}
			}
		}

		private void LoadThreads()
		{
			var threads = CommentManagers.SelectMany(m => m.FindThreads(t => ShouldList(t))).ToList();
			threads.Sort(Comparer);
			string userName = RegistrationInfo.DefaultUser.Name;
			lstThreads.BeginUpdate();
			lstThreads.Items.Clear();
			foreach (CommentThread thread in threads)
			{
				var item = new ListViewItem(new[] { thread.ScrTextName, thread.VerseRef.ToString(), thread.Status.InternalValue,
					thread.AssignedUser ?? "", thread.LastComment?.User ?? "", thread.LastComment?.Text ?? "" }) { Tag = thread };
				if (thread.GetReadStatus(userName) == TagReadStatus.Unread)
					item.BackColor = HighlightColor;
				lstThreads.Items.Add(item);
			}
			lstThreads.EndUpdate();
		}

		private void mnuVerseHistory_Click(object sender, EventArgs e)
		{
			if (lstThreads.SelectedItems.Cast<ListViewItem>().FirstOrDefault()?.Tag is CommentThread thread)
				RequestVerseHistory?.Invoke(thread.VerseRef, thread.ScrText);
		}

		private void lstThreads_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			sortType = e.Column == 3 ? SortType.Assigned : e.Column == 4 || e.Column == 5 ? SortType.Date : SortType.Verse;
			LoadThreads();
		}

		public override void Save()
		{
		}

		public override bool PrepareToClose() => true;

		public override void UpdateWindowTitle()
		{
			Text = string.Format(Localizer.Str("CommentListForm_17", @"Notes window for {0}"), string.Join("/", scrTexts.Select(s => s.Name)));
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			return new CommentListFormMemento
			{
				ScrTextNames = scrTexts.Select(s => s.Name).ToList(),
				ScrTextIds = scrTexts.Select(s => s.Guid).ToList(),
				SortType = sortType
			};
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
			var notesMemento = (CommentListFormMemento)memento;
			scrTexts.Clear();
			for (int i = 0; i < notesMemento.ScrTextIds.Count; i++)
			{
				ScrText scrText = ScrTextCollection.FindById(notesMemento.ScrTextIds[i], notesMemento.ScrTextNames[i]);
				if (scrText != null)
					scrTexts.Add(scrText);
			}
			UpdateWindowTitle();
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			sortType = ((CommentListFormMemento)memento).SortType;
			LoadThreads();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			lstThreads = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
			lstThreads.Columns.Add("Project", 70);
			lstThreads.Columns.Add("Reference", 80);
			lstThreads.Columns.Add("Status", 60);
			lstThreads.Columns.Add("Assigned", 80);
			lstThreads.Columns.Add("Last by", 80);
			lstThreads.Columns.Add("Last comment", 300);
			lstThreads.ColumnClick += lstThreads_ColumnClick;
			var menu = new ContextMenuStrip();
			menu.Items.Add("Verse History", null, mnuVerseHistory_Click);
			lstThreads.ContextMenuStrip = menu;
			Controls.Add(lstThreads);
			ClientSize = new Size(700, 300);
		}

		#endregion
	}
}
