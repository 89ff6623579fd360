/*
 * A dialog for deciding where a concordance entry goes after its selected text span changes: leave
 * it under its current topic, move it to an existing topic, or move it to a new topic with an
 * edited title. The constructor cuts the span from the verse and lists matching topics first. It
 * then adds a separator and all topics sorted. The radio handlers enable only the input that
 * belongs to the checked option. The OK handler writes Result plus either ExistingTopic or
 * NewTopicTitle into public fields for the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ConcordanceTool.Data;
using CBUtilities;

namespace ConcordanceTool
{
	public class ModifyEntrySelectionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton uiMoveToExisting;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox uiNewSelection;
		private System.Windows.Forms.ListBox uiTopics;
		private System.Windows.Forms.RadioButton uiMoveToNew;
		private System.Windows.Forms.TextBox uiNewTopicTitle;
		private System.Windows.Forms.RadioButton uiLeave;
		private System.Windows.Forms.Button uiCancel;
		private System.Windows.Forms.Button uiOk;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ToolTip toolTip1;
		private CBUtilities.ListBoxSearch listBoxSearch;
		private System.ComponentModel.IContainer components;
		
		private Concordance conc;
		private TextSource textSource;
		private ConcTopic topic;
		private ConcEntry entry;
		private int index;
		private int len;
		
		public enum Results
		{
			MoveToExisting,
			MoveToNew,
			Leave
		}
		
		public Results Result;
		public string NewTopicTitle;
		public ConcTopic ExistingTopic;
		
		private ModifyEntrySelectionForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}
		
		public ModifyEntrySelectionForm(Concordance conc, TextSource textSource, ConcTopic topic, ConcEntry entry, int index, int len)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
			
			this.conc = conc;
			this.textSource = textSource;
			this.topic = topic;
			this.entry = entry;
			this.index = index;
			this.len = len;

			listBoxSearch.Culture = CBUtilities.Data.IndexData.CultureInfo;
			listBoxSearch.StringComparer = new TitleComparer(conc);
			
			Font df = conc.Format.DisplayFont;
			uiNewSelection.Font = df;
			uiTopics.Font = df;
			uiNewTopicTitle.Font = df;
			
			// The span is index..index+len of the verse text, and it seeds both the read-only
			// display and the editable new title.
			uiNewSelection.Text = textSource.GetVerse(entry.VerseRef).Substring(index, len);
			uiNewTopicTitle.Text = textSource.GetVerse(entry.VerseRef).Substring(index, len);
			
			string gf = textSource.GetVerse(entry.VerseRef).Substring(index, len);
			string ggf = textSource.GetGeneralizedForm(entry.VerseRef, index, len);
			uiTopics.BeginUpdate();
			foreach (ConcTopic t in conc.Topics)
			{
				// A topic matches if its generalized form equals the span's, or if its title
				// without the optional number equals the span ignoring case, so a span "Grace"
				// matches a title "grace".
				if (t.GeneralizedForm.Equals(ggf) || t.TitleWithoutOptionalNumber.ToLowerInvariant() == gf.ToLowerInvariant())
				{
					// The current topic is never listed as a move target; matching it preselects
					// Leave instead.
					if (t == topic)
						uiLeave.Checked = true;
					else
						uiTopics.Items.Add(t);
				}
			}
			
			if (topic == null)
				uiLeave.Visible = false;
			
			// An unchanged span (same start and length) with a current topic defaults to Leave.
			// With no matches and Leave unchecked, the default is a new heading. Otherwise the
			// designer default, an existing heading, stays.
			if (index == entry.SelStart && len == entry.SelLen && topic != null)
				uiLeave.Checked = true;
			else if (uiTopics.Items.Count == 0 && !uiLeave.Checked)
				uiMoveToNew.Checked = true;
			if (uiTopics.Items.Count > 0)
				uiTopics.Items.Add("-----");
			// Type-ahead search skips the match block and separator, so with 2 matches it starts
			// at item 3, the first sorted topic.
			listBoxSearch.SearchStartIndex = uiTopics.Items.Count;

			List<ConcTopic> lTopics = new List<ConcTopic>(conc.Topics);
			lTopics.Sort(new TopicComparer(conc));
			foreach (ConcTopic ct in lTopics)
				uiTopics.Items.Add(ct);
			// Selecting item 0 fires uiTopics_SelectedIndexChanged, which sets whether OK is
			// enabled.
			if (uiTopics.Items.Count > 0)
				uiTopics.SelectedIndex = 0;
			uiTopics.EndUpdate();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyEntrySelectionForm));
			this.uiMoveToExisting = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.uiNewSelection = new System.Windows.Forms.TextBox();
			this.uiTopics = new System.Windows.Forms.ListBox();
			this.uiMoveToNew = new System.Windows.Forms.RadioButton();
			this.uiNewTopicTitle = new System.Windows.Forms.TextBox();
			this.uiLeave = new System.Windows.Forms.RadioButton();
			this.uiCancel = new System.Windows.Forms.Button();
			this.uiOk = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.listBoxSearch = new CBUtilities.ListBoxSearch();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiMoveToExisting
			// 
			this.uiMoveToExisting.AutoSize = true;
			this.uiMoveToExisting.Checked = true;
			this.tableLayoutPanel1.SetColumnSpan(this.uiMoveToExisting, 2);
			this.uiMoveToExisting.Location = new System.Drawing.Point(3, 118);
			this.uiMoveToExisting.Name = "uiMoveToExisting";
			this.uiMoveToExisting.Size = new System.Drawing.Size(161, 17);
			this.uiMoveToExisting.TabIndex = 3;
			this.uiMoveToExisting.TabStop = true;
			this.uiMoveToExisting.Text = "Move to an existing heading:";
			this.uiMoveToExisting.CheckedChanged += new System.EventHandler(this.uiMoveToExisting_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label1.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(94, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "New indexed item:";
			// 
			// uiNewSelection
			// 
			this.uiNewSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.uiNewSelection, 2);
			this.uiNewSelection.Location = new System.Drawing.Point(3, 16);
			this.uiNewSelection.Name = "uiNewSelection";
			this.uiNewSelection.ReadOnly = true;
			this.uiNewSelection.Size = new System.Drawing.Size(478, 20);
			this.uiNewSelection.TabIndex = 1;
			this.uiNewSelection.TabStop = false;
			// 
			// uiTopics
			// 
			this.uiTopics.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.uiTopics, 2);
			this.uiTopics.IntegralHeight = false;
			this.uiTopics.Location = new System.Drawing.Point(3, 141);
			this.uiTopics.Name = "uiTopics";
			this.uiTopics.Size = new System.Drawing.Size(478, 220);
			this.uiTopics.TabIndex = 4;
			this.uiTopics.SelectedIndexChanged += new System.EventHandler(this.uiTopics_SelectedIndexChanged);
			// 
			// uiMoveToNew
			// 
			this.uiMoveToNew.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.uiMoveToNew.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.uiMoveToNew, 2);
			this.uiMoveToNew.Location = new System.Drawing.Point(3, 65);
			this.uiMoveToNew.Name = "uiMoveToNew";
			this.uiMoveToNew.Size = new System.Drawing.Size(131, 17);
			this.uiMoveToNew.TabIndex = 5;
			this.uiMoveToNew.Text = "Move to new heading:";
			this.uiMoveToNew.CheckedChanged += new System.EventHandler(this.uiMoveToNew_CheckedChanged);
			// 
			// uiNewTopicTitle
			// 
			this.uiNewTopicTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.uiNewTopicTitle, 2);
			this.uiNewTopicTitle.Enabled = false;
			this.uiNewTopicTitle.Location = new System.Drawing.Point(3, 90);
			this.uiNewTopicTitle.Name = "uiNewTopicTitle";
			this.uiNewTopicTitle.Size = new System.Drawing.Size(478, 20);
			this.uiNewTopicTitle.TabIndex = 6;
			// 
			// uiLeave
			// 
			this.uiLeave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.uiLeave.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.uiLeave, 2);
			this.uiLeave.Location = new System.Drawing.Point(3, 42);
			this.uiLeave.Name = "uiLeave";
			this.uiLeave.Size = new System.Drawing.Size(162, 17);
			this.uiLeave.TabIndex = 2;
			this.uiLeave.Text = "Leave under current heading";
			// 
			// uiCancel
			// 
			this.uiCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uiCancel.Location = new System.Drawing.Point(415, 367);
			this.uiCancel.Name = "uiCancel";
			this.uiCancel.Size = new System.Drawing.Size(66, 25);
			this.uiCancel.TabIndex = 2;
			this.uiCancel.Text = "Cancel";
			// 
			// uiOk
			// 
			this.uiOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.uiOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.uiOk.Location = new System.Drawing.Point(335, 367);
			this.uiOk.Name = "uiOk";
			this.uiOk.Size = new System.Drawing.Size(74, 25);
			this.uiOk.TabIndex = 1;
			this.uiOk.Text = "OK";
			this.uiOk.Click += new System.EventHandler(this.uiOk_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.uiNewSelection, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiOk, 0, 7);
			this.tableLayoutPanel1.Controls.Add(this.uiCancel, 1, 7);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiLeave, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.uiMoveToExisting, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.uiMoveToNew, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.uiTopics, 0, 6);
			this.tableLayoutPanel1.Controls.Add(this.uiNewTopicTitle, 0, 4);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(10, 10);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 8;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(484, 395);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// listBoxSearch
			// 
			this.listBoxSearch.SearchStartIndex = 0;
			this.listBoxSearch.SearchTarget = this.uiTopics;
			// 
			// ModifyEntrySelectionForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(504, 417);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ModifyEntrySelectionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Change Indexed Item";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void uiMoveToExisting_CheckedChanged(object sender, System.EventArgs e)
		{
			// The topic list accepts input only while "existing heading" is chosen.
			uiTopics.Enabled = uiMoveToExisting.Checked;
		}

		private void uiMoveToNew_CheckedChanged(object sender, System.EventArgs e)
		{
			// The title box is editable only while "new heading" is chosen.
			uiNewTopicTitle.Enabled = uiMoveToNew.Checked;
		}

		private void uiOk_Click(object sender, System.EventArgs e)
		{
			if (uiLeave.Checked)
			{
				Result = Results.Leave;
				return;
			}
			if (uiMoveToExisting.Checked)
			{
				Result = Results.MoveToExisting;
				ExistingTopic = (ConcTopic)uiTopics.SelectedItem;
				return;
			}
			ConcTopic t = null;
			// The title comparison is exact and case-sensitive, and with duplicate titles the last
			// one wins.
			foreach (ConcTopic tThis in conc.Topics)
			{
				if (tThis.Title == uiNewTopicTitle.Text)
					t = tThis;
			}
			if (t != null)
			{
				DialogResult res;
				res = System.Windows.Forms.MessageBox.Show(this,
				    NetLoc.Localizer.Str("ModifyEntrySelectionForm_1", "Merge with existing heading with same name?"),
				    NetLoc.Localizer.Str("ModifyEntrySelectionForm_2", "Merge"), System.Windows.Forms.MessageBoxButtons.YesNo);
				// Answering No falls through and requests a new topic, even though one with this
				// title already exists.
				if (res == System.Windows.Forms.DialogResult.Yes)
				{
					Result = Results.MoveToExisting;
					ExistingTopic = t;
					return;
				}
			}
			Result = Results.MoveToNew;
			NewTopicTitle = uiNewTopicTitle.Text;
		}

		private void uiTopics_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The "-----" separator is a string, not a ConcTopic, so selecting it disables OK.
			uiOk.Enabled = (uiTopics.SelectedItem is ConcTopic);
		}
	}
}
