/*
 * Keeps a toolbar style drop-down in step with the Scripture editor's selection and applies the
 * chosen style to the selected USFM. Setup connects the combo box to the editor's selection and
 * reference events. The list is rebuilt only when it opens: character styles when text is
 * selected, paragraph styles otherwise. Between openings, selection changes only show the style
 * under the caret. The ignoreStyleChanges flag is set whenever the controller changes the items or
 * selection itself, so those changes are not applied as edits. Items are owner-drawn with a marker
 * column, the localized name, separators and a paragraph mark.
 */
using NetLoc;
using Paratext.Data;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Handles behavior of style combo box in ScriptureEditorWindow formatting toolbar
	/// </summary>
	public class StyleComboBoxController
	{
		private static readonly Pen grayPen = new Pen(Color.DarkGray);
		private readonly ToolStripComboBox styleComboBox;
		private readonly ScriptureEditorControl scriptureEditorControl;
		/// <summary>
		/// True only while the controller itself rewrites the items or selected index;
		/// SelectedIndexChanged returns early while it is set, so refilling or syncing the list
		/// never restyles text.
		/// </summary>
		private bool ignoreStyleChanges;

		public static void Setup(ToolStripComboBox styleComboBox, ScriptureEditorControl scriptureEditorControl)
		{
			// The instance is not kept in a variable; it stays reachable through the handlers it
			// subscribes on the combo box and the editor.
			new StyleComboBoxController(styleComboBox, scriptureEditorControl);
		}

		private StyleComboBoxController(ToolStripComboBox styleComboBox, ScriptureEditorControl scriptureEditorControl)
		{
			this.styleComboBox = styleComboBox;
			this.scriptureEditorControl = scriptureEditorControl;
			// Variable owner-draw lets MeasureItem size each entry from its style's font, and
			// DropDownList stops the user typing a style name.
			styleComboBox.ComboBox.DrawMode = DrawMode.OwnerDrawVariable;
			styleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			styleComboBox.DropDown += styleComboBox_DropDown;
			styleComboBox.SelectedIndexChanged += styleComboBox_SelectedIndexChanged;
			styleComboBox.ComboBox.MeasureItem += ComboBox_MeasureItem;
			styleComboBox.ComboBox.DrawItem += styleComboBox_DrawItem;
			styleComboBox.ComboBox.DropDownWidth = 460;
			scriptureEditorControl.SelectionChanged += scriptureEditorControl_SelectionChanged;
			scriptureEditorControl.ReferenceChanged += HandleScriptureEditorControlReferenceChanged;
		}

		private void HandleScriptureEditorControlReferenceChanged(object sender, EventArgs e)
		{
			// Runs on every reference move because edit permission depends on the book and, in
			// by-chapter mode, the chapter.
			if (CanEdit && !styleComboBox.Enabled) styleComboBox.Enabled = true;
			else if (!CanEdit && styleComboBox.Enabled) styleComboBox.Enabled = false;
		}

		private void styleComboBox_DropDown(object sender, EventArgs e)
		{
			if (!CanEdit) return;
			try
			{
				ignoreStyleChanges = true;

				var selectedStyle = styleComboBox.SelectedItem as ScrTag;

				styleComboBox.BeginUpdate();
				// Clearing and refilling would raise SelectedIndexChanged, which is why
				// ignoreStyleChanges was set just before.
				styleComboBox.Items.Clear();

				var selection = scriptureEditorControl.Selection;

				if (selection != null)
				{
					// Non-empty selected text gives character styles plus an empty tag, drawn as
					// "Clear formatting". A bare caret gives paragraph styles without the empty
					// tag.
					var itemSource = new MarkerItemSource(scriptureEditorControl.ScrStylesheet,
						selection.SelectedText != ""
							? MarkerItemSource.Modes.Character
							: MarkerItemSource.Modes.Paragraph
					)
					{
						IncludeSpecialStyles = false,
						IncludeNotes = false,
						IncludeCloseTag = false,
						IncludeEmptyTag = (selection.SelectedText != "")
					};

					styleComboBox.Items.AddRange(itemSource.GetTags(scriptureEditorControl.SelectionStyleTags).ToArray());
				}

				// The style shown before opening is added back if the new list lacks it, so the
				// displayed choice survives the rebuild.
				if (selectedStyle != null && !styleComboBox.Items.Contains(selectedStyle))
					styleComboBox.Items.Add(selectedStyle);

				styleComboBox.SelectedItem = selectedStyle;

				styleComboBox.EndUpdate();

			}
			finally
			{
				ignoreStyleChanges = false;
			}
		}

		private void styleComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ignoreStyleChanges || !CanEdit) return;

			var selection = scriptureEditorControl.UsfmSelection;

			if (selection == null)
				return;

			var applicator = new StyleApplicator(scriptureEditorControl.ScriptureText, scriptureEditorControl.ScrStylesheet);

			// ReSharper disable once SuggestVarOrType_Elsewhere
			var style = styleComboBox.SelectedItem as ScrTag;

			if (style == null)
				return;

			// ApplyStyle returns the adjusted selection. Writing it back keeps the editor's
			// selection on the restyled text.
			var newSelection = applicator.ApplyStyle(selection, style);
			scriptureEditorControl.UsfmSelection = newSelection;

			// Applying the rb marker in a text that supports ruby glossing makes sure the glossing
			// file exists before the user edits glosses.
			if (style.Marker == "rb" && scriptureEditorControl.ScriptureText.SupportsRubyGlossing)
				Paratext.Data.Ruby.RubyGlossing.EnsureFileExists(scriptureEditorControl.ScriptureText);

			scriptureEditorControl.SetFocus();
		}

		/// <summary>
		/// Editing needs a non-default reference, an editable project and permission for the book.
		/// The chapter number is passed only when the editor works by chapter; otherwise 0 is
		/// passed.
		/// </summary>
		private bool CanEdit =>
			!scriptureEditorControl.Reference.IsDefault &&
			scriptureEditorControl.ScriptureText.Settings.Editable &&
			scriptureEditorControl.ScriptureText.Permissions.CanEdit(
				scriptureEditorControl.Reference.BookNum,
				scriptureEditorControl.ByChapter ? scriptureEditorControl.Reference.ChapterNum : 0
			);

		private void scriptureEditorControl_SelectionChanged(object sender, EventArgs e)
		{
			if (styleComboBox.Control == null) return;

			// Pick up just the first tag that could apply to the selection for now.
			// May need to add observers to ScriptureEditorControl and display
			// all the styles that apply to the selection or caret position.
			var style = scriptureEditorControl.SelectionStyleTags.CharacterStyles.FirstOrDefault()
				?? scriptureEditorControl.SelectionStyleTags.NoteStyle
				?? scriptureEditorControl.SelectionStyleTags.ParagraphStyle;

			// The id, c and v markers and note styles are not offered as choices, so the box shows
			// no style for them.
			if (style != null)
				if (style.Marker == "id" || style.Marker == "c" || style.Marker == "v" || style.StyleType == ScrStyleType.Note)
					style = null;

			try
			{
				ignoreStyleChanges = true;

				if (style == null)
				{
					styleComboBox.SelectedIndex = -1;
				}
				else
				{
					var idx = styleComboBox.Items.IndexOf(style);
					// When the list has not been rebuilt to include this style, it is replaced by
					// that single item so it can be shown; the next drop-down rebuilds the full
					// list.
					if (idx == -1)
					{
						styleComboBox.Items.Clear();
						styleComboBox.Items.Add(style);
						idx = 0;
					}

					styleComboBox.SelectedIndex = idx;
				}
			}
			finally
			{
				ignoreStyleChanges = false;
			}
		}

		private void ComboBox_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			// Get the current control's font height to fit the
			// Height of the item to it's exact necessary space

			var mSize = e.Graphics.MeasureString("M", styleComboBox.Font);
			// Each row is at least the height of "M" in the combo's font plus one pixel, and grows
			// when the style's own font renders its localized name taller.
			var controlHeight = (int)mSize.Height + 1;
			var style = e.Index >= 0 ? ((ScrTag) styleComboBox.Items[e.Index]) : null;

			if (style != null && e.Index >= 0 && !string.IsNullOrEmpty(style.Marker))
			{
				var tSize = e.Graphics.MeasureString(style.LocalizedName, GetFontForStyle(style));
				e.ItemHeight = Math.Max(controlHeight, (int)tSize.Height + 1);
			}
			else
			{
				e.ItemHeight = controlHeight;

			}
		}

		private void styleComboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			var rtl = Localizer.RightToLeft;
			var style = e.Index >= 0 ? ((ScrTag) styleComboBox.Items[e.Index]) : null;

			var flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
			// ReSharper disable once BitwiseOperatorOnEnumWithoutFlags
			flags |= rtl ? TextFormatFlags.RightToLeft | TextFormatFlags.Right : 0;

			string text;

			// Non-basic styles get a light gray background, but only in list rows that are not
			// highlighted, never in the edit portion.
			if (style != null && (e.State & DrawItemState.ComboBoxEdit) == 0 &&
				(e.State & DrawItemState.Selected) == 0 &&
			    !style.IsBasic)
			{
				// Highlight non-basic styles with a custom background
				using (Brush nonStandardBackground = new SolidBrush(Color.FromArgb(0xeb, 0xeb, 0xeb)))
				{
					e.Graphics.FillRectangle(nonStandardBackground, e.Bounds);
				}
			}
			else
			{
				// Paint the default background
				e.DrawBackground();
			}

			if (style == null)
			{
				text = Localizer.Str("StyleComboBoxController_1", "No Style");
		    }
			else if (style.Marker == "")
			{
				text = Localizer.Str("StyleComboBoxController_2", "Clear formatting");
		    }
		    else
			{
				// The closed box shows the localized name; list rows show the marker in a left
				// column and draw the name separately below.
				text = (e.State & DrawItemState.ComboBoxEdit) != 0 ? style.LocalizedName : style.Marker;
			}

			var bounds = e.Bounds;
			TextRenderer.DrawText(e.Graphics, text, e.Font, bounds, e.ForeColor, flags);

			if ((e.State & DrawItemState.ComboBoxEdit) == 0)
			{
				// force separator line to extend all the way across
				e.Graphics.DrawLine(grayPen, bounds.X, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);

				// add style name and another separator down the middle of the dropdown item, and move the paragraph mark to the far right
				if (style != null && style.Marker != "")
				{
					// With bounds 460 wide at X 0, the marker column is 0–60, the name rectangle
					// starts at 60 with width 400, and the separator is drawn at 55.
					var nameRect = bounds;
					nameRect.X += 60;
					nameRect.Width -= 60;
					var markerRect = bounds;
					markerRect.Width = 60;

					if (rtl)
					{
						if (style.StyleType == ScrStyleType.Paragraph)
						{
							// In right-to-left layout the paragraph mark's rectangle is placed at
							// the row width minus 60, minus the mark's width, minus 28, and the
							// name is redrawn from X 0.
							markerRect.X = bounds.Width - markerRect.Width - TextRenderer.MeasureText("¶", e.Font).Width - 28;
							TextRenderer.DrawText(e.Graphics, "¶", e.Font, markerRect, e.ForeColor, flags);
						}
					}
					else
					{
						TextRenderer.DrawText(e.Graphics, style.LocalizedName, GetFontForStyle(style), nameRect, style.Color.ToColor(), flags);
					}
					
					if (rtl)
					{
						e.Graphics.DrawLine(grayPen, bounds.Width - 55, bounds.Y, bounds.Width - 55, bounds.Bottom);
						nameRect.X = 0;
						TextRenderer.DrawText(e.Graphics, style.LocalizedName, GetFontForStyle(style), nameRect, style.Color.ToColor(), flags);
					}
					else
					{
						e.Graphics.DrawLine(grayPen, bounds.X + 55, bounds.Y, bounds.X + 55, bounds.Bottom);
						if (style.StyleType == ScrStyleType.Paragraph)
						{
							markerRect.X = markerRect.Right - TextRenderer.MeasureText("¶", e.Font).Width - 3;
							TextRenderer.DrawText(e.Graphics, "¶", e.Font, markerRect, e.ForeColor, flags);
						}
					}
				}
			}

			e.DrawFocusRectangle();
		}

		private Font GetFontForStyle(ScrTag style)
		{
			// A font size of 0 means the style has no font of its own. A name or size that makes
			// Font throw ArgumentException also falls back to the combo's font.
			if (style.FontSize == 0) return styleComboBox.Font;
			try
			{
				return new Font(style.Fontname, style.FontSize, (style.Bold
					? FontStyle.Bold
					: 0) | (style.Italic
						? FontStyle.Italic
						: 0) | (style.Underline
							? FontStyle.Underline
							: 0)
				);
			}
			catch (ArgumentException)
			{
				return styleComboBox.Font;
			}
		}
	}
}
