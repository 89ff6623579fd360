/*
 * Dialog for choosing the cut of one concordance entry by hand. Each change in the embedded
 * control is written straight into the entry as a live preview. The constructor saves the entry's
 * original cut fields first. On OK the entry is reset to those originals, the chosen values are
 * recorded as one compound undoable action, and then applied again. Closing without an action puts
 * the originals back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using CBUtilities;
using ConcordanceTool.Data;

namespace ConcordanceTool.CutStrings
{
	/// <summary>
	/// This lets the user determine the cut for the entry.
	/// </summary>
	public class ManualCutForm : Form
	{
		#region private members

		/// <summary>
		/// Snapshot of the entry's cut fields before editing, used to revert the preview.
		/// </summary>
		ConcEntry entry;
		CompoundAction action;
		int origCutStart;
		int origCutLen;
		bool origManualCut;
		double origCutQuality;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Button uiOK;
		private ManualCutControl uiManualCutControl;

		#endregion

		#region public members

		/// <summary>
		/// Stays null unless OK was clicked with a valid cut.
		/// </summary>
		public UndoableAction Action
		{
			get
			{
				return action;
			}
		}

		#endregion

		#region constructor

		public ManualCutForm(Concordance conc, TextSource textSource, ConcEntry entry)
		{
			InitializeComponent();

			this.entry = entry;
			origCutStart = entry.CutStart;
			origCutLen = entry.CutLen;
			origManualCut = entry.ManualCut;
			origCutQuality = entry.CutQuality;

			string verseText = textSource.GetVerse(entry.VerseRef);
			uiManualCutControl.DisplayFont = conc.Format.DisplayFont;
			uiManualCutControl.EntryContextFont = conc.Format.EntryContextFont;

			// the manual cut control gets the cut width minus the width of the
			// selected text.
			UniscribeMeasurer measurer = new UniscribeMeasurer();
			// The control gets the cut width minus the selection width, e.g. a cut width of 300
			// and a selection of 80 leave 220.
			double selectionWidth = measurer.MeasureString(
				verseText.Substring(entry.SelStart, entry.SelLen), conc.Format.EntrySelectionFont);
			double width = conc.Format.CutStringWidth - selectionWidth;

			uiManualCutControl.Setup(entry, textSource, width);
		}

		#endregion

		#region events

		private void uiManualCutControl_CutChanged(object sender, EventArgs e)
		{
			// A value of -1 means no cut is chosen yet, so the entry keeps its last previewed cut.
			if ((uiManualCutControl.CutLen == -1) || (uiManualCutControl.CutStart == -1))
			{
				return;
			}

			entry.CutStart = uiManualCutControl.CutStart;
			entry.CutLen = uiManualCutControl.CutLen;
			entry.ManualCut = true;
			entry.CutQuality = 1.0;
		}

		private void uiOK_Click(object sender, EventArgs e)
		{
			// With no cut chosen, the button's DialogResult still closes the form, and
			// OnFormClosing restores the originals because action is still null.
			if ((uiManualCutControl.CutLen == -1) || (uiManualCutControl.CutStart == -1))
			{
				return;
			}

			// Records the cut fields against their original values, so the cut can be undone as one step.
			SetCut(origCutStart, origCutLen, origManualCut, origCutQuality);
			action = new CompoundAction();
			action.AddAction(new FieldAction(entry,
				"CutStart", uiManualCutControl.CutStart));
			action.AddAction(new FieldAction(entry,
				"CutLen", uiManualCutControl.CutLen));
			action.AddAction(new FieldAction(entry,
				"ManualCut", true));
			action.AddAction(new FieldAction(entry,
				"CutQuality", 1));
			// Applies the chosen cut again, since the entry was reset to its originals just above.
			SetCut(uiManualCutControl.CutStart, uiManualCutControl.CutLen, true, 1.0);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Cancelling or closing before a valid OK undoes the live preview.
			if (action == null)
			{
				SetCut(origCutStart, origCutLen, origManualCut, origCutQuality);
			}
			base.OnFormClosing(e);
		}

		private void SetCut(int cutStart, int cutLen, bool manualCut, double cutQuality)
		{
			entry.CutStart = cutStart;
			entry.CutLen = cutLen;
			entry.ManualCut = manualCut;
			entry.CutQuality = cutQuality;
		}

		#endregion

		#region designer code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ManualCutForm));
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.uiOK = new Button();
			this.uiManualCutControl = new ManualCutControl();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			//
			// tableLayoutPanel1
			//
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.uiOK, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiManualCutControl, 0, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(451, 219);
			this.tableLayoutPanel1.TabIndex = 0;
			//
			// uiOK
			//
			this.uiOK.Anchor = AnchorStyles.Right;
			this.uiOK.DialogResult = DialogResult.OK;
			this.uiOK.Location = new Point(373, 193);
			this.uiOK.Name = "uiOK";
			this.uiOK.Size = new Size(75, 23);
			this.uiOK.TabIndex = 0;
			this.uiOK.Text = "OK";
			this.uiOK.UseVisualStyleBackColor = true;
			this.uiOK.Click += new EventHandler(this.uiOK_Click);
			//
			// uiManualCutControl
			//
			this.uiManualCutControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom
				| AnchorStyles.Left | AnchorStyles.Right;
			this.uiManualCutControl.BackColor = SystemColors.Window;
			this.uiManualCutControl.Location = new Point(2, 2);
			this.uiManualCutControl.Margin = new Padding(2, 2, 2, 2);
			this.uiManualCutControl.Name = "uiManualCutControl";
			this.uiManualCutControl.Size = new Size(447, 186);
			this.uiManualCutControl.TabIndex = 1;
			this.uiManualCutControl.CutChanged += new EventHandler(this.uiManualCutControl_CutChanged);
			//
			// ManualCutForm
			//
			this.AcceptButton = this.uiOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(451, 219);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Name = "ManualCutForm";
			this.Text = "Edit Quotation";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
