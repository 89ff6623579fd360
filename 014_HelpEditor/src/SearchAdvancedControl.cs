/*
 * Builds a two-column form of labelled fields for an advanced topic search and turns their
 * contents into a HelpSearchAdvancedQuery when Search is clicked. The query read at that moment is
 * kept in currentQuery, so DisplayCurrentQuery can put it back into the fields later. Clear drops
 * the stored query and empties the fields before telling listeners. Both buttons only raise
 * events; applying or removing the filter is left to whoever subscribes.
 */
using System;
using System.Windows.Forms;
using Paratext.SubsystemInterfaces;
using PtxUtils;

namespace HelpEditor
{
	/// <summary>
	/// The advanced search of the help editor's topic list: a field for each part of a help topic searched on;
	/// Search hands the filled-in query to the list, Clear empties the fields and the list's filter.
	/// </summary>
	internal class SearchAdvancedControl : UserControl
	{
		private readonly TextBox uiTitle = new TextBox();
		private readonly TextBox uiTitleNot = new TextBox();
		private readonly TextBox uiKeywords = new TextBox();
		private readonly TextBox uiDialogs = new TextBox();
		private readonly TextBox uiUserViews = new TextBox();
		private readonly TextBox uiYouTrackCases = new TextBox();
		private readonly TextBox uiCreatedModified = new TextBox();
		private readonly TextBox uiComponent = new TextBox();
		private readonly ComboBox uiStatus = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly ComboBox uiPriority = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		/// <summary>
		/// The query of the last Search click, or null before any search and after a clear;
		/// DisplayCurrentQuery reads from it.
		/// </summary>
		private HelpSearchAdvancedQuery currentQuery;

		public event EventHandler<HelpEditorAdvanceSearchStartedEventArgs> SearchClicked;
		public event EventHandler ClearSearchClicked;

		public SearchAdvancedControl()
		{
			// The leading empty string is the "any" choice: ReadQuery's as-cast yields null for
			// it, and DisplayCurrentQuery selects it again when the query has no status. The
			// priority list below works the same way.
			uiStatus.Items.AddRange(new object[] { "", HelpTopicStatus.Draft, HelpTopicStatus.Reviewed, HelpTopicStatus.Complete });
			uiPriority.Items.AddRange(new object[] { "", HelpTopicPriority.Essential, HelpTopicPriority.High,
				HelpTopicPriority.Medium, HelpTopicPriority.Low });
			// AddRow raises RowCount for each field, so rows appear in the order of these calls
			// and the button row lands below the last field.
			var table = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, AutoSize = true };
			AddRow(table, "Title has", uiTitle);
			AddRow(table, "Title does not have", uiTitleNot);
			AddRow(table, "Keywords", uiKeywords);
			AddRow(table, "Dialogs", uiDialogs);
			AddRow(table, "User views", uiUserViews);
			AddRow(table, "YouTrack cases", uiYouTrackCases);
			AddRow(table, "Created/modified (by or on)", uiCreatedModified);
			AddRow(table, "Component", uiComponent);
			AddRow(table, "Status", uiStatus);
			AddRow(table, "Priority", uiPriority);
			var uiSearch = new Button { Text = "Search", AutoSize = true };
			var uiClear = new Button { Text = "Clear", AutoSize = true };
			// The query is read and stored before the event is raised, so a handler that calls
			// DisplayCurrentQuery sees the values just searched for.
			uiSearch.Click += (s, e) => SearchClicked?.Invoke(this, new HelpEditorAdvanceSearchStartedEventArgs(currentQuery = ReadQuery()));
			uiClear.Click += (s, e) =>
			{
				// The fields and stored query are emptied before listeners hear of the clear.
				ClearSearch();
				ClearSearchClicked?.Invoke(this, EventArgs.Empty);
			};
			var buttons = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill };
			buttons.Controls.AddRange(new Control[] { uiSearch, uiClear });
			// The buttons go in the field column of a new row after the last field; the
			// post-increment keeps RowCount in step with the rows used.
			table.Controls.Add(buttons, 1, table.RowCount++);
			Controls.Add(table);
			Size = new System.Drawing.Size(420, 330);
			// Theme colours are applied once here; without a theme extender the control keeps its
			// default colours.
			UpdateTheme();
		}

		private static void AddRow(TableLayoutPanel table, string label, Control field)
		{
			// Every field gets the same width so the second column lines up.
			field.Width = 260;
			table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
			// The label goes in column 0 and the field in column 1 of the same row; RowCount is
			// raised only after both are placed.
			table.Controls.Add(field, 1, table.RowCount++);
		}

		private HelpSearchAdvancedQuery ReadQuery()
		{
			// Text boxes give their text as is, empty when blank; each drop-down gives null for
			// its blank entry or when nothing is selected.
			return new HelpSearchAdvancedQuery
			{
				TitleContent = uiTitle.Text,
				TitleContentDoesNotHave = uiTitleNot.Text,
				Keywords = uiKeywords.Text,
				Dialogs = uiDialogs.Text,
				UserViews = uiUserViews.Text,
				YouTrackCases = uiYouTrackCases.Text,
				CreatedModified = uiCreatedModified.Text,
				Component = uiComponent.Text,
				Status = uiStatus.SelectedItem as Enum<HelpTopicStatus>?,
				Priority = uiPriority.SelectedItem as Enum<HelpTopicPriority>?
			};
		}

		/// <summary>Shows the last query searched for again (the drop-down reopens with it).</summary>
		public void DisplayCurrentQuery()
		{
			// With no stored query, a new HelpSearchAdvancedQuery supplies the values, which is
			// how ClearSearch resets the fields.
			HelpSearchAdvancedQuery query = currentQuery ?? new HelpSearchAdvancedQuery();
			uiTitle.Text = query.TitleContent;
			uiTitleNot.Text = query.TitleContentDoesNotHave;
			uiKeywords.Text = query.Keywords;
			uiDialogs.Text = query.Dialogs;
			uiUserViews.Text = query.UserViews;
			uiYouTrackCases.Text = query.YouTrackCases;
			uiCreatedModified.Text = query.CreatedModified;
			uiComponent.Text = query.Component;
			// A missing status selects the blank entry; the cast to object lets both branches of
			// the conditional share one type.
			uiStatus.SelectedItem = query.Status.HasValue ? (object) query.Status.Value : "";
			uiPriority.SelectedItem = query.Priority.HasValue ? (object) query.Priority.Value : "";
		}

		public void ClearSearch()
		{
			// Forgetting the query first makes DisplayCurrentQuery fall back to a new query.
			currentQuery = null;
			DisplayCurrentQuery();
		}

		/// <summary>Gives the control the current theme's colours.</summary>
		public void UpdateTheme()
		{
			// If the lookup gives null, the control is not themed at all.
			var themeExtender = DependencyLookup.Get<IThemeExtender>();
			if (themeExtender == null)
				return;
			themeExtender.SetThemeBackColor(this, "background_control");
			themeExtender.SetThemeForeColor(this, "text_normal");
			themeExtender.EndInit();
		}
	}
}
