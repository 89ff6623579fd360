/*
 * Writes a project's books as standalone HTML files. BasicInitialization restores the saved export
 * folder and open-location settings, defaulting to a "local/HTML" folder under the project
 * directory. ExportBook reads one book's USFM with the view's mapping setting and normalizes it.
 * It then converts the text to XHTML with footnotes, cross references and study notes, and no
 * annotation sources. The result is wrapped in an HTML page whose CSS has theme tokens replaced,
 * and written as UTF-8 to the path from GetFilePath.
 */
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.Base;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NetLoc;
using SIL.IO;
using Paratext.Data;
using SIL.Scripture;
using ScrVers = SIL.Scripture.ScrVers;
using Paratext.InternalShared.ScriptureEditor;
using Annotation = Paratext.InternalShared.ScriptureEditor.Annotation;
using Paratext.Base.Themes;
using Theme = Paratext.Data.Themes.Theme;


namespace Paratext.ToolsMenu
{
    public class ExportHtmlForm : ExportBaseForm, IExportBaseForm
    {
        private readonly ScriptureView view;
        private System.ComponentModel.IContainer components;
        private ThemeExtender theme;

        public ExportHtmlForm(ScrText scrText, ScriptureView view, VerseRef verseRef)
            : base(scrText, verseRef)
        {
            this.view = view;
            BasicInitialization();
        }

        private void BasicInitialization()
        {
            InitializeComponent();
            // InitializeComponent must run first because it sets the title template with its {0}
            // placeholder, which the format below fills with the project name.
            ParatextLocalizer.Ctrl(this);
            LoadSavedSettingsOrDefault(this, Path.Combine(scrText.Directory, Path.Combine("local", "HTML")), uiExportFolder, cbOpenFileLocation);
            this.Text = string.Format(this.Text, scrText.Name);
        }

        /// <summary>
        /// Export a single book to file, using the current folder settings
        /// </summary>
        public void ExportBook(int bookNum)
        {
            // Chapter and verse 0 address the whole book, so GetText returns the full book text.
            VerseRef verseRef = new VerseRef(bookNum, 0, 0, scrText.Settings.Versification);
            string strData = scrText.GetText(verseRef, false, view.Settings.DoMapping);
            strData = UsfmToken.NormalizeUsfm(scrText, bookNum, strData);

            ViewUsfmXhtmlConverter converter = new ViewUsfmXhtmlConverter(
                view, scrText, verseRef, new List<AnnotationSource>(),
                ShowNotes.Footnotes | ShowNotes.CrossReferences | ShowNotes.StudyNotes);

            // The CSS and body go in as format arguments, so braces inside them are not parsed as
            // placeholders; only the literal template must avoid stray braces.
            string data = string.Format(
@"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.0 Transitional//EN"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
	<head>
		<title></title>
		<style type=""text/css"">
        <!-- {0} -->
        </style>
	</head>
	<body>
        {1}
	</body>
</html>",
                    Theme.Current.ReplaceTokens(converter.GetCss(1, FontFamily.Families.Select(x => x.Name)), true),
                    converter.UsfmToXhtml(strData));

            RobustFile.WriteAllText(GetFilePath(bookNum), data, UTF8Encoding.UTF8);
        }

        public string GetFilePath(int bookNum)
        {
            string folder = uiExportFolder.Text;

            // Book numbers 40 and above are shifted up by one, so book 1 gives "01" and book 40
            // gives "41". For example, a project named P exporting book 40 writes "P-41-" followed
            // by that book's id and ".htm".
            return Path.Combine(folder, string.Format("{0}-{1:00}-{2}.htm",
                                                   scrText.Name,
                                                   bookNum >= 40 ? bookNum + 1 : bookNum,
                                                   Canon.BookNumberToId(bookNum)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.theme = new ThemeExtender();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            // 
            // ExportHtmlForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.ClientSize = new Size(394, 299);
            this.Name = "ExportHtmlForm";
            this.Text = "Export Project to HTML: {0}";
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
