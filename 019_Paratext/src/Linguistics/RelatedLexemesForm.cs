/*
 * Shows a dialog that lists lexemes related to a query entry, grouped by relation type. It builds
 * that list as XML and renders it through a CSS file and an XSLT file into an HTML view. The
 * private constructor must create the controls first, then build the main view, then the detail
 * view, because the detail view's size comes from the main view's height. A mousedown on an
 * element with an id looks that id up in the lexicon, shows the lexeme's summary below the list
 * and enables Copy, Look Up and Insert; a mousedown elsewhere hides the summary and disables them.
 * After the dialog closes, the caller reads SelectedLexeme, LookupRequested and InsertRequested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using NetLoc;
using Paratext;
using Paratext.Base;
using Paratext.Base.Help;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.LexicalContracts;
using PtxUtils;
using PtxUtils.Extensions;
using SIL.IO;

namespace Paratext.Linguistics
{
	public class RelatedLexemesForm : Form
	{
		/// <summary>
		/// The click handler resolves element ids against this lexicon, and the detail view is
		/// given it for its summaries.
		/// </summary>
		private readonly LexiconV2 lexicon;
		/// <summary>
		/// Set on each click of a lexeme element; the else branch of Handle_HtmlEvent does not
		/// reset it, so it keeps the last lexeme clicked.
		/// </summary>
		private Paratext.LexicalContracts.Lexeme selectedLexeme;
		private bool lookupRequested;
		private bool insertRequested;
		/// <summary>
		/// Insert is enabled on a selection only when this is true.
		/// </summary>
		private bool selectionEditable;
		private Button btnClose;
		private Button btnLookup;
		private Button btnCopy;
		private Button btnInsert;
		protected XmlDisplayControl mainView;
		private LexemeSummaryControl detailView;
		private IContainer components = null;

		/// <summary>
		/// Uses the lexeme's display string and homograph number as the query entry.
		/// </summary>
		public RelatedLexemesForm(LexiconV2 lexicon, Paratext.LexicalContracts.Lexeme lexeme, IEnumerable<RelatedLexeme> relatedLexemes,
			string queryEntryLanguage, string vernacularLanguage, bool showLookupBtn, string title, string helpText, bool editable)
			: this(lexicon, lexeme.DisplayString, lexeme.HomographNumber, relatedLexemes, queryEntryLanguage, vernacularLanguage,
			    showLookupBtn, title, helpText, editable)
		{
		}

		/// <summary>
		/// A bare query string has no homograph, so 0 is passed on as its homograph number.
		/// </summary>
		public RelatedLexemesForm(LexiconV2 lexicon, string queryEntry, IEnumerable<RelatedLexeme> relatedLexemes,
			string queryEntryLanguage, string vernacularLanguage, bool showLookupBtn, string title, string helpText, bool editable)
			: this(lexicon, queryEntry, 0, relatedLexemes, queryEntryLanguage, vernacularLanguage, showLookupBtn, title, helpText, editable)
		{
		}

		/// <summary>
		/// All public construction ends here, so every form gets the same setup order.
		/// </summary>
		private RelatedLexemesForm(LexiconV2 lexicon, string queryEntry, int homographNumber,
			IEnumerable<RelatedLexeme> relatedLexemes, string queryEntryLanguage, string vernacularLanguage, bool showLookupBtn,
			string title, string helpText, bool editable)
		{
			this.lexicon = lexicon;
			// Must run first, since every later line uses controls created here.
			InitializeComponent();
			Text = title;
			helpBoxControl1.Text = helpText;
			NetLoc.ParatextLocalizer.Ctrl(this);
			if (!showLookupBtn)
				btnLookup.Visible = false;
			selectionEditable = editable;

			// Must come before CreateDetailView, which splits mainView.Height.
			CreateMainView(queryEntry, homographNumber, relatedLexemes, queryEntryLanguage, vernacularLanguage);
			CreateDetailView(vernacularLanguage);
		}

		/// <summary>
		/// Returns null if the user does not select a lexeme in the view.
		/// </summary>
		public Paratext.LexicalContracts.Lexeme SelectedLexeme
		{
			get { return selectedLexeme; }
		}

		/// <summary>
		/// Determines whether the lookup button was pressed; if false, the form was closed via the
		/// close button.
		/// </summary>
		public bool LookupRequested
		{
			get { return lookupRequested; }
		}

		/// <summary>
		/// Indicates that the user wants the selected lexeme to be inserted into the current
		/// location. This not only closes the form with DialogResult == OK, but also sets this
		/// property to true.
		/// </summary>
		public bool InsertRequested
		{
			get { return insertRequested; }
		}

		private void CreateMainView(string queryEntry, int homographNumber,
			IEnumerable<RelatedLexeme> relatedLexemes, string queryEntryLanguage, string vernacularLanguage)
		{
			// The stylesheet is the CSS file plus CSS generated from the names of installed font
			// families; the XSLT turns the XML from GetXml into the displayed HTML.
			mainView.Setup(RobustFile.ReadAllText(Path.Combine(ParatextInfo.BaseFolder, "Linguistics/RelatedLexemes.css")) +
				CSSCreator.CreateLanguagesCss(FontFamily.Families.Select(x => x.Name), null, false, true), RobustFile.ReadAllText(
					Path.Combine(ParatextInfo.BaseFolder, "Linguistics/RelatedLexemes.xslt")));
			mainView.HtmlEditor.HtmlEvent += Handle_HtmlEvent;
			mainView.Width = Width - 40;
			// Ends the view 20 pixels above the Close button.
			mainView.Height = btnClose.Top - 20;
			mainView.Top = 10;
			mainView.Left = 10;
			mainView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			mainView.BackColor = Color.FromKnownColor(KnownColor.Window);

			mainView.Xml = GetXml(queryEntry, homographNumber, relatedLexemes, queryEntryLanguage, vernacularLanguage);
		}

		private void CreateDetailView(string vernacularLanguage)
		{
			// For a height of 301: the main view gets 301 * 2 / 3 = 200 and the detail view 301 /
			// 3 = 100, with integer division dropping the rest.
			int totalHeight = mainView.Height;
			// set height of source to 2/3 of the total and detail view to 1/3
			mainView.Height = totalHeight * 2 / 3;
			detailView.Height = totalHeight / 3;
			detailView.ScrLanguageName = vernacularLanguage;
			detailView.Lexicon = lexicon;
			detailView.Visible = false;
			detailView.Left = mainView.Left;
			detailView.Width = mainView.Width;
			// The detail view sits 5 pixels below the main view and keeps the main view's left
			// edge and width.
			detailView.Top = mainView.Bottom + 5;
			detailView.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		}

		private string GetXml(string queryEntry, int homographNumber,
			IEnumerable<RelatedLexeme> relatedLexemes, string queryEntryLanguage, string vernacularLanguage)
		{
			// The root carries the vernacular language. QueryEntry holds the entry text with its
			// homograph number and language.
			var xml = new XElement("RelatedLexemes",
				new XElement("QueryEntry",
					queryEntry,
					new XAttribute("homographNumber", homographNumber),
					new XAttribute("queryEntryLang", queryEntryLanguage)),
				new XAttribute("vernLang", vernacularLanguage));

			// Joins every enum value, not only the types present, so a type with no lexemes still
			// reaches GetHeader with empty true and can produce a "No words" section. Sections
			// follow the enum's order.
			foreach (var grouping in EnumUtils.GetValues<RelatedLexemeType>().GroupJoin(relatedLexemes,
				type => type, rl => rl.Type, (type, lexemes) => new { Type = type, Lexemes = lexemes.ToArray() }))
			{
				string header = GetHeader(grouping.Type, grouping.Lexemes.Length == 0);
				if (!string.IsNullOrEmpty(header))
				{
					var relationTypeElem = new XElement("RelationType", new XAttribute("header", header));
					// Within a type, lexemes sharing the same relation text go under one Relation
					// element, ordered by that text.
					foreach (var lexemeGroup in grouping.Lexemes.GroupBy(rl => rl.Text).OrderBy(g => g.Key))
					{
						var relationElem = new XElement("Relation", new XAttribute("text", lexemeGroup.Key));
						// Sorts by lexical form, then homograph number, so two entries with the
						// same form appear as homograph 1 before 2.
						foreach (var rl in lexemeGroup.OrderBy(rl => rl.Lexeme.LexicalForm).ThenBy(rl => rl.Lexeme.HomographNumber))
						{
							// The id is written as an attribute, and Handle_HtmlEvent passes the
							// clicked element's id to the lexicon indexer.
							relationElem.Add(new XElement("Lexeme", new XAttribute("id", rl.Lexeme.Id),
								new XAttribute("homographNumber", rl.Lexeme.HomographNumber), rl.Lexeme.LexicalForm));
						}
						relationTypeElem.Add(relationElem);
					}
					xml.Add(relationTypeElem);
				}
			}

			return xml.ToString();
		}

		/// <summary>
		/// Returns null for Lexical with no lexemes and for any type not listed
		/// here; GetXml then leaves that section out entirely.
		/// </summary>
		private string GetHeader(RelatedLexemeType type, bool empty)
		{
			switch (type)
			{
				case RelatedLexemeType.Gloss:
					if (!empty)
						return Localizer.Str("RelatedLexemesForm_2", "These words have the same gloss as {entry}:");
					return Localizer.Str("RelatedLexemesForm_1", "No words have the same gloss as {entry}");

				case RelatedLexemeType.SemanticDomain:
					if (!empty)
						return Localizer.Str("RelatedLexemesForm_4", "Words related by semantic domain to {entry}:");
					return Localizer.Str("RelatedLexemesForm_3", "No words are related by semantic domain to {entry}");

				case RelatedLexemeType.Lexical:
					if (!empty)
						return Localizer.Str("RelatedLexemesForm_5", "These words are lexically related to {entry}:");
					break;
			}
			return null;
		}

		/// <summary>
		/// Only mousedown events are acted on.
		/// </summary>
		private void Handle_HtmlEvent(object s, quavitra.HtmlEventArgs e)
		{
			if (e.Event.EventType == "mousedown")
			{
				string lexemeId = e.Event.SrcElement.id;

				if (!string.IsNullOrEmpty(lexemeId))
				{
					// Non-empty ids go straight to the lexicon indexer.
					selectedLexeme = lexicon[lexemeId];
					btnCopy.Enabled = true;
					btnLookup.Enabled = true;
					btnInsert.Enabled = selectionEditable;

					detailView.Lexemes.Clear();
					detailView.Lexemes.Add(selectedLexeme);
					detailView.Visible = true;
				}
				else
				{
					// Clicking any element without an id clears the selection display and disables
					// all three buttons.
					detailView.Lexemes.Clear();
					detailView.Visible = false;
					btnInsert.Enabled = false;
					btnLookup.Enabled = false;
					btnCopy.Enabled = false;
				}
			}
		}

		private void btnCopy_Click(object sender, EventArgs e)
		{
			// Copy starts disabled and is enabled only after a lexeme is clicked, so
			// selectedLexeme is set here.
			ParatextUtils.CopyToClipboard(selectedLexeme.DisplayString, TextDataFormat.UnicodeText);
		}

		private void btnInsert_Click(object sender, EventArgs e)
		{
			// Closes a modally shown form with OK; the caller tells Insert apart from other OK
			// results by the flag set next.
			DialogResult = DialogResult.OK;
			insertRequested = true;
		}

		private void btnLookup_Click(object sender, EventArgs e)
		{
			// Close, not a DialogResult, ends the dialog, so the caller checks this flag to detect
			// a lookup.
			lookupRequested = true;
			Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only a managed dispose releases the designer's component container.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
			this.btnClose = new System.Windows.Forms.Button();
			this.btnLookup = new System.Windows.Forms.Button();
			this.btnCopy = new System.Windows.Forms.Button();
			this.mainView = new Paratext.FormattedEditor.XmlDisplayControl();
			this.btnInsert = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.detailView = new Paratext.Linguistics.LexemeSummaryControl();
			this.helpBoxControl1 = new HelpBoxControlProxy();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.AutoSize = true;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(348, 347);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.theme.SetThemeForeColor(this.btnClose, "text_normal");
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			// 
			// btnLookup
			// 
			this.btnLookup.Anchor = AnchorStyles.Right;
			this.btnLookup.AutoSize = true;
			this.btnLookup.Enabled = false;
			this.btnLookup.Location = new System.Drawing.Point(105, 347);
			this.btnLookup.Name = "btnLookup";
			this.btnLookup.Size = new System.Drawing.Size(75, 23);
			this.theme.SetThemeForeColor(this.btnLookup, "text_normal");
			this.btnLookup.TabIndex = 2;
			this.btnLookup.Text = "Look Up";
			this.btnLookup.Click += new System.EventHandler(this.btnLookup_Click);
			// 
			// btnCopy
			// 
			this.btnCopy.AutoSize = true;
			this.btnCopy.Enabled = false;
			this.btnCopy.Location = new System.Drawing.Point(267, 347);
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(75, 23);
			this.theme.SetThemeForeColor(this.btnCopy, "text_normal");
			this.btnCopy.TabIndex = 3;
			this.btnCopy.Text = "Copy";
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click); 
            // 
            // mainView
            // 
            this.mainView.BackColor = Color.White;
			this.tableLayoutPanel1.SetColumnSpan(this.mainView, 4);
			this.mainView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainView.IsContextMenuEnabled = true;
			this.mainView.Location = new System.Drawing.Point(3, 3);
			this.mainView.Name = "mainView";
			this.mainView.Size = new System.Drawing.Size(420, 252);
			this.mainView.TabIndex = 4;
			// 
			// btnInsert
			// 
			this.btnInsert.AutoSize = true;
			this.btnInsert.Enabled = false;
			this.btnInsert.Location = new System.Drawing.Point(186, 347);
			this.btnInsert.Name = "btnInsert";
			this.btnInsert.Size = new System.Drawing.Size(75, 23);
			this.theme.SetThemeForeColor(this.btnInsert, "text_normal");
			this.btnInsert.TabIndex = 6;
			this.btnInsert.Text = "Insert";
			this.btnInsert.Click += new System.EventHandler(this.btnInsert_Click);
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.ColumnCount = 4;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel1.Controls.Add(this.mainView, 0, 0);
			tableLayoutPanel1.Controls.Add(this.btnClose, 3, 2);
			tableLayoutPanel1.Controls.Add(this.btnCopy, 2, 2);
			tableLayoutPanel1.Controls.Add(this.detailView, 0, 1);
			tableLayoutPanel1.Controls.Add(this.helpBoxControl1, 0, 3);
			tableLayoutPanel1.Controls.Add(this.btnInsert, 1, 2);
			tableLayoutPanel1.Controls.Add(this.btnLookup, 0, 2);
			tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 4;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 75F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.Size = new System.Drawing.Size(426, 523);
			tableLayoutPanel1.TabIndex = 7;
			this.theme.SetThemeForeColor(tableLayoutPanel1, "text_normal");
			// 
			// detailView
			// 
			tableLayoutPanel1.SetColumnSpan(detailView, 4);
			this.detailView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.detailView.Lexicon = null;
			this.detailView.Location = new System.Drawing.Point(3, 261);
			this.detailView.Name = "detailView";
			this.detailView.ScrLanguageName = null;
			this.detailView.Size = new System.Drawing.Size(420, 80);
			this.detailView.TabIndex = 5;
			// 
			// helpBoxControl1
			// 
			helpBoxControl1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
			tableLayoutPanel1.SetColumnSpan(helpBoxControl1, 4);
			helpBoxControl1.Hidden = false;
			helpBoxControl1.Location = new System.Drawing.Point(2, 376);
			helpBoxControl1.Margin = new Padding(2);
			helpBoxControl1.Name = "helpBoxControl1";
			helpBoxControl1.Size = new System.Drawing.Size(422, 145);
			helpBoxControl1.TabIndex = 7;
			// 
			// RelatedLexemesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(426, 523);
			this.Controls.Add(tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(360, 240);
			this.Name = "RelatedLexemesForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Translation Suggestions";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Designer-created controls not declared with the fields above.
		/// </summary>
		private TableLayoutPanel tableLayoutPanel1;
		private HelpBoxControlProxy helpBoxControl1;
		private Paratext.Base.Themes.ThemeExtender theme;
	}

	/// <summary>
	/// Pairs a language name with a text value.
	/// </summary>
	class SimpleLanguageText : LanguageText
	{
		public SimpleLanguageText(string language, string text)
		{
			Language = language;
			Text = text;
		}

        /// <summary>
        /// Internal setters let only this assembly change the values after construction.
        /// </summary>
        public string Language { get; internal set; }
        public string Text { get; internal set; }
    }
}
