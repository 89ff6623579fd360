using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Paratext.SourceLanguageTools
{
    public partial class SLTDictionaryForm : Paratext.Base.ParatextWindows.ParatextWindowWithMenus, PtxUtils.UI.IZoomable
    {
        
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SLTDictionaryForm));
            this.MenuStripDIC = new System.Windows.Forms.MenuStrip();
            this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadThisResourceToolStripMenuItem = new Paratext.Base.MegaMenu.MenuItemWithPill();
            this.menuFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyrightInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.EditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuEditFind = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuEditFindAdvanced = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuViewLanguage01 = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuViewLanguage02 = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuViewLanguage03 = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuViewLanguage04 = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuViewLanguage05 = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuViewLanguage06 = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuViewLanguage07 = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuViewLanguage08 = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuViewSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.MenuViewZoom = new Paratext.Base.MegaMenu.ZoomMenuItem();
            this.gotoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuGotoBack = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuGotoForward = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuGotoEntryFirst = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuGotoEntryPrevious = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuGotoEntryNext = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuGotoEntryLast = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuGotoListFirst = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuGotoListPrevious = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuGotoListNext = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuGotoListLast = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuReferences = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuReferencesEntry = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuReferencesSubentry = new System.Windows.Forms.ToolStripMenuItem();
            this.StatusStripDIC = new System.Windows.Forms.StatusStrip();
            this.labelStatusStrip = new System.Windows.Forms.ToolStripStatusLabel();
            this.ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.SplitContainerDIC = new System.Windows.Forms.SplitContainer();
            this.Panel1 = new System.Windows.Forms.Panel();
            this.TabControl1 = new Paratext.Base.ParatextTabControl();
            this.tabAlphabetical = new System.Windows.Forms.TabPage();
            this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.toolstripAlphabetical = new System.Windows.Forms.ToolStrip();
            this.buttonAlphaFirst = new System.Windows.Forms.ToolStripButton();
            this.buttonAlphaPrevious = new System.Windows.Forms.ToolStripButton();
            this.buttonAlphaNext = new System.Windows.Forms.ToolStripButton();
            this.buttonAlphaLast = new System.Windows.Forms.ToolStripButton();
            this.txtDictionary = new Paratext.Base.ScriptureEditor.HtmlScrTextBox();
            this.lstDictionary = new System.Windows.Forms.ListBox();
            this.tabFilter = new System.Windows.Forms.TabPage();
            this.toolstripFilter = new System.Windows.Forms.ToolStrip();
            this.buttonFilterFirst = new System.Windows.Forms.ToolStripButton();
            this.buttonFilterPrevious = new System.Windows.Forms.ToolStripButton();
            this.buttonFilterNext = new System.Windows.Forms.ToolStripButton();
            this.buttonFilterLast = new System.Windows.Forms.ToolStripButton();
            this.TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lstFilter = new System.Windows.Forms.ListBox();
            this.lstSelect = new System.Windows.Forms.ListBox();
            this.SplitContainerSKELETON = new System.Windows.Forms.SplitContainer();
            this.Panel4 = new System.Windows.Forms.Panel();
            this.webSKELETON = new quavitra.HtmlEditorAdaptor();
            this.lstSubentries = new System.Windows.Forms.ListBox();
            this.SplitContainerNOTES = new System.Windows.Forms.SplitContainer();
            this.Panel2 = new System.Windows.Forms.Panel();
            this.webDIC = new quavitra.HtmlEditorAdaptor();
            this.Panel3 = new System.Windows.Forms.Panel();
            this.webNOTES = new quavitra.HtmlEditorAdaptor();
            this.ToolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.ToolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.MenuStripDIC.SuspendLayout();
            this.StatusStripDIC.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainerDIC)).BeginInit();
            this.SplitContainerDIC.Panel1.SuspendLayout();
            this.SplitContainerDIC.Panel2.SuspendLayout();
            this.SplitContainerDIC.SuspendLayout();
            this.Panel1.SuspendLayout();
            this.TabControl1.SuspendLayout();
            this.tabAlphabetical.SuspendLayout();
            this.TableLayoutPanel1.SuspendLayout();
            this.toolstripAlphabetical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDictionary)).BeginInit();
            this.tabFilter.SuspendLayout();
            this.toolstripFilter.SuspendLayout();
            this.TableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainerSKELETON)).BeginInit();
            this.SplitContainerSKELETON.Panel1.SuspendLayout();
            this.SplitContainerSKELETON.Panel2.SuspendLayout();
            this.SplitContainerSKELETON.SuspendLayout();
            this.Panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainerNOTES)).BeginInit();
            this.SplitContainerNOTES.Panel1.SuspendLayout();
            this.SplitContainerNOTES.Panel2.SuspendLayout();
            this.SplitContainerNOTES.SuspendLayout();
            this.Panel2.SuspendLayout();
            this.Panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // MenuStripDIC
            // 
            this.MenuStripDIC.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.EditToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.gotoToolStripMenuItem,
            this.MenuReferences});
            this.MenuStripDIC.Location = new System.Drawing.Point(0, 0);
            this.MenuStripDIC.Name = "MenuStripDIC";
            this.MenuStripDIC.Size = new System.Drawing.Size(693, 24);
            this.MenuStripDIC.TabIndex = 10;
            this.MenuStripDIC.Text = "MenuStrip1";
            this.theme.SetThemeForeColor(this.MenuStripDIC, "text_normal");
            // 
            // menuFile
            // 
            this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.downloadThisResourceToolStripMenuItem,
            this.menuFileNew,
            this.menuFileOpen,
            this.CopyrightInformationToolStripMenuItem,
            this.ToolStripSeparator1,
            this.menuFileExit});
            this.menuFile.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.menuFile.MergeIndex = 0;
            this.menuFile.Name = "menuFile";
            this.menuFile.Size = new System.Drawing.Size(73, 20);
            this.menuFile.Text = "&Dictionary";
            this.theme.SetThemeForeColor(this.menuFile, "text_normal");
            // 
            // downloadThisResourceToolStripMenuItem
            // 
            this.downloadThisResourceToolStripMenuItem.Name = "downloadThisResourceToolStripMenuItem";
            this.downloadThisResourceToolStripMenuItem.Size = new System.Drawing.Size(302, 22);
            this.downloadThisResourceToolStripMenuItem.Text = "Download resource update";
            this.theme.SetThemeForeColor(this.downloadThisResourceToolStripMenuItem, "text_normal");
            this.downloadThisResourceToolStripMenuItem.Click += new System.EventHandler(this.downloadThisResourceToolStripMenuItem_Click);
            // 
            // menuFileNew
            // 
            this.menuFileNew.Name = "menuFileNew";
            this.menuFileNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.menuFileNew.Size = new System.Drawing.Size(214, 22);
            this.menuFileNew.Text = "&Open Dictionary...";
            this.theme.SetThemeForeColor(this.menuFileNew, "text_normal");
            this.menuFileNew.Click += new System.EventHandler(this.menuFileNew_Click);
            // 
            // menuFileOpen
            // 
            this.menuFileOpen.MergeAction = System.Windows.Forms.MergeAction.Replace;
            this.menuFileOpen.MergeIndex = 0;
            this.menuFileOpen.Name = "menuFileOpen";
            this.menuFileOpen.Size = new System.Drawing.Size(214, 22);
            this.menuFileOpen.Text = "&Select Dictionary...";
            this.theme.SetThemeForeColor(this.menuFileOpen, "text_normal");
            this.menuFileOpen.Click += new System.EventHandler(this.menuFileOpen_Click);
            // 
            // CopyrightInformationToolStripMenuItem
            // 
            this.CopyrightInformationToolStripMenuItem.Name = "CopyrightInformationToolStripMenuItem";
            this.CopyrightInformationToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            this.CopyrightInformationToolStripMenuItem.Text = "&Copyright information";
            this.theme.SetThemeForeColor(this.CopyrightInformationToolStripMenuItem, "text_normal");
            this.CopyrightInformationToolStripMenuItem.Click += new System.EventHandler(this.CopyrightInformationToolStripMenuItem_Click);
            // 
            // ToolStripSeparator1
            // 
            this.ToolStripSeparator1.Name = "ToolStripSeparator1";
            this.ToolStripSeparator1.Size = new System.Drawing.Size(211, 6);
            // 
            // menuFileExit
            // 
            this.menuFileExit.Name = "menuFileExit";
            this.menuFileExit.Size = new System.Drawing.Size(214, 22);
            this.menuFileExit.Text = "Close";
            this.theme.SetThemeForeColor(this.menuFileExit, "text_normal");
            this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
            // 
            // EditToolStripMenuItem
            // 
            this.EditToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuEditFind,
            this.MenuEditFindAdvanced});
            this.EditToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
            this.EditToolStripMenuItem.Name = "EditToolStripMenuItem";
            this.EditToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.EditToolStripMenuItem.Text = "&Edit";
            this.theme.SetThemeForeColor(this.EditToolStripMenuItem, "text_normal");
            // 
            // MenuEditFind
            // 
            this.MenuEditFind.Name = "MenuEditFind";
            this.MenuEditFind.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.MenuEditFind.Size = new System.Drawing.Size(195, 22);
            this.MenuEditFind.Text = "&Find";
            this.theme.SetThemeForeColor(this.MenuEditFind, "text_normal");
            this.MenuEditFind.Click += new System.EventHandler(this.MenuEditFind_Click);
            // 
            // MenuEditFindAdvanced
            // 
            this.MenuEditFindAdvanced.Name = "MenuEditFindAdvanced";
            this.MenuEditFindAdvanced.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G)));
            this.MenuEditFindAdvanced.Size = new System.Drawing.Size(195, 22);
            this.MenuEditFindAdvanced.Text = "Find &Advanced";
            this.theme.SetThemeForeColor(this.MenuEditFindAdvanced, "text_normal");
            this.MenuEditFindAdvanced.Click += new System.EventHandler(this.MenuEditFindAdvanced_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuViewLanguage01,
            this.MenuViewLanguage02,
            this.MenuViewLanguage03,
            this.MenuViewLanguage04,
            this.MenuViewLanguage05,
            this.MenuViewLanguage06,
            this.MenuViewLanguage07,
            this.MenuViewLanguage08,
            this.MenuViewSeparator,
            this.MenuViewZoom});
            this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.viewToolStripMenuItem.MergeIndex = 2;
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "&View";
            this.theme.SetThemeForeColor(this.viewToolStripMenuItem, "text_normal");
            // 
            // MenuViewLanguage01
            // 
            this.MenuViewLanguage01.CheckOnClick = true;
            this.MenuViewLanguage01.Name = "MenuViewLanguage01";
            this.MenuViewLanguage01.Size = new System.Drawing.Size(235, 22);
            this.MenuViewLanguage01.Text = "Language01";
            this.theme.SetThemeForeColor(this.MenuViewLanguage01, "text_normal");
            this.MenuViewLanguage01.Click += new System.EventHandler(this.MenuViewLanguage_Click);
            // 
            // MenuViewLanguage02
            // 
            this.MenuViewLanguage02.CheckOnClick = true;
            this.MenuViewLanguage02.Name = "MenuViewLanguage02";
            this.MenuViewLanguage02.Size = new System.Drawing.Size(235, 22);
            this.MenuViewLanguage02.Text = "Language02";
            this.theme.SetThemeForeColor(this.MenuViewLanguage02, "text_normal");
            this.MenuViewLanguage02.Click += new System.EventHandler(this.MenuViewLanguage_Click);
            // 
            // MenuViewLanguage03
            // 
            this.MenuViewLanguage03.CheckOnClick = true;
            this.MenuViewLanguage03.Name = "MenuViewLanguage03";
            this.MenuViewLanguage03.Size = new System.Drawing.Size(235, 22);
            this.MenuViewLanguage03.Text = "Language03";
            this.theme.SetThemeForeColor(this.MenuViewLanguage03, "text_normal");
            this.MenuViewLanguage03.Click += new System.EventHandler(this.MenuViewLanguage_Click);
            // 
            // MenuViewLanguage04
            // 
            this.MenuViewLanguage04.CheckOnClick = true;
            this.MenuViewLanguage04.Name = "MenuViewLanguage04";
            this.MenuViewLanguage04.Size = new System.Drawing.Size(235, 22);
            this.MenuViewLanguage04.Text = "Language04";
            this.theme.SetThemeForeColor(this.MenuViewLanguage04, "text_normal");
            this.MenuViewLanguage04.Click += new System.EventHandler(this.MenuViewLanguage_Click);
            // 
            // MenuViewLanguage05
            // 
            this.MenuViewLanguage05.CheckOnClick = true;
            this.MenuViewLanguage05.Name = "MenuViewLanguage05";
            this.MenuViewLanguage05.Size = new System.Drawing.Size(235, 22);
            this.MenuViewLanguage05.Text = "Language05";
            this.theme.SetThemeForeColor(this.MenuViewLanguage05, "text_normal");
            this.MenuViewLanguage05.Click += new System.EventHandler(this.MenuViewLanguage_Click);
            // 
            // MenuViewLanguage06
            // 
            this.MenuViewLanguage06.CheckOnClick = true;
            this.MenuViewLanguage06.Name = "MenuViewLanguage06";
            this.MenuViewLanguage06.Size = new System.Drawing.Size(235, 22);
            this.MenuViewLanguage06.Text = "Language06";
            this.theme.SetThemeForeColor(this.MenuViewLanguage06, "text_normal");
            this.MenuViewLanguage06.Click += new System.EventHandler(this.MenuViewLanguage_Click);
            // 
            // MenuViewLanguage07
            // 
            this.MenuViewLanguage07.CheckOnClick = true;
            this.MenuViewLanguage07.Name = "MenuViewLanguage07";
            this.MenuViewLanguage07.Size = new System.Drawing.Size(235, 22);
            this.MenuViewLanguage07.Text = "Language07";
            this.theme.SetThemeForeColor(this.MenuViewLanguage07, "text_normal");
            this.MenuViewLanguage07.Click += new System.EventHandler(this.MenuViewLanguage_Click);
            // 
            // MenuViewLanguage08
            // 
            this.MenuViewLanguage08.CheckOnClick = true;
            this.MenuViewLanguage08.Name = "MenuViewLanguage08";
            this.MenuViewLanguage08.Size = new System.Drawing.Size(235, 22);
            this.MenuViewLanguage08.Text = "Language08";
            this.theme.SetThemeForeColor(this.MenuViewLanguage08, "text_normal");
            this.MenuViewLanguage08.Click += new System.EventHandler(this.MenuViewLanguage_Click);
            // 
            // MenuViewSeparator
            // 
            this.MenuViewSeparator.Name = "MenuViewSeparator";
            this.MenuViewSeparator.Size = new System.Drawing.Size(232, 6);
            // 
            // MenuViewZoom
            // 
            this.MenuViewZoom.Name = "MenuViewZoom";
            this.MenuViewZoom.ShortcutKeyDisplayString = "Ctrl + Plus/Minus/Zero";
            this.MenuViewZoom.Size = new System.Drawing.Size(235, 22);
            this.MenuViewZoom.Text = "Zoom";
            this.theme.SetThemeForeColor(this.MenuViewZoom, "text_normal");
            // 
            // gotoToolStripMenuItem
            // 
            this.gotoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuGotoBack,
            this.MenuGotoForward,
            this.ToolStripSeparator4,
            this.MenuGotoEntryFirst,
            this.MenuGotoEntryPrevious,
            this.MenuGotoEntryNext,
            this.MenuGotoEntryLast,
            this.ToolStripSeparator3,
            this.MenuGotoListFirst,
            this.MenuGotoListPrevious,
            this.MenuGotoListNext,
            this.MenuGotoListLast});
            this.gotoToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
            this.gotoToolStripMenuItem.MergeIndex = 4;
            this.gotoToolStripMenuItem.Name = "gotoToolStripMenuItem";
            this.gotoToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
            this.gotoToolStripMenuItem.Text = "&Go To";
            this.theme.SetThemeForeColor(this.gotoToolStripMenuItem, "text_normal");
            // 
            // MenuGotoBack
            // 
            this.MenuGotoBack.Name = "MenuGotoBack";
            this.MenuGotoBack.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Left)));
            this.MenuGotoBack.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoBack.Text = "Back";
            this.theme.SetThemeForeColor(this.MenuGotoBack, "text_normal");
            this.MenuGotoBack.Click += new System.EventHandler(this.MenuGotoBack_Click);
            // 
            // MenuGotoForward
            // 
            this.MenuGotoForward.Name = "MenuGotoForward";
            this.MenuGotoForward.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Right)));
            this.MenuGotoForward.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoForward.Text = "Forward";
            this.theme.SetThemeForeColor(this.MenuGotoForward, "text_normal");
            this.MenuGotoForward.Click += new System.EventHandler(this.MenuGotoForward_Click);
            // 
            // ToolStripSeparator4
            // 
            this.ToolStripSeparator4.Name = "ToolStripSeparator4";
            this.ToolStripSeparator4.Size = new System.Drawing.Size(222, 6);
            // 
            // MenuGotoEntryFirst
            // 
            this.MenuGotoEntryFirst.Image = ((System.Drawing.Image)(resources.GetObject("MenuGotoEntryFirst.Image")));
            this.MenuGotoEntryFirst.Name = "MenuGotoEntryFirst";
            this.MenuGotoEntryFirst.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoEntryFirst.Text = "Fir&st Entry";
            this.theme.SetThemeForeColor(this.MenuGotoEntryFirst, "text_normal");
            this.MenuGotoEntryFirst.Click += new System.EventHandler(this.MenuGotoEntryFirst_Click);
            // 
            // MenuGotoEntryPrevious
            // 
            this.MenuGotoEntryPrevious.Image = ((System.Drawing.Image)(resources.GetObject("MenuGotoEntryPrevious.Image")));
            this.MenuGotoEntryPrevious.Name = "MenuGotoEntryPrevious";
            this.MenuGotoEntryPrevious.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Up)));
            this.MenuGotoEntryPrevious.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoEntryPrevious.Text = "&Previous Entry";
            this.theme.SetThemeForeColor(this.MenuGotoEntryPrevious, "text_normal");
            this.MenuGotoEntryPrevious.Click += new System.EventHandler(this.MenuGotoEntryPrevious_Click);
            // 
            // MenuGotoEntryNext
            // 
            this.MenuGotoEntryNext.Image = ((System.Drawing.Image)(resources.GetObject("MenuGotoEntryNext.Image")));
            this.MenuGotoEntryNext.Name = "MenuGotoEntryNext";
            this.MenuGotoEntryNext.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Down)));
            this.MenuGotoEntryNext.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoEntryNext.Text = "&Next Entry";
            this.theme.SetThemeForeColor(this.MenuGotoEntryNext, "text_normal");
            this.MenuGotoEntryNext.Click += new System.EventHandler(this.MenuGotoEntryNext_Click);
            // 
            // MenuGotoEntryLast
            // 
            this.MenuGotoEntryLast.Image = ((System.Drawing.Image)(resources.GetObject("MenuGotoEntryLast.Image")));
            this.MenuGotoEntryLast.Name = "MenuGotoEntryLast";
            this.MenuGotoEntryLast.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoEntryLast.Text = "&Last Entry";
            this.theme.SetThemeForeColor(this.MenuGotoEntryLast, "text_normal");
            this.MenuGotoEntryLast.Click += new System.EventHandler(this.MenuGotoEntryLast_Click);
            // 
            // ToolStripSeparator3
            // 
            this.ToolStripSeparator3.Name = "ToolStripSeparator3";
            this.ToolStripSeparator3.Size = new System.Drawing.Size(222, 6);
            // 
            // MenuGotoListFirst
            // 
            this.MenuGotoListFirst.Name = "MenuGotoListFirst";
            this.MenuGotoListFirst.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoListFirst.Text = "First &Item in List";
            this.theme.SetThemeForeColor(this.MenuGotoListFirst, "text_normal");
            this.MenuGotoListFirst.Click += new System.EventHandler(this.MenuGotoListFirst_Click);
            // 
            // MenuGotoListPrevious
            // 
            this.MenuGotoListPrevious.Name = "MenuGotoListPrevious";
            this.MenuGotoListPrevious.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Up)));
            this.MenuGotoListPrevious.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoListPrevious.Text = "P&revious Item in List";
            this.theme.SetThemeForeColor(this.MenuGotoListPrevious, "text_normal");
            this.MenuGotoListPrevious.Click += new System.EventHandler(this.MenuGotoListPrevious_Click);
            // 
            // MenuGotoListNext
            // 
            this.MenuGotoListNext.Name = "MenuGotoListNext";
            this.MenuGotoListNext.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Down)));
            this.MenuGotoListNext.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoListNext.Text = "Ne&xt Item in List";
            this.theme.SetThemeForeColor(this.MenuGotoListNext, "text_normal");
            this.MenuGotoListNext.Click += new System.EventHandler(this.MenuGotoListNext_Click);
            // 
            // MenuGotoListLast
            // 
            this.MenuGotoListLast.Name = "MenuGotoListLast";
            this.MenuGotoListLast.Size = new System.Drawing.Size(225, 22);
            this.MenuGotoListLast.Text = "Last  Ite&m in List";
            this.theme.SetThemeForeColor(this.MenuGotoListLast, "text_normal");
            this.MenuGotoListLast.Click += new System.EventHandler(this.MenuGotoListLast_Click);
            // 
            // MenuReferences
            // 
            this.MenuReferences.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuReferencesEntry,
            this.MenuReferencesSubentry});
            this.MenuReferences.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.MenuReferences.MergeIndex = 4;
            this.MenuReferences.Name = "MenuReferences";
            this.MenuReferences.Size = new System.Drawing.Size(76, 20);
            this.MenuReferences.Text = "&References";
            this.theme.SetThemeForeColor(this.MenuReferences, "text_normal");
            // 
            // MenuReferencesEntry
            // 
            this.MenuReferencesEntry.Name = "MenuReferencesEntry";
            this.MenuReferencesEntry.ShortcutKeys = System.Windows.Forms.Keys.F4;
            this.MenuReferencesEntry.Size = new System.Drawing.Size(260, 22);
            this.MenuReferencesEntry.Text = "All References Current &Entry";
            this.theme.SetThemeForeColor(this.MenuReferencesEntry, "text_normal");
            this.MenuReferencesEntry.Click += new System.EventHandler(this.MenuReferencesEntry_Click);
            // 
            // MenuReferencesSubentry
            // 
            this.MenuReferencesSubentry.Name = "MenuReferencesSubentry";
            this.MenuReferencesSubentry.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.MenuReferencesSubentry.Size = new System.Drawing.Size(260, 22);
            this.MenuReferencesSubentry.Text = "All References Current &Subentry";
            this.theme.SetThemeForeColor(this.MenuReferencesSubentry, "text_normal");
            this.MenuReferencesSubentry.Visible = false;
            // 
            // StatusStripDIC
            // 
            this.StatusStripDIC.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelStatusStrip,
            this.ProgressBar});
            this.StatusStripDIC.Location = new System.Drawing.Point(0, 227);
            this.StatusStripDIC.Name = "StatusStripDIC";
            this.StatusStripDIC.Size = new System.Drawing.Size(693, 22);
            this.StatusStripDIC.TabIndex = 11;
            this.theme.SetThemeForeColor(this.StatusStripDIC, "text_normal");
            // 
            // labelStatusStrip
            // 
            this.labelStatusStrip.Name = "labelStatusStrip";
            this.labelStatusStrip.Size = new System.Drawing.Size(0, 17);
            this.labelStatusStrip.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ProgressBar
            // 
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(675, 16);
            this.ProgressBar.Visible = false;
            // 
            // SplitContainerDIC
            // 
            this.SplitContainerDIC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitContainerDIC.Location = new System.Drawing.Point(0, 24);
            this.SplitContainerDIC.Name = "SplitContainerDIC";
            // 
            // SplitContainerDIC.Panel1
            // 
            this.SplitContainerDIC.Panel1.Controls.Add(this.Panel1);
            this.SplitContainerDIC.Panel1.Controls.Add(this.lstSelect);
            this.theme.SetThemeForeColor(this.SplitContainerDIC.Panel1, "text_normal");
            this.SplitContainerDIC.Panel1MinSize = 145;
            // 
            // SplitContainerDIC.Panel2
            // 
            this.SplitContainerDIC.Panel2.Controls.Add(this.SplitContainerSKELETON);
            this.theme.SetThemeForeColor(this.SplitContainerDIC.Panel2, "text_normal");
            this.SplitContainerDIC.Size = new System.Drawing.Size(693, 203);
            this.SplitContainerDIC.SplitterDistance = 145;
            this.SplitContainerDIC.TabIndex = 12;
            this.theme.SetThemeForeColor(this.SplitContainerDIC, "text_normal");
            // 
            // Panel1
            // 
            this.Panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Panel1.Controls.Add(this.TabControl1);
            this.Panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Panel1.Location = new System.Drawing.Point(0, 0);
            this.Panel1.Margin = new System.Windows.Forms.Padding(2);
            this.Panel1.Name = "Panel1";
            this.Panel1.Size = new System.Drawing.Size(145, 203);
            this.Panel1.TabIndex = 15;
            this.theme.SetThemeForeColor(this.Panel1, "text_normal");
            // 
            // TabControl1
            // 
            this.TabControl1.Controls.Add(this.tabAlphabetical);
            this.TabControl1.Controls.Add(this.tabFilter);
            this.TabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabControl1.Location = new System.Drawing.Point(0, 0);
            this.TabControl1.Name = "TabControl1";
            this.TabControl1.SelectedIndex = 0;
            this.TabControl1.Size = new System.Drawing.Size(141, 199);
            this.TabControl1.TabIndex = 5;
            // 
            // tabAlphabetical
            // 
            this.tabAlphabetical.Controls.Add(this.TableLayoutPanel1);
            this.tabAlphabetical.Location = new System.Drawing.Point(4, 22);
            this.tabAlphabetical.Name = "tabAlphabetical";
            this.tabAlphabetical.Padding = new System.Windows.Forms.Padding(3);
            this.tabAlphabetical.Size = new System.Drawing.Size(133, 173);
            this.tabAlphabetical.TabIndex = 0;
            this.tabAlphabetical.Text = "Alphabetical";
            this.theme.SetThemeForeColor(this.tabAlphabetical, "text_normal");
            this.tabAlphabetical.UseVisualStyleBackColor = true;
            // 
            // TableLayoutPanel1
            // 
            this.TableLayoutPanel1.AutoSize = true;
            this.TableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TableLayoutPanel1.ColumnCount = 1;
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel1.Controls.Add(this.toolstripAlphabetical, 0, 0);
            this.TableLayoutPanel1.Controls.Add(this.txtDictionary, 0, 1);
            this.TableLayoutPanel1.Controls.Add(this.lstDictionary, 0, 2);
            this.TableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 3;
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel1.Size = new System.Drawing.Size(127, 167);
            this.TableLayoutPanel1.TabIndex = 4;
            this.theme.SetThemeForeColor(this.TableLayoutPanel1, "text_normal");
            // 
            // toolstripAlphabetical
            // 
            this.toolstripAlphabetical.AllowMerge = false;
            this.toolstripAlphabetical.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.toolstripAlphabetical.CanOverflow = false;
            this.toolstripAlphabetical.Dock = System.Windows.Forms.DockStyle.None;
            this.toolstripAlphabetical.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolstripAlphabetical.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonAlphaFirst,
            this.buttonAlphaPrevious,
            this.buttonAlphaNext,
            this.buttonAlphaLast});
            this.toolstripAlphabetical.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolstripAlphabetical.Location = new System.Drawing.Point(16, 0);
            this.toolstripAlphabetical.Name = "toolstripAlphabetical";
            this.toolstripAlphabetical.Size = new System.Drawing.Size(95, 16);
            this.toolstripAlphabetical.TabIndex = 4;
            this.theme.SetThemeForeColor(this.toolstripAlphabetical, "text_normal");
            // 
            // buttonAlphaFirst
            // 
            this.buttonAlphaFirst.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAlphaFirst.Image = global::Paratext.Properties.Resources.DataContainer_MoveFirstHS;
            this.buttonAlphaFirst.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAlphaFirst.Name = "buttonAlphaFirst";
            this.buttonAlphaFirst.Size = new System.Drawing.Size(23, 13);
            this.buttonAlphaFirst.Text = "ToolStripButton1";
            this.theme.SetThemeForeColor(this.buttonAlphaFirst, "text_normal");
            this.buttonAlphaFirst.ToolTipText = "Go to first entry in dictionary";
            this.buttonAlphaFirst.Click += new System.EventHandler(this.buttonAlphaFirst_Click);
            // 
            // buttonAlphaPrevious
            // 
            this.buttonAlphaPrevious.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAlphaPrevious.Image = global::Paratext.Properties.Resources.DataContainer_MovePreviousHS;
            this.buttonAlphaPrevious.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAlphaPrevious.Name = "buttonAlphaPrevious";
            this.buttonAlphaPrevious.Size = new System.Drawing.Size(23, 13);
            this.buttonAlphaPrevious.Text = "ToolStripButton2";
            this.theme.SetThemeForeColor(this.buttonAlphaPrevious, "text_normal");
            this.buttonAlphaPrevious.ToolTipText = "Go to previous entry in dictionary";
            this.buttonAlphaPrevious.Click += new System.EventHandler(this.buttonAlphaPrevious_Click);
            // 
            // buttonAlphaNext
            // 
            this.buttonAlphaNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAlphaNext.Image = global::Paratext.Properties.Resources.DataContainer_MoveNextHS;
            this.buttonAlphaNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAlphaNext.Name = "buttonAlphaNext";
            this.buttonAlphaNext.Size = new System.Drawing.Size(23, 13);
            this.buttonAlphaNext.Text = "ToolStripButton3";
            this.theme.SetThemeForeColor(this.buttonAlphaNext, "text_normal");
            this.buttonAlphaNext.ToolTipText = "Go to next entry in dictionary";
            this.buttonAlphaNext.Click += new System.EventHandler(this.buttonAlphaNext_Click);
            // 
            // buttonAlphaLast
            // 
            this.buttonAlphaLast.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonAlphaLast.Image = global::Paratext.Properties.Resources.DataContainer_MoveLastHS;
            this.buttonAlphaLast.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonAlphaLast.Name = "buttonAlphaLast";
            this.buttonAlphaLast.Size = new System.Drawing.Size(23, 13);
            this.buttonAlphaLast.Text = "ToolStripButton4";
            this.theme.SetThemeForeColor(this.buttonAlphaLast, "text_normal");
            this.buttonAlphaLast.ToolTipText = "Go to last entry in dictionary";
            this.buttonAlphaLast.Click += new System.EventHandler(this.buttonAlphaLast_Click);
            // 
            // txtDictionary
            // 
            this.txtDictionary.AcceptsReturn = false;
            this.txtDictionary.Anchor = ((AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDictionary.FontFeatures = null;
            this.txtDictionary.IsTextWrapped = true;
            this.txtDictionary.Location = new System.Drawing.Point(3, 19);
            this.txtDictionary.MaxLength = 2147483647;
            this.txtDictionary.Multiline = false;
            this.txtDictionary.Name = "txtDictionary";
            this.txtDictionary.ReadOnly = false;
            this.txtDictionary.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtDictionary.SelectionLength = 0;
            this.txtDictionary.SelectionStart = 0;
            this.txtDictionary.Size = new System.Drawing.Size(121, 18);
            this.txtDictionary.TabIndex = 5;
            this.theme.SetThemeForeColor(this.txtDictionary, "text_normal");
            this.txtDictionary.Title = null;
            this.txtDictionary.TextChanged += new System.EventHandler(this.txtDictionary_TextChanged);
            // 
            // lstDictionary
            // 
            this.lstDictionary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstDictionary.FormattingEnabled = true;
            this.lstDictionary.IntegralHeight = false;
            this.lstDictionary.Location = new System.Drawing.Point(2, 42);
            this.lstDictionary.Margin = new System.Windows.Forms.Padding(2);
            this.lstDictionary.Name = "lstDictionary";
            this.lstDictionary.Size = new System.Drawing.Size(123, 136);
            this.lstDictionary.TabIndex = 6;
            this.lstDictionary.SelectedIndexChanged += new System.EventHandler(this.lstDictionary_SelectedIndexChanged);
            this.lstDictionary.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstDictionary_MouseDown);
            // 
            // tabFilter
            // 
            this.tabFilter.Controls.Add(this.toolstripFilter);
            this.tabFilter.Controls.Add(this.TableLayoutPanel2);
            this.tabFilter.Location = new System.Drawing.Point(4, 22);
            this.tabFilter.Name = "tabFilter";
            this.tabFilter.Size = new System.Drawing.Size(133, 173);
            this.tabFilter.TabIndex = 2;
            this.tabFilter.Text = "Filter";
            this.theme.SetThemeForeColor(this.tabFilter, "text_normal");
            this.tabFilter.UseVisualStyleBackColor = true;
            // 
            // toolstripFilter
            // 
            this.toolstripFilter.AllowMerge = false;
            this.toolstripFilter.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.toolstripFilter.AutoSize = false;
            this.toolstripFilter.CanOverflow = false;
            this.toolstripFilter.Dock = System.Windows.Forms.DockStyle.None;
            this.toolstripFilter.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolstripFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonFilterFirst,
            this.buttonFilterPrevious,
            this.buttonFilterNext,
            this.buttonFilterLast});
            this.toolstripFilter.Location = new System.Drawing.Point(31, 0);
            this.toolstripFilter.Name = "toolstripFilter";
            this.toolstripFilter.Size = new System.Drawing.Size(73, 16);
            this.toolstripFilter.TabIndex = 6;
            this.theme.SetThemeForeColor(this.toolstripFilter, "text_normal");
            // 
            // buttonFilterFirst
            // 
            this.buttonFilterFirst.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonFilterFirst.Image = global::Paratext.Properties.Resources.DataContainer_MoveFirstHSred;
            this.buttonFilterFirst.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonFilterFirst.Name = "buttonFilterFirst";
            this.buttonFilterFirst.Size = new System.Drawing.Size(23, 13);
            this.theme.SetThemeForeColor(this.buttonFilterFirst, "text_normal");
            this.buttonFilterFirst.ToolTipText = "Go to first entry in filter";
            this.buttonFilterFirst.Click += new System.EventHandler(this.buttonFilterFirst_Click);
            // 
            // buttonFilterPrevious
            // 
            this.buttonFilterPrevious.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonFilterPrevious.Image = global::Paratext.Properties.Resources.DataContainer_MovePreviousHSred;
            this.buttonFilterPrevious.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonFilterPrevious.Name = "buttonFilterPrevious";
            this.buttonFilterPrevious.Size = new System.Drawing.Size(23, 13);
            this.theme.SetThemeForeColor(this.buttonFilterPrevious, "text_normal");
            this.buttonFilterPrevious.ToolTipText = "Go to previous entry in filter";
            this.buttonFilterPrevious.Click += new System.EventHandler(this.buttonFilterPrevious_Click);
            // 
            // buttonFilterNext
            // 
            this.buttonFilterNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonFilterNext.Image = global::Paratext.Properties.Resources.DataContainer_MoveNextHSred;
            this.buttonFilterNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonFilterNext.Name = "buttonFilterNext";
            this.buttonFilterNext.Size = new System.Drawing.Size(23, 13);
            this.theme.SetThemeForeColor(this.buttonFilterNext, "text_normal");
            this.buttonFilterNext.ToolTipText = "Go to next entry in filter";
            this.buttonFilterNext.Click += new System.EventHandler(this.buttonFilterNext_Click);
            // 
            // buttonFilterLast
            // 
            this.buttonFilterLast.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonFilterLast.Image = global::Paratext.Properties.Resources.DataContainer_MoveLastHSred;
            this.buttonFilterLast.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonFilterLast.Name = "buttonFilterLast";
            this.buttonFilterLast.Size = new System.Drawing.Size(23, 13);
            this.theme.SetThemeForeColor(this.buttonFilterLast, "text_normal");
            this.buttonFilterLast.ToolTipText = "Go to last entry in filter";
            this.buttonFilterLast.Click += new System.EventHandler(this.buttonFilterLast_Click);
            // 
            // TableLayoutPanel2
            // 
            this.TableLayoutPanel2.ColumnCount = 1;
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel2.Controls.Add(this.lstFilter, 0, 1);
            this.TableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.TableLayoutPanel2.Name = "TableLayoutPanel2";
            this.TableLayoutPanel2.RowCount = 2;
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.TableLayoutPanel2.Size = new System.Drawing.Size(133, 173);
            this.TableLayoutPanel2.TabIndex = 5;
            this.theme.SetThemeForeColor(this.TableLayoutPanel2, "text_normal");
            // 
            // lstFilter
            // 
            this.lstFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstFilter.FormattingEnabled = true;
            this.lstFilter.IntegralHeight = false;
            this.lstFilter.Location = new System.Drawing.Point(2, 18);
            this.lstFilter.Margin = new System.Windows.Forms.Padding(2);
            this.lstFilter.Name = "lstFilter";
            this.lstFilter.Size = new System.Drawing.Size(129, 165);
            this.lstFilter.TabIndex = 1;
            this.lstFilter.SelectedIndexChanged += new System.EventHandler(this.lstFilter_SelectedIndexChanged);
            // 
            // lstSelect
            // 
            this.lstSelect.FormattingEnabled = true;
            this.lstSelect.Location = new System.Drawing.Point(313, 90);
            this.lstSelect.Name = "lstSelect";
            this.lstSelect.Size = new System.Drawing.Size(120, 95);
            this.lstSelect.TabIndex = 13;
            // 
            // SplitContainerSKELETON
            // 
            this.SplitContainerSKELETON.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitContainerSKELETON.Location = new System.Drawing.Point(0, 0);
            this.SplitContainerSKELETON.Margin = new System.Windows.Forms.Padding(2);
            this.SplitContainerSKELETON.Name = "SplitContainerSKELETON";
            // 
            // SplitContainerSKELETON.Panel1
            // 
            this.SplitContainerSKELETON.Panel1.Controls.Add(this.Panel4);
            this.theme.SetThemeForeColor(this.SplitContainerSKELETON.Panel1, "text_normal");
            this.SplitContainerSKELETON.Panel1Collapsed = true;
            // 
            // SplitContainerSKELETON.Panel2
            // 
            this.SplitContainerSKELETON.Panel2.Controls.Add(this.SplitContainerNOTES);
            this.theme.SetThemeForeColor(this.SplitContainerSKELETON.Panel2, "text_normal");
            this.SplitContainerSKELETON.Size = new System.Drawing.Size(544, 203);
            this.SplitContainerSKELETON.SplitterDistance = 257;
            this.SplitContainerSKELETON.SplitterWidth = 3;
            this.SplitContainerSKELETON.TabIndex = 1;
            this.theme.SetThemeForeColor(this.SplitContainerSKELETON, "text_normal");
            // 
            // Panel4
            // 
            this.Panel4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Panel4.Controls.Add(this.webSKELETON);
            this.Panel4.Controls.Add(this.lstSubentries);
            this.Panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Panel4.Location = new System.Drawing.Point(0, 0);
            this.Panel4.Margin = new System.Windows.Forms.Padding(2);
            this.Panel4.Name = "Panel4";
            this.Panel4.Size = new System.Drawing.Size(257, 100);
            this.Panel4.TabIndex = 0;
            this.theme.SetThemeForeColor(this.Panel4, "text_normal");
            // 
            // webSKELETON
            // 
            this.webSKELETON.AcceptsReturn = true;
            this.webSKELETON.AcceptsTab = false;
            this.webSKELETON.AlwaysCancelDefaultNavigation = false;
            this.webSKELETON.BackColor = System.Drawing.Color.White;
            this.webSKELETON.ChangeCookie = ((uint)(0u));
            this.webSKELETON.CurrentElement = null;
            this.webSKELETON.DefaultPreamble = quavitra.EncodingType.Unicode;
            this.webSKELETON.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webSKELETON.DocumentEncoding = quavitra.EncodingType.UTF8;
            this.webSKELETON.IsActivationEnabled = true;
            this.webSKELETON.IsActiveContentEnabled = true;
            this.webSKELETON.IsAutoCompleteEnabled = false;
            this.webSKELETON.IsContextMenuEnabled = true;
            this.webSKELETON.IsDesignMode = false;
            this.webSKELETON.IsDivOnEnter = false;
            this.webSKELETON.IsScrollBarShown = true;
            this.webSKELETON.Location = new System.Drawing.Point(0, 0);
            this.webSKELETON.Margin = new System.Windows.Forms.Padding(2);
            this.webSKELETON.MultiLineTextWraps = false;
            this.webSKELETON.Name = "webSKELETON";
            this.webSKELETON.NeedsActivation = true;
            this.webSKELETON.OpenLinksInNewWindow = false;
            this.webSKELETON.OptionKeyPath = null;
            this.webSKELETON.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.webSKELETON.SelectionBackColor = System.Drawing.Color.Empty;
            this.webSKELETON.SelectionBullets = false;
            this.webSKELETON.SelectionFont = null;
            this.webSKELETON.SelectionForeColor = System.Drawing.Color.Empty;
            this.webSKELETON.SelectionNumbering = false;
            this.webSKELETON.Size = new System.Drawing.Size(253, 96);
            this.webSKELETON.TabIndex = 2;
            this.webSKELETON.WhiteSpacePreWrap = false;
            this.webSKELETON.Zoom = 1D;
            this.webSKELETON.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.webSKELETON_BeforeNavigate);
            // 
            // lstSubentries
            // 
            this.lstSubentries.FormattingEnabled = true;
            this.lstSubentries.Location = new System.Drawing.Point(35, 116);
            this.lstSubentries.Name = "lstSubentries";
            this.lstSubentries.Size = new System.Drawing.Size(120, 95);
            this.lstSubentries.TabIndex = 10;
            // 
            // SplitContainerNOTES
            // 
            this.SplitContainerNOTES.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitContainerNOTES.Location = new System.Drawing.Point(0, 0);
            this.SplitContainerNOTES.Margin = new System.Windows.Forms.Padding(2);
            this.SplitContainerNOTES.Name = "SplitContainerNOTES";
            this.SplitContainerNOTES.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // SplitContainerNOTES.Panel1
            // 
            this.SplitContainerNOTES.Panel1.Controls.Add(this.Panel2);
            this.theme.SetThemeForeColor(this.SplitContainerNOTES.Panel1, "text_normal");
            // 
            // SplitContainerNOTES.Panel2
            // 
            this.SplitContainerNOTES.Panel2.Controls.Add(this.Panel3);
            this.theme.SetThemeForeColor(this.SplitContainerNOTES.Panel2, "text_normal");
            this.SplitContainerNOTES.Panel2Collapsed = true;
            this.SplitContainerNOTES.Size = new System.Drawing.Size(544, 203);
            this.SplitContainerNOTES.SplitterDistance = 178;
            this.SplitContainerNOTES.SplitterWidth = 3;
            this.SplitContainerNOTES.TabIndex = 0;
            this.theme.SetThemeForeColor(this.SplitContainerNOTES, "text_normal");
            // 
            // Panel2
            // 
            this.Panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Panel2.Controls.Add(this.webDIC);
            this.Panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Panel2.Location = new System.Drawing.Point(0, 0);
            this.Panel2.Margin = new System.Windows.Forms.Padding(2);
            this.Panel2.Name = "Panel2";
            this.Panel2.Size = new System.Drawing.Size(544, 203);
            this.Panel2.TabIndex = 0;
            this.theme.SetThemeForeColor(this.Panel2, "text_normal");
            // 
            // webDIC
            // 
            this.webDIC.AcceptsReturn = true;
            this.webDIC.AcceptsTab = false;
            this.webDIC.AlwaysCancelDefaultNavigation = false;
            this.webDIC.Anchor = ((AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webDIC.BackColor = System.Drawing.Color.White;
            this.webDIC.ChangeCookie = ((uint)(0u));
            this.webDIC.CurrentElement = null;
            this.webDIC.DefaultPreamble = quavitra.EncodingType.Unicode;
            this.webDIC.DocumentEncoding = quavitra.EncodingType.UTF8;
            this.webDIC.IsActivationEnabled = false;
            this.webDIC.IsActiveContentEnabled = false;
            this.webDIC.IsAutoCompleteEnabled = false;
            this.webDIC.IsContextMenuEnabled = true;
            this.webDIC.IsDesignMode = false;
            this.webDIC.IsDivOnEnter = false;
            this.webDIC.IsScrollBarShown = true;
            this.webDIC.Location = new System.Drawing.Point(0, 0);
            this.webDIC.Margin = new System.Windows.Forms.Padding(2);
            this.webDIC.MultiLineTextWraps = false;
            this.webDIC.Name = "webDIC";
            this.webDIC.NeedsActivation = false;
            this.webDIC.OpenLinksInNewWindow = false;
            this.webDIC.OptionKeyPath = null;
            this.webDIC.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.webDIC.SelectionBackColor = System.Drawing.Color.Empty;
            this.webDIC.SelectionBullets = false;
            this.webDIC.SelectionFont = null;
            this.webDIC.SelectionForeColor = System.Drawing.Color.Empty;
            this.webDIC.SelectionNumbering = false;
            this.webDIC.Size = new System.Drawing.Size(540, 200);
            this.webDIC.TabIndex = 2;
            this.webDIC.WhiteSpacePreWrap = false;
            this.webDIC.Zoom = 1D;
            this.webDIC.HtmlEvent += new quavitra.HtmlEventHandler(this.webDIC_HtmlEvent);
            this.webDIC.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.webDIC_BeforeNavigate);
            // 
            // Panel3
            // 
            this.Panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Panel3.Controls.Add(this.webNOTES);
            this.Panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Panel3.Location = new System.Drawing.Point(0, 0);
            this.Panel3.Margin = new System.Windows.Forms.Padding(2);
            this.Panel3.Name = "Panel3";
            this.Panel3.Size = new System.Drawing.Size(150, 46);
            this.Panel3.TabIndex = 0;
            this.theme.SetThemeForeColor(this.Panel3, "text_normal");
            // 
            // webNOTES
            // 
            this.webNOTES.AcceptsReturn = true;
            this.webNOTES.AcceptsTab = false;
            this.webNOTES.AlwaysCancelDefaultNavigation = false;
            this.webNOTES.BackColor = System.Drawing.Color.White;
            this.webNOTES.ChangeCookie = ((uint)(0u));
            this.webNOTES.CurrentElement = null;
            this.webNOTES.DefaultPreamble = quavitra.EncodingType.Unicode;
            this.webNOTES.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webNOTES.DocumentEncoding = quavitra.EncodingType.UTF8;
            this.webNOTES.IsActivationEnabled = true;
            this.webNOTES.IsActiveContentEnabled = true;
            this.webNOTES.IsAutoCompleteEnabled = false;
            this.webNOTES.IsContextMenuEnabled = true;
            this.webNOTES.IsDesignMode = false;
            this.webNOTES.IsDivOnEnter = false;
            this.webNOTES.IsScrollBarShown = true;
            this.webNOTES.Location = new System.Drawing.Point(0, 0);
            this.webNOTES.Margin = new System.Windows.Forms.Padding(2);
            this.webNOTES.MultiLineTextWraps = false;
            this.webNOTES.Name = "webNOTES";
            this.webNOTES.NeedsActivation = true;
            this.webNOTES.OpenLinksInNewWindow = false;
            this.webNOTES.OptionKeyPath = null;
            this.webNOTES.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.webNOTES.SelectionBackColor = System.Drawing.Color.Empty;
            this.webNOTES.SelectionBullets = false;
            this.webNOTES.SelectionFont = null;
            this.webNOTES.SelectionForeColor = System.Drawing.Color.Empty;
            this.webNOTES.SelectionNumbering = false;
            this.webNOTES.Size = new System.Drawing.Size(146, 42);
            this.webNOTES.TabIndex = 2;
            this.webNOTES.WhiteSpacePreWrap = false;
            this.webNOTES.Zoom = 1D;
            this.webNOTES.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.webNOTES_BeforeNavigate);
            // 
            // ToolStripButton1
            // 
            this.ToolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButton1.Image = global::Paratext.Properties.Resources.DataContainer_MoveFirstHS;
            this.ToolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButton1.Name = "ToolStripButton1";
            this.ToolStripButton1.Size = new System.Drawing.Size(23, 17);
            this.ToolStripButton1.Text = "ToolStripButton1";
            this.theme.SetThemeForeColor(this.ToolStripButton1, "text_normal");
            this.ToolStripButton1.ToolTipText = "Go to first entry in dictionary";
            // 
            // ToolStripButton2
            // 
            this.ToolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButton2.Image = global::Paratext.Properties.Resources.DataContainer_MovePreviousHS;
            this.ToolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButton2.Name = "ToolStripButton2";
            this.ToolStripButton2.Size = new System.Drawing.Size(23, 17);
            this.ToolStripButton2.Text = "ToolStripButton2";
            this.theme.SetThemeForeColor(this.ToolStripButton2, "text_normal");
            this.ToolStripButton2.ToolTipText = "Go to previous entry in dictionary";
            // 
            // ToolStripButton3
            // 
            this.ToolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButton3.Image = global::Paratext.Properties.Resources.DataContainer_MoveNextHS;
            this.ToolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButton3.Name = "ToolStripButton3";
            this.ToolStripButton3.Size = new System.Drawing.Size(23, 17);
            this.ToolStripButton3.Text = "ToolStripButton3";
            this.theme.SetThemeForeColor(this.ToolStripButton3, "text_normal");
            this.ToolStripButton3.ToolTipText = "Go to next entry in dictionary";
            // 
            // ToolStripButton4
            // 
            this.ToolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolStripButton4.Image = global::Paratext.Properties.Resources.DataContainer_MoveLastHS;
            this.ToolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolStripButton4.Name = "ToolStripButton4";
            this.ToolStripButton4.Size = new System.Drawing.Size(23, 17);
            this.ToolStripButton4.Text = "ToolStripButton4";
            this.theme.SetThemeForeColor(this.ToolStripButton4, "text_normal");
            this.ToolStripButton4.ToolTipText = "Go to last entry in dictionary";
            // 
            // SLTDictionaryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(693, 249);
            this.Controls.Add(this.SplitContainerDIC);
            this.Controls.Add(this.StatusStripDIC);
            this.Controls.Add(this.MenuStripDIC);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.MenuStripDIC;
            this.Name = "SLTDictionaryForm";
            this.Text = "Dictionary";
            this.MenuStripDIC.ResumeLayout(false);
            this.MenuStripDIC.PerformLayout();
            this.StatusStripDIC.ResumeLayout(false);
            this.StatusStripDIC.PerformLayout();
            this.SplitContainerDIC.Panel1.ResumeLayout(false);
            this.SplitContainerDIC.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainerDIC)).EndInit();
            this.SplitContainerDIC.ResumeLayout(false);
            this.Panel1.ResumeLayout(false);
            this.TabControl1.ResumeLayout(false);
            this.tabAlphabetical.ResumeLayout(false);
            this.tabAlphabetical.PerformLayout();
            this.TableLayoutPanel1.ResumeLayout(false);
            this.TableLayoutPanel1.PerformLayout();
            this.toolstripAlphabetical.ResumeLayout(false);
            this.toolstripAlphabetical.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDictionary)).EndInit();
            this.tabFilter.ResumeLayout(false);
            this.toolstripFilter.ResumeLayout(false);
            this.toolstripFilter.PerformLayout();
            this.TableLayoutPanel2.ResumeLayout(false);
            this.SplitContainerSKELETON.Panel1.ResumeLayout(false);
            this.SplitContainerSKELETON.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainerSKELETON)).EndInit();
            this.SplitContainerSKELETON.ResumeLayout(false);
            this.Panel4.ResumeLayout(false);
            this.SplitContainerNOTES.Panel1.ResumeLayout(false);
            this.SplitContainerNOTES.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SplitContainerNOTES)).EndInit();
            this.SplitContainerNOTES.ResumeLayout(false);
            this.Panel2.ResumeLayout(false);
            this.Panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
