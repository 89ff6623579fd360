/*
 * Lays out an edit field for each property of one help topic and writes every change straight into
 * that HelpDataItem, then asks the owning editor form to refresh its window title. Each row pairs
 * a field with a store action that copies the field's value into the item; AddRow hooks that
 * action to the field's change event. DisplayCurrentItem copies the item back into the fields with
 * the displaying flag set, so those programmatic changes are not taken for edits and written back.
 * The title field can be tinted to show an error, and the next display resets it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using HelpSystem.Internal;
using Paratext.SubsystemInterfaces;
using PtxUtils;

namespace HelpEditor
{
	/// <summary>
	/// The properties pane of a help topic editor: the topic's title, kind, status, priority and search fields.
	/// Each edit goes straight into the edited item, and the editor's title shows that it has changed.
	/// </summary>
	internal class TopicPropertiesControl : UserControl
	{
		/// <summary>
		/// The editor form told to update its title after each edit.
		/// </summary>
		private readonly HelpTopicEditorForm owner;
		/// <summary>
		/// The topic being edited; fields write into it directly, with no separate copy to commit
		/// or discard.
		/// </summary>
		private readonly HelpDataItem item;
		private readonly TextBox uiTitle = new TextBox();
		private readonly ComboBox uiType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly ComboBox uiStatus = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly ComboBox uiPriority = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly TextBox uiKeywords = new TextBox();
		private readonly TextBox uiTags = new TextBox();
		private readonly TextBox uiDialogs = new TextBox();
		private readonly TextBox uiComponent = new TextBox();
		private readonly TextBox uiAltSearchTerms = new TextBox();
		private readonly TextBox uiYouTrackCases = new TextBox();
		private readonly Label uiHistory = new Label { AutoSize = true };
		/// <summary>
		/// True while DisplayCurrentItem fills the fields, so the change handlers skip storing
		/// values that came from the item itself.
		/// </summary>
		private bool displaying;

		public TopicPropertiesControl(HelpTopicEditorForm owner, HelpDataItem item, EditorHelpManager helpManager)
		{
			this.owner = owner;
			this.item = item;
			// These lists have no blank entry, so the store casts in the rows below only ever see
			// one of the listed values once a choice is made.
			uiType.Items.AddRange(new object[] { HelpTopicType.HelpTopic, HelpTopicType.Guide, HelpTopicType.DialogHelp,
				HelpTopicType.TechTopic, HelpTopicType.Snippet });
			uiStatus.Items.AddRange(new object[] { HelpTopicStatus.Draft, HelpTopicStatus.Reviewed, HelpTopicStatus.Complete });
			uiPriority.Items.AddRange(new object[] { HelpTopicPriority.Essential, HelpTopicPriority.High,
				HelpTopicPriority.Medium, HelpTopicPriority.Low });
			// Keywords already used by other topics are offered as the writer types.
			uiKeywords.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			uiKeywords.AutoCompleteSource = AutoCompleteSource.CustomSource;
			// Suggestions are copied once, at construction; keywords added to the help manager
			// later are not offered until a new control is made.
			uiKeywords.AutoCompleteCustomSource.AddRange(helpManager.HelpKeywords.ToArray());

			var table = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, AutoScroll = true };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			// Labels size to their text and fields take the rest of the width.
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			// Each lambda is the store action AddRow runs on the field's change; e.g. typing in
			// Title sets item.Question on every keystroke.
			AddRow(table, "Title", uiTitle, () => item.Question = uiTitle.Text);
			AddRow(table, "Type", uiType, () => item.Type = (Enum<HelpTopicType>) uiType.SelectedItem);
			AddRow(table, "Status", uiStatus, () => item.Status = (Enum<HelpTopicStatus>) uiStatus.SelectedItem);
			AddRow(table, "Priority", uiPriority, () => item.Priority = (Enum<HelpTopicPriority>) uiPriority.SelectedItem);
			AddRow(table, "Keywords", uiKeywords, () => item.Keywords = uiKeywords.Text);
			AddRow(table, "Tags", uiTags, () => item.Tags = uiTags.Text);
			AddRow(table, "Dialogs", uiDialogs, () => item.Dialogs = uiDialogs.Text);
			AddRow(table, "Component", uiComponent, () => item.Component = uiComponent.Text);
			AddRow(table, "Other search terms", uiAltSearchTerms, () => item.AltSearchTerms = uiAltSearchTerms.Text);
			AddRow(table, "YouTrack cases", uiYouTrackCases, () => item.YouTrackCases = uiYouTrackCases.Text);
			// The history line sits under the fields in column 1, without a label.
			table.Controls.Add(uiHistory, 1, table.RowCount++);
			Controls.Add(table);
			// The fields are filled after all handlers are attached; this is harmless only because
			// displaying is set for the whole fill.
			DisplayCurrentItem();
		}

		private void AddRow(TableLayoutPanel table, string label, Control field, Action store)
		{
			field.Dock = DockStyle.Fill;
			// One handler serves both kinds of field: it stores the value and refreshes the
			// owner's title, except while DisplayCurrentItem runs.
			EventHandler changed = (s, e) =>
			{
				if (displaying)
					return;
				store();
				owner.UpdateWindowTitle();
			};
			// Drop-downs report a new choice through SelectedIndexChanged, text boxes through
			// TextChanged.
			if (field is ComboBox combo)
				combo.SelectedIndexChanged += changed;
			else
				field.TextChanged += changed;
			table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
			table.Controls.Add(field, 1, table.RowCount++);
		}

		/// <summary>Shows the item's values again (after a save changed who modified it and when).</summary>
		public void DisplayCurrentItem()
		{
			// Set before the first assignment and cleared only after the last, so none of the
			// change events raised here store back into the item.
			displaying = true;
			uiTitle.Text = item.Question;
			uiType.SelectedItem = item.Type;
			uiStatus.SelectedItem = item.Status;
			uiPriority.SelectedItem = item.Priority;
			uiKeywords.Text = item.Keywords;
			uiTags.Text = item.Tags;
			uiDialogs.Text = item.Dialogs;
			uiComponent.Text = item.Component;
			uiAltSearchTerms.Text = item.AltSearchTerms;
			uiYouTrackCases.Text = item.YouTrackCases;
			// The :d format gives the dates in the current culture's short date pattern.
			uiHistory.Text = $"Created by {item.CreatedBy} on {item.CreatedOn:d}; modified by {item.ModifiedBy} on {item.ModifiedOn:d}";
			// Clears any error tint set by MarkTopicTitleError.
			uiTitle.BackColor = SystemColors.Window;
			displaying = false;
		}

		/// <summary>Shows that the title is empty or another topic's (it can't be saved so).</summary>
		public void MarkTopicTitleError()
		{
			// The tint stays until DisplayCurrentItem resets it; editing the title does not clear
			// it.
			uiTitle.BackColor = Color.Salmon;
			FocusTitleField();
		}

		public void FocusTitleField()
		{
			// Selecting all lets the writer type over the title at once.
			uiTitle.Focus();
			uiTitle.SelectAll();
		}
	}
}
