/*
 * Keeps four ordered lists of Logos resource names (Hebrew, Greek, Syriac, English) and sends a
 * typed keyword to the resource selected in the current list. The form's Tag string names the
 * active list: GetListBox maps it to a ListBox, and the Add, Edit, Delete, Up, Down and Go
 * handlers all work on that list. The tab control and the Activated handler keep Tag and the
 * selected tab in step, and UpdateForm resets the keyword box's text, font and ScrText for that
 * tab. Lists are loaded from modSLT.gLogos in the constructor and written back and saved when the
 * form closes; if gLogos is null, the lists stay empty and nothing is saved.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PtxUtils.UI;
using Paratext.Base;
using Paratext.Data;

namespace Paratext.SourceLanguageTools
{
    public class LibronixForm : Form
    {
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.Button buttonClose;
        internal ParatextTabControl TabControl1;
        internal TabPage tabHebrew;
        internal TabPage tabGreek;
        internal System.Windows.Forms.ListBox lstResourcesHebrew;
        internal System.Windows.Forms.ListBox lstResourcesGreek;
        internal TabPage tabSyriac;
        internal System.Windows.Forms.ListBox lstResourcesSyriac;
        internal TabPage tabEnglish;
        internal System.Windows.Forms.ListBox lstResourcesEnglish;
        internal System.Windows.Forms.Button buttonAdd;
        internal System.Windows.Forms.Button buttonEdit;
        internal System.Windows.Forms.Button buttonDelete;
        internal System.Windows.Forms.Button buttonUp;
        internal System.Windows.Forms.Button buttonDown;
        internal System.Windows.Forms.Button buttonGo;
        internal System.Windows.Forms.Label Label1;
        /// <summary>
        /// Single-line keyword entry box; its trimmed text is the search keyword GoLibronix sends,
        /// and UpdateForm swaps its font and ScrText per tab.
        /// </summary>
        internal Paratext.Base.ScriptureEditor.HtmlScrTextBox rtf;
        private Paratext.Base.Themes.ThemeExtender theme;

        public LibronixForm()
        {
            //
            // Required for Windows Form Designer support
            //
            this.FormClosing += new FormClosingEventHandler(this.frmLibronix_FormClosing);
            InitializeComponent();

            // localization
            NetLoc.ParatextLocalizer.Ctrl((Control)this);
            
            // Must follow InitializeComponent, because the list boxes it fills are created there.
            PopulateControls();
            // The Activated handler is attached only after rtf reports ready, so UpdateForm (which
            // sets rtf's ScrText, text and font) first runs on a usable control; the direct call
            // applies the tab chosen by Tag once without waiting for another activation.
            this.rtf.AfterControlReady += (sender, args) =>
            {
                this.frmLibronix_Activated(this, EventArgs.Empty);
                this.Activated += this.frmLibronix_Activated;
            };
        }

        /// <summary>
        /// Sets OK although the designer gives this button DialogResult Cancel; since it is also
        /// the form's CancelButton, pressing Escape clicks it and runs this handler too.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
			this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonGo_Click(object sender, EventArgs e)
        {
            GoLibronix();
        }

		/// <summary>
		/// Returns null for any tag other than the four list codes, for example "ARM" before the
		/// Activated handler rewrites it to "HEB"; every caller returns on null.
		/// </summary>
		private System.Windows.Forms.ListBox GetListBox(string tag)
		{
			switch (tag)
			{
				case "HEB":
					return lstResourcesHebrew;
				case "GRK":
					return lstResourcesGreek;
				case "SYR":
					return lstResourcesSyriac;
				case "ENG":
					return lstResourcesEnglish;
			}
			return null;
		}

		private void GoLibronix()
		{
			// Only "ENG" reaches the language switch without changing this, since other tags
			// return at the null list check.
			string langId = "en";

			// First find ListBox that holds Bible sources for this resource type
			System.Windows.Forms.ListBox listBox = GetListBox((string)this.Tag);
			if (listBox == null)
				return;

			// Without a selected resource there is nothing to look up, so focus just goes back to
			// the keyword box.
			if (listBox.Items.Count == 0 || listBox.SelectedIndex == -1)
			{
				this.rtf.Select();
				return;
			}

			// Get LexResource name for the resource type:
			string resourceName = (string)listBox.SelectedItem;

			// Get focus keyword and any leading or trailing spaces:
			string focusKeyword = this.rtf.Text;
			focusKeyword = focusKeyword.Trim();

			// Convert into ASCI keyword
			switch ((string)this.Tag)
			{
				case "HEB":
					focusKeyword = PtxUtils.StringUtils.ConvertHebrew2Beta(focusKeyword);
					langId = "he";
					break;
				case "GRK":
					focusKeyword = PtxUtils.StringUtils.ConvertGreek2Beta(focusKeyword);
					langId = "el";
					break;
				case "SYR":
					focusKeyword = PtxUtils.StringUtils.ConvertSyriac2Beta(focusKeyword);
					langId = "sy";
					break;
				case "ENG":
					langId = "en";
					break;
			}

			// 2 - Look up resource in the Logos program

			if (!string.IsNullOrEmpty(resourceName) && !string.IsNullOrEmpty(focusKeyword))
			{
				// Runs only when both name and keyword are non-empty; a keyword of only spaces
				// trims to empty and falls through to refocusing the box.
				modSLT.SetLibronixDBaseFocus(resourceName, focusKeyword, langId);
				return;
			}

			this.rtf.Select();
		}

        private void buttonAdd_Click(object sender, EventArgs e)
        {
			// A cancelled input box can return null, which is turned into an empty string so the
			// trim and empty check below end the add.
			string sData = Paratext.Base.CommonForms.InputBoxForm.Show(null, NetLoc.Localizer.Str("LibronixForm_1", "Give name of new resource:"), NetLoc.Localizer.Str("LibronixForm_2", "Add Logos Resource"), "") ?? string.Empty;
			sData = sData.Trim();
			if (string.IsNullOrEmpty(sData))
				return;

			System.Windows.Forms.ListBox listBox = GetListBox((string)this.Tag);
			if (listBox == null)
				return;

			// Duplicates are checked without regard to case, so "bhs" is rejected when "BHS" is
			// already listed.
			if (listBox.Items.Count > 0)
            {
                // After the loop, i equals Items.Count only when no match caused a break, which
                // the test below relies on.
                ushort i;
                for (i = 0; (i <= (listBox.Items.Count - 1)); i++)
                {
					if (sData.ToLower() == listBox.Items[i].ToString().ToLower())
                    {
						PtxUtils.Alert.Show(NetLoc.Localizer.Str("LibronixForm_3", "This resource has been listed already!"), NetLoc.Localizer.Str("LibronixForm_4", "Add Logos Resources"), PtxUtils.AlertButtons.OK);
                        break;
                    }
                }
				// Adds and selects the name only when the loop ran to the end without finding a
				// match.
				if (i == listBox.Items.Count)
				{
					listBox.Items.Add(sData);
					listBox.SelectedIndex = listBox.Items.IndexOf(sData);
				}
            }
            else
            {
				listBox.Items.Add(sData);
				listBox.SelectedIndex = listBox.Items.IndexOf(sData);
            }

			listBox.Select();
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
			System.Windows.Forms.ListBox listBox = GetListBox((string)this.Tag);
			if (listBox == null)
				return;

			if (listBox.Items.Count == 0)
            {
				listBox.Select();
                return;
            }
			if (listBox.SelectedIndex == -1)
            {
				listBox.Select();
                return;
            }
			// Picks the item that takes the deleted item's place. With A, B, C: deleting C (index
			// 2) selects B at index 1; deleting B (index 1) moves C to index 1 and selects it.
			// Deleting the only item leaves an empty list with no selection.
			int nPos = listBox.SelectedIndex;
			if (nPos == (listBox.Items.Count - 1))
            {
                // last item
				listBox.Items.RemoveAt(nPos);
				if (listBox.Items.Count > 0)
                {
                    if (nPos > 0)
                    {
						listBox.SelectedIndex = nPos - 1;
                    }
                    else
                    {
						listBox.SelectedIndex = 0;
                    }
                }
            }
            else
            {
				listBox.Items.RemoveAt(nPos);
				listBox.SelectedIndex = nPos;
            }

			listBox.Select();
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
			System.Windows.Forms.ListBox listBox = GetListBox((string)this.Tag);
			if (listBox == null)
				return;

			if (listBox.Items.Count == 0)
            {
				listBox.Select();
                return;
            }
			if (listBox.SelectedIndex == -1)
            {
				listBox.Select();
                return;
            }

			string sData = (string)listBox.SelectedItem;
			sData = Paratext.Base.CommonForms.InputBoxForm.Show(null, NetLoc.Localizer.Str("LibronixForm_5", "Edit resource:"), NetLoc.Localizer.Str("LibronixForm_6", "Edit Logos Resource"), sData);
			// Cancelling the dialog (null) or entering only spaces leaves the item unchanged.
			if (sData == null || (sData = sData.Trim()) == "")
            {
				listBox.Select();
                return;
            }
			// The comparison is case-sensitive, so a change of case alone still replaces the item.
			if (sData != (string)listBox.SelectedItem)
            {
				listBox.Items[listBox.SelectedIndex] = sData;
            }

			listBox.Select();
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
			System.Windows.Forms.ListBox listBox = GetListBox((string)this.Tag);
			if (listBox == null)
				return;

			if (listBox.Items.Count == 0)
            {
				listBox.Select();
                return;
            }
			if (listBox.SelectedIndex == -1)
            {
				listBox.Select();
                return;
            }
			// The last item cannot move further down.
			if (listBox.SelectedIndex == (listBox.Items.Count - 1))
            {
				listBox.Select();
                return;
            }

			// Moves the item by removing it and reinserting it one slot later: with A, B, C and A
			// selected, the list becomes B, A, C and A stays selected at index 1.
			int nPos = listBox.SelectedIndex;
			string sData = (string)listBox.SelectedItem;
			listBox.Items.RemoveAt(nPos);
			listBox.Items.Insert(nPos + 1, sData);
			listBox.SelectedIndex = listBox.Items.IndexOf(sData);

			listBox.Select();
        }

        private void ButtonUp_Click(object sender, EventArgs e)
        {
			System.Windows.Forms.ListBox listBox = GetListBox((string)this.Tag);
			if (listBox == null)
				return;

			if (listBox.Items.Count == 0)
            {
				listBox.Select();
                return;
            }
			// Covers both no selection (-1) and the first item, which cannot move further up.
			if (listBox.SelectedIndex <= 0)
            {
				listBox.Select();
                return;
            }

			int nPos = listBox.SelectedIndex;
			string sData = (string)listBox.SelectedItem;
			listBox.Items.RemoveAt(nPos);
			listBox.Items.Insert(nPos - 1, sData);
			listBox.SelectedIndex = listBox.Items.IndexOf(sData);

			listBox.Select();
        }

        private void frmLibronix_Activated(object sender, EventArgs e)
        {
            // Tags outside the four list codes are accepted here. ARM opens the Hebrew tab, and
            // LXX and DC open the Greek tab. Any other tag does nothing. Tag is set to the tab's
            // own code here, so it matches the list whether or not the tab actually changes.
            switch ((string)this.Tag)
            {
                case "HEB":
                case "ARM":
                    this.Tag = "HEB";
                    this.TabControl1.SelectTab(0);
                    UpdateForm();
                    break;
                case "GRK":
                case "LXX":
                case "DC":
                    this.Tag = "GRK";
                    this.TabControl1.SelectTab(1);
                    UpdateForm();
                    break;
                // "SYR" and "ENG" already match their list codes, so Tag is left as is. When
                // SelectTab actually changes the tab, TabControl1_SelectedIndexChanged also runs
                // UpdateForm; the direct call covers a tab that is already selected.
                case "SYR":
                    this.TabControl1.SelectTab(2);
                    UpdateForm();
                    break;
                case "ENG":
                    this.TabControl1.SelectTab(3);
                    UpdateForm();
                    break;
            }
        }

        /// <summary>
        /// Tab indices 0 to 3 follow the order tabs are added in InitializeComponent: Hebrew,
        /// Greek, Syriac, English.
        /// </summary>
        private void TabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (this.TabControl1.SelectedIndex)
            {
                case 0:
                    this.Tag = "HEB";
                    UpdateForm();
                    break;
                case 1:
                    this.Tag = "GRK";
                    UpdateForm();
                    break;
                case 2:
                    this.Tag = "SYR";
                    UpdateForm();
                    break;
                case 3:
                    this.Tag = "ENG";
                    UpdateForm();
                    break;
            }
        }

        /// <summary>
        /// A null Hebrew font is taken to mean the source texts and fonts were never set up, so
        /// both are loaded before any font is used below.
        /// </summary>
        private void UpdateForm()
        {
            // ensure font is defined
            if (SearchModule.gHebrewFont == null)
            {
                // if defining fonts hasn't happened yet, do it now
                SearchModule.InitializeSourceTexts(false);
                SearchModule.LoadFontSettings();
            }

            // load the HTMLTextBoxes with the correct font info
            switch ((string)Tag)
            {
                case "HEB":
                case "ARM":
                    rtf.ScrText = new ResourceScrText("HEB", Paratext.Data.Users.RegistrationInfo.DefaultUser, new Paratext.Base.ProjectFileAccess.ParatextZippedResourcePasswordProvider());
                    rtf.Text = "";
                    rtf.Font = SearchModule.gHebrewFont;

                    // message may not be empty if it is called from another program
                    rtf.Text = null;
                    // The first resource is selected each time a tab is shown, so any earlier
                    // selection in that list is replaced.
                    if (lstResourcesHebrew.Items.Count > 0)
                    {
                        // select first item
                        lstResourcesHebrew.SelectedIndex = 0;
                    }
                    break;
                case "LXX":
                case "GRK":
                case "DC":
                    rtf.ScrText = new ResourceScrText("GRK", Paratext.Data.Users.RegistrationInfo.DefaultUser, new Paratext.Base.ProjectFileAccess.ParatextZippedResourcePasswordProvider());
                    rtf.Text = "";
                    rtf.Font = SearchModule.gGreekFont;

                    // message may not be empty if it is called from another program
                    rtf.Text = null;
                    if (lstResourcesGreek.Items.Count > 0)
                    {
                        // select first item
                        lstResourcesGreek.SelectedIndex = 0;
                    }
                    break;
                case "SYR":
                    rtf.ScrText = new ResourceScrText("SYR", Paratext.Data.Users.RegistrationInfo.DefaultUser, new Paratext.Base.ProjectFileAccess.ParatextZippedResourcePasswordProvider());
                    rtf.Text = "";
                    rtf.Font = SearchModule.gSyriacFont;

                    // message may not be empty if it is called from another program
                    rtf.Text = null;
                    if (lstResourcesSyriac.Items.Count > 0)
                    {
                        // select first item
                        lstResourcesSyriac.SelectedIndex = 0;
                    }
                    break;
                // Handles "ENG" and any other tag: no ScrText, the standard font, and the English
                // list.
                default:
                    rtf.ScrText = null;
                    rtf.Text = "";
                    rtf.Font = SearchModule.gStandardFont;
                    // message may not be empty if it is called from another program
                    rtf.Text = null;
                    if (lstResourcesEnglish.Items.Count > 0)
                    {
                        // select first item
                        lstResourcesEnglish.SelectedIndex = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears all four lists before filling them; the English tab is filled from the "OTHER"
        /// key of gLogos.
        /// </summary>
        private void PopulateControls()
        {
            lstResourcesHebrew.Items.Clear();
            lstResourcesGreek.Items.Clear();
            lstResourcesSyriac.Items.Clear();
            lstResourcesEnglish.Items.Clear();

			// With no Logos data object the lists stay empty, and the closing handler saves
			// nothing.
			if (modSLT.gLogos == null)
					return;

			System.Collections.Generic.List<string> items = modSLT.gLogos.GetResourcesSourceTexts("HEB");
			if ((items != null) && (items.Count > 0))
				foreach (string item in items)
					lstResourcesHebrew.Items.Add(item);

			items = modSLT.gLogos.GetResourcesSourceTexts("GRK");
			if ((items != null) && (items.Count > 0))
				foreach (string item in items)
					lstResourcesGreek.Items.Add(item);

			items = modSLT.gLogos.GetResourcesSourceTexts("SYR");
			if ((items != null) && (items.Count > 0))
				foreach (string item in items)
					lstResourcesSyriac.Items.Add(item);

			items = modSLT.gLogos.GetResourcesSourceTexts("OTHER");
			if ((items != null) && (items.Count > 0))
				foreach (string item in items)
					lstResourcesEnglish.Items.Add(item);
		}

		/// <summary>
		/// Runs on every close, whether by the Close button, Escape or the window frame, so list
		/// edits are always written back when gLogos is set. Empty lists are passed as null, and
		/// SaveDataVersion3 is called only after all four keys are set.
		/// </summary>
		private void frmLibronix_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
			if (modSLT.gLogos == null)
            {
                return;
            }

			if (this.lstResourcesHebrew.Items.Count > 0)
			{
				// Builds the Hebrew list with a loop; the other lists use Cast<string>().ToList(),
				// which gives the same list of strings.
				System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
				foreach (string item in this.lstResourcesHebrew.Items)
					items.Add(item);
				modSLT.gLogos.SetResourcesSourceTexts("HEB", items);
			}
			else
			{
				modSLT.gLogos.SetResourcesSourceTexts("HEB", null); // empty list
			}
			if (this.lstResourcesGreek.Items.Count > 0)
			{
				modSLT.gLogos.SetResourcesSourceTexts("GRK", this.lstResourcesGreek.Items.Cast<string>().ToList());
			}
			else
			{
				modSLT.gLogos.SetResourcesSourceTexts("GRK", null);
			}
			if (this.lstResourcesSyriac.Items.Count > 0)
			{
				modSLT.gLogos.SetResourcesSourceTexts("SYR", this.lstResourcesSyriac.Items.Cast<string>().ToList());
			}
			else
			{
				modSLT.gLogos.SetResourcesSourceTexts("SYR", null);
			}
			if (this.lstResourcesEnglish.Items.Count > 0)
			{
				modSLT.gLogos.SetResourcesSourceTexts("OTHER", this.lstResourcesEnglish.Items.Cast<string>().ToList());
			}
			else
			{
				modSLT.gLogos.SetResourcesSourceTexts("OTHER", null);
			}

			modSLT.gLogos.SaveDataVersion3();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not when called from a
            // finalizer.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.buttonClose = new System.Windows.Forms.Button();
            this.TabControl1 = new Paratext.Base.ParatextTabControl();
            this.tabHebrew = new System.Windows.Forms.TabPage();
            this.lstResourcesHebrew = new System.Windows.Forms.ListBox();
            this.tabGreek = new System.Windows.Forms.TabPage();
            this.lstResourcesGreek = new System.Windows.Forms.ListBox();
            this.tabSyriac = new System.Windows.Forms.TabPage();
            this.lstResourcesSyriac = new System.Windows.Forms.ListBox();
            this.tabEnglish = new System.Windows.Forms.TabPage();
            this.lstResourcesEnglish = new System.Windows.Forms.ListBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonGo = new System.Windows.Forms.Button();
            this.Label1 = new System.Windows.Forms.Label();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.rtf = new Paratext.Base.ScriptureEditor.HtmlScrTextBox();
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.TabControl1.SuspendLayout();
            this.tabHebrew.SuspendLayout();
            this.tabGreek.SuspendLayout();
            this.tabSyriac.SuspendLayout();
            this.tabEnglish.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rtf)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(357, 23);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(67, 23);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = "Close";
            this.theme.SetThemeForeColor(this.buttonClose, "text_normal");
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // TabControl1
            // 
            this.TabControl1.Controls.Add(this.tabHebrew);
            this.TabControl1.Controls.Add(this.tabGreek);
            this.TabControl1.Controls.Add(this.tabSyriac);
            this.TabControl1.Controls.Add(this.tabEnglish);
            this.TabControl1.Location = new System.Drawing.Point(0, 0);
            this.TabControl1.Name = "TabControl1";
            this.TabControl1.SelectedIndex = 0;
            this.TabControl1.Size = new System.Drawing.Size(349, 255);
            this.TabControl1.TabIndex = 1;
            this.TabControl1.SelectedIndexChanged += new System.EventHandler(this.TabControl1_SelectedIndexChanged);
            // 
            // tabHebrew
            // 
            this.tabHebrew.Controls.Add(this.lstResourcesHebrew);
            this.tabHebrew.Location = new System.Drawing.Point(4, 22);
            this.tabHebrew.Name = "tabHebrew";
            this.tabHebrew.Padding = new System.Windows.Forms.Padding(3);
            this.tabHebrew.Size = new System.Drawing.Size(341, 229);
            this.tabHebrew.TabIndex = 0;
            this.tabHebrew.Text = "Hebrew";
            this.theme.SetThemeForeColor(this.tabHebrew, "text_normal");
            this.tabHebrew.UseVisualStyleBackColor = true;
            // 
            // lstResourcesHebrew
            // 
            this.lstResourcesHebrew.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstResourcesHebrew.FormattingEnabled = true;
            this.lstResourcesHebrew.IntegralHeight = false;
            this.lstResourcesHebrew.Location = new System.Drawing.Point(3, 3);
            this.lstResourcesHebrew.Name = "lstResourcesHebrew";
            this.lstResourcesHebrew.Size = new System.Drawing.Size(335, 223);
            this.lstResourcesHebrew.TabIndex = 3;
            // 
            // tabGreek
            // 
            this.tabGreek.Controls.Add(this.lstResourcesGreek);
            this.tabGreek.Location = new System.Drawing.Point(4, 22);
            this.tabGreek.Name = "tabGreek";
            this.tabGreek.Padding = new System.Windows.Forms.Padding(3);
            this.tabGreek.Size = new System.Drawing.Size(341, 229);
            this.tabGreek.TabIndex = 1;
            this.tabGreek.Text = "Greek";
            this.theme.SetThemeForeColor(this.tabGreek, "text_normal");
            this.tabGreek.UseVisualStyleBackColor = true;
            // 
            // lstResourcesGreek
            // 
            this.lstResourcesGreek.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstResourcesGreek.FormattingEnabled = true;
            this.lstResourcesGreek.IntegralHeight = false;
            this.lstResourcesGreek.Location = new System.Drawing.Point(3, 3);
            this.lstResourcesGreek.Name = "lstResourcesGreek";
            this.lstResourcesGreek.Size = new System.Drawing.Size(335, 223);
            this.lstResourcesGreek.TabIndex = 4;
            // 
            // tabSyriac
            // 
            this.tabSyriac.Controls.Add(this.lstResourcesSyriac);
            this.tabSyriac.Location = new System.Drawing.Point(4, 22);
            this.tabSyriac.Name = "tabSyriac";
            this.tabSyriac.Size = new System.Drawing.Size(341, 229);
            this.tabSyriac.TabIndex = 2;
            this.tabSyriac.Text = "Syriac";
            this.theme.SetThemeForeColor(this.tabSyriac, "text_normal");
            this.tabSyriac.UseVisualStyleBackColor = true;
            // 
            // lstResourcesSyriac
            // 
            this.lstResourcesSyriac.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstResourcesSyriac.FormattingEnabled = true;
            this.lstResourcesSyriac.IntegralHeight = false;
            this.lstResourcesSyriac.Location = new System.Drawing.Point(0, 0);
            this.lstResourcesSyriac.Name = "lstResourcesSyriac";
            this.lstResourcesSyriac.Size = new System.Drawing.Size(341, 229);
            this.lstResourcesSyriac.TabIndex = 4;
            // 
            // tabEnglish
            // 
            this.tabEnglish.Controls.Add(this.lstResourcesEnglish);
            this.tabEnglish.Location = new System.Drawing.Point(4, 22);
            this.tabEnglish.Name = "tabEnglish";
            this.tabEnglish.Size = new System.Drawing.Size(341, 229);
            this.tabEnglish.TabIndex = 3;
            this.tabEnglish.Text = "English";
            this.theme.SetThemeForeColor(this.tabEnglish, "text_normal");
            this.tabEnglish.UseVisualStyleBackColor = true;
            // 
            // lstResourcesEnglish
            // 
            this.lstResourcesEnglish.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstResourcesEnglish.FormattingEnabled = true;
            this.lstResourcesEnglish.IntegralHeight = false;
            this.lstResourcesEnglish.Location = new System.Drawing.Point(0, 0);
            this.lstResourcesEnglish.Name = "lstResourcesEnglish";
            this.lstResourcesEnglish.Size = new System.Drawing.Size(341, 229);
            this.lstResourcesEnglish.TabIndex = 4;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(357, 64);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(69, 23);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.Text = "&Add";
            this.theme.SetThemeForeColor(this.buttonAdd, "text_normal");
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Location = new System.Drawing.Point(357, 93);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(69, 23);
            this.buttonEdit.TabIndex = 3;
            this.buttonEdit.Text = "&Edit";
            this.theme.SetThemeForeColor(this.buttonEdit, "text_normal");
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(357, 122);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(69, 23);
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "&Delete";
            this.theme.SetThemeForeColor(this.buttonDelete, "text_normal");
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonGo
            // 
            this.buttonGo.Location = new System.Drawing.Point(355, 261);
            this.buttonGo.Name = "buttonGo";
            this.buttonGo.Size = new System.Drawing.Size(75, 23);
            this.buttonGo.TabIndex = 8;
            this.buttonGo.Text = "&Go";
            this.theme.SetThemeForeColor(this.buttonGo, "text_normal");
            this.buttonGo.UseVisualStyleBackColor = true;
            this.buttonGo.Click += new System.EventHandler(this.buttonGo_Click);
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(60, 261);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(30, 13);
            this.Label1.TabIndex = 9;
            this.Label1.Text = "Find:";
            this.theme.SetThemeForeColor(this.Label1, "text_normal");
            // 
            // buttonDown
            // 
            this.buttonDown.Image = global::Paratext.Properties.Resources.BlueMoveDownHS;
            this.buttonDown.Location = new System.Drawing.Point(394, 164);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(31, 23);
            this.buttonDown.TabIndex = 6;
            this.theme.SetThemeForeColor(this.buttonDown, "text_normal");
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Image = global::Paratext.Properties.Resources.BlueMoveUpHS;
            this.buttonUp.Location = new System.Drawing.Point(357, 164);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(31, 23);
            this.buttonUp.TabIndex = 5;
            this.theme.SetThemeForeColor(this.buttonUp, "text_normal");
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new System.EventHandler(this.ButtonUp_Click);
            // 
            // rtf
            // 
            this.rtf.AcceptsReturn = false;
            this.rtf.FontFeatures = null;
            this.rtf.IsTextWrapped = true;
            this.rtf.Location = new System.Drawing.Point(104, 261);
            this.rtf.MaxLength = 2147483647;
            this.rtf.Multiline = false;
            this.rtf.Name = "rtf";
            this.rtf.ReadOnly = false;
            this.rtf.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.rtf.SelectionLength = 0;
            this.rtf.SelectionStart = 0;
            this.rtf.Size = new System.Drawing.Size(242, 20);
            this.rtf.TabIndex = 0;
            this.theme.SetThemeForeColor(this.rtf, "text_normal");
            this.rtf.Title = null;
            // 
            // LibronixForm
            // 
            this.AcceptButton = this.buttonGo;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(436, 316);
            this.Controls.Add(this.rtf);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.buttonGo);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.TabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LibronixForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Libronix";
            this.TabControl1.ResumeLayout(false);
            this.tabHebrew.ResumeLayout(false);
            this.tabGreek.ResumeLayout(false);
            this.tabSyriac.ResumeLayout(false);
            this.tabEnglish.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rtf)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion
	}
}
