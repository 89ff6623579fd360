/*
 * Builds the interlinear window's controls: a hidden menu strip whose Edit and View items are set
 * to merge in by index, a cantillation button strip, status labels, and a split container with two
 * HTML views.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using JetBrains.Annotations;
using Paratext.Base;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Users;
using Paratext.EditMenu;
using Paratext.Properties;
using quavitra;
using PtxUtils;
using PtxUtils.UI;
using StringBuilder = System.Text.StringBuilder;

// ReSharper disable LocalizableElement

namespace Paratext.SourceLanguageTools
{
  /// <summary>
  /// A window to show interlinear information about the hebrew or greek words.
  /// </summary>
  public partial class SLTInterlinear : ParatextWindowWithMenus, IHandleListSelection, IZoomable
  {
    /// <summary>
    /// Suspends layout while controls are created and handlers wired, and resumes it only after
    /// every child is added.
    /// </summary>
    [DebuggerStepThrough]
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SLTInterlinear));
      this.StatusStrip1 = new System.Windows.Forms.StatusStrip();
      this.slLemmas = new System.Windows.Forms.ToolStripStatusLabel();
      this.slForms = new System.Windows.Forms.ToolStripStatusLabel();
      this.slGlosses = new System.Windows.Forms.ToolStripStatusLabel();
      this.MenuMain = new System.Windows.Forms.MenuStrip();
      this.EditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuEditFind = new System.Windows.Forms.ToolStripMenuItem();
      this.ViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewInterlinearTransliteration = new Paratext.Base.MegaMenu.BinaryMenuItem();
      this.MenuViewInterlinearLemmas = new Paratext.Base.MegaMenu.BinaryMenuItem();
      this.MenuViewInterlinearForms = new Paratext.Base.MegaMenu.BinaryMenuItem();
      this.MenuViewInterlinearGlosses = new Paratext.Base.MegaMenu.BinaryMenuItem();
      this.MenuViewInterlinearGlosses2 = new Paratext.Base.MegaMenu.BinaryMenuItem();
      this.MenuViewWordInfo = new Paratext.Base.MegaMenu.BinaryMenuItem();
      this.MenuViewByzantineTextSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.MenuViewUseByzantineText = new Paratext.Base.MegaMenu.BinaryMenuItem();
      this.MenuViewShowFullChapter = new Paratext.Base.MegaMenu.BinaryMenuItem();
      this.MenuViewCantillationSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.MenuViewCantillation = new Paratext.Base.MegaMenu.DisplayOptionsMenuItem();
      this.MenuViewCantillationSplitOleYored = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewCantillationSplitAtnah = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewCantillationSplitSegoltaAndShalshelet = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewCantillationSplitZaqefParvum = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewCantillationSplitZaqefMagnum = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewCantillationSplitRevia = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewCantillationSplitTifha = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.MenuViewCantillationUseTabs = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewCantillationToolbar = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewAlternate = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewSettingsSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.MenuViewFontSettings = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewSettingsWord = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewSettingsTransliteration = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewSettingsLemmas = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewSettingsForms = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewSettingsGlosses = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewSettingsGlosses2 = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.MenuViewSettingsHighlighted = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewSettingsSelected = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewSettingsSelectedHighlighted = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewFormElements = new System.Windows.Forms.ToolStripMenuItem();
      this.MenuViewZoom = new Paratext.Base.MegaMenu.ZoomMenuItem();
      this.MenuViewNotesSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.MenuViewShowConsultantNotes = new Paratext.Base.MegaMenu.DisplayOptionsMenuItem();
      this.toolCantillation = new System.Windows.Forms.ToolStrip();
      this.btnOleYored = new System.Windows.Forms.ToolStripButton();
      this.btnAtnah = new System.Windows.Forms.ToolStripButton();
      this.btnSegolta = new System.Windows.Forms.ToolStripButton();
      this.btnZaqefParvum = new System.Windows.Forms.ToolStripButton();
      this.btnZaqefMagnum = new System.Windows.Forms.ToolStripButton();
      this.btnRevia = new System.Windows.Forms.ToolStripButton();
      this.btnTifha = new System.Windows.Forms.ToolStripButton();
      this.ToolStrip1 = new System.Windows.Forms.ToolStrip();
      this.editFindStripButton = new System.Windows.Forms.ToolStripButton();
      this.SplitAlternate = new System.Windows.Forms.SplitContainer();
      this.Panel1 = new System.Windows.Forms.Panel();
      this.webINT = new quavitra.FirefoxHtmlEditorAdaptorWithoutWsPreWrap();
      this.txtFocus = new System.Windows.Forms.TextBox();
      this.Panel2 = new System.Windows.Forms.Panel();
      this.webINTAlternate = new quavitra.FirefoxHtmlEditorAdaptorWithoutWsPreWrap();
      this.themeExtender = new Paratext.Base.Themes.ThemeExtender();
      this.consultantNoteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.downloadThisResourceToolStripMenuItem = new Paratext.Base.MegaMenu.MenuItemWithPill();
      this.MenuHelpCopyrightInformation = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.StatusStrip1.SuspendLayout();
      this.MenuMain.SuspendLayout();
      this.toolCantillation.SuspendLayout();
      this.ToolStrip1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.SplitAlternate)).BeginInit();
      this.SplitAlternate.Panel1.SuspendLayout();
      this.SplitAlternate.Panel2.SuspendLayout();
      this.SplitAlternate.SuspendLayout();
      this.Panel1.SuspendLayout();
      this.Panel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.themeExtender)).BeginInit();
      this.SuspendLayout();
      // 
      // StatusStrip1
      // 
      this.StatusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.slLemmas,
            this.slForms,
            this.slGlosses});
      this.StatusStrip1.Location = new System.Drawing.Point(0, 291);
      this.StatusStrip1.Name = "StatusStrip1";
      this.StatusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 10, 0);
      this.StatusStrip1.Size = new System.Drawing.Size(556, 22);
      this.StatusStrip1.TabIndex = 0;
      this.StatusStrip1.Text = "StatusStrip1";
      this.themeExtender.SetThemeBackColor(this.StatusStrip1, "background_control");
      this.themeExtender.SetThemeForeColor(this.StatusStrip1, "text_normal");
      // 
      // slLemmas
      // 
      this.slLemmas.Name = "slLemmas";
      this.slLemmas.Size = new System.Drawing.Size(0, 17);
      // 
      // slForms
      // 
      this.slForms.Name = "slForms";
      this.slForms.Size = new System.Drawing.Size(0, 17);
      // 
      // slGlosses
      // 
      this.slGlosses.Name = "slGlosses";
      this.slGlosses.Size = new System.Drawing.Size(0, 17);
      // 
      // MenuMain
      // 
      this.MenuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.EditToolStripMenuItem,
            this.ViewToolStripMenuItem});
      this.MenuMain.Location = new System.Drawing.Point(0, 0);
      this.MenuMain.Name = "MenuMain";
      this.MenuMain.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
      this.MenuMain.Size = new System.Drawing.Size(556, 24);
      this.MenuMain.TabIndex = 1;
      this.MenuMain.Text = "MenuStrip1";
      this.themeExtender.SetThemeForeColor(this.MenuMain, "text_normal");
      this.MenuMain.Visible = false;
      // 
      // EditToolStripMenuItem
      // 
      this.EditToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.downloadThisResourceToolStripMenuItem,
            this.MenuEditFind,
            this.consultantNoteToolStripMenuItem});
      this.EditToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
      this.EditToolStripMenuItem.MergeIndex = 1;
      this.EditToolStripMenuItem.Name = "EditToolStripMenuItem";
      this.EditToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
      this.EditToolStripMenuItem.Text = "&Edit";
      this.themeExtender.SetThemeForeColor(this.EditToolStripMenuItem, "text_normal");
      // 
      // MenuEditFind
      // 
      this.MenuEditFind.Name = "MenuEditFind";
      this.MenuEditFind.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
      this.MenuEditFind.Size = new System.Drawing.Size(267, 22);
      this.MenuEditFind.Text = "&Find";
      this.themeExtender.SetThemeForeColor(this.MenuEditFind, "text_normal");
      this.MenuEditFind.Click += new System.EventHandler(this.MenuEditFind_Click);
      // 
      // ViewToolStripMenuItem
      // 
      this.ViewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuViewInterlinearTransliteration,
            this.MenuViewInterlinearLemmas,
            this.MenuViewInterlinearForms,
            this.MenuViewInterlinearGlosses,
            this.MenuViewInterlinearGlosses2,
            this.MenuViewWordInfo,
            this.MenuViewByzantineTextSeparator,
            this.MenuViewUseByzantineText,
            this.MenuViewShowFullChapter,
            this.MenuViewCantillationSeparator,
            this.MenuViewCantillation,
            this.MenuViewAlternate,
            this.MenuViewSettingsSeparator,
            this.MenuViewFontSettings,
            this.MenuViewFormElements,
            this.MenuViewZoom,
            this.MenuViewNotesSeparator,
            this.MenuViewShowConsultantNotes,
            this.toolStripSeparator3,
            this.MenuHelpCopyrightInformation});
      this.ViewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
      this.ViewToolStripMenuItem.MergeIndex = 2;
      this.ViewToolStripMenuItem.Name = "ViewToolStripMenuItem";
      this.ViewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
      this.ViewToolStripMenuItem.Text = "&View";
      this.themeExtender.SetThemeForeColor(this.ViewToolStripMenuItem, "text_normal");
      // 
      // MenuViewInterlinearTransliteration
      // 
      this.MenuViewInterlinearTransliteration.Name = "MenuViewInterlinearTransliteration";
      this.MenuViewInterlinearTransliteration.Size = new System.Drawing.Size(209, 22);
      this.MenuViewInterlinearTransliteration.Text = "&Transliteration";
      this.themeExtender.SetThemeForeColor(this.MenuViewInterlinearTransliteration, "text_normal");
      this.MenuViewInterlinearTransliteration.Click += new System.EventHandler(this.MenuViewInterlinearTrans_Click);
      // 
      // MenuViewInterlinearLemmas
      // 
      this.MenuViewInterlinearLemmas.Name = "MenuViewInterlinearLemmas";
      this.MenuViewInterlinearLemmas.Size = new System.Drawing.Size(209, 22);
      this.MenuViewInterlinearLemmas.Text = "&Lemmas";
      this.themeExtender.SetThemeForeColor(this.MenuViewInterlinearLemmas, "text_normal");
      this.MenuViewInterlinearLemmas.Click += new System.EventHandler(this.mnuViewInterlinearLemmas_Click);
      // 
      // MenuViewInterlinearForms
      // 
      this.MenuViewInterlinearForms.Name = "MenuViewInterlinearForms";
      this.MenuViewInterlinearForms.Size = new System.Drawing.Size(209, 22);
      this.MenuViewInterlinearForms.Text = "&Forms";
      this.themeExtender.SetThemeForeColor(this.MenuViewInterlinearForms, "text_normal");
      this.MenuViewInterlinearForms.Click += new System.EventHandler(this.mnuViewInterlinearForms_Click);
      // 
      // MenuViewInterlinearGlosses
      // 
      this.MenuViewInterlinearGlosses.Name = "MenuViewInterlinearGlosses";
      this.MenuViewInterlinearGlosses.Size = new System.Drawing.Size(209, 22);
      this.MenuViewInterlinearGlosses.Text = "&Glosses";
      this.themeExtender.SetThemeForeColor(this.MenuViewInterlinearGlosses, "text_normal");
      this.MenuViewInterlinearGlosses.Click += new System.EventHandler(this.mnuViewInterlinearGlosses_Click);
      // 
      // MenuViewInterlinearGlosses2
      // 
      this.MenuViewInterlinearGlosses2.Name = "MenuViewInterlinearGlosses2";
      this.MenuViewInterlinearGlosses2.Size = new System.Drawing.Size(209, 22);
      this.MenuViewInterlinearGlosses2.Text = "A&dditional glosses";
      this.themeExtender.SetThemeForeColor(this.MenuViewInterlinearGlosses2, "text_normal");
      this.MenuViewInterlinearGlosses2.Click += new System.EventHandler(this.MnuViewInterlinearGlosses2_Click);
      // 
      // MenuViewWordInfo
      // 
      this.MenuViewWordInfo.Name = "MenuViewWordInfo";
      this.MenuViewWordInfo.Size = new System.Drawing.Size(209, 22);
      this.MenuViewWordInfo.Text = "Word &info";
      this.themeExtender.SetThemeForeColor(this.MenuViewWordInfo, "text_normal");
      this.MenuViewWordInfo.Click += new System.EventHandler(this.MenuViewWordInfo_Click);
      // 
      // MenuViewByzantineTextSeparator
      // 
      this.MenuViewByzantineTextSeparator.Name = "MenuViewByzantineTextSeparator";
      this.MenuViewByzantineTextSeparator.Size = new System.Drawing.Size(206, 6);
      // 
      // MenuViewUseByzantineText
      // 
      this.MenuViewUseByzantineText.Name = "MenuViewUseByzantineText";
      this.MenuViewUseByzantineText.Size = new System.Drawing.Size(209, 22);
      this.MenuViewUseByzantineText.Text = "Use Byzantine Text";
      this.themeExtender.SetThemeForeColor(this.MenuViewUseByzantineText, "text_normal");
      this.MenuViewUseByzantineText.Visible = false;
      this.MenuViewUseByzantineText.Click += new System.EventHandler(this.MenuViewUseByzantineText_Click);
      // 
      // MenuViewShowFullChapter
      // 
      this.MenuViewShowFullChapter.Name = "MenuViewShowFullChapter";
      this.MenuViewShowFullChapter.Size = new System.Drawing.Size(209, 22);
      this.MenuViewShowFullChapter.Text = "Show f&ull chapter";
      this.themeExtender.SetThemeForeColor(this.MenuViewShowFullChapter, "text_normal");
      this.MenuViewShowFullChapter.Click += new System.EventHandler(this.MenuViewFullChapter_Click);
      // 
      // MenuViewCantillationSeparator
      // 
      this.MenuViewCantillationSeparator.Name = "MenuViewCantillationSeparator";
      this.MenuViewCantillationSeparator.Size = new System.Drawing.Size(206, 6);
      // 
      // MenuViewCantillation
      // 
      this.MenuViewCantillation.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuViewCantillationSplitOleYored,
            this.MenuViewCantillationSplitAtnah,
            this.MenuViewCantillationSplitSegoltaAndShalshelet,
            this.MenuViewCantillationSplitZaqefParvum,
            this.MenuViewCantillationSplitZaqefMagnum,
            this.MenuViewCantillationSplitRevia,
            this.MenuViewCantillationSplitTifha,
            this.ToolStripSeparator2,
            this.MenuViewCantillationUseTabs,
            this.MenuViewCantillationToolbar});
      this.MenuViewCantillation.Name = "MenuViewCantillation";
      this.MenuViewCantillation.Size = new System.Drawing.Size(209, 22);
      this.MenuViewCantillation.Text = "&Cantillation";
      this.MenuViewCantillation.InstantlyChange = true;
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillation, "text_normal");
      // 
      // MenuViewCantillationSplitOleYored
      // 
      this.MenuViewCantillationSplitOleYored.Name = "MenuViewCantillationSplitOleYored";
      this.MenuViewCantillationSplitOleYored.Size = new System.Drawing.Size(192, 22);
      this.MenuViewCantillationSplitOleYored.Text = "&Ole and Yored";
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillationSplitOleYored, "text_normal");
      this.MenuViewCantillationSplitOleYored.Click += new System.EventHandler(this.menuCantillationSplitOleAndYored_Click);
      // 
      // MenuViewCantillationSplitAtnah
      // 
      this.MenuViewCantillationSplitAtnah.Name = "MenuViewCantillationSplitAtnah";
      this.MenuViewCantillationSplitAtnah.Size = new System.Drawing.Size(192, 22);
      this.MenuViewCantillationSplitAtnah.Text = "&Atnah";
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillationSplitAtnah, "text_normal");
      this.MenuViewCantillationSplitAtnah.Click += new System.EventHandler(this.mnuCantillationSplitAtnah_Click);
      // 
      // MenuViewCantillationSplitSegoltaAndShalshelet
      // 
      this.MenuViewCantillationSplitSegoltaAndShalshelet.Name = "MenuViewCantillationSplitSegoltaAndShalshelet";
      this.MenuViewCantillationSplitSegoltaAndShalshelet.Size = new System.Drawing.Size(192, 22);
      this.MenuViewCantillationSplitSegoltaAndShalshelet.Text = "&Segolta and Shalshelet";
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillationSplitSegoltaAndShalshelet, "text_normal");
      this.MenuViewCantillationSplitSegoltaAndShalshelet.Click += new System.EventHandler(this.mnuCantillationSplitSegoltaAndShalshelet_Click);
      // 
      // MenuViewCantillationSplitZaqefParvum
      // 
      this.MenuViewCantillationSplitZaqefParvum.Name = "MenuViewCantillationSplitZaqefParvum";
      this.MenuViewCantillationSplitZaqefParvum.Size = new System.Drawing.Size(192, 22);
      this.MenuViewCantillationSplitZaqefParvum.Text = "&Zaqef Parvum";
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillationSplitZaqefParvum, "text_normal");
      this.MenuViewCantillationSplitZaqefParvum.Click += new System.EventHandler(this.mnuCantillationSplitZaqefParvum_Click);
      // 
      // MenuViewCantillationSplitZaqefMagnum
      // 
      this.MenuViewCantillationSplitZaqefMagnum.Name = "MenuViewCantillationSplitZaqefMagnum";
      this.MenuViewCantillationSplitZaqefMagnum.Size = new System.Drawing.Size(192, 22);
      this.MenuViewCantillationSplitZaqefMagnum.Text = "&Zaqef &Magnum";
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillationSplitZaqefMagnum, "text_normal");
      this.MenuViewCantillationSplitZaqefMagnum.Click += new System.EventHandler(this.mnuCantillationSplitZaqefMagnum_Click);
      // 
      // MenuViewCantillationSplitRevia
      // 
      this.MenuViewCantillationSplitRevia.Name = "MenuViewCantillationSplitRevia";
      this.MenuViewCantillationSplitRevia.Size = new System.Drawing.Size(192, 22);
      this.MenuViewCantillationSplitRevia.Text = "&Revia";
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillationSplitRevia, "text_normal");
      this.MenuViewCantillationSplitRevia.Click += new System.EventHandler(this.mnuCantillationSplitRevia_Click);
      // 
      // MenuViewCantillationSplitTifha
      // 
      this.MenuViewCantillationSplitTifha.Name = "MenuViewCantillationSplitTifha";
      this.MenuViewCantillationSplitTifha.Size = new System.Drawing.Size(192, 22);
      this.MenuViewCantillationSplitTifha.Text = "&Tifha";
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillationSplitTifha, "text_normal");
      this.MenuViewCantillationSplitTifha.Click += new System.EventHandler(this.mnuCantillationSplitTifha_Click);
      // 
      // ToolStripSeparator2
      // 
      this.ToolStripSeparator2.Name = "ToolStripSeparator2";
      this.ToolStripSeparator2.Size = new System.Drawing.Size(189, 6);
      // 
      // MenuViewCantillationUseTabs
      // 
      this.MenuViewCantillationUseTabs.Name = "MenuViewCantillationUseTabs";
      this.MenuViewCantillationUseTabs.Size = new System.Drawing.Size(192, 22);
      this.MenuViewCantillationUseTabs.Text = "&Use indentation";
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillationUseTabs, "text_normal");
      this.MenuViewCantillationUseTabs.Click += new System.EventHandler(this.MenuViewCantillationUseTabs_Click);
      // 
      // MenuViewCantillationToolbar
      // 
      this.MenuViewCantillationToolbar.Name = "MenuViewCantillationToolbar";
      this.MenuViewCantillationToolbar.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.C)));
      this.MenuViewCantillationToolbar.Size = new System.Drawing.Size(192, 22);
      this.MenuViewCantillationToolbar.Text = "S&how toolbar";
      this.themeExtender.SetThemeForeColor(this.MenuViewCantillationToolbar, "text_normal");
      this.MenuViewCantillationToolbar.Click += new System.EventHandler(this.mnuViewCantillationToolbar_Click);
      // 
      // MenuViewAlternate
      // 
      this.MenuViewAlternate.Name = "MenuViewAlternate";
      this.MenuViewAlternate.Size = new System.Drawing.Size(209, 22);
      this.MenuViewAlternate.Text = "&Alternate";
      this.themeExtender.SetThemeForeColor(this.MenuViewAlternate, "text_normal");
      this.MenuViewAlternate.Click += new System.EventHandler(this.MenuViewAlternate_Click);
      // 
      // MenuViewSettingsSeparator
      // 
      this.MenuViewSettingsSeparator.Name = "MenuViewSettingsSeparator";
      this.MenuViewSettingsSeparator.Size = new System.Drawing.Size(206, 6);
      // 
      // MenuViewFontSettings
      // 
      this.MenuViewFontSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuViewSettingsWord,
            this.MenuViewSettingsTransliteration,
            this.MenuViewSettingsLemmas,
            this.MenuViewSettingsForms,
            this.MenuViewSettingsGlosses,
            this.MenuViewSettingsGlosses2,
            this.ToolStripSeparator1,
            this.MenuViewSettingsHighlighted,
            this.MenuViewSettingsSelected,
            this.MenuViewSettingsSelectedHighlighted});
      this.MenuViewFontSettings.Name = "MenuViewFontSettings";
      this.MenuViewFontSettings.Size = new System.Drawing.Size(209, 22);
      this.MenuViewFontSettings.Text = "Font and color &settings";
      this.themeExtender.SetThemeForeColor(this.MenuViewFontSettings, "text_normal");
      // 
      // MenuViewSettingsWord
      // 
      this.MenuViewSettingsWord.Name = "MenuViewSettingsWord";
      this.MenuViewSettingsWord.Size = new System.Drawing.Size(230, 22);
      this.MenuViewSettingsWord.Text = "&Word";
      this.themeExtender.SetThemeForeColor(this.MenuViewSettingsWord, "text_normal");
      this.MenuViewSettingsWord.Click += new System.EventHandler(this.MenuSettingsWord_Click);
      // 
      // MenuViewSettingsTransliteration
      // 
      this.MenuViewSettingsTransliteration.Name = "MenuViewSettingsTransliteration";
      this.MenuViewSettingsTransliteration.Size = new System.Drawing.Size(230, 22);
      this.MenuViewSettingsTransliteration.Text = "&Transliteration";
      this.themeExtender.SetThemeForeColor(this.MenuViewSettingsTransliteration, "text_normal");
      this.MenuViewSettingsTransliteration.Click += new System.EventHandler(this.MenuSettingsTransliteration_Click);
      // 
      // MenuViewSettingsLemmas
      // 
      this.MenuViewSettingsLemmas.Name = "MenuViewSettingsLemmas";
      this.MenuViewSettingsLemmas.Size = new System.Drawing.Size(230, 22);
      this.MenuViewSettingsLemmas.Text = "&Lemmas";
      this.themeExtender.SetThemeForeColor(this.MenuViewSettingsLemmas, "text_normal");
      this.MenuViewSettingsLemmas.Click += new System.EventHandler(this.MenuSettingsLemmas_Click);
      // 
      // MenuViewSettingsForms
      // 
      this.MenuViewSettingsForms.Name = "MenuViewSettingsForms";
      this.MenuViewSettingsForms.Size = new System.Drawing.Size(230, 22);
      this.MenuViewSettingsForms.Text = "&Forms";
      this.themeExtender.SetThemeForeColor(this.MenuViewSettingsForms, "text_normal");
      this.MenuViewSettingsForms.Click += new System.EventHandler(this.MenuSettingsForms_Click);
      // 
      // MenuViewSettingsGlosses
      // 
      this.MenuViewSettingsGlosses.Name = "MenuViewSettingsGlosses";
      this.MenuViewSettingsGlosses.Size = new System.Drawing.Size(230, 22);
      this.MenuViewSettingsGlosses.Text = "&Glosses";
      this.themeExtender.SetThemeForeColor(this.MenuViewSettingsGlosses, "text_normal");
      this.MenuViewSettingsGlosses.Click += new System.EventHandler(this.MenuSettingsGlosses_Click);
      // 
      // MenuViewSettingsGlosses2
      // 
      this.MenuViewSettingsGlosses2.Name = "MenuViewSettingsGlosses2";
      this.MenuViewSettingsGlosses2.Size = new System.Drawing.Size(230, 22);
      this.MenuViewSettingsGlosses2.Text = "A&dditional glosses";
      this.themeExtender.SetThemeForeColor(this.MenuViewSettingsGlosses2, "text_normal");
      this.MenuViewSettingsGlosses2.Click += new System.EventHandler(this.MenuSettingsGlosses2_Click);
      // 
      // ToolStripSeparator1
      // 
      this.ToolStripSeparator1.Name = "ToolStripSeparator1";
      this.ToolStripSeparator1.Size = new System.Drawing.Size(227, 6);
      // 
      // MenuViewSettingsHighlighted
      // 
      this.MenuViewSettingsHighlighted.Name = "MenuViewSettingsHighlighted";
      this.MenuViewSettingsHighlighted.Size = new System.Drawing.Size(230, 22);
      this.MenuViewSettingsHighlighted.Text = "&Highlighted elements";
      this.themeExtender.SetThemeForeColor(this.MenuViewSettingsHighlighted, "text_normal");
      this.MenuViewSettingsHighlighted.Click += new System.EventHandler(this.MenuViewSettingsHighlighted_Click);
      // 
      // MenuViewSettingsSelected
      // 
      this.MenuViewSettingsSelected.Name = "MenuViewSettingsSelected";
      this.MenuViewSettingsSelected.Size = new System.Drawing.Size(230, 22);
      this.MenuViewSettingsSelected.Text = "&Selected elements";
      this.themeExtender.SetThemeForeColor(this.MenuViewSettingsSelected, "text_normal");
      this.MenuViewSettingsSelected.Click += new System.EventHandler(this.MenuViewSettingsSelected_Click);
      // 
      // MenuViewSettingsSelectedHighlighted
      // 
      this.MenuViewSettingsSelectedHighlighted.Name = "MenuViewSettingsSelectedHighlighted";
      this.MenuViewSettingsSelectedHighlighted.Size = new System.Drawing.Size(230, 22);
      this.MenuViewSettingsSelectedHighlighted.Text = "Selected &element highlighted";
      this.themeExtender.SetThemeForeColor(this.MenuViewSettingsSelectedHighlighted, "text_normal");
      this.MenuViewSettingsSelectedHighlighted.Click += new System.EventHandler(this.MenuViewSettingsSelectedHighlighted_Click);
      // 
      // MenuViewFormElements
      // 
      this.MenuViewFormElements.Name = "MenuViewFormElements";
      this.MenuViewFormElements.Size = new System.Drawing.Size(209, 22);
      this.MenuViewFormElements.Text = "&Form elements...";
      this.themeExtender.SetThemeForeColor(this.MenuViewFormElements, "text_normal");
      this.MenuViewFormElements.Click += new System.EventHandler(this.MenuViewFormElements_Click);
      // 
      // MenuViewZoom
      // 
      this.MenuViewZoom.Name = "MenuViewZoom";
      this.MenuViewZoom.Size = new System.Drawing.Size(209, 22);
      this.MenuViewZoom.Text = "Zoom";
      this.MenuViewZoom.ShortcutKeyDisplayString = "Ctrl + Plus/Minus/Zero";
      this.themeExtender.SetThemeForeColor(this.MenuViewZoom, "text_normal");
      // 
      // MenuViewNotesSeparator
      // 
      this.MenuViewNotesSeparator.Name = "MenuViewNotesSeparator";
      this.MenuViewNotesSeparator.Size = new System.Drawing.Size(206, 6);
      // 
      // MenuViewShowConsultantNotes
      // 
      this.MenuViewShowConsultantNotes.Name = "MenuViewShowConsultantNotes";
      this.MenuViewShowConsultantNotes.Size = new System.Drawing.Size(209, 22);
      this.MenuViewShowConsultantNotes.Text = "Show consultant notes";
      this.themeExtender.SetThemeForeColor(this.MenuViewShowConsultantNotes, "text_normal");
      // 
      // toolCantillation
      // 
      this.toolCantillation.AllowMerge = false;
      this.toolCantillation.Dock = System.Windows.Forms.DockStyle.Right;
      this.toolCantillation.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolCantillation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOleYored,
            this.btnAtnah,
            this.btnSegolta,
            this.btnZaqefParvum,
            this.btnZaqefMagnum,
            this.btnRevia,
            this.btnTifha});
      this.toolCantillation.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
      this.toolCantillation.Location = new System.Drawing.Point(521, 24);
      this.toolCantillation.Name = "toolCantillation";
      this.toolCantillation.Size = new System.Drawing.Size(35, 267);
      this.toolCantillation.TabIndex = 2;
      this.toolCantillation.Text = "ToolStrip1";
      this.themeExtender.SetThemeForeColor(this.toolCantillation, "text_normal");
      // 
      // btnOleYored
      // 
      this.btnOleYored.CheckOnClick = true;
      this.btnOleYored.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnOleYored.Image = global::Paratext.Properties.Resources.ole_yored;
      this.btnOleYored.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.btnOleYored.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnOleYored.Margin = new System.Windows.Forms.Padding(0);
      this.btnOleYored.Name = "btnOleYored";
      this.btnOleYored.Size = new System.Drawing.Size(32, 47);
      this.btnOleYored.Text = "ToolStripButton1";
      this.themeExtender.SetThemeForeColor(this.btnOleYored, "text_normal");
      this.btnOleYored.ToolTipText = "Ole and Yored";
      this.btnOleYored.Click += new System.EventHandler(this.btnOleYored_Click);
      // 
      // btnAtnah
      // 
      this.btnAtnah.CheckOnClick = true;
      this.btnAtnah.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnAtnah.Image = global::Paratext.Properties.Resources.atnah;
      this.btnAtnah.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.btnAtnah.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnAtnah.Margin = new System.Windows.Forms.Padding(0);
      this.btnAtnah.Name = "btnAtnah";
      this.btnAtnah.Size = new System.Drawing.Size(32, 45);
      this.btnAtnah.Text = "ToolStripButton1";
      this.themeExtender.SetThemeForeColor(this.btnAtnah, "text_normal");
      this.btnAtnah.ToolTipText = "Atnah";
      this.btnAtnah.Click += new System.EventHandler(this.btnAtnah_Click);
      // 
      // btnSegolta
      // 
      this.btnSegolta.CheckOnClick = true;
      this.btnSegolta.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnSegolta.Image = global::Paratext.Properties.Resources.segolta;
      this.btnSegolta.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.btnSegolta.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnSegolta.Margin = new System.Windows.Forms.Padding(0);
      this.btnSegolta.Name = "btnSegolta";
      this.btnSegolta.Size = new System.Drawing.Size(32, 48);
      this.btnSegolta.Text = "ToolStripButton1";
      this.themeExtender.SetThemeForeColor(this.btnSegolta, "text_normal");
      this.btnSegolta.ToolTipText = "Segolta and Shalshelet";
      this.btnSegolta.Click += new System.EventHandler(this.btnSegolta_Click);
      // 
      // btnZaqefParvum
      // 
      this.btnZaqefParvum.CheckOnClick = true;
      this.btnZaqefParvum.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnZaqefParvum.Image = global::Paratext.Properties.Resources.zaqeph_parvum;
      this.btnZaqefParvum.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.btnZaqefParvum.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnZaqefParvum.Name = "btnZaqefParvum";
      this.btnZaqefParvum.Size = new System.Drawing.Size(32, 48);
      this.btnZaqefParvum.Text = "ToolStripButton1";
      this.themeExtender.SetThemeForeColor(this.btnZaqefParvum, "text_normal");
      this.btnZaqefParvum.ToolTipText = "Zaqef Parvum";
      this.btnZaqefParvum.Click += new System.EventHandler(this.btnZaqefParvum_Click);
      // 
      // btnZaqefMagnum
      // 
      this.btnZaqefMagnum.CheckOnClick = true;
      this.btnZaqefMagnum.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnZaqefMagnum.Image = global::Paratext.Properties.Resources.zaqeph_magnum;
      this.btnZaqefMagnum.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.btnZaqefMagnum.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnZaqefMagnum.Name = "btnZaqefMagnum";
      this.btnZaqefMagnum.Size = new System.Drawing.Size(32, 48);
      this.btnZaqefMagnum.Text = "ToolStripButton2";
      this.themeExtender.SetThemeForeColor(this.btnZaqefMagnum, "text_normal");
      this.btnZaqefMagnum.ToolTipText = "Zaqef Magnum";
      this.btnZaqefMagnum.Click += new System.EventHandler(this.btnZaqefMagnum_Click);
      // 
      // btnRevia
      // 
      this.btnRevia.CheckOnClick = true;
      this.btnRevia.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnRevia.Image = global::Paratext.Properties.Resources.revia;
      this.btnRevia.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.btnRevia.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnRevia.Name = "btnRevia";
      this.btnRevia.Size = new System.Drawing.Size(34, 48);
      this.btnRevia.Text = "ToolStripButton3";
      this.themeExtender.SetThemeForeColor(this.btnRevia, "text_normal");
      this.btnRevia.ToolTipText = "Revia";
      this.btnRevia.Click += new System.EventHandler(this.btnRevia_Click);
      // 
      // btnTifha
      // 
      this.btnTifha.CheckOnClick = true;
      this.btnTifha.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnTifha.Image = global::Paratext.Properties.Resources.tifha;
      this.btnTifha.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.btnTifha.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnTifha.Name = "btnTifha";
      this.btnTifha.Size = new System.Drawing.Size(34, 48);
      this.btnTifha.Text = "ToolStripButton4";
      this.themeExtender.SetThemeForeColor(this.btnTifha, "text_normal");
      this.btnTifha.ToolTipText = "Tifha";
      this.btnTifha.Click += new System.EventHandler(this.btnTifha_Click);
      // 
      // ToolStrip1
      // 
      this.ToolStrip1.Dock = System.Windows.Forms.DockStyle.None;
      this.ToolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editFindStripButton});
      this.ToolStrip1.Location = new System.Drawing.Point(6, 34);
      this.ToolStrip1.Name = "ToolStrip1";
      this.ToolStrip1.Size = new System.Drawing.Size(35, 25);
      this.ToolStrip1.TabIndex = 4;
      this.ToolStrip1.Text = "ToolStrip1";
      this.themeExtender.SetThemeForeColor(this.ToolStrip1, "text_normal");
      this.ToolStrip1.Visible = false;
      // 
      // editFindStripButton
      // 
      this.editFindStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.editFindStripButton.Image = global::Paratext.Properties.Resources.FindHS;
      this.editFindStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.editFindStripButton.MergeAction = System.Windows.Forms.MergeAction.Insert;
      this.editFindStripButton.MergeIndex = 14;
      this.editFindStripButton.Name = "editFindStripButton";
      this.editFindStripButton.Size = new System.Drawing.Size(23, 22);
      this.editFindStripButton.Text = "ToolStripButton1";
      this.themeExtender.SetThemeForeColor(this.editFindStripButton, "text_normal");
      this.editFindStripButton.ToolTipText = "Show search window";
      this.editFindStripButton.Click += new System.EventHandler(this.editFindStripButton_Click);
      // 
      // SplitAlternate
      // 
      this.SplitAlternate.Dock = System.Windows.Forms.DockStyle.Fill;
      this.SplitAlternate.Location = new System.Drawing.Point(0, 24);
      this.SplitAlternate.Margin = new System.Windows.Forms.Padding(0);
      this.SplitAlternate.Name = "SplitAlternate";
      // 
      // SplitAlternate.Panel1
      // 
      this.SplitAlternate.Panel1.Controls.Add(this.Panel1);
      this.themeExtender.SetThemeForeColor(this.SplitAlternate.Panel1, "text_normal");
      // 
      // SplitAlternate.Panel2
      // 
      this.SplitAlternate.Panel2.Controls.Add(this.Panel2);
      this.themeExtender.SetThemeForeColor(this.SplitAlternate.Panel2, "text_normal");
      this.SplitAlternate.Size = new System.Drawing.Size(521, 267);
      this.SplitAlternate.SplitterDistance = 261;
      this.SplitAlternate.SplitterWidth = 3;
      this.SplitAlternate.TabIndex = 5;
      this.themeExtender.SetThemeBackColor(this.SplitAlternate, "line_gray");
      this.themeExtender.SetThemeForeColor(this.SplitAlternate, "text_normal");
      this.SplitAlternate.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.SplitAlternate_SplitterMoved);
      // 
      // Panel1
      // 
      this.Panel1.Controls.Add(this.webINT);
      this.Panel1.Controls.Add(this.txtFocus);
      this.Panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Panel1.Location = new System.Drawing.Point(0, 0);
      this.Panel1.Margin = new System.Windows.Forms.Padding(2);
      this.Panel1.Name = "Panel1";
      this.Panel1.Size = new System.Drawing.Size(261, 267);
      this.Panel1.TabIndex = 0;
      this.themeExtender.SetThemeForeColor(this.Panel1, "text_normal");
      // 
      // webINT
      // 
      this.webINT.AcceptsReturn = true;
      this.webINT.AcceptsTab = false;
      this.webINT.BackColor = System.Drawing.Color.White;
      this.webINT.ChangeCookie = ((uint)(0u));
      this.webINT.CurrentElement = null;
      this.webINT.DefaultPreamble = quavitra.EncodingType.UTF8;
      this.webINT.Dock = System.Windows.Forms.DockStyle.Fill;
      this.webINT.DocumentEncoding = quavitra.EncodingType.WindowsCurrent;
      this.webINT.IsActivationEnabled = true;
      this.webINT.IsActiveContentEnabled = true;
      this.webINT.IsAutoCompleteEnabled = false;
      this.webINT.IsContextMenuEnabled = true;
      this.webINT.IsDesignMode = false;
      this.webINT.IsDivOnEnter = false;
      this.webINT.IsScrollBarShown = true;
      this.webINT.Location = new System.Drawing.Point(0, 0);
      this.webINT.Margin = new System.Windows.Forms.Padding(2);
      this.webINT.MultiLineTextWraps = false;
      this.webINT.Name = "webINT";
      this.webINT.NeedsActivation = false;
      this.webINT.OpenLinksInNewWindow = false;
      this.webINT.OptionKeyPath = null;
      this.webINT.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
      this.webINT.SelectionBackColor = System.Drawing.Color.Empty;
      this.webINT.SelectionBullets = false;
      this.webINT.SelectionFont = null;
      this.webINT.SelectionForeColor = System.Drawing.Color.Empty;
      this.webINT.SelectionNumbering = false;
      this.webINT.Size = new System.Drawing.Size(261, 267);
      this.webINT.TabIndex = 6;
      this.webINT.WhiteSpacePreWrap = false;
      this.webINT.Zoom = 1D;
      this.webINT.HtmlEvent += new quavitra.HtmlEventHandler(this.webINT_HtmlEvent);
      this.webINT.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.webINT_BeforeNavigate);
      // 
      // txtFocus
      // 
      this.txtFocus.BackColor = System.Drawing.Color.FromArgb(252, 252, 252);
      this.txtFocus.Location = new System.Drawing.Point(94, 137);
      this.txtFocus.Margin = new System.Windows.Forms.Padding(2);
      this.txtFocus.Name = "txtFocus";
      this.txtFocus.Size = new System.Drawing.Size(76, 20);
      this.txtFocus.TabIndex = 5;
      this.themeExtender.SetThemeBackColor(this.txtFocus, "background_window");
      this.themeExtender.SetThemeForeColor(this.txtFocus, "text_normal");
      // 
      // Panel2
      // 
      this.Panel2.Controls.Add(this.webINTAlternate);
      this.Panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Panel2.Location = new System.Drawing.Point(0, 0);
      this.Panel2.Margin = new System.Windows.Forms.Padding(2);
      this.Panel2.Name = "Panel2";
      this.Panel2.Size = new System.Drawing.Size(257, 267);
      this.Panel2.TabIndex = 0;
      this.themeExtender.SetThemeForeColor(this.Panel2, "text_normal");
      // 
      // webINTAlternate
      // 
      this.webINTAlternate.AcceptsReturn = true;
      this.webINTAlternate.AcceptsTab = false;
      this.webINTAlternate.BackColor = System.Drawing.Color.White;
      this.webINTAlternate.ChangeCookie = ((uint)(0u));
      this.webINTAlternate.CurrentElement = null;
      this.webINTAlternate.DefaultPreamble = quavitra.EncodingType.UTF8;
      this.webINTAlternate.Dock = System.Windows.Forms.DockStyle.Fill;
      this.webINTAlternate.DocumentEncoding = quavitra.EncodingType.WindowsCurrent;
      this.webINTAlternate.IsActivationEnabled = true;
      this.webINTAlternate.IsActiveContentEnabled = true;
      this.webINTAlternate.IsAutoCompleteEnabled = false;
      this.webINTAlternate.IsContextMenuEnabled = true;
      this.webINTAlternate.IsDesignMode = false;
      this.webINTAlternate.IsDivOnEnter = false;
      this.webINTAlternate.IsScrollBarShown = true;
      this.webINTAlternate.Location = new System.Drawing.Point(0, 0);
      this.webINTAlternate.Margin = new System.Windows.Forms.Padding(2);
      this.webINTAlternate.MultiLineTextWraps = false;
      this.webINTAlternate.Name = "webINTAlternate";
      this.webINTAlternate.NeedsActivation = false;
      this.webINTAlternate.OpenLinksInNewWindow = false;
      this.webINTAlternate.OptionKeyPath = null;
      this.webINTAlternate.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
      this.webINTAlternate.SelectionBackColor = System.Drawing.Color.Empty;
      this.webINTAlternate.SelectionBullets = false;
      this.webINTAlternate.SelectionFont = null;
      this.webINTAlternate.SelectionForeColor = System.Drawing.Color.Empty;
      this.webINTAlternate.SelectionNumbering = false;
      this.webINTAlternate.Size = new System.Drawing.Size(257, 267);
      this.webINTAlternate.TabIndex = 7;
      this.webINTAlternate.WhiteSpacePreWrap = false;
      this.webINTAlternate.Zoom = 1D;
      this.webINTAlternate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.webINTAlternate_MouseDown);
      this.webINTAlternate.MouseMove += new System.Windows.Forms.MouseEventHandler(this.webINTAlternate_MouseMove);
      this.webINTAlternate.MouseUp += new System.Windows.Forms.MouseEventHandler(this.webINTAlternate_MouseUp);
      // 
      // consultantNoteToolStripMenuItem
      // 
      this.consultantNoteToolStripMenuItem.Name = "consultantNoteToolStripMenuItem";
      this.consultantNoteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) | System.Windows.Forms.Keys.I)));
      this.consultantNoteToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
      this.consultantNoteToolStripMenuItem.Text = "Insert consultant note...";
      this.themeExtender.SetThemeForeColor(this.consultantNoteToolStripMenuItem, "text_normal");
      this.consultantNoteToolStripMenuItem.Click += new System.EventHandler(this.consultantNoteToolStripMenuItem_Click);
      // 
      // downloadThisResourceToolStripMenuItem
      // 
      this.downloadThisResourceToolStripMenuItem.Name = "downloadThisResourceToolStripMenuItem";
      this.downloadThisResourceToolStripMenuItem.Size = new System.Drawing.Size(302, 22);
      this.downloadThisResourceToolStripMenuItem.Text = "Download resource update";
      this.themeExtender.SetThemeForeColor(this.downloadThisResourceToolStripMenuItem, "text_normal");
      this.downloadThisResourceToolStripMenuItem.Click += new System.EventHandler(this.downloadThisResourceToolStripMenuItem_Click);
      // 
      // MenuHelpCopyrightInformation
      // 
      this.MenuHelpCopyrightInformation.Name = "MenuHelpCopyrightInformation";
      this.MenuHelpCopyrightInformation.Size = new System.Drawing.Size(209, 22);
      this.MenuHelpCopyrightInformation.Text = "&Copyright information";
      this.themeExtender.SetThemeForeColor(this.MenuHelpCopyrightInformation, "text_normal");
      this.MenuHelpCopyrightInformation.Click += new System.EventHandler(this.MenuHelpCopyrightInformation_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(206, 6);
      // 
      // SLTInterlinear
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(556, 313);
      this.Controls.Add(this.SplitAlternate);
      this.Controls.Add(this.toolCantillation);
      this.Controls.Add(this.StatusStrip1);
      this.Controls.Add(this.ToolStrip1);
      this.Controls.Add(this.MenuMain);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Margin = new System.Windows.Forms.Padding(2);
      this.Name = "SLTInterlinear";
      this.Text = "#Replace at runtime (do not localize)";
      this.StatusStrip1.ResumeLayout(false);
      this.StatusStrip1.PerformLayout();
      this.MenuMain.ResumeLayout(false);
      this.MenuMain.PerformLayout();
      this.toolCantillation.ResumeLayout(false);
      this.toolCantillation.PerformLayout();
      this.ToolStrip1.ResumeLayout(false);
      this.ToolStrip1.PerformLayout();
      this.SplitAlternate.Panel1.ResumeLayout(false);
      this.SplitAlternate.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.SplitAlternate)).EndInit();
      this.SplitAlternate.ResumeLayout(false);
      this.Panel1.ResumeLayout(false);
      this.Panel1.PerformLayout();
      this.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.themeExtender)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
