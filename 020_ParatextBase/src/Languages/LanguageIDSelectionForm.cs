/*
 * A modal dialog for choosing a language identifier. Typing two or more characters into the search
 * box fills the list with up to 1000 matches. Picking a row copies its name into the name box and
 * its script, region and variant into the three combo boxes. Every edit or selection goes through
 * UpdateState, which rebuilds the summary label, sets error icons, and enables OK only when
 * exactly one row is selected and the name and variant pass their checks. The result is exposed
 * through SelectedCode and ChosenLanguageName.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Paratext.Base ;
using Paratext.Base.Help;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.Themes;
using PtxUtils;
using System.Windows.Forms;
using PtxUtils.UI;
using NetLoc;
using SIL.WritingSystems;
using StringUtils = PtxUtils.StringUtils;

namespace Paratext.Base.Languages
{
	using ColumnHeader = System.Windows.Forms.ColumnHeader;
	[ParatextWMClass]
	public class LanguageIDSelectionForm : Form
	{
		/// <summary>
		/// Localized once per instance; UpdateState attaches these messages to controls through
		/// errorProvider.
		/// </summary>
		readonly string errNameNotSet = Localizer.Str("LanguageIDSelectionForm_1", "Language name cannot be blank");
		readonly string errNameNotUnique = Localizer.Str("LanguageIDSelectionForm_2", "Language name must be unique");
		readonly string errInvalidVariantChar = Localizer.Str("LanguageIDSelectionForm_3", "Characters used in variant must be 'a'-'z' or '0'-'9'");
		readonly string errReservedFileName = Localizer.Str("LanguageIDSelectionForm_4", "Current language code is a reserved file name on Windows. A script, region or variant must be specified as well.");
		/// <summary>
		/// The name the dialog opened with; it is exempt from the uniqueness check, so a project
		/// keeping its own current name is not reported as a duplicate.
		/// </summary>
		readonly string _initialLanguageName;
		/// <summary>
		/// While true, ValidLanguageSelected reports no selection. SelectItemByName sets it only
		/// around a programmatic selection.
		/// </summary>
		bool ignoreLanguageSelection;
		/// <summary>
		/// When non-null, UpdateState disables every input and the OK button.
		/// </summary>
		ScrText restrictedProject;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel tableLayoutPanel2;
		private Button btnOk;
		private Button btnCancel;
		private Label lblSearch;
		private ListView lstLanguages;
		private ColumnHeader colName;
		private ColumnHeader colCode;
		private Label lblIdentifier;
		private Label lblChosenCode;
		private Label lblScript;
		private Label lblRegion;
		private Label lblVariant;
		private ComboBox cmbxScript;
		private ComboBox cmbxRegion;
		private ComboBox cmbxVariant;
		private ErrorProvider errorProvider;
		private EnterTextBox txtSearch;
		private Label lblLanguageName;
		private TextBox txtLanguageName;
		private GroupBox groupBox1;
		private TableLayoutPanel tableLayoutPanel5;
		private GroupBox groupBox2;
		private TableLayoutPanel tableLayoutPanel6;
		private HelpBoxControlProxy helpBoxControl1;
		private RibbonWarningMessage rbnChangeOnRegistryMsg;
		private ThemeExtender theme;

		private LanguageIDSelectionForm ()
		{
			InitializeComponent();

			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Order matters here. PopulateSubtags must run before the Set*Combo calls, because they
		/// search the combo items. Assigning txtSearch.Text fires txtSearch_TextChanged, which
		/// fills the list, so SelectItemByName afterwards has rows to search. A one-character code
		/// leaves the list empty.
		/// </summary>
		public LanguageIDSelectionForm(LanguageId initialSettings, string initialLanguageName, string languageToSearchFor = null, ScrText restrictedProject = null)
			: this()
		{
			this.restrictedProject = restrictedProject;
			if (restrictedProject != null)
			{
				DisplayChangeOnRegistryMessage(rbnChangeOnRegistryMsg, restrictedProject);
			}

			// txtSearch_TextChanged clears this sorter on every search; lstLanguages_ColumnClick
			// re-creates one when needed.
			lstLanguages.ListViewItemSorter = new StringColumnSorter();
			if (languageToSearchFor != null)
			{
				Text = string.Format(Localizer.Str("LanguageIDSelectionForm_5", "Choose Language Identifier for {0}"), languageToSearchFor);
			}
			PromptHelper.CreatePrompt(txtSearch, "Type language name or code", ThemeEx.GetColor(Theme.Current, "text_dimmed"), false);
			PopulateSubtags();
			_initialLanguageName = initialLanguageName;
			if (initialSettings != null)
			{
				txtSearch.Text = initialSettings.Code;
				SetScriptCombo(initialSettings.Script);
				SetRegionCombo(initialSettings.Region);
				SetVariantCombo(initialSettings.Variant);
			} else if (languageToSearchFor != null)
			{
				txtSearch.Text = languageToSearchFor;
			}
			// Assigning the name raises txtLanguageName_TextChanged, which runs UpdateState.
			if (!string.IsNullOrEmpty(initialLanguageName))
			{
				txtLanguageName.Text = initialLanguageName;
				// The row is selected while ignoreLanguageSelection is set, so the selection
				// handler does not overwrite the script, region and variant just taken from
				// initialSettings.
				SelectItemByName(initialLanguageName);
			}
			txtSearch.Focus();
			// Runs after the flag is cleared, so SelectedCode now sees the selected row and OK can
			// be enabled.
			UpdateState();
		}

		/// <summary>
		/// Each call adds another LinkClicked handler and shows the ribbon. The link opens the
		/// project's page on the registry server only when internet access is allowed; otherwise it
		/// shows an alert.
		/// </summary>
		public static void DisplayChangeOnRegistryMessage(RibbonWarningMessage ribbonWarningMessage, ScrText scrText)
		{
			ribbonWarningMessage.LinkClicked += (target) =>
			{
				if (InternetAccess.Status == InternetUse.AllowAccess)
				{
					Process.Start(InternetAccess.RegistryServer + "/projects/" + scrText.Guid);
				}
				else
				{
					Alert.Show(ribbonWarningMessage,
						Localizer.Str("LanguageIDSelectionForm_6",
							"This action requires access to the internet, which is currently disabled in 'Paratext > Paratext settings'."));
				}
			};
			var desc = Localizer.Str("LanguageIDSelectionForm_7",
				"To ensure that these settings cannot accidentally be set differently on different computers, they may only be edited via the Paratext Registry website:");
			ribbonWarningMessage.SetMessage(
				new LabelTextSpan(desc + " "),
				new LabelLinkSpan("view:manage",
					new LabelTextSpan(Localizer.Str("LanguageIDSelectionForm_8", "Manage Registration"), null,
						new TextStyle("text_link")))
			);
			ribbonWarningMessage.Visible = true;
		}

		/// <summary>
		/// Returns null unless ValidLanguageSelected finds exactly one row. The base code comes
		/// from the row's Tag, and the script, region and variant come from whatever text the
		/// combos currently show.
		/// </summary>
		public LanguageId SelectedCode
		{
			get
			{
				int index;
				if (!ValidLanguageSelected(out index))
				{
					return null;
				}
				string code = ((LanguageHelperInfo)lstLanguages.Items[index].Tag).Code;
				// Don't require Paratext to doi the lookup if the user typed the code in.
				return new LanguageId(code, cmbxScript.Text, cmbxRegion.Text, cmbxVariant.Text, true);
			}
		}

		/// <summary>
		/// UpdateState applies the same normalization, so the validated name and the returned name
		/// match.
		/// </summary>
		public string ChosenLanguageName
		{
			get { return StringUtils.NormalizeSpaces(this.txtLanguageName.Text); }
		}

		/// <summary>
		/// Copies the Name column (subitem 1) into the name box, which itself triggers UpdateState.
		/// The combos are then set from the row's info.
		/// </summary>
		void lstLanguages_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index;
			if (!ValidLanguageSelected(out index))
			{
				UpdateState();
				return;
			}

			var item = lstLanguages.Items[index];
			txtLanguageName.Text = item.SubItems[1].Text;
			LanguageHelperInfo selectedLanguage = (LanguageHelperInfo)(lstLanguages.Items[index].Tag);
			SetRegionCombo(selectedLanguage.Region);
			SetScriptCombo(selectedLanguage.Script);
			SetVariantCombo(selectedLanguage.Variant);
			UpdateState();
		}

		/// <summary>
		/// Returns false with index -1 in three cases: during a programmatic selection, when zero
		/// or several rows are selected, or when the index is out of range.
		/// </summary>
		bool ValidLanguageSelected(out int index)
		{
			index = -1;
			if (ignoreLanguageSelection)
				return false;

			if (lstLanguages.SelectedIndices.Count != 1)
				return false;
			var selectedIndex = lstLanguages.SelectedIndices[0];
			if (selectedIndex < 0 || selectedIndex >= lstLanguages.Items.Count)
				return false;
			index = selectedIndex;
			return true;
		}

		/// <summary>
		/// Clicking the column already sorted flips its direction, while clicking another column
		/// switches to it in ascending order. A new sorter is made when a search has cleared the
		/// old one.
		/// </summary>
		void lstLanguages_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			var sorter = lstLanguages.ListViewItemSorter as StringColumnSorter ?? new StringColumnSorter();
			if (e.Column == sorter.SortColumn)
			{
				// Reverse the current sort direction for this column.
				sorter.Order = (sorter.Order == SortOrder.Ascending)
					? SortOrder.Descending
					: SortOrder.Ascending;
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				sorter.SortColumn = e.Column;
				sorter.Order = SortOrder.Ascending;
			}

			// Perform the sort with these new sort options.
			lstLanguages.ListViewItemSorter = sorter;
			lstLanguages.Sort();
		}

		/// <summary>
		/// Has the EventHandler signature so that the combo box events can be wired straight to
		/// UpdateState.
		/// </summary>
		void UpdateState(object sender, EventArgs e)
		{
			UpdateState();
		}

		/// <summary>
		/// Rebuilds the list on each keystroke. Without a sorter, rows keep the order returned by
		/// FindAllLanguageMatches. Text of zero or one character leaves the list empty. When
		/// nothing matches, a single placeholder row with no Tag is shown and the list is disabled.
		/// </summary>
		void txtSearch_TextChanged(object sender, EventArgs e)
		{
			lstLanguages.BeginUpdate();
			try
			{
				lstLanguages.Items.Clear();
				lstLanguages.ListViewItemSorter = null;

				var searchText = txtSearch.Text ?? "";
				if (searchText.Length > 1)
				{
					foreach (var itemInfo in LanguageIdHelper.FindAllLanguageMatches(searchText).Take(1000))
					{
						var item = new ListViewItem(new[] { itemInfo.Iso6393Code, itemInfo.Name });
						item.Tag = itemInfo;
						lstLanguages.Items.Add(item);
					}
					if (lstLanguages.Items.Count == 0)
					{
						lstLanguages.Items.Add(new ListViewItem(new[] { "", Localizer.Str("LanguageIDSelectionForm_9", "Language not found") }));
						lstLanguages.Enabled = false;
					}
					else
					{
						lstLanguages.Enabled = true;
					}
				}
			}
			finally
			{
				// Inside finally, so the list always resumes painting even if the search throws.
				lstLanguages.EndUpdate();
			}
			UpdateState();
		}

		void txtLanguageName_TextChanged(object sender, EventArgs e)
		{
			UpdateState();
		}

		/// <summary>
		/// The variant combo is editable. When no registered variant has this code, including null,
		/// the raw code is placed in its text instead of being lost.
		/// </summary>
		void SetVariantCombo(string variantCode)
		{
			cmbxVariant.SelectedItem = cmbxVariant.Items.OfType<VariantSubtag>().FirstOrDefault(variant => variant.Code == variantCode);
			if (cmbxVariant.SelectedIndex == -1)
				cmbxVariant.Text = variantCode;
		}

		/// <summary>
		/// The region and script combos are drop-down lists. An unknown code therefore falls back
		/// to index 0, the blank entry PopulateSubtags adds first.
		/// </summary>
		void SetRegionCombo(string regionCode)
		{
			cmbxRegion.SelectedItem = cmbxRegion.Items.OfType<RegionSubtag>().FirstOrDefault(region => region.Code == regionCode);
			if (cmbxRegion.SelectedIndex == -1)
				cmbxRegion.SelectedIndex = 0;
		}

		void SetScriptCombo(string scriptCode)
		{
			cmbxScript.SelectedItem = cmbxScript.Items.OfType<ScriptSubtag>().FirstOrDefault(script => script.Code == scriptCode);
			if (cmbxScript.SelectedIndex == -1)
				cmbxScript.SelectedIndex = 0;
		}

		/// <summary>
		/// Select an item by language name.
		/// </summary>
		void SelectItemByName(string languageName)
		{
			if (string.IsNullOrEmpty(languageName))
				return;

			lstLanguages.SelectedIndices.Clear();
			for (int i = 0; i < lstLanguages.Items.Count; i++)
			{
				if (lstLanguages.Items[i].SubItems[1].Text == languageName)
				{
					ignoreLanguageSelection = true;
					lstLanguages.SelectedIndices.Add(i);
					lstLanguages.TopItem = lstLanguages.Items[i];
					lstLanguages.Focus();
					ignoreLanguageSelection = false;
					break;
				}
			}
		}

		/// <summary>
		/// The summary shows the normalized name, with the DisplayId in parentheses only when a
		/// code is selected. For a restricted project, every control is disabled and validation is
		/// skipped.
		/// </summary>
		void UpdateState()
		{
			LanguageId selectedId = SelectedCode;
			string languageName = StringUtils.NormalizeSpaces(this.txtLanguageName.Text);
			lblChosenCode.Text = languageName + (selectedId != null ? " (" + selectedId.DisplayId + ")" : string.Empty);
			if (restrictedProject != null)
			{
				txtSearch.Enabled = lstLanguages.Enabled = txtLanguageName.Enabled = btnOk.Enabled = cmbxRegion.Enabled =
					cmbxScript.Enabled = cmbxVariant.Enabled = false;
				return;
			}

			// The name must be non-empty. Unless it equals the initial name, it must also differ
			// from the Language setting of every accessible project.
			bool valid = true;
			if (string.IsNullOrEmpty(languageName))
			{
				errorProvider.SetError(txtLanguageName, errNameNotSet);
				valid = false;
			} else if (languageName != _initialLanguageName && ScrTextCollection.ScrTexts(IncludeProjects.AllAccessible).Any(s =>
				s.Settings.GetSetting(Paratext.Data.ProjectSettingsAccess.Setting.Language, "", true) == languageName))
			{
				errorProvider.SetError(txtLanguageName, errNameNotUnique);
				valid = false;
			} else
			{
				errorProvider.SetError(txtLanguageName, null);
			}
			// set error for variant
			if (string.IsNullOrEmpty(cmbxVariant.Text) || cmbxVariant.Items.OfType<VariantSubtag>().FirstOrDefault(variant => variant.Name == cmbxVariant.Text) != null)
			{
				errorProvider.SetError(cmbxVariant, null);
			} else if (cmbxVariant.Text.Any(c => (c < 'A' || c > 'Z') && (c < 'a' || c > 'z') && (c < '0' || c > '9'))) // disallow unknown variant codes
			{
				errorProvider.SetError(cmbxVariant, errInvalidVariantChar);
				valid = false;
			} else
			{
				errorProvider.SetError(cmbxVariant, null);
			}
			// Checked only when everything else is valid. The error goes on the variant combo
			// because adding a script, region or variant changes the Id.
			if (valid && selectedId != null && PathUtils.IsReservedFileName(selectedId.Id))
			{
				errorProvider.SetError(cmbxVariant, errReservedFileName);
				valid = false;
			}
			btnOk.Enabled = selectedId != null && valid;
		}

		/// <summary>
		/// Each combo gets a blank first entry meaning "none", followed by the non-deprecated
		/// registered subtags. The region "TW" is added as a copy named "Taiwan".
		/// </summary>
		void PopulateSubtags()
		{
			cmbxScript.Items.Add("");
			foreach (ScriptSubtag script in StandardSubtags.RegisteredScripts.Where(r => !r.IsDeprecated))
			{
				cmbxScript.Items.Add(script);
			}
			cmbxRegion.Items.Add("");
			foreach (RegionSubtag region in StandardSubtags.RegisteredRegions.Where(r => !r.IsDeprecated))
			{
				if ("TW" == region.Code)
				{
					cmbxRegion.Items.Add(new RegionSubtag(region, "Taiwan"));
				}
				else
				{
					cmbxRegion.Items.Add(region);
				}
			}
			cmbxVariant.Items.Add("");
			foreach (VariantSubtag variant in StandardSubtags.RegisteredVariants.Where(r => !r.IsDeprecated))
			{
				cmbxVariant.Items.Add(variant);
			}
		}

		/// <summary>
		/// components owns the errorProvider, so disposing it releases that too.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout rows from top to bottom are: ribbon, name, search group (which takes the spare
		/// height), advanced group, help, summary, buttons. Script and region are fixed lists; the
		/// variant is editable, with a maximum length of 8. All three combos send both their index
		/// and text changes to UpdateState.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.lblIdentifier = new Label();
			this.lblChosenCode = new Label();
			this.lblLanguageName = new Label();
			this.txtLanguageName = new TextBox();
			this.groupBox1 = new GroupBox();
			this.tableLayoutPanel5 = new TableLayoutPanel();
			this.lstLanguages = new ListView();
			this.colCode = new ColumnHeader();
			this.colName = new ColumnHeader();
			this.lblSearch = new Label();
			this.txtSearch = new EnterTextBox();
			this.groupBox2 = new GroupBox();
			this.tableLayoutPanel6 = new TableLayoutPanel();
			this.cmbxVariant = new ComboBox();
			this.lblRegion = new Label();
			this.lblScript = new Label();
			this.cmbxScript = new ComboBox();
			this.lblVariant = new Label();
			this.cmbxRegion = new ComboBox();
			this.helpBoxControl1 = new HelpBoxControlProxy();
			this.rbnChangeOnRegistryMsg = new RibbonWarningMessage();
			this.errorProvider = new ErrorProvider(this.components);
			this.theme = new ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tableLayoutPanel5.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.tableLayoutPanel6.SuspendLayout();
			((ISupportInitialize)(this.errorProvider)).BeginInit();
			((ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 6);
			this.tableLayoutPanel1.Controls.Add(this.lblIdentifier, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.lblChosenCode, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this.lblLanguageName, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.txtLanguageName, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.groupBox2, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.helpBoxControl1, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.rbnChangeOnRegistryMsg, 0, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 7;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(369, 623);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 2);
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.btnOk, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.btnCancel, 1, 0);
			this.tableLayoutPanel2.Location = new Point(3, 588);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.Size = new Size(363, 32);
			this.tableLayoutPanel2.TabIndex = 1;
			this.theme.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
			// 
			// btnOk
			// 
			this.btnOk.Anchor = AnchorStyles.Right;
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Location = new Point(204, 4);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new Size(75, 23);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "OK";
			this.theme.SetThemeForeColor(this.btnOk, "text_normal");
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Left;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(285, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblIdentifier
			// 
			this.lblIdentifier.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.lblIdentifier.AutoSize = true;
			this.lblIdentifier.Location = new Point(3, 572);
			this.lblIdentifier.Name = "lblIdentifier";
			this.lblIdentifier.Size = new Size(89, 13);
			this.lblIdentifier.TabIndex = 3;
			this.lblIdentifier.Text = "Summary:";
			this.theme.SetThemeForeColor(this.lblIdentifier, "text_normal");
			// 
			// lblChosenCode
			// 
			this.lblChosenCode.Anchor = AnchorStyles.Left;
			this.lblChosenCode.AutoSize = true;
			this.lblChosenCode.Location = new Point(98, 572);
			this.lblChosenCode.Name = "lblChosenCode";
			this.lblChosenCode.Size = new Size(14, 13);
			this.lblChosenCode.TabIndex = 3;
			this.lblChosenCode.Text = "#";
			this.theme.SetThemeForeColor(this.lblChosenCode, "text_normal");
			// 
			// lblLanguageName
			// 
			this.lblLanguageName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.lblLanguageName.AutoSize = true;
			this.lblLanguageName.Location = new Point(3, 32);
			this.lblLanguageName.Name = "lblLanguageName";
			this.lblLanguageName.Size = new Size(89, 13);
			this.lblLanguageName.TabIndex = 5;
			this.lblLanguageName.Text = "Language Name:";
			this.theme.SetThemeForeColor(this.lblLanguageName, "text_normal");
			// 
			// txtLanguageName
			// 
			this.txtLanguageName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.errorProvider.SetIconAlignment(this.txtLanguageName, ErrorIconAlignment.MiddleLeft);
			this.txtLanguageName.Location = new Point(110, 29);
			this.txtLanguageName.Margin = new Padding(15, 3, 3, 3);
			this.txtLanguageName.Name = "txtLanguageName";
			this.txtLanguageName.Size = new Size(256, 20);
			this.txtLanguageName.TabIndex = 6;
			this.theme.SetThemeForeColor(this.txtLanguageName, "text_normal");
			this.txtLanguageName.TextChanged += new EventHandler(this.txtLanguageName_TextChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel1.SetColumnSpan(this.groupBox1, 2);
			this.groupBox1.Controls.Add(this.tableLayoutPanel5);
			this.groupBox1.Location = new Point(3, 55);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(363, 344);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Identifier";
			this.theme.SetThemeForeColor(this.groupBox1, "text_normal");
			// 
			// tableLayoutPanel5
			// 
			this.tableLayoutPanel5.ColumnCount = 2;
			this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel5.Controls.Add(this.lstLanguages, 0, 1);
			this.tableLayoutPanel5.Controls.Add(this.lblSearch, 0, 0);
			this.tableLayoutPanel5.Controls.Add(this.txtSearch, 1, 0);
			this.tableLayoutPanel5.Dock = DockStyle.Fill;
			this.tableLayoutPanel5.Location = new Point(3, 16);
			this.tableLayoutPanel5.Name = "tableLayoutPanel5";
			this.tableLayoutPanel5.RowCount = 2;
			this.tableLayoutPanel5.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel5.Size = new Size(357, 325);
			this.tableLayoutPanel5.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel5, "text_normal");
			// 
			// lstLanguages
			// 
			this.lstLanguages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lstLanguages.Columns.AddRange(new ColumnHeader[] { this.colCode, this.colName });
			this.tableLayoutPanel5.SetColumnSpan(this.lstLanguages, 2);
			this.lstLanguages.FullRowSelect = true;
			this.lstLanguages.HideSelection = false;
			this.lstLanguages.Location = new Point(3, 29);
			this.lstLanguages.MultiSelect = false;
			this.lstLanguages.Name = "lstLanguages";
			this.lstLanguages.Size = new Size(351, 293);
			this.lstLanguages.TabIndex = 1;
			this.lstLanguages.UseCompatibleStateImageBehavior = false;
			this.lstLanguages.View = View.Details;
			this.lstLanguages.ColumnClick += new ColumnClickEventHandler(this.lstLanguages_ColumnClick);
			this.lstLanguages.SelectedIndexChanged += new EventHandler(this.lstLanguages_SelectedIndexChanged);
			// 
			// colCode
			// 
			this.colCode.Text = "Code";
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 250;
			// 
			// lblSearch
			// 
			this.lblSearch.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.lblSearch.AutoSize = true;
			this.lblSearch.Location = new Point(3, 6);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new Size(41, 13);
			this.lblSearch.TabIndex = 0;
			this.lblSearch.Text = "Search";
			this.theme.SetThemeForeColor(this.lblSearch, "text_normal");
			// 
			// txtSearch
			// 
			this.txtSearch.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.errorProvider.SetIconAlignment(this.txtSearch, ErrorIconAlignment.MiddleLeft);
			this.txtSearch.Location = new Point(50, 3);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new Size(304, 20);
			this.txtSearch.TabIndex = 0;
			this.theme.SetThemeForeColor(this.txtSearch, "text_normal");
			this.txtSearch.TextChanged += new EventHandler(this.txtSearch_TextChanged);
			// 
			// groupBox2
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.groupBox2, 2);
			this.groupBox2.Controls.Add(this.tableLayoutPanel6);
			this.groupBox2.Dock = DockStyle.Fill;
			this.groupBox2.Location = new Point(3, 405);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(363, 100);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Advanced";
			this.theme.SetThemeForeColor(this.groupBox2, "text_normal");
			// 
			// tableLayoutPanel6
			// 
			this.tableLayoutPanel6.ColumnCount = 2;
			this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel6.Controls.Add(this.cmbxVariant, 1, 2);
			this.tableLayoutPanel6.Controls.Add(this.lblRegion, 0, 1);
			this.tableLayoutPanel6.Controls.Add(this.lblScript, 0, 0);
			this.tableLayoutPanel6.Controls.Add(this.cmbxScript, 1, 0);
			this.tableLayoutPanel6.Controls.Add(this.lblVariant, 0, 2);
			this.tableLayoutPanel6.Controls.Add(this.cmbxRegion, 1, 1);
			this.tableLayoutPanel6.Dock = DockStyle.Fill;
			this.tableLayoutPanel6.Location = new Point(3, 16);
			this.tableLayoutPanel6.Name = "tableLayoutPanel6";
			this.tableLayoutPanel6.RowCount = 3;
			this.tableLayoutPanel6.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel6.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel6.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel6.Size = new Size(357, 81);
			this.tableLayoutPanel6.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel6, "text_normal");
			// 
			// cmbxVariant
			// 
			this.cmbxVariant.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cmbxVariant.FormattingEnabled = true;
			this.errorProvider.SetIconAlignment(this.cmbxVariant, ErrorIconAlignment.MiddleLeft);
			this.cmbxVariant.Location = new Point(53, 57);
			this.cmbxVariant.MaxLength = 8;
			this.cmbxVariant.Name = "cmbxVariant";
			this.cmbxVariant.Size = new Size(301, 21);
			this.cmbxVariant.TabIndex = 2;
			this.theme.SetThemeForeColor(this.cmbxVariant, "text_normal");
			this.cmbxVariant.SelectedIndexChanged += new EventHandler(this.UpdateState);
			this.cmbxVariant.TextChanged += new EventHandler(this.UpdateState);
			// 
			// lblRegion
			// 
			this.lblRegion.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.lblRegion.AutoSize = true;
			this.lblRegion.Location = new Point(3, 34);
			this.lblRegion.Name = "lblRegion";
			this.lblRegion.Size = new Size(44, 13);
			this.lblRegion.TabIndex = 1;
			this.lblRegion.Text = "Region:";
			this.theme.SetThemeForeColor(this.lblRegion, "text_normal");
			// 
			// lblScript
			// 
			this.lblScript.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.lblScript.AutoSize = true;
			this.lblScript.Location = new Point(3, 7);
			this.lblScript.Name = "lblScript";
			this.lblScript.Size = new Size(44, 13);
			this.lblScript.TabIndex = 0;
			this.lblScript.Text = "Script:";
			this.theme.SetThemeForeColor(this.lblScript, "text_normal");
			// 
			// cmbxScript
			// 
			this.cmbxScript.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cmbxScript.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbxScript.FormattingEnabled = true;
			this.errorProvider.SetIconAlignment(this.cmbxScript, ErrorIconAlignment.MiddleLeft);
			this.cmbxScript.Location = new Point(53, 3);
			this.cmbxScript.Name = "cmbxScript";
			this.cmbxScript.Size = new Size(301, 21);
			this.cmbxScript.TabIndex = 0;
			this.theme.SetThemeForeColor(this.cmbxScript, "text_normal");
			this.cmbxScript.SelectedIndexChanged += new EventHandler(this.UpdateState);
			this.cmbxScript.TextChanged += new EventHandler(this.UpdateState);
			// 
			// lblVariant
			// 
			this.lblVariant.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.lblVariant.AutoSize = true;
			this.lblVariant.Location = new Point(3, 61);
			this.lblVariant.Name = "lblVariant";
			this.lblVariant.Size = new Size(44, 13);
			this.lblVariant.TabIndex = 2;
			this.lblVariant.Text = "Variant:";
			this.theme.SetThemeForeColor(this.lblVariant, "text_normal");
			// 
			// cmbxRegion
			// 
			this.cmbxRegion.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cmbxRegion.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbxRegion.FormattingEnabled = true;
			this.errorProvider.SetIconAlignment(this.cmbxRegion, ErrorIconAlignment.MiddleLeft);
			this.cmbxRegion.Location = new Point(53, 30);
			this.cmbxRegion.Name = "cmbxRegion";
			this.cmbxRegion.Size = new Size(301, 21);
			this.cmbxRegion.TabIndex = 1;
			this.theme.SetThemeForeColor(this.cmbxRegion, "text_normal");
			this.cmbxRegion.SelectedIndexChanged += new EventHandler(this.UpdateState);
			this.cmbxRegion.TextChanged += new EventHandler(this.UpdateState);
			// 
			// helpBoxControl1
			// 
			this.helpBoxControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel1.SetColumnSpan(this.helpBoxControl1, 2);
			this.helpBoxControl1.Text = "Choose the identifier for the language and then add advanced fields (if needed) or modify the name.";
			this.helpBoxControl1.Hidden = false;
			this.helpBoxControl1.Location = new Point(2, 510);
			this.helpBoxControl1.Margin = new Padding(2);
			this.helpBoxControl1.Name = "helpBoxControl1";
			this.helpBoxControl1.Size = new Size(365, 60);
			this.helpBoxControl1.TabIndex = 2;
			// 
			// rbnChangeOnRegistryMsg
			// 
			this.rbnChangeOnRegistryMsg.AutoDismissMilliseconds = 0;
			this.rbnChangeOnRegistryMsg.AutoSize = true;
			this.rbnChangeOnRegistryMsg.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.rbnChangeOnRegistryMsg, 2);
			this.rbnChangeOnRegistryMsg.Dock = DockStyle.Fill;
			this.rbnChangeOnRegistryMsg.Icon = RibbonIconType.None;
			this.rbnChangeOnRegistryMsg.Location = new Point(0, 0);
			this.rbnChangeOnRegistryMsg.Name = "rbnChangeOnRegistryMsg";
			this.rbnChangeOnRegistryMsg.ShowDismissButton = false;
			this.rbnChangeOnRegistryMsg.Size = new Size(369, 26);
			this.rbnChangeOnRegistryMsg.TabIndex = 7;
			this.rbnChangeOnRegistryMsg.Visible = false;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// LanguageIDSelectionForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(369, 623);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LanguageIDSelectionForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Choose Language Identifier";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tableLayoutPanel5.ResumeLayout(false);
			this.tableLayoutPanel5.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.tableLayoutPanel6.ResumeLayout(false);
			this.tableLayoutPanel6.PerformLayout();
			((ISupportInitialize)(this.errorProvider)).EndInit();
			((ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
