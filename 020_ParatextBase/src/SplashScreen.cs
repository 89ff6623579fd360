/*
 * Shows a single startup splash form, kept in a static field so that repeated ShowSplashScreen
 * calls while it is visible return the same form; static methods hide, reshow or close it. In
 * modal mode ShowDialog blocks until a click closes the form. Otherwise Show returns at once and
 * the caller keeps working while the form stays up. On Load the form makes itself the Progress.Mgr
 * display, so SetProgressText and SetProgressValue drive its bar. The static AddXText helpers draw
 * text onto a bitmap at a position computed from the bitmap size and the measured text size.
 * FormClosed clears the static field and resets the progress manager.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using JetBrains.Annotations;
using Microsoft.Win32;
using NetLoc;
using Paratext.Base.Themes.HtmlUI;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Base
{
    /// <summary>
    /// The Paratext startup splashscreen.
    /// Usually this is non-modal so Paratext  can start immediately.
    /// </summary>
    [ParatextWindows.ParatextWMClass]
    public class SplashScreen : Form, ProgressDisplay
    {
        public static SplashScreen ShowSplashScreen(Image image, string title, bool modal, bool highContrast,
            bool showAttributionInfo = false, bool showProgressBar = false)
        {
            // A visible splash is reused, so the arguments of a second call are ignored while it
            // shows.
            if (splashscreen is { Visible: true })
                return splashscreen;

            if (modal)
            {
                // ShowDialog blocks until the form closes, which a click does in this mode; the
                // using block then disposes the form.
                using (splashscreen = new SplashScreen(image, title, modal, highContrast, showAttributionInfo,
                           showProgressBar))
                    splashscreen.ShowDialog();
            }
            else
            {
                splashscreen = new SplashScreen(image, title, modal, highContrast, showAttributionInfo,
                    showProgressBar);
                splashscreen.Show();
                // Paints the form now instead of waiting for the message loop to process the
                // paint.
                splashscreen.RepaintDialog();
            }

            return splashscreen;
        }

        /// <summary>
        /// Both strings sit 27 px from the left edge; their top edges are 60 and 40 px above the
        /// bottom, so the username lies below the version. The fonts can be disposed straight away
        /// because AddText draws immediately.
        /// </summary>
        public static void AddPAVersionAndUsername(Bitmap bitmap, string version, string username)
        {
            using var versionFont = new Font(FontFamily.GenericSerif, 11.5f, FontStyle.Italic);
            AddLeftBottomText(bitmap, version, versionFont, Brushes.Azure, 27, 60);

            using var userFont = new Font(FontFamily.GenericSerif, 10, FontStyle.Italic);
            AddLeftBottomText(bitmap, username, userFont, Brushes.Azure, 27, 40);
        }

        /// <summary>
        /// Centers the version and left-aligns the username. High contrast uses 14 pt fonts and
        /// slightly higher offsets. bottomOffsetAdjustment is added only to the version offset, so
        /// a positive value raises that line.
        /// </summary>
        public static void AddVersionAndUsername(Bitmap bitmap, string version, string username,
            bool highContrast, int bottomOffsetAdjustment)
        {
            using var brush = new SolidBrush(Color.FromArgb(37, 37, 37));
            using (var versionFont =
                   new Font(FontFamily.GenericSansSerif, highContrast ? 14 : 12, FontStyle.Regular))
                AddCenteredBottomText(bitmap, version, versionFont, brush,
                    (highContrast ? 156 : 155) + bottomOffsetAdjustment);
            using (var userFont =
                   new Font(FontFamily.GenericSansSerif, highContrast ? 14 : 12, FontStyle.Italic))
                AddLeftBottomText(bitmap, username, userFont, brush, 27, highContrast ? 51 : 40);
        }

        /// <summary>
        /// Localized once, when the type is initialized, so the text keeps the language active at
        /// that time.
        /// </summary>
        static readonly string dedicationStr =
            "Celebrating 30 years of supporting Bible translation".Localize("SplashScreen_Celebration");

        /// <summary>
        /// Draws the dedication as plain text in the image, centered and 14 px from the top (13 in
        /// high contrast), unlike the clickable lblDedication.
        /// </summary>
        public static void AddUnlinkedDedication(Bitmap bitmap, bool highContrast)
        {
            using var brush = new SolidBrush(Color.FromArgb(90, 65, 5));
            using var font = new Font(FontFamily.GenericSansSerif, highContrast ? 14 : 12, FontStyle.Regular);
            AddCenteredTopText(bitmap, dedicationStr, font, brush, 0, highContrast ? 13 : 14);
        }

        public static void AddRightBottomText(Bitmap bitmap, string message, Font font, Brush brush,
            int rightOffset, int bottomOffset)
        {
            // Places the text's right edge rightOffset px from the bitmap's right edge. Example:
            // width 630, text 100 and offset 5 give x 525.
            AddText(bitmap, message, font, brush,
                (bitmapWidth, messageWidth) => bitmapWidth - messageWidth - rightOffset,
                (bitmapHeight, messageHeight) => bitmapHeight - bottomOffset);
        }

        public static void AddLeftBottomText(Bitmap bitmap, string message, Font font, Brush brush,
            int leftOffset, int bottomOffset)
        {
            // Y is the text's top edge, so bottomOffset must exceed the text height to keep the
            // text inside the bitmap.
            AddText(bitmap, message, font, brush,
                (_, _) => leftOffset,
                (bitmapHeight, messageHeight) => bitmapHeight - bottomOffset);
        }

        public static void AddRightTopText(Bitmap bitmap, string message, Font font, Brush brush,
            int rightOffset, int topOffset)
        {
            AddText(bitmap, message, font, brush,
                (bitmapWidth, messageWidth) => bitmapWidth - messageWidth - rightOffset,
                (_, _) => topOffset);
        }

        public static void AddCenteredBottomText(Bitmap bitmap, string message, Font font, Brush brush,
            int bottomOffset)
        {
            // Example: a 630-wide bitmap and 200-wide text give x 215.
            AddText(bitmap, message, font, brush,
                (bitmapWidth, messageWidth) => (bitmapWidth - messageWidth) / 2.0f,
                (bitmapHeight, messageHeight) => bitmapHeight - bottomOffset);  
        }

        public static void AddCenteredTopText(Bitmap bitmap, string message, Font font, Brush brush,
            int xOffset, int topOffset)
        {
            AddText(bitmap, message, font, brush,
                (bitmapWidth, messageWidth) => (bitmapWidth - messageWidth) / 2.0f + xOffset,
                (_, _) => topOffset);
        }

        public static void HideSplashScreen()
        {
            splashscreen?.Hide();
        }

        public static void UnHideSplashScreen()
        {
            splashscreen?.Show();
        }

        public static void CloseSplashScreen()
        {
            splashscreen?.Close();
            // Cleared here as well as in FormClosed, so the next ShowSplashScreen builds a new
            // form.
            splashscreen = null;
        }

        private SplashScreen(Image image, string title, bool modal, bool highContrast, bool showAttributionInfo,
            bool showProgressBar)
        {
            InitializeComponent();
            // The dedication label starts visible only when there is no progress bar; Splash_Load
            // overrides this in modal mode.
            bool hideDedication = !showProgressBar;

            // Copies the image so that the drawing in Splash_Load changes this copy, not the
            // caller's image.
            this.image = new Bitmap(image);
            this.modal = modal;
            this.highContrast = highContrast;
            this.showAttributionInfo = showAttributionInfo;
            Text = title;
            progressBar.Visible = showProgressBar;
            lblDedication.Visible = hideDedication;

            textStyle = new TextStyle(bold: false, colorName: "text_normal");
            linkStyle = new TextStyle(bold: false, colorName: "text_link");
        }

        /// <summary>
        /// Maps the bitmap's size and the measured text size along the same axis to a coordinate.
        /// </summary>
        delegate float CalculatePosition(float bitmapSize, float messageSize);

        private static void AddText(Bitmap bitmap, string message, Font font, Brush brush,
            CalculatePosition calcX, CalculatePosition calcY)
        {
            using var graphics = Graphics.FromImage(bitmap);
            float messageWidth = graphics.MeasureString(message, font).Width;
            float messageHeight = graphics.MeasureString(message, font).Height;
            // DrawString treats this point as the top-left corner of the text.
            var position = new PointF(
                calcX(bitmap.Width, messageWidth),
                calcY(bitmap.Height, messageHeight)
            );
            graphics.DrawString(message, font, brush, position);
        }

        /// <summary>
        /// Draws a cross 5 px from the right and 11 px from the top as a close hint, used only in
        /// modal mode, where a click closes the form.
        /// </summary>
        private static void AddHowToCloseMessage(Bitmap splash, bool highContrast)
        {
            using var font = new Font(FontFamily.GenericSansSerif, highContrast ? 14 : 12, FontStyle.Regular);
            AddRightTopText(splash, "✕", font, Brushes.DimGray, 5, 11);
        }

        // ReSharper disable once InconsistentNaming
        private void Splash_Load(object? sender, EventArgs e)
        {
            // From here on, Progress.Mgr reports to this form; SplashScreen_FormClosed resets the
            // manager.
            Progress.Mgr.SetDisplay(this);

            bool showAFOutwardIndicators = showAttributionInfo;
            // The form takes the image size, replacing the 630 by 361 set in InitializeComponent.
            Height = image.Height;
            Width = image.Width;

            if (!modal)
            {
                lblAttributionInfo.Visible = false;
                // The bar keeps 27 px side margins and sits 110 px above the bottom. Example: a
                // 630 by 361 image gives x 27, y 251 and width 576.
                progressBar.Bounds = new Rectangle(27, Height - 110, Width - 54, progressBar.Height);
            }
            else
            {
                lblAttributionInfo.UnderlineLinksWhenHoverOverLabel = true;
                lblAttributionInfo.LinkUnderlineColor = "text_link";
                // Draws on the copied bitmap before foregroundImage receives it at the end of this
                // method.
                AddHowToCloseMessage(image, highContrast);
                if (showAttributionInfo)
                {
                    lblAttributionInfo.Location = new Point(137, 390);
                    lblAttributionInfo.BackColorName = "background_splash_screen";
                    lblAttributionInfo.LabelFontSize = "0.95rem";
                    lblAttributionInfo.SetSpans(new ILabelSpan[] {
                        new LabelTextSpan("  Internet safety features use data\nfrom ".Localize("SplashScreen_2"), null, textStyle),
                        new LabelLinkSpan("data:clicked", new[] {new LabelTextSpan("db-ip.com", null, linkStyle)}),
                        new LabelTextSpan(" (CC BY 4.0, ", null, textStyle),
                        new LabelLinkSpan("terms:clicked", new[] {new LabelTextSpan("Terms".Localize("SplashScreen_3"), null, linkStyle)}),
                        new LabelTextSpan(")", null, textStyle)
                    });
                }
                lblAttributionInfo.Visible = showAttributionInfo;
                // The hand cursor is used only in modal mode, the one mode in which a click closes
                // the form.
                Cursor = Cursors.Hand;

                lblDedication.Location = new Point(76, 9);
                lblDedication.SetSpans(new ILabelSpan[]
                {
                    new LabelLinkSpan("dedication:clicked", new[] { new LabelTextSpan(dedicationStr, null, linkStyle) })
                });
                // In modal mode, the dedication link follows showAttributionInfo instead of the
                // progress-bar rule set in the constructor.
                lblDedication.Visible = showAFOutwardIndicators;
            }
            // Assigned last so that text already drawn on the bitmap appears in the picture box.
            foregroundImage.Image = image;
        }


        /// <summary>
        /// Wired to both the form and foregroundImage, because the docked picture box fills the
        /// form and receives most clicks.
        /// </summary>
        private void Splash_Click(object? sender, EventArgs e)
        {
            if (modal)
                Close();
        }

        private void lblDedication_LinkClicked(string target)
        {
            DedicationForm.Display();
        }

        private void SplashScreen_FormClosed(object? sender, FormClosedEventArgs e)
        {
            // Clearing the field lets ShowSplashScreen create a new form; the reset undoes the
            // display registration made in Splash_Load.
            splashscreen = null;
            Progress.Mgr.Reset();
        }

        private void lblAttributionInfo_LinkClicked(string target)
        {
            // The targets match the names given to the link spans in Splash_Load; any other target
            // is ignored.
            if (target == "data:clicked")
                Process.Start("https://db-ip.com/");
            else if (target == "terms:clicked")
                Process.Start("https://creativecommons.org/licenses/by/4.0/");
        }

        #region Data members

        /// <summary>
        /// The current splash or null: set by ShowSplashScreen, cleared by CloseSplashScreen and
        /// FormClosed.
        /// </summary>
        static SplashScreen splashscreen;

        private readonly Bitmap image;
        private readonly bool modal;
        private readonly bool highContrast;
        private readonly bool showAttributionInfo;
        private readonly TextStyle textStyle, linkStyle;

        #endregion

        public void RepaintDialog()
        {
            // Update paints any invalid areas now, so progress changes show without returning to
            // the message loop.
            Update();
            // On Mono/Linux, after updating the progress bar, we have to allow it to be
            // placed on the Form and then DoEvents to make it get repainted.
            if (!Platform.IsWindows && !modal)
                Application.DoEvents();
        }

        #region Progress Display interface
        /// <summary>
        /// Set the bar text.
        /// </summary>
        [UsedImplicitly]
        public void SetProgressText(string text)
        {
            // Ignores the argument and reads the current text from Progress.Mgr, as
            // SetProgressValue does.
            progressBar.BarText = Progress.Mgr.Text;

            RepaintDialog();
        }

        public void SetProgressValue(double val)
        {
            progressBar.BarText = Progress.Mgr.Text;
            // Scales val onto the bar's 0 to 1000 range, so 0.25 gives 250; the cast truncates any
            // fraction.
            progressBar.Value = (int) (val * 1000);
            RepaintDialog();
        }
        #endregion
        #region Auto Generated Code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            foregroundImage = new PictureBox();
            progressBar = new PtxUtils.UI.Progress.ProgressBar();
            lblDedication = new HtmlFormattedLabel();
            lblAttributionInfo = new HtmlFormattedLabel();
            ((System.ComponentModel.ISupportInitialize)foregroundImage).BeginInit();
            SuspendLayout();
            // 
            // foregroundImage
            // 
            foregroundImage.Dock = DockStyle.Fill;
            foregroundImage.Location = new Point(0, 0);
            foregroundImage.Margin = new Padding(0);
            foregroundImage.Name = "foregroundImage";
            foregroundImage.Size = new Size(630, 361);
            foregroundImage.SizeMode = PictureBoxSizeMode.CenterImage;
            foregroundImage.TabIndex = 0;
            foregroundImage.TabStop = false;
            foregroundImage.Click += Splash_Click;
            // 
            // progressBar
            // 
            progressBar.BackColor = Color.Transparent;
            progressBar.BackgroundColor = Color.Silver;
            progressBar.Location = new Point(50, 197);
            progressBar.MaxValue = 1000;
            progressBar.MinimumSize = new Size(264, 22);
            progressBar.Name = "progressBar";
            progressBar.Show3dEffect = false;
            progressBar.Size = new Size(519, 22);
            progressBar.StartColor = Color.FromArgb(0, 211, 40);
            progressBar.TabIndex = 3;
            //
            // lblDedication
            //
            lblDedication.AutoSize = true;
            lblDedication.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            lblDedication.BackColorName = "";
            lblDedication.LabelFont = "sans-serif";
            lblDedication.LabelFontSize = "14pts";
            lblDedication.LabelPadding = new Padding(3);
            lblDedication.LinkUnderlineColor = null;
            lblDedication.Location = new Point(50, 171);
            lblDedication.MinimumSize = new Size(375, 0);
            lblDedication.Name = "lblDedication";
            lblDedication.Size = new Size(375, 20);
            lblDedication.TabIndex = 2;
            lblDedication.LinkClicked += lblDedication_LinkClicked;
            //
            // lblAttributionInfo
            //
            lblAttributionInfo.AutoSize = true;
            lblAttributionInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            lblAttributionInfo.LabelFont = "Arial,sans-serif";
            lblAttributionInfo.LabelFontSize = "";
            lblAttributionInfo.LabelPadding = new Padding(3);
            lblAttributionInfo.LinkUnderlineColor = null;
            lblAttributionInfo.Location = new Point(50, 236);
            lblAttributionInfo.MinimumSize = new Size(350, 0);
            lblAttributionInfo.Name = "lblAttributionInfo";
            lblAttributionInfo.Size = new Size(350, 20);
            lblAttributionInfo.TabIndex = 1;
            lblAttributionInfo.LinkClicked += lblAttributionInfo_LinkClicked;
            //
            // Splash
            //
            AutoScaleMode = AutoScaleMode.None;
            BackColor = SystemColors.Control;
            ClientSize = new Size(630, 361);
            ControlBox = false;
            Controls.Add(progressBar);
            Controls.Add(lblDedication);
            Controls.Add(lblAttributionInfo);
            Controls.Add(foregroundImage);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SplashScreen";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "#Replace at runtime (do not localize)";
            FormClosed += SplashScreen_FormClosed;
            Load += Splash_Load;
            Click += Splash_Click;
            ((System.ComponentModel.ISupportInitialize)foregroundImage).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private HtmlFormattedLabel lblAttributionInfo;
        private PtxUtils.UI.Progress.ProgressBar progressBar;
        private PictureBox foregroundImage;
        private HtmlFormattedLabel lblDedication;
        #endregion
        #endregion

    }
}
