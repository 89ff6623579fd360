namespace Paratext
{
	partial class TextForm
	{
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem findToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem projectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem projectPropertiesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem projectUsersToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem canonsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem numberSettingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem showBooksToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem createBooksToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyBooksToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem importBooksToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteBooksToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem backupToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportUsxToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportRtfToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportHtmlToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem wrapInScriptureBurritoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem createTextBundleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem publishAudioToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem markPointInHistoryToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem projectHistoryToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem recentChangesToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem progressPlanToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem assignmentsAndProgressToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem progressChartsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem projectHealthToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem notesListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem shareSavedLayoutsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem startLiveSessionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem createStudyBibleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem updateStudyBibleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mergeStudyBibleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteProjectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem wordListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem biblicalTermsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem interlinearizerToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem parallelPassagesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem regexPalToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripMenuItem quotationRulesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem scriptureReferenceSettingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem scriptureReferenceConflictsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripMenuItem insertCrossReferencesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem insertOriginReferencesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem convertProjectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem converterToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem createBibleModuleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem customToolsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem checkingToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem runBasicChecksToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem checklistsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem moduleSpecificationCheckToolStripMenuItem;
		private Paratext.Base.Themes.ThemeExtender themeExtender1;

		private void InitializeComponent()
		{
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectUsersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.canonsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.numberSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.showBooksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.createBooksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyBooksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importBooksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteBooksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.backupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportUsxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportRtfToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportHtmlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wrapInScriptureBurritoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.createTextBundleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.publishAudioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.markPointInHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.recentChangesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.progressPlanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.assignmentsAndProgressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.progressChartsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectHealthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.notesListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.shareSavedLayoutsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startLiveSessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.createStudyBibleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.updateStudyBibleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mergeStudyBibleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wordListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.biblicalTermsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.interlinearizerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.parallelPassagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.regexPalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.quotationRulesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scriptureReferenceSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scriptureReferenceConflictsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.insertCrossReferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertOriginReferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.convertProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.converterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.createBibleModuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.customToolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.checkingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.runBasicChecksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.checklistsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.moduleSpecificationCheckToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.Editor = new Paratext.Base.ScriptureEditor.ScriptureEditorControl();
			this.themeExtender1 = new Paratext.Base.Themes.ThemeExtender();
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).BeginInit();
			this.SuspendLayout();
			//
			// menuStrip1
			//
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.editToolStripMenuItem,
			this.projectToolStripMenuItem,
			this.toolsToolStripMenuItem,
			this.checkingToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(600, 24);
			this.menuStrip1.TabIndex = 1;
			this.menuStrip1.Visible = false;
			this.themeExtender1.SetThemeForeColor(this.menuStrip1, "text_normal");
			//
			// editToolStripMenuItem
			//
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.findToolStripMenuItem});
			this.editToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.editToolStripMenuItem.MergeIndex = 1;
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Text = "&Edit";
			this.themeExtender1.SetThemeForeColor(this.editToolStripMenuItem, "text_normal");
			//
			// findToolStripMenuItem
			//
			this.findToolStripMenuItem.Name = "findToolStripMenuItem";
			this.findToolStripMenuItem.Text = "Find...";
			this.themeExtender1.SetThemeForeColor(this.findToolStripMenuItem, "text_normal");
			this.findToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
			this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
			//
			// projectToolStripMenuItem
			//
			this.projectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.projectPropertiesToolStripMenuItem,
			this.projectUsersToolStripMenuItem,
			this.canonsToolStripMenuItem,
			this.numberSettingsToolStripMenuItem,
			this.toolStripSeparator1,
			this.showBooksToolStripMenuItem,
			this.createBooksToolStripMenuItem,
			this.copyBooksToolStripMenuItem,
			this.importBooksToolStripMenuItem,
			this.deleteBooksToolStripMenuItem,
			this.toolStripSeparator2,
			this.backupToolStripMenuItem,
			this.exportUsxToolStripMenuItem,
			this.exportRtfToolStripMenuItem,
			this.exportHtmlToolStripMenuItem,
			this.wrapInScriptureBurritoToolStripMenuItem,
			this.createTextBundleToolStripMenuItem,
			this.publishAudioToolStripMenuItem,
			this.toolStripSeparator3,
			this.markPointInHistoryToolStripMenuItem,
			this.projectHistoryToolStripMenuItem,
			this.recentChangesToolStripMenuItem,
			this.toolStripSeparator4,
			this.progressPlanToolStripMenuItem,
			this.assignmentsAndProgressToolStripMenuItem,
			this.progressChartsToolStripMenuItem,
			this.projectHealthToolStripMenuItem,
			this.toolStripSeparator5,
			this.notesListToolStripMenuItem,
			this.shareSavedLayoutsToolStripMenuItem,
			this.startLiveSessionToolStripMenuItem,
			this.createStudyBibleToolStripMenuItem,
			this.updateStudyBibleToolStripMenuItem,
			this.mergeStudyBibleToolStripMenuItem,
			this.deleteProjectToolStripMenuItem});
			this.projectToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.projectToolStripMenuItem.MergeIndex = 2;
			this.projectToolStripMenuItem.Name = "projectToolStripMenuItem";
			this.projectToolStripMenuItem.Text = "Pro&ject";
			this.themeExtender1.SetThemeForeColor(this.projectToolStripMenuItem, "text_normal");
			//
			// projectPropertiesToolStripMenuItem
			//
			this.projectPropertiesToolStripMenuItem.Name = "projectPropertiesToolStripMenuItem";
			this.projectPropertiesToolStripMenuItem.Text = "Project properties...";
			this.themeExtender1.SetThemeForeColor(this.projectPropertiesToolStripMenuItem, "text_normal");
			this.projectPropertiesToolStripMenuItem.Click += new System.EventHandler(this.projectPropertiesToolStripMenuItem_Click);
			//
			// projectUsersToolStripMenuItem
			//
			this.projectUsersToolStripMenuItem.Name = "projectUsersToolStripMenuItem";
			this.projectUsersToolStripMenuItem.Text = "Project users...";
			this.themeExtender1.SetThemeForeColor(this.projectUsersToolStripMenuItem, "text_normal");
			this.projectUsersToolStripMenuItem.Click += new System.EventHandler(this.projectUsersToolStripMenuItem_Click);
			//
			// canonsToolStripMenuItem
			//
			this.canonsToolStripMenuItem.Name = "canonsToolStripMenuItem";
			this.canonsToolStripMenuItem.Text = "Canons...";
			this.themeExtender1.SetThemeForeColor(this.canonsToolStripMenuItem, "text_normal");
			this.canonsToolStripMenuItem.Click += new System.EventHandler(this.canonsToolStripMenuItem_Click);
			//
			// numberSettingsToolStripMenuItem
			//
			this.numberSettingsToolStripMenuItem.Name = "numberSettingsToolStripMenuItem";
			this.numberSettingsToolStripMenuItem.Text = "Number settings...";
			this.themeExtender1.SetThemeForeColor(this.numberSettingsToolStripMenuItem, "text_normal");
			this.numberSettingsToolStripMenuItem.Click += new System.EventHandler(this.numberSettingsToolStripMenuItem_Click);
			//
			// toolStripSeparator1
			//
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			//
			// showBooksToolStripMenuItem
			//
			this.showBooksToolStripMenuItem.Name = "showBooksToolStripMenuItem";
			this.showBooksToolStripMenuItem.Text = "Books...";
			this.themeExtender1.SetThemeForeColor(this.showBooksToolStripMenuItem, "text_normal");
			this.showBooksToolStripMenuItem.Click += new System.EventHandler(this.showBooksToolStripMenuItem_Click);
			//
			// createBooksToolStripMenuItem
			//
			this.createBooksToolStripMenuItem.Name = "createBooksToolStripMenuItem";
			this.createBooksToolStripMenuItem.Text = "Create books...";
			this.themeExtender1.SetThemeForeColor(this.createBooksToolStripMenuItem, "text_normal");
			this.createBooksToolStripMenuItem.Click += new System.EventHandler(this.createBooksToolStripMenuItem_Click);
			//
			// copyBooksToolStripMenuItem
			//
			this.copyBooksToolStripMenuItem.Name = "copyBooksToolStripMenuItem";
			this.copyBooksToolStripMenuItem.Text = "Copy books...";
			this.themeExtender1.SetThemeForeColor(this.copyBooksToolStripMenuItem, "text_normal");
			this.copyBooksToolStripMenuItem.Click += new System.EventHandler(this.copyBooksToolStripMenuItem_Click);
			//
			// importBooksToolStripMenuItem
			//
			this.importBooksToolStripMenuItem.Name = "importBooksToolStripMenuItem";
			this.importBooksToolStripMenuItem.Text = "Import books...";
			this.themeExtender1.SetThemeForeColor(this.importBooksToolStripMenuItem, "text_normal");
			this.importBooksToolStripMenuItem.Click += new System.EventHandler(this.importBooksToolStripMenuItem_Click);
			//
			// deleteBooksToolStripMenuItem
			//
			this.deleteBooksToolStripMenuItem.Name = "deleteBooksToolStripMenuItem";
			this.deleteBooksToolStripMenuItem.Text = "Delete books...";
			this.themeExtender1.SetThemeForeColor(this.deleteBooksToolStripMenuItem, "text_normal");
			this.deleteBooksToolStripMenuItem.Click += new System.EventHandler(this.deleteBooksToolStripMenuItem_Click);
			//
			// toolStripSeparator2
			//
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			//
			// backupToolStripMenuItem
			//
			this.backupToolStripMenuItem.Name = "backupToolStripMenuItem";
			this.backupToolStripMenuItem.Text = "Backup project to file...";
			this.themeExtender1.SetThemeForeColor(this.backupToolStripMenuItem, "text_normal");
			this.backupToolStripMenuItem.Click += new System.EventHandler(this.backupToolStripMenuItem_Click);
			//
			// exportUsxToolStripMenuItem
			//
			this.exportUsxToolStripMenuItem.Name = "exportUsxToolStripMenuItem";
			this.exportUsxToolStripMenuItem.Text = "Export project to USX...";
			this.themeExtender1.SetThemeForeColor(this.exportUsxToolStripMenuItem, "text_normal");
			this.exportUsxToolStripMenuItem.Click += new System.EventHandler(this.exportUsxToolStripMenuItem_Click);
			//
			// exportRtfToolStripMenuItem
			//
			this.exportRtfToolStripMenuItem.Name = "exportRtfToolStripMenuItem";
			this.exportRtfToolStripMenuItem.Text = "Export to RTF...";
			this.themeExtender1.SetThemeForeColor(this.exportRtfToolStripMenuItem, "text_normal");
			this.exportRtfToolStripMenuItem.Click += new System.EventHandler(this.exportRtfToolStripMenuItem_Click);
			//
			// exportHtmlToolStripMenuItem
			//
			this.exportHtmlToolStripMenuItem.Name = "exportHtmlToolStripMenuItem";
			this.exportHtmlToolStripMenuItem.Text = "Export project to HTML...";
			this.themeExtender1.SetThemeForeColor(this.exportHtmlToolStripMenuItem, "text_normal");
			this.exportHtmlToolStripMenuItem.Click += new System.EventHandler(this.exportHtmlToolStripMenuItem_Click);
			//
			// wrapInScriptureBurritoToolStripMenuItem
			//
			this.wrapInScriptureBurritoToolStripMenuItem.Name = "wrapInScriptureBurritoToolStripMenuItem";
			this.wrapInScriptureBurritoToolStripMenuItem.Text = "Wrap (export) project in a Scripture Burrito...";
			this.themeExtender1.SetThemeForeColor(this.wrapInScriptureBurritoToolStripMenuItem, "text_normal");
			this.wrapInScriptureBurritoToolStripMenuItem.Click += new System.EventHandler(this.wrapInScriptureBurritoToolStripMenuItem_Click);
			//
			// createTextBundleToolStripMenuItem
			//
			this.createTextBundleToolStripMenuItem.Name = "createTextBundleToolStripMenuItem";
			this.createTextBundleToolStripMenuItem.Text = "Create text bundle...";
			this.themeExtender1.SetThemeForeColor(this.createTextBundleToolStripMenuItem, "text_normal");
			this.createTextBundleToolStripMenuItem.Click += new System.EventHandler(this.createTextBundleToolStripMenuItem_Click);
			//
			// publishAudioToolStripMenuItem
			//
			this.publishAudioToolStripMenuItem.Name = "publishAudioToolStripMenuItem";
			this.publishAudioToolStripMenuItem.Text = "Publish audio to DBL...";
			this.themeExtender1.SetThemeForeColor(this.publishAudioToolStripMenuItem, "text_normal");
			this.publishAudioToolStripMenuItem.Click += new System.EventHandler(this.publishAudioToolStripMenuItem_Click);
			//
			// toolStripSeparator3
			//
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			//
			// markPointInHistoryToolStripMenuItem
			//
			this.markPointInHistoryToolStripMenuItem.Name = "markPointInHistoryToolStripMenuItem";
			this.markPointInHistoryToolStripMenuItem.Text = "Mark point in project history...";
			this.themeExtender1.SetThemeForeColor(this.markPointInHistoryToolStripMenuItem, "text_normal");
			this.markPointInHistoryToolStripMenuItem.Click += new System.EventHandler(this.markPointInHistoryToolStripMenuItem_Click);
			//
			// projectHistoryToolStripMenuItem
			//
			this.projectHistoryToolStripMenuItem.Name = "projectHistoryToolStripMenuItem";
			this.projectHistoryToolStripMenuItem.Text = "Project history";
			this.themeExtender1.SetThemeForeColor(this.projectHistoryToolStripMenuItem, "text_normal");
			this.projectHistoryToolStripMenuItem.Click += new System.EventHandler(this.projectHistoryToolStripMenuItem_Click);
			//
			// recentChangesToolStripMenuItem
			//
			this.recentChangesToolStripMenuItem.Name = "recentChangesToolStripMenuItem";
			this.recentChangesToolStripMenuItem.Text = "Recent changes";
			this.themeExtender1.SetThemeForeColor(this.recentChangesToolStripMenuItem, "text_normal");
			this.recentChangesToolStripMenuItem.Click += new System.EventHandler(this.recentChangesToolStripMenuItem_Click);
			//
			// toolStripSeparator4
			//
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			//
			// progressPlanToolStripMenuItem
			//
			this.progressPlanToolStripMenuItem.Name = "progressPlanToolStripMenuItem";
			this.progressPlanToolStripMenuItem.Text = "Project plan...";
			this.themeExtender1.SetThemeForeColor(this.progressPlanToolStripMenuItem, "text_normal");
			this.progressPlanToolStripMenuItem.Click += new System.EventHandler(this.progressPlanToolStripMenuItem_Click);
			//
			// assignmentsAndProgressToolStripMenuItem
			//
			this.assignmentsAndProgressToolStripMenuItem.Name = "assignmentsAndProgressToolStripMenuItem";
			this.assignmentsAndProgressToolStripMenuItem.Text = "Assignments and Progress";
			this.themeExtender1.SetThemeForeColor(this.assignmentsAndProgressToolStripMenuItem, "text_normal");
			this.assignmentsAndProgressToolStripMenuItem.Click += new System.EventHandler(this.assignmentsAndProgressToolStripMenuItem_Click);
			//
			// progressChartsToolStripMenuItem
			//
			this.progressChartsToolStripMenuItem.Name = "progressChartsToolStripMenuItem";
			this.progressChartsToolStripMenuItem.Text = "Progress Charts";
			this.themeExtender1.SetThemeForeColor(this.progressChartsToolStripMenuItem, "text_normal");
			this.progressChartsToolStripMenuItem.Click += new System.EventHandler(this.progressChartsToolStripMenuItem_Click);
			//
			// projectHealthToolStripMenuItem
			//
			this.projectHealthToolStripMenuItem.Name = "projectHealthToolStripMenuItem";
			this.projectHealthToolStripMenuItem.Text = "Project Health";
			this.themeExtender1.SetThemeForeColor(this.projectHealthToolStripMenuItem, "text_normal");
			this.projectHealthToolStripMenuItem.Click += new System.EventHandler(this.projectHealthToolStripMenuItem_Click);
			//
			// toolStripSeparator5
			//
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			//
			// notesListToolStripMenuItem
			//
			this.notesListToolStripMenuItem.Name = "notesListToolStripMenuItem";
			this.notesListToolStripMenuItem.Text = "Notes list...";
			this.themeExtender1.SetThemeForeColor(this.notesListToolStripMenuItem, "text_normal");
			this.notesListToolStripMenuItem.Click += new System.EventHandler(this.notesListToolStripMenuItem_Click);
			//
			// shareSavedLayoutsToolStripMenuItem
			//
			this.shareSavedLayoutsToolStripMenuItem.Name = "shareSavedLayoutsToolStripMenuItem";
			this.shareSavedLayoutsToolStripMenuItem.Text = "Share saved layouts...";
			this.themeExtender1.SetThemeForeColor(this.shareSavedLayoutsToolStripMenuItem, "text_normal");
			this.shareSavedLayoutsToolStripMenuItem.Click += new System.EventHandler(this.shareSavedLayoutsToolStripMenuItem_Click);
			//
			// startLiveSessionToolStripMenuItem
			//
			this.startLiveSessionToolStripMenuItem.Name = "startLiveSessionToolStripMenuItem";
			this.startLiveSessionToolStripMenuItem.Text = "Start Paratext Live session";
			this.themeExtender1.SetThemeForeColor(this.startLiveSessionToolStripMenuItem, "text_normal");
			this.startLiveSessionToolStripMenuItem.Click += new System.EventHandler(this.startLiveSessionToolStripMenuItem_Click);
			//
			// createStudyBibleToolStripMenuItem
			//
			this.createStudyBibleToolStripMenuItem.Name = "createStudyBibleToolStripMenuItem";
			this.createStudyBibleToolStripMenuItem.Text = "Create Study Bible additions...";
			this.themeExtender1.SetThemeForeColor(this.createStudyBibleToolStripMenuItem, "text_normal");
			this.createStudyBibleToolStripMenuItem.Click += new System.EventHandler(this.createStudyBibleToolStripMenuItem_Click);
			//
			// updateStudyBibleToolStripMenuItem
			//
			this.updateStudyBibleToolStripMenuItem.Name = "updateStudyBibleToolStripMenuItem";
			this.updateStudyBibleToolStripMenuItem.Text = "Update Study Bible additions...";
			this.themeExtender1.SetThemeForeColor(this.updateStudyBibleToolStripMenuItem, "text_normal");
			this.updateStudyBibleToolStripMenuItem.Click += new System.EventHandler(this.updateStudyBibleToolStripMenuItem_Click);
			//
			// mergeStudyBibleToolStripMenuItem
			//
			this.mergeStudyBibleToolStripMenuItem.Name = "mergeStudyBibleToolStripMenuItem";
			this.mergeStudyBibleToolStripMenuItem.Text = "Merge into a new project...";
			this.themeExtender1.SetThemeForeColor(this.mergeStudyBibleToolStripMenuItem, "text_normal");
			this.mergeStudyBibleToolStripMenuItem.Click += new System.EventHandler(this.mergeStudyBibleToolStripMenuItem_Click);
			//
			// deleteProjectToolStripMenuItem
			//
			this.deleteProjectToolStripMenuItem.Name = "deleteProjectToolStripMenuItem";
			this.deleteProjectToolStripMenuItem.Text = "Delete project...";
			this.themeExtender1.SetThemeForeColor(this.deleteProjectToolStripMenuItem, "text_normal");
			this.deleteProjectToolStripMenuItem.Click += new System.EventHandler(this.deleteProjectToolStripMenuItem_Click);
			//
			// toolsToolStripMenuItem
			//
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.wordListToolStripMenuItem,
			this.biblicalTermsToolStripMenuItem,
			this.interlinearizerToolStripMenuItem,
			this.parallelPassagesToolStripMenuItem,
			this.regexPalToolStripMenuItem,
			this.toolStripSeparator6,
			this.quotationRulesToolStripMenuItem,
			this.scriptureReferenceSettingsToolStripMenuItem,
			this.scriptureReferenceConflictsToolStripMenuItem,
			this.toolStripSeparator7,
			this.insertCrossReferencesToolStripMenuItem,
			this.insertOriginReferencesToolStripMenuItem,
			this.convertProjectToolStripMenuItem,
			this.converterToolStripMenuItem,
			this.createBibleModuleToolStripMenuItem,
			this.customToolsToolStripMenuItem});
			this.toolsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.toolsToolStripMenuItem.MergeIndex = 3;
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Text = "&Tools";
			this.themeExtender1.SetThemeForeColor(this.toolsToolStripMenuItem, "text_normal");
			//
			// wordListToolStripMenuItem
			//
			this.wordListToolStripMenuItem.Name = "wordListToolStripMenuItem";
			this.wordListToolStripMenuItem.Text = "Wordlist";
			this.themeExtender1.SetThemeForeColor(this.wordListToolStripMenuItem, "text_normal");
			this.wordListToolStripMenuItem.Click += new System.EventHandler(this.wordListToolStripMenuItem_Click);
			//
			// biblicalTermsToolStripMenuItem
			//
			this.biblicalTermsToolStripMenuItem.Name = "biblicalTermsToolStripMenuItem";
			this.biblicalTermsToolStripMenuItem.Text = "Biblical Terms";
			this.themeExtender1.SetThemeForeColor(this.biblicalTermsToolStripMenuItem, "text_normal");
			this.biblicalTermsToolStripMenuItem.Click += new System.EventHandler(this.biblicalTermsToolStripMenuItem_Click);
			//
			// interlinearizerToolStripMenuItem
			//
			this.interlinearizerToolStripMenuItem.Name = "interlinearizerToolStripMenuItem";
			this.interlinearizerToolStripMenuItem.Text = "Interlinearizer...";
			this.themeExtender1.SetThemeForeColor(this.interlinearizerToolStripMenuItem, "text_normal");
			this.interlinearizerToolStripMenuItem.Click += new System.EventHandler(this.interlinearizerToolStripMenuItem_Click);
			//
			// parallelPassagesToolStripMenuItem
			//
			this.parallelPassagesToolStripMenuItem.Name = "parallelPassagesToolStripMenuItem";
			this.parallelPassagesToolStripMenuItem.Text = "Parallel Passages";
			this.themeExtender1.SetThemeForeColor(this.parallelPassagesToolStripMenuItem, "text_normal");
			this.parallelPassagesToolStripMenuItem.Click += new System.EventHandler(this.parallelPassagesToolStripMenuItem_Click);
			//
			// regexPalToolStripMenuItem
			//
			this.regexPalToolStripMenuItem.Name = "regexPalToolStripMenuItem";
			this.regexPalToolStripMenuItem.Text = "RegEx Pal";
			this.themeExtender1.SetThemeForeColor(this.regexPalToolStripMenuItem, "text_normal");
			this.regexPalToolStripMenuItem.Click += new System.EventHandler(this.regexPalToolStripMenuItem_Click);
			//
			// toolStripSeparator6
			//
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			//
			// quotationRulesToolStripMenuItem
			//
			this.quotationRulesToolStripMenuItem.Name = "quotationRulesToolStripMenuItem";
			this.quotationRulesToolStripMenuItem.Text = "Quotation rules...";
			this.themeExtender1.SetThemeForeColor(this.quotationRulesToolStripMenuItem, "text_normal");
			this.quotationRulesToolStripMenuItem.Click += new System.EventHandler(this.quotationRulesToolStripMenuItem_Click);
			//
			// scriptureReferenceSettingsToolStripMenuItem
			//
			this.scriptureReferenceSettingsToolStripMenuItem.Name = "scriptureReferenceSettingsToolStripMenuItem";
			this.scriptureReferenceSettingsToolStripMenuItem.Text = "Scripture reference settings...";
			this.themeExtender1.SetThemeForeColor(this.scriptureReferenceSettingsToolStripMenuItem, "text_normal");
			this.scriptureReferenceSettingsToolStripMenuItem.Click += new System.EventHandler(this.scriptureReferenceSettingsToolStripMenuItem_Click);
			//
			// scriptureReferenceConflictsToolStripMenuItem
			//
			this.scriptureReferenceConflictsToolStripMenuItem.Name = "scriptureReferenceConflictsToolStripMenuItem";
			this.scriptureReferenceConflictsToolStripMenuItem.Text = "Scripture reference conflicts...";
			this.themeExtender1.SetThemeForeColor(this.scriptureReferenceConflictsToolStripMenuItem, "text_normal");
			this.scriptureReferenceConflictsToolStripMenuItem.Click += new System.EventHandler(this.scriptureReferenceConflictsToolStripMenuItem_Click);
			//
			// toolStripSeparator7
			//
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			//
			// insertCrossReferencesToolStripMenuItem
			//
			this.insertCrossReferencesToolStripMenuItem.Name = "insertCrossReferencesToolStripMenuItem";
			this.insertCrossReferencesToolStripMenuItem.Text = "Insert cross references...";
			this.themeExtender1.SetThemeForeColor(this.insertCrossReferencesToolStripMenuItem, "text_normal");
			this.insertCrossReferencesToolStripMenuItem.Click += new System.EventHandler(this.insertCrossReferencesToolStripMenuItem_Click);
			//
			// insertOriginReferencesToolStripMenuItem
			//
			this.insertOriginReferencesToolStripMenuItem.Name = "insertOriginReferencesToolStripMenuItem";
			this.insertOriginReferencesToolStripMenuItem.Text = "Insert origin references...";
			this.themeExtender1.SetThemeForeColor(this.insertOriginReferencesToolStripMenuItem, "text_normal");
			this.insertOriginReferencesToolStripMenuItem.Click += new System.EventHandler(this.insertOriginReferencesToolStripMenuItem_Click);
			//
			// convertProjectToolStripMenuItem
			//
			this.convertProjectToolStripMenuItem.Name = "convertProjectToolStripMenuItem";
			this.convertProjectToolStripMenuItem.Text = "Convert project...";
			this.themeExtender1.SetThemeForeColor(this.convertProjectToolStripMenuItem, "text_normal");
			this.convertProjectToolStripMenuItem.Click += new System.EventHandler(this.convertProjectToolStripMenuItem_Click);
			//
			// converterToolStripMenuItem
			//
			this.converterToolStripMenuItem.Name = "converterToolStripMenuItem";
			this.converterToolStripMenuItem.Text = "Converter";
			this.themeExtender1.SetThemeForeColor(this.converterToolStripMenuItem, "text_normal");
			this.converterToolStripMenuItem.Click += new System.EventHandler(this.converterToolStripMenuItem_Click);
			//
			// createBibleModuleToolStripMenuItem
			//
			this.createBibleModuleToolStripMenuItem.Name = "createBibleModuleToolStripMenuItem";
			this.createBibleModuleToolStripMenuItem.Text = "Create Bible module...";
			this.themeExtender1.SetThemeForeColor(this.createBibleModuleToolStripMenuItem, "text_normal");
			this.createBibleModuleToolStripMenuItem.Click += new System.EventHandler(this.createBibleModuleToolStripMenuItem_Click);
			//
			// customToolsToolStripMenuItem
			//
			this.customToolsToolStripMenuItem.Name = "customToolsToolStripMenuItem";
			this.customToolsToolStripMenuItem.Text = "Custom tools";
			this.themeExtender1.SetThemeForeColor(this.customToolsToolStripMenuItem, "text_normal");
			//
			// checkingToolStripMenuItem
			//
			this.checkingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.runBasicChecksToolStripMenuItem,
			this.checklistsToolStripMenuItem,
			this.moduleSpecificationCheckToolStripMenuItem});
			this.checkingToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.checkingToolStripMenuItem.MergeIndex = 4;
			this.checkingToolStripMenuItem.Name = "checkingToolStripMenuItem";
			this.checkingToolStripMenuItem.Text = "Check&ing";
			this.themeExtender1.SetThemeForeColor(this.checkingToolStripMenuItem, "text_normal");
			//
			// runBasicChecksToolStripMenuItem
			//
			this.runBasicChecksToolStripMenuItem.Name = "runBasicChecksToolStripMenuItem";
			this.runBasicChecksToolStripMenuItem.Text = "Run basic checks...";
			this.themeExtender1.SetThemeForeColor(this.runBasicChecksToolStripMenuItem, "text_normal");
			this.runBasicChecksToolStripMenuItem.Click += new System.EventHandler(this.runBasicChecksToolStripMenuItem_Click);
			//
			// checklistsToolStripMenuItem
			//
			this.checklistsToolStripMenuItem.Name = "checklistsToolStripMenuItem";
			this.checklistsToolStripMenuItem.Text = "Checklists";
			this.themeExtender1.SetThemeForeColor(this.checklistsToolStripMenuItem, "text_normal");
			//
			// moduleSpecificationCheckToolStripMenuItem
			//
			this.moduleSpecificationCheckToolStripMenuItem.Name = "moduleSpecificationCheckToolStripMenuItem";
			this.moduleSpecificationCheckToolStripMenuItem.Text = "Bible module specification check";
			this.themeExtender1.SetThemeForeColor(this.moduleSpecificationCheckToolStripMenuItem, "text_normal");
			this.moduleSpecificationCheckToolStripMenuItem.Click += new System.EventHandler(this.moduleSpecificationCheckToolStripMenuItem_Click);
			//
			// Editor
			//
			this.Editor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Editor.Name = "Editor";
			this.Editor.TabIndex = 0;
			//
			// TextForm
			//
			this.ClientSize = new System.Drawing.Size(600, 500);
			this.Controls.Add(this.Editor);
			this.Controls.Add(this.menuStrip1);
			this.Name = "TextForm";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.themeExtender1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
