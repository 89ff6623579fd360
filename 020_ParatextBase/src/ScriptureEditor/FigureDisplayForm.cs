using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Base.ScriptureEditor
{
  [ParatextWMClass]
  public class FigureDisplayForm : Form
  {
    private readonly string fileName;
    private readonly ScrText scrText;
    private System.ComponentModel.IContainer components;
    private PictureBox uiPictureBox;
    private HtmlEditorAdaptor uiHtmlEditor;

    private FigureDisplayForm()
    {
      InitializeComponent();

      // Localize all controls in this form

      NetLoc.ParatextLocalizer.Ctrl(this);
    }

    public FigureDisplayForm(ScrText scrText, string fileName)
      : this()
    {
      this.scrText = scrText;
      this.fileName = fileName;
      // The title shows the figure name given by the caller, replacing the designer placeholder.
      Text = fileName;
    }

    private void FigureDisplayForm_Load(object sender, EventArgs e)
    {
      string filepath = scrText.FileManager.MakeSureFigureIsAccessible(fileName);
      if (!File.Exists(filepath))
      {
        Alert.Show(Localizer.Str("FigureDisplayForm_1", "Figure image not found"),
          Localizer.Str("FigureDisplayForm_2", "Paratext"), AlertButtons.Ok, AlertLevel.Warning,
          AlertDefaultButton.Button1, false);
        // It is possible for the form's InitDialog method (and thus the Load event handler) to be
        // executing while ShowDialog has not returned.  In this case, calling Close immediately
        // has no effect.  Using InvokeLaterOnUIThread insures that this form closes properly.
        ProgressUtils.InvokeLaterOnUIThread(Close);
        return;
      }

      // Only a .jpg extension, in any letter case, goes to the picture view; every other file,
      // including other image types, opens in the HTML viewer.
      if (filepath.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
      {
        try
        {
          Bitmap bitmap = new Bitmap(filepath);
          // The window is sized before the image is assigned, so its client area matches the
          // bitmap's pixel size, not the designer's 412 x 421.
          ClientSize = bitmap.Size;
          uiPictureBox.Image = bitmap;
          // Both viewers dock Fill over the same area, so whichever is brought to the front is the
          // one shown.
          uiPictureBox.BringToFront();
        }
        catch
        {
          Alert.Show(Localizer.Str("FigureDisplayForm_3", "Figure image could not be displayed"),
            Localizer.Str("FigureDisplayForm_4", "Paratext"), AlertButtons.Ok, AlertLevel.Warning,
            AlertDefaultButton.Button1, false);
          // It is possible for the form's InitDialog method (and thus the Load event handler) to be
          // executing while ShowDialog has not returned.  In this case, calling Close immediately
          // has no effect.  Using InvokeLaterOnUIThread insures that this form closes properly.
          ProgressUtils.InvokeLaterOnUIThread(Close);
        }
      }
      else
      {
        // The viewer loads a URL, so the local path is converted to a URI first.
        uiHtmlEditor.LoadUrl(UriHelper.CreateUri(filepath).ToString());
        uiHtmlEditor.BringToFront();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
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
      this.uiPictureBox = new System.Windows.Forms.PictureBox();
      this.uiHtmlEditor = new quavitra.HtmlEditorAdaptor();
      ((System.ComponentModel.ISupportInitialize)(this.uiPictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // uiPictureBox
      // 
      this.uiPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.uiPictureBox.Location = new System.Drawing.Point(0, 0);
      this.uiPictureBox.Name = "uiPictureBox";
      this.uiPictureBox.Size = new System.Drawing.Size(412, 421);
      this.uiPictureBox.TabIndex = 0;
      this.uiPictureBox.TabStop = false;
      // 
      // uiHtmlEditor
      // 
      this.uiHtmlEditor.DefaultComposeSettings.BackColor = System.Drawing.Color.White;
      this.uiHtmlEditor.DefaultComposeSettings.DefaultFont = new System.Drawing.Font("Arial", 10F);
      this.uiHtmlEditor.DefaultComposeSettings.Enabled = false;
      this.uiHtmlEditor.DefaultComposeSettings.ForeColor = System.Drawing.Color.Black;
      this.uiHtmlEditor.DefaultPreamble = quavitra.EncodingType.Unicode;
      this.uiHtmlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
      this.uiHtmlEditor.DocumentEncoding = quavitra.EncodingType.UTF8;
      this.uiHtmlEditor.Location = new System.Drawing.Point(0, 0);
      this.uiHtmlEditor.Name = "uiHtmlEditor";
      this.uiHtmlEditor.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
      this.uiHtmlEditor.SelectionBackColor = System.Drawing.Color.Empty;
      this.uiHtmlEditor.SelectionBullets = false;
      this.uiHtmlEditor.SelectionFont = null;
      this.uiHtmlEditor.SelectionForeColor = System.Drawing.Color.Empty;
      this.uiHtmlEditor.SelectionNumbering = false;
      this.uiHtmlEditor.Size = new System.Drawing.Size(412, 421);
      this.uiHtmlEditor.TabIndex = 1;
      // 
      // FigureDisplayForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(412, 421);
      this.Controls.Add(this.uiHtmlEditor);
      this.Controls.Add(this.uiPictureBox);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Name = "FigureDisplayForm";
      this.Text = "#Replace at runtime (do not localize)";
      this.Load += new System.EventHandler(this.FigureDisplayForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.uiPictureBox)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
