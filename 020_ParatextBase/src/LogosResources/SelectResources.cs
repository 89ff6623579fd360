/*
 * Provides a dialog that browses Logos resources through the Logos4Lib COM launcher and keeps a
 * favorites list of resource types and resources. It also looks up a typed reference or word in
 * the selected resources and assigns favorites to per-text menu lists. All of these lists are
 * static members of LogosModule, held as strings joined with '|' (display name, then id). Favorite
 * resources add a '$' between the type entry and the resource entry, and every parser in this form
 * depends on that layout. Choosing a type on the All Resources tab fills LogosModule.gResources
 * from Logos, double-clicks copy entries into the favorites, and Go sends the selected titles to
 * GoLogos.
 */
using NetLoc;
using PtxUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Paratext.Base.LogosResources
{
    /// <summary>
    /// Dialog form whose state is split between its list boxes and the static lists in LogosModule;
    /// the handlers keep the two in step by matching display names, and closing the form calls
    /// LogosModule.SaveData.
    /// </summary>
    public class SelectResources : Form
    {
        /// <summary>
        /// Values for fLanguage; STANDARD covers the case where no script toggle is checked.
        /// </summary>
        private const int STANDARD = 0;
        private const int HEBREW = 1;
        private const int GREEK = 2;
        private const int SYRIAC = 3;
        /// <summary>
        /// Current script, one of the four language values above; it starts at 0 (STANDARD) and is
        /// set only by SetLanguage.
        /// </summary>
        private short fLanguage;
        /// <summary>
        /// Modes for GoLogos; they share numbers with the language values but are never compared
        /// with fLanguage.
        /// </summary>
        private const int FAVORITES = 1;
        private const int ALL = 2;
        /// <summary>
        /// Opens each selected resource in Logos at tString. tMode picks the source: FAVORITES
        /// reads lstSelectedResources and gSelectedResources, ALL reads lstResources and
        /// gResources. For each entry, the part before '|' is matched against the selected titles
        /// and the rest is the resource id. Types named "Bible" or "Bible Commentary" get a parsed
        /// Bible reference; any other type gets a headword lookup in the language derived from
        /// fLanguage.
        /// </summary>
        private void GoLogos(short tMode, string tString)
        {
            var Logos = new Logos4Lib.LogosLauncherClass();
            // A null Application is treated as Logos not running; this method then does nothing,
            // and the caller is the one that shows a warning.
            if (Logos.Application != null)
            {
                ListBox.SelectedObjectCollection selectedItems = null;
                List<string> logos = new List<string>();
                string type = "";
                switch (tMode)
                {
                    case FAVORITES:
                        selectedItems = lstSelectedResources.SelectedItems;
                        logos = LogosModule.gSelectedResources;
                        type = (string)this.lstSelectedTypes.SelectedItem;
                        break;
                    case ALL:
                        selectedItems = lstResources.SelectedItems;
                        logos = LogosModule.gResources;
                        type = (string)this.lstTypes.SelectedItem;
                        break;
                }
                // Starting value only; the switch below sets it for each fLanguage value from 0 to
                // 3 before it is read.
                string headwordLanguage = "el";
                foreach (string tLogos0 in logos)
                {
                    string tLogos = tLogos0;
                    if (tMode == FAVORITES)
                    {
                        // Favorite entries carry the type entry before '$'. Dropping everything
                        // through the first '$' turns 'Lexicons|t1$Title A|r1' into 'Title A|r1',
                        // the same form that gResources uses.
                        tLogos = tLogos.Substring(tLogos.IndexOf('$') + 1);
                    }
                    // The title is the text before the first '|', so the split only holds for
                    // titles without '|'. A selected title with no matching entry is simply not
                    // opened.
                    int i = tLogos.IndexOf('|');
                    if (selectedItems.IndexOf(tLogos.Substring(0, i)) > -1)
                    {
                        string resourceId = tLogos.Substring(i + 1);
                        var nav = Logos.Application.CreateNavigationRequest();
                        switch (this.fLanguage)
                        {
                            case STANDARD:
                                {
                                    headwordLanguage = "en";
                                    break;
                                }

                            case HEBREW:
                                {
                                    headwordLanguage = "he";
                                    break;
                                }

                            case GREEK:
                                {
                                    headwordLanguage = "el";
                                    break;
                                }
                            case SYRIAC:
                                {
                                    headwordLanguage = "sy";
                                    break;
                                }
                        }
                        // type is the display name selected in the type list of the active tab, so
                        // the Bible path depends on those exact display strings.
                        if (type == "Bible" || type == "Bible Commentary")
                        {
                            // tString is parsed by Logos's "Bible" data type; the headword
                            // language is not set on this path.
                            var BibRef = Logos.Application.DataTypes.GetDataType("Bible").ParseReference(tString);
                            nav.ResourceId = resourceId;
                            nav.Reference = BibRef;
                            Logos.Application.Navigate(nav);
                        }
                        else
                        {
                            nav.ResourceId = resourceId;
                            nav.HeadwordLanguage = headwordLanguage;
                            nav.Headword = tString;
                            // Only the headword navigation is wrapped. A COMException shows the
                            // registration alert for that resource, and the loop then continues
                            // with the next entry.
                            try
                            {
                                Logos.Application.Navigate(nav);
                            }
                            catch (System.Runtime.InteropServices.COMException e)
                            {
                                // COMException indicates missing COM API, not a bug.
                                Alert.Show(Localizer.Str("The Logos COM API is not registered with Windows.  " + "\r\n"
                                                        + "Paratext is unable to access any Logos resources."));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// One of three mutually exclusive toggles. Clicking a checked button unchecks it, which
        /// returns to standard text; otherwise it checks itself and unchecks the other two. The
        /// text box is emptied afterwards because SetLanguage changes its font and direction.
        /// </summary>
        private void buttonHebrew_Click(object sender, EventArgs e)
        {
            if (buttonHebrew.CheckState == CheckState.Checked)
            {
                buttonHebrew.CheckState = CheckState.Unchecked;
            }
            else
            {
                buttonHebrew.CheckState = CheckState.Checked;
                buttonGreek.CheckState = CheckState.Unchecked;
                buttonSyriac.CheckState = CheckState.Unchecked;
            }
            SetLanguage();
            txtString.Text = "";
            txtString.Focus();
        }
        /// <summary>
        /// Same toggle pattern as buttonHebrew_Click, applied to the Greek button.
        /// </summary>
        private void buttonGreek_Click(object sender, EventArgs e)
        {
            if (buttonGreek.CheckState == CheckState.Checked)
            {
                buttonGreek.CheckState = CheckState.Unchecked;
            }
            else
            {
                buttonGreek.CheckState = CheckState.Checked;
                buttonHebrew.CheckState = CheckState.Unchecked;
                buttonSyriac.CheckState = CheckState.Unchecked;
            }
            SetLanguage();
            txtString.Text = "";
            txtString.Focus();
        }
        /// <summary>
        /// Same toggle pattern as buttonHebrew_Click, applied to the Syriac button.
        /// </summary>
        private void buttonSyriac_Click(object sender, EventArgs e)
        {
            if (buttonSyriac.CheckState == CheckState.Checked)
            {
                buttonSyriac.CheckState = CheckState.Unchecked;
            }
            else
            {
                buttonSyriac.CheckState = CheckState.Checked;
                buttonHebrew.CheckState = CheckState.Unchecked;
                buttonGreek.CheckState = CheckState.Unchecked;
            }
            SetLanguage();
            txtString.Text = "";
            txtString.Focus();
        }

        /// <summary>
        /// Derives fLanguage from the toggle buttons, tested in the order Hebrew, Greek, Syriac,
        /// with STANDARD when none is checked. It then sets the text box font and direction for
        /// that script: Hebrew and Syriac are right to left, standard and Greek left to right.
        /// GoLogos reads the same fLanguage to pick the headword language.
        /// </summary>
        private void SetLanguage()
        {
            if (buttonHebrew.CheckState == CheckState.Checked)
            {
                fLanguage = HEBREW;
            }
            else if (buttonGreek.CheckState == CheckState.Checked)
            {
                fLanguage = GREEK;
            }
            else if (buttonSyriac.CheckState == CheckState.Checked)
            {
                fLanguage = SYRIAC;
            }
            else
            {
                fLanguage = STANDARD;
            }
            switch (this.fLanguage)
            {
                case STANDARD:
                    {
                        txtString.Font = new Font("Arial", 10);
                        txtString.RightToLeft = RightToLeft.No;
                        break;
                    }

                case GREEK:
                    {
                        txtString.Font = new Font("Gentium Plus", 12);
                        txtString.RightToLeft = RightToLeft.No;
                        break;
                    }

                case HEBREW:
                    {
                        txtString.Font = new Font("SBL Hebrew", 16);
                        txtString.RightToLeft = RightToLeft.Yes;
                        break;
                    }
                case SYRIAC:
                    {
                        txtString.Font = new Font("Estrangelo Edessa", 16);
                        txtString.RightToLeft = RightToLeft.Yes;
                        break;
                    }
            }
        }
        /// <summary>
        /// The type is removed from gSelectedTypes before the list item goes. RemoveSelectedType
        /// also walks lstSelectedResources, which at this point still shows the double-clicked
        /// type's resources, so those favorites are removed along with it.
        /// </summary>
        private void lstSelectedTypes_DoubleClick(object sender, EventArgs e)
        {
            if (lstSelectedTypes.SelectedItem != null)
            {
                string vSelectedItem = (string)lstSelectedTypes.SelectedItem;
                RemoveSelectedType(vSelectedItem);
                lstSelectedTypes.Items.RemoveAt(lstSelectedTypes.SelectedIndex);
            }
        }
        /// <summary>
        /// With multi-select, SelectedItem and SelectedIndex refer to the first selected item, so
        /// one favorite is removed per double click.
        /// </summary>
        private void lstSelectedResources_DoubleClick(object sender, EventArgs e)
        {
            if (lstSelectedResources.SelectedItem != null)
            {
                string vSelectedItem = (string)lstSelectedResources.SelectedItem;
                RemoveSelectedResource(vSelectedItem);
                lstSelectedResources.Items.RemoveAt(lstSelectedResources.SelectedIndex);
            }
        }
        private void lstSelectedTypes_MouseEnter(object sender, EventArgs e)
        {
            lblStatus.Text = Localizer.Str("Double click on a type to remove it from the list of favorites");
        }
        private void lstSelectedTypes_MouseLeave(object sender, EventArgs e)
        {
            lblStatus.Text = "";
        }
        /// <summary>
        /// Rebuilds the favorite resource list for the chosen type. An entry such as
        /// 'Lexicons|t1$Title A|r1' matches when its text before the first '|' equals the selected
        /// type name. The title 'Title A' is then taken from between '$' and the next '|'.
        /// </summary>
        private void lstSelectedTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            string vSelectedItem = (string)lstSelectedTypes.SelectedItem;
            lstSelectedResources.Items.Clear();
            if (LogosModule.gSelectedResources.Count > 0)
            {
                foreach (string tLogos in LogosModule.gSelectedResources)
                {
                    string vLogos = tLogos;
                    int i = vLogos.IndexOf('|');
                    if (vLogos.Substring(0, i) == vSelectedItem)
                    {
                        i = vLogos.IndexOf('$');
                        vLogos = vLogos.Substring(i + 1);
                        i = vLogos.IndexOf('|');
                        lstSelectedResources.Items.Add(vLogos.Substring(0, i));
                    }
                }
            }
        }
        /// <summary>
        /// Removes the first favorite whose title, the text between '$' and the following '|',
        /// equals tSelectedItem, then returns, so at most one entry goes per call. The type part is
        /// not compared, so the removed entry can belong to any type.
        /// </summary>
        public void RemoveSelectedResource(string tSelectedItem)
        {
            if (LogosModule.gSelectedResources != null)
            {
                if (LogosModule.gSelectedResources.Count > 0)
                {
                    for (short i = 0; i <= LogosModule.gSelectedResources.Count - 1; i++)
                    {
                        string vLogos = LogosModule.gSelectedResources[i];
                        short j = (short)vLogos.IndexOf('$');
                        vLogos = vLogos.Substring(j + 1);
                        j = (short)vLogos.IndexOf('|');
                        vLogos = vLogos.Substring(0, j);
                        if (vLogos == tSelectedItem)
                        {
                            LogosModule.gSelectedResources.RemoveAt(i);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes the first favorite type whose display name, the text before '|', equals
        /// tSelectedItem. It then removes by title each resource still listed in
        /// lstSelectedResources, so the caller must have that list showing this type's resources.
        /// It returns after the first match.
        /// </summary>
        public void RemoveSelectedType(string tSelectedItem)
        {
            if (LogosModule.gSelectedTypes != null)
            {
                if (LogosModule.gSelectedTypes.Count > 0)
                {
                    for (short i = 0; i <= LogosModule.gSelectedTypes.Count - 1; i++)
                    {
                        string vLogos = LogosModule.gSelectedTypes[i];
                        short j = (short)vLogos.IndexOf('|');
                        vLogos = vLogos.Substring(0, j);
                        if (vLogos == tSelectedItem)
                        {
                            LogosModule.gSelectedTypes.RemoveAt(i);
                            // RemoveSelectedResource changes only gSelectedResources and not the
                            // list box, so indexing the list box during removal stays stable.
                            for (short k = 0; k <= lstSelectedResources.Items.Count - 1; k++)
                            {
                                vLogos = (string)lstSelectedResources.Items[k];
                                RemoveSelectedResource(vLogos);
                            }
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies the double-clicked type's gTypes entry into gSelectedTypes unless the identical
        /// string is already there. It then selects the type in the favorites list, which rebuilds
        /// the favorite resource list shown beside it. Logos must be running.
        /// </summary>
        private void lstTypes_DoubleClick(object sender, EventArgs e)
        {
            var Logos = new Logos4Lib.LogosLauncherClass();
            if (Logos.Application != null)
            {
                string vSelectedItem = (string)lstTypes.SelectedItem;
                foreach (string tLogos in LogosModule.gTypes)
                {
                    string vLogos = tLogos;
                    int i = vLogos.IndexOf('|');
                    if (vLogos.Substring(0, i) == vSelectedItem)
                    {
                        if (LogosModule.gSelectedTypes.IndexOf(vLogos) == -1)
                        {
                            LogosModule.gSelectedTypes.Add(vLogos);
                            lstSelectedTypes.Items.Add(vSelectedItem);
                            lstSelectedTypes.SelectedItem = vSelectedItem;
                        }
                        break;
                    }
                }
            }
            else
            {
                Alert.Show(Localizer.Str("Start Logos first!"), LogosModule.gApplication, AlertButtons.Ok, AlertLevel.Warning);
            }
        }
        private void lstTypes_MouseHover(object sender, EventArgs e)
        {
            lblStatus.Text = Localizer.Str("Double click on a type to copy it to the list of favorites");
        }
        private void lstTypes_MouseLeave(object sender, EventArgs e)
        {
            lblStatus.Text = "";
        }
        /// <summary>
        /// Loads the resources of the selected type from Logos. The type id after '|' in the
        /// matching gTypes entry goes to GetResourcesByResourceType. Each result is stored in
        /// gResources as 'Title|ResourceId', and its title is added to lstResources. If no gTypes
        /// entry matches, both lists end up empty.
        /// </summary>
        private void lstTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For paratext installations, this forces the COM API to register:
            LogosComHelper.RegisterLogosComApiIfNeeded();

            var Logos = new Logos4Lib.LogosLauncherClass();
            Logos4Lib.LogosResourceInfoCollection ResInfoColl = null;
            try
                {
                    if (Logos.Application != null)
                    {
                        string vSelectedItem = (string)lstTypes.SelectedItem;
                        foreach (string tLogos in LogosModule.gTypes)
                        {
                            string vLogos = tLogos;
                            int i = vLogos.IndexOf('|');
                            if (vLogos.Substring(0, i) == vSelectedItem)
                            {
                                // break keeps the first matching type entry.
                                ResInfoColl = Logos.Application.Library.GetResourcesByResourceType(vLogos.Substring(i + 1));
                                break;
                            }
                        }
                        // gResources is replaced with a new list rather than cleared in place, so
                        // any earlier reference to the old list keeps its contents.
                        LogosModule.gResources = new List<string>();
                        lstResources.Items.Clear();
                        if ((ResInfoColl != null))
                        {
                            foreach (Logos4Lib.LogosResourceInfo ResInfo in ResInfoColl)
                            {
                                LogosModule.gResources.Add(ResInfo.Title + "|" + ResInfo.ResourceId);
                                lstResources.Items.Add(ResInfo.Title);
                            }
                        }
                    }
                    else
                    {
                        Alert.Show(Localizer.Str("Start Logos first!"), LogosModule.gApplication, AlertButtons.Ok, AlertLevel.Warning);
                    }
                }
                catch (InvalidCastException ex)
                {
                // InvalidCastException indicates missing COM API, not a bug.
                    Alert.Show(Localizer.Str("The Logos COM API is not registered with Windows.  " + "\r\n"
                                                            + "Paratext is unable to access any Logos resources."));
            }
        }
        /// <summary>
        /// Starts Logos only when Application is null. Any exception from creating the launcher or
        /// launching shows one warning.
        /// </summary>
        private void buttonLaunch_Click(object sender, EventArgs e)
        {
            try
            {
                var Logos = new Logos4Lib.LogosLauncherClass();
                if (Logos.Application == null)
                {
                    Logos.LaunchApplication(string.Empty);
                }
                else
                {
                    Alert.Show(Localizer.Str("Logos is already running!"), LogosModule.gApplication, AlertButtons.Ok, AlertLevel.Warning);
                }
            }
            catch
            {
                Alert.Show(Localizer.Str("Unable to launch Logos!"), LogosModule.gApplication, AlertButtons.Ok, AlertLevel.Warning);
            }
        }

        /// <summary>
        /// Adds the double-clicked resource to the favorites. First the current type is put into
        /// gSelectedTypes if missing and selected in lstSelectedTypes. The resource is then stored
        /// as type entry, '$', resource entry: 'Lexicons|t1' and 'Title A|r1' give
        /// 'Lexicons|t1$Title A|r1'. An identical string is never added twice.
        /// </summary>
        private void lstResources_DoubleClick(object sender, EventArgs e)
        {
            var Logos = new Logos4Lib.LogosLauncherClass();
            if (Logos.Application != null)
            {
                string vSelectedItem = (string)lstTypes.SelectedItem;
                int i;
                string vLogosAll = "";
                foreach (string tLogos in LogosModule.gTypes)
                {
                    string vLogos = tLogos;
                    i = vLogos.IndexOf('|');
                    if (vLogos.Substring(0, i) == vSelectedItem)
                    {
                        vLogosAll = vLogos;
                        if (LogosModule.gSelectedTypes.IndexOf(vLogos) == -1)
                        {
                            LogosModule.gSelectedTypes.Add(vLogos);
                            lstSelectedTypes.Items.Add(vSelectedItem);
                        }
                        // Selected even when the type was already a favorite, so the right-hand
                        // list shows the type the resource is being added to.
                        lstSelectedTypes.SelectedItem = vSelectedItem;
                        break;
                    }
                }
                vSelectedItem = (string)lstResources.SelectedItem;
                foreach (string tLogos in LogosModule.gResources)
                {
                    string vLogos = tLogos;
                    i = vLogos.IndexOf('|');
                    if (vLogos.Substring(0, i) == vSelectedItem)
                    {
                        // If no type matched, vLogosAll is still empty and the stored string
                        // starts with '$'.
                        string vLogos1 = vLogosAll + "$" + vLogos;
                        if (LogosModule.gSelectedResources.IndexOf(vLogos1) == -1)
                        {
                            LogosModule.gSelectedResources.Add(vLogos1);
                            lstSelectedResources.Items.Add(vSelectedItem);
                            lstSelectedResources.SelectedItem = vSelectedItem;
                        }
                        break;
                    }
                }
            }
            else
            {
                Alert.Show(Localizer.Str("Start Logos first!"), LogosModule.gApplication, AlertButtons.Ok, AlertLevel.Warning);
            }
        }
        /// <summary>
        /// Runs on every close, including the Close button and Escape through CancelButton, so
        /// changes to the shared lists reach LogosModule.SaveData.
        /// </summary>
        private void selectresources_FormClosing(object sender, FormClosingEventArgs e)
        {
            LogosModule.SaveData();
        }
        /// <summary>
        /// Checks the input, then dispatches on the active tab. On Favorite Resources it calls
        /// GoLogos(FAVORITES) or warns that nothing is selected. On All Resources it calls
        /// GoLogos(ALL) only when something is selected, and otherwise does nothing. The text is
        /// trimmed first, so whitespace-only input gets the empty-input warning.
        /// </summary>
        private void buttonGo_Click(object sender, EventArgs e)
        {
            Logos4Lib.LogosLauncher Logos;
            try
            {
                // Creating a COM launcher here is sort of a pointless experiment in case Logos can't initialize.
                // But if it works, it would be a safeguard against weird COM exceptions below.
                Logos = new Logos4Lib.LogosLauncherClass();
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // COMException indicates missing COM API, not a bug.
                Alert.Show(Localizer.Str("The Logos COM API is not registered with Windows.  " + "\r\n"
                                      + "Paratext is unable to access any Logos resources."));
                return;
            }
            string lString = txtString.Text;
            lString = lString.Trim();
            string answer;
            if (string.IsNullOrEmpty(lString))
            {
                answer = Localizer.Str("Provide a scripture reference or search string to look up first!");
                Alert.Show(answer, LogosModule.gApplication, AlertButtons.Ok, AlertLevel.Warning);
            }
            else
            {
                if (Logos.Application != null)
                {
                    answer = Localizer.Str("No resources selected!");
                    // Tabs are identified by their designer Name, so renaming TabPage1 or TabPage2
                    // would leave this switch matching nothing.
                    switch (TabControl1.SelectedTab.Name)
                    {
                        case "TabPage1":
                            {
                                if (lstSelectedResources.SelectedItems.Count > 0)
                                {
                                    GoLogos(FAVORITES, lString);
                                }
                                else
                                {
                                    Alert.Show(answer, LogosModule.gApplication, AlertButtons.Ok, AlertLevel.Warning);
                                }
                                break;
                            }

                        case "TabPage2":
                            {
                                if (lstResources.SelectedItems.Count > 0)
                                {
                                    GoLogos(ALL, lString);
                                }
                                break;
                            }
                    }
                }
                else
                {
                    Alert.Show(Localizer.Str("Start Logos first!"), LogosModule.gApplication, AlertButtons.Ok, AlertLevel.Warning);
                }
            }
        }
        /// <summary>
        /// Close raises FormClosing, which saves the module data.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// Subscribes FormClosing, builds and localizes the controls, and sets the help text and
        /// tooltips. The SLT assignment controls appear only when LogosModule.SourceTextList has
        /// entries. In that case cmbText gets a display name for each code present, and
        /// lstShadowText gets the code at the same index. For example, with HEB and GRK present,
        /// index 1 is 'Greek NT' and 'GRK'.
        /// </summary>
        public SelectResources()
        {
            FormClosing += selectresources_FormClosing;
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
            this.Text = Localizer.Str("Access to Logos Resources");
            buttonAssign.Visible = false;
            cmbText.Visible = false;
            if (LogosModule.SourceTextList != null)
            {
                if (LogosModule.SourceTextList.Count > 0)
                {
                    buttonAssign.Visible = true;
                    cmbText.Visible = true;
                    if (LogosModule.SourceTextList.IndexOf("HEB") > -1)
                    {
                        cmbText.Items.Add(Localizer.Str("Hebrew OT"));
                        lstShadowText.Items.Add("HEB");
                    }
                    if (LogosModule.SourceTextList.IndexOf("ARM") > -1)
                    {
                        cmbText.Items.Add(Localizer.Str("Aramaic OT"));
                        lstShadowText.Items.Add("ARM");
                    }
                    if (LogosModule.SourceTextList.IndexOf("GRK") > -1)
                    {
                        cmbText.Items.Add(Localizer.Str("Greek NT"));
                        lstShadowText.Items.Add("GRK");
                    }
                    if (LogosModule.SourceTextList.IndexOf("LXX") > -1)
                    {
                        cmbText.Items.Add(Localizer.Str("Septuagint"));
                        lstShadowText.Items.Add("LXX");
                    }
                    if (LogosModule.SourceTextList.IndexOf("SYR") > -1)
                    {
                        cmbText.Items.Add(Localizer.Str("Peshitta"));
                        lstShadowText.Items.Add("SYR");
                    }
                    // 'Other' with code OTH is added last in every case, so the combo is never
                    // empty here.
                    cmbText.Items.Add(Localizer.Str("Other"));
                    lstShadowText.Items.Add("OTH");
                    // The count is at least one at this point, so the first entry is always
                    // preselected.
                    if (cmbText.Items.Count > 0)
                    {
                        cmbText.SelectedIndex = 0;
                    }
                }
            }
            string lStr = "This tool gives access to all resources that are available in Logos and allows the user to create a list of favorites.";
            lStr = lStr + StringUtils.Crlf + "In addition, the user can specify words to be looked up in selected resources.";
            lStr = lStr + StringUtils.Crlf + "Furthermore, select resources can be assigned to the popup menu of the Source Language window.";
            HelpBoxControl1.Text = lStr;
            buttonHebrew.ToolTipText = Localizer.Str("Select Hebrew font and keyboard");
            buttonGreek.ToolTipText = Localizer.Str("Select Greek font and keyboard");
            buttonSyriac.ToolTipText = Localizer.Str("Select Syriac font and keyboard");
            ToolTip.SetToolTip(buttonGo, Localizer.Str("Search Logos"));
            ToolTip.SetToolTip(buttonLaunch, Localizer.Str("Launch Logos"));
            ToolTip.SetToolTip(cmbText, Localizer.Str("Select one of the available Source Language texts"));
            ToolTip.SetToolTip(buttonAssign, Localizer.Str("Assign selected resources to one of the Source Language texts"));
            ToolTip.SetToolTip(buttonClose, Localizer.Str("Close window"));
            ToolTip.SetToolTip(lstTypes, Localizer.Str("All available resource types"));
            ToolTip.SetToolTip(lstSelectedTypes, Localizer.Str("All favorite resource types"));
            ToolTip.SetToolTip(lstResources, Localizer.Str("All available resources for the type that has been selected"));
            ToolTip.SetToolTip(lstSelectedResources, Localizer.Str("All favorite resources for the type that has been selected"));
        }
        private void lstResources_MouseEnter(object sender, EventArgs e)
        {
            lblStatus.Text = Localizer.Str("Double click on a resource to copy it to the list of favorites");
        }
        private void lstSelectedResources_MouseEnter(object sender, EventArgs e)
        {
            lblStatus.Text = Localizer.Str("Double click on a resource to remove it from the list of favorites");
        }
        private void lstResources_MouseLeave(object sender, EventArgs e)
        {
            lblStatus.Text = "";
        }
        private void lstSelectedResources_MouseLeave(object sender, EventArgs e)
        {
            lblStatus.Text = "";
        }
        /// <summary>
        /// Replaces the menu list for the given code with an empty one; an unknown code changes
        /// nothing.
        /// </summary>
        private void ClearMenu(string tText)
        {
            switch (tText)
            {
                case "ARM":
                    {
                        LogosModule.gResourcesARM = new List<string>();
                        break;
                    }

                case "HEB":
                    {
                        LogosModule.gResourcesHEB = new List<string>();
                        break;
                    }

                case "GRK":
                    {
                        LogosModule.gResourcesGRK = new List<string>();
                        break;
                    }

                case "LXX":
                    {
                        LogosModule.gResourcesLXX = new List<string>();
                        break;
                    }

                case "SYR":
                    {
                        LogosModule.gResourcesSYR = new List<string>();
                        break;
                    }

                case "OTH":
                    {
                        LogosModule.gResourcesOTH = new List<string>();
                        break;
                    }
            }
        }
        /// <summary>
        /// Rebuilds the menu list for the code from the favorites selected in lstSelectedResources.
        /// The list is first replaced with an empty one, so each assignment replaces earlier ones
        /// rather than adding to them. For each selected title, the first favorite whose resource
        /// part contains that title followed by '|' is added as 'Title|ResourceId' unless already
        /// present. The count message is shown only when something is selected.
        /// </summary>
        private void AddResourceToMenu(string tText)
        {
            switch (tText)
            {
                case "ARM":
                    {
                        LogosModule.gResourcesARM = new List<string>();
                        break;
                    }

                case "HEB":
                    {
                        LogosModule.gResourcesHEB = new List<string>();
                        break;
                    }

                case "GRK":
                    {
                        LogosModule.gResourcesGRK = new List<string>();
                        break;
                    }

                case "LXX":
                    {
                        LogosModule.gResourcesLXX = new List<string>();
                        break;
                    }

                case "SYR":
                    {
                        LogosModule.gResourcesSYR = new List<string>();
                        break;
                    }

                case "OTH":
                    {
                        LogosModule.gResourcesOTH = new List<string>();
                        break;
                    }
            }
            short vCount = 0;
            if (lstSelectedResources.SelectedItems.Count > 0)
            {
                foreach (string vSelected in lstSelectedResources.SelectedItems)
                {
                    foreach (string vLogos in LogosModule.gSelectedResources)
                    {
                        short i = (short)vLogos.IndexOf('$');
                        string vRes = vLogos.Substring(i + 1);
                        // A substring test: the resource part must contain the title immediately
                        // followed by '|'. The title does not have to be at the start of the
                        // resource part.
                        if (vRes.IndexOf(vSelected + "|") > -1)
                        {
                            // Counts every match, including ones already present in the menu list.
                            vCount += 1;
                            switch (tText)
                            {
                                case "ARM":
                                    {
                                        if (LogosModule.gResourcesARM.IndexOf(vRes) == -1)
                                        {
                                            LogosModule.gResourcesARM.Add(vRes);
                                        }
                                        break;
                                    }

                                case "HEB":
                                    {
                                        if (LogosModule.gResourcesHEB.IndexOf(vRes) == -1)
                                        {
                                            LogosModule.gResourcesHEB.Add(vRes);
                                        }
                                        break;
                                    }

                                case "GRK":
                                    {
                                        if (LogosModule.gResourcesGRK.IndexOf(vRes) == -1)
                                        {
                                            LogosModule.gResourcesGRK.Add(vRes);
                                        }
                                        break;
                                    }

                                case "LXX":
                                    {
                                        if (LogosModule.gResourcesLXX.IndexOf(vRes) == -1)
                                        {
                                            LogosModule.gResourcesLXX.Add(vRes);
                                        }
                                        break;
                                    }

                                case "SYR":
                                    {
                                        if (LogosModule.gResourcesSYR.IndexOf(vRes) == -1)
                                        {
                                            LogosModule.gResourcesSYR.Add(vRes);
                                        }
                                        break;
                                    }

                                case "OTH":
                                    {
                                        if (LogosModule.gResourcesOTH.IndexOf(vRes) == -1)
                                        {
                                            LogosModule.gResourcesOTH.Add(vRes);
                                        }
                                        break;
                                    }
                            }
                            // Stops at the first favorite that matches this title.
                            break;
                        }
                    }
                }
                Alert.Show(vCount + Localizer.Str(" resources in menu!"), LogosModule.gApplication);
            }
        }
        /// <summary>
        /// cmbText and lstShadowText share indices, so the combo index gives the source text code.
        /// </summary>
        private void buttonAssign_Click(object sender, EventArgs e)
        {
            if (cmbText.SelectedItem != null)
            {
                AddResourceToMenu((string)lstShadowText.Items[cmbText.SelectedIndex]);
            }
        }
        /// <summary>
        /// Empties the menu list for the chosen code; nothing happens without a combo selection.
        /// </summary>
        private void buttonClear_Click(object sender, EventArgs e)
        {
            if (cmbText.SelectedItem != null)
            {
                ClearMenu((string)lstShadowText.Items[cmbText.SelectedIndex]);
            }
        }

        /// <summary>
        /// The SLT group acts on the favorites selection, so it is shown only on the Favorite
        /// Resources tab.
        /// </summary>
        private void TabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (TabControl1.SelectedTab.Name)
            {
                case "TabPage1":
                    {
                        GroupBox1.Visible = true;
                        break;
                    }

                case "TabPage2":
                    {
                        GroupBox1.Visible = false;
                        break;
                    }
            }
        }

        private IContainer components;
        internal TableLayoutPanel TableLayoutPanel2;
        internal ParatextTabControl TabControl1;
        internal TabPage TabPage1;
        internal SplitContainer SplitContainer3;
        /// <summary>
        /// Sorted list of favorite type display names; its order need not match gSelectedTypes, so
        /// lookups go by name.
        /// </summary>
        internal ListBox lstSelectedTypes;
        /// <summary>
        /// Multi-select list of favorite titles for the type selected in lstSelectedTypes.
        /// </summary>
        internal ListBox lstSelectedResources;
        internal TabPage TabPage2;
        internal SplitContainer SplitContainer2;
        internal ListBox lstTypes;
        /// <summary>
        /// Multi-select list of titles for the type selected in lstTypes, paired with gResources by
        /// title.
        /// </summary>
        internal ListBox lstResources;
        internal Timer Timer1;
        internal TableLayoutPanel TableLayoutPanel3;
        internal TextBox txtString;
        internal Button buttonGo;
        internal ToolStrip ToolStrip1;
        internal ToolStripButton buttonHebrew;
        internal ToolStripButton buttonGreek;
        internal ToolStripButton buttonSyriac;
        internal Button buttonLaunch;
        internal System.Windows.Forms.ToolTip ToolTip;
        internal System.Windows.Forms.StatusStrip StatusStrip;
        internal ToolStripStatusLabel lblStatus;
        internal Button buttonClose;
        /// <summary>
        /// Holds the source text code for each cmbText entry at the same index.
        /// </summary>
        internal ListBox lstShadowText;
        internal GroupBox GroupBox1;
        internal Button buttonAssign;
        internal ComboBox cmbText;
        internal Button buttonClear;
        internal Paratext.Base.Help.HelpBoxControlProxy HelpBoxControl1;

        /// <summary>
        /// Disposes the designer container, which holds the timer and tooltip, and then the base
        /// form, even if the first step throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Creates and lays out the controls and wires every event handler used above. Both type
        /// lists and both resource lists are sorted, so their order is alphabetical and independent
        /// of the shared LogosModule lists.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            TableLayoutPanel2 = new TableLayoutPanel();
            TabControl1 = new ParatextTabControl();
            TabPage1 = new TabPage();
            SplitContainer3 = new SplitContainer();
            lstSelectedTypes = new ListBox();
            lstSelectedResources = new ListBox();
            TabPage2 = new TabPage();
            SplitContainer2 = new SplitContainer();
            lstTypes = new ListBox();
            lstResources = new ListBox();
            TableLayoutPanel3 = new TableLayoutPanel();
            txtString = new TextBox();
            buttonGo = new Button();
            ToolStrip1 = new ToolStrip();
            buttonHebrew = new ToolStripButton();
            buttonGreek = new ToolStripButton();
            buttonSyriac = new ToolStripButton();
            buttonLaunch = new Button();
            buttonClose = new Button();
            GroupBox1 = new GroupBox();
            buttonClear = new Button();
            buttonAssign = new Button();
            cmbText = new ComboBox();
            Timer1 = new Timer(components);
            ToolTip = new System.Windows.Forms.ToolTip(components);
            StatusStrip = new System.Windows.Forms.StatusStrip();
            lblStatus = new ToolStripStatusLabel();
            lstShadowText = new ListBox();
            HelpBoxControl1 = new Paratext.Base.Help.HelpBoxControlProxy();

            TabControl1.SelectedIndexChanged += TabControl1_SelectedIndexChanged;
            lstSelectedTypes.DoubleClick += lstSelectedTypes_DoubleClick;
            lstSelectedTypes.MouseEnter += lstSelectedTypes_MouseEnter;
            lstSelectedTypes.MouseLeave += lstSelectedTypes_MouseLeave;
            lstSelectedTypes.SelectedIndexChanged += lstSelectedTypes_SelectedIndexChanged;
            lstSelectedResources.DoubleClick += lstSelectedResources_DoubleClick;
            lstSelectedResources.MouseEnter += lstSelectedResources_MouseEnter;
            lstSelectedResources.MouseLeave += lstSelectedResources_MouseLeave;
            lstTypes.DoubleClick += lstTypes_DoubleClick;
            lstTypes.MouseHover += lstTypes_MouseHover;
            lstTypes.MouseLeave += lstTypes_MouseLeave;
            lstTypes.SelectedIndexChanged += lstTypes_SelectedIndexChanged;
            lstResources.DoubleClick += lstResources_DoubleClick;
            lstResources.MouseEnter += lstResources_MouseEnter;
            lstResources.MouseLeave += lstResources_MouseLeave;
            buttonGo.Click += buttonGo_Click;
            buttonHebrew.Click += buttonHebrew_Click;
            buttonGreek.Click += buttonGreek_Click;
            buttonSyriac.Click += buttonSyriac_Click;
            buttonLaunch.Click += buttonLaunch_Click;
            buttonClose.Click += buttonClose_Click;
            buttonAssign.Click += buttonAssign_Click;
            buttonClear.Click += buttonClear_Click;

            TableLayoutPanel2.SuspendLayout();
            TabControl1.SuspendLayout();
            TabPage1.SuspendLayout();
            SplitContainer3.Panel1.SuspendLayout();
            SplitContainer3.Panel2.SuspendLayout();
            SplitContainer3.SuspendLayout();
            TabPage2.SuspendLayout();
            SplitContainer2.Panel1.SuspendLayout();
            SplitContainer2.Panel2.SuspendLayout();
            SplitContainer2.SuspendLayout();
            TableLayoutPanel3.SuspendLayout();
            ToolStrip1.SuspendLayout();
            GroupBox1.SuspendLayout();
            StatusStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // TableLayoutPanel2
            //
            TableLayoutPanel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TableLayoutPanel2.ColumnCount = 2;
            TableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            TableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170F));
            TableLayoutPanel2.Controls.Add(TabControl1, 0, 0);
            TableLayoutPanel2.Controls.Add(TableLayoutPanel3, 1, 0);
            TableLayoutPanel2.Controls.Add(HelpBoxControl1, 0, 1);
            TableLayoutPanel2.Location = new Point(3, 3);
            TableLayoutPanel2.Name = "TableLayoutPanel2";
            TableLayoutPanel2.RowCount = 2;
            TableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            TableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 115F));
            TableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 345F));
            TableLayoutPanel2.Size = new Size(804, 442);
            TableLayoutPanel2.TabIndex = 10;
            //
            // TabControl1
            //
            TabControl1.Controls.Add(TabPage1);
            TabControl1.Controls.Add(TabPage2);
            TabControl1.Dock = DockStyle.Fill;
            TabControl1.Location = new Point(3, 3);
            TabControl1.Name = "TabControl1";
            TabControl1.SelectedIndex = 0;
            TabControl1.Size = new Size(628, 321);
            TabControl1.TabIndex = 12;
            //
            // TabPage1
            //
            TabPage1.Controls.Add(SplitContainer3);
            TabPage1.Location = new Point(4, 25);
            TabPage1.Name = "TabPage1";
            TabPage1.Padding = new Padding(3);
            TabPage1.Size = new Size(620, 292);
            TabPage1.TabIndex = 0;
            TabPage1.Text = "Favorite Resources";
            TabPage1.UseVisualStyleBackColor = true;
            //
            // SplitContainer3
            //
            SplitContainer3.Dock = DockStyle.Fill;
            SplitContainer3.Location = new Point(3, 3);
            SplitContainer3.Name = "SplitContainer3";
            SplitContainer3.Panel1.Controls.Add(lstSelectedTypes);
            SplitContainer3.Panel2.Controls.Add(lstSelectedResources);
            SplitContainer3.Size = new Size(614, 286);
            SplitContainer3.SplitterDistance = 198;
            SplitContainer3.TabIndex = 11;
            //
            // lstSelectedTypes
            //
            lstSelectedTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lstSelectedTypes.FormattingEnabled = true;
            lstSelectedTypes.IntegralHeight = false;
            lstSelectedTypes.ItemHeight = 16;
            lstSelectedTypes.Location = new Point(0, 0);
            lstSelectedTypes.Name = "lstSelectedTypes";
            lstSelectedTypes.Size = new Size(194, 610);
            lstSelectedTypes.Sorted = true;
            lstSelectedTypes.TabIndex = 2;
            //
            // lstSelectedResources
            //
            lstSelectedResources.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lstSelectedResources.FormattingEnabled = true;
            lstSelectedResources.IntegralHeight = false;
            lstSelectedResources.ItemHeight = 16;
            lstSelectedResources.Location = new Point(0, 0);
            lstSelectedResources.Name = "lstSelectedResources";
            lstSelectedResources.SelectionMode = SelectionMode.MultiExtended;
            lstSelectedResources.Size = new Size(409, 610);
            lstSelectedResources.Sorted = true;
            lstSelectedResources.TabIndex = 3;
            //
            // TabPage2
            //
            TabPage2.Controls.Add(SplitContainer2);
            TabPage2.Location = new Point(4, 25);
            TabPage2.Name = "TabPage2";
            TabPage2.Padding = new Padding(3);
            TabPage2.Size = new Size(620, 310);
            TabPage2.TabIndex = 1;
            TabPage2.Text = "All Resources";
            TabPage2.UseVisualStyleBackColor = true;
            //
            // SplitContainer2
            //
            SplitContainer2.Dock = DockStyle.Fill;
            SplitContainer2.Location = new Point(3, 3);
            SplitContainer2.Name = "SplitContainer2";
            SplitContainer2.Panel1.Controls.Add(lstTypes);
            SplitContainer2.Panel2.Controls.Add(lstResources);
            SplitContainer2.Size = new Size(614, 304);
            SplitContainer2.SplitterDistance = 198;
            SplitContainer2.TabIndex = 11;
            //
            // lstTypes
            //
            lstTypes.Dock = DockStyle.Fill;
            lstTypes.FormattingEnabled = true;
            lstTypes.IntegralHeight = false;
            lstTypes.ItemHeight = 16;
            lstTypes.Location = new Point(0, 0);
            lstTypes.Name = "lstTypes";
            lstTypes.Size = new Size(198, 304);
            lstTypes.Sorted = true;
            lstTypes.TabIndex = 0;
            //
            // lstResources
            //
            lstResources.Dock = DockStyle.Fill;
            lstResources.FormattingEnabled = true;
            lstResources.IntegralHeight = false;
            lstResources.ItemHeight = 16;
            lstResources.Location = new Point(0, 0);
            lstResources.Name = "lstResources";
            lstResources.SelectionMode = SelectionMode.MultiExtended;
            lstResources.Size = new Size(412, 304);
            lstResources.Sorted = true;
            lstResources.TabIndex = 0;
            //
            // TableLayoutPanel3
            //
            TableLayoutPanel3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TableLayoutPanel3.ColumnCount = 1;
            TableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            TableLayoutPanel3.Controls.Add(txtString, 0, 1);
            TableLayoutPanel3.Controls.Add(buttonGo, 0, 2);
            TableLayoutPanel3.Controls.Add(ToolStrip1, 0, 0);
            TableLayoutPanel3.Controls.Add(buttonLaunch, 0, 3);
            TableLayoutPanel3.Controls.Add(buttonClose, 0, 5);
            TableLayoutPanel3.Controls.Add(GroupBox1, 0, 4);
            TableLayoutPanel3.Location = new Point(637, 3);
            TableLayoutPanel3.Name = "TableLayoutPanel3";
            TableLayoutPanel3.RowCount = 6;
            TableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            TableLayoutPanel3.RowStyles.Add(new RowStyle());
            TableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
            TableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 45F));
            TableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 146F));
            TableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 8F));
            TableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            TableLayoutPanel3.Size = new Size(164, 318);
            TableLayoutPanel3.TabIndex = 8;
            //
            // txtString
            //
            txtString.Location = new Point(3, 33);
            txtString.Name = "txtString";
            txtString.Size = new Size(158, 22);
            txtString.TabIndex = 5;
            //
            // buttonGo
            //
            buttonGo.Location = new Point(3, 61);
            buttonGo.Name = "buttonGo";
            buttonGo.Size = new Size(158, 27);
            buttonGo.TabIndex = 6;
            buttonGo.Text = "Go";
            buttonGo.UseVisualStyleBackColor = true;
            //
            // ToolStrip1
            //
            ToolStrip1.Items.AddRange(new ToolStripItem[] { buttonHebrew, buttonGreek, buttonSyriac });
            ToolStrip1.Location = new Point(0, 0);
            ToolStrip1.Name = "ToolStrip1";
            ToolStrip1.Size = new Size(164, 25);
            ToolStrip1.TabIndex = 4;
            ToolStrip1.Text = "ToolStrip1";
            //
            // buttonHebrew
            //
            buttonHebrew.DisplayStyle = ToolStripItemDisplayStyle.Image;
            buttonHebrew.Image = global::LogosResources.Resources.Resources.hebrew;
            buttonHebrew.ImageTransparentColor = Color.Magenta;
            buttonHebrew.Name = "buttonHebrew";
            buttonHebrew.Size = new Size(23, 22);
            buttonHebrew.Text = "ToolStripButton1";
            //
            // buttonGreek
            //
            buttonGreek.DisplayStyle = ToolStripItemDisplayStyle.Image;
            buttonGreek.Image = global::LogosResources.Resources.Resources.greek;
            buttonGreek.ImageTransparentColor = Color.Magenta;
            buttonGreek.Name = "buttonGreek";
            buttonGreek.Size = new Size(23, 22);
            buttonGreek.Text = "ToolStripButton2";
            //
            // buttonSyriac
            //
            buttonSyriac.DisplayStyle = ToolStripItemDisplayStyle.Image;
            buttonSyriac.Image = global::LogosResources.Resources.Resources.syriac;
            buttonSyriac.ImageTransparentColor = Color.Magenta;
            buttonSyriac.Name = "buttonSyriac";
            buttonSyriac.Size = new Size(23, 22);
            buttonSyriac.Text = "ToolStripButton3";
            //
            // buttonLaunch
            //
            buttonLaunch.Location = new Point(3, 95);
            buttonLaunch.Name = "buttonLaunch";
            buttonLaunch.Size = new Size(158, 27);
            buttonLaunch.TabIndex = 7;
            buttonLaunch.Text = "Launch";
            buttonLaunch.UseVisualStyleBackColor = true;
            //
            // buttonClose
            //
            buttonClose.DialogResult = DialogResult.Cancel;
            buttonClose.Location = new Point(3, 286);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new Size(158, 27);
            buttonClose.TabIndex = 10;
            buttonClose.Text = "Close";
            buttonClose.UseVisualStyleBackColor = true;
            //
            // GroupBox1
            //
            GroupBox1.Controls.Add(buttonClear);
            GroupBox1.Controls.Add(buttonAssign);
            GroupBox1.Controls.Add(cmbText);
            GroupBox1.Location = new Point(3, 140);
            GroupBox1.Name = "GroupBox1";
            GroupBox1.Size = new Size(158, 140);
            GroupBox1.TabIndex = 11;
            GroupBox1.TabStop = false;
            GroupBox1.Text = "SLT Menu";
            ToolTip.SetToolTip(GroupBox1, "Source Language Tools Menu");
            //
            // buttonClear
            //
            buttonClear.DialogResult = DialogResult.Cancel;
            buttonClear.Location = new Point(6, 84);
            buttonClear.Name = "buttonClear";
            buttonClear.Size = new Size(146, 27);
            buttonClear.TabIndex = 11;
            buttonClear.Text = "&Clear";
            buttonClear.UseVisualStyleBackColor = true;
            //
            // buttonAssign
            //
            buttonAssign.DialogResult = DialogResult.Cancel;
            buttonAssign.Location = new Point(6, 51);
            buttonAssign.Name = "buttonAssign";
            buttonAssign.Size = new Size(147, 27);
            buttonAssign.TabIndex = 10;
            buttonAssign.Text = "&Assign";
            buttonAssign.UseVisualStyleBackColor = true;
            //
            // cmbText
            //
            cmbText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cmbText.FormattingEnabled = true;
            cmbText.Location = new Point(6, 21);
            cmbText.Name = "cmbText";
            cmbText.Size = new Size(146, 24);
            cmbText.TabIndex = 9;
            //
            // StatusStrip
            //
            StatusStrip.Items.AddRange(new ToolStripItem[] { lblStatus });
            StatusStrip.Location = new Point(0, 448);
            StatusStrip.Name = "StatusStrip";
            StatusStrip.Size = new Size(808, 22);
            StatusStrip.TabIndex = 11;
            StatusStrip.Text = "StatusStrip1";
            //
            // lblStatus
            //
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(0, 17);
            //
            // lstShadowText
            //
            lstShadowText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lstShadowText.FormattingEnabled = true;
            lstShadowText.ItemHeight = 16;
            lstShadowText.Location = new Point(343, 228);
            lstShadowText.Name = "lstShadowText";
            lstShadowText.Size = new Size(122, 52);
            lstShadowText.TabIndex = 16;
            //
            // HelpBoxControl1
            //
            HelpBoxControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            HelpBoxControl1.BorderStyle = BorderStyle.FixedSingle;
            TableLayoutPanel2.SetColumnSpan(HelpBoxControl1, 2);
            HelpBoxControl1.Text = "";
            HelpBoxControl1.Location = new Point(3, 329);
            HelpBoxControl1.Margin = new Padding(3, 2, 3, 2);
            HelpBoxControl1.Name = "HelpBoxControl1";
            HelpBoxControl1.Size = new Size(798, 111);
            HelpBoxControl1.TabIndex = 13;
            //
            // SelectResources
            //
            AcceptButton = buttonGo;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonClose;
            ClientSize = new Size(808, 470);
            this.Controls.Add(StatusStrip);
            this.Controls.Add(TableLayoutPanel2);
            this.Controls.Add(lstShadowText);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            this.Margin = new Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "SelectResources";
            ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "#Replace at runtime (do not localize)";
            TableLayoutPanel2.ResumeLayout(false);
            TabControl1.ResumeLayout(false);
            TabPage1.ResumeLayout(false);
            SplitContainer3.Panel1.ResumeLayout(false);
            SplitContainer3.Panel2.ResumeLayout(false);
            SplitContainer3.ResumeLayout(false);
            TabPage2.ResumeLayout(false);
            SplitContainer2.Panel1.ResumeLayout(false);
            SplitContainer2.Panel2.ResumeLayout(false);
            SplitContainer2.ResumeLayout(false);
            TableLayoutPanel3.ResumeLayout(false);
            TableLayoutPanel3.PerformLayout();
            ToolStrip1.ResumeLayout(false);
            ToolStrip1.PerformLayout();
            GroupBox1.ResumeLayout(false);
            StatusStrip.ResumeLayout(false);
            StatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
