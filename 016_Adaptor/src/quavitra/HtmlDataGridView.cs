/*
 * Shows a set of WinForms-style columns and rows as an HTML table inside a Gecko-based editor,
 * which is loaded from an embedded HTML template. The constructor loads the template. Once the
 * base class reports the control ready, OnControlReady checks the grid settings, installs the edit
 * designer, writes the header and body HTML, and runs the column-resizing script. Page script
 * reports edits and clicks by navigating to textchanged.php and cellclicked.php URLs.
 * HtmlEditor_BeforeNavigate cancels these navigations and turns them into cell Value updates and
 * CellTextChanged or CellClicked events. Keyboard handling moves focus between inputs, using their
 * col and row attributes and their id-col-row ids.
 */
using Gecko;
using Gecko.DOM;
using Adaptor;
using NetLoc;
using PtxUtils;
using PtxUtils.AutoReplace;
using PtxUtils.CSS;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using static NetLoc.Localizer;

namespace quavitra
{
	public class HtmlDataGridView : HtmlBaseControl, IHtmlControlEditDesignerTarget
	{
		#region Constructor

		/// <summary>
		/// The events start with empty handlers, so the On* methods can raise them without a null
		/// check.
		/// </summary>
		public event Action<IHtmlDataGridCellState, int, int> CellTextChanged = (cell, col, row) => { };
		public event Action<int, int> CellClicked = (col, row) => { };
		public event Action<int, int> TabPressed = (col, row) => { };

		/// <summary>
		/// Optional hook that rewrites the template text before it is loaded. When it is null, only
		/// the WHITESPACECSS placeholder is substituted.
		/// </summary>
		public static Func<string, string> ThemeReplaceTokens;

		public HtmlDataGridView()
		{
			Columns = new HtmlDataGridViewColumnCollection(this);
			Rows = new HtmlDataGridViewRowCollection(this);
			RowTemplate = new DataGridViewRow();

			// When the base class has no editor, no document is loaded and no handlers are
			// attached.
			if (_htmlEditor != null)
			{
				var htmlTemplate = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(HtmlDataGridView), "HtmlDataGridView.html")).ReadToEnd();
				var sbwhitespaceCss = new StringBuilder();
				sbwhitespaceCss.AppendCssForWhitespace("");
				var whitespaceCss = sbwhitespaceCss.ToString();
				htmlTemplate = htmlTemplate.Replace("WHITESPACECSS", whitespaceCss);
				if (ThemeReplaceTokens != null)
					htmlTemplate = ThemeReplaceTokens(htmlTemplate);
				_htmlEditor.LoadDocument(htmlTemplate);

				// These handlers are the only way page script reports back. Cell edits and clicks
				// arrive as navigation requests.
				_htmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
				_htmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;
			}
		}

		#endregion

		#region Implemented Members

		public bool AllowUserToDeleteRows { get; set; }

		public bool AllowUserToAddRows { get; set; }

		public DataGridViewAutoSizeRowsMode AutoSizeRowsMode { get; set; }

		public DataGridViewColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode { get; set; }

		public DataGridViewEditMode EditMode { get; set; }

		public bool RowHeadersVisible { get; set; }

		public DataGridViewRow RowTemplate { get; set; }

		public HtmlDataGridViewColumnCollection Columns { get; private set; }

		public HtmlDataGridViewRowCollection Rows { get; private set; }

		bool showWhitespace;
		public bool ShowWhitespace
		{
			get { return showWhitespace; }
			set { showWhitespace = value; }
		}

		bool wholeGridReadOnly;
		public bool WholeGridReadOnly
		{
			get { return wholeGridReadOnly; }
			set { wholeGridReadOnly = value; }
		}

		/// <summary>
		/// Pending widths, stored by the setter. SetTableHeader uses them once and then clears
		/// them. RefreshColumnWidths applies them without clearing them.
		/// </summary>
		int[] columnWidths;
		public int[] ColumnWidths
		{
			// Measures the rendered th elements instead of returning the stored widths. It returns
			// null when there is no document or no th, and otherwise one offsetWidth per th in
			// document order.
			get
			{
				var i = 0;
				var widths = new int[Columns.Count];

				if (_htmlEditor.DocumentHTML == null)
					return null;

				var ths = _htmlEditor.DocumentHTML.GetElementsByTagName("th");
				if (ths.length == 0)
					return null;

				foreach (IHTMLElement th in ths)
				{
					widths[i++] = th.offsetWidth;
				}
				return widths;
			}
			set
			{
				// Only stores the value. It takes effect at the next SetTableHeader or
				// RefreshColumnWidths call.
				columnWidths = value;
			}
		}

		/// <summary>
		/// e.Cancel keeps the page in place, and the URL parameters carry the cell position.
		/// </summary>
		void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			string url = e.Target;
			string parms;
			if (url.ParseUrl("textchanged.php", out parms))
			{
				e.Cancel = true;
				var p = parms.Split(new[] {'&'}, StringSplitOptions.RemoveEmptyEntries);

				// Weird pattern. We get the url textchanged.php?2&1, rather than textchanged.php?col=2&row=1 like we would expect.
				if (p.Length == 2)
					p = new[] {string.Empty}.Concat(p).ToArray();

				// After padding, p[1] is the column and p[2] the row. For example, "2&1" becomes
				// ["", "2", "1"], which gives col 2 and row 1. With three parts, the first part is
				// skipped.
				var col = int.Parse(p[1]);
				var row = int.Parse(p[2]);
				// The cell is updated and the event raised only when the input's value differs
				// from the stored value, so repeated keyup or blur reports with no change stay
				// silent.
				if ((string)Rows[row].Cells[col].Value != GetTextBox(col, row).Value)
				{
					Rows[row].Cells[col].Value = GetTextBox(col, row).Value;
					OnCellTextChanged(new HtmlDataGridCellStateGeckoInputElementAdaptor(GetTextBox(col, row)), col, row);
				}
			}

			if (url.ParseUrl("cellclicked.php", out parms))
			{
				e.Cancel = true;
				var p = parms.Split(new[] {'&'}, StringSplitOptions.RemoveEmptyEntries);
				// Click URLs carry "col&row" directly, with no padding.
				var col = int.Parse(p[0]);
				var row = int.Parse(p[1]);
				OnCellClicked(col, row);
			}
		}

		/// <summary>
		/// Only a focusin event with no source element causes the editor control to be refocused.
		/// </summary>
		void HtmlEditor_HtmlEvent(object o, HtmlEventArgs htmlEventArgs)
		{
			if (htmlEventArgs.Event.EventType != "focusin")
				return;
			if (htmlEventArgs.Event.SrcElement != null)
				return;

			// This prevents the last column text box losing focus when the tab key is pressed.
			_htmlEditor.Focus();
		}

		#endregion

		#region Private/protected methods and properties

		/// <summary>
		/// Returns 0 when the focused element is not an input, which disables Cut, Copy and Delete
		/// in the context menu.
		/// </summary>
		int SelectionLength
		{
			get
			{
				var inputElement = GetCurrentSelectedTextBox();
				if (inputElement == null)
					return 0;

				return (int)(inputElement.SelectionEnd - inputElement.SelectionStart);
			}
		}

		/// <summary>
		/// Counts as read-only when no input is focused, which disables Cut and Paste.
		/// </summary>
		bool ReadOnly
		{
			get
			{
				var inputElement = GetCurrentSelectedTextBox();
				if (inputElement == null)
					return true;

				return inputElement.ReadOnly;
			}
		}

		/// <summary>
		/// Writes one header row into the fixedHeader element. Without pending widths (null, empty,
		/// or a first entry of 0), each column gets an equal share of the viewport; for example, 4
		/// columns give 25vw each. Otherwise it uses the pending widths as pixels, which needs at
		/// least Columns.Count entries, and then clears them.
		/// </summary>
		private void SetTableHeader(HtmlDataGridViewColumnCollection columns)
		{
			var th = GetTableHeaderElement();

			var headerHtml = new StringBuilder();

			var percentWidth = 100d / columns.Count;

			headerHtml.Append("<tr>");
			if (columnWidths == null || columnWidths.Length == 0 || columnWidths[0] == 0)
			{
				foreach (DataGridViewColumn column in columns)
				{
					headerHtml.AppendFormat(@"<th style='width: {1}vw;'>{0}</th>", column.HeaderText, percentWidth);
				}
			}
			else
			{
				var i = 0;
				foreach (DataGridViewColumn column in columns)
				{
					headerHtml.AppendFormat(@"<th style='width: {1}px;'>{0}</th>", column.HeaderText, columnWidths[i++]);
				}
				columnWidths = null;
			}
			headerHtml.Append("</tr>\n");
			th.InnerHtml = headerHtml.ToString();
		}

		/// <summary>
		/// Rebuilds the whole table body as one tr per row and one td per cell. The cell layout
		/// depends on showWhitespace, wholeGridReadOnly and each cell's Tag.
		/// </summary>
		private void SetTableContent(HtmlDataGridViewRowCollection rows)
		{
			var tb = GetTableBodyElement();
			var html = new StringBuilder();

			// Format slots: {0} escaped value, {1} font family, {2} point size, {3} min-height in
			// px, {4} column, {5} row, {6} dir, {7} element id, {8} background, {9} foreground,
			// {10} display text.
			var cellEditableHtml = "<td class='readonly'><input id='{7}' col='{4}' row='{5}' type='text' value='{0}' style='min-height: {3}px; font-family: {1}; font-size: {2}pt; background-color: {8}; color: {9};' dir={6} readonly=readonly></td>";
			// In whitespace mode, a hidden input keeps the value and a focusable div shows the
			// marked text, so the cell cannot be typed into. Otherwise, a text input's handlers
			// call the page functions that report edits.
			var cellNonEditableHtml = showWhitespace ? "<td><input id='{7}' col='{4}' row='{5}' type='hidden' value='{0}'><div style='min-height: {3}px; font-family: {1}; font-size: {2}pt; background-color: {8}; color: {9};' dir={6} tabindex='0' onclick='OnClick(this, {4}, {5})'>{10}</div></td>" : "<td><input id='{7}' col='{4}' row='{5}' type='text' value='{0}' style='min-height: {3}px; font-family: {1}; font-size: {2}pt; background-color: {8}; color: {9};' dir={6} onfocus=OnFocus(this) onmouseup=OnMouseUp(this) onclick='OnClick(this, {4}, {5})' onblur='OnInput(event, {4}, {5})' onkeyup='OnInput(event, {4}, {5})' oninput='OnInput(event, {4}, {5})'></td>";
			var cellReadOnlyHtml = showWhitespace ? "<td class='readonly'><input id='{7}' col='{4}' row='{5}' type='hidden' value='{0}' readonly=readonly><div style='min-height: {3}px; font-family: {1}; font-size: {2}pt; background-color: {8}; color: {9};' dir={6} tabindex='0' onclick='OnClick(this, {4}, {5})'>{10}</div></td>" : "<td class='readonly'><input id='{7}' col='{4}' row='{5}' type='text' value='{0}' style='min-height: {3}px; font-family: {1}; font-size: {2}pt; background-color: {8}; color: {9};' dir={6} readonly=readonly></td>";

			var i = 0;
			foreach (DataGridViewRow row in rows)
			{
				html.Append("<tr>");
				var j = 0;
				foreach (DataGridViewCell cell in row.Cells)
				{
					var font = cell.Style.Font;
					var family = font != null ? font.FontFamily.Name : string.Empty;
					var size = font != null ? font.SizeInPoints : 10d;

					// Colours left at default(Color) give an empty CSS value, so the template's
					// own colours apply.
					var bgcolor = cell.Style.BackColor.ToArgb() != default(Color).ToArgb() ? Colors.ConvertToRgbString(cell.Style.BackColor) : string.Empty;
					var fgcolor = cell.Style.ForeColor.ToArgb() != default(Color).ToArgb() ? Colors.ConvertToRgbString(cell.Style.ForeColor) : string.Empty;

					// A column aligned MiddleRight renders its inputs with dir=rtl.
					var rtl = Columns[j].DefaultCellStyle.Alignment == DataGridViewContentAlignment.MiddleRight;
					// Every cell Value must be non-null, because ToString is called on it.
					var inputText = cell.Value.ToString();
					var escapedText = StringUtils.EscapeHtml(inputText, true);
					// Whitespace is marked only in whitespace mode and only when the text is not
					// blank. The marking is applied to the already escaped text.
					var displayText = (showWhitespace && !string.IsNullOrEmpty(inputText.Trim())) ? AutoReplaceEntry.MarkWhiteSpaceInText(escapedText) : escapedText;

					// Column 0 always uses cellEditableHtml, which renders a read-only text input
					// with a 23px minimum height. Other columns use 26px and pick the read-only
					// layout when the cell's Tag is true or the whole grid is read-only. Tag must
					// be a bool; Rows.Add sets it.
					if (j == 0)
						html.AppendFormat(cellEditableHtml, StringUtils.EscapeHtml(inputText, true), family, (int)size, 23, j, i, rtl ? "rtl" : "ltr", this.GetTextBoxId(j, i), bgcolor, fgcolor, displayText);
					else
						html.AppendFormat((bool)cell.Tag || wholeGridReadOnly ? cellReadOnlyHtml : cellNonEditableHtml, StringUtils.EscapeHtml(inputText, true), family, (int)size, 26, j, i, rtl ? "rtl" : "ltr", this.GetTextBoxId(j, i), bgcolor, fgcolor, displayText);

					j++;
				}
				html.Append("</tr>\n");

				i++;
			}

			tb.InnerHtml = html.ToString();
		}
		#endregion

		#region Cut, Copy, and Paste

		/// <summary>
		/// Blurring the focused input after the cut fires its onblur handler, which reports the new
		/// text.
		/// </summary>
		private void Cut(object sender, EventArgs e)
		{
			_htmlEditor.Cut();
			((GeckoHtmlElement)GetCurrentSelectedTextBox()).Blur();
		}

		private void Copy(object sender, EventArgs e)
		{
			_htmlEditor.Copy();
		}

		private void Paste(object sender, EventArgs e)
		{
			_htmlEditor.Paste();
			((GeckoHtmlElement)GetCurrentSelectedTextBox()).Blur();
		}

		private void Delete(object sender, EventArgs e)
		{
			_htmlEditor.DeleteSelection();
		}

		/// <summary>
		/// Selects the whole value of the focused input and does nothing when none is focused.
		/// </summary>
		private void SelectAll(object sender, EventArgs e)
		{
			var inputElement = GetCurrentSelectedTextBox();
			if (inputElement == null)
				return;

			inputElement.SelectionStart = 0;
			inputElement.SelectionEnd = (uint)inputElement.Value.Length;
		}

		#endregion

		#region Selectors

		/// <summary>
		/// The ids "table", "tablebody" and "fixedHeader" come from the loaded template. The
		/// adaptor is unwrapped to reach the Gecko element.
		/// </summary>
		protected GeckoHtmlElement GetTableElement()
		{
			var table = GetElementById("table") as HTMLElementAdaptor;
			return table.m_wrappedElement;
		}

		protected GeckoHtmlElement GetTableBodyElement()
		{
			var table = GetElementById("tablebody") as HTMLElementAdaptor;
			return table.m_wrappedElement;
		}

		protected GeckoHtmlElement GetTableHeaderElement()
		{
			var th = GetElementById("fixedHeader") as HTMLElementAdaptor;
			return th.m_wrappedElement;
		}

		/// <summary>
		/// Because of Conditional("DEBUG"), calls to this method are removed outside DEBUG builds.
		/// In those builds it saves the page HTML to a temp file, opens it, and deletes the file
		/// when the application exits.
		/// </summary>
		[Conditional("DEBUG")]
		void OpenInSystemBrowser()
		{
			var temp = Path.GetTempFileName() + ".html";
			try
			{
				File.WriteAllText(temp, _htmlEditor.HtmlDocument2.GetBody().parentElement.outerHTML);
				ProcessExtensions.OpenLinkInSystemBrowser(UriHelper.CreateAbsoluteUri(temp).AbsolutePath);
			}
			finally
			{
				Application.ApplicationExit += (sender, args) =>
				{
					try { File.Delete(temp); }
					catch { /* ignore */ }
				};
			}
		}
		#endregion

		/// <summary>
		/// Returns the focused element only when it is an input, and null otherwise.
		/// </summary>
		internal GeckoInputElement GetCurrentSelectedTextBox()
		{
			var active = _htmlEditor.HtmlDocument2.GetActiveElement();
			var element = ((HTMLElementAdaptor)active).m_wrappedElement;
			if (element is GeckoInputElement)
				return (GeckoInputElement)element;
			else
				return null;
		}

		/// <summary>
		/// For example, column 2, row 1 gives "id-2-1". This must match the {7} slot written by
		/// SetTableContent.
		/// </summary>
		internal string GetTextBoxId(int col, int row)
		{
			return string.Format("id-{0}-{1}", col, row);
		}

		/// <summary>
		/// Returns null when no element has that id.
		/// </summary>
		internal GeckoInputElement GetTextBox(int col, int row)
		{
			var el = _htmlEditor.DocumentHTML.GetElementByID(GetTextBoxId(col, row));
			if (el == null)
				return null;
			return ((HTMLElementAdaptor)el).m_wrappedElement as GeckoInputElement;
		}

		#region IHtmlControlContextMenu Members

		/// <summary>
		/// Cut needs an editable input with a selection. Copy and Delete need a selection, and
		/// Paste needs an editable input. Select All needs a focused input whose text is not
		/// already fully selected. Holding Shift adds the debug browser item.
		/// </summary>
		void IHtmlControlEditDesignerTarget.ShowContextMenu()
		{
			var menu = new List<ToolStripMenuItem>();

			var selectionLength = SelectionLength;
			menu.Add(CreateToolStripMenuItem(Str("HtmlDataGridView_1", "Cut"), null, Cut, !ReadOnly && selectionLength != 0));
			menu.Add(CreateToolStripMenuItem(Str("HtmlDataGridView_2", "Copy"), null, Copy, selectionLength != 0));
			menu.Add(CreateToolStripMenuItem(Str("HtmlDataGridView_3", "Paste"), null, Paste, !ReadOnly));
			menu.Add(CreateToolStripMenuItem(Str("HtmlDataGridView_4", "Delete"), null, Delete, selectionLength != 0));
			menu.Add(CreateToolStripMenuItem("-", null, null));
			menu.Add(CreateToolStripMenuItem(Str("HtmlDataGridView_5", "Select All"), null, SelectAll, GetCurrentSelectedTextBox() != null && selectionLength < GetCurrentSelectedTextBox().Value.Length));
			if (ControlExtensions.PortableModifierKeys == Keys.Shift)
			{
				menu.Add(CreateToolStripMenuItem("-", null, null));
				menu.Add(CreateToolStripMenuItem(Str("HtmlDataGridView_6", "Open In System Browser"), null, (s, e) => { OpenInSystemBrowser(); }));
			}

			DisplaySubMenu(menu);
		}
		#endregion

		#region IHtmlControlEditDesignerTarget Members

		/// <summary>
		/// Reads the cell position back from the input's col and row attributes.
		/// </summary>
		private Point GetIndex(GeckoInputElement inputElement)
		{
			if (inputElement == null)
				throw new ArgumentNullException("inputElement");
			return new Point(short.Parse(inputElement.GetAttribute("col")), short.Parse(inputElement.GetAttribute("row")));
		}

		private void SelectCell(int col, int row)
		{
			SelectCell(new Point(col, row));
		}

		/// <summary>
		/// Scans every input for matching col and row attributes, so each input must carry both. A
		/// position outside the grid, such as row -1, matches nothing and leaves the focus
		/// unchanged.
		/// </summary>
		private void SelectCell(Point p)
		{
			var ih = (from a in _htmlEditor.DocumentHTML.GetElementsByTagName("input").Cast<HTMLElementAdaptor>()
					  select new
					  {
						  Element = a.m_wrappedElement,
						  Col = short.Parse(a.m_wrappedElement.GetAttribute("col")),
						  Row = short.Parse(a.m_wrappedElement.GetAttribute("row"))
					  }).FirstOrDefault(x => x.Col == p.X && x.Row == p.Y);
			if (ih == null)
				return;

			ih.Element.Focus();
		}

		/// <summary>
		/// Enter moves focus to the same column in the next row. It returns false, meaning not
		/// handled, when no input is focused.
		/// </summary>
		bool IHtmlControlEditDesignerTarget.EnterPressed()
		{
			var inputElement = GetCurrentSelectedTextBox();
			if (inputElement == null)
				return false;

			var p = GetIndex(inputElement);
			SelectCell(p.X, p.Y + 1);
			return true;
		}

		/// <summary>
		/// Does nothing when there is no form or no CancelButton.
		/// </summary>
		void IHtmlControlEditDesignerTarget.EscapePressed()
		{
			// Esacape means to cancel the dialog.
			var form = this.FindForm();
			if (form?.CancelButton != null)
				form.CancelButton.PerformClick();
		}

		/// <summary>
		/// Wraps across rows. With 3 columns, moving forward from (2,0) gives (0,1), and moving
		/// backward from (0,1) gives (2,0). Moving backward from (0,0) gives (2,-1), which is still
		/// passed to TabPressed, but SelectCell finds no cell there.
		/// </summary>
		void IHtmlControlEditDesignerTarget.Tab(bool forward)
		{
			var inputElement = GetCurrentSelectedTextBox();
			if (inputElement == null)
				return;

			var p = GetIndex(inputElement);
			var x = p.X;
			var y = p.Y;

			if (forward)
			{
				// Forward is for Tab and the Right Arrow key. This means next column in current row, or the first column of the next row.
				if (x >= Columns.Count - 1)
				{
					x = 0;
					y++;
				}
				else
				{
					x++;
				}
			}
			else
			{
				// Backward is for Shift-Tab and the Left Arrow key. This means the last column of the previous row, or the column before the current column.
				if (x == 0)
				{
					x = Columns.Count - 1;
					y--;
				}
				else
				{
					x--;
				}
			}

			OnTabPressed(x, y);
			SelectCell(x, y);
		}

		void IHtmlControlEditDesignerTarget.AltX()
		{
		}

		/// <summary>
		/// Always reports the key as not handled.
		/// </summary>
		bool IHtmlControlEditDesignerTarget.KeyPressed(IHTMLEventObj e)
		{
			return false;
		}

		void IHtmlControlEditDesignerTarget.MouseClicked(IHTMLEventObj e)
		{
		}

		void IHtmlControlEditDesignerTarget.ZoomLarger()
		{
			// No second window for this tooltip button.
		}

		void IHtmlControlEditDesignerTarget.ZoomSmaller()
		{
			// No second window for this tooltip button.
		}

		void IHtmlControlEditDesignerTarget.ZoomActual()
		{
			// No second window for this tooltip button.
		}

		/// <summary>
		/// Rebuilds only the body, so header text and widths stay as they were. It does nothing
		/// before the control is ready.
		/// </summary>
		public void ApplyChanges()
		{
			if (!ControlReady)
				return;

			SetTableContent(Rows);
		}

		/// <summary>
		/// Applies the pending widths to each th and sets the table width to their sum; for
		/// example, [100, 150] gives 250px. It keeps the pending widths and does nothing when there
		/// are none or no table exists.
		/// </summary>
		public void RefreshColumnWidths()
		{
			var table = _htmlEditor?.DocumentHTML?.GetElementByID("table");
			if (columnWidths == null || table == null)
				return;

			var ths = _htmlEditor.DocumentHTML.GetElementsByTagName("th");
			var i = 0;
			foreach (IHTMLElement th in ths)
			{
				th.style.SetWidth(columnWidths[i] + "px");
				i++;
			}
			var tableWidth = columnWidths.Sum();
			table.style.SetWidth(tableWidth + "px");
		}

		public void EndEdit()
		{
			// do nothing.
		}

		/// <summary>
		/// Returns a style view over the input's inline style, or null before the control is ready
		/// or when the cell does not exist.
		/// </summary>
		public ICellStyle GetCellStyle(int col, int row)
		{
			if (!ControlReady)
				return null;

			var el = GetTextBox(col, row);
			if (el == null)
				return null;
			else
				return new CellStyle(el);
		}

		/// <summary>
		/// Up and Down move one row. Left and Right let the text box move the caret unless the
		/// caret is already at the start or end. Read-only inputs always move to the neighbouring
		/// cell.
		/// </summary>
		public bool CursorKey(Direction keydirection)
		{
			var inputElement = GetCurrentSelectedTextBox();
			if (inputElement == null)
				return false;

			var p = GetIndex(inputElement);

			switch (keydirection)
			{
				case Direction.Up:
					SelectCell(p.X, p.Y - 1);
					return true;
				case Direction.Down:
					SelectCell(p.X, p.Y + 1);
					return true;
				case Direction.Left:
					// Pass left arrow keypress on to text box for normal handling unless it is at the far left
					// Or its parent is not a grid e.g. the Biblical Terms parent terms column.
					if (inputElement.SelectionStart != 0 && !inputElement.ReadOnly)
						return false;
					((IHtmlControlEditDesignerTarget)this).Tab(false);
					return true;
				case Direction.Right:
					// Pass right arrow keypress on to text box for normal handling unless it is at the far right.
					if (inputElement.SelectionStart != inputElement.Value.Length && !inputElement.ReadOnly)
						return false;
					((IHtmlControlEditDesignerTarget)this).Tab(true);
					return true;
				default:
					return false;
			}
		}
		#endregion

		/// <summary>
		/// The copy-paste helper needs the browser control, which exists only after the adaptor is
		/// built. It is wired up only when that control is a FirefoxHtmlEditor.
		/// </summary>
		protected override HtmlEditorAdaptor CreateHtmlEditorAdaptor()
		{
			HtmlDataGridViewCopyPasteImplementation copyPasteImplementation = new HtmlDataGridViewCopyPasteImplementation(this);

			var htmlEditor = new HtmlEditorAdaptor(new HtmlEditorAdaptorOptions
			{
				FirefoxOptions = new FirefoxHtmlEditorOptions
				{
					WhiteSpacePreWrap = false,
					CopyPasteImplementation = copyPasteImplementation
				}
			})
			{
				IsDesignMode = false,
				Dock = DockStyle.Fill,
				IsContextMenuEnabled = false
			};
			var firefoxHtmlEditor = ((IHtmlEditorAdaptor)htmlEditor).Control as FirefoxHtmlEditor;
			if (firefoxHtmlEditor != null)
			{
				copyPasteImplementation.SetBrowser(firefoxHtmlEditor);
			}
			return htmlEditor;
		}

		/// <summary>
		/// Each grid setting has exactly one supported value, and any other value throws
		/// NotImplementedException. Callers must therefore set AutoSizeRowsMode to AllCells,
		/// ColumnHeadersHeightSizeMode to AutoSize, EditMode to EditOnEnter and RowTemplate.Height
		/// to 24 before the control becomes ready.
		/// </summary>
		protected override void OnControlReady()
		{
			if (AllowUserToDeleteRows)
				throw new NotImplementedException("AllowUserToDeleteRows != false");
			if (AllowUserToAddRows)
				throw new NotImplementedException("AllowUserToAddRows != false");
			if (AutoSizeRowsMode != DataGridViewAutoSizeRowsMode.AllCells)
				throw new NotImplementedException("AutoSizeRowsMode != DataGridViewAutoSizeRowsMode.AllCells");
			if (ColumnHeadersHeightSizeMode != DataGridViewColumnHeadersHeightSizeMode.AutoSize)
				throw new NotImplementedException("ColumnHeadersHeightSizeMode != DataGridViewColumnHeadersHeightSizeMode.AutoSize");
			if (EditMode != DataGridViewEditMode.EditOnEnter)
				throw new NotImplementedException("EditMode != DataGridViewEditMode.EditOnEnter");
			if (RowHeadersVisible)
				throw new NotImplementedException("RowHeadersVisible != false");
			if (RowTemplate.Height != HtmlDataGridView.RowHeightPixels)
				throw new NotImplementedException("RowTemplate.Height != 24");

			_htmlEditor.SetEditDesigner(new HtmlControlEditDesigner(this));

			// The header is written before the body. The resizing script runs last, after the th
			// elements exist.
			SetTableHeader(Columns);

			SetTableContent(Rows);

			_htmlEditor.ExecuteJavascript("createResizableColumns();");
		}

		protected virtual void OnCellTextChanged(IHtmlDataGridCellState cell, int col, int row)
		{
			this.CellTextChanged(cell, col, row);
		}

		protected virtual void OnCellClicked(int col, int row)
		{
			this.CellClicked(col, row);
		}

		protected virtual void OnTabPressed(int col, int row)
		{
			this.TabPressed(col, row);
		}

		/// <summary>
		/// The only row height OnControlReady accepts.
		/// </summary>
		private const int RowHeightPixels = 24;
	}

	// Useless class until .NET Framework 4.5 is available when it would need to inherit ICollection<>
	public class HtmlDataGridViewColumnCollection : IEnumerable<DataGridViewColumn>
	{
		HtmlDataGridView _htmldatagridview;
		List<DataGridViewColumn> _columnList = new List<DataGridViewColumn>();

		public HtmlDataGridViewColumnCollection(HtmlDataGridView grid)
		{
			_htmldatagridview = grid;
		}

		/// <summary>
		/// Appends columns only. Nothing is shown until OnControlReady or ApplyChanges rebuilds the
		/// table.
		/// </summary>
		public virtual void AddRange(params DataGridViewColumn[] dataGridViewColumns)
		{
			_columnList.AddRange(dataGridViewColumns);
		}

		public IEnumerator<DataGridViewColumn> GetEnumerator()
		{
			return _columnList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public DataGridViewColumn this[int i]
		{
			get { return _columnList[i]; }
		}

		public int Count
		{
			get { return _columnList.Count; }
		}
	}

	// Useless class until .NET Framework 4.5 is available when it would need to inherit ICollection<>
	public class HtmlDataGridViewRowCollection : IEnumerable<DataGridViewRow>
	{
		HtmlDataGridView _htmldatagridview;
		List<DataGridViewRow> _rowList = new List<DataGridViewRow>();

		public HtmlDataGridViewRowCollection(HtmlDataGridView grid)
		{
			_htmldatagridview = grid;
		}

		public IEnumerator<DataGridViewRow> GetEnumerator()
		{
			return _rowList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		public void Clear()
		{
			_rowList.Clear();
		}

		/// <summary>
		/// Creates one text cell per column present at call time, so columns should be added first.
		/// Each cell's Tag holds its column's ReadOnly flag for SetTableContent. Returns the new
		/// row's index.
		/// </summary>
		public int Add()
		{
			var newRow = new DataGridViewRow();
			foreach (DataGridViewColumn column in _htmldatagridview.Columns)
			{
				newRow.Cells.Add(new DataGridViewTextBoxCell()
				{
					Tag = column.ReadOnly
				});
			}

			_rowList.Add(newRow);
			return _rowList.Count - 1;
		}

		public DataGridViewRow this[int i]
		{
			get { return _rowList[i]; }
		}

		public int Count
		{
			get { return _rowList.Count; }
		}
	}

	/// <summary>
	/// Exposes a cell's input element to CellTextChanged handlers.
	/// </summary>
	class HtmlDataGridCellStateGeckoInputElementAdaptor : IHtmlDataGridCellState
	{
		GeckoInputElement _element;
		public HtmlDataGridCellStateGeckoInputElementAdaptor(GeckoInputElement element)
		{
			_element = element;
		}

		public string Text
		{
			get { return _element.Value; }
			set { _element.Value = value; }
		}

		public int SelectionStart
		{
			// Hidden inputs, used in whitespace mode, report a selection start of 0.
			get { return _element.Type == "hidden" ? 0 : (int)_element.SelectionStart; }
			set { _element.SelectionStart = (uint)value; }
		}

		public int SelectionLength
		{
			get { return (int)(_element.SelectionEnd - _element.SelectionStart); }
			// The end is set relative to the current start, so SelectionStart must be set first.
			set { _element.SelectionEnd = _element.SelectionStart + (uint)value; }
		}
	}

	// This is a mirror class to TreeCellStyle.. (which probably should be refactored)
	class CellStyle : ICellStyle
	{
		// Probably we should be inheriting from Gecko.CSSStyleDeclaration, but we don't need anything but a couple of simple getters, so we will minimise 
		// long term screen porting issues
		GeckoInputElement Element { get; set; }
		public CellStyle(GeckoInputElement element)
		{
			Element = element;
		}

		/// <summary>
		/// Reads and writes only the input's inline style, not the computed style.
		/// </summary>
		public System.Drawing.Color Color
		{
			get { return Colors.ConvertFromHtmlColorString(Element.Style.GetPropertyValue("color")); }
			set { Element.Style.SetPropertyValue("color", Colors.ConvertToRgbString(value)); }
		}

		public System.Drawing.Color BackgroundColor
		{
			get { return Colors.ConvertFromHtmlColorString(Element.Style.GetPropertyValue("background-color")); }
			set { Element.Style.SetPropertyValue("background-color", Colors.ConvertToRgbString(value)); }
		}
	}
}
