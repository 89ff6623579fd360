/*
 * Lets the user edit a concordance's print layout settings and previews their effect. LoadData
 * must run first: it stores the concordance and text source that every other member reads, then
 * copies the format into the controls while the initializing flag keeps the change handlers idle.
 * After that, each edit handler calls UpdateCalculatedValues, which builds a scratch format from
 * the controls, measures references, can widen the column, and redraws the percentage label and
 * sample entry. SaveData writes the controls back to the concordance format, converting the column
 * width from the chosen display unit to points.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ConcordanceTool.Properties;
using NetLoc;
using SIL.Scripture;
using static ConcordanceTool.Data.ConcFormat;

namespace ConcordanceTool
{
    /// <summary>
    /// This user control allows the user to chang the typesetting of the generated file
    /// </summary>
    public partial class ConcFormatControl : UserControl
    {
        private Data.Concordance conc;
        private CBUtilities.TextSource textSource;

        /// <summary>
        /// Widest full reference and widest book-plus-chapter, in points, found by
        /// UpdateCalculatedValues and saved into the format by SaveFormat.
        /// </summary>
        private double referenceWidth;
        private double bookChapterWidth;

        /// <summary>
        /// While true, the change handlers skip recalculation, so filling controls in code does not
        /// trigger repeated measuring or recursion.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// Points per displayed column-width unit; points are stored, the chosen unit is shown.
        /// </summary>
        private double displayUnitToPoints = 1.0;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConcFormatControl"/> class.
        /// </summary>
        public ConcFormatControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the designer-created controls already exist.
            ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// Loads the Concordance data into this control
        /// </summary>
        /// <param name="conc">The conc.</param>
        /// <param name="textSource">The text source.</param>
        public void LoadData(Data.Concordance conc, CBUtilities.TextSource textSource)
        {
            this.conc = conc;
            this.textSource = textSource;

            // Setting the controls below raises their change events; the flag turns those handlers
            // into no-ops until all values are in place.
            initializing = true;

            // The divider combo shows its text in the display font, keeping its own size.
            Font fontCVDiv = new Font(conc.Format.DisplayFontName, uiChapterVerseDivider.Font.Size);
            uiChapterVerseDivider.Font = fontCVDiv;

            // Assigning the index also raises uiWidthUnit_SelectedIndexChanged, but with
            // initializing set that handler only refreshes the factor; the explicit call makes
            // sure it is current before the width is converted.
            uiWidthUnit.SelectedIndex = Settings.Default.LengthUnit;
            SetDisplayUnitConversion();

            foreach (FontFamily ff in FontFamily.Families)
                uiEntryFontName.Items.Add(ff.Name);

            uiEntryFontName.Text = conc.Format.EntryFontName;
            uiEntryFontSize.Value = (decimal)conc.Format.EntryFontSize;
            uiSelectionStyle.SelectedIndex = (int)conc.Format.SelectionStyle;
            // Points are divided into display units, e.g. 216 points shown in inches gives 3.000.
            // NumericUpDown rejects values outside its 0 to 10000 range.
            uiColumnWidth.Value = (decimal)(conc.Format.ColumnWidth / displayUnitToPoints);
            uiBookNameFormat.SelectedIndex = (int)conc.Format.ReferenceBookFormat;
            uiRepeatBookNames.Checked = conc.Format.RepeatBookNames;
            uiChapterVerseDivider.Text = conc.Format.ChapterVerseDivider;
            uiChapterBold.Checked = conc.Format.ChapterBold;

            initializing = false;

            // Runs once, after all controls hold their final values.
            UpdateCalculatedValues();
            EnableDisable();
        }

        /// <summary>
        /// Saves the data from this control back to the Concordance object
        /// </summary>
        public void SaveData()
        {
            SaveFormat(conc.Format);
            // The unit choice is kept as a user setting rather than in the concordance.
            Settings.Default.LengthUnit = uiWidthUnit.SelectedIndex;
        }

        /// <summary>
        /// Saves the format.
        /// </summary>
        /// <param name="format">The format.</param>
        private void SaveFormat(Data.ConcFormat format)
        {
            format.EntryFontName = uiEntryFontName.Text;
            format.EntryFontSize = (float)uiEntryFontSize.Value;
            format.SelectionStyle = (Data.SelectionStyles)uiSelectionStyle.SelectedIndex;
            // Display units back to points, e.g. 3 inches times 72 gives 216 points.
            format.ColumnWidth = (double)uiColumnWidth.Value * displayUnitToPoints;
            format.ReferenceWidth = referenceWidth;
            format.BookChapterWidth = bookChapterWidth;
            format.ReferenceBookFormat = (CBUtilities.ReferenceBookFormat)uiBookNameFormat.SelectedIndex;
            format.RepeatBookNames = uiRepeatBookNames.Checked;
            format.ChapterVerseDivider = uiChapterVerseDivider.Text;
            format.ChapterBold = uiChapterBold.Checked;
        }

        /// <summary>
        /// Updates the data calculations
        /// </summary>
        private void UpdateCalculatedValues()
        {
            // Both widths start at zero and only grow, so with no books in the canon they stay
            // zero.
            CBUtilities.UniscribeMeasurer measurer = new CBUtilities.UniscribeMeasurer();
            this.referenceWidth = 0;
            this.bookChapterWidth = 0;

            // A scratch format built from the current controls, so the preview reflects unsaved
            // edits without touching conc.Format.
            Data.ConcFormat format = new Data.ConcFormat();
            SaveFormat(format);
            Data.ReferenceFormatter refFormatter = new Data.ReferenceFormatter(format, this.textSource);
            foreach (string bookCode in this.conc.Canon.Books)
            {
                string sBookName = this.textSource.BookInfoSource.GetBookName(bookCode,
                    format.ReferenceBookFormat) + " ";
                // The same fixed sample string is measured for both chapter and verse in every
                // book, so only the book name and divider vary between books.
                string sChapter = "188";
                string sCVDiv = format.ChapterVerseDivider + "188 ";

                // Full reference width, book name in the context font plus chapter in the chapter
                // font plus divider and verse; the maximum across all books is kept.
                double width = measurer.MeasureString(sBookName, format.EntryContextFont) +
                    measurer.MeasureString(sChapter, format.ChapterFont) +
                    measurer.MeasureString(sCVDiv, format.EntryContextFont);
                if (width > this.referenceWidth)
                    this.referenceWidth = width;

                width = measurer.MeasureString(sBookName, format.EntryContextFont) +
                    measurer.MeasureString(sChapter, format.ChapterFont);
                if (width > this.bookChapterWidth)
                    this.bookChapterWidth = width;
            }
            // A column narrower than the widest reference is widened to fit it; initializing is
            // set so the resulting ValueChanged event does not re-enter this method.
            if (this.referenceWidth > format.ColumnWidth)
            {
                initializing = true;
                format.ColumnWidth = this.referenceWidth;
                uiColumnWidth.Value = (decimal)(this.referenceWidth / displayUnitToPoints);
                initializing = false;
            }

            // E.g. a 90-point reference in a 150-point column gives 0.6, shown as 60% and
            // highlighted red because it exceeds half the column.
            uiPercentWidth.Text = String.Format(Localizer.Str("ConcFormatControl_1",
                "{0:0%} of column used by reference"), this.referenceWidth / format.ColumnWidth);
            if ((this.referenceWidth / format.ColumnWidth) > 0.5)
            {
                uiPercentWidth.BackColor = System.Drawing.Color.Red;
            }
            else
            {
                uiPercentWidth.BackColor = System.Drawing.SystemColors.Control;
            }

            // The sample uses the first entry of the first topic, if there is one.
            if (this.conc.Topics.Length > 0 && this.conc.Topics[0].Entries.Count > 0)
            {
                Data.ConcEntry entry = this.conc.Topics[0].Entries[0] as Data.ConcEntry;

                string bookName = this.textSource.BookInfoSource.GetBookNameFromRef(entry.VerseRef,
                    format.ReferenceBookFormat);
                // VerseRef holds the chapter in characters 3 to 5 and the verse in 6 to 8; parsing
                // as short drops leading zeros, e.g. "005" becomes "5".
                string chapter = short.Parse(entry.VerseRef.Substring(3, 3)).ToString();
                string verse = short.Parse(entry.VerseRef.Substring(6, 3)).ToString();
                string refString = bookName + " " + chapter + format.ChapterVerseDivider + verse;

                string verseString = this.textSource.GetVerse(entry.VerseRef);

                uiSample.Text = refString + " " + verseString;
                // Fonts are applied in layers: context font over all text, then the chapter font
                // over the chapter digits after the book name and space, then the selection font
                // over the indexed word.
                uiSample.SelectAll();
                uiSample.SelectionFont = format.EntryContextFont;
                uiSample.Select(bookName.Length + 1, chapter.Length);
                uiSample.SelectionFont = format.ChapterFont;
                // SelStart counts from the start of the verse text, so it is offset by the
                // reference and the space after it.
                uiSample.Select(refString.Length + 1 + entry.SelStart, entry.SelLen);
                uiSample.SelectionFont = format.EntrySelectionFont;
                // Clears the selection so no text is left highlighted.
                uiSample.Select(0, 0);
            }
        }

        /// <summary>
        /// Places controls in the correct visible and enabled states
        /// </summary>
        private void EnableDisable()
        {
            // A finalized format locks every layout control except the help box; the edit button
            // sits outside this panel and is handled separately.
            foreach (Control c in uiTableLayout.Controls)
            {
                if (c != uiHelpBoxControl)
                    c.Enabled = !this.conc.Format.Finalized;
            }
            this.uiEditFormatData.Enabled = true;
            // The button appears only when the format is finalized, as the way to unlock it.
            this.uiEditFormatData.Visible = this.conc.Format.Finalized;
        }

        private void uiColumnWidth_ValueChanged(object sender, System.EventArgs e)
        {
            if (!initializing)
                UpdateCalculatedValues();
        }

        private void uiEntryFontSize_ValueChanged(object sender, System.EventArgs e)
        {
            if (!initializing)
                UpdateCalculatedValues();
        }

        private void uiEntryFontName_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!initializing)
                UpdateCalculatedValues();
        }

        private void uiEditFormatData_Click(object sender, System.EventArgs e)
        {
            bool bExist = false;
            bool bOk = true;
            // Looks for any entry that already has a quotation cut; the break leaves only the
            // inner loop.
            foreach (Data.ConcTopic topic in this.conc.Topics)
            {
                foreach (Data.ConcEntry entry in topic.Entries)
                {
                    if (entry.CutStart != Data.ConcEntry.None)
                    {
                        bExist = true;
                        break;
                    }
                }
            }
            bOk = !bExist;
            if (!bOk)
            {
                DialogResult res = MessageBox.Show(this, Localizer.Str("ConcFormatControl_2", "Warning: Quotation selections are " +
                    "based on the layout settings. If you edit these, the program will discard all existing " +
                    "quotation selections. Are you sure?"), Localizer.Str("ConcFormatControl_3", "Edit Typesetting Options"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                // With no cuts present no question is asked; otherwise proceeding needs a Yes.
                if (res == DialogResult.Yes)
                    bOk = true;
            }
            if (bOk)
            {
                // Every cut, including manual ones, is cleared before the format is unlocked.
                foreach (Data.ConcTopic topic in this.conc.Topics)
                {
                    foreach (Data.ConcEntry entry in topic.Entries)
                    {
                        entry.CutStart = Data.ConcEntry.None;
                        entry.CutLen = Data.ConcEntry.None;
                        entry.ManualCut = false;
                    }
                }
                this.conc.Format.Finalized = false;
            }
            // Runs on both Yes and No, so the controls always match the Finalized flag.
            EnableDisable();
        }

        private void uiBookNameFormat_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!initializing)
                UpdateCalculatedValues();
        }

        private void uiBookChapterDivider_TextChanged(object sender, System.EventArgs e)
        {
            if (!initializing)
                UpdateCalculatedValues();
        }

        private void uiChapterVerseDivider_TextChanged(object sender, System.EventArgs e)
        {
            if (!initializing)
                UpdateCalculatedValues();
        }

        private void uiWidthUnit_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The width is read in points with the old factor, the factor is switched, then the
            // same width is shown in the new unit, e.g. 144 points changed to millimetres shows
            // 50.800.
            double width = 0;
            if (!initializing)
                width = (double)uiColumnWidth.Value * displayUnitToPoints;
            SetDisplayUnitConversion();
            // Changing the value can already run UpdateCalculatedValues through
            // uiColumnWidth_ValueChanged before the explicit call below.
            if (!initializing)
                uiColumnWidth.Value = (decimal)(width / displayUnitToPoints);
            if (!initializing)
                UpdateCalculatedValues();
        }

        /// <summary>
        /// Sets the display unit conversion factor based on the user selected units of length
        /// </summary>
        private void SetDisplayUnitConversion()
        {
            // Index 0 points, 1 inches, 2 millimetres (about 2.835 points each), 3 centimetres
            // (about 28.35); with no selection the previous factor stays.
            if (uiWidthUnit.SelectedIndex == 0)
                displayUnitToPoints = 1.0;
            if (uiWidthUnit.SelectedIndex == 1)
                displayUnitToPoints = 72.0;
            else if (uiWidthUnit.SelectedIndex == 2)
                displayUnitToPoints = 72 / 25.4;
            else if (uiWidthUnit.SelectedIndex == 3)
                displayUnitToPoints = 72 / 2.54;
        }

        private void uiChapterVerseDivider_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!initializing)
                UpdateCalculatedValues();
        }

        private void uiSelectionStyle_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!initializing)
                UpdateCalculatedValues();
        }

        private void uiChapterBold_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!initializing)
                UpdateCalculatedValues();
        }
    }
}
