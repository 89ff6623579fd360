using System.Drawing;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.MegaMenu;
using Paratext.Base.Themes;

namespace Paratext.Marble
{
	partial class MarbleForm
	{
		/// <summary>
		/// Builds the window: menus, the warning ribbons, the highlight tool strip, the text (scripture over
		/// footnotes) above the research tabs (dictionary, encyclopedia, media, maps) with their scope filter.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			menuStrip1 = new MenuStrip();
			viewToolStripMenuItem = new ToolStripMenuItem();
			zoomToolStripMenuItem = new ZoomMenuItem();
			showFootnotesToolStripMenuItem = new BinaryMenuItem();
			showTranslationsToolStripMenuItem = new BinaryMenuItem();
			showFoundStatusToolStripMenuItem = new BinaryMenuItem();
			toolStripSeparator1 = new ToolStripSeparator();
			showHebrewWordsToolStripMenuItem = new ToolStripMenuItem();
			hebrewScriptToolStripMenuItem = new ToolStripMenuItem();
			hebrewTransliterationToolStripMenuItem = new ToolStripMenuItem();
			bothHebrewTransliterationAndScriptToolStripMenuItem = new ToolStripMenuItem();
			showGreekWordsToolStripMenuItem = new ToolStripMenuItem();
			greekScriptToolStripMenuItem = new ToolStripMenuItem();
			greekTransliterationToolStripMenuItem = new ToolStripMenuItem();
			bothGreekTransliterationAndScriptToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator2 = new ToolStripSeparator();
			copyrightInformationToolStripMenuItem = new ToolStripMenuItem();
			editToolStripMenuItem = new ToolStripMenuItem();
			findToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator3 = new ToolStripSeparator();
			exportTermMappingToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator4 = new ToolStripSeparator();
			toolStripMenuItem1 = new ToolStripSeparator();
			rbnCopyrightWarning = new RibbonWarningMessage();
			rbnReviewStatus = new RibbonWarningMessage();
			rbnUpdateAvailable = new RibbonWarningMessage();
			rbnUpdateRequiredData = new RibbonWarningMessage();
			rbnImageWarning = new RibbonWarningMessage();
			rbnMissingBookWarning = new RibbonWarningMessage();
			toolStripHighlight = new MarbleToolStrip();
			cbxTrackProject = new ToolStripDropDownButton();
			lblBiblicalTerms = new ToolStripLabel();
			btnMissing = new ToolStripToggleButton();
			btnFound = new ToolStripToggleButton();
			btnResearchTerms = new ToolStripToggleButton();
			infoIconBtn = new ToolStripButton();
			btnShowBTTool = new Button();
			showBTToolTip = new ToolTip(components);
			splitContainer = new SplitContainer();
			scrSplitContainer = new SplitContainer2();
			marbleTopPanel = new TableLayoutPanel();
			filterBox = new Label();
			btnClearFilter = new PictureBox();
			cbx_BottomPaneFilter = new ComboBox();
			bottomPaneTabControl = new TabControlWithoutHeader();
			dictionaryTabPage = new TabPage();
			encyclopediaTabPage = new TabPage();
			mediaTabPage = new TabPage();
			mapsTabPage = new TabPage();
			themeExtender = new ThemeExtender();
			((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
			splitContainer.Panel1.SuspendLayout();
			splitContainer.Panel2.SuspendLayout();
			splitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)scrSplitContainer).BeginInit();
			scrSplitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)btnClearFilter).BeginInit();
			menuStrip1.SuspendLayout();
			toolStripHighlight.SuspendLayout();
			marbleTopPanel.SuspendLayout();
			bottomPaneTabControl.SuspendLayout();
			SuspendLayout();
			//
			// menuStrip1
			//
			menuStrip1.Name = "menuStrip1";
			menuStrip1.Items.AddRange(new ToolStripItem[] { viewToolStripMenuItem, editToolStripMenuItem });
			menuStrip1.Visible = false;
			viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			viewToolStripMenuItem.Text = "&View";
			viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { zoomToolStripMenuItem, toolStripSeparator4,
				showFootnotesToolStripMenuItem, showTranslationsToolStripMenuItem, showFoundStatusToolStripMenuItem, toolStripSeparator1,
				showHebrewWordsToolStripMenuItem, showGreekWordsToolStripMenuItem, toolStripSeparator2, copyrightInformationToolStripMenuItem });
			zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
			zoomToolStripMenuItem.Text = "&Zoom";
			showFootnotesToolStripMenuItem.Name = "showFootnotesToolStripMenuItem";
			showFootnotesToolStripMenuItem.Text = "Show &footnotes";
			showFootnotesToolStripMenuItem.Click += showFootnotesToolStripMenuItem_Click;
			showTranslationsToolStripMenuItem.Name = "showTranslationsToolStripMenuItem";
			showTranslationsToolStripMenuItem.Text = "Show &translations";
			showTranslationsToolStripMenuItem.CheckOnClick = true;
			showTranslationsToolStripMenuItem.Click += showGlossesToolStripMenuItem_Click;
			showFoundStatusToolStripMenuItem.Name = "showFoundStatusToolStripMenuItem";
			showFoundStatusToolStripMenuItem.Text = "Show found &status";
			showFoundStatusToolStripMenuItem.CheckOnClick = true;
			showFoundStatusToolStripMenuItem.Click += showFoundStatusToolStripMenuItem_Click;
			showHebrewWordsToolStripMenuItem.Name = "showHebrewWordsToolStripMenuItem";
			showHebrewWordsToolStripMenuItem.Text = "Show &Hebrew words as";
			showHebrewWordsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { hebrewScriptToolStripMenuItem,
				hebrewTransliterationToolStripMenuItem, bothHebrewTransliterationAndScriptToolStripMenuItem });
			hebrewScriptToolStripMenuItem.Name = "hebrewScriptToolStripMenuItem";
			hebrewScriptToolStripMenuItem.Text = "Hebrew script";
			hebrewScriptToolStripMenuItem.Click += hebrewScriptToolStripMenuItem_Click;
			hebrewTransliterationToolStripMenuItem.Name = "hebrewTransliterationToolStripMenuItem";
			hebrewTransliterationToolStripMenuItem.Text = "Transliteration";
			hebrewTransliterationToolStripMenuItem.Click += hebrewTransliterationToolStripMenuItem_Click;
			bothHebrewTransliterationAndScriptToolStripMenuItem.Name = "bothHebrewTransliterationAndScriptToolStripMenuItem";
			bothHebrewTransliterationAndScriptToolStripMenuItem.Text = "Both";
			bothHebrewTransliterationAndScriptToolStripMenuItem.Click += bothHebrewTransliterationAndScriptToolStripMenuItem_Click;
			showGreekWordsToolStripMenuItem.Name = "showGreekWordsToolStripMenuItem";
			showGreekWordsToolStripMenuItem.Text = "Show &Greek words as";
			showGreekWordsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { greekScriptToolStripMenuItem,
				greekTransliterationToolStripMenuItem, bothGreekTransliterationAndScriptToolStripMenuItem });
			greekScriptToolStripMenuItem.Name = "greekScriptToolStripMenuItem";
			greekScriptToolStripMenuItem.Text = "Greek script";
			greekScriptToolStripMenuItem.Click += greekScriptToolStripMenuItem_Click;
			greekTransliterationToolStripMenuItem.Name = "greekTransliterationToolStripMenuItem";
			greekTransliterationToolStripMenuItem.Text = "Transliteration";
			greekTransliterationToolStripMenuItem.Click += greekTransliterationToolStripMenuItem_Click;
			bothGreekTransliterationAndScriptToolStripMenuItem.Name = "bothGreekTransliterationAndScriptToolStripMenuItem";
			bothGreekTransliterationAndScriptToolStripMenuItem.Text = "Both";
			bothGreekTransliterationAndScriptToolStripMenuItem.Click += bothGreekTransliterationAndScriptToolStripMenuItem_Click;
			copyrightInformationToolStripMenuItem.Name = "copyrightInformationToolStripMenuItem";
			copyrightInformationToolStripMenuItem.Text = "&Copyright information";
			copyrightInformationToolStripMenuItem.Click += copyrightInformationToolStripMenuItem_Click;
			editToolStripMenuItem.Name = "editToolStripMenuItem";
			editToolStripMenuItem.Text = "&Edit";
			editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { findToolStripMenuItem, toolStripSeparator3,
				exportTermMappingToolStripMenuItem, toolStripMenuItem1 });
			findToolStripMenuItem.Name = "findToolStripMenuItem";
			findToolStripMenuItem.Text = "&Find...";
			findToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.F;
			findToolStripMenuItem.Click += findToolStripMenuItem_Click;
			exportTermMappingToolStripMenuItem.Name = "exportTermMappingToolStripMenuItem";
			exportTermMappingToolStripMenuItem.Text = "Export lemma analysis...";
			exportTermMappingToolStripMenuItem.Click += exportTermMappingToolStripMenuItem_Click;
			//
			// warning ribbons (shown when there is something to tell)
			//
			foreach (var ribbon in new[] { rbnMissingBookWarning, rbnImageWarning, rbnUpdateRequiredData, rbnUpdateAvailable,
				rbnReviewStatus, rbnCopyrightWarning })
			{
				ribbon.Dock = DockStyle.Top;
				ribbon.Visible = false;
			}
			rbnCopyrightWarning.Name = "rbnCopyrightWarning";
			rbnCopyrightWarning.LinkClicked += rbnCopyrightWarning_LinkClicked;
			rbnCopyrightWarning.MessageDismissed += rbnCopyrightWarning_MessageDismissed;
			rbnReviewStatus.Name = "rbnReviewStatus";
			rbnReviewStatus.MessageDismissed += rbnReviewStatus_MessageDismissed;
			rbnUpdateAvailable.Name = "rbnUpdateAvailable";
			rbnUpdateAvailable.MessageDismissed += rbnUpdateAvailable_MessageDismissed;
			rbnUpdateRequiredData.Name = "rbnUpdateRequiredData";
			rbnUpdateRequiredData.LinkClicked += rbnUpdateRequiredData_LinkClicked;
			rbnImageWarning.Name = "rbnImageWarning";
			rbnMissingBookWarning.Name = "rbnMissingBookWarning";
			//
			// toolStripHighlight: the project followed and its term highlighting
			//
			toolStripHighlight.Name = "toolStripHighlight";
			toolStripHighlight.Dock = DockStyle.Top;
			toolStripHighlight.GripStyle = ToolStripGripStyle.Hidden;
			toolStripHighlight.Items.AddRange(new ToolStripItem[] { cbxTrackProject, lblBiblicalTerms, btnMissing, btnFound,
				btnResearchTerms, infoIconBtn });
			cbxTrackProject.Name = "cbxTrackProject";
			cbxTrackProject.Text = "No project";
			cbxTrackProject.DropDownOpening += cbxTrackProject_DropDownOpening;
			cbxTrackProject.DropDownItemClicked += cbxTrackProject_DropDownItemClicked;
			lblBiblicalTerms.Name = "lblBiblicalTerms";
			lblBiblicalTerms.Text = "Biblical Terms:";
			btnMissing.Name = "btnMissing";
			btnMissing.Text = "Missing";
			btnMissing.Click += btnHighlight_Click;
			btnMissing.MouseEnter += btnMissing_MouseEnter;
			btnMissing.MouseLeave += btnMissing_MouseLeave;
			btnFound.Name = "btnFound";
			btnFound.Text = "Found";
			btnFound.Click += btnHighlight_Click;
			btnFound.MouseEnter += btnFound_MouseEnter;
			btnFound.MouseLeave += btnFound_MouseLeave;
			btnResearchTerms.Name = "btnResearchTerms";
			btnResearchTerms.Text = "All Research Terms";
			btnResearchTerms.Click += btnHighlight_Click;
			btnResearchTerms.MouseEnter += btnResearchTerms_MouseEnter;
			btnResearchTerms.MouseLeave += btnResearchTerms_MouseLeave;
			infoIconBtn.Name = "infoIconBtn";
			infoIconBtn.DisplayStyle = ToolStripItemDisplayStyle.Image;
			infoIconBtn.Alignment = ToolStripItemAlignment.Right;
			infoIconBtn.Text = "Guide";
			infoIconBtn.Click += infoIconBtn_Click;
			btnShowBTTool.Name = "btnShowBTTool";
			btnShowBTTool.Text = "Biblical Terms";
			btnShowBTTool.Dock = DockStyle.Right;
			btnShowBTTool.AutoSize = true;
			btnShowBTTool.Click += btnShowBTTool_Click;
			//
			// splitContainer: the text (scripture over footnotes) above the research tabs
			//
			splitContainer.Name = "splitContainer";
			splitContainer.Dock = DockStyle.Fill;
			splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			splitContainer.Panel1.Controls.Add(scrSplitContainer);
			splitContainer.Panel2.Controls.Add(bottomPaneTabControl);
			splitContainer.Panel2.Controls.Add(marbleTopPanel);
			scrSplitContainer.Name = "scrSplitContainer";
			scrSplitContainer.Dock = DockStyle.Fill;
			scrSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			scrSplitContainer.Panel2Collapsed = true;
			//
			// marbleTopPanel: the filter shown and the scope of the research tabs
			//
			marbleTopPanel.Name = "marbleTopPanel";
			marbleTopPanel.Dock = DockStyle.Top;
			marbleTopPanel.AutoSize = true;
			marbleTopPanel.ColumnCount = 3;
			marbleTopPanel.RowCount = 1;
			marbleTopPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			marbleTopPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			marbleTopPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			marbleTopPanel.Controls.Add(filterBox, 0, 0);
			marbleTopPanel.Controls.Add(btnClearFilter, 1, 0);
			marbleTopPanel.Controls.Add(cbx_BottomPaneFilter, 2, 0);
			filterBox.Name = "filterBox";
			filterBox.Dock = DockStyle.Fill;
			filterBox.TextAlign = ContentAlignment.MiddleLeft;
			btnClearFilter.Name = "btnClearFilter";
			btnClearFilter.Size = new Size(16, 16);
			btnClearFilter.Click += btnClearFilter_Click;
			btnClearFilter.MouseEnter += btnClearFilter_MouseEnter;
			btnClearFilter.MouseLeave += btnClearFilter_MouseLeave;
			cbx_BottomPaneFilter.Name = "cbx_BottomPaneFilter";
			cbx_BottomPaneFilter.DropDownStyle = ComboBoxStyle.DropDownList;
			cbx_BottomPaneFilter.Items.AddRange(new object[] { "Current Verse", "Current Section", "Current Chapter" });
			cbx_BottomPaneFilter.SelectedIndexChanged += cbx_BottomPaneFilter_SelectedIndexChanged;
			//
			// bottomPaneTabControl: dictionary, encyclopedia, media and maps
			//
			bottomPaneTabControl.Name = "bottomPaneTabControl";
			bottomPaneTabControl.Dock = DockStyle.Fill;
			bottomPaneTabControl.TabPages.AddRange(new[] { dictionaryTabPage, encyclopediaTabPage, mediaTabPage, mapsTabPage });
			bottomPaneTabControl.SelectedIndexChanged += bottomPaneTabControl_SelectedIndexChanged;
			dictionaryTabPage.Name = "dictionaryTabPage";
			dictionaryTabPage.Text = "Dictionary";
			encyclopediaTabPage.Name = "encyclopediaTabPage";
			encyclopediaTabPage.Text = "Encyclopedia";
			mediaTabPage.Name = "mediaTabPage";
			mediaTabPage.Text = "Media";
			mapsTabPage.Name = "mapsTabPage";
			mapsTabPage.Text = "Maps";
			//
			// MarbleForm
			//
			Name = "MarbleForm";
			Text = "Enhanced Resource";
			ClientSize = new Size(600, 700);
			Controls.Add(splitContainer);
			Controls.Add(btnShowBTTool);
			Controls.Add(toolStripHighlight);
			Controls.Add(rbnCopyrightWarning);
			Controls.Add(rbnReviewStatus);
			Controls.Add(rbnUpdateAvailable);
			Controls.Add(rbnUpdateRequiredData);
			Controls.Add(rbnImageWarning);
			Controls.Add(rbnMissingBookWarning);
			Controls.Add(menuStrip1);
			MainMenuStrip = menuStrip1;
			Activated += MarbleForm_Activated;
			FormClosing += MarbleForm_FormClosing;
			SizeChanged += MarbleForm_SizeChanged;
			((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
			splitContainer.Panel1.ResumeLayout(false);
			splitContainer.Panel2.ResumeLayout(false);
			splitContainer.Panel2.PerformLayout();
			splitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)scrSplitContainer).EndInit();
			scrSplitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)btnClearFilter).EndInit();
			menuStrip1.ResumeLayout(false);
			toolStripHighlight.ResumeLayout(false);
			toolStripHighlight.PerformLayout();
			marbleTopPanel.ResumeLayout(false);
			bottomPaneTabControl.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
