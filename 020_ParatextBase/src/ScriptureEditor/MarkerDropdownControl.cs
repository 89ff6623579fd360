using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using quavitra;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Popup listing the markers that start with the typed text. Return, space, '*' or a click
	/// inserts the chosen marker into the editor and closes the popup.
	/// </summary>
	public class MarkerDropdownControl : UserControl
	{
		private FormattedEditorControl editorControl;
		private ScrStylesheet scrStylesheet;
		private IHTMLTxtRange markerRange;
		private bool nextCharSpace;
		private List<MarkerItem> displayedMarkerItems;
		private List<MarkerItem> allMarkerItems;
		private string markerText;
		private Action<string> insertNote;
		private Action insertFigure;
		private bool markerCharacterKeyDownSeen = false;

		internal MarkerDropdownControl()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		public static void ShowDropdown(FormattedEditorControl editorControl, ScrStylesheet scrStylesheet,
			List<MarkerItem> markerItems,
			Action<string> insertNote,
			Action insertFigure,
			FormattedEditorControl.MarkerInsertedHandler markerInserted)
		{
			// Save the current position in the editor and return nothing if it can't be obtained
			IHTMLTxtRange range = GetSelectionRange(editorControl);
			if (range == null)
				return;

			// Disable Reformatting to prevent the editor from removing the marker/text when the dialog is closed
			// Note - This will re-enabled when the dialog is closed
			editorControl.DisableReformat();
			MarkerDropdownControl dd = new MarkerDropdownControl();
			dd.MarkerInserted = markerInserted;
			dd.Setup(editorControl, scrStylesheet, markerItems, insertNote, insertFigure);
			var rangeMetrics = (IHTMLTextRangeMetrics)range;
			// Reformat stays off while the popup is open. The callback passed here turns it back
			// on once the popup form closes, whether or not a marker was inserted.
			PopupForm.Display(dd, editorControl.HtmlEditor.Control,
				rangeMetrics.offsetLeft, rangeMetrics.offsetTop + rangeMetrics.boundingHeight,
				(a, b) => editorControl.EnableReformat());
		}

		private void Setup(FormattedEditorControl editorControl, ScrStylesheet scrStylesheet,
			List<MarkerItem> markerItems,
			Action<string> insertNote,
			Action insertFigure)
		{
			this.editorControl = editorControl;
			this.scrStylesheet = scrStylesheet;
			this.insertNote = insertNote;
			this.insertFigure = insertFigure;
			markerText = "";
			// Looks at the character just past the selection: collapse(false) moves to the end and
			// moveEnd takes one character. The result decides whether a space is added after the
			// marker and whether the caret then skips a space.
			var markerCheckRange = GetSelectionRange(editorControl).duplicate();
			markerCheckRange.collapse(false);
			markerCheckRange.moveEnd("character", 1);
			nextCharSpace = " ".Equals(markerCheckRange.text);
			// Preserve the current selection so wherever there is fractured text we can
			// collapse it to a normal text run when we insert a marker.
			markerRange = GetSelectionRange(editorControl);
			allMarkerItems = markerItems;
			displayedMarkerItems = new List<MarkerItem>();
			UpdateMarkerList();
		}

		private void UpdateMarkerList()
		{
			displayedMarkerItems.Clear();
			foreach (MarkerItem marker in allMarkerItems)
			{
				if (marker.Marker.StartsWith("zpa", StringComparison.Ordinal)) // exclude placeholder paragraph styles
					continue;

				// A marker is shown when it starts with the typed text, with or without a leading
				// '+'. Once the text starts with '+', only character styles and markers that
				// themselves start with '+' remain. For example, "+b" keeps character style "bd"
				// but drops paragraph style "b".
				if (marker.Marker.StartsWith(markerText.TrimStart('+'), StringComparison.Ordinal) ||
				    marker.Marker.StartsWith(markerText, StringComparison.Ordinal))
					if (!markerText.StartsWith("+", StringComparison.Ordinal) || marker.Tag.StyleType == ScrStyleType.Character || marker.Marker.StartsWith("+", StringComparison.Ordinal))
						displayedMarkerItems.Add(marker);
			}

			// The grid is in virtual mode, so the row count drives CellValueNeeded, which reads
			// displayedMarkerItems by row index.
			uiMarkerGrid.RowCount = displayedMarkerItems.Count;
			uiMarkerGrid.Refresh();
		}

		private void UpdateMarkerText(string markerText)
		{
			this.markerText = markerText;
			uiMarkerText.Text = @"\" + markerText;
			UpdateMarkerList();
		}

		/// <summary>
		/// Get the currently selected range in the editor as a text range
		/// </summary>
		private static IHTMLTxtRange GetSelectionRange(FormattedEditorControl editorControl)
		{
			return editorControl.HtmlEditor.HtmlDocument2.GetSelection()?.createRange() as IHTMLTxtRange; // NOTE: This can return null
		}

		private void uiMarkerGrid_KeyDown(object sender, KeyEventArgs e)
		{
			// Escape inserts nothing, and hiding this control closes the popup form.
			if (e.KeyCode == Keys.Escape)
			{
				Hide();
				e.Handled = true;
				return;
			}

			if (e.KeyCode == Keys.Back)
			{
				// Backspace drops one character. When the text is already empty it closes without
				// inserting, like Escape.
				if (markerText.Length > 0)
					UpdateMarkerText(markerText.Substring(0, markerText.Length - 1));
				else
				{
					Hide();
					e.Handled = true;
				}
				return;
			}

			if (e.KeyCode == Keys.Return)
			{
				// Return replaces the typed text with the full marker of the selected row before
				// inserting. With no row selected it does nothing.
				if (uiMarkerGrid.SelectedRows.Count == 1)
				{
					UpdateMarkerText(displayedMarkerItems[uiMarkerGrid.SelectedRows[0].Index].Marker);
					Close();
				}
				return;
			}

			// ' ' is not a marker character, so unmapped keys add nothing here. Letters become
			// lower case even with Shift, and shifted digits are skipped.
			char c = ' ';
			if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
				c = e.KeyCode.ToString().ToLowerInvariant()[0];
			else if (!e.Shift && e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
				c = e.KeyCode.ToString().Substring(1)[0];                   // Strip off "D"
			else if (!e.Shift && e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
				c = e.KeyCode.ToString().Substring(6)[0];                   // Strip off "NumPad"

			if (IsMarkerCharacter(c))
			{
				// Track that we saw a KeyDown for a valid char so as to suppress the same logic in KeyPress.
				// (The KeyPress can occur for keys on the numeric pad in which case the current logic fails
				// unless this flag is set.
				UpdateMarkerText(markerText + c);
				markerCharacterKeyDownSeen = true;
			}
		}

		/// <summary>
		/// The KeyDown flag is cleared after every KeyPress, so it only suppresses the KeyPress for
		/// that same key. '+' has no KeyDown mapping and is added only here. Space inserts the
		/// typed text as it is, while '*' appends itself first, giving an end marker.
		/// </summary>
		private void uiMarkerGrid_KeyPress(object sender, KeyPressEventArgs e)
		{
			// In conjunction with KeyDown, this tests for alphanumerics plus + without separate cases being done.
			if (!markerCharacterKeyDownSeen && IsMarkerCharacter(e.KeyChar))
				UpdateMarkerText(markerText + e.KeyChar);
			else if (e.KeyChar == ' ')
			{
				UpdateMarkerText(markerText);
				Close();
			}
			else if (e.KeyChar == '*')
			{
				UpdateMarkerText(markerText + '*');
				Close();
			}

			markerCharacterKeyDownSeen = false;
		}

		private static bool IsMarkerCharacter(char p)
		{
			// Only a-z, 1-9 and '+' count; '0' is not accepted.
			return (p >= 'a' && p <= 'z') || (p >= '1' && p <= '9') || p == '+';
		}

		private void uiMarkerGrid_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Row -1 is the header row.
			if (e.RowIndex >= 0)
			{
				UpdateMarkerText(displayedMarkerItems[e.RowIndex].Marker);
				Close();
			}
		}

		private void uiMarkerGrid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= displayedMarkerItems.Count)
				return;

			if (e.ColumnIndex == 0)
				e.Value = displayedMarkerItems[e.RowIndex].Marker;
			if (e.ColumnIndex == 1)
				e.Value = displayedMarkerItems[e.RowIndex].Name;
		}

		/// <summary>
		/// Inserts the marker if necessary and performs cleanup operations, including disabling the marker window
		/// </summary>
		internal void InternalClose(IHTMLTxtRange markerRange, string markerText,
			ScrTag tag, bool nextCharSpace, Action insertFigure, Func<IHTMLTxtRange> getSelectionRange)
		{
			// For notes, just collapse the selection
			if (tag.StyleType == ScrStyleType.Note)
			{
				// Notes are only collapsed here. The note itself is inserted later by Close
				// through insertNote, after reformatting.
				markerRange.collapse(false);
				return;
			}

			// For Figures, just get rid of the marker and display the dialog.
			if (tag.Marker == "fig")
			{
				// The selected text is cleared before the figure action runs.
				markerRange.text = "";
				insertFigure();
				return;
			}

			var selectedText = markerRange.duplicate();
			if (string.IsNullOrEmpty(markerText))
				return; // Client did not select a marker from the tag tree

			// MarkerInserted gets the range and marker before the text is changed.
			MarkerInserted?.Invoke(selectedText, markerText);

			// Insert endmarker when there is an endmarker in either a character run or end run and the user
			// has selected some text.
			if (!string.IsNullOrEmpty(selectedText.text) && (tag.Endmarker.Length > 0 || tag.StyleType == ScrStyleType.Unknown))
			{
				// Wraps the selection in start and end markers. For example, "bd" around "word"
				// with end marker "bd*" gives \bd word\bd*. An unknown style uses its marker plus
				// '*' as the end marker. A double space, such as from a selection that begins with
				// a space, becomes a single one.
				string endMarker = tag.StyleType == ScrStyleType.Unknown ?
					string.Concat(tag.Marker, "*") :
					tag.Endmarker;
				string replacementText = @"\" + markerText + " " + selectedText.text + @"\" + endMarker;
				replacementText = replacementText.Replace("  ", " ");
				selectedText.text = replacementText;
			}
			else
			{
				// With no selected text, a space follows the marker unless the next character is
				// already a space or the marker ends in '*'.
				if (!nextCharSpace && !markerText.EndsWith("*", StringComparison.Ordinal))
					selectedText.text = @"\" + markerText + " ";
				else
					selectedText.text = @"\" + markerText;
			}
			// The caret goes to the end of the inserted text. If a space followed, the caret moves
			// one more character to get past it.
			selectedText.collapse(false);
			selectedText.select();
			// Move the selection past the following space.
			if (nextCharSpace)
			{
				IHTMLTxtRange objRange = getSelectionRange.Invoke();
				objRange.move("character", 1);
				objRange.select();
			}
		}

		/// <summary>
		/// Inserts the marker if necessary and performs cleanup operations, including disabling the marker window
		/// </summary>
		private void Close()
		{
			// Disable reformat here - Once the marker has been selected or canceled, reformatting will be redundant
			// and create an apparently unnecessary instability in switching back to the editor
			editorControl.DisableReformat();
			// The marker is trimmed only for this lookup; InternalClose and the note check below
			// use markerText untrimmed.
			ScrTag tag = UsfmHtmlUtilities.MarkerToTag(markerText.Trim(), scrStylesheet);

			try
			{
				// Hide closes the popup form, which runs the close callback from ShowDropdown. The
				// Disable above is matched by the Enable in the finally block.
				Hide();
				InternalClose(markerRange, markerText, tag, nextCharSpace, insertFigure, () => GetSelectionRange(editorControl));
			}
			finally
			{
				editorControl.EnableReformat();
				// Reformat manually so that the change takes effect.
				editorControl.Reformat();

				// A note is inserted only for a marker from the offered list, and only after the
				// popup has closed and the editor has reformatted.
				if (tag.StyleType == ScrStyleType.Note && allMarkerItems.Any(x => x.Marker == markerText))
				{
					// Try to insert a "default" note later on the UI thread.
					ProgressUtils.AlwaysInvokeLaterOnUiThread(() =>
					{
						insertNote(markerText);
					});
				}
			}
		}

		private void uiMarkerGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= displayedMarkerItems.Count)
				return;

			if (e.ColumnIndex == 1)
			{
				e.CellStyle.ForeColor = displayedMarkerItems[e.RowIndex].ForeColor;
				if (displayedMarkerItems[e.RowIndex].Font != null)
					e.CellStyle.Font = displayedMarkerItems[e.RowIndex].Font;
			}

			// Non-basic markers get a grey row background.
			if (!displayedMarkerItems[e.RowIndex].Basic)
				e.CellStyle.BackColor = Color.FromArgb(235, 235, 235);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.uiMarkerGrid = new System.Windows.Forms.DataGridView();
			this.uiMarkerColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.uiDescriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.uiMarkerText = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.uiMarkerGrid)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiMarkerGrid
			// 
			this.uiMarkerGrid.AllowUserToAddRows = false;
			this.uiMarkerGrid.AllowUserToDeleteRows = false;
			this.uiMarkerGrid.AllowUserToResizeRows = false;
			this.uiMarkerGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.uiMarkerGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.uiMarkerGrid.BackgroundColor = System.Drawing.Color.White;
			this.uiMarkerGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.uiMarkerGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.uiMarkerGrid.ColumnHeadersVisible = false;
			this.uiMarkerGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uiMarkerColumn,
            this.uiDescriptionColumn});
			this.uiMarkerGrid.Location = new System.Drawing.Point(2, 26);
			this.uiMarkerGrid.Margin = new System.Windows.Forms.Padding(2);
			this.uiMarkerGrid.MultiSelect = false;
			this.uiMarkerGrid.Name = "uiMarkerGrid";
			this.uiMarkerGrid.ReadOnly = true;
			this.uiMarkerGrid.RowHeadersVisible = false;
			this.uiMarkerGrid.RowTemplate.Height = 24;
			this.uiMarkerGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.uiMarkerGrid.Size = new System.Drawing.Size(450, 297);
			this.uiMarkerGrid.TabIndex = 0;
			this.uiMarkerGrid.VirtualMode = true;
			this.uiMarkerGrid.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.uiMarkerGrid_CellValueNeeded);
			this.uiMarkerGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.uiMarkerGrid_CellFormatting);
			this.uiMarkerGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.uiMarkerGrid_CellClick);
			this.uiMarkerGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.uiMarkerGrid_KeyDown);
			this.uiMarkerGrid.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.uiMarkerGrid_KeyPress);
			// 
			// uiMarkerColumn
			// 
			this.uiMarkerColumn.HeaderText = "Column1";
			this.uiMarkerColumn.Name = "uiMarkerColumn";
			this.uiMarkerColumn.ReadOnly = true;
			this.uiMarkerColumn.Width = 80;
			// 
			// uiDescriptionColumn
			// 
			this.uiDescriptionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.uiDescriptionColumn.HeaderText = "Column1";
			this.uiDescriptionColumn.Name = "uiDescriptionColumn";
			this.uiDescriptionColumn.ReadOnly = true;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.uiMarkerGrid, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiMarkerText, 0, 0);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(454, 325);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// uiMarkerText
			// 
			this.uiMarkerText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.uiMarkerText.AutoSize = true;
			this.uiMarkerText.BackColor = System.Drawing.Color.White;
			this.uiMarkerText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.uiMarkerText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiMarkerText.Location = new System.Drawing.Point(2, 0);
			this.uiMarkerText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.uiMarkerText.Name = "uiMarkerText";
			this.uiMarkerText.Size = new System.Drawing.Size(450, 24);
			this.uiMarkerText.TabIndex = 1;
			this.uiMarkerText.Text = "\\";
			// 
			// MarkerDropdownControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "MarkerDropdownControl";
			this.Size = new System.Drawing.Size(458, 329);
			((System.ComponentModel.ISupportInitialize)(this.uiMarkerGrid)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private DataGridView uiMarkerGrid;
		private DataGridViewTextBoxColumn uiMarkerColumn;
		private DataGridViewTextBoxColumn uiDescriptionColumn;
		private TableLayoutPanel tableLayoutPanel1;
		private Label uiMarkerText;
		public FormattedEditorControl.MarkerInsertedHandler MarkerInserted;
	}
}
