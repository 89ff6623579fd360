using System.Drawing;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.Help;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using PtxUtils.UI;
using quavitra;

namespace Paratext.Checking
{
	// The form's designer part: its controls, where they sit and which handlers they call
	public sealed partial class QuotationRulesForm
	{
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolTip1 = new ToolTip(components);
			helpBoxControl1 = new HelpBoxControlProxy();
			cmdCancel = new Button();
			cmdOK = new Button();
			cmdCopyRules = new Button();
			scrollablePanel = new Panel();
			visibleTableLayoutPanel = new TableLayoutPanel();
			label1 = new Label();
			label2 = new Label();
			label3 = new Label();
			label4 = new Label();
			lblContinueAt = new Label();
			lblQuotes = new Label();
			lblQuotesInQuotes = new Label();
			lblQuotesInQuotesInQuotes = new Label();
			lblFirstLevel = new Label();
			lblSecondLevel = new Label();
			lblThirdLevel = new Label();
			tableLayoutLevel1QuoteLabels = new TableLayoutPanel();
			tableLayoutLevel2QuoteLabels = new TableLayoutPanel();
			tableLayoutLevel3QuoteLabels = new TableLayoutPanel();
			comboQuoteBegin = new HtmlScrComboBox();
			comboQuoteContinuer = new HtmlScrComboBox();
			comboQuoteEnd = new HtmlScrComboBox();
			comboQuoteInQuoteBegin = new HtmlScrComboBox();
			comboQuoteInQuoteContinuer = new HtmlScrComboBox();
			comboQuoteInQuoteEnd = new HtmlScrComboBox();
			comboQuoteInQuoteInQuoteBegin = new HtmlScrComboBox();
			comboQuoteInQuoteInQuoteContinuer = new HtmlScrComboBox();
			comboQuoteInQuoteInQuoteEnd = new HtmlScrComboBox();
			txtContinueAt = new HtmlScrTextBox();
			cbxFirstLevelSpace = new SeparatorComboBox();
			cbxSecondLevelSpace = new SeparatorComboBox();
			cbxThirdLevelSpace = new SeparatorComboBox();
			errorProvider1 = new ErrorProvider(components);
			warningProvider = new ErrorProvider(components);
			exampleTimer = new Timer(components);
			chkQuoteClosesAllQuoteLevels = new CheckBox();
			chkFlagAllQuotes = new CheckBox();
			tableLayoutPanel2 = new TableLayoutPanel();
			groupBoxExample = new GroupBox();
			theme = new ThemeExtender();
			rbnSpacesOptionalWarning = new RibbonWarningMessage();
			tabCtrlQuotationRules = new TabControl();
			tabQuoteMarks = new TabPage();
			tabQuoteLocations = new TabPage();
			tabFootnotes = new TabPage();
			chkShowAlternateExample = new CheckBox();
			textExample = new HtmlTextBox();
			tableLayoutPanelQuoteLocations = new TableLayoutPanel();
			rdoRecommendedSettings = new RadioButton();
			rdoCustomSettings = new RadioButton();
			groupBoxSettings = new GroupBox();
			tableLayoutPanelQuoteTypes = new TableLayoutPanel();
			lblSelectQuoteTypes = new Label();
			lblSeparatorLine = new Label();
			chkEnableQuoteTypes = new CheckBox();
			chkFootnoteCitations = new CheckBox();
			toolStrip1 = new ToolStrip();
			showSpacesButton = new ToolStripSplitButtonCheckable();
			tableLayoutPanelExample = new TableLayoutPanel();
			tableLayoutPanelButtons = new TableLayoutPanel();
			tableLayoutPanelMain = new TableLayoutPanel();
			lblImplicit = new Label();
			comboImplicit = new ComboBox();
			lblImplicitWithPotentialSelfQuote = new Label();
			comboImplicitWithPotentialSelfQuote = new ComboBox();
			lblNormalOrDialogue = new Label();
			comboNormalOrDialogue = new ComboBox();
			lblQuotation = new Label();
			comboQuotation = new ComboBox();
			lblHypothetical = new Label();
			comboHypothetical = new ComboBox();
			lblIndirect = new Label();
			comboIndirect = new ComboBox();
			lblPotential = new Label();
			comboPotential = new ComboBox();
			linkLanguageSettings1 = new LinkLabel();
			linkLanguageSettings2 = new LinkLabel();
			linkLanguageSettings3 = new LinkLabel();
			linkLanguageSettings4 = new LinkLabel();
			linkLanguageSettings5 = new LinkLabel();
			linkLanguageSettings6 = new LinkLabel();
			linkLanguageSettings7 = new LinkLabel();
			linkLanguageSettings8 = new LinkLabel();
			linkLanguageSettings9 = new LinkLabel();

			SuspendLayout();

			// Quotation marks: a row per level (2, 4, 6) with opening, continuer and closing marks, the language
			// settings links under them (rows 3, 5, 7) and where quotes continue (row 8); the space column is added
			// in AddWhitespaceSupportControl
			visibleTableLayoutPanel.ColumnCount = 4;
			visibleTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 22));
			visibleTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 26));
			visibleTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 26));
			visibleTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 26));
			visibleTableLayoutPanel.RowCount = 9;
			for (int row = 0; row < 9; row++)
				visibleTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			visibleTableLayoutPanel.Dock = DockStyle.Top;
			visibleTableLayoutPanel.AutoSize = true;
			label1.Text = "Opening";
			label2.Text = "Continuer";
			label3.Text = "Closing";
			label4.Text = "Space between levels";
			foreach (var label in new[] { label1, label2, label3, label4 })
				label.AutoSize = true;
			visibleTableLayoutPanel.Controls.Add(label1, 1, 0);
			visibleTableLayoutPanel.Controls.Add(label2, 2, 0);
			visibleTableLayoutPanel.Controls.Add(label3, 3, 0);
			lblFirstLevel.Text = "First level";
			lblQuotes.Text = "Quotes";
			lblSecondLevel.Text = "Second level";
			lblQuotesInQuotes.Text = "Quotes in quotes";
			lblThirdLevel.Text = "Third level";
			lblQuotesInQuotesInQuotes.Text = "Quotes in quotes in quotes";
			var levelLabels = new[] {
				new[] { lblFirstLevel, lblQuotes }, new[] { lblSecondLevel, lblQuotesInQuotes }, new[] { lblThirdLevel, lblQuotesInQuotesInQuotes } };
			var levelPanels = new[] { tableLayoutLevel1QuoteLabels, tableLayoutLevel2QuoteLabels, tableLayoutLevel3QuoteLabels };
			var levelCombos = new[] {
				new[] { comboQuoteBegin, comboQuoteContinuer, comboQuoteEnd },
				new[] { comboQuoteInQuoteBegin, comboQuoteInQuoteContinuer, comboQuoteInQuoteEnd },
				new[] { comboQuoteInQuoteInQuoteBegin, comboQuoteInQuoteInQuoteContinuer, comboQuoteInQuoteInQuoteEnd } };
			var links = new[] { linkLanguageSettings1, linkLanguageSettings2, linkLanguageSettings3, linkLanguageSettings4,
				linkLanguageSettings5, linkLanguageSettings6, linkLanguageSettings7, linkLanguageSettings8, linkLanguageSettings9 };
			for (int level = 0; level < 3; level++)
			{
				levelPanels[level].ColumnCount = 1;
				levelPanels[level].RowCount = 2;
				levelPanels[level].AutoSize = true;
				levelPanels[level].Dock = DockStyle.Fill;
				foreach (var label in levelLabels[level])
				{
					label.AutoSize = true;
					levelPanels[level].Controls.Add(label);
				}
				visibleTableLayoutPanel.Controls.Add(levelPanels[level], 0, level * 2 + 2);
				for (int col = 0; col < 3; col++)
				{
					var combo = levelCombos[level][col];
					combo.Name = new[] { "comboQuoteBegin", "comboQuoteInQuoteBegin", "comboQuoteInQuoteInQuoteBegin" }[level]
						.Replace("Begin", new[] { "Begin", "Continuer", "End" }[col]);
					combo.Dock = DockStyle.Fill;
					combo.Height = 24;
					visibleTableLayoutPanel.Controls.Add(combo, col + 1, level * 2 + 2);
					var link = links[level * 3 + col];
					link.Text = "Language settings";
					link.AutoSize = true;
					link.Visible = false;
					link.LinkClicked += LanguageSettingsLinkClicked;
					visibleTableLayoutPanel.Controls.Add(link, col + 1, level * 2 + 3);
				}
			}
			foreach (var combo in new[] { comboQuoteBegin, comboQuoteEnd, comboQuoteInQuoteBegin, comboQuoteInQuoteEnd,
				comboQuoteInQuoteInQuoteBegin, comboQuoteInQuoteInQuoteContinuer, comboQuoteInQuoteInQuoteEnd })
				combo.TextChanged += HandleComboTextChanged;
			comboQuoteContinuer.TextChanged += comboQuoteContinuer_SelectedIndexChanged;
			comboQuoteInQuoteContinuer.TextChanged += comboQuoteInQuoteContinuer_SelectedIndexChanged;
			comboQuoteInQuoteInQuoteEnd.AfterControlReady += comboQuoteInQuoteInQuoteEnd_AfterControlReady;
			lblContinueAt.Text = "Continue quotes at paragraphs:";
			lblContinueAt.AutoSize = true;
			visibleTableLayoutPanel.Controls.Add(lblContinueAt, 0, 8);
			txtContinueAt.Dock = DockStyle.Fill;
			txtContinueAt.Height = 24;
			txtContinueAt.TextChanged += txtContinueAt_TextChanged;
			visibleTableLayoutPanel.Controls.Add(txtContinueAt, 1, 8);
			visibleTableLayoutPanel.SetColumnSpan(txtContinueAt, 3);
			foreach (var cbx in new[] { cbxFirstLevelSpace, cbxSecondLevelSpace, cbxThirdLevelSpace })
			{
				cbx.DropDownStyle = ComboBoxStyle.DropDownList;
				cbx.Dock = DockStyle.Fill;
				cbx.SelectedIndexChanged += HandleWhiteSpaceIndexChanged;
			}
			scrollablePanel.AutoScroll = true;
			scrollablePanel.Dock = DockStyle.Fill;
			scrollablePanel.Controls.Add(visibleTableLayoutPanel);

			chkQuoteClosesAllQuoteLevels.Text = "A closing quotation mark closes all levels of quotes";
			chkQuoteClosesAllQuoteLevels.AutoSize = true;
			chkFlagAllQuotes.Text = "Flag all quotation marks (so every one can be checked)";
			chkFlagAllQuotes.AutoSize = true;
			rbnSpacesOptionalWarning.Dock = DockStyle.Fill;
			rbnSpacesOptionalWarning.Visible = false;

			// The example, shown with the marks chosen (the space button is placed in row 0 when spaces are set)
			toolStrip1.Dock = DockStyle.None;
			toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip1.Items.Add(showSpacesButton);
			showSpacesButton.Text = "Show spaces";
			textExample.Dock = DockStyle.Fill;
			textExample.Height = 120;
			chkShowAlternateExample.Text = "Show alternate quotation marks in the example";
			chkShowAlternateExample.AutoSize = true;
			chkShowAlternateExample.CheckedChanged += chkShowAlternateExample_CheckedChanged;
			tableLayoutPanelExample.ColumnCount = 1;
			tableLayoutPanelExample.RowCount = 3;
			tableLayoutPanelExample.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelExample.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			tableLayoutPanelExample.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelExample.Dock = DockStyle.Fill;
			tableLayoutPanelExample.Controls.Add(textExample, 0, 1);
			tableLayoutPanelExample.Controls.Add(chkShowAlternateExample, 0, 2);
			groupBoxExample.Text = "Example";
			groupBoxExample.Dock = DockStyle.Fill;
			groupBoxExample.Controls.Add(tableLayoutPanelExample);
			exampleTimer.Interval = 700;
			exampleTimer.Tick += exampleTimer_Tick;

			tableLayoutPanel2.ColumnCount = 1;
			tableLayoutPanel2.RowCount = 5;
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 55));
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 45));
			tableLayoutPanel2.Dock = DockStyle.Fill;
			tableLayoutPanel2.Controls.Add(scrollablePanel, 0, 0);
			tableLayoutPanel2.Controls.Add(chkQuoteClosesAllQuoteLevels, 0, 1);
			tableLayoutPanel2.Controls.Add(chkFlagAllQuotes, 0, 2);
			tableLayoutPanel2.Controls.Add(rbnSpacesOptionalWarning, 0, 3);
			tableLayoutPanel2.Controls.Add(groupBoxExample, 0, 4);
			tableLayoutPanel2.MouseMove += HandleMouseMove;
			tabQuoteMarks.Text = "Quotation marks";
			tabQuoteMarks.Controls.Add(tableLayoutPanel2);

			// Quotation types: a row per type with how its quotes are marked (expected, unexpected, optional)
			chkEnableQuoteTypes.Text = "Check quotation marks by type of quote";
			chkEnableQuoteTypes.AutoSize = true;
			chkEnableQuoteTypes.CheckedChanged += chkEnableQuoteTypes_CheckedChanged;
			rdoRecommendedSettings.Text = "Recommended settings";
			rdoRecommendedSettings.AutoSize = true;
			rdoRecommendedSettings.Location = new Point(10, 20);
			rdoRecommendedSettings.CheckedChanged += HandleRecommendedSettingsCheckedChanged;
			rdoCustomSettings.Text = "Custom settings";
			rdoCustomSettings.AutoSize = true;
			rdoCustomSettings.Location = new Point(10, 44);
			rdoCustomSettings.CheckedChanged += HandleCustomSettingsCheckedChanged;
			groupBoxSettings.Text = "Settings";
			groupBoxSettings.Height = 72;
			groupBoxSettings.Dock = DockStyle.Fill;
			groupBoxSettings.Controls.Add(rdoRecommendedSettings);
			groupBoxSettings.Controls.Add(rdoCustomSettings);
			lblSelectQuoteTypes.Text = "Select how each type of quote is marked:";
			lblSelectQuoteTypes.AutoSize = true;
			tableLayoutPanelQuoteTypes.ColumnCount = 2;
			tableLayoutPanelQuoteTypes.AutoSize = true;
			tableLayoutPanelQuoteTypes.Dock = DockStyle.Fill;
			tableLayoutPanelQuoteTypes.Resize += ResizeSeparatorLine;
			lblImplicit.Text = "Implicit speech ({0})";
			lblImplicit.AutoSize = true;
			comboImplicit.DropDownStyle = ComboBoxStyle.DropDownList;
			comboImplicit.Items.AddRange(new object[] { "Expected", "Unexpected", "Optional" });
			comboImplicit.SelectedIndexChanged += QuoteTypeCombo_SelectedIndexChanged;
			tableLayoutPanelQuoteTypes.Controls.Add(lblImplicit, 0, 0);
			tableLayoutPanelQuoteTypes.Controls.Add(comboImplicit, 1, 0);
			lblImplicitWithPotentialSelfQuote.Text = "Implicit speech which may include a self-quote ({0})";
			lblImplicitWithPotentialSelfQuote.AutoSize = true;
			comboImplicitWithPotentialSelfQuote.DropDownStyle = ComboBoxStyle.DropDownList;
			comboImplicitWithPotentialSelfQuote.Items.AddRange(new object[] { "Expected", "Unexpected", "Optional" });
			comboImplicitWithPotentialSelfQuote.SelectedIndexChanged += QuoteTypeCombo_SelectedIndexChanged;
			tableLayoutPanelQuoteTypes.Controls.Add(lblImplicitWithPotentialSelfQuote, 0, 1);
			tableLayoutPanelQuoteTypes.Controls.Add(comboImplicitWithPotentialSelfQuote, 1, 1);
			lblSeparatorLine.BorderStyle = BorderStyle.Fixed3D;
			lblSeparatorLine.Height = 2;
			tableLayoutPanelQuoteTypes.Controls.Add(lblSeparatorLine, 0, 2);
			tableLayoutPanelQuoteTypes.SetColumnSpan(lblSeparatorLine, 2);
			lblNormalOrDialogue.Text = "Normal speech or dialogue ({0})";
			lblNormalOrDialogue.AutoSize = true;
			comboNormalOrDialogue.DropDownStyle = ComboBoxStyle.DropDownList;
			comboNormalOrDialogue.Items.AddRange(new object[] { "Expected", "Unexpected", "Optional" });
			comboNormalOrDialogue.SelectedIndexChanged += QuoteTypeCombo_SelectedIndexChanged;
			tableLayoutPanelQuoteTypes.Controls.Add(lblNormalOrDialogue, 0, 3);
			tableLayoutPanelQuoteTypes.Controls.Add(comboNormalOrDialogue, 1, 3);
			lblQuotation.Text = "Quotations of other texts ({0})";
			lblQuotation.AutoSize = true;
			comboQuotation.DropDownStyle = ComboBoxStyle.DropDownList;
			comboQuotation.Items.AddRange(new object[] { "Expected", "Unexpected", "Optional" });
			comboQuotation.SelectedIndexChanged += QuoteTypeCombo_SelectedIndexChanged;
			tableLayoutPanelQuoteTypes.Controls.Add(lblQuotation, 0, 4);
			tableLayoutPanelQuoteTypes.Controls.Add(comboQuotation, 1, 4);
			lblHypothetical.Text = "Hypothetical speech ({0})";
			lblHypothetical.AutoSize = true;
			comboHypothetical.DropDownStyle = ComboBoxStyle.DropDownList;
			comboHypothetical.Items.AddRange(new object[] { "Expected", "Unexpected", "Optional" });
			comboHypothetical.SelectedIndexChanged += QuoteTypeCombo_SelectedIndexChanged;
			tableLayoutPanelQuoteTypes.Controls.Add(lblHypothetical, 0, 5);
			tableLayoutPanelQuoteTypes.Controls.Add(comboHypothetical, 1, 5);
			lblIndirect.Text = "Indirect speech ({0})";
			lblIndirect.AutoSize = true;
			comboIndirect.DropDownStyle = ComboBoxStyle.DropDownList;
			comboIndirect.Items.AddRange(new object[] { "Expected", "Unexpected", "Optional" });
			comboIndirect.SelectedIndexChanged += QuoteTypeCombo_SelectedIndexChanged;
			tableLayoutPanelQuoteTypes.Controls.Add(lblIndirect, 0, 6);
			tableLayoutPanelQuoteTypes.Controls.Add(comboIndirect, 1, 6);
			lblPotential.Text = "Potential speech ({0})";
			lblPotential.AutoSize = true;
			comboPotential.DropDownStyle = ComboBoxStyle.DropDownList;
			comboPotential.Items.AddRange(new object[] { "Expected", "Unexpected", "Optional" });
			comboPotential.SelectedIndexChanged += QuoteTypeCombo_SelectedIndexChanged;
			tableLayoutPanelQuoteTypes.Controls.Add(lblPotential, 0, 7);
			tableLayoutPanelQuoteTypes.Controls.Add(comboPotential, 1, 7);
			tableLayoutPanelQuoteLocations.ColumnCount = 1;
			tableLayoutPanelQuoteLocations.RowCount = 4;
			tableLayoutPanelQuoteLocations.Dock = DockStyle.Fill;
			tableLayoutPanelQuoteLocations.Controls.Add(chkEnableQuoteTypes, 0, 0);
			tableLayoutPanelQuoteLocations.Controls.Add(groupBoxSettings, 0, 1);
			tableLayoutPanelQuoteLocations.Controls.Add(lblSelectQuoteTypes, 0, 2);
			tableLayoutPanelQuoteLocations.Controls.Add(tableLayoutPanelQuoteTypes, 0, 3);
			tabQuoteLocations.Text = "Quotation types";
			tabQuoteLocations.Controls.Add(tableLayoutPanelQuoteLocations);

			chkFootnoteCitations.Text = "Apply the quotation rules to citations in footnotes";
			chkFootnoteCitations.AutoSize = true;
			chkFootnoteCitations.Location = new Point(10, 10);
			tabFootnotes.Text = "Footnotes";
			tabFootnotes.Controls.Add(chkFootnoteCitations);

			tabCtrlQuotationRules.TabPages.AddRange(new[] { tabQuoteMarks, tabQuoteLocations, tabFootnotes });
			tabCtrlQuotationRules.Dock = DockStyle.Fill;
			tabCtrlQuotationRules.SelectedIndexChanged += tabCtrlQuotationRules_SelectedIndexChanged;
			helpBoxControl1.Dock = DockStyle.Fill;
			helpBoxControl1.Height = 60;

			cmdCopyRules.Text = "Copy quote mark settings...";
			cmdCopyRules.AutoSize = true;
			cmdCopyRules.Click += cmdCopyRules_Click;
			cmdOK.Text = "OK";
			cmdOK.Click += cmdOK_Click;
			cmdCancel.Text = "Cancel";
			cmdCancel.Click += cmdCancel_Click;
			tableLayoutPanelButtons.ColumnCount = 4;
			tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutPanelButtons.AutoSize = true;
			tableLayoutPanelButtons.Dock = DockStyle.Fill;
			tableLayoutPanelButtons.Controls.Add(cmdCopyRules, 0, 0);
			tableLayoutPanelButtons.Controls.Add(cmdOK, 2, 0);
			tableLayoutPanelButtons.Controls.Add(cmdCancel, 3, 0);

			tableLayoutPanelMain.ColumnCount = 1;
			tableLayoutPanelMain.RowCount = 3;
			tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 66));
			tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelMain.Dock = DockStyle.Fill;
			tableLayoutPanelMain.Controls.Add(tabCtrlQuotationRules, 0, 0);
			tableLayoutPanelMain.Controls.Add(helpBoxControl1, 0, 1);
			tableLayoutPanelMain.Controls.Add(tableLayoutPanelButtons, 0, 2);

			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(640, 620);
			MinimumSize = new Size(600, 560);
			Controls.Add(tableLayoutPanelMain);
			Name = "QuotationRulesForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Quotation Rules";
			FormClosing += QuotationRulesForm_FormClosing;
			ResumeLayout(false);
		}
	}
}
