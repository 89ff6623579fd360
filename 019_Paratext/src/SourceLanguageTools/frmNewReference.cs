/*
 * A dialog for picking a combined source text. It lists "HEB/GRK" only when projects named HEB and
 * GRK both exist, and "LXX/GRK" only when LXX and GRK both exist. OK or a double-click stores the
 * chosen item's name in fSelectedText and closes with DialogResult.OK, but only when a row is
 * selected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using NetLoc;

namespace Paratext.SourceLanguageTools
{
  [ParatextWMClass]
  public class frmNewReference : Form
  {
    /// <summary>
    /// Name of the chosen list item. On load it is also compared with each item to preselect a
    /// match.
    /// </summary>
    private string fSelectedText;
    private IContainer components;
    private TableLayoutPanel tableLayoutPanel1;
    private Button cmdOK;
    private Button cmdCancel;
    private ListView listProjects;
    private ThemeExtender theme;

    public frmNewReference()
    {
      Load += frmNewReference_Load;
      InitializeComponent();
      ParatextLocalizer.Ctrl(this);
    }

    void frmNewReference_Load(System.Object sender, System.EventArgs e)
    {
      var heb = false;
      var grk = false;
      var lxx = false;

      // These two columns only show once View is switched to Details below; the designer sets it
      // to List.
      listProjects.Columns.Add("Name", 100);
      listProjects.Columns.Add("Full Name", 300);

      // Only the Name of each returned project is examined; any name other than the three is
      // ignored.
      foreach (ScrText s in ScrTextCollection.ScrTexts((IncludeProjects)5))
      {
        switch (s.Name)
        {
          case "HEB":
            heb = true;
            break;
          case "GRK":
            grk = true;
            break;
          case "LXX":
            lxx = true;
            break;
        }
      }

      if (heb & grk)
      {
        var li = new ListViewItem();

        li.Text = "HEB/GRK";
        li.SubItems.Add("Hebrew Old Testament / Greek New Testament");
        listProjects.Items.Add(li);
      }
      if (lxx & grk)
      {
        var li = new ListViewItem();

        li.Text = "LXX/GRK";
        li.SubItems.Add("Septuagint / Greek New Testament");
        listProjects.Items.Add(li);
      }
      listProjects.View = System.Windows.Forms.View.Details;
      if (fSelectedText == string.Empty)
      {
        return;
      }
      foreach (ListViewItem lvi in listProjects.Items)
      {
        if (lvi.Text == fSelectedText)
        {
          listProjects.SelectedIndices.Add(lvi.Index);
        }
      }
    }

    /// <summary>
    /// cmdOK has DialogResult.None, so without a selection the click does nothing and the dialog
    /// stays open.
    /// </summary>
    void buttonOK_Click(System.Object sender, System.EventArgs e)
    {
      if (listProjects.SelectedItems.Count > 0)
      {
        fSelectedText = listProjects.SelectedItems[0].Text;
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    void buttonCancel_Click(System.Object sender, System.EventArgs e)
    {
      // cmdCancel's designer DialogResult of Cancel becomes the dialog's result.
      Close();
    }

    void listProjects_DoubleClick(System.Object sender, System.EventArgs e)
    {
      if (listProjects.SelectedItems.Count > 0)
      {
        fSelectedText = listProjects.SelectedItems[0].Text;
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    [System.Diagnostics.DebuggerStepThrough]
    private void InitializeComponent()
    {
      var resources = new ComponentResourceManager(typeof(frmNewReference));
      tableLayoutPanel1 = new TableLayoutPanel();
      listProjects = new ListView();
      cmdCancel = new Button();
      cmdOK = new Button();
      theme = new ThemeExtender();
      tableLayoutPanel1.SuspendLayout();
      ((ISupportInitialize)theme).BeginInit();
      SuspendLayout();
      //
      // tableLayoutPanel1
      //
      tableLayoutPanel1.ColumnCount = 2;
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanel1.Controls.Add(listProjects, 0, 0);
      tableLayoutPanel1.Controls.Add(cmdCancel, 1, 1);
      tableLayoutPanel1.Controls.Add(cmdOK, 0, 1);
      tableLayoutPanel1.Location = new Point(11, 11);
      tableLayoutPanel1.Margin = new Padding(2);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      tableLayoutPanel1.RowCount = 2;
      tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      tableLayoutPanel1.RowStyles.Add(new RowStyle());
      tableLayoutPanel1.Size = new Size(369, 175);
      tableLayoutPanel1.TabIndex = 5;
      theme.SetThemeForeColor(tableLayoutPanel1, "text_normal");
      //
      // listProjects
      //
      listProjects.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tableLayoutPanel1.SetColumnSpan(listProjects, 2);
      listProjects.FullRowSelect = true;
      listProjects.GridLines = true;
      listProjects.HideSelection = false;
      listProjects.Location = new Point(2, 2);
      listProjects.Margin = new Padding(2);
      listProjects.MultiSelect = false;
      listProjects.Name = "listProjects";
      listProjects.Size = new Size(365, 144);
      listProjects.TabIndex = 0;
      listProjects.UseCompatibleStateImageBehavior = false;
      listProjects.View = System.Windows.Forms.View.List;
      listProjects.DoubleClick += listProjects_DoubleClick;
      //
      // cmdCancel
      //
      cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      cmdCancel.AutoSize = true;
      cmdCancel.DialogResult = DialogResult.Cancel;
      cmdCancel.Location = new Point(311, 150);
      cmdCancel.Margin = new Padding(2);
      cmdCancel.Name = "cmdCancel";
      cmdCancel.Size = new Size(56, 23);
      cmdCancel.TabIndex = 2;
      cmdCancel.Text = "Cancel";
      theme.SetThemeForeColor(cmdCancel, "text_normal");
      cmdCancel.UseVisualStyleBackColor = true;
      cmdCancel.Click += buttonCancel_Click;
      //
      // cmdOK
      //
      cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      cmdOK.AutoSize = true;
      cmdOK.DialogResult = DialogResult.None;
      cmdOK.Location = new Point(251, 150);
      cmdOK.Margin = new Padding(2);
      cmdOK.Name = "cmdOK";
      cmdOK.Size = new Size(56, 23);
      cmdOK.TabIndex = 1;
      cmdOK.Text = "OK";
      theme.SetThemeForeColor(cmdOK, "text_normal");
      cmdOK.UseVisualStyleBackColor = true;
      cmdOK.Click += buttonOK_Click;
      //
      // frmNewReference
      //
      AcceptButton = cmdOK;
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = cmdCancel;
      ClientSize = new Size(389, 197);
      Controls.Add(tableLayoutPanel1);
      FormBorderStyle = FormBorderStyle.FixedSingle;
      Icon = (Icon)resources.GetObject("$this.Icon");
      Margin = new Padding(2);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "frmNewReference";
      StartPosition = FormStartPosition.CenterParent;
      Text = "Select Source Text";
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      ((ISupportInitialize)theme).EndInit();
      ResumeLayout(false);
    }
  }
}
