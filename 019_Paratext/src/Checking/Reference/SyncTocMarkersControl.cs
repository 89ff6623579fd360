/*
 * Builds one page of the \toc name sync, for a single marker type. The constructor collects the
 * books whose \toc line conflicts with the project's saved name and shows them in a grid. Each
 * grid row is one book, with a choice column and an "Other" column for a typed name. Any cell edit
 * is committed at once and copied back into BookList in row order, and then HandleStatusChange is
 * raised. Row i of the grid is BookList[i], because rows are added in list order and the grid does
 * not let users add or delete rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Checking.Reference
{
    /// <summary>
    /// Which \toc line's book names differ between the books and the project's book names. None is 0.
    /// </summary>
    public enum InconsistentBookNameTypes
    {
        None,
        tocLong,
        tocLongAbbrev,
        tocShort,
        tocShortAbbrev,
        tocAbbrev,
        tocAbbrevAbbrev
    }

    /// <summary>
    /// One page of the toc markers sync: the books whose \toc line differs from the saved name, with the
    /// name the user chooses for each (the book's, the saved one, or one typed in).
    /// </summary>
    public class SyncTocMarkersControl : UserControl
    {
        /// <summary>A book whose name in its \toc line differs from the saved name</summary>
        public class InconsistentBookInfo
        {
            public string bookId;
            public string UsfmBookName;
            public string SettingsBookName;
            public string OtherBookName = "";
            public SelectedNameSource Source;

            public bool HasSelection => Source != SelectedNameSource.None;

            /// <summary>
            /// Returns "" when Source matches none of the three name sources. That is the case for
            /// a new entry until a choice is made.
            /// </summary>
            public string SelectedBookName =>
                Source == SelectedNameSource.Usfm ? UsfmBookName :
                Source == SelectedNameSource.Settings ? SettingsBookName :
                Source == SelectedNameSource.Other ? OtherBookName : "";
        }

        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        /// <summary>
        /// The position of each entry is cast straight to SelectedNameSource in
        /// UpdateInconsistentBooksFromView, so this order must match that enum's values.
        /// </summary>
        private readonly string[] choices =
        {
            Localizer.Str("SyncTocMarkersControl_1", "(not changed)"), Localizer.Str("SyncTocMarkersControl_2", "Book"),
            Localizer.Str("SyncTocMarkersControl_3", "Project settings"), Localizer.Str("SyncTocMarkersControl_4", "Other")
        };

        /// <summary>Raised when the user changes a choice</summary>
        public event Action HandleStatusChange;

        public SyncTocMarkersControl(ScrText scrText, InconsistentBookNameTypes type)
        {
            Type = type;
            // The marker type picks which of the project's book names is compared with the books'
            // \toc lines.
            var source = SyncTocMarkersForm.GetSourceFromInconsistencyType(type);
            // A book is listed only when GetConflictingTocBookName returns a name for it. A null
            // return means the book has nothing to sync.
            BookList = scrText.Settings.BooksPresentSet.SelectedBookNumbers
                .Select(bookNum => new { bookNum, usfmName = scrText.BookNames.GetConflictingTocBookName(bookNum, source) })
                .Where(b => b.usfmName != null)
                .Select(b => new InconsistentBookInfo
                {
                    bookId = Canon.BookNumberToId(b.bookNum), UsfmBookName = b.usfmName,
                    SettingsBookName = scrText.BookNames.GetName(b.bookNum, source)
                }).ToList();

            // The first three columns are made read-only by position, and the last two are read
            // back by name, so this column order matters.
            grid.Columns.Add("book", Localizer.Str("SyncTocMarkersControl_5", "Book"));
            grid.Columns.Add("usfm", MarkerName);
            grid.Columns.Add("settings", Localizer.Str("SyncTocMarkersControl_3", "Project settings"));
            var choice = new DataGridViewComboBoxColumn { Name = "choice", HeaderText = Localizer.Str("SyncTocMarkersControl_6", "Use") };
            choice.Items.AddRange(choices.Cast<object>().ToArray());
            grid.Columns.Add(choice);
            grid.Columns.Add("other", Localizer.Str("SyncTocMarkersControl_4", "Other"));
            foreach (var book in BookList)
                grid.Rows.Add(book.bookId, book.UsfmBookName, book.SettingsBookName, choices[0], "");
            for (int col = 0; col < 3; col++)
                grid.Columns[col].ReadOnly = true;
            // A combo cell otherwise commits only when the cell loses focus. Committing while it
            // is dirty makes CellValueChanged fire as soon as a choice is picked.
            grid.CurrentCellDirtyStateChanged += (s, e) => grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            grid.CellValueChanged += (s, e) =>
            {
                UpdateInconsistentBooksFromView();
                HandleStatusChange?.Invoke();
            };
            Controls.Add(grid);
        }

        public InconsistentBookNameTypes Type { get; }

        /// <summary>The \toc marker of this page, e.g. \toc1</summary>
        public string MarkerName => "\\" + Type switch
        {
            InconsistentBookNameTypes.tocLong => "toc1",
            InconsistentBookNameTypes.tocLongAbbrev => "toc1a",
            InconsistentBookNameTypes.tocShort => "toc2",
            InconsistentBookNameTypes.tocShortAbbrev => "toc2a",
            InconsistentBookNameTypes.tocAbbrev => "toc3",
            _ => "toc3a"
        };

        public List<InconsistentBookInfo> BookList { get; }

        /// <summary>Takes the choices and typed names from the grid into BookList</summary>
        public void UpdateInconsistentBooksFromView()
        {
            for (int i = 0; i < BookList.Count; i++)
            {
                var row = grid.Rows[i];
                // Picking "Project settings" gives index 2, which is cast to the enum value 2. A
                // value not found in choices gives -1, which Math.Max turns into 0.
                BookList[i].Source = (SelectedNameSource)Math.Max(0, Array.IndexOf(choices, row.Cells["choice"].Value as string));
                // An empty Other cell reads as null and becomes "". Surrounding spaces are trimmed
                // from a typed name.
                BookList[i].OtherBookName = (row.Cells["other"].Value as string ?? "").Trim();
            }
        }
    }
}
