/*
 * Dialog that lets the user build a filter over project comment threads by note text, read status,
 * resolved or consultant-note status, tags, people and date, and converts between its controls and
 * a CustomCompoundFilter. The constructor fills the status, tag and people lists from the given
 * projects, then ResetFilter sets each control to its unfiltered default. CurrentFilterInternal
 * reads the controls into named settings ("findText", "status", "tags", "users", "date"), and
 * UpdateForSelectedItem maps those same settings back onto the controls, so the two must stay in
 * step. Every control change handler ends in the inherited UpdateFilterMatchStatus, and
 * UpdateAdapter hands the current settings to the ThreadFilterSelectionAdapter.
 */
using Paratext.Base.Filters;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.ProjectComments.TagIcons;
using Paratext.Data.Themes;
using PtxUtils;
using PtxUtils.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Base.ProjectComments.Filters
{
    /// <summary>
    /// A dialog for specifying filter parameters that match project comments.
    /// </summary>
    public class ThreadDefineFilterForm : DefineFilterForm
    {
        #region Private variables

        /// <summary>
        /// Projects whose comments are filtered; the constructor reads index 0, and the text box
        /// auto-corrects only when this holds exactly one project.
        /// </summary>
        private readonly List<ScrText> scrTexts;

        // the one and only list of comments
        private readonly List<CommentThread> comments;
        /// <summary>
        /// Parallel to gridTags rows: entry i is the tag shown in row i, and entry 0 is null for
        /// the "Any Tag" row, so row indexes convert straight to tags and back.
        /// </summary>
        private readonly List<CommentTag> addedTags = new List<CommentTag>();

        // converts requests for LocationFilters into Comment filter search operations
        private readonly ThreadFilterSelectionAdapter filterAdapter;
        
        // a manager to respond to filterform UI status notifications
        private readonly FilterUIManager<CommentThread> filterUIManager;

        // controls navigation and filtering of a location-based list
        private readonly LocationFilter<CommentThread> locationFilter;

        // Keeps track of whether auto-correct is currently changing the content
        // of txtBxTextFilter
        bool autoCorrectInProgress = false;

        #endregion

        /// <summary>
        /// Builds and localizes the controls only; the readonly fields stay null and ResetFilter is
        /// not run.
        /// </summary>
        private ThreadDefineFilterForm()
        {
            InitializeComponent();
            NetLoc.ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// Open a dialog for specifying filter parameters that match project comments.
        /// </summary>
        public ThreadDefineFilterForm(LocationFilter<CommentThread> locationFilter, List<ScrText> scrTexts, IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers, CustomCompoundFilter filterState) :
            base(scrTexts, filterManagers, filterState)
        {
            InitializeComponent();
            NetLoc.ParatextLocalizer.Ctrl(this);

            this.scrTexts = scrTexts;
            this.locationFilter = locationFilter;
            // The factory lambda lets the adapter open further instances of this same dialog with
            // the constructor's four arguments.
            filterAdapter = new ThreadFilterSelectionAdapter(scrTexts, (filter, list, filterMangers, fs) => new ThreadDefineFilterForm(filter, list, filterMangers, fs));

            // organize the search results
            filterUIManager = new FilterUIManager<CommentThread>(filterAdapter, new ToolStripDropDownButton(), new ToolStripDropDownButton(), new ToolStripButton(), new ToolStripButton());

            // tell the adapter what type of filter to use if the search is filtering on location.
            filterAdapter.FactoryLocationFilter = FactoryLocationFilterType.FilterProjectComment;

            // Requires at least one project, because only the first project's comment manager is
            // used here.
            CommentManager commentManager = CommentManager.Get(scrTexts[0]);
            comments = commentManager.FindThreads(false, false).ToList();

            // With a null NullValue, the image cell of the "Any Tag" row, which is added with a
            // null icon, draws blank instead of the grid's default placeholder image.
            gridTags.Columns[0].DefaultCellStyle.NullValue = null;
            // Consultant-note statuses are offered only if some non-resource project is a global
            // consultant notes project.
            bool includeConsultantNotesStatus =
                scrTexts.Any(scr => !scr.IsResourceProject &&
                scr.Settings.TranslationInfo.Type == ProjectType.GlobalConsultantNotes);
            if (includeConsultantNotesStatus)
            {
                // These go after the designer's three items, at indexes 3 to 5, which
                // CurrentFilterInternal encodes as status bits 16, 32 and 64.
                lstBxStatus.Items.Add(Localizer.Str("ThreadDefineFilterForm_1", "Unreviewed"));
                lstBxStatus.Items.Add(Localizer.Str("ThreadDefineFilterForm_2", "Accepted"));
                lstBxStatus.Items.Add(Localizer.Str("ThreadDefineFilterForm_3", "Declined"));
            }

            // Populate the tag filter listbox with the list of tags, in order by tag name for all editable text resources.
            addedTags.Add(null); // for the "Any tag" option
            // Row 0 pairs with the null entry already in addedTags; selecting it means no tag
            // filtering.
            gridTags.Rows.Add(null, Localizer.Str("ThreadDefineFilterForm_4", "Any Tag"));
            var tagInfos = ThreadFilterSelectionAdapter.GetTags(scrTexts);
            foreach (var tagInfo in tagInfos)
            {
                addedTags.Add(tagInfo.Tag);
                // Each tag's icon is looked up against the project the tag came from, so rows line
                // up with the addedTags entry added just before.
                ITagIcon tagIcon = TagIconManager.GetIcon(tagInfo.Tag.Icon, tagInfo.ScrText);
                gridTags.Rows.Add(tagIcon.ColorIcon, tagInfo.Name);
            }

            // Populate the user filter listbox with the users of the current project
            PopulateUserList();

            // Shows dimmed placeholder text in the empty note-content box.
            PromptHelper textPrompt = PromptHelper.CreatePrompt(txtBxTextFilter, Localizer.Str("ThreadDefineFilterForm_5", "Note content"), ThemeEx.GetColor(Theme.Current, "text_dimmed"), false);
            textPrompt.TooltipText = Localizer.Str("ThreadDefineFilterForm_TextFilterTooltip", "Enter text to search for in note content.");


            // set startup conditions for the filter
            ResetFilter();
        }

        /// <summary>
        /// Return the current filter's state as a CustomCompoundFilter
        /// </summary>
        protected override CustomCompoundFilter CurrentFilterInternal
        {
            get
            {
                // Only controls that are away from their defaults add a setting, so a fully reset
                // form yields an empty filter.
                var state = new CustomCompoundFilter();

                if (!string.IsNullOrEmpty(txtBxTextFilter.Text))
                {
                    state.Settings.Add(new FilterSetting("findText", txtBxTextFilter.Text));
                }
                
                // The read-status index is used directly as the low two bits: 0 for any, 1 for
                // unread, 2 for read.
                var selectedStatus = (StatusFilter.StatusTypes)lstBxReadStatus.SelectedIndex;
                // Resolved or consultant status index i (i > 0) becomes bit 1 << (i + 1):
                // Unresolved (1) gives 4, Resolved (2) gives 8, and Declined (5) gives 64; e.g.
                // Unread plus Resolved gives 1 | 8 = 9.
                if (lstBxStatus.SelectedIndex > 0)
                    selectedStatus |= (StatusFilter.StatusTypes)(1 << (lstBxStatus.SelectedIndex + 1));
                // Index 0 in both lists leaves the value at zero, which is compared against Off to
                // skip the setting.
                if (selectedStatus != StatusFilter.StatusTypes.Off)
                    state.Settings.Add(new FilterSetting("status", selectedStatus.ToString()));

                // handle the tags field
                if (!gridTags.SelectedRows.Contains(gridTags.Rows[0]))
                {
                    // Convert the indexes of the selected rows back to tags and then the tags to strings.
                    IEnumerable<CommentTag> tags = gridTags.SelectedRows.Cast<DataGridViewRow>().Select(sr => addedTags[sr.Index]);
                    // Skipped whenever the "Any Tag" row is among the selected rows, even if other
                    // tags are selected too.
                    state.Settings.Add(ThreadFilterSelectionAdapter.CreateTagSetting(tags));
                }

                // handle the users field
                if (cmbxUserActionType.SelectedIndex > 0)
                {
                    // The combo box item order must match UserFilter.UserActionType, since the
                    // selected index is cast straight to it; index 0 ("Not Filtered") adds no
                    // setting.
                    var userActionType = (UserFilter.UserActionType)(cmbxUserActionType.SelectedIndex);
                    state.Settings.Add(ThreadFilterSelectionAdapter.CreateUserSetting(userActionType, GetSelectedUsers()));
                }

                // handle the date field
                if (cmbxDateActionField.SelectedIndex > 0)
                {
                    // The combo box item order must match DateFilter.DateTypes in the same way,
                    // with index 0 meaning no date setting.
                    var dateType = (DateFilter.DateTypes)(cmbxDateActionField.SelectedIndex);
                    // Both ends are cut to midnight by SimplifyDate, so the stored range holds
                    // whole days.
                    state.Settings.Add(ThreadFilterSelectionAdapter.CreateDateSetting(dateType, SimplifyDate(dtpickStart), SimplifyDate(dtpickEnd)));
                }

                return state;
            }
        }

        protected override void ResetFilter()
        {
            // reset all fields to their defaults
            lstBxReadStatus.SelectedIndex = 0;
            // Setting the combo boxes below raises their change handlers when the index actually
            // changes, which repopulates the people list and enables or disables the people list
            // and date pickers.
            lstBxStatus.SelectedIndex = 0;
            gridTags.ClearSelection();
            // Selecting "Any Tag" is the unfiltered state CurrentFilterInternal checks for.
            gridTags.Rows[0].Selected = true;
            cmbxUserActionType.SelectedIndex = 0;
            cmbxDateActionField.SelectedIndex = 0;
            // Needs a non-empty people list; it holds at least the users gathered from the
            // projects.
            lstBxPeople.SelectedIndex = 0;
            dtpickStart.Value = DateTime.Now.Date;
            dtpickEnd.Value = DateTime.Now.Date;
            txtBxTextFilter.Text = "";
        }

        /// <summary>
        /// Notify the adapter that the filter's state has been updated.
        /// </summary>
        protected override void UpdateAdapter()
        {
            filterAdapter.CustomCompoundFilter = CurrentFilterInternal;
        }


        /// <summary>
        /// Update the UI for the selected filter state
        /// </summary>
        /// <param name="item"></param>
        protected override void UpdateForSelectedItem(CustomCompoundFilter item)
        {
            // Resetting first means any setting missing from the item leaves its control at the
            // default rather than at the previous filter's value.
            ResetFilter();

            foreach (FilterSetting filterSetting in item.Settings)
            {
                switch (filterSetting.Name)
                {
                    case "findText":
                        txtBxTextFilter.Text = filterSetting.Value;
                        break;

                    case "tags":
                        gridTags.ClearSelection();
                        foreach (CommentTag tag in ThreadFilterSelectionAdapter.GetTagsFromSetting(filterSetting))
                        {
                            // Row 0's null entry is skipped; tags not found in this form's list
                            // are ignored.
                            int taginx = addedTags.FindIndex(t => t != null && t.Equals(tag));
                            if (taginx != -1)
                            {
                                gridTags.Rows[taginx].Selected = true;
                            }
                        }
                        // If no stored tag matched, fall back to "Any Tag" so the grid never ends
                        // up with no selection.
                        if (gridTags.SelectedRows.Count == 0)
                        {
                            gridTags.Rows[0].Selected = true;
                        }
                        break;

                    case "status":
                        {
                            // Inverse of CurrentFilterInternal: bits 0x3 give the read-status
                            // index, and bits 0x7C (4 through 64) give the resolved or
                            // consultant-status bit.
                            var selectedStatus = EnumUtils.ParseString<StatusFilter.StatusTypes>(filterSetting.Value);

                            // resolved status
                            lstBxReadStatus.SelectedIndex = (int)selectedStatus & 0x3;

                            // consultant notes status
                            int consultantNotesStatus = (int)selectedStatus & 0x7C;
                            // CurrentFilterInternal stores index i as 1 << (i + 1), so this index
                            // is one less than ShiftsForValue's result; a negative result leaves
                            // the reset value of 0.
                            int selectedIndex = MathUtils.ShiftsForValue(consultantNotesStatus) - 1;
                            if (selectedIndex >= 0)
                                lstBxStatus.SelectedIndex = selectedIndex;
                            break;
                        }

                    case "users":
                        {
                            UserFilter.UserActionType userActionType;
                            IEnumerable<string> users = ThreadFilterSelectionAdapter.GetUsersFromSetting(filterSetting, out userActionType);
                            // Done before clearing and selecting users, because this change runs
                            // cmbxUserActionType_SelectedIndexChanged, which repopulates the list
                            // (adding the Assigned To pseudo users) and selects its first item.
                            cmbxUserActionType.SelectedIndex = (int)userActionType;
                            lstBxPeople.ClearSelected();
                            foreach (string user in users)
                            {
                                // Reverses GetSelectedUsers, turning stored tokens "Team", "" and
                                // "reviewed" back into the list's display strings.
                                if (user == "Team")
                                        lstBxPeople.SelectedItems.Add(UserFilter.teamStr);
                                else if (user == "")
                                    lstBxPeople.SelectedItems.Add(UserFilter.unassignedStr);
                                else if (user == "reviewed")
                                    lstBxPeople.SelectedItems.Add(CommentThread.ReviewedUser);
                                else
                                    lstBxPeople.SelectedItems.Add(user);
                            }
                            // A user setting that selects nobody falls back to no user filtering.
                            if (lstBxPeople.SelectedItems.Count == 0)
                                cmbxUserActionType.SelectedIndex = 0;
                            break;
                        }
                    case "date":
                        {
                            // date settings
                            DateFilter dateFilter = ThreadFilterSelectionAdapter.GetDatesFromSetting(filterSetting);
                            // A null result leaves the date controls at their reset values.
                            if (dateFilter != null)
                            {
                                cmbxDateActionField.SelectedIndex = (int)dateFilter.DateType;
                                // Setting the start may move the end via dtpickStart_ValueChanged;
                                // the end is then set to the stored value, which moves the start
                                // back only if it is earlier.
                                dtpickStart.Value = dateFilter.StartDate.DateTime;
                                dtpickEnd.Value = dateFilter.EndDate.DateTime;
                            }
                            break;
                        }
                }
            }
        }


        #region Private routines


        /// <summary>
        /// Update the user filter list depending on the user action
        /// </summary>
        private void cmbxUserActionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 ("Not Filtered") disables the list, since no user setting is built for it.
            lstBxPeople.Enabled = cmbxUserActionType.SelectedIndex != 0;
            // Repopulating is needed because the pseudo users are listed only for "Assigned To".
            PopulateUserList();
            lstBxPeople.SelectedIndex = 0;
            UpdateFilterMatchStatus(sender, e);
        }

        private void cmbxDateActionField_SelectedIndexChanged(object sender, EventArgs e)
        {
            dtpickStart.Enabled = cmbxDateActionField.SelectedIndex > 0;
            dtpickEnd.Enabled = cmbxDateActionField.SelectedIndex > 0;
            UpdateFilterMatchStatus(sender, e);
        }

        private void dtpickStart_ValueChanged(object sender, EventArgs e)
        {
            // Keeps start no later than end; setting the end here raises dtpickEnd_ValueChanged,
            // whose check is then false, so the two handlers do not loop.
            if (dtpickStart.Value > dtpickEnd.Value)
                dtpickEnd.Value = dtpickStart.Value;
            UpdateFilterMatchStatus();
        }

        private void dtpickEnd_ValueChanged(object sender, EventArgs e)
        {
            // Mirror of the start handler: an earlier end pulls the start back to it.
            if (dtpickEnd.Value < dtpickStart.Value)
                dtpickStart.Value = dtpickEnd.Value;
            UpdateFilterMatchStatus();
        }

        private void txtBxTextFilter_TextChanged(object sender, EventArgs e)
        {
            // The flag stops the Text assignment below from auto-correcting again when it
            // re-raises TextChanged; auto-correct runs only when the form works on a single
            // project.
            if (!autoCorrectInProgress && scrTexts.Count == 1)
            {
                string correctedContent;
                int correctedSelectionStart;
                if (scrTexts[0].AutoCorrect.AutoCorrect(
                    txtBxTextFilter.Text, txtBxTextFilter.SelectionStart,
                    out correctedContent, out correctedSelectionStart))
                {
                    autoCorrectInProgress = true;
                    txtBxTextFilter.Text = correctedContent;
                    // The corrected caret position is restored after the text, since assigning
                    // Text moves the caret.
                    txtBxTextFilter.SelectionStart = correctedSelectionStart;
                    autoCorrectInProgress = false;
                }
            }

            UpdateFilterMatchStatus(sender, e);
        }

        /// <summary>
        /// The user has changed the selection state.  We must update the filter appropriately.
        /// </summary>
        private void UpdateFilterMatchStatus(object sender, EventArgs e)
        {
            UpdateFilterMatchStatus();
        }

        /// <summary>
        /// Updates the UserFilter people list to show only those users who are currently active for this
        /// project resource, plus any user who is assigned to a note in this project resource, and also collects
        /// all users assigned to notes in the resource and adds them to this parent project's people list.
        /// </summary>
        private void PopulateUserList()
        {
            // Populate the user filter listbox with the users of the current project
            lstBxPeople.Items.Clear();

            // Index 1 is "Assigned To"; its pseudo users are added first and stay on top, since
            // only userList is sorted.
            if (cmbxUserActionType.SelectedIndex == 1) //assigned to
            {
                lstBxPeople.Items.Add(UserFilter.teamStr);
                lstBxPeople.Items.Add(UserFilter.unassignedStr);
                lstBxPeople.Items.Add(CommentThread.ReviewedUser);
            }


            var userList = new List<string>();
            foreach (ScrText scrText in scrTexts)
            {
                // A project without defined permissions contributes only its current user; one
                // with permissions contributes every listed user.
                if (!scrText.Permissions.HasPermissionsDefined && !userList.Contains(scrText.User.Name))
                    userList.Add(scrText.User.Name);
                else if (scrText.Permissions.HasPermissionsDefined)
                {
                    userList.AddRange(scrText.Permissions.Users.Select(user => user.UserName).Where(u => !userList.Contains(u)));
                }

                // Users who already have comments are added too, so the filter can name users
                // missing from the permission lists; each Where call skips names already
                // collected.
                userList.AddRange(CommentManager.UsersWithComments(scrText).Where(u => !userList.Contains(u)));
            }

            // Case-insensitive ordinal sort, so "alice" and "Bob" sort as alice, Bob.
            userList.Sort((u1, u2) => string.Compare(u1, u2, StringComparison.OrdinalIgnoreCase));

            foreach (string user in userList)
                lstBxPeople.Items.Add(user);
        }

        private IEnumerable<string> GetSelectedUsers()
        {
            // Lazily maps display strings back to the tokens stored in the filter setting;
            // UpdateForSelectedItem does the reverse mapping.
            foreach (string selectedItem in lstBxPeople.SelectedItems.Cast<string>())
            {
                if (selectedItem == UserFilter.teamStr)
                    yield return "Team";
                else if (selectedItem == UserFilter.unassignedStr)
                    yield return "";
                else if (selectedItem == CommentThread.ReviewedUser)
                    yield return "reviewed";
                else
                    yield return selectedItem;
            }
        }

        private static DateTimeOffset SimplifyDate(DateTimePicker dateTimePicker)
        {
            // we want the date with no time, so we construct a new DateTime out of just the date portion of the 
            // picker's Value property. We trust the DateTimePicker client not to be fooled by the local timezone.
            return new DateTimeOffset(dateTimePicker.Value.Date);
        }
        #endregion

        #region Dispose method and Windows Form Designer generated code



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base form disposes its own controls and resources.
            base.Dispose( disposing );
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox lstBxReadStatus;
        private System.Windows.Forms.ListBox lstBxPeople;
        private System.Windows.Forms.TextBox txtBxTextFilter;
        private System.Windows.Forms.GroupBox grpBxDate;
        private System.Windows.Forms.ComboBox cmbxUserActionType;
        private System.Windows.Forms.GroupBox grpBxReadStatus;
        private System.Windows.Forms.GroupBox grpBxTagged;
        private GroupBox grpBxPeople;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel tableLayoutPanel4;
        private DateTimePicker dtpickStart;
        private DateTimePicker dtpickEnd;
        private ComboBox cmbxDateActionField;
        private DataGridView gridTags;
        private DataGridViewImageColumn colTagIcon;
        private DataGridViewTextBoxColumn colTagName;
        private ThemeExtender theme;
        private GroupBox grpBxStatus;
        private ListBox lstBxStatus;
        private GroupBox groupBox1;

        #endregion

        /// <summary>
        /// List item orders here are tied to code: cmbxDateActionField and cmbxUserActionType
        /// indexes are cast to enums, and lstBxStatus indexes are encoded as status bits. Every
        /// selection control's change event ends in UpdateFilterMatchStatus, and pnlFilterSpec
        /// comes from the base form.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.grpBxDate = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.cmbxDateActionField = new System.Windows.Forms.ComboBox();
            this.dtpickStart = new System.Windows.Forms.DateTimePicker();
            this.dtpickEnd = new System.Windows.Forms.DateTimePicker();
            this.grpBxReadStatus = new System.Windows.Forms.GroupBox();
            this.lstBxReadStatus = new System.Windows.Forms.ListBox();
            this.grpBxTagged = new System.Windows.Forms.GroupBox();
            this.gridTags = new System.Windows.Forms.DataGridView();
            this.colTagIcon = new System.Windows.Forms.DataGridViewImageColumn();
            this.colTagName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.grpBxPeople = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.cmbxUserActionType = new System.Windows.Forms.ComboBox();
            this.lstBxPeople = new System.Windows.Forms.ListBox();
            this.grpBxStatus = new System.Windows.Forms.GroupBox();
            this.lstBxStatus = new System.Windows.Forms.ListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtBxTextFilter = new System.Windows.Forms.TextBox();
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.pnlFilterSpec.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.grpBxDate.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.grpBxReadStatus.SuspendLayout();
            this.grpBxTagged.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridTags)).BeginInit();
            this.grpBxPeople.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.grpBxStatus.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFilterSpec
            // 
            this.pnlFilterSpec.AutoSize = true;
            this.pnlFilterSpec.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlFilterSpec.Controls.Add(this.tableLayoutPanel2);
            this.pnlFilterSpec.Size = new System.Drawing.Size(532, 305);
            this.theme.SetThemeForeColor(this.pnlFilterSpec, "text_normal");
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33332F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutPanel2.Controls.Add(this.grpBxDate, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.grpBxReadStatus, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.grpBxTagged, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.grpBxPeople, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this.grpBxStatus, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 6;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(532, 305);
            this.tableLayoutPanel2.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
            // 
            // grpBxDate
            // 
            this.grpBxDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBxDate.AutoSize = true;
            this.grpBxDate.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.SetColumnSpan(this.grpBxDate, 3);
            this.grpBxDate.Controls.Add(this.tableLayoutPanel4);
            this.grpBxDate.Location = new System.Drawing.Point(3, 255);
            this.grpBxDate.Name = "grpBxDate";
            this.grpBxDate.Size = new System.Drawing.Size(526, 46);
            this.grpBxDate.TabIndex = 0;
            this.grpBxDate.TabStop = false;
            this.grpBxDate.Text = "Date";
            this.theme.SetThemeForeColor(this.grpBxDate, "text_normal");
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.AutoSize = true;
            this.tableLayoutPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel4.ColumnCount = 4;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36.36364F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36.36364F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 27.27273F));
            this.tableLayoutPanel4.Controls.Add(this.cmbxDateActionField, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.dtpickStart, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.dtpickEnd, 2, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel4.Size = new System.Drawing.Size(520, 27);
            this.tableLayoutPanel4.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel4, "text_normal");
            // 
            // cmbxDateActionField
            // 
            this.cmbxDateActionField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbxDateActionField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbxDateActionField.FormattingEnabled = true;
            this.cmbxDateActionField.Items.AddRange(new object[] {
            "Not Filtered",
            "Changed",
            "Created",
            "Resolved"});
            this.cmbxDateActionField.Location = new System.Drawing.Point(3, 3);
            this.cmbxDateActionField.Name = "cmbxDateActionField";
            this.cmbxDateActionField.Size = new System.Drawing.Size(139, 21);
            this.cmbxDateActionField.TabIndex = 0;
            this.theme.SetThemeForeColor(this.cmbxDateActionField, "text_normal");
            this.cmbxDateActionField.SelectedIndexChanged += new System.EventHandler(this.cmbxDateActionField_SelectedIndexChanged);
            // 
            // dtpickStart
            // 
            this.dtpickStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpickStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpickStart.Location = new System.Drawing.Point(148, 3);
            this.dtpickStart.Name = "dtpickStart";
            this.dtpickStart.Size = new System.Drawing.Size(130, 20);
            this.dtpickStart.TabIndex = 1;
            this.dtpickStart.ValueChanged += new System.EventHandler(this.dtpickStart_ValueChanged);
            // 
            // dtpickEnd
            // 
            this.dtpickEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpickEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpickEnd.Location = new System.Drawing.Point(284, 3);
            this.dtpickEnd.Name = "dtpickEnd";
            this.dtpickEnd.Size = new System.Drawing.Size(130, 20);
            this.dtpickEnd.TabIndex = 2;
            this.dtpickEnd.ValueChanged += new System.EventHandler(this.dtpickEnd_ValueChanged);
            // 
            // grpBxReadStatus
            // 
            this.grpBxReadStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBxReadStatus.Controls.Add(this.lstBxReadStatus);
            this.grpBxReadStatus.Location = new System.Drawing.Point(3, 51);
            this.grpBxReadStatus.Name = "grpBxReadStatus";
            this.grpBxReadStatus.Padding = new System.Windows.Forms.Padding(4);
            this.grpBxReadStatus.Size = new System.Drawing.Size(171, 96);
            this.grpBxReadStatus.TabIndex = 0;
            this.grpBxReadStatus.TabStop = false;
            this.grpBxReadStatus.Text = "Read status";
            this.theme.SetThemeForeColor(this.grpBxReadStatus, "text_normal");
            // 
            // lstBxReadStatus
            // 
            this.lstBxReadStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstBxReadStatus.FormattingEnabled = true;
            this.lstBxReadStatus.IntegralHeight = false;
            this.lstBxReadStatus.Items.AddRange(new object[] {
            "Any read status",
            "Unread",
            "Read"});
            this.lstBxReadStatus.Location = new System.Drawing.Point(4, 17);
            this.lstBxReadStatus.Name = "lstBxReadStatus";
            this.lstBxReadStatus.Size = new System.Drawing.Size(163, 75);
            this.lstBxReadStatus.TabIndex = 0;
            this.lstBxReadStatus.SelectedIndexChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
            // 
            // grpBxTagged
            // 
            this.grpBxTagged.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBxTagged.Controls.Add(this.gridTags);
            this.grpBxTagged.Location = new System.Drawing.Point(180, 51);
            this.grpBxTagged.Name = "grpBxTagged";
            this.grpBxTagged.Padding = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanel2.SetRowSpan(this.grpBxTagged, 2);
            this.grpBxTagged.Size = new System.Drawing.Size(171, 198);
            this.grpBxTagged.TabIndex = 1;
            this.grpBxTagged.TabStop = false;
            this.grpBxTagged.Text = "Tags";
            this.theme.SetThemeForeColor(this.grpBxTagged, "text_normal");
            // 
            // gridTags
            // 
            this.gridTags.AllowUserToAddRows = false;
            this.gridTags.AllowUserToDeleteRows = false;
            this.gridTags.AllowUserToResizeColumns = false;
            this.gridTags.AllowUserToResizeRows = false;
            this.gridTags.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader;
            this.gridTags.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.gridTags.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridTags.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.gridTags.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridTags.ColumnHeadersVisible = false;
            this.gridTags.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colTagIcon,
            this.colTagName});
            this.gridTags.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridTags.Location = new System.Drawing.Point(4, 17);
            this.gridTags.Name = "gridTags";
            this.gridTags.ReadOnly = true;
            this.gridTags.RowHeadersVisible = false;
            this.gridTags.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.gridTags.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridTags.ShowCellErrors = false;
            this.gridTags.ShowCellToolTips = false;
            this.gridTags.ShowEditingIcon = false;
            this.gridTags.ShowRowErrors = false;
            this.gridTags.Size = new System.Drawing.Size(163, 177);
            this.gridTags.TabIndex = 0;
            this.gridTags.SelectionChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
            // 
            // colTagIcon
            // 
            this.colTagIcon.HeaderText = "";
            this.colTagIcon.Name = "colTagIcon";
            this.colTagIcon.ReadOnly = true;
            this.colTagIcon.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colTagIcon.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colTagIcon.Width = 5;
            // 
            // colTagName
            // 
            this.colTagName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colTagName.HeaderText = "";
            this.colTagName.Name = "colTagName";
            this.colTagName.ReadOnly = true;
            // 
            // grpBxPeople
            // 
            this.grpBxPeople.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBxPeople.Controls.Add(this.tableLayoutPanel3);
            this.grpBxPeople.Location = new System.Drawing.Point(357, 51);
            this.grpBxPeople.Name = "grpBxPeople";
            this.grpBxPeople.Padding = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanel2.SetRowSpan(this.grpBxPeople, 2);
            this.grpBxPeople.Size = new System.Drawing.Size(172, 198);
            this.grpBxPeople.TabIndex = 4;
            this.grpBxPeople.TabStop = false;
            this.grpBxPeople.Text = "People";
            this.theme.SetThemeForeColor(this.grpBxPeople, "text_normal");
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.cmbxUserActionType, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.lstBxPeople, 0, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(4, 17);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(164, 177);
            this.tableLayoutPanel3.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel3, "text_normal");
            // 
            // cmbxUserActionType
            // 
            this.cmbxUserActionType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbxUserActionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbxUserActionType.FormattingEnabled = true;
            this.cmbxUserActionType.Items.AddRange(new object[] {
            "Not Filtered",
            "Assigned To",
            "Any Action By",
            "Comments By",
            "Created By",
            "Resolved By"});
            this.cmbxUserActionType.Location = new System.Drawing.Point(0, 0);
            this.cmbxUserActionType.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.cmbxUserActionType.Name = "cmbxUserActionType";
            this.cmbxUserActionType.Size = new System.Drawing.Size(164, 21);
            this.cmbxUserActionType.TabIndex = 0;
            this.theme.SetThemeForeColor(this.cmbxUserActionType, "text_normal");
            this.cmbxUserActionType.SelectedIndexChanged += new System.EventHandler(this.cmbxUserActionType_SelectedIndexChanged);
            // 
            // lstBxPeople
            // 
            this.lstBxPeople.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstBxPeople.FormattingEnabled = true;
            this.lstBxPeople.IntegralHeight = false;
            this.lstBxPeople.Location = new System.Drawing.Point(0, 27);
            this.lstBxPeople.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.lstBxPeople.Name = "lstBxPeople";
            this.lstBxPeople.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstBxPeople.Size = new System.Drawing.Size(164, 150);
            this.lstBxPeople.TabIndex = 1;
            this.lstBxPeople.SelectedValueChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
            // 
            // grpBxStatus
            // 
            this.grpBxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBxStatus.Controls.Add(this.lstBxStatus);
            this.grpBxStatus.Location = new System.Drawing.Point(3, 153);
            this.grpBxStatus.Name = "grpBxStatus";
            this.grpBxStatus.Padding = new System.Windows.Forms.Padding(4);
            this.grpBxStatus.Size = new System.Drawing.Size(171, 96);
            this.grpBxStatus.TabIndex = 6;
            this.grpBxStatus.TabStop = false;
            this.grpBxStatus.Text = "Resolved status";
            this.theme.SetThemeForeColor(this.grpBxStatus, "text_normal");
            // 
            // lstBxStatus
            // 
            this.lstBxStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstBxStatus.FormattingEnabled = true;
            this.lstBxStatus.IntegralHeight = false;
            this.lstBxStatus.Items.AddRange(new object[] {
            "Any resolved status",
            "Unresolved",
            "Resolved"});
            this.lstBxStatus.Location = new System.Drawing.Point(4, 17);
            this.lstBxStatus.Name = "lstBxStatus";
            this.lstBxStatus.Size = new System.Drawing.Size(163, 75);
            this.lstBxStatus.TabIndex = 0;
            this.lstBxStatus.SelectedIndexChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.AutoSize = true;
            this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.SetColumnSpan(this.groupBox1, 3);
            this.groupBox1.Controls.Add(this.txtBxTextFilter);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 4, 4, 5);
            this.groupBox1.Size = new System.Drawing.Size(526, 42);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Contains text";
            this.theme.SetThemeForeColor(this.groupBox1, "text_normal");
            // 
            // txtBxTextFilter
            // 
            this.txtBxTextFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtBxTextFilter.Location = new System.Drawing.Point(4, 17);
            this.txtBxTextFilter.Name = "txtBxTextFilter";
            this.txtBxTextFilter.Size = new System.Drawing.Size(518, 20);
            this.txtBxTextFilter.TabIndex = 5;
            this.theme.SetThemeForeColor(this.txtBxTextFilter, "text_normal");
            this.txtBxTextFilter.TextChanged += new System.EventHandler(this.txtBxTextFilter_TextChanged);
            // 
            // ThreadDefineFilterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(532, 391);
            this.Name = "ThreadDefineFilterForm";
            this.Text = "Notes Filter";
            this.pnlFilterSpec.ResumeLayout(false);
            this.pnlFilterSpec.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.grpBxDate.ResumeLayout(false);
            this.grpBxDate.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.grpBxReadStatus.ResumeLayout(false);
            this.grpBxTagged.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridTags)).EndInit();
            this.grpBxPeople.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.grpBxStatus.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
