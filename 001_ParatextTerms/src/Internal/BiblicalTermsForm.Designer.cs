using Paratext.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Paratext.Terms.Internal
{
	partial class BiblicalTermsForm
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::Paratext.Terms.Internal.BiblicalTermsForm));
			this.splitInner = new System.Windows.Forms.SplitContainer();
			this.renderingsPane = new quavitra.HtmlEditorAdaptorWithoutWsPreWrap();
			this.webBrowser = new quavitra.HtmlEditorAdaptorWithoutWsPreWrap();
			this.splitOuter = new System.Windows.Forms.SplitContainer();
			this.btGrid = new Paratext.Terms.Internal.UI.BiblicalTermsGridControl();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.btnPrevFilter = new System.Windows.Forms.ToolStripButton();
			this.btnNextFilter = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.cmbxFilters = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.cmbxLocationFilters = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.lblFindText = new System.Windows.Forms.ToolStripLabel();
			this.cboTextFilter = new System.Windows.Forms.ToolStripComboBox();
			this.txtTextFilter = new Paratext.Base.ScriptureEditor.HtmlScrTextBoxToolStripHost();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btnSelectComparativeTexts = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.editRenderingstoolStripButton = new System.Windows.Forms.ToolStripButton();
			this.addRenderingToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.followDictionaryLinkToolstripButton = new System.Windows.Forms.ToolStripButton();
			this.openChecklist = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.translationSuggestionToolstripButton = new System.Windows.Forms.ToolStripButton();
			this.btnShowWhitespace = new Paratext.Base.ToolStripSplitButtonCheckable();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectTermsListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectComparativeScriptureTextsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
			this.importBtListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportCurrentListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportFilteredTermsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportSelectedTermsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsHTMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.printStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.editRenderingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addRenderingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertRenderingNoteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.replaceRenderingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.approveSelectedRenderingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.markGlossaryOccurrencesForSelectedTermsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.unmarkSelectedTermsForGlossary = new System.Windows.Forms.ToolStripMenuItem();
			this.unmarkAllTermsForGlossary = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.editBiblicalTermToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addBiblicalTermToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zoomToolStripMenuItem = new Paratext.Base.MegaMenu.ZoomMenuItem();
			this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
			this.showInvisibleChars = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.glossLanguageColumnToolStripMenuItem = new Paratext.Base.MegaMenu.DisplayOptionsMenuItem();
			this.occurrencePercentagesToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.showSemanticDomainsToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.notesToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.sortNTAndDCOccurrencesTogetherToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.alwaysShowAllOccurrencesToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.transliterateLemmasToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wordPrefixesAndSuffixesStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.markRenderingsAsCorrectlySpelledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.guessRenderingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.clearGuessedRenderingsStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.uiToolsAdaptNames = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.copyAllTermsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyTermsToProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.buildBiblicalTermsAnnotationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.buildBiblicalTermsLocalizationsFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveFileDialog = new PtxUtils.UI.SaveFileDialogAdapter();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.lblTermCount = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblBtListNameFromOtherScrText = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblRenderingsCount = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblMatchBasedOnStemStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			((System.ComponentModel.ISupportInitialize)(this.splitInner)).BeginInit();
			this.splitInner.Panel1.SuspendLayout();
			this.splitInner.Panel2.SuspendLayout();
			this.splitInner.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitOuter)).BeginInit();
			this.splitOuter.Panel1.SuspendLayout();
			this.splitOuter.Panel2.SuspendLayout();
			this.splitOuter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btGrid)).BeginInit();
			this.toolStrip2.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			//
			// splitInner
			//
			this.splitInner.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitInner.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitInner.Location = new System.Drawing.Point(0, 0);
			this.splitInner.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.splitInner.Name = "splitInner";
			this.splitInner.Orientation = System.Windows.Forms.Orientation.Horizontal;
			//
			// splitInner.Panel1
			//
			this.splitInner.Panel1.Controls.Add(this.renderingsPane);
			this.theme.SetThemeForeColor(this.splitInner.Panel1, "text_normal");
			this.splitInner.Panel1MinSize = 40;
			//
			// splitInner.Panel2
			//
			this.splitInner.Panel2.Controls.Add(this.webBrowser);
			this.theme.SetThemeForeColor(this.splitInner.Panel2, "text_normal");
			this.splitInner.Panel2MinSize = 40;
			this.splitInner.Size = new System.Drawing.Size(1154, 433);
			this.splitInner.SplitterDistance = 60;
			this.splitInner.SplitterWidth = 3;
			this.splitInner.TabIndex = 33;
			this.theme.SetThemeForeColor(this.splitInner, "text_normal");
			//
			// renderingsPane
			//
			this.renderingsPane.AcceptsReturn = true;
			this.renderingsPane.AcceptsTab = false;
			this.renderingsPane.AlwaysCancelDefaultNavigation = false;
			this.renderingsPane.BackColor = System.Drawing.Color.White;
			this.renderingsPane.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.renderingsPane.ChangeCookie = ((uint)(0u));
			this.renderingsPane.ContentType = "text/html";
			this.renderingsPane.CurrentElement = null;
			this.renderingsPane.DefaultPreamble = quavitra.EncodingType.xUTF16;
			this.renderingsPane.Dock = System.Windows.Forms.DockStyle.Fill;
			this.renderingsPane.DocumentEncoding = quavitra.EncodingType.xWindows1252;
			this.renderingsPane.IsActivationEnabled = true;
			this.renderingsPane.IsActiveContentEnabled = true;
			this.renderingsPane.IsAutoCompleteEnabled = false;
			this.renderingsPane.IsContextMenuEnabled = true;
			this.renderingsPane.IsDesignMode = false;
			this.renderingsPane.IsDivOnEnter = false;
			this.renderingsPane.IsScrollBarShown = true;
			this.renderingsPane.Location = new System.Drawing.Point(0, 0);
			this.renderingsPane.MultiLineTextWraps = false;
			this.renderingsPane.Name = "renderingsPane";
			this.renderingsPane.NeedsActivation = false;
			this.renderingsPane.OpenLinksInNewWindow = false;
			this.renderingsPane.OptionKeyPath = null;
			this.renderingsPane.PreventScrollWhenVisible = false;
			this.renderingsPane.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.renderingsPane.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.renderingsPane.SelectionBackColor = System.Drawing.Color.Empty;
			this.renderingsPane.SelectionBullets = false;
			this.renderingsPane.SelectionFont = null;
			this.renderingsPane.SelectionForeColor = System.Drawing.Color.Empty;
			this.renderingsPane.SelectionNumbering = false;
			this.renderingsPane.Size = new System.Drawing.Size(1154, 60);
			this.renderingsPane.TabIndex = 0;
			this.renderingsPane.WhiteSpacePreWrap = false;
			this.renderingsPane.Zoom = 1;
			this.renderingsPane.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.renderingsPane_BeforeNavigate);
			//
			// webBrowser
			//
			this.webBrowser.AcceptsReturn = true;
			this.webBrowser.AcceptsTab = false;
			this.webBrowser.AlwaysCancelDefaultNavigation = false;
			this.webBrowser.BackColor = System.Drawing.Color.White;
			this.webBrowser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.webBrowser.ChangeCookie = ((uint)(0u));
			this.webBrowser.ContentType = "text/html";
			this.webBrowser.CurrentElement = null;
			this.webBrowser.DefaultPreamble = quavitra.EncodingType.xUTF16;
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.DocumentEncoding = quavitra.EncodingType.xWindows1252;
			this.webBrowser.IsActivationEnabled = true;
			this.webBrowser.IsActiveContentEnabled = true;
			this.webBrowser.IsAutoCompleteEnabled = false;
			this.webBrowser.IsContextMenuEnabled = false;
			this.webBrowser.IsDesignMode = false;
			this.webBrowser.IsDivOnEnter = false;
			this.webBrowser.IsScrollBarShown = true;
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.MultiLineTextWraps = false;
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.NeedsActivation = false;
			this.webBrowser.OpenLinksInNewWindow = false;
			this.webBrowser.OptionKeyPath = null;
			this.webBrowser.PreventScrollWhenVisible = false;
			this.webBrowser.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.webBrowser.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.webBrowser.SelectionBackColor = System.Drawing.Color.Empty;
			this.webBrowser.SelectionBullets = false;
			this.webBrowser.SelectionFont = null;
			this.webBrowser.SelectionForeColor = System.Drawing.Color.Empty;
			this.webBrowser.SelectionNumbering = false;
			this.webBrowser.Size = new System.Drawing.Size(1154, 370);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.WhiteSpacePreWrap = false;
			this.webBrowser.Zoom = 1;
			this.webBrowser.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.webBrowser_BeforeNavigate);
			this.webBrowser.KeyDown += new System.Windows.Forms.KeyEventHandler(this.webBrowser_KeyDown);
			//
			// splitOuter
			//
			this.splitOuter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.splitOuter.Location = new System.Drawing.Point(3, 59);
			this.splitOuter.Name = "splitOuter";
			this.splitOuter.Orientation = System.Windows.Forms.Orientation.Horizontal;
			//
			// splitOuter.Panel1
			//
			this.splitOuter.Panel1.Controls.Add(this.btGrid);
			this.theme.SetThemeForeColor(this.splitOuter.Panel1, "text_normal");
			this.splitOuter.Panel1MinSize = 50;
			//
			// splitOuter.Panel2
			//
			this.splitOuter.Panel2.Controls.Add(this.splitInner);
			this.theme.SetThemeForeColor(this.splitOuter.Panel2, "text_normal");
			this.splitOuter.Panel2MinSize = 100;
			this.splitOuter.Size = new System.Drawing.Size(1154, 670);
			this.splitOuter.SplitterDistance = 233;
			this.splitOuter.TabIndex = 37;
			this.theme.SetThemeForeColor(this.splitOuter, "text_normal");
			//
			// btGrid
			//
			this.btGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.btGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.btGrid.Location = new System.Drawing.Point(0, 0);
			this.btGrid.Name = "btGrid";
			this.btGrid.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.btGrid.RowHeadersVisible = false;
			this.btGrid.Size = new System.Drawing.Size(1154, 233);
			this.btGrid.TabIndex = 0;
			this.btGrid.ChangeStackModified += new System.Action(this.btGrid_ChangeStackModified);
			this.btGrid.SelectedTermChanged += new System.Action(this.btGrid_SelectedTermChanged);
			//
			// toolStrip2
			//
			this.toolStrip2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnPrevFilter,
            this.btnNextFilter,
            this.toolStripSeparator9,
            this.cmbxFilters,
            this.toolStripSeparator1,
            this.cmbxLocationFilters,
            this.toolStripSeparator2,
            this.lblFindText,
            this.cboTextFilter,
            this.txtTextFilter});
			this.toolStrip2.Location = new System.Drawing.Point(0, 25);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new System.Drawing.Size(1160, 31);
			this.toolStrip2.TabIndex = 1;
			this.toolStrip2.Text = "toolStrip2";
			this.theme.SetThemeForeColor(this.toolStrip2, "text_normal");
			//
			// btnPrevFilter
			//
			this.btnPrevFilter.AutoToolTip = false;
			this.btnPrevFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPrevFilter.Name = "btnPrevFilter";
			this.btnPrevFilter.Size = new System.Drawing.Size(23, 28);
			this.theme.SetThemeForeColor(this.btnPrevFilter, "text_normal");
			this.theme.SetThemeImage(this.btnPrevFilter, "arrow_left");
			//
			// btnNextFilter
			//
			this.btnNextFilter.AutoToolTip = false;
			this.btnNextFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnNextFilter.Name = "btnNextFilter";
			this.btnNextFilter.Size = new System.Drawing.Size(23, 28);
			this.theme.SetThemeForeColor(this.btnNextFilter, "text_normal");
			this.theme.SetThemeImage(this.btnNextFilter, "arrow_right");
			//
			// toolStripSeparator9
			//
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			this.toolStripSeparator9.Size = new System.Drawing.Size(6, 31);
			//
			// cmbxFilters
			//
			this.cmbxFilters.AutoSize = false;
			this.cmbxFilters.AutoToolTip = false;
			this.cmbxFilters.Name = "cmbxFilters";
			this.cmbxFilters.Size = new System.Drawing.Size(175, 25);
			this.theme.SetThemeForeColor(this.cmbxFilters, "text_normal");
			//
			// toolStripSeparator1
			//
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
			//
			// cmbxLocationFilters
			//
			this.cmbxLocationFilters.AutoSize = false;
			this.cmbxLocationFilters.Name = "cmbxLocationFilters";
			this.cmbxLocationFilters.Size = new System.Drawing.Size(150, 25);
			this.theme.SetThemeForeColor(this.cmbxLocationFilters, "text_normal");
			//
			// toolStripSeparator2
			//
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
			//
			// lblFindText
			//
			this.lblFindText.Margin = new System.Windows.Forms.Padding(0);
			this.lblFindText.Name = "lblFindText";
			this.lblFindText.Size = new System.Drawing.Size(30, 31);
			this.lblFindText.Text = "Find";
			//
			// cboTextFilter
			//
			this.cboTextFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTextFilter.DropDownWidth = 200;
			this.cboTextFilter.Name = "cboTextFilter";
			this.cboTextFilter.Size = new System.Drawing.Size(150, 31);
			//
			// txtTextFilter
			//
			this.txtTextFilter.Name = "txtTextFilter";
			this.txtTextFilter.Size = new System.Drawing.Size(150, 28);
			//
			// toolStrip1
			//
			this.toolStrip1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSelectComparativeTexts,
            this.toolStripSeparator6,
            this.printToolStripButton,
            this.toolStripSeparator,
            this.editRenderingstoolStripButton,
            this.addRenderingToolStripButton,
            this.followDictionaryLinkToolstripButton,
            this.openChecklist,
            this.toolStripSeparator5,
            this.translationSuggestionToolstripButton,
            this.btnShowWhitespace});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(1160, 25);
			this.toolStrip1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.toolStrip1, "text_normal");
			//
			// btnSelectComparativeTexts
			//
			this.btnSelectComparativeTexts.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnSelectComparativeTexts.Image = ((global::System.Drawing.Image)(resources.GetObject("btnSelectComparativeTexts.Image")));
			this.btnSelectComparativeTexts.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSelectComparativeTexts.Name = "btnSelectComparativeTexts";
			this.btnSelectComparativeTexts.Size = new System.Drawing.Size(106, 22);
			this.btnSelectComparativeTexts.Text = "Comparative texts";
			this.theme.SetThemeForeColor(this.btnSelectComparativeTexts, "text_normal");
			this.btnSelectComparativeTexts.Click += new System.EventHandler(this.btnSelectComparativeTexts_Click);
			//
			// toolStripSeparator6
			//
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
			//
			// printToolStripButton
			//
			this.printToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.printToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.printToolStripButton.Name = "printToolStripButton";
			this.printToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.printToolStripButton.Text = "&Print";
			this.theme.SetThemeForeColor(this.printToolStripButton, "text_normal");
			this.theme.SetThemeImage(this.printToolStripButton, "printer");
			this.printToolStripButton.Click += new System.EventHandler(this.printToolStripButton_Click);
			//
			// toolStripSeparator
			//
			this.toolStripSeparator.Name = "toolStripSeparator";
			this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
			//
			// editRenderingstoolStripButton
			//
			this.editRenderingstoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.editRenderingstoolStripButton.Image = ((global::System.Drawing.Image)(resources.GetObject("editRenderingstoolStripButton.Image")));
			this.editRenderingstoolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.editRenderingstoolStripButton.ImageTransparentColor = System.Drawing.Color.Black;
			this.editRenderingstoolStripButton.Name = "editRenderingstoolStripButton";
			this.editRenderingstoolStripButton.Size = new System.Drawing.Size(23, 22);
			this.editRenderingstoolStripButton.Text = "&Edit renderings";
			this.theme.SetThemeForeColor(this.editRenderingstoolStripButton, "text_normal");
			this.editRenderingstoolStripButton.Click += new System.EventHandler(this.editRenderingstoolStripButton_Click);
			//
			// addRenderingToolStripButton
			//
			this.addRenderingToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.addRenderingToolStripButton.Image = ((global::System.Drawing.Image)(resources.GetObject("addRenderingToolStripButton.Image")));
			this.addRenderingToolStripButton.ImageTransparentColor = System.Drawing.Color.Silver;
			this.addRenderingToolStripButton.Name = "addRenderingToolStripButton";
			this.addRenderingToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.addRenderingToolStripButton.Text = "&Add rendering";
			this.theme.SetThemeForeColor(this.addRenderingToolStripButton, "text_normal");
			this.addRenderingToolStripButton.Click += new System.EventHandler(this.addRenderingToolStripButton_Click);
			//
			// followDictionaryLinkToolstripButton
			//
			this.followDictionaryLinkToolstripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.followDictionaryLinkToolstripButton.Image = ((global::System.Drawing.Image)(resources.GetObject("followDictionaryLinkToolstripButton.Image")));
			this.followDictionaryLinkToolstripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.followDictionaryLinkToolstripButton.Name = "followDictionaryLinkToolstripButton";
			this.followDictionaryLinkToolstripButton.Size = new System.Drawing.Size(23, 22);
			this.followDictionaryLinkToolstripButton.Text = "Look up entry in Source Language Dictionary";
			this.theme.SetThemeForeColor(this.followDictionaryLinkToolstripButton, "text_normal");
			//
			// openChecklist
			//
			this.openChecklist.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.openChecklist.Image = ((global::System.Drawing.Image)(resources.GetObject("openChecklist.Image")));
			this.openChecklist.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.openChecklist.Name = "openChecklist";
			this.openChecklist.Size = new System.Drawing.Size(23, 22);
			this.openChecklist.Text = "Display renderings for current term in word or phrase checklist";
			this.theme.SetThemeForeColor(this.openChecklist, "text_normal");
			this.openChecklist.Click += new System.EventHandler(this.openChecklist_Click);
			//
			// toolStripSeparator5
			//
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
			//
			// translationSuggestionToolstripButton
			//
			this.translationSuggestionToolstripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.translationSuggestionToolstripButton.Image = ((global::System.Drawing.Image)(resources.GetObject("translationSuggestionToolstripButton.Image")));
			this.translationSuggestionToolstripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.translationSuggestionToolstripButton.Name = "translationSuggestionToolstripButton";
			this.translationSuggestionToolstripButton.Size = new System.Drawing.Size(23, 22);
			this.translationSuggestionToolstripButton.Text = "Translation suggestions (FLEx)";
			this.theme.SetThemeForeColor(this.translationSuggestionToolstripButton, "text_normal");
			//
			// btnShowWhitespace
			//
			this.btnShowWhitespace.Checked = false;
			this.btnShowWhitespace.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnShowWhitespace.Image = ((global::System.Drawing.Image)(resources.GetObject("btnShowWhitespace.Image")));
			this.btnShowWhitespace.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.btnShowWhitespace.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnShowWhitespace.Name = "btnShowWhitespace";
			this.btnShowWhitespace.Size = new System.Drawing.Size(32, 22);
			this.theme.SetThemeForeColor(this.btnShowWhitespace, "text_normal");
			this.theme.SetThemeImage(this.btnShowWhitespace, "paragraph");
			this.btnShowWhitespace.ToolTipTextChecked = null;
			this.btnShowWhitespace.ToolTipTextUnchecked = null;
			//
			// menuStrip1
			//
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editStripMenuItem,
            this.viewToolStripMenuItem,
            this.toolsToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
			this.menuStrip1.Size = new System.Drawing.Size(1160, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			this.theme.SetThemeForeColor(this.menuStrip1, "text_normal");
			this.menuStrip1.Visible = false;
			//
			// fileToolStripMenuItem
			//
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectTermsListToolStripMenuItem,
            this.selectComparativeScriptureTextsToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.toolStripMenuItem9,
            this.importBtListMenuItem,
            this.exportCurrentListMenuItem,
            this.exportFilteredTermsMenuItem,
            this.exportSelectedTermsMenuItem,
            this.saveAsHTMLToolStripMenuItem,
            this.printStripMenuItem,
            this.toolStripMenuItem5,
            this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(56, 20);
			this.fileToolStripMenuItem.Text = "Pro&ject";
			this.theme.SetThemeForeColor(this.fileToolStripMenuItem, "text_normal");
			//
			// selectTermsListToolStripMenuItem
			//
			this.selectTermsListToolStripMenuItem.Name = "selectTermsListToolStripMenuItem";
			this.selectTermsListToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
			this.selectTermsListToolStripMenuItem.Text = "Open biblical terms list...";
			this.theme.SetThemeForeColor(this.selectTermsListToolStripMenuItem, "text_normal");
			this.selectTermsListToolStripMenuItem.Click += new System.EventHandler(this.selectTermsListToolStripMenuItem_Click);
			//
			// selectComparativeScriptureTextsToolStripMenuItem
			//
			this.selectComparativeScriptureTextsToolStripMenuItem.Name = "selectComparativeScriptureTextsToolStripMenuItem";
			this.selectComparativeScriptureTextsToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
			this.selectComparativeScriptureTextsToolStripMenuItem.Text = "Select comparative Texts...";
			this.theme.SetThemeForeColor(this.selectComparativeScriptureTextsToolStripMenuItem, "text_normal");
			this.selectComparativeScriptureTextsToolStripMenuItem.ToolTipText = "Select texts to show in bottom window in addition to the text being analysed.";
			this.selectComparativeScriptureTextsToolStripMenuItem.Click += new System.EventHandler(this.selectComparativeScriptureTextsToolStripMenuItem_Click);
			//
			// saveToolStripMenuItem
			//
			this.saveToolStripMenuItem.Enabled = false;
			this.saveToolStripMenuItem.Image = ((global::System.Drawing.Image)(resources.GetObject("saveToolStripMenuItem.Image")));
			this.saveToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
			this.saveToolStripMenuItem.Text = "Save renderings (done by autosave)";
			this.theme.SetThemeForeColor(this.saveToolStripMenuItem, "text_normal");
			this.saveToolStripMenuItem.ToolTipText = "All changes to renderings and notes are saved automatically";
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
			//
			// toolStripMenuItem9
			//
			this.toolStripMenuItem9.Name = "toolStripMenuItem9";
			this.toolStripMenuItem9.Size = new System.Drawing.Size(258, 6);
			//
			// importBtListMenuItem
			//
			this.importBtListMenuItem.Name = "importBtListMenuItem";
			this.importBtListMenuItem.Size = new System.Drawing.Size(261, 22);
			this.importBtListMenuItem.Text = "Import biblical terms list...";
			this.theme.SetThemeForeColor(this.importBtListMenuItem, "text_normal");
			this.importBtListMenuItem.Click += new System.EventHandler(this.importBtListMenuItem_Click);
			//
			// exportCurrentListMenuItem
			//
			this.exportCurrentListMenuItem.Name = "exportCurrentListMenuItem";
			this.exportCurrentListMenuItem.Size = new System.Drawing.Size(261, 22);
			this.exportCurrentListMenuItem.Text = "Export biblical terms list...";
			this.theme.SetThemeForeColor(this.exportCurrentListMenuItem, "text_normal");
			this.exportCurrentListMenuItem.Click += new System.EventHandler(this.exportCurrentListMenuItem_Click);
			//
			// exportFilteredTermsMenuItem
			//
			this.exportFilteredTermsMenuItem.Name = "exportFilteredTermsMenuItem";
			this.exportFilteredTermsMenuItem.Size = new System.Drawing.Size(261, 22);
			this.exportFilteredTermsMenuItem.Text = "Export filtered biblical terms...";
			this.theme.SetThemeForeColor(this.exportFilteredTermsMenuItem, "text_normal");
			this.exportFilteredTermsMenuItem.Click += new System.EventHandler(this.exportFilteredTermsMenuItem_Click);
			//
			// exportSelectedTermsMenuItem
			//
			this.exportSelectedTermsMenuItem.Name = "exportSelectedTermsMenuItem";
			this.exportSelectedTermsMenuItem.Size = new System.Drawing.Size(261, 22);
			this.exportSelectedTermsMenuItem.Text = "Export selected terms...";
			this.theme.SetThemeForeColor(this.exportSelectedTermsMenuItem, "text_normal");
			this.exportSelectedTermsMenuItem.Click += new System.EventHandler(this.exportSelectedTermsMenuItem_Click);
			//
			// saveAsHTMLToolStripMenuItem
			//
			this.saveAsHTMLToolStripMenuItem.Image = ((global::System.Drawing.Image)(resources.GetObject("saveAsHTMLToolStripMenuItem.Image")));
			this.saveAsHTMLToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.saveAsHTMLToolStripMenuItem.Name = "saveAsHTMLToolStripMenuItem";
			this.saveAsHTMLToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
			this.saveAsHTMLToolStripMenuItem.Text = "Export to HTML...";
			this.theme.SetThemeForeColor(this.saveAsHTMLToolStripMenuItem, "text_normal");
			this.saveAsHTMLToolStripMenuItem.ToolTipText = "Export displayed data as HTML---useful if you would like to email the data to some" +
	"one that does not have Paratext";
			this.saveAsHTMLToolStripMenuItem.Click += new System.EventHandler(this.saveAsHTMLToolStripMenuItem_Click);
			//
			// printStripMenuItem
			//
			this.printStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.printStripMenuItem.Name = "printStripMenuItem";
			this.printStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control)));
			this.printStripMenuItem.Size = new System.Drawing.Size(261, 22);
			this.printStripMenuItem.Text = "Print...";
			this.theme.SetThemeForeColor(this.printStripMenuItem, "text_normal");
			this.theme.SetThemeImage(this.printStripMenuItem, "printer");
			this.printStripMenuItem.Click += new System.EventHandler(this.printStripMenuItem_Click);
			//
			// toolStripMenuItem5
			//
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			this.toolStripMenuItem5.Size = new System.Drawing.Size(258, 6);
			//
			// exitToolStripMenuItem
			//
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Control)));
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
			this.exitToolStripMenuItem.Text = "Close";
			this.theme.SetThemeForeColor(this.exitToolStripMenuItem, "text_normal");
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			//
			// editStripMenuItem
			//
			this.editStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripMenuItem3,
            this.editRenderingsToolStripMenuItem,
            this.addRenderingToolStripMenuItem,
            this.insertRenderingNoteToolStripMenuItem,
            this.replaceRenderingToolStripMenuItem,
            this.toolStripMenuItem4,
            this.approveSelectedRenderingsToolStripMenuItem,
            this.markGlossaryOccurrencesForSelectedTermsToolStripMenuItem,
            this.unmarkSelectedTermsForGlossary,
            this.unmarkAllTermsForGlossary,
            this.toolStripSeparator8,
            this.editBiblicalTermToolStripMenuItem,
            this.addBiblicalTermToolStripMenuItem});
			this.editStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.editStripMenuItem.MergeIndex = 2;
			this.editStripMenuItem.Name = "editStripMenuItem";
			this.editStripMenuItem.Size = new System.Drawing.Size(39, 20);
			this.editStripMenuItem.Text = "&Edit";
			this.theme.SetThemeForeColor(this.editStripMenuItem, "text_normal");
			//
			// undoToolStripMenuItem
			//
			this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
			this.undoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control)));
			this.undoToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.undoToolStripMenuItem.Text = "Undo {0}";
			this.theme.SetThemeForeColor(this.undoToolStripMenuItem, "text_normal");
			this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
			//
			// redoToolStripMenuItem
			//
			this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
			this.redoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Y | System.Windows.Forms.Keys.Control)));
			this.redoToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.redoToolStripMenuItem.Text = "Redo {0}";
			this.theme.SetThemeForeColor(this.redoToolStripMenuItem, "text_normal");
			this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
			//
			// toolStripMenuItem3
			//
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(355, 6);
			//
			// editRenderingsToolStripMenuItem
			//
			this.editRenderingsToolStripMenuItem.Image = ((global::System.Drawing.Image)(resources.GetObject("editRenderingsToolStripMenuItem.Image")));
			this.editRenderingsToolStripMenuItem.Name = "editRenderingsToolStripMenuItem";
			this.editRenderingsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.E | System.Windows.Forms.Keys.Control)));
			this.editRenderingsToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.editRenderingsToolStripMenuItem.Text = "Edit renderings...";
			this.theme.SetThemeForeColor(this.editRenderingsToolStripMenuItem, "text_normal");
			this.editRenderingsToolStripMenuItem.ToolTipText = "Open dialog to edit current renderings. If any text selected, add this as a rende" +
	"ring.";
			this.editRenderingsToolStripMenuItem.Click += new System.EventHandler(this.editRenderingsToolStripMenuItem_Click);
			//
			// addRenderingToolStripMenuItem
			//
			this.addRenderingToolStripMenuItem.Image = ((global::System.Drawing.Image)(resources.GetObject("addRenderingToolStripMenuItem.Image")));
			this.addRenderingToolStripMenuItem.Name = "addRenderingToolStripMenuItem";
			this.addRenderingToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Control)));
			this.addRenderingToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.addRenderingToolStripMenuItem.Text = "Add rendering";
			this.theme.SetThemeForeColor(this.addRenderingToolStripMenuItem, "text_normal");
			this.addRenderingToolStripMenuItem.ToolTipText = "Add selected text to list of renderings";
			this.addRenderingToolStripMenuItem.Click += new System.EventHandler(this.addRenderingToolStripMenuItem_Click);
			//
			// insertRenderingNoteToolStripMenuItem
			//
			this.insertRenderingNoteToolStripMenuItem.Name = "insertRenderingNoteToolStripMenuItem";
			this.insertRenderingNoteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Shift)
						| System.Windows.Forms.Keys.Control)));
			this.insertRenderingNoteToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.insertRenderingNoteToolStripMenuItem.Text = "Edit rendering discussion note...";
			this.theme.SetThemeForeColor(this.insertRenderingNoteToolStripMenuItem, "text_normal");
			this.insertRenderingNoteToolStripMenuItem.Click += new System.EventHandler(this.insertRenderingNoteToolStripMenuItem_Click);
			//
			// replaceRenderingToolStripMenuItem
			//
			this.replaceRenderingToolStripMenuItem.Name = "replaceRenderingToolStripMenuItem";
			this.replaceRenderingToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.R | System.Windows.Forms.Keys.Control)));
			this.replaceRenderingToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.replaceRenderingToolStripMenuItem.Text = "Replace renderings";
			this.theme.SetThemeForeColor(this.replaceRenderingToolStripMenuItem, "text_normal");
			this.replaceRenderingToolStripMenuItem.ToolTipText = "Replace current renderings with selected text. If more than one rendering already" +
	" present, ask first.";
			this.replaceRenderingToolStripMenuItem.Click += new System.EventHandler(this.replaceRenderingToolStripMenuItem_Click);
			//
			// toolStripMenuItem4
			//
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(355, 6);
			//
			// approveSelectedRenderingsToolStripMenuItem
			//
			this.approveSelectedRenderingsToolStripMenuItem.Name = "approveSelectedRenderingsToolStripMenuItem";
			this.approveSelectedRenderingsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.G | System.Windows.Forms.Keys.Control)));
			this.approveSelectedRenderingsToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.approveSelectedRenderingsToolStripMenuItem.Text = "Approve guessed renderings in selected terms";
			this.theme.SetThemeForeColor(this.approveSelectedRenderingsToolStripMenuItem, "text_normal");
			this.approveSelectedRenderingsToolStripMenuItem.Click += new System.EventHandler(this.approveSelectedRenderingsToolStripMenuItem_Click);
			//
			// markGlossaryOccurrencesForSelectedTermsToolStripMenuItem
			//
			this.markGlossaryOccurrencesForSelectedTermsToolStripMenuItem.Name = "markGlossaryOccurrencesForSelectedTermsToolStripMenuItem";
			this.markGlossaryOccurrencesForSelectedTermsToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.markGlossaryOccurrencesForSelectedTermsToolStripMenuItem.Text = "Link selected renderings to glossary...";
			this.theme.SetThemeForeColor(this.markGlossaryOccurrencesForSelectedTermsToolStripMenuItem, "text_normal");
			this.markGlossaryOccurrencesForSelectedTermsToolStripMenuItem.Click += new System.EventHandler(this.markGlossaryOccurrencesForSelectedTermsToolStripMenuItem_Click);
			//
			// unmarkSelectedTermsForGlossary
			//
			this.unmarkSelectedTermsForGlossary.Name = "unmarkSelectedTermsForGlossary";
			this.unmarkSelectedTermsForGlossary.Size = new System.Drawing.Size(358, 22);
			this.unmarkSelectedTermsForGlossary.Text = "Unlink selected renderings from glossary...";
			this.theme.SetThemeForeColor(this.unmarkSelectedTermsForGlossary, "text_normal");
			this.unmarkSelectedTermsForGlossary.Click += new System.EventHandler(this.unmarkSelectedTermsForGlossary_Click);
			//
			// unmarkAllTermsForGlossary
			//
			this.unmarkAllTermsForGlossary.Name = "unmarkAllTermsForGlossary";
			this.unmarkAllTermsForGlossary.Size = new System.Drawing.Size(358, 22);
			this.unmarkAllTermsForGlossary.Text = "Unlink all renderings from glossary...";
			this.theme.SetThemeForeColor(this.unmarkAllTermsForGlossary, "text_normal");
			this.unmarkAllTermsForGlossary.Click += new System.EventHandler(this.unmarkAllTermsForGlossary_Click);
			//
			// toolStripSeparator8
			//
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(355, 6);
			//
			// editBiblicalTermToolStripMenuItem
			//
			this.editBiblicalTermToolStripMenuItem.Name = "editBiblicalTermToolStripMenuItem";
			this.editBiblicalTermToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.editBiblicalTermToolStripMenuItem.Text = "Edit biblical term...";
			this.theme.SetThemeForeColor(this.editBiblicalTermToolStripMenuItem, "text_normal");
			this.editBiblicalTermToolStripMenuItem.Click += new System.EventHandler(this.editBiblicalTermToolStripMenuItem_Click);
			//
			// addBiblicalTermToolStripMenuItem
			//
			this.addBiblicalTermToolStripMenuItem.Name = "addBiblicalTermToolStripMenuItem";
			this.addBiblicalTermToolStripMenuItem.Size = new System.Drawing.Size(358, 22);
			this.addBiblicalTermToolStripMenuItem.Text = "Add biblical term...";
			this.theme.SetThemeForeColor(this.addBiblicalTermToolStripMenuItem, "text_normal");
			this.addBiblicalTermToolStripMenuItem.Click += new System.EventHandler(this.addToProjectBiblicalTermsToolStripMenuItem_Click);
			//
			// viewToolStripMenuItem
			//
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zoomToolStripMenuItem,
            this.toolStripSeparator10,
            this.glossLanguageColumnToolStripMenuItem,
            this.showSemanticDomainsToolStripMenuItem,
            this.occurrencePercentagesToolStripMenuItem,
            this.notesToolStripMenuItem,
            this.toolStripSeparator11,
            this.showInvisibleChars,
            this.sortNTAndDCOccurrencesTogetherToolStripMenuItem,
            this.alwaysShowAllOccurrencesToolStripMenuItem,
            this.toolStripMenuItem1,
            this.transliterateLemmasToolStripMenuItem});
			this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.viewToolStripMenuItem.MergeIndex = 3;
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.viewToolStripMenuItem.Text = "&View";
			this.theme.SetThemeForeColor(this.viewToolStripMenuItem, "text_normal");
			//
			// zoomToolStripMenuItem
			//
			this.zoomToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.zoomToolStripMenuItem.MergeIndex = 1;
			this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
			this.zoomToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl + Plus/Minus/Zero";
			this.zoomToolStripMenuItem.Size = new System.Drawing.Size(271, 22);
			this.zoomToolStripMenuItem.Text = "Zoom pane";
			this.theme.SetThemeForeColor(this.zoomToolStripMenuItem, "text_normal");
			//
			// toolStripSeparator10
			//
			this.toolStripSeparator10.Name = "toolStripSeparator10";
			this.toolStripSeparator10.Size = new System.Drawing.Size(268, 6);
			//
			// showInvisibleChars
			//
			this.showInvisibleChars.CheckOnClick = true;
			this.showInvisibleChars.ExtraCSSClass = "invisibleChars";
			this.showInvisibleChars.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.showInvisibleChars.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.showInvisibleChars.Name = "showInvisibleChars";
			this.showInvisibleChars.Size = new System.Drawing.Size(271, 22);
			this.showInvisibleChars.Text = "Show spaces and invisible characters";
			this.theme.SetThemeForeColor(this.showInvisibleChars, "text_normal");
			this.theme.SetThemeImage(this.showInvisibleChars, "paragraph");
			//
			// glossLanguageColumnToolStripMenuItem
			//
			this.glossLanguageColumnToolStripMenuItem.InstantlyChange = false;
			this.glossLanguageColumnToolStripMenuItem.Name = "glossLanguageColumnToolStripMenuItem";
			this.glossLanguageColumnToolStripMenuItem.Size = new System.Drawing.Size(271, 22);
			this.glossLanguageColumnToolStripMenuItem.Text = "Gloss language column";
			this.theme.SetThemeForeColor(this.glossLanguageColumnToolStripMenuItem, "text_normal");
			//
			// occurrencePercentagesToolStripMenuItem
			//
			this.occurrencePercentagesToolStripMenuItem.CheckOnClick = true;
			this.occurrencePercentagesToolStripMenuItem.ExtraCSSClass = "";
			this.occurrencePercentagesToolStripMenuItem.Name = "occurrencePercentagesToolStripMenuItem";
			this.occurrencePercentagesToolStripMenuItem.Size = new System.Drawing.Size(271, 22);
			this.occurrencePercentagesToolStripMenuItem.Text = "Show occurrence percentages";
			this.theme.SetThemeForeColor(this.occurrencePercentagesToolStripMenuItem, "text_normal");
			this.occurrencePercentagesToolStripMenuItem.Click += new System.EventHandler(this.occurrencePercentagesToolStripMenuItem_Click);
			//
			// showSemanticDomainsToolStripMenuItem
			//
			this.showSemanticDomainsToolStripMenuItem.CheckOnClick = true;
			this.showSemanticDomainsToolStripMenuItem.ExtraCSSClass = "";
			this.showSemanticDomainsToolStripMenuItem.Name = "showSemanticDomainsToolStripMenuItem";
			this.showSemanticDomainsToolStripMenuItem.Size = new System.Drawing.Size(271, 22);
			this.showSemanticDomainsToolStripMenuItem.Text = "Show semantic domains column";
			this.theme.SetThemeForeColor(this.showSemanticDomainsToolStripMenuItem, "text_normal");
			this.showSemanticDomainsToolStripMenuItem.Click += new System.EventHandler(this.showSemanticDomainsToolStripMenuItem_Click);
			//
			// notesToolStripMenuItem
			//
			this.notesToolStripMenuItem.CheckOnClick = true;
			this.notesToolStripMenuItem.ExtraCSSClass = "";
			this.notesToolStripMenuItem.Name = "notesToolStripMenuItem";
			this.notesToolStripMenuItem.Size = new System.Drawing.Size(271, 22);
			this.notesToolStripMenuItem.Text = "Show definition";
			this.theme.SetThemeForeColor(this.notesToolStripMenuItem, "text_normal");
			this.notesToolStripMenuItem.Click += new System.EventHandler(this.notesToolStripMenuItem_Click);
			//
			// toolStripSeparator11
			//
			this.toolStripSeparator11.Name = "toolStripSeparator11";
			this.toolStripSeparator11.Size = new System.Drawing.Size(268, 6);
			//
			// sortNTAndDCOccurrencesTogetherToolStripMenuItem
			//
			this.sortNTAndDCOccurrencesTogetherToolStripMenuItem.CheckOnClick = true;
			this.sortNTAndDCOccurrencesTogetherToolStripMenuItem.ExtraCSSClass = "";
			this.sortNTAndDCOccurrencesTogetherToolStripMenuItem.Name = "sortNTAndDCOccurrencesTogetherToolStripMenuItem";
			this.sortNTAndDCOccurrencesTogetherToolStripMenuItem.Size = new System.Drawing.Size(271, 22);
			this.sortNTAndDCOccurrencesTogetherToolStripMenuItem.Text = "Sort NT and DC occurrences together";
			this.theme.SetThemeForeColor(this.sortNTAndDCOccurrencesTogetherToolStripMenuItem, "text_normal");
			this.sortNTAndDCOccurrencesTogetherToolStripMenuItem.Click += new System.EventHandler(this.sortNTAndDCOccurrencesTogetherToolStripMenuItem_Click);
			//
			// alwaysShowAllOccurrencesToolStripMenuItem
			//
			this.alwaysShowAllOccurrencesToolStripMenuItem.ExtraCSSClass = "";
			this.alwaysShowAllOccurrencesToolStripMenuItem.Name = "alwaysShowAllOccurrencesToolStripMenuItem";
			this.alwaysShowAllOccurrencesToolStripMenuItem.Size = new System.Drawing.Size(271, 22);
			this.alwaysShowAllOccurrencesToolStripMenuItem.Text = "Always show all occurrences";
			this.theme.SetThemeForeColor(this.alwaysShowAllOccurrencesToolStripMenuItem, "text_normal");
			this.alwaysShowAllOccurrencesToolStripMenuItem.Click += new System.EventHandler(this.alwaysShowAllOccurrencesToolStripMenuItem_Click);
			//
			// toolStripMenuItem1
			//
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(268, 6);
			//
			// transliterateLemmasToolStripMenuItem
			//
			this.transliterateLemmasToolStripMenuItem.CheckOnClick = true;
			this.transliterateLemmasToolStripMenuItem.ExtraCSSClass = "";
			this.transliterateLemmasToolStripMenuItem.Name = "transliterateLemmasToolStripMenuItem";
			this.transliterateLemmasToolStripMenuItem.Size = new System.Drawing.Size(271, 22);
			this.transliterateLemmasToolStripMenuItem.Text = "Transliterate terms";
			this.theme.SetThemeForeColor(this.transliterateLemmasToolStripMenuItem, "text_normal");
			this.transliterateLemmasToolStripMenuItem.ToolTipText = "Show lemmas using Roman letters rather than Greek or Hebrew letters.";
			this.transliterateLemmasToolStripMenuItem.Click += new System.EventHandler(this.transliterateLemmasToolStripMenuItem_Click);
			//
			// toolsToolStripMenuItem
			//
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.wordPrefixesAndSuffixesStripMenuItem,
            this.markRenderingsAsCorrectlySpelledToolStripMenuItem,
            this.toolStripSeparator3,
            this.guessRenderingsToolStripMenuItem,
            this.clearGuessedRenderingsStripMenuItem,
            this.uiToolsAdaptNames,
            this.toolStripSeparator7,
            this.copyAllTermsToolStripMenuItem,
            this.copyTermsToProjectToolStripMenuItem,
            this.toolStripSeparator4,
            this.buildBiblicalTermsAnnotationsToolStripMenuItem,
            this.buildBiblicalTermsLocalizationsFileToolStripMenuItem});
			this.toolsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.toolsToolStripMenuItem.MergeIndex = 5;
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Size = new System.Drawing.Size(47, 20);
			this.toolsToolStripMenuItem.Text = "&Tools";
			this.theme.SetThemeForeColor(this.toolsToolStripMenuItem, "text_normal");
			//
			// wordPrefixesAndSuffixesStripMenuItem
			//
			this.wordPrefixesAndSuffixesStripMenuItem.Name = "wordPrefixesAndSuffixesStripMenuItem";
			this.wordPrefixesAndSuffixesStripMenuItem.Size = new System.Drawing.Size(272, 22);
			this.wordPrefixesAndSuffixesStripMenuItem.Text = "Word prefixes and suffixes...";
			this.theme.SetThemeForeColor(this.wordPrefixesAndSuffixesStripMenuItem, "text_normal");
			this.wordPrefixesAndSuffixesStripMenuItem.Click += new System.EventHandler(this.wordPrefixesAndSuffixesStripMenuItem_Click);
			//
			// markRenderingsAsCorrectlySpelledToolStripMenuItem
			//
			this.markRenderingsAsCorrectlySpelledToolStripMenuItem.Name = "markRenderingsAsCorrectlySpelledToolStripMenuItem";
			this.markRenderingsAsCorrectlySpelledToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
			this.markRenderingsAsCorrectlySpelledToolStripMenuItem.Text = "Mark renderings as correctly spelled...";
			this.theme.SetThemeForeColor(this.markRenderingsAsCorrectlySpelledToolStripMenuItem, "text_normal");
			this.markRenderingsAsCorrectlySpelledToolStripMenuItem.Click += new System.EventHandler(this.markRenderingsAsCorrectlySpelledToolStripMenuItem_Click);
			//
			// toolStripSeparator3
			//
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(269, 6);
			//
			// guessRenderingsToolStripMenuItem
			//
			this.guessRenderingsToolStripMenuItem.Name = "guessRenderingsToolStripMenuItem";
			this.guessRenderingsToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
			this.guessRenderingsToolStripMenuItem.Text = "Guess renderings...";
			this.theme.SetThemeForeColor(this.guessRenderingsToolStripMenuItem, "text_normal");
			this.guessRenderingsToolStripMenuItem.ToolTipText = "Guess renderings based on words appearing in text and similarity in spelling to p" +
	"roper names.";
			this.guessRenderingsToolStripMenuItem.Click += new System.EventHandler(this.guessRenderingsToolStripMenuItem_Click);
			//
			// clearGuessedRenderingsStripMenuItem
			//
			this.clearGuessedRenderingsStripMenuItem.Name = "clearGuessedRenderingsStripMenuItem";
			this.clearGuessedRenderingsStripMenuItem.Size = new System.Drawing.Size(272, 22);
			this.clearGuessedRenderingsStripMenuItem.Text = "Clear guessed renderings...";
			this.theme.SetThemeForeColor(this.clearGuessedRenderingsStripMenuItem, "text_normal");
			this.clearGuessedRenderingsStripMenuItem.ToolTipText = "Remove all renderings previously guessed by \"Guess Renderings\". Will NOT remove" +
	" any renderings you have manually typed.";
			this.clearGuessedRenderingsStripMenuItem.Click += new System.EventHandler(this.clearGuessedRenderingsStripMenuItem_Click);
			//
			// uiToolsAdaptNames
			//
			this.uiToolsAdaptNames.Name = "uiToolsAdaptNames";
			this.uiToolsAdaptNames.Size = new System.Drawing.Size(272, 22);
			this.uiToolsAdaptNames.Text = "Adapt names...";
			this.theme.SetThemeForeColor(this.uiToolsAdaptNames, "text_normal");
			this.uiToolsAdaptNames.Click += new System.EventHandler(this.uiToolsAdaptNames_Click);
			//
			// toolStripSeparator7
			//
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(269, 6);
			//
			// copyAllTermsToolStripMenuItem
			//
			this.copyAllTermsToolStripMenuItem.Name = "copyAllTermsToolStripMenuItem";
			this.copyAllTermsToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
			this.copyAllTermsToolStripMenuItem.Text = "Copy all terms to my biblical terms...";
			this.theme.SetThemeForeColor(this.copyAllTermsToolStripMenuItem, "text_normal");
			this.copyAllTermsToolStripMenuItem.Click += new System.EventHandler(this.copyAllTermsToolStripMenuItem_Click);
			//
			// copyTermsToProjectToolStripMenuItem
			//
			this.copyTermsToProjectToolStripMenuItem.Name = "copyTermsToProjectToolStripMenuItem";
			this.copyTermsToProjectToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
			this.copyTermsToProjectToolStripMenuItem.Text = "Copy all terms to the {0} project...";
			this.theme.SetThemeForeColor(this.copyTermsToProjectToolStripMenuItem, "text_normal");
			this.copyTermsToProjectToolStripMenuItem.Click += new System.EventHandler(this.copyTermsToProjectToolStripMenuItem_Click);
			//
			// toolStripSeparator4
			//
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(269, 6);
			//
			// buildBiblicalTermsAnnotationsToolStripMenuItem
			//
			this.buildBiblicalTermsAnnotationsToolStripMenuItem.Enabled = false;
			this.buildBiblicalTermsAnnotationsToolStripMenuItem.Name = "buildBiblicalTermsAnnotationsToolStripMenuItem";
			this.buildBiblicalTermsAnnotationsToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
			this.buildBiblicalTermsAnnotationsToolStripMenuItem.Text = "Build biblical terms annotations file...";
			this.theme.SetThemeForeColor(this.buildBiblicalTermsAnnotationsToolStripMenuItem, "text_normal");
			this.buildBiblicalTermsAnnotationsToolStripMenuItem.Visible = false;
			this.buildBiblicalTermsAnnotationsToolStripMenuItem.Click += new System.EventHandler(this.buildBibleTermsAnnotationsToolStripMenuItem_Click);
			//
			// buildBiblicalTermsLocalizationsFileToolStripMenuItem
			//
			this.buildBiblicalTermsLocalizationsFileToolStripMenuItem.Name = "buildBiblicalTermsLocalizationsFileToolStripMenuItem";
			this.buildBiblicalTermsLocalizationsFileToolStripMenuItem.Size = new System.Drawing.Size(272, 22);
			this.buildBiblicalTermsLocalizationsFileToolStripMenuItem.Text = "Write biblical terms localizations file...";
			this.theme.SetThemeForeColor(this.buildBiblicalTermsLocalizationsFileToolStripMenuItem, "text_normal");
			this.buildBiblicalTermsLocalizationsFileToolStripMenuItem.Click += new System.EventHandler(this.buildBiblicalTermsLocalizationsFileToolStripMenuItem_Click);
			//
			// insertStripMenuItem
			//
			this.insertStripMenuItem.Name = "insertStripMenuItem";
			this.insertStripMenuItem.Size = new System.Drawing.Size(32, 19);
			this.theme.SetThemeForeColor(this.insertStripMenuItem, "text_normal");
			//
			// saveFileDialog
			//
			this.saveFileDialog.AddExtension = true;
			this.saveFileDialog.CheckFileExists = false;
			this.saveFileDialog.CheckPathExists = true;
			this.saveFileDialog.DefaultExt = "";
			this.saveFileDialog.DereferenceLinks = true;
			this.saveFileDialog.FileName = "";
			this.saveFileDialog.Filter = "";
			this.saveFileDialog.FilterIndex = 1;
			this.saveFileDialog.InitialDirectory = "";
			this.saveFileDialog.Location = new System.Drawing.Point(0, 0);
			this.saveFileDialog.Name = "saveFileDialog";
			this.saveFileDialog.OverwritePrompt = true;
			this.saveFileDialog.ReadOnlyChecked = false;
			this.saveFileDialog.RestoreDirectory = false;
			this.saveFileDialog.ShowHelp = false;
			this.saveFileDialog.ShowReadOnly = false;
			this.saveFileDialog.Size = new System.Drawing.Size(0, 0);
			this.saveFileDialog.SupportMultiDottedExtensions = false;
			this.saveFileDialog.TabIndex = 0;
			this.saveFileDialog.Title = "";
			this.saveFileDialog.ValidateNames = true;
			//
			// statusStrip
			//
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblTermCount,
            this.lblBtListNameFromOtherScrText,
            this.lblRenderingsCount,
            this.lblMatchBasedOnStemStatus});
			this.statusStrip.Location = new System.Drawing.Point(0, 756);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.ShowItemToolTips = true;
			this.statusStrip.Size = new System.Drawing.Size(1160, 24);
			this.statusStrip.TabIndex = 2;
			this.theme.SetThemeForeColor(this.statusStrip, "text_normal");
			//
			// lblTermCount
			//
			this.lblTermCount.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
			this.lblTermCount.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this.lblTermCount.Name = "lblTermCount";
			this.lblTermCount.Size = new System.Drawing.Size(230, 19);
			this.lblTermCount.Text = "Term Count - Replace me! (don\'t localize)";
			//
			// lblBtListNameFromOtherScrText
			//
			this.lblBtListNameFromOtherScrText.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
			this.lblBtListNameFromOtherScrText.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this.lblBtListNameFromOtherScrText.Margin = new System.Windows.Forms.Padding(5, 3, 0, 2);
			this.lblBtListNameFromOtherScrText.Name = "lblBtListNameFromOtherScrText";
			this.lblBtListNameFromOtherScrText.Size = new System.Drawing.Size(274, 19);
			this.lblBtListNameFromOtherScrText.Text = "Other ScrText BT List - Replace me! (don\'t localize)";
			//
			// lblRenderingsCount
			//
			this.lblRenderingsCount.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
			this.lblRenderingsCount.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this.lblRenderingsCount.Name = "lblRenderingsCount";
			this.lblRenderingsCount.Size = new System.Drawing.Size(262, 19);
			this.lblRenderingsCount.Text = "Renderings Count - Replace me! (don\'t localize)";
			//
			// lblMatchBasedOnStemStatus
			//
			this.lblMatchBasedOnStemStatus.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Top)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)
						| System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom)));
			this.lblMatchBasedOnStemStatus.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
			this.lblMatchBasedOnStemStatus.Name = "lblMatchBasedOnStemStatus";
			this.lblMatchBasedOnStemStatus.Size = new System.Drawing.Size(4, 19);
			this.lblMatchBasedOnStemStatus.ToolTipText = "Go to Project settings > Project Properties and select the Associations tab to change this setting.";
			//
			// tableLayoutPanel2
			//
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Controls.Add(this.toolStrip1, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.splitOuter, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.toolStrip2, 0, 1);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 24);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 4;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(1160, 732);
			this.tableLayoutPanel2.TabIndex = 1;
			this.theme.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
			//
			// BiblicalTermsForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1160, 780);
			this.Controls.Add(this.tableLayoutPanel2);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((global::System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MainMenuStrip = this.menuStrip1;
			this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.MinimumSize = new System.Drawing.Size(480, 360);
			this.Name = "BiblicalTermsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Biblical Terms";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BiblicalTermsForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BiblicalTermsForm_FormClosed);
			this.splitInner.Panel1.ResumeLayout(false);
			this.splitInner.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitInner)).EndInit();
			this.splitInner.ResumeLayout(false);
			this.splitOuter.Panel1.ResumeLayout(false);
			this.splitOuter.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitOuter)).EndInit();
			this.splitOuter.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.btGrid)).EndInit();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
