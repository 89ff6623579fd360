/*
 * A dialog for building a domain query from a tree of labels. It reads its labels, descriptions
 * and codes from one entry of modSLT.VDictionary, at row domainIndex of that entry's
 * two-dimensional tables. Selecting or hovering over a node shows the matching description,
 * converted to HTML by Convert2HTML, in webDescription. Select appends the chosen label to
 * txtQuery, joined by the AND or OR separator. Clicking a link in the description moves the tree
 * to the linked domain.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using PtxUtils;
using Paratext.Base.Themes;

namespace Paratext.SourceLanguageTools
{
  public class frmDomain : System.Windows.Forms.Form
  {
    /// <summary>
    /// Index into modSLT.VDictionary that chooses the dictionary entry all handlers read.
    /// </summary>
    int dictionaryIndex;
    /// <summary>
    /// First index into that entry's DomainLabel, DomainDescription and DomainCode tables.
    /// </summary>
    int domainIndex;
    private IContainer components;
    internal Panel Panel1;
    internal HtmlEditorAdaptor webDescription;
    internal RadioButton RadioButton2;
    internal RadioButton RadioButton1;
    internal ToolTip ToolTip1;
    internal TextBox txtQuery;
    internal CheckBox chkInclude;
    internal TreeView treeview;
    internal Button buttonOK;
    internal Button buttonCancel;
    internal Button buttonSelect;
    internal Button buttonClear;
    internal TableLayoutPanel TableLayoutPanel1;
    private ThemeExtender theme;

    public frmDomain(int dictionaryIndex, int domainIndex)
    {
      Load += frmDomain_Load;
      Activated += frmDomain_Activated;
      InitializeComponent();
      this.dictionaryIndex = dictionaryIndex;
      this.domainIndex = domainIndex;
    }

    private void buttonOK_Click(Object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
      Close();
    }

    private void buttonCancel_Click(Object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void buttonClear_Click(Object sender, EventArgs e)
    {
      txtQuery.Text = "";
    }

    /// <summary>
    /// The "Domains" root node is never added. If the box holds text, nothing is selected and the
    /// caret is not at the start, the caret moves to the end and the separator plus label are
    /// appended, so "A" with OR chosen becomes "A | B". Otherwise the label replaces the selection
    /// or is inserted at the caret.
    /// </summary>
    private void buttonSelect_Click(Object sender, EventArgs e)
    {
      string strSep;

      strSep = RadioButton1.Checked ? " + " : " | ";
      if (treeview.SelectedNode.Text == "Domains")
      return;
      txtQuery.Text = txtQuery.Text.Trim();
      if ((txtQuery.Text != "") && (txtQuery.SelectedText == "") && (txtQuery.SelectionStart > 0))
      {
      txtQuery.SelectionStart = txtQuery.Text.Length;
      txtQuery.SelectedText = strSep + treeview.SelectedNode.Text;
      }
      else
      txtQuery.SelectedText = treeview.SelectedNode.Text;
    }

    /// <summary>
    /// Scans at most 501 slots (c from 0 to 500) and stops at the first empty label. If a matching
    /// label has an empty description, the scan goes on, so a later slot with the same label can
    /// still supply the text.
    /// </summary>
    private void treeview_AfterSelect(Object sender, TreeViewEventArgs e)
    {
      var strLabel = e.Node.Text;
      var dbInfo = modSLT.VDictionary[dictionaryIndex];
      var c = 0;
      while (c <= 500)
      {
      if (string.IsNullOrEmpty(dbInfo.DomainLabel[this.domainIndex, c]))
      break;
      else if (dbInfo.DomainLabel[this.domainIndex, c] == strLabel && !string.IsNullOrEmpty(dbInfo.DomainDescription[this.domainIndex, c]))
      {
      webDescription.LoadDocument(Convert2HTML(dbInfo.DomainDescription[this.domainIndex, c], modSLT.VDictionary[dictionaryIndex]));
      break;
      }

      c += 1;
      }
    }

    /// <summary>
    /// Same scan as AfterSelect, so hovering previews a description without changing the selection.
    /// </summary>
    private void treeview_NodeMouseHover(Object sender, TreeNodeMouseHoverEventArgs e)
    {
      var strLabel = e.Node.Text;
      var dbInfo = modSLT.VDictionary[dictionaryIndex];
      var c = 0;
      while (c <= 500)
      {
      if (string.IsNullOrEmpty(dbInfo.DomainLabel[this.domainIndex, c]))
      break;
      else if (dbInfo.DomainLabel[this.domainIndex, c] == strLabel && dbInfo.DomainDescription[domainIndex, c] != null)
      {
        webDescription.LoadDocument(Convert2HTML(dbInfo.DomainDescription[this.domainIndex, c], modSLT.VDictionary[dictionaryIndex]));
      break;
      }
      c += 1;
      }
    }

    void frmDomain_Activated (Object sender, EventArgs e)
    {
      treeview.Focus ();
    }

    void frmDomain_Load (Object sender, EventArgs e)
    {
      // The tooltip text goes through Localizer, and the literal is its fallback.
      ToolTip1.SetToolTip(buttonSelect, Localizer.Str("domain_1", "Adds selected domain to the text box below"));

      var dbInfo = modSLT.VDictionary[dictionaryIndex];
      var c = 0;
      while (c <= 500)
      {
        if (string.IsNullOrEmpty(dbInfo.DomainLabel[this.domainIndex, c]))
          break;
        if (dbInfo.DomainLabel[this.domainIndex, c] == null)
        {
          var domainCode = dbInfo.DomainCode[this.domainIndex, c];
          /* select the parent node */
          treeview.SelectedNode = treeview.Nodes.Find(domainCode, true)[0];
          treeview.SelectedNode.Expand();
          break;
        }
        c += 1;
      }
    }

    /* convert our word database markup language into HTML for display */
    internal static string Convert2HTML(string tString, DatabaseInfo dbInfo)
    {
      string dbCSS;

      // With no dictionary entry, the page is built without a style block.
      if (dbInfo != null)
        dbCSS = dbInfo.CSS;
      else
        dbCSS = null;

      /* convert typographic markup */
      tString = tString.Replace("|i*", "</i>");
      tString = tString.Replace("|i", "<i>");
      tString = tString.Replace("|b*", "</b>");
      tString = tString.Replace("|b", "<b>");
      tString = tString.Replace("|u*", "</a>");
      tString = tString.Replace("|u", "<a>");
      tString = tString.Replace("|h*", "</h>");
      tString = tString.Replace("|h", "<h>");
      tString = tString.Replace("|s*", "");
      tString = tString.Replace("|s", "");

      int tBegin;
      int tEnd = 0;
      string tNew;

      /* localize hebrew */
      do
      {
        // IndexOf is shifted by one so that 0 means "not found". For "<h>ab</h>", tBegin is 1 and
        // tEnd is 6, so Substring(3, 2) yields "ab". The loop ends once either tag is missing, and
        // Replace converts every identical pair at once.
        tBegin = tString.IndexOf("<h>", System.StringComparison.InvariantCulture) + 1;
        if (tBegin > 0)
        {
          tEnd = tString.IndexOf("</h>", tBegin, System.StringComparison.InvariantCulture) + 1;
          if (tEnd > 0)
          {
            var hebrewToConvert = tString.Substring(tBegin + 2, tEnd - tBegin - 3);
            tNew = "<span class=\"hebrew\">" + StringUtils.ConvertHEBWEB2Unicode(hebrewToConvert) + "</span>";
            tString = tString.Replace("<h>" + hebrewToConvert + "</h>", tNew);
          }
        }
      } while (tBegin != 0 && tEnd != 0);

      /* webify links */
      do
      {
        tBegin = tString.IndexOf("<a>", System.StringComparison.InvariantCulture) + 1;
        if (tBegin > 0)
        {
          tEnd = tString.IndexOf("</a>", tBegin, System.StringComparison.InvariantCulture) + 1;
          if (tEnd > 0)
          {
            // Same arithmetic as the Hebrew pass. Substring(tBegin - 1, tEnd - tBegin + 4) spans
            // the whole "<a>…</a>" pair, which is 9 characters for "<a>ab</a>". The replacement
            // holds no bare "<a>", so the loop advances each time.
            var url = tString.Substring(tBegin + 2, tEnd - tBegin - 3);
            tNew = "<a href=\"link.php?" + url + "\">" + url + "</a>";
            tString = tString.Replace(tString.Substring(tBegin - 1, tEnd - tBegin + 4), tNew);
          }
        }
      } while (tBegin != 0 && tEnd != 0);

      /* create html page */
      string rString;
      rString = "<html>" + StringUtils.Crlf;
      rString = rString + "  <head>" + StringUtils.Crlf;
      rString = rString + "    <META http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" + StringUtils.Crlf;
      rString = rString + "    <title>Domain Description</title>" + StringUtils.Crlf;
      if (dbCSS != null)
      {
      // The stylesheet is wrapped in an HTML comment inside the style element.
      rString = rString + "\t   <style rel=\"stylesheet\" type=\"text/css\" >" + StringUtils.Crlf;
      rString = rString + "<!--" + StringUtils.Crlf;
      rString = rString + dbCSS + StringUtils.Crlf;
      rString = rString + "-->" + StringUtils.Crlf;
      rString = rString + "\t   </style>" + StringUtils.Crlf;
      }
      rString += "  </head>";
      rString = rString + "  <body>" + StringUtils.Crlf;
      rString = rString + "    <p class=\"domain\">" + tString + "</p>" + StringUtils.Crlf;
      rString = rString + "  </body>" + StringUtils.Crlf;
      rString = rString + "</html>" + StringUtils.Crlf;
      var nString = rString;

      return nString;
    }

    /// <summary>
    /// Only targets of the "link.php?" form built by Convert2HTML are handled, and their navigation
    /// is cancelled so the page stays in place. The table row comes from the form's Tag, parsed as
    /// an integer, or 0 when Tag is null. The tree node is found by the matching DomainCode as its
    /// key, searching all levels.
    /// </summary>
    private void webDescription_BeforeNavigate(Object sender, BeforeNavigateEventArgs e)
    {
      /* this executes when you click one of the symbol links */
      if (StringUtils.ParseUrl(e.Target, "link.php", out string s))
      {
      var dbInfo = modSLT.VDictionary[dictionaryIndex];
      int c = 0;
      while (c <= 500)
      {
        int pNumber = int.Parse((string)(Tag ?? "0"));
        if (string.IsNullOrEmpty(dbInfo.DomainLabel[pNumber, c]))
          break;
        if (dbInfo.DomainLabel[pNumber, c] == s)
        {
        var domainCode = dbInfo.DomainCode[pNumber, c];
        treeview.SelectedNode = treeview.Nodes.Find(domainCode, true)[0];
        treeview.SelectedNode.Expand();
        break;
        }
        c += 1;
      }

      e.Cancel = true;
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    protected override void Dispose(bool disposing)
    {
      // The finally block makes base.Dispose run even if disposing the components throws.
      try
      {
        if (disposing && components != null)
          components.Dispose();
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    [System.Diagnostics.DebuggerStepThrough]
    private void InitializeComponent()
    {
      components = new Container();
      Panel1 = new Panel();
      webDescription = new HtmlEditorAdaptor();
      RadioButton2 = new RadioButton();
      RadioButton1 = new RadioButton();
      ToolTip1 = new ToolTip(components);
      txtQuery = new TextBox();
      chkInclude = new CheckBox();
      treeview = new TreeView();
      buttonOK = new Button();
      buttonCancel = new Button();
      buttonSelect = new Button();
      buttonClear = new Button();
      TableLayoutPanel1 = new TableLayoutPanel();
      theme = new ThemeExtender();
      Panel1.SuspendLayout();
      TableLayoutPanel1.SuspendLayout();
      ((ISupportInitialize)theme).BeginInit();
      SuspendLayout();
      //
      // Panel1
      //
      Panel1.BorderStyle = BorderStyle.Fixed3D;
      Panel1.Controls.Add(webDescription);
      Panel1.Location = new Point(10, 293);
      Panel1.Name = "Panel1";
      Panel1.Size = new Size(435, 96);
      Panel1.TabIndex = 12;
      theme.SetThemeForeColor(Panel1, "text_normal");
      //
      // webDescription
      //
      webDescription.AcceptsReturn = false;
      webDescription.AcceptsTab = false;
      webDescription.AlwaysCancelDefaultNavigation = false;
      webDescription.BackColor = Color.White;
      webDescription.ChangeCookie = 0u;
      webDescription.CurrentElement = null;
      webDescription.DefaultPreamble = default(EncodingType);
      webDescription.DocumentEncoding = default(EncodingType);
      webDescription.IsActivationEnabled = false;
      webDescription.IsActiveContentEnabled = true;
      webDescription.IsAutoCompleteEnabled = false;
      webDescription.IsContextMenuEnabled = false;
      webDescription.IsDesignMode = false;
      webDescription.IsDivOnEnter = false;
      webDescription.IsScrollBarShown = true;
      webDescription.Location = new Point(1, 1);
      webDescription.MinimumSize = new Size(20, 20);
      webDescription.MultiLineTextWraps = false;
      webDescription.Name = "webDescription";
      webDescription.NeedsActivation = false;
      webDescription.OpenLinksInNewWindow = false;
      webDescription.OptionKeyPath = null;
      webDescription.SelectionAlignment = HorizontalAlignment.Left;
      webDescription.SelectionBackColor = Color.Empty;
      webDescription.SelectionBullets = false;
      webDescription.SelectionFont = null;
      webDescription.SelectionForeColor = Color.Empty;
      webDescription.SelectionNumbering = false;
      webDescription.Size = new Size(429, 90);
      webDescription.TabIndex = 7;
      webDescription.WhiteSpacePreWrap = true;
      webDescription.Zoom = 1d;
      webDescription.BeforeNavigate += webDescription_BeforeNavigate;
      //
      // RadioButton2
      //
      RadioButton2.Appearance = Appearance.Button;
      RadioButton2.AutoSize = true;
      RadioButton2.Location = new Point(260, 428);
      RadioButton2.Name = "RadioButton2";
      RadioButton2.Size = new Size(33, 23);
      RadioButton2.TabIndex = 11;
      RadioButton2.Text = "OR";
      theme.SetThemeForeColor(RadioButton2, "text_normal");
      RadioButton2.UseVisualStyleBackColor = true;
      //
      // RadioButton1
      //
      RadioButton1.Appearance = Appearance.Button;
      RadioButton1.AutoSize = true;
      RadioButton1.Checked = true;
      RadioButton1.Location = new Point(217, 428);
      RadioButton1.Name = "RadioButton1";
      RadioButton1.Size = new Size(40, 23);
      RadioButton1.TabIndex = 10;
      RadioButton1.TabStop = true;
      RadioButton1.Text = "AND";
      theme.SetThemeForeColor(RadioButton1, "text_normal");
      RadioButton1.UseVisualStyleBackColor = true;
      //
      // ToolTip1
      //
      ToolTip1.ShowAlways = true;
      //
      // txtQuery
      //
      txtQuery.Location = new Point(10, 395);
      txtQuery.Name = "txtQuery";
      txtQuery.Size = new Size(283, 20);
      txtQuery.TabIndex = 8;
      theme.SetThemeForeColor(txtQuery, "text_normal");
      //
      // chkInclude
      //
      chkInclude.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      chkInclude.AutoSize = true;
      chkInclude.Location = new Point(10, 434);
      chkInclude.Name = "chkInclude";
      chkInclude.Size = new Size(120, 17);
      chkInclude.TabIndex = 9;
      chkInclude.Text = "&Include subdomains";
      theme.SetThemeForeColor(chkInclude, "text_normal");
      chkInclude.UseVisualStyleBackColor = true;
      //
      // treeview
      //
      treeview.HideSelection = false;
      treeview.HotTracking = true;
      treeview.Location = new Point(10, 4);
      treeview.Name = "treeview";
      treeview.Size = new Size(435, 283);
      treeview.TabIndex = 7;
      treeview.NodeMouseHover += treeview_NodeMouseHover;
      treeview.AfterSelect += treeview_AfterSelect;
      //
      // buttonOK
      //
      buttonOK.Anchor = AnchorStyles.None;
      buttonOK.DialogResult = DialogResult.Cancel;
      buttonOK.Location = new Point(76, 34);
      buttonOK.Name = "buttonOK";
      buttonOK.Size = new Size(67, 23);
      buttonOK.TabIndex = 6;
      buttonOK.Text = "OK";
      theme.SetThemeForeColor(buttonOK, "text_normal");
      buttonOK.Click += buttonOK_Click;
      //
      // buttonCancel
      //
      buttonCancel.Anchor = AnchorStyles.None;
      buttonCancel.DialogResult = DialogResult.Cancel;
      buttonCancel.Location = new Point(3, 34);
      buttonCancel.Name = "buttonCancel";
      buttonCancel.Size = new Size(67, 23);
      buttonCancel.TabIndex = 5;
      buttonCancel.Text = "Cancel";
      theme.SetThemeForeColor(buttonCancel, "text_normal");
      buttonCancel.Click += buttonCancel_Click;
      //
      // buttonSelect
      //
      buttonSelect.Location = new Point(76, 3);
      buttonSelect.Name = "buttonSelect";
      buttonSelect.Size = new Size(67, 23);
      buttonSelect.TabIndex = 4;
      buttonSelect.Text = "&Select";
      theme.SetThemeForeColor(buttonSelect, "text_normal");
      buttonSelect.UseVisualStyleBackColor = true;
      buttonSelect.Click += buttonSelect_Click;
      //
      // buttonClear
      //
      buttonClear.Location = new Point(3, 3);
      buttonClear.Name = "buttonClear";
      buttonClear.Size = new Size(67, 23);
      buttonClear.TabIndex = 3;
      buttonClear.Text = "C&lear";
      theme.SetThemeForeColor(buttonClear, "text_normal");
      buttonClear.UseVisualStyleBackColor = true;
      buttonClear.Click += buttonClear_Click;
      //
      // TableLayoutPanel1
      //
      TableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      TableLayoutPanel1.ColumnCount = 2;
      TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      TableLayoutPanel1.Controls.Add(buttonOK, 1, 1);
      TableLayoutPanel1.Controls.Add(buttonCancel, 0, 1);
      TableLayoutPanel1.Controls.Add(buttonSelect, 1, 0);
      TableLayoutPanel1.Controls.Add(buttonClear, 0, 0);
      TableLayoutPanel1.Location = new Point(299, 395);
      TableLayoutPanel1.Name = "TableLayoutPanel1";
      TableLayoutPanel1.RowCount = 2;
      TableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
      TableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 32f));
      TableLayoutPanel1.Size = new Size(146, 62);
      TableLayoutPanel1.TabIndex = 6;
      theme.SetThemeForeColor(TableLayoutPanel1, "text_normal");
      //
      // frmDomain
      //
      AcceptButton = buttonOK;
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = buttonCancel;
      ClientSize = new Size(455, 461);
      Controls.Add(Panel1);
      Controls.Add(RadioButton2);
      Controls.Add(RadioButton1);
      Controls.Add(txtQuery);
      Controls.Add(chkInclude);
      Controls.Add(treeview);
      Controls.Add(TableLayoutPanel1);
      Name = "frmDomain";
      StartPosition = FormStartPosition.CenterParent;
      Text = "Semantic Domains";
      Panel1.ResumeLayout(false);
      TableLayoutPanel1.ResumeLayout(false);
      ((ISupportInitialize)theme).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
