/*
 * Provides an editor window for one help topic: an HTML text box, with an optional second pane
 * showing either a live preview or the topic properties. Setup must be called after construction
 * to bind the manager and the item. Until then the form holds an empty placeholder item. Typed
 * text goes into the item's Answer, and a restartable timer refreshes the preview. Saving rejects
 * an empty or duplicate title, then inserts or updates the topic through the manager. The static
 * last pane type is shared by all editor windows, so a newly opened window reopens the pane most
 * recently shown.
 */
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Data;
using quavitra;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using HelpSystem.Internal;
using Alert = PtxUtils.Alert;
using Paratext.SubsystemInterfaces;
using PtxUtils.UI.Winforms;

namespace HelpEditor
{
	internal class HelpTopicEditorForm : ParatextWindow, IUpdateMenus
	{
		/// <summary>
		/// This is written by the constructor when a pane is given, by SetState and by DisplayPane.
		/// Setup reads it to reopen that pane.
		/// </summary>
		static TwoPaneViewType lastViewType;
		private bool isNewItem;
		private HelpDataItem currentItem;
		private EditorHelpManager helpManager;
		TopicPropertiesControl propertiesControl;
		TopicPreviewControl previewControl;

		public event Action<IHelpItem> HelpLinkClicked;

		public HelpTopicEditorForm() : base(true)
		{
			InitializeComponent();

			// This placeholder lets SetState write Id and Language and lets the title code run
			// before Setup supplies the real item.
			this.currentItem = new HelpDataItem("", "", "", "");
			var image = new Bitmap(Paratext.Data.Themes.Theme.Current.GetImageInfo("help_browse").GetImage());
			Icon = Icon.FromHandle(image.GetHicon());
			proportionSplitContainer1.SplitterProportion = .50;
			toolStrip1.Renderer = new ThemeToolStripRenderer();
			HtmlZoomHelper.Setup(topicContentBox.HtmlEditorAdaptor);
		}

		public HelpTopicEditorForm(bool isNewItem, TwoPaneViewType twoPaneView = TwoPaneViewType.None) : this()
		{
			this.isNewItem = isNewItem;
			
			if (twoPaneView != TwoPaneViewType.None)
				lastViewType = twoPaneView;
		}

		public void Setup(HelpDataItem helpItem, EditorHelpManager helpManager)
		{
			this.helpManager = helpManager;

			// A new item is edited directly because it is not yet in the manager. An existing one
			// is edited on the copy returned by Clone and only written back through UpdateTopic
			// when it is saved.
			currentItem = isNewItem ? helpItem : helpItem.Clone();

			// This is unsubscribed in Dispose, which relies on helpManager having been set here.
			helpManager.HelpItemChanged += HelpManager_HelpItemChanged;

			if (lastViewType != TwoPaneViewType.None)
			{
				// Focus moves to the title field only for a new topic that opens on the Properties
				// pane, so the user can name it first.
				DisplayPane(lastViewType, stealFocus: isNewItem && lastViewType == TwoPaneViewType.Properties);
			}
		}

		public string LoadedTopicId { get { return currentItem.Id; } }

		public string LoadedTopicLanguage { get { return currentItem.Language; } }

		public bool IsNewItem { get { return isNewItem; } }

		/// <summary>
		/// The item's changed flag is cleared by SaveInternal after a successful save and by Delete
		/// before it closes the window.
		/// </summary>
		private bool IsModified { get { return currentItem.IsChanged; } }

		public override void UpdateWindowTitle()
		{
			// For example, an edited topic titled "Intro" shows "* Intro", and an unedited topic
			// with no title shows "Untitled".
			Text = (IsModified ? "* " : "") + (string.IsNullOrEmpty(currentItem.Question) ? "Untitled" : currentItem.Question);
		}

		public override void Save()
		{
			SaveInternal();
		}

		public override ScrText ScriptureText { get { return null; } }

		/// <summary>
		/// Returning true lets the close go ahead. No discards the edits and returns true. Cancel,
		/// or a Yes whose save is rejected for its title, returns false and keeps the window open.
		/// </summary>
		public override bool PrepareToClose()
		{
			if (!IsModified)
			{
				return true;
			}

			// Make sure help editor isn't hidden by parent form being active when switching
			// projects etc.
			MakeActive();

			var result = Alert.Show(this, "The help topic \"" + currentItem.Question + "\" has changed, do you wish to save it?\n"
				+ "Yes to save, No to undo all changes, Cancel to cancel the operation.",
				"Save Edits", AlertButtons.YesNoCancel, AlertLevel.Warning);

			switch (result)
			{
				case AlertResult.Cancel:
					return false;
				case AlertResult.Yes:
					if (!SaveInternal())
					{
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Only the toolbar button that is checked decides which pane is recorded. When both are
		/// unchecked, the pane is None.
		/// </summary>
		protected override ParatextWindowMemento CreateMementoInternal()
		{
			var memento = new HelpTopicEditorFormMemento();
			memento.SaveLocation(this);
			memento.currentItemId = currentItem.Id;
			memento.currentItemLanguage = currentItem.Language;
			memento.isNewItem = isNewItem;

			if (toolStripPreviewButton.Checked)
				memento.openPane = TwoPaneViewType.Preview;
			else if(toolStripTopicPropertiesButton.Checked)
				memento.openPane = TwoPaneViewType.Properties;
			else
				memento.openPane = TwoPaneViewType.None;

			memento.SplitterProportion = proportionSplitContainer1.SplitterProportion;

			return memento;
		}

		/// <summary>
		/// Only Id and Language are put into the placeholder item. The static lastViewType is set
		/// here so that a later Setup reopens the saved pane. The cast requires a
		/// HelpTopicEditorFormMemento.
		/// </summary>
		protected override void SetState(ParatextWindowMemento memento)
		{
			var memento_shown = (HelpTopicEditorFormMemento)memento;
			memento.RestoreLocation(this);
			currentItem.Id = memento_shown.currentItemId;
			currentItem.Language = memento_shown.currentItemLanguage;
			isNewItem = memento_shown.isNewItem;
			lastViewType = memento_shown.openPane;
			proportionSplitContainer1.SplitterProportion = memento_shown.SplitterProportion;
		}


		protected override void LoadMemento(ParatextWindowMemento memento)
		{
		}

		public void UpdateMenuStatus()
		{
		}

		void saveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Save();
		}

		void deleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Delete();
		}

		private void closeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The editor is filled only when the form is shown, after Setup has replaced the
		/// placeholder with the real item.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			if (currentItem == null)
				return;
			topicContentBox.Text = currentItem.Answer;
		}


		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only a close started by the user asks about unsaved edits. Cancel is set before the
			// base call so the base handling sees it.
			if (e.CloseReason == CloseReason.UserClosing && !PrepareToClose())
			{
				e.Cancel = true;
			}

			base.OnFormClosing(e);
		}


		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (e.CloseReason == CloseReason.FormOwnerClosing) {
				// When closed when the parent form is closing, then this is supporting Help Editor's normal
				// window Restore functionality. So don't save off this item to the "recently closed" settings
				// list as it'll get removed again by the application when the editor is restored.
				return;
			}

			// A close for any other reason adds the topic's link to the recently closed settings
			// list.
			HelpEditorUtils.UpdateRecentlyClosedList(currentItem.TranslationLink);

			base.OnFormClosed(e);
		}

		private void toolStripPreviewButton_Click(object sender, EventArgs e)
		{
			// The two toolbar buttons act as toggles. Clicking the button of the pane already
			// shown collapses it instead of reshowing it.
			if (toolStripPreviewButton.Checked)
			{
				CloseSecondPane();
				return;
			}
			DisplayPane(TwoPaneViewType.Preview);
		}

		private void toolStripTopicPropertiesButton_Click(object sender, EventArgs e)
		{
			if (toolStripTopicPropertiesButton.Checked)
			{
				CloseSecondPane();
				return;
			}
			DisplayPane(TwoPaneViewType.Properties);
		}

		private void topicContentBox_TextChanged(object sender, EventArgs e)
		{
			if (currentItem == null)
				return;

			currentItem.Answer = topicContentBox.Text;

			// Start a timer to handle displaying the live preview after a short delay.
			timerTextChanged.Stop();  
			timerTextChanged.Start();

			// Reflect that this item has been changed by showing * in the title.
			UpdateWindowTitle();
		}

		private void timerTextChanged_Tick(object sender, EventArgs e)
		{
			// Stopping the timer here makes each burst of typing give exactly one refresh. Nothing
			// is shown if the preview pane was never opened.
			timerTextChanged.Stop();

			if (previewControl != null)
			{
				previewControl.HelpItemToShow = currentItem;
			}
		}

		private void PreviewControl_HelpLinkClicked(IHelpItem item)
		{
			HelpLinkClicked?.Invoke(item);
		}

		private void HelpManager_HelpItemChanged(IHelpItem helpItem)
		{
			// ignore changes to current item
			if (helpItem.Id == currentItem.Id)
				return;

			// Update the preview pane as links may have changed
			// (e.g. when another topic's name has changed).
			if (previewControl != null)
			{
				// The same item is assigned again so that the preview is shown anew after another
				// topic changes.
				previewControl.HelpItemToShow = currentItem;
			}
		}

		/// <summary>
		/// Returns true when there is nothing to save or the save succeeds. Returns false when the
		/// title is empty or matches another topic's title, so PrepareToClose keeps the window
		/// open.
		/// </summary>
		private bool SaveInternal()
		{
			if (!IsModified)
			{
				return true;
			}

			// Titles are compared after NormalizeSpaces and without regard to case, so "Intro" and
			// "INTRO" clash. Topics with the same Id are excluded so the stored copy of this topic
			// does not count as a duplicate.
			var isDuplicateTitle = string.IsNullOrEmpty(currentItem.Question) || helpManager.DataSet.Any(
				    hi => hi.Id != currentItem.Id
				          && string.Equals(StringUtils.NormalizeSpaces(hi.Question), StringUtils.NormalizeSpaces(currentItem.Question), StringComparison.OrdinalIgnoreCase));
			if (isDuplicateTitle)
			{
				// Make sure Properties pane is open
				DisplayPane(TwoPaneViewType.Properties, stealFocus: true);
				propertiesControl.MarkTopicTitleError();
				return false;
			}

			// After the first insert, isNewItem becomes false, so later saves call UpdateTopic
			// instead of inserting again.
			if (isNewItem)
				helpManager.InsertTopic(currentItem);
			else
				helpManager.UpdateTopic(this.currentItem);
			currentItem.ClearChangedFlag();
			isNewItem = false;

			// The properties control is null if its pane has never been opened.
			propertiesControl?.DisplayCurrentItem();
			UpdateWindowTitle();

			return true;
		}

		private void Delete()
		{
			// Make sure help editor isn't hidden by parent form being active when switching
			// projects etc.
			MakeActive();

			if (CustomDualButtonForm.Show(this, "Delete help topic: \n    " + currentItem.Question, "Delete", "Delete", "Cancel",
				AlertLevel.Warning, new CustomDualButtonFormOptions { DefaultButton = AlertDefaultButton.Cancel }) == DialogResult.Yes)
			{
				// A new item was never inserted into the manager, so there is nothing there to
				// delete.
				if (!isNewItem)
				{
					helpManager.DeleteTopic(currentItem);
				}
				// Clearing the flag before Close stops PrepareToClose from offering to save the
				// topic that was just deleted.
				currentItem.ClearChangedFlag();
				Close();
			}
		}

		private void CloseSecondPane()
		{
			// This leaves lastViewType unchanged, so windows opened later still show the last pane
			// used.
			proportionSplitContainer1.Panel2Collapsed = true;
			toolStripPreviewButton.Checked = false;
			toolStripTopicPropertiesButton.Checked = false;
		}

		/// <summary>
		/// Only one of the two panes shows at a time in Panel2. Each control is created on first
		/// use and reused afterwards. If the requested pane is already shown, the method returns at
		/// once, and stealFocus has no effect.
		/// </summary>
		private void DisplayPane(TwoPaneViewType viewType, bool stealFocus = false)
		{
			if (viewType == TwoPaneViewType.None)
			{
				throw new ArgumentException("None is not valid");
			}

			if (viewType == TwoPaneViewType.Preview)
			{
				if (toolStripPreviewButton.Checked)
					return;
				toolStripPreviewButton.Checked = true;
				toolStripTopicPropertiesButton.Checked = false;

				if (previewControl == null)
				{
					previewControl = new TopicPreviewControl(helpManager);
					previewControl.HelpLinkClicked += PreviewControl_HelpLinkClicked;
				}
				proportionSplitContainer1.Panel2Collapsed = false;
				proportionSplitContainer1.Panel2.Controls.Clear();
				proportionSplitContainer1.Panel2.Controls.Add(previewControl);
				previewControl.Dock = DockStyle.Fill;
				// The preview is given the current item each time it is shown, so it reflects the
				// latest edits.
				previewControl.HelpItemToShow = currentItem;
			}
			else
			{
				if (toolStripTopicPropertiesButton.Checked)
					return;
				toolStripTopicPropertiesButton.Checked = true;
				toolStripPreviewButton.Checked = false;

				if (propertiesControl == null)
				{
					// The properties control is built with the item that is current at that moment
					// and is kept for the life of the window.
					propertiesControl = new TopicPropertiesControl(this, currentItem, helpManager);
				}
				proportionSplitContainer1.Panel2Collapsed = false;
				proportionSplitContainer1.Panel2.Controls.Clear();
				proportionSplitContainer1.Panel2.Controls.Add(propertiesControl);
				propertiesControl.Dock = DockStyle.Fill;
				if (stealFocus)
				{
					topicContentBox.HtmlEditorAdaptor.Perform(() =>
					{
						// make sure this runs after the event queue got flushed, so the html editor won't get focus afterwards
						ProgressUtils.InvokeLaterOnUIThread(()=> propertiesControl.FocusTitleField());
					});
				}
			}

			// This records the pane for the static setting that Setup reads in new windows.
			lastViewType = viewType;
		}

		#region IDisposable implementation

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				// Removing the handler keeps the manager from calling into a disposed form.
				helpManager.HelpItemChanged -= HelpManager_HelpItemChanged;
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private Paratext.Base.Themes.ThemeExtender theme;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripSaveButton;
		private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
		/// <summary>
		/// Panel2 holds the second pane. It starts collapsed and is filled by DisplayPane.
		/// </summary>
		private PtxUtils.UI.Winforms.ProportionSplitContainer proportionSplitContainer1;
		private Paratext.Base.Themes.ToolStripToggleButton toolStripTopicPropertiesButton;
		private Paratext.Base.Themes.ToolStripToggleButton toolStripPreviewButton;
		/// <summary>
		/// This timer delays preview refreshes. Its 1000 ms interval is set in InitializeComponent,
		/// and it is restarted on each text change.
		/// </summary>
		private System.Windows.Forms.Timer timerTextChanged;
		private quavitra.HtmlTextBox topicContentBox;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpTopicEditorForm));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.proportionSplitContainer1 = new PtxUtils.UI.Winforms.ProportionSplitContainer();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripSaveButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripTopicPropertiesButton = new Paratext.Base.Themes.ToolStripToggleButton();
			this.toolStripPreviewButton = new Paratext.Base.Themes.ToolStripToggleButton();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.timerTextChanged = new System.Windows.Forms.Timer(this.components);
			this.topicContentBox = new quavitra.HtmlTextBox();
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.proportionSplitContainer1)).BeginInit();
			this.proportionSplitContainer1.Panel1.SuspendLayout();
			this.proportionSplitContainer1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.topicContentBox)).BeginInit();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(800, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			this.theme.SetThemeForeColor(this.menuStrip1, "text_normal");
			this.menuStrip1.Visible = false;
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.closeToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			this.theme.SetThemeForeColor(this.fileToolStripMenuItem, "text_normal");
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.saveToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
			this.saveToolStripMenuItem.Text = "Save";
			this.theme.SetThemeForeColor(this.saveToolStripMenuItem, "text_normal");
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
			this.deleteToolStripMenuItem.Text = "Delete...";
			this.theme.SetThemeForeColor(this.deleteToolStripMenuItem, "text_normal");
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
			// 
			// closeToolStripMenuItem
			// 
			this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
			this.closeToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
			this.closeToolStripMenuItem.Text = "Close";
			this.theme.SetThemeForeColor(this.closeToolStripMenuItem, "text_normal");
			this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
			// 
			// proportionSplitContainer1
			// 
			this.proportionSplitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.proportionSplitContainer1.Location = new System.Drawing.Point(0, 25);
			this.proportionSplitContainer1.Name = "proportionSplitContainer1";
			// 
			// proportionSplitContainer1.Panel1
			// 
			this.proportionSplitContainer1.Panel1.Controls.Add(this.topicContentBox);
			this.theme.SetThemeForeColor(this.proportionSplitContainer1.Panel1, "text_normal");
			this.theme.SetThemeForeColor(this.proportionSplitContainer1.Panel2, "text_normal");
			this.proportionSplitContainer1.Panel2Collapsed = true;
			this.proportionSplitContainer1.Panel2MinSize = 0;
			this.proportionSplitContainer1.Size = new System.Drawing.Size(800, 425);
			this.proportionSplitContainer1.SplitterDistance = 266;
			this.proportionSplitContainer1.TabIndex = 4;
			this.theme.SetThemeForeColor(this.proportionSplitContainer1, "text_normal");
			// 
			// toolStrip1
			// 
			this.toolStrip1.AllowMerge = false;
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSaveButton,
            this.toolStripTopicPropertiesButton,
            this.toolStripPreviewButton});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(800, 25);
			this.toolStrip1.Stretch = true;
			this.toolStrip1.TabIndex = 2;
			this.theme.SetThemeForeColor(this.toolStrip1, "text_normal");
			// 
			// toolStripSaveButton
			// 
			this.toolStripSaveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripSaveButton.Name = "toolStripSaveButton";
			this.toolStripSaveButton.Size = new System.Drawing.Size(23, 22);
			this.toolStripSaveButton.Text = "Save topic";
			this.toolStripSaveButton.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
			this.theme.SetThemeForeColor(this.toolStripSaveButton, "text_normal");
			this.theme.SetThemeImage(this.toolStripSaveButton, "save");
			// 
			// toolStripTopicPropertiesButton
			// 
			this.toolStripTopicPropertiesButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripTopicPropertiesButton.CheckedBackColorName = "background_dark_bluer";
			this.toolStripTopicPropertiesButton.DisabledImage = null;
			this.toolStripTopicPropertiesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripTopicPropertiesButton.HoverImage = null;
			this.toolStripTopicPropertiesButton.Image = ((System.Drawing.Image)(resources.GetObject("toolStripTopicPropertiesButton.Image")));
			this.toolStripTopicPropertiesButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripTopicPropertiesButton.Name = "toolStripTopicPropertiesButton";
			this.toolStripTopicPropertiesButton.Size = new System.Drawing.Size(23, 22);
			this.toolStripTopicPropertiesButton.Text = "Show topic properties";
			this.theme.SetThemeForeColor(this.toolStripTopicPropertiesButton, "text_normal");
			this.theme.SetThemeImage(this.toolStripTopicPropertiesButton, "metadata");
			this.toolStripTopicPropertiesButton.ToolTipText = "Topic properties";
			this.toolStripTopicPropertiesButton.Click += new System.EventHandler(this.toolStripTopicPropertiesButton_Click);
			// 
			// toolStripPreviewButton
			// 
			this.toolStripPreviewButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripPreviewButton.CheckedBackColorName = "background_dark_bluer";
			this.toolStripPreviewButton.DisabledImage = null;
			this.toolStripPreviewButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripPreviewButton.HoverImage = null;
			this.toolStripPreviewButton.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPreviewButton.Image")));
			this.toolStripPreviewButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripPreviewButton.Name = "toolStripPreviewButton";
			this.toolStripPreviewButton.Size = new System.Drawing.Size(23, 22);
			this.toolStripPreviewButton.Text = "Show preview";
			this.theme.SetThemeForeColor(this.toolStripPreviewButton, "text_normal");
			this.theme.SetThemeImage(this.toolStripPreviewButton, "preview");
			this.toolStripPreviewButton.ToolTipText = "Preview";
			this.toolStripPreviewButton.Click += new System.EventHandler(this.toolStripPreviewButton_Click);
			// 
			// timerTextChanged
			// 
			this.timerTextChanged.Interval = 1000;
			this.timerTextChanged.Tick += new System.EventHandler(this.timerTextChanged_Tick);
			// 
			// topicContentBox
			// 
			this.topicContentBox.AcceptsReturn = false;
			this.topicContentBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.topicContentBox.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.topicContentBox.FontFeatures = null;
			this.topicContentBox.IsTextWrapped = true;
			this.topicContentBox.Location = new System.Drawing.Point(0, 0);
			this.topicContentBox.MaxLength = 2147483647;
			this.topicContentBox.Multiline = true;
			this.topicContentBox.Name = "topicContentBox";
			this.topicContentBox.ReadOnly = false;
			this.topicContentBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.topicContentBox.SelectionLength = 0;
			this.topicContentBox.SelectionStart = 0;
			this.topicContentBox.Size = new System.Drawing.Size(800, 425);
			this.topicContentBox.TabIndex = 4;
			this.topicContentBox.Title = null;
			this.topicContentBox.TextChanged += new System.EventHandler(this.topicContentBox_TextChanged);
			// 
			// HelpTopicEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 450);
			this.Controls.Add(this.proportionSplitContainer1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "HelpTopicEditorForm";
			this.Text = "HelpTopicEditorForm";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.proportionSplitContainer1.Panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.proportionSplitContainer1)).EndInit();
			this.proportionSplitContainer1.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.topicContentBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
