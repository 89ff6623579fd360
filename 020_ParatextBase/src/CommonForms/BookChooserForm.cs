/*
 * A dialog in which the user picks passages either as a set of books or as translation priorities
 * of a project. Reading SelectedPassages gives a result built from whichever tab is active. The
 * constructor seeds the book control. The priority control is set up only when a project is given
 * and showPriorityTab is true; otherwise the priority tab is removed. Each change of books,
 * priorities or tab, and the first showing, runs UpdateState, which enables OK, shows a warning
 * about books that already exist in a Study Bible Additions base project, and rebuilds the help
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.Help;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectProgress;
using Paratext.Data.ProjectSettingsAccess;
using NetLoc;
using Paratext.Base.ProjectProgress;
using PtxUtils.UI;
using SIL.Scripture;

namespace Paratext.Base.CommonForms
{
	[ParatextWMClass]
	public class BookChooserForm : Form
	{
		/// <summary>
		/// Shared by the public constructors so that designer setup and localization run before any
		/// field is used.
		/// </summary>
		private BookChooserForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Shown on the priority tab without the base text appended; it defaults to a localized
		/// description of how to select priorities.
		/// </summary>
		public string PriorityHelpText
		{
			private get;
			set;
		} = Localizer.Str("BookChooserForm_1", "Choose the desired priorities. Click anywhere in a row to select that priority. Click the checkbox in the header row to select or deselect all priorities.");

		public BookChooserForm(string caption, BookSet availableBooks, BookSet selectedBooks,
			ScrText scrText = null, bool useStickySelect = false, bool enableControls = true)
			: this(caption, availableBooks, new SelectedPassages(selectedBooks), scrText, useStickySelect, enableControls)
		{
		}

		/// <summary>
		/// Creates a new BookChooser with BookSet and TranslationPrioritySet management (the priorities only with a
		/// project and showPriorityTab)
		/// </summary>
		public BookChooserForm(string caption, BookSet availableBooks, SelectedPassages selectedPassages,
			ScrText scrText = null, bool useStickySelect = false, bool enableControls = true, bool showPriorityTab = true)
			: this()
		{
			DialogRestorer.Register(this);
			this.scrText = scrText;
			this.availableBooks = new BookSet(availableBooks);
			Text = caption;
			// Keeps the designer's help text before UpdateState overwrites helpBoxControl.Text, so
			// FormatHelpText can append it to the book help later.
			this.baseText = helpBoxControl.Text;
			this.bookChooserCtrl.EnableControls = enableControls;
			this.enableControls = enableControls;

			// The conversion from SelectedPassages can give null, as the check below shows; the
			// book control then starts with no books and the priorities tab is selected.
			BookSet selectedBooks = selectedPassages;

			bookChooserCtrl.Setup(availableBooks, selectedBooks ?? new BookSet());
			this.bookChooserCtrl.UseStickySelect = useStickySelect;

			if (selectedBooks == null && selectedPassages != null)
				tabControl1.SelectedTab = tabPriorities;

			// Without a project there are no priorities to list, so the tab is dropped and the
			// dialog works on books alone.
			if (scrText == null || !showPriorityTab)
			{
				tabControl1.TabPages.Remove(tabPriorities);
			}
			else
			{
				pscPriorities.SetUp(scrText);
				pscPriorities.SelectedPriorityIds = selectedPassages?.PriorityIds ?? Enumerable.Empty<string>();

			}

			UpdateState();
		}

		/// <summary>
		/// Built afresh on each read from the tab that is active at that moment, so switching tabs
		/// before OK changes what the caller gets.
		/// </summary>
		public SelectedPassages SelectedPassages
		{
			get
			{
				if (tabControl1.SelectedTab == tabBooks)
					return new SelectedPassages(bookChooserCtrl.SelectedBooks);

				return new SelectedPassages(pscPriorities.SelectedPriorityIds.ToList(), scrText);
			}
		}

		public bool AllBooksSelected
		{
			get { return bookChooserCtrl.AllBooksSelected; }
		}

		/// <summary>
		/// When false, OK stays enabled on the book tab even with zero books selected.
		/// </summary>
		public bool RequireSelectedBook
		{
			private get;
			set;
		}

		/// <summary>
		/// A null value is treated as empty by FormatHelpText.
		/// </summary>
		public string BookHelpText
		{
			private get;
			set;
		}

		/// <summary>
		/// Turns on the base-project overlap check; it is only read in UpdateState.
		/// </summary>
		public bool CreatingProjectBooks
		{
			private get;
			set;
		}

		#region Windows Event Handlers/Overrides

		private void cmdOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void bookChooserCtrl_BooksChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		/// <summary>
		/// Rerun here so that properties set after construction, such as RequireSelectedBook or the
		/// help texts, take effect before the user acts.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			UpdateState();
		}

		private void btnPriorities_Click(object sender, EventArgs e)
		{
			// After priorities are edited, the control is reloaded from the project so that new or
			// removed priorities appear.
			using (TranslationPrioritiesForm frm = new TranslationPrioritiesForm(scrText))
				if (frm.ShowDialog(this) == DialogResult.OK)
					pscPriorities.SetUp(scrText);
		}

		private void pscPriorities_PrioritiesChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateState();
		}
		#endregion

		#region Methods
		private void UpdateState()
		{
			bool usePriorities = (tabControl1.SelectedTab == tabPriorities);

			btnPriorities.Visible = usePriorities;
			// On the book tab, OK needs enableControls and, if RequireSelectedBook is set, at
			// least one book. On the priority tab, OK is disabled while the project defines no
			// priorities; in all other cases it is enabled.
			if (bookChooserCtrl.Visible)
			{
				cmdOK.Enabled = enableControls &&
					(bookChooserCtrl.SelectedBooks.Count > 0 || !RequireSelectedBook);
			}
			else if (btnPriorities.Visible && !TranslationPriorities.Get(scrText).DefinedPriorities.Any())
			{
				cmdOK.Enabled = false;
			}
			else
			{
				cmdOK.Enabled = true;
			}

			BookSet booksInBaseProject;
			ScrText baseScrText;
			if (!SelectedBooksContainsSBABaseProjectBook(out booksInBaseProject, out baseScrText))
				rbnSBABaseBooksWarning.Visible = false;
			else
			{
				rbnSBABaseBooksWarning.SetMessage(
					new LabelTextSpan(string.Format(Localizer.Str("BookChooserForm_SBAWarningStart", "You have selected one or more books which already exist in the base project ({0}):"), baseScrText.Name)),
					new LabelNewLineSpan(),
					new LabelTextSpan(string.Join(", ", booksInBaseProject.SelectedBookNumbers.Select(CanonX.BookNumberToName))),
					new LabelNewLineSpan(),
					new LabelTextSpan(Localizer.Str("BookChooserForm_SBAWarningEnd", "If you intend to replace the base project content for these books in the Study Bible Additions project, click OK."))
				);
				rbnSBABaseBooksWarning.Visible = true;
			}

			helpBoxControl.Text = usePriorities ? FormatHelpText(PriorityHelpText, false) : FormatHelpText(BookHelpText, true);
		}

		/// <summary>
		/// Returns true only while creating books in a Study Bible Additions project that has a
		/// base project and shares at least one selected book with it. Both outs are null when the
		/// project conditions fail.
		/// </summary>
		private bool SelectedBooksContainsSBABaseProjectBook(out BookSet booksInBaseProject, out ScrText baseScrText)
		{
			var translationInfo = scrText?.Settings.TranslationInfo;
			if (!CreatingProjectBooks || translationInfo == null || translationInfo.Type != ProjectType.StudyBibleAdditions || translationInfo.BaseScrText == null)
			{
				baseScrText = null;
				booksInBaseProject = null;
				return false;
			}

			baseScrText = translationInfo?.BaseScrText;
			booksInBaseProject = baseScrText.Settings.BooksPresentSet.Intersect(bookChooserCtrl.SelectedBooks);
			return booksInBaseProject.Count > 0;
		}

		/// <summary>
		/// Format the help text, appending base text if specified.
		/// </summary>
		/// <param name="help">Main help text</param>
		/// <param name="includeBase">If set to <c>true</c> include base text.</param>
		/// <returns>The built help text.</returns>
		private string FormatHelpText(string help, bool includeBase)
		{
			// For example, "Pick books" becomes "Pick books. " followed by baseText when
			// includeBase is set. Text ending in a newline is left untouched, and empty help
			// yields just the base text.
			if (help == null)
				help = "";

			if (help != "" && help[help.Length - 1] != '\n')
			{
				help = help.Trim();
				if (help[help.Length - 1] != '.')
					help += ".";
				help += " ";
			}

			if (includeBase && baseText != null)
				help += baseText;

			return help;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		// ===============================================================
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BookChooserForm));
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.helpBoxControl = new Paratext.Base.Help.HelpBoxControlProxy();
			this.tabControl1 = new ParatextTabControl();
			this.tabBooks = new System.Windows.Forms.TabPage();
			this.bookChooserCtrl = new Paratext.Base.Filters.BookChooserControl();
			this.tabPriorities = new System.Windows.Forms.TabPage();
			this.pscPriorities = new PrioritySelectionControl();
			this.btnPriorities = new System.Windows.Forms.Button();
			this.rbnSBABaseBooksWarning = new RibbonWarningMessage();
			this.themeExtender1 = new Themes.ThemeExtender();
			this.tableLayoutPanel2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabBooks.SuspendLayout();
			this.tabPriorities.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).BeginInit();
			this.SuspendLayout();
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(616, 445);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(90, 23);
			this.cmdCancel.TabIndex = 18;
			this.cmdCancel.Text = "Cancel";
			this.themeExtender1.SetThemeForeColor(this.cmdCancel, "text_normal");
			this.cmdCancel.UseVisualStyleBackColor = false;
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.cmdOK.Location = new System.Drawing.Point(519, 445);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(91, 23);
			this.cmdOK.TabIndex = 17;
			this.cmdOK.Text = "OK";
			this.themeExtender1.SetThemeForeColor(this.cmdOK, "text_normal");
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 15000;
			this.toolTip.InitialDelay = 500;
			this.toolTip.ReshowDelay = 100;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 3;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.cmdCancel, 2, 3);
			this.tableLayoutPanel2.Controls.Add(this.helpBoxControl, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.cmdOK, 1, 3);
			this.tableLayoutPanel2.Controls.Add(this.tabControl1, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.btnPriorities, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.rbnSBABaseBooksWarning, 0, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 4;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(709, 471);
			this.tableLayoutPanel2.TabIndex = 26;
			this.themeExtender1.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
			// 
			// helpBoxControl
			// 
			this.helpBoxControl.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.helpBoxControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tableLayoutPanel2.SetColumnSpan(this.helpBoxControl, 3);
			this.helpBoxControl.Hidden = false;
			this.helpBoxControl.Location = new System.Drawing.Point(2, 364);
			this.helpBoxControl.Margin = new System.Windows.Forms.Padding(2);
			this.helpBoxControl.Name = "helpBoxControl";
			this.helpBoxControl.Size = new System.Drawing.Size(705, 100);
			this.helpBoxControl.TabIndex = 25;
			this.helpBoxControl.Text = resources.GetString("helpBoxControl.Text");
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel2.SetColumnSpan(this.tabControl1, 3);
			this.tabControl1.Controls.Add(this.tabBooks);
			this.tabControl1.Controls.Add(this.tabPriorities);
			this.tabControl1.Location = new System.Drawing.Point(3, 29);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(703, 330);
			this.tabControl1.TabIndex = 26;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabBooks
			// 
			this.tabBooks.Controls.Add(this.bookChooserCtrl);
			this.tabBooks.Location = new System.Drawing.Point(4, 22);
			this.tabBooks.Name = "tabBooks";
			this.tabBooks.Padding = new System.Windows.Forms.Padding(3);
			this.tabBooks.Size = new System.Drawing.Size(695, 304);
			this.tabBooks.TabIndex = 0;
			this.tabBooks.Text = "Books";
			this.themeExtender1.SetThemeForeColor(this.tabBooks, "text_normal");
			this.tabBooks.UseVisualStyleBackColor = true;
			// 
			// bookChooserCtrl
			// 
			this.bookChooserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.bookChooserCtrl.Location = new System.Drawing.Point(3, 3);
			this.bookChooserCtrl.Margin = new System.Windows.Forms.Padding(4);
			this.bookChooserCtrl.Name = "bookChooserCtrl";
			this.bookChooserCtrl.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.bookChooserCtrl.Size = new System.Drawing.Size(689, 298);
			this.bookChooserCtrl.TabIndex = 26;
			this.bookChooserCtrl.BooksChanged += new System.EventHandler<System.EventArgs>(this.bookChooserCtrl_BooksChanged);
			// 
			// tabPriorities
			// 
			this.tabPriorities.Controls.Add(this.pscPriorities);
			this.tabPriorities.Location = new System.Drawing.Point(4, 22);
			this.tabPriorities.Name = "tabPriorities";
			this.tabPriorities.Padding = new System.Windows.Forms.Padding(3);
			this.tabPriorities.Size = new System.Drawing.Size(695, 304);
			this.tabPriorities.TabIndex = 1;
			this.tabPriorities.Text = "Priority";
			this.themeExtender1.SetThemeForeColor(this.tabPriorities, "text_normal");
			this.tabPriorities.UseVisualStyleBackColor = true;
			// 
			// pscPriorities
			// 
			this.pscPriorities.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pscPriorities.Location = new System.Drawing.Point(3, 3);
			this.pscPriorities.Margin = new System.Windows.Forms.Padding(2);
			this.pscPriorities.Name = "pscPriorities";
			this.pscPriorities.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.pscPriorities.Size = new System.Drawing.Size(689, 298);
			this.pscPriorities.TabIndex = 0;
			this.pscPriorities.PrioritiesChanged += new System.EventHandler(this.pscPriorities_PrioritiesChanged);
			// 
			// btnPriorities
			// 
			this.btnPriorities.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnPriorities.Location = new System.Drawing.Point(3, 445);
			this.btnPriorities.Name = "btnPriorities";
			this.btnPriorities.Size = new System.Drawing.Size(139, 23);
			this.btnPriorities.TabIndex = 27;
			this.btnPriorities.Text = "Define priorities";
			this.themeExtender1.SetThemeForeColor(this.btnPriorities, "text_normal");
			this.btnPriorities.UseVisualStyleBackColor = true;
			this.btnPriorities.Visible = false;
			this.btnPriorities.Click += new System.EventHandler(this.btnPriorities_Click);
			// 
			// rbnSBABaseBooksWarning
			// 
			this.rbnSBABaseBooksWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rbnSBABaseBooksWarning.AutoDismissMilliseconds = 0U;
			this.rbnSBABaseBooksWarning.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.SetColumnSpan(this.rbnSBABaseBooksWarning, 3);
			this.rbnSBABaseBooksWarning.AutoDismissMilliseconds = 0U;
			this.rbnSBABaseBooksWarning.Icon = RibbonIconType.None;
			this.rbnSBABaseBooksWarning.Location = new System.Drawing.Point(0, 0);
			this.rbnSBABaseBooksWarning.MessageType = RibbonMessageType.Warning;
			this.rbnSBABaseBooksWarning.Name = "rbnSBABaseBooksWarning";
			this.rbnSBABaseBooksWarning.ShowDismissButton = false;
			this.rbnSBABaseBooksWarning.Size = new System.Drawing.Size(709, 26);
			this.rbnSBABaseBooksWarning.TabIndex = 28;
			// 
			// BookChooserForm
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(709, 471);
			this.Controls.Add(this.tableLayoutPanel2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MinimumSize = new System.Drawing.Size(313, 380);
			this.Name = "BookChooserForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "#Replace at runtime (do not localize)";
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabBooks.ResumeLayout(false);
			this.tabPriorities.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).EndInit();
			this.ResumeLayout(false);

		}


		#endregion // Windows Form Designer generated code

		// ===============================================================
		#region Data members

		private readonly BookSet availableBooks;		// books available to choose from
		/// <summary>
		/// When false, the book control is locked and OK can never be enabled on the book tab.
		/// </summary>
		private readonly bool enableControls;
		private readonly string baseText;

		/// <summary>
		/// May be null, in which case the priority tab has been removed and no priority lookups
		/// happen.
		/// </summary>
		private readonly ScrText scrText;

		private System.ComponentModel.IContainer components;
		private HelpBoxControlProxy helpBoxControl;
		private Filters.BookChooserControl bookChooserCtrl;
		private ToolTip toolTip;
		private TableLayoutPanel tableLayoutPanel2;
		private ParatextTabControl tabControl1;
		private TabPage tabBooks;
		private TabPage tabPriorities;
		private PrioritySelectionControl pscPriorities;
		private Button btnPriorities;
		private Button cmdCancel;
		private Button cmdOK;
		private Themes.ThemeExtender themeExtender1;
		private RibbonWarningMessage rbnSBABaseBooksWarning;
		#endregion
	}
}
