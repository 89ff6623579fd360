/*
 * A virtual-mode grid base that draws rows supplied by a paired logic object. Initialize attaches
 * that logic once and listens for its ListChanged event. A significant change rebuilds the fonts
 * and then reloads the rows on the UI thread; a minor change only repaints. Font sizes scale with
 * Zoom and the logic's zoom factors, and one cached row height is used for every row. Subclasses
 * supply the column indexes and headers.
 */
#region Usings

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
// ReSharper disable EmptyNamespace
// ReSharper restore EmptyNamespace
using Paratext.Data;
using NetLoc;

#endregion


namespace Paratext.Terms.Internal.UI
{
	internal abstract class BiblicalTermsGridControlBase<T, TI>: SafeDataGridView where T: BiblicalTermsGridControlBaseLogic<TI>
	{
		#region Constructor

		public BiblicalTermsGridControlBase()
		{
			// Designer-time construction skips the runtime grid setup.
			if (!ReallyInDesignMode)
				InitializeNonDesigner();
			ParatextLocalizer.Ctrl(this);
		}

		protected virtual void InitializeNonDesigner()
		{
			AllowDrop = true;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToOrderColumns = true;
			AllowUserToResizeRows = false;
			AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
			ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			// Cells are edited only from code, and with VirtualMode set the cell values come from
			// the subclass on demand instead of being stored in rows.
			EditMode = DataGridViewEditMode.EditProgrammatically;
			ReadOnly = false;
			RowHeadersVisible = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			MultiSelect = true;
			VirtualMode = true;
		}

		/// <summary>
		/// Clearing logic after disposing it lets Logic_ListChanged ignore late notifications.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				logic?.Dispose();
				logic = default(T);
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties

		/// <summary>
		/// DesignMode alone can be false for nested controls, so the designer host and license
		/// usage mode are also checked.
		/// </summary>
		protected bool ReallyInDesignMode => DesignMode ||
			GetService(typeof(IDesignerHost)) != null ||
			LicenseManager.UsageMode == LicenseUsageMode.Designtime;

		public Font GreekFont => logic.TransliterateLemmas
			? transliterationFont
			: greekFont;

		public Font HebrewFont => logic.TransliterateLemmas
			? transliterationFont
			: hebrewFont;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double Zoom
		{
			get
			{
				return zoom;
			}
			set
			{
				zoom = value;
				LoadFonts();
			}
		}

		/// <summary>
		/// Out-of-range indexes are clamped to the last row. For example, with RowCount 5 a value
		/// of 9 selects row 4. Setting CurrentCell selects the whole row because of FullRowSelect,
		/// and column 1 is preferred unless it is hidden.
		/// </summary>
		protected int SelectedItemIndex
		{
			set
			{
				if (RowCount == 0)
					return;
				var r = value;
				if (r >= RowCount)
					r = RowCount - 1;
				try
				{
					if (!Rows[r].Selected)
						CurrentCell = Rows[r].Cells[1].Visible ? Rows[r].Cells[1] : Rows[r].Cells[0];
				}
				catch (ArgumentOutOfRangeException)
				{
					Trace.TraceInformation(
						"BiblicalTermsGridControlBase::SelectedItemIndex ArumentOutOfRangeException RowCount = {0} index = {1}",
						RowCount, r);
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Calling this more than once throws, which keeps the ListChanged handler from being
		/// attached twice.
		/// </summary>
		public void Initialize(T gridLogic)
		{
			if (logic != null)
				throw new InvalidOperationException("Setup can only be called once");
			logic = gridLogic ?? throw new ArgumentNullException(nameof(gridLogic));
			logic.ListChanged += Logic_ListChanged;
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Term cells use a font chosen by language prefix: "he" or "ar" get the Hebrew font, and
		/// "gr" gets the Greek font. Transliteration mode, or any other language, uses the
		/// transliteration font.
		/// </summary>
		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			if (e.ColumnIndex == TermColumnIndex)
			{
				var language = logic.GetTermAtRow(e.RowIndex).Language.ToLowerInvariant();
				if (logic.TransliterateLemmas)
					e.CellStyle.Font = transliterationFont;
				else if (language.StartsWith("he", StringComparison.Ordinal)
					|| language.StartsWith("ar", StringComparison.Ordinal))
					e.CellStyle.Font = hebrewFont;
				else if (language.StartsWith("gr", StringComparison.Ordinal))
					e.CellStyle.Font = greekFont;
				else
					e.CellStyle.Font = transliterationFont;
			}
		}

		/// <summary>
		/// Every row reports the same cached height, so no per-row measuring happens.
		/// </summary>
		protected override void OnRowHeightInfoNeeded(DataGridViewRowHeightInfoNeededEventArgs e)
		{
			e.Height = cachedRowHeight;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// A significant change that arrives during a reload only sets repeatDrawList. The running
		/// loop then reloads again instead of nesting a second reload.
		/// </summary>
		private void Logic_ListChanged(bool significantChange)
		{
			if (IsDisposed || logic == null) return;
			if (!significantChange)
			{
				Invalidate();
				return;
			}
			LoadFonts();
			if (redrawListInProgress)
			{
				repeatDrawList = true;
				return;
			}
			redrawListInProgress = true;
			try
			{
				do
				{
					repeatDrawList = false;
					NonReentrantReloadList();
				} while (repeatDrawList);
			}
			finally
			{
				redrawListInProgress = false;
				repeatDrawList = false;
			}
		}

		protected virtual void NonReentrantReloadList()
		{
			// We were trying to not clear all the rows every time because it causes flicker.
			// But there doesn't seem to be any other way to refresh.

			// We try to avoid clearing here because it carries it's own performance penalty, but we can't live without it yet because we need different columns in different instances.
			Rows.Clear();
			// Column headers, scrolling, selection, row height and RowCount are set on the UI
			// thread. RowCount is set last, so the rows are recreated with the new height.
			ProgressUtils.InvokeOnUIThread(() =>
			{
				UpdateColumnHeaders();

				if (RowCount > 0)
				{
					ErrorUtils.IgnoreErrors("Can fail because invoked later (PTXE-31204)", () => FirstDisplayedScrollingRowIndex = 0);
				}
				ClearSelection();
				SetRowHeight();
				try
				{
					RowCount = logic.ItemCount;
				}
				catch (ArgumentOutOfRangeException)
				{
					Trace.TraceWarning("Setting RowCount threw ArgumentOutOfRangeException");
				}
			});
		}

		protected abstract int TermColumnIndex { get; }

		protected abstract int RenderingColumnIndex { get; }

		protected abstract int GlossColumnIndex { get; }

		protected abstract void UpdateColumnHeaders();

		/// <summary>
		/// Base point sizes are 11 for Greek and Hebrew, 10 for transliteration and 9 for gloss,
		/// each multiplied by its zoom factor and Zoom. For example, a factor of 1 at zoom 1.5
		/// gives Greek 16.5pt.
		/// </summary>
		protected virtual void LoadFonts()
		{
			greekFont = InitializeFont("Gentium Plus",
			   11 * logic.ZoomFactors.LemmaFactor * zoom);
			hebrewFont = InitializeFont("Ezra SIL",
				11 * logic.ZoomFactors.LemmaFactor * zoom);
			transliterationFont = InitializeFont("Charis SIL",
				10 * logic.ZoomFactors.LemmaFactor * zoom);
			Columns[GlossColumnIndex].DefaultCellStyle.Font = InitializeFont(DefaultCellStyle.Font.Name,
				9 * logic.ZoomFactors.GlossFactor * zoom);
			SetFontsBasedOnProject(logic.ScrText);
		}

		/// <summary>
		/// Until all three lemma fonts exist, the row height stays at its last value, 15 at first.
		/// Otherwise it is the tallest of five fonts plus 6; for example, a tallest height of 22
		/// gives 28.
		/// </summary>
		protected virtual void SetRowHeight()
		{
			if (transliterationFont != null && greekFont != null &&
				hebrewFont != null)
				cachedRowHeight = Math.Max(transliterationFont.Height,
					Math.Max(hebrewFont.Height,
						Math.Max(greekFont.Height,
							Math.Max(Columns[GlossColumnIndex].DefaultCellStyle.Font.Height,
								Columns[RenderingColumnIndex].DefaultCellStyle.Font.Height)))) + 6;
		}

		/// <summary>
		/// The rendering column uses the project language's font, scaled by the rendering factor
		/// and Zoom.
		/// </summary>
		private void SetFontsBasedOnProject(ScrText scrText)
		{
			if (scrText == null)
				return;
			Columns[RenderingColumnIndex].DefaultCellStyle.Font =
				InitializeFont(scrText.Language.FontName, scrText.Language.FontSize *
					logic.ZoomFactors.RenderingFactor * (float)zoom);
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// Sizes below 4 are raised to 4, and a font that fails to load is replaced by Arial at the
		/// same size.
		/// </summary>
		protected static Font InitializeFont(string fontName, double fontSize, FontStyle style = FontStyle.Regular)
		{
			if (fontSize < 4)
				fontSize = 4;
			try
			{
				return new Font(fontName, (float)fontSize, style);
			}
			catch (Exception e)
			{
				Trace.TraceError("Error loading font " + fontName + ": " + e.Message);
			}
			return new Font("Arial", (float)fontSize, style);
		}
		#endregion

		#region Member variables
		protected int cachedRowHeight = 15;
		protected T logic;
		private Font greekFont;
		private Font hebrewFont;
		private Font transliterationFont;
		private bool redrawListInProgress;
		private bool repeatDrawList;
		private double zoom = 1.0;
		#endregion
	}
}
