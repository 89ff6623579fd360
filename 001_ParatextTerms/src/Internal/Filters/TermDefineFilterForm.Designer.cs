namespace Paratext.Terms.Internal.Filters
{
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Paratext.Data;
    using Paratext.Data.Filters;
    using Paratext.Data.Languages;
    using Paratext.Data.Linguistics;
    using Paratext.Data.Terms;
    using Paratext.Data.Terms.Filters;
    using Paratext.Base.Filters;
    using Paratext.Base.Themes;
    using Paratext.Terms.Internal.UI;

    /// <summary>
    /// A form that the user can use to set a filter of the BT grid.
    /// </summary>
    internal class TermDefineFilterForm : DefineFilterForm
	{
		#region Member variables
		private readonly List<Term> allItems;
		private readonly BiblicalTermsGridControlLogic btGridLogic;
		private readonly RenderingCountsProvider countsProviderAll;
		private readonly RenderingCountsProvider countsProviderForLocation;
		private readonly TermFilterSelectionAdapter filterAdapterAll;
		private readonly FilterUIManager<Term> filterUIManagerAll;
		private readonly TermFilterSelectionAdapter filterAdapterWithLocation;
		private readonly FilterUIManager<Term> filterUIManageWithLocation;
		private readonly LocationFilter<Term> locationFilter;
		private readonly BiblicalTermsTextFilterAdapter textFilterAdapter;
		#endregion

		#region Constructors
		/// <summary>
		/// Parameterless constructor.
		/// </summary>
		private TermDefineFilterForm()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="filterManagers">The saved filters.</param>
		/// <param name="filterState">The filter state this dialog should initialize itself from.</param>
		/// <param name="locationFilter">The location filter to use in the main selection adapter.</param>
		public TermDefineFilterForm(LocationFilter<Term> locationFilter,
			BiblicalTermsGridControlLogic btGridLogic,
			BiblicalTermsGridControl btGrid,
			IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers,
			CustomCompoundFilter filterState)
			: base(btGridLogic.ScrText, filterManagers, filterState)
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
			this.btGridLogic = btGridLogic;
			this.locationFilter = locationFilter;

			filterAdapterAll = new TermFilterSelectionAdapter(
				btGridLogic.ScrText,
				// used when user saves a custom filter
				(lf, fm, fs) => new TermDefineFilterForm(lf, btGridLogic, btGrid, fm, fs),
				// Do not use any filter when calculating counts for the adapter
				locationFilter: null);
			filterUIManagerAll = new FilterUIManager<Paratext.Data.Terms.Term>(
				filterAdapterAll,
				new ToolStripDropDownButton(),
				new ToolStripDropDownButton());

			filterAdapterWithLocation = new TermFilterSelectionAdapter(
				btGridLogic.ScrText,
				// used when user saves a custom filter
				(lf, fm, fs) => new TermDefineFilterForm(lf, btGridLogic, btGrid, fm, fs),
				// Use the given location filter (e.g. the checked book filter from the books selector
				// When calculating counts for the adapter)
				locationFilter: locationFilter);
			filterUIManageWithLocation = new FilterUIManager<Paratext.Data.Terms.Term>(
				filterAdapterWithLocation,
				new ToolStripDropDownButton(),
				new ToolStripDropDownButton());

			countsProviderAll =
				new RenderingCountsProvider(btGridLogic.ScrText,
					btGridLogic.UseMorphologyWhenMatchingRenderings ? ParatextLexicalAnalyser.GetWhileHandlingErrors(btGridLogic.ScrText) : null,
					filterAdapterAll
				);

			countsProviderForLocation =
				new RenderingCountsProvider(btGridLogic.ScrText,
					btGridLogic.UseMorphologyWhenMatchingRenderings ? ParatextLexicalAnalyser.GetWhileHandlingErrors(btGridLogic.ScrText) : null,
					filterAdapterWithLocation
				);

			this.allItems = btGridLogic.BiblicalTerms.Terms.ToList();

			textFilterAdapter = new BiblicalTermsTextFilterAdapter(cboTextFilter, txtTextFilter, btGridLogic);
			textFilterAdapter.Setup(
				btGridLogic.ScrText,
				btGrid.GreekFont, btGrid.HebrewFont, btGridLogic.TransliterateLemmas);

			textFilterAdapter.FilterTextChanged += textFilterAdapter_FilterTextChanged;

			lblNoApplyToCurrentList.Visible = !btGridLogic.BiblicalTerms.ContainsDomainsOrCategories;
			if (!btGridLogic.BiblicalTerms.ContainsDomainsOrCategories)
			{
				grpBxCategories.Text += "*";
				grpBxSemanticDomains.Text += "*";
			}

			lstBxCategories.Items.Add(NetLoc.Localizer.Str("TermDefineFilterForm_1", "Any Category"));
			foreach (var category in TermLocalizations.Localizations.Categories)
				lstBxCategories.Items.Add(category);

			lstBxDomains.Items.Add(NetLoc.Localizer.Str("TermDefineFilterForm_2", "Any Domain"));
			foreach (var domain in TermLocalizations.Localizations.Domains)
				lstBxDomains.Items.Add(domain);

			ResetFilter();
		}

		protected override CustomCompoundFilter CurrentFilterInternal
		{
			get
			{
				CustomCompoundFilter ret = new CustomCompoundFilter();

                if (!String.IsNullOrEmpty(textFilterAdapter.FilterText))
                {
					ret.Settings.Add(TermFilterSelectionAdapter.CreateTextSetting(
						textFilterAdapter.FilterText,
						textFilterAdapter.FilterType,
						textFilterAdapter.FilterLanguageId));
                }

				if (!lstBxCategories.SelectedIndices.Contains(0))
				{
					ret.Settings.Add(TermFilterSelectionAdapter.CreateCategorySetting(
						lstBxCategories.SelectedItems.OfType<TermLocalization>().Select(tl => tl.Id)));
				}

				if (!lstBxDomains.SelectedIndices.Contains(0))
				{
					ret.Settings.Add(TermFilterSelectionAdapter.CreateDomainSetting(
						lstBxDomains.SelectedItems.OfType<TermLocalization>().Select(tl => tl.Id)));
				}

				if (rdoHideUntranslatedVerses.Checked)
					ret.Settings.Add(new FilterSetting("hideUntranslated", ""));
				if (rdoTermsWithGlossaryEntries.Checked)
					ret.Settings.Add(new FilterSetting("termsWithGlossaryEntries", ""));
				if (rdoTermsWithNotes.Checked)
					ret.Settings.Add(new FilterSetting("termsWithNotes", ""));
				if (rdoMissingRenderings.Checked)
					ret.Settings.Add(new FilterSetting("missingRenderings", ""));
				if (rdoDeniedRenderings.Checked)
					ret.Settings.Add(new FilterSetting("deniedRenderings", ""));
				if (rdoGuessedRenderings.Checked)
					ret.Settings.Add(new FilterSetting("guessedRenderings", ""));
				if (rdoUnresolvedDiscussionNotes.Checked)
					ret.Settings.Add(new FilterSetting("unresolvedDiscussionNotes", ""));
				if (rdoUnreadDiscussionNotes.Checked)
					ret.Settings.Add(new FilterSetting("unreadDiscussionNotes", ""));

				return ret;
			}
		}
		#endregion

		#region Event handlers

		/// <summary>
		/// The filter text value changed.
		/// </summary>
		/// <param name="newFilterText">The new filter text.</param>
		private void textFilterAdapter_FilterTextChanged(string newFilterText)
		{
			base.UpdateFilterMatchStatus();
		}

		private void UpdateFilterMatchStatus(object sender, EventArgs e)
		{
			base.UpdateFilterMatchStatus();
		}
		#endregion

		#region Private Methods

		protected override void ResetFilter()
		{
			lstBxCategories.SelectedIndices.Clear();
			lstBxCategories.SelectedIndex = 0;

			lstBxDomains.SelectedIndices.Clear();
			lstBxDomains.SelectedIndex = 0;

			rdoAllRenderings.Checked = true;
			rdoHideUntranslatedVerses.Checked = false;
			rdoMissingRenderings.Checked = false;
			rdoTermsWithGlossaryEntries.Checked = false;
			rdoTermsWithNotes.Checked = false;
			rdoDeniedRenderings.Checked = false;
			rdoUnresolvedDiscussionNotes.Checked = false;
			rdoUnreadDiscussionNotes.Checked = false;

			rdoShowUntranslatedVerses.Checked = true;

			textFilterAdapter.Reset();
		}

		protected override void UpdateAdapter()
		{
			filterAdapterAll.CustomCompoundFilter = CurrentFilterInternal;
			filterAdapterWithLocation.CustomCompoundFilter = CurrentFilterInternal;
		}

		protected override void UpdateForSelectedItem(CustomCompoundFilter item)
		{
			ResetFilter();
			foreach (FilterSetting setting in item.Settings)
			{
				switch (setting.Name)
				{
					case "termsWithNotes":
						rdoTermsWithNotes.Checked = true;
						break;
					case "missingRenderings":
						rdoMissingRenderings.Checked = true;
						break;
					case "deniedRenderings":
						rdoDeniedRenderings.Checked = true;
						break;
					case "guessedRenderings":
						rdoGuessedRenderings.Checked = true;
						break;
					case "unresolvedDiscussionNotes":
						rdoUnresolvedDiscussionNotes.Checked = true;
						break;
					case "unreadDiscussionNotes":
						rdoUnreadDiscussionNotes.Checked = true;
						break;
					case "hideUntranslated":
						rdoHideUntranslatedVerses.Checked = true;
						break;
					case "termsWithGlossaryEntries":
						rdoTermsWithGlossaryEntries.Checked = true;
						break;
					case "categories":
						lstBxCategories.SelectedIndices.Remove(0);
						var categoryIds = setting.Value.Split(',');
						for (int j = 0; j < categoryIds.Length; j++)
						{
							var categoryId = categoryIds[j];
							var termCat = lstBxCategories.Items.OfType<TermLocalization>().FirstOrDefault(tl => tl.Id == categoryId);
							if (termCat != null)
								lstBxCategories.SelectedItems.Add(termCat);
						}

						break;
					case "domains":
						lstBxDomains.SelectedIndices.Remove(0);
						var domainIds = setting.Value.Split(',');
						for (int j = 0; j < domainIds.Length; j++)
						{
							var domainId = domainIds[j];
							var termDomain = lstBxDomains.Items.OfType<TermLocalization>().FirstOrDefault(tl => tl.Id == domainId);
							if (termDomain != null)
								lstBxDomains.SelectedItems.Add(termDomain);
						}

						break;

					case "textFilter":
						string filterText;
						TextFilterType filterType;
						LanguageId filterLanguageId;
						TermFilterSelectionAdapter.ParseTextFilterSetting(setting.Value,
							out filterText, out filterType, out filterLanguageId);
						textFilterAdapter.FilterText = filterText;
						textFilterAdapter.SelectFilterItem(filterType, filterLanguageId);
						break;
					default:
						continue;
				}
			}
		}
		#endregion

		#region Designer Props/Methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Initialize Component
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.cboTextFilter = new System.Windows.Forms.ComboBox();
			this.txtTextFilter = new Paratext.Base.ScriptureEditor.HtmlScrTextBox();
			this.lblSeparator = new System.Windows.Forms.Label();
			this.grpBxCategories = new System.Windows.Forms.GroupBox();
			this.lstBxCategories = new System.Windows.Forms.ListBox();
			this.grpBxSemanticDomains = new System.Windows.Forms.GroupBox();
			this.lstBxDomains = new System.Windows.Forms.ListBox();
			this.grpView = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.rdoAllRenderings = new System.Windows.Forms.RadioButton();
			this.rdoMissingRenderings = new System.Windows.Forms.RadioButton();
			this.rdoDeniedRenderings = new System.Windows.Forms.RadioButton();
			this.rdoTermsWithGlossaryEntries = new System.Windows.Forms.RadioButton();
			this.rdoTermsWithNotes = new System.Windows.Forms.RadioButton();
			this.rdoGuessedRenderings = new System.Windows.Forms.RadioButton();
			this.rdoUnresolvedDiscussionNotes = new System.Windows.Forms.RadioButton();
			this.rdoUnreadDiscussionNotes = new System.Windows.Forms.RadioButton();
			this.grpBxHideReferences = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
			this.rdoHideUntranslatedVerses = new System.Windows.Forms.RadioButton();
			this.rdoShowUntranslatedVerses = new System.Windows.Forms.RadioButton();
			this.lblNoApplyToCurrentList = new System.Windows.Forms.Label();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.pnlFilterSpec.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtTextFilter)).BeginInit();
			this.grpBxCategories.SuspendLayout();
			this.grpBxSemanticDomains.SuspendLayout();
			this.grpView.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			this.grpBxHideReferences.SuspendLayout();
			this.tableLayoutPanel7.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlFilterSpec
			// 
			this.pnlFilterSpec.Controls.Add(this.tableLayoutPanel2);
			this.pnlFilterSpec.Size = new System.Drawing.Size(579, 355);
			this.theme.SetThemeForeColor(this.pnlFilterSpec, "text_normal");
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 4;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 27.5F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 27.5F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
			this.tableLayoutPanel2.Controls.Add(this.groupBox1, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.lblSeparator, 2, 0);
			this.tableLayoutPanel2.Controls.Add(this.grpBxCategories, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.grpBxSemanticDomains, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.grpView, 3, 0);
			this.tableLayoutPanel2.Controls.Add(this.grpBxHideReferences, 3, 1);
			this.tableLayoutPanel2.Controls.Add(this.lblNoApplyToCurrentList, 0, 2);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 4;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(579, 355);
			this.tableLayoutPanel2.TabIndex = 2;
			this.theme.SetThemeForeColor(this.tableLayoutPanel2, "text_normal");
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.groupBox1.AutoSize = true;
			this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.SetColumnSpan(this.groupBox1, 4);
			this.groupBox1.Controls.Add(this.tableLayoutPanel3);
			this.groupBox1.Location = new System.Drawing.Point(3, 290);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(573, 62);
			this.groupBox1.TabIndex = 30;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Text Filter";
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.ColumnCount = 3;
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel3.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.cboTextFilter, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this.txtTextFilter, 2, 0);
			this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 16);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 1;
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel3.Size = new System.Drawing.Size(567, 43);
			this.tableLayoutPanel3.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel3, "text_normal");
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 15);
			this.label1.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(27, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Find";
			this.theme.SetThemeForeColor(this.label1, "text_normal");
			// 
			// cboTextFilter
			// 
			this.cboTextFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cboTextFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTextFilter.FormattingEnabled = true;
			this.cboTextFilter.Location = new System.Drawing.Point(33, 11);
			this.cboTextFilter.Name = "cboTextFilter";
			this.cboTextFilter.Size = new System.Drawing.Size(150, 21);
			this.cboTextFilter.TabIndex = 1;
			this.theme.SetThemeForeColor(this.cboTextFilter, "text_normal");
			// 
			// txtTextFilter
			// 
			this.txtTextFilter.AcceptsReturn = false;
			this.txtTextFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTextFilter.FontFeatures = null;
			this.txtTextFilter.IsTextWrapped = true;
			this.txtTextFilter.Location = new System.Drawing.Point(189, 11);
			this.txtTextFilter.MaxLength = 2147483647;
			this.txtTextFilter.Multiline = false;
			this.txtTextFilter.Name = "txtTextFilter";
			this.txtTextFilter.ReadOnly = false;
			this.txtTextFilter.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.txtTextFilter.SelectionLength = 0;
			this.txtTextFilter.SelectionStart = 0;
			this.txtTextFilter.Size = new System.Drawing.Size(375, 20);
			this.txtTextFilter.TabIndex = 2;
			this.theme.SetThemeForeColor(this.txtTextFilter, "text_normal");
			this.txtTextFilter.Title = null;
			// 
			// lblSeparator
			// 
			this.lblSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.lblSeparator.AutoSize = true;
			this.lblSeparator.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblSeparator.Location = new System.Drawing.Point(315, 20);
			this.lblSeparator.Margin = new System.Windows.Forms.Padding(5, 20, 5, 20);
			this.lblSeparator.Name = "lblSeparator";
			this.tableLayoutPanel2.SetRowSpan(this.lblSeparator, 3);
			this.lblSeparator.Size = new System.Drawing.Size(2, 247);
			this.lblSeparator.TabIndex = 34;
			this.theme.SetThemeForeColor(this.lblSeparator, "text_normal");
			// 
			// grpBxCategories
			// 
			this.grpBxCategories.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpBxCategories.Controls.Add(this.lstBxCategories);
			this.grpBxCategories.Location = new System.Drawing.Point(3, 3);
			this.grpBxCategories.Name = "grpBxCategories";
			this.tableLayoutPanel2.SetRowSpan(this.grpBxCategories, 2);
			this.grpBxCategories.Size = new System.Drawing.Size(149, 266);
			this.grpBxCategories.TabIndex = 27;
			this.grpBxCategories.TabStop = false;
			this.grpBxCategories.Text = "Categories";
			// 
			// lstBxCategories
			// 
			this.lstBxCategories.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstBxCategories.FormattingEnabled = true;
			this.lstBxCategories.IntegralHeight = false;
			this.lstBxCategories.Location = new System.Drawing.Point(3, 16);
			this.lstBxCategories.Name = "lstBxCategories";
			this.lstBxCategories.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstBxCategories.Size = new System.Drawing.Size(143, 247);
			this.lstBxCategories.TabIndex = 0;
			this.lstBxCategories.SelectedIndexChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// grpBxSemanticDomains
			// 
			this.grpBxSemanticDomains.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpBxSemanticDomains.Controls.Add(this.lstBxDomains);
			this.grpBxSemanticDomains.Location = new System.Drawing.Point(158, 3);
			this.grpBxSemanticDomains.Name = "grpBxSemanticDomains";
			this.tableLayoutPanel2.SetRowSpan(this.grpBxSemanticDomains, 2);
			this.grpBxSemanticDomains.Size = new System.Drawing.Size(149, 266);
			this.grpBxSemanticDomains.TabIndex = 28;
			this.grpBxSemanticDomains.TabStop = false;
			this.grpBxSemanticDomains.Text = "Semantic Domains";
			// 
			// lstBxDomains
			// 
			this.lstBxDomains.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstBxDomains.FormattingEnabled = true;
			this.lstBxDomains.IntegralHeight = false;
			this.lstBxDomains.Location = new System.Drawing.Point(3, 16);
			this.lstBxDomains.Name = "lstBxDomains";
			this.lstBxDomains.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstBxDomains.Size = new System.Drawing.Size(143, 247);
			this.lstBxDomains.TabIndex = 0;
			this.lstBxDomains.SelectedIndexChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// grpView
			// 
			this.grpView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpView.Controls.Add(this.tableLayoutPanel4);
			this.grpView.Location = new System.Drawing.Point(325, 3);
			this.grpView.Name = "grpView";
			this.grpView.Size = new System.Drawing.Size(251, 207);
			this.grpView.TabIndex = 25;
			this.grpView.TabStop = false;
			this.grpView.Text = "Show Terms and References:";
			// 
			// tableLayoutPanel4
			// 
			this.tableLayoutPanel4.ColumnCount = 1;
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel4.Controls.Add(this.rdoAllRenderings, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this.rdoMissingRenderings, 0, 1);
			this.tableLayoutPanel4.Controls.Add(this.rdoDeniedRenderings, 0, 2);
			this.tableLayoutPanel4.Controls.Add(this.rdoTermsWithGlossaryEntries, 0, 5);
			this.tableLayoutPanel4.Controls.Add(this.rdoTermsWithNotes, 0, 4);
			this.tableLayoutPanel4.Controls.Add(this.rdoGuessedRenderings, 0, 3);
			this.tableLayoutPanel4.Controls.Add(this.rdoUnresolvedDiscussionNotes, 0, 6);
			this.tableLayoutPanel4.Controls.Add(this.rdoUnreadDiscussionNotes, 0, 7);
			this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel4.Location = new System.Drawing.Point(3, 16);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			this.tableLayoutPanel4.RowCount = 8;
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.Size = new System.Drawing.Size(245, 188);
			this.tableLayoutPanel4.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel4, "text_normal");
			// 
			// rdoAllRenderings
			// 
			this.rdoAllRenderings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.rdoAllRenderings.AutoSize = true;
			this.rdoAllRenderings.Location = new System.Drawing.Point(3, 3);
			this.rdoAllRenderings.Name = "rdoAllRenderings";
			this.rdoAllRenderings.Size = new System.Drawing.Size(239, 17);
			this.rdoAllRenderings.TabIndex = 0;
			this.rdoAllRenderings.TabStop = true;
			this.rdoAllRenderings.Text = "All";
			this.theme.SetThemeForeColor(this.rdoAllRenderings, "text_normal");
			this.rdoAllRenderings.UseVisualStyleBackColor = true;
			this.rdoAllRenderings.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// rdoMissingRenderings
			// 
			this.rdoMissingRenderings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.rdoMissingRenderings.AutoSize = true;
			this.rdoMissingRenderings.Location = new System.Drawing.Point(3, 26);
			this.rdoMissingRenderings.Name = "rdoMissingRenderings";
			this.rdoMissingRenderings.Size = new System.Drawing.Size(239, 17);
			this.rdoMissingRenderings.TabIndex = 1;
			this.rdoMissingRenderings.TabStop = true;
			this.rdoMissingRenderings.Text = "Which have missing renderings";
			this.theme.SetThemeForeColor(this.rdoMissingRenderings, "text_normal");
			this.rdoMissingRenderings.UseVisualStyleBackColor = true;
			this.rdoMissingRenderings.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// rdoDeniedRenderings
			// 
			this.rdoDeniedRenderings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rdoDeniedRenderings.AutoSize = true;
			this.rdoDeniedRenderings.Location = new System.Drawing.Point(3, 49);
			this.rdoDeniedRenderings.Name = "rdoDeniedRenderings";
			this.rdoDeniedRenderings.Size = new System.Drawing.Size(239, 17);
			this.rdoDeniedRenderings.TabIndex = 2;
			this.rdoDeniedRenderings.TabStop = true;
			this.rdoDeniedRenderings.Text = "Which have denied renderings";
			this.theme.SetThemeForeColor(this.rdoDeniedRenderings, "text_normal");
			this.rdoDeniedRenderings.UseVisualStyleBackColor = true;
			this.rdoDeniedRenderings.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// rdoTermsWithGlossaryEntries
			// 
			this.rdoTermsWithGlossaryEntries.AutoSize = true;
			this.rdoTermsWithGlossaryEntries.Location = new System.Drawing.Point(3, 118);
			this.rdoTermsWithGlossaryEntries.Name = "rdoTermsWithGlossaryEntries";
			this.rdoTermsWithGlossaryEntries.Size = new System.Drawing.Size(158, 17);
			this.rdoTermsWithGlossaryEntries.TabIndex = 3;
			this.rdoTermsWithGlossaryEntries.TabStop = true;
			this.rdoTermsWithGlossaryEntries.Text = "Which have glossary entries";
			this.theme.SetThemeForeColor(this.rdoTermsWithGlossaryEntries, "text_normal");
			this.rdoTermsWithGlossaryEntries.UseVisualStyleBackColor = true;
			this.rdoTermsWithGlossaryEntries.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// rdoTermsWithNotes
			// 
			this.rdoTermsWithNotes.AutoSize = true;
			this.rdoTermsWithNotes.Location = new System.Drawing.Point(3, 95);
			this.rdoTermsWithNotes.Name = "rdoTermsWithNotes";
			this.rdoTermsWithNotes.Size = new System.Drawing.Size(189, 17);
			this.rdoTermsWithNotes.TabIndex = 4;
			this.rdoTermsWithNotes.TabStop = true;
			this.rdoTermsWithNotes.Text = "Which have rendering descriptions";
			this.theme.SetThemeForeColor(this.rdoTermsWithNotes, "text_normal");
			this.rdoTermsWithNotes.UseVisualStyleBackColor = true;
			this.rdoTermsWithNotes.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// rdoGuessedRenderings
			// 
			this.rdoGuessedRenderings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rdoGuessedRenderings.AutoSize = true;
			this.rdoGuessedRenderings.Location = new System.Drawing.Point(3, 72);
			this.rdoGuessedRenderings.Name = "rdoGuessedRenderings";
			this.rdoGuessedRenderings.Size = new System.Drawing.Size(239, 17);
			this.rdoGuessedRenderings.TabIndex = 5;
			this.rdoGuessedRenderings.TabStop = true;
			this.rdoGuessedRenderings.Text = "Which have guessed renderings";
			this.theme.SetThemeForeColor(this.rdoGuessedRenderings, "text_normal");
			this.rdoGuessedRenderings.UseVisualStyleBackColor = true;
			this.rdoGuessedRenderings.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// rdoUnresolvedDiscussionNotes
			// 
			this.rdoUnresolvedDiscussionNotes.AutoSize = true;
			this.rdoUnresolvedDiscussionNotes.Location = new System.Drawing.Point(3, 141);
			this.rdoUnresolvedDiscussionNotes.Name = "rdoUnresolvedDiscussionNotes";
			this.rdoUnresolvedDiscussionNotes.Size = new System.Drawing.Size(219, 17);
			this.rdoUnresolvedDiscussionNotes.TabIndex = 6;
			this.rdoUnresolvedDiscussionNotes.TabStop = true;
			this.rdoUnresolvedDiscussionNotes.Text = "Which have unresolved discussion notes";
			this.theme.SetThemeForeColor(this.rdoUnresolvedDiscussionNotes, "text_normal");
			this.rdoUnresolvedDiscussionNotes.UseVisualStyleBackColor = true;
			this.rdoUnresolvedDiscussionNotes.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// rdoUnreadDiscussionNotes
			// 
			this.rdoUnreadDiscussionNotes.AutoSize = true;
			this.rdoUnreadDiscussionNotes.Location = new System.Drawing.Point(3, 164);
			this.rdoUnreadDiscussionNotes.Name = "rdoUnreadDiscussionNotes";
			this.rdoUnreadDiscussionNotes.Size = new System.Drawing.Size(200, 17);
			this.rdoUnreadDiscussionNotes.TabIndex = 7;
			this.rdoUnreadDiscussionNotes.TabStop = true;
			this.rdoUnreadDiscussionNotes.Text = "Which have unread discussion notes";
			this.theme.SetThemeForeColor(this.rdoUnreadDiscussionNotes, "text_normal");
			this.rdoUnreadDiscussionNotes.UseVisualStyleBackColor = true;
			this.rdoUnreadDiscussionNotes.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// grpBxHideReferences
			// 
			this.grpBxHideReferences.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpBxHideReferences.Controls.Add(this.tableLayoutPanel7);
			this.grpBxHideReferences.Location = new System.Drawing.Point(325, 216);
			this.grpBxHideReferences.Name = "grpBxHideReferences";
			this.tableLayoutPanel2.SetRowSpan(this.grpBxHideReferences, 2);
			this.grpBxHideReferences.Size = new System.Drawing.Size(251, 68);
			this.grpBxHideReferences.TabIndex = 31;
			this.grpBxHideReferences.TabStop = false;
			this.grpBxHideReferences.Text = "Show references for:";
			// 
			// tableLayoutPanel7
			// 
			this.tableLayoutPanel7.ColumnCount = 1;
			this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel7.Controls.Add(this.rdoHideUntranslatedVerses, 0, 0);
			this.tableLayoutPanel7.Controls.Add(this.rdoShowUntranslatedVerses, 0, 1);
			this.tableLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel7.Location = new System.Drawing.Point(3, 16);
			this.tableLayoutPanel7.Name = "tableLayoutPanel7";
			this.tableLayoutPanel7.RowCount = 3;
			this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel7.Size = new System.Drawing.Size(245, 49);
			this.tableLayoutPanel7.TabIndex = 24;
			this.theme.SetThemeForeColor(this.tableLayoutPanel7, "text_normal");
			// 
			// rdoHideUntranslatedVerses
			// 
			this.rdoHideUntranslatedVerses.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.rdoHideUntranslatedVerses.AutoSize = true;
			this.rdoHideUntranslatedVerses.Location = new System.Drawing.Point(3, 3);
			this.rdoHideUntranslatedVerses.Name = "rdoHideUntranslatedVerses";
			this.rdoHideUntranslatedVerses.Size = new System.Drawing.Size(239, 17);
			this.rdoHideUntranslatedVerses.TabIndex = 0;
			this.rdoHideUntranslatedVerses.TabStop = true;
			this.rdoHideUntranslatedVerses.Text = "Translated verses";
			this.theme.SetThemeForeColor(this.rdoHideUntranslatedVerses, "text_normal");
			this.rdoHideUntranslatedVerses.UseVisualStyleBackColor = true;
			this.rdoHideUntranslatedVerses.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// rdoShowUntranslatedVerses
			// 
			this.rdoShowUntranslatedVerses.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.rdoShowUntranslatedVerses.AutoSize = true;
			this.rdoShowUntranslatedVerses.Location = new System.Drawing.Point(3, 26);
			this.rdoShowUntranslatedVerses.Name = "rdoShowUntranslatedVerses";
			this.rdoShowUntranslatedVerses.Size = new System.Drawing.Size(239, 17);
			this.rdoShowUntranslatedVerses.TabIndex = 1;
			this.rdoShowUntranslatedVerses.TabStop = true;
			this.rdoShowUntranslatedVerses.Text = "Translated and untranslated verses";
			this.theme.SetThemeForeColor(this.rdoShowUntranslatedVerses, "text_normal");
			this.rdoShowUntranslatedVerses.UseVisualStyleBackColor = true;
			this.rdoShowUntranslatedVerses.CheckedChanged += new System.EventHandler(this.UpdateFilterMatchStatus);
			// 
			// lblNoApplyToCurrentList
			// 
			this.lblNoApplyToCurrentList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblNoApplyToCurrentList.AutoSize = true;
			this.tableLayoutPanel2.SetColumnSpan(this.lblNoApplyToCurrentList, 2);
			this.lblNoApplyToCurrentList.Location = new System.Drawing.Point(3, 273);
			this.lblNoApplyToCurrentList.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.lblNoApplyToCurrentList.Name = "lblNoApplyToCurrentList";
			this.lblNoApplyToCurrentList.Size = new System.Drawing.Size(304, 13);
			this.lblNoApplyToCurrentList.TabIndex = 35;
			this.lblNoApplyToCurrentList.Text = "* Does not apply to current list";
			this.lblNoApplyToCurrentList.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.theme.SetThemeForeColor(this.lblNoApplyToCurrentList, "text_normal");
			// 
			// TermDefineFilterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(579, 441);
			this.Name = "TermDefineFilterForm";
			this.Text = "Biblical Terms Filter";
			this.pnlFilterSpec.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtTextFilter)).EndInit();
			this.grpBxCategories.ResumeLayout(false);
			this.grpBxSemanticDomains.ResumeLayout(false);
			this.grpView.ResumeLayout(false);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.grpBxHideReferences.ResumeLayout(false);
			this.tableLayoutPanel7.ResumeLayout(false);
			this.tableLayoutPanel7.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel2;
		private GroupBox groupBox1;
		private GroupBox grpView;
		private TableLayoutPanel tableLayoutPanel4;
		private RadioButton rdoAllRenderings;
		private RadioButton rdoMissingRenderings;
		private RadioButton rdoDeniedRenderings;
		private RadioButton rdoTermsWithGlossaryEntries;
		private RadioButton rdoTermsWithNotes;
		private GroupBox grpBxSemanticDomains;
		private GroupBox grpBxHideReferences;
		private TableLayoutPanel tableLayoutPanel7;
		private RadioButton rdoHideUntranslatedVerses;
		private RadioButton rdoShowUntranslatedVerses;
		private Label lblSeparator;
		private GroupBox grpBxCategories;
		private TableLayoutPanel tableLayoutPanel3;
		private Label label1;
		private ComboBox cboTextFilter;
		private Paratext.Base.ScriptureEditor.HtmlScrTextBox txtTextFilter;
		private ListBox lstBxCategories;
		private ListBox lstBxDomains;
		private Label lblNoApplyToCurrentList;
		private RadioButton rdoGuessedRenderings;
		private RadioButton rdoUnresolvedDiscussionNotes;
		private RadioButton rdoUnreadDiscussionNotes;
		private ThemeExtender theme;
		#endregion
	}
}
