/*
 * Shows a grid of chapter cells, a column of action buttons, a help box and Cancel/OK links inside
 * an HTML editor control, and turns clicks on that page into calls to virtual members that a
 * derived form overrides. The constructor sizes the form from the chapter count, fills
 * placeholders in an embedded stylesheet and loads the page; Reload then builds the body markup
 * from each chapter's status. Link navigations arrive in htmlEditorAdaptor_BeforeNavigate, which
 * dispatches on the text before the colon. Each button handler returns a chapter number,
 * updateAllChapters or -1, and UpdateView redraws just that cell, the whole body or nothing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using quavitra;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;

namespace Paratext.Base.ProjectProgress
{
	public partial class ChapterSelectionForm: Form
	{
		/// <summary>
		/// Pixel sizes for the chapter columns, the button column and the whole form; the "psalms"
		/// values apply when a book has 100 or more chapters.
		/// </summary>
		private const int chapterColumnWidth = 50;
		private const int chapterColumnHalfWidth = 25;
		private const int defaultChapterColumnHeight = 170;
		private const int psalmsChapterColumnHeight = 340;
		private const int defaultChaptersPerColumn = 10;
		private const int psalmsChaptersPerColumn = 20;
		private const int buttonColumnWidth = 230;
		private const int defaultControlHeight = 265;
		private const int psalmsControlHeight = 435;
		/// <summary>
		/// Return value of a HandleButtonN override asking UpdateView to rebuild the whole page
		/// instead of a single cell.
		/// </summary>
		protected const int updateAllChapters = 999;
		private const int updateNoChapters = -1;
		private HtmlEditorAdaptor htmlEditorAdaptor;
		private string css;
		private string baseHtmlWithCss;
		protected readonly int numChapters;
		private readonly int chaptersPerColumn;
		private readonly int numColumns;
		/// <summary>
		/// Anchor for shift-click range selection; -1 means there is no anchor.
		/// </summary>
		private int lastChapterClicked = -1;
		private ChapterStatus lastStatusSelected;

		/// <summary>
		/// Used by the public constructor; it is protected, so only a derived form can create the
		/// bare instance.
		/// </summary>
		protected ChapterSelectionForm()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// Layout example with 50 chapters: 10 per column gives 5 columns and a width of
		/// (5*50+25)+230-25-20 = 460; with 150 chapters, 20 per column gives 8 columns (7 full plus
		/// one partial) and a width of 610.
		/// </summary>
		public ChapterSelectionForm(string titleText, int numChapters) : this()
		{
			this.numChapters = numChapters;
			Text = titleText;
			chaptersPerColumn = numChapters < 100 ? defaultChaptersPerColumn : psalmsChaptersPerColumn;
			var chColumnHeight = numChapters < 100 ? defaultChapterColumnHeight : psalmsChapterColumnHeight;
			numColumns = (numChapters / chaptersPerColumn) + ((numChapters % chaptersPerColumn) != 0 ? 1 : 0);

			var controlWidth = ((numColumns * chapterColumnWidth) + chapterColumnHalfWidth) +
							   buttonColumnWidth - chapterColumnHalfWidth - psalmsChaptersPerColumn;
			// HelpText and the other virtual members are called from here, before a derived
			// constructor body has run, so overrides must not depend on fields that constructor
			// sets.
			var estimatedHelpBoxHeight = EstimateHelpBoxHeight(controlWidth);
			Width = controlWidth;
			Height = numChapters < 100
				? defaultControlHeight + estimatedHelpBoxHeight
				: psalmsControlHeight + estimatedHelpBoxHeight;
			
			using (var sr = new StreamReader(Assembly.GetExecutingAssembly()
				.GetManifestResourceStream(
					"Paratext.Base.ProjectProgress.ChapterSelection.css")))
			{
				// Placeholder tokens in the embedded stylesheet are replaced with the pixel sizes
				// computed above before theme tokens are expanded.
				css = sr.ReadToEnd()
					.Replace("CHAPTER_PANEL_HEIGHT", chColumnHeight.ToString())
					.Replace("CHAPTER_PANEL_WIDTH", ((numColumns * chapterColumnWidth) + chapterColumnHalfWidth).ToString())
					.Replace("BOTTOM_PANEL_WIDTH", (controlWidth - chapterColumnWidth).ToString())
					.Replace("TOTAL_WIDTH", (controlWidth - 35).ToString());
				css = Theme.Current.ReplaceTokens(css, true);
			}
			baseHtmlWithCss = FormattedEditorControl.BaseHtml5
				.Replace("{$CSS}", css)
				.Replace("<!-- {$PrintCss} -->", "");

			// Adds a dir attribute to the opening html tag when the UI language is right-to-left.
			if (NetLoc.Localizer.RightToLeft)
				baseHtmlWithCss = baseHtmlWithCss.Replace("<html ",
					"<html dir='rtl' ");

			if (htmlEditorAdaptor == null)
			{
				htmlEditorAdaptor = new HtmlEditorAdaptor(new HtmlEditorAdaptorOptions())
				{
					IsDesignMode = false, Dock = DockStyle.Fill, IsContextMenuEnabled = false
				};
				htmlEditorAdaptor.BeforeNavigate +=
					htmlEditorAdaptor_BeforeNavigate;
				htmlEditorAdaptor.HtmlEvent +=
					htmlEditorAdaptor_HtmlEvent;
				// The page starts as the base HTML with the stylesheet; Reload below fills its
				// body.
				htmlEditorAdaptor.LoadDocument(baseHtmlWithCss);
				htmlEditorAdaptor.Dock = DockStyle.Fill;
				Controls.Add(htmlEditorAdaptor);
			}

			Reload();
		}

		/// <summary>
		/// Button1Text, Button2Text, Button3Text, HelpText and the handlers below throw in this
		/// class, so a derived form has to override them. Button4Text returns null by default,
		/// which leaves the fourth button out of the page.
		/// </summary>
		protected virtual string Button1Text
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		protected virtual string Button2Text
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		protected virtual string Button3Text
		{
			get
			{
				throw new NotImplementedException();
			}
		}
		protected virtual string Button4Text => null;
		protected virtual string Button1Class => null;
		protected virtual string Button2Class => null;
		protected virtual string Button3Class => null;
		protected virtual string Button4Class => null;
		protected virtual string HelpText
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		protected virtual ChapterStatus GetChapterStatus(int chapterNum)
		{
			throw new NotImplementedException();
		}

		protected virtual void SetChapterStatus(int chapterNum, ChapterStatus status)
		{
			throw new NotImplementedException();
		}

		protected virtual void HandleOkClicked()
		{
			throw new NotImplementedException();
		}

		protected virtual void HandleCancelClicked()
		{
			throw new NotImplementedException();
		}

		protected virtual bool IsDisabled(int chapterNum)
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// Each HandleButtonN returns what UpdateView should redraw: a chapter number,
		/// updateAllChapters, or -1 for nothing.
		/// </summary>
		protected virtual int HandleButton1()
		{
			throw new NotImplementedException();
		}
		protected virtual int HandleButton2()
		{
			throw new NotImplementedException();
		}
		protected virtual int HandleButton3()
		{
			throw new NotImplementedException();
		}
		protected virtual int HandleButton4() => throw new NotImplementedException();


		/// <summary>
		/// Replaces the whole body, so every cell and button is rebuilt from the current statuses.
		/// </summary>
		private void Reload()
		{
			htmlEditorAdaptor.Perform(() =>
				htmlEditorAdaptor.HtmlDocument2.GetBody().innerHTML =
					CreateHtml());
		}

		/// <summary>
		/// Measures HelpText word-wrapped to the estimated width less 16 pixels, plus 5 pixels of
		/// margin, so the form's height can grow to fit the help box.
		/// </summary>
		private int EstimateHelpBoxHeight(int estimatedWidth)
		{
			using (var graphics = CreateGraphics())
			using (var font = new Font("Verdana", 12))
			{
				// Estimate it based on the width we think the form is going to be.
				var size = TextRenderer.MeasureText(graphics, HelpText, font,
					new Size(estimatedWidth - 16, int.MaxValue),
					TextFormatFlags.WordBreak);
				return size.Height + 5;
			}
		}

		private string CreateHtml()
		{
			var sb = new StringBuilder();

			sb.Append("<div id='wrapper'>");

			// Limits the row count for short books; 3 chapters give 3 rows rather than 10.
			var numRows = Math.Min(chaptersPerColumn, numChapters);

			// Create Table of chapter status
			sb.AppendFormat($"<div id='divChapterView'><table><tbody>");
			for (var rowIndex = 1; rowIndex <= numRows; rowIndex++)
			{
				sb.Append("<tr>");
				for (var columnIndex = 0; columnIndex < numColumns; columnIndex++)
				{
					// Chapters run down each column; with 10 per column, row 3 of the third column
					// (index 2) is chapter 23, and with 25 chapters row 6 of that column would be
					// 26, so the row ends there.
					var chapterNum = rowIndex + (chaptersPerColumn * columnIndex);
					if (chapterNum > numChapters)
						break;

					// The cell id "{n}c" is what UpdateCellContent looks up to redraw a single
					// chapter.
					sb.AppendFormat("<td id='{0}c'>{1}</td>", chapterNum, GetCellContent(chapterNum));
				}
				sb.Append("</tr>");
			}
			sb.Append("</tbody></table></div>");

			// Create panel for buttons
			sb.Append("<div id='divButtonView'><ul>");
			// Each button is a link whose target before the colon ("button1" and so on) is matched
			// in htmlEditorAdaptor_BeforeNavigate; an optional class adds a styled marker div.
			sb.AppendFormat("<li><a href='button1:chapter'><div id='button'>{0}{1}</div></a></li>", Button1Text,Button1Class!=null?$"<div class='{Button1Class}'>&nbsp;</div>":"");
			sb.AppendFormat("<li><a href='button2:chapter'><div id='button'>{0}{1}</div></a></li>", Button2Text, Button2Class != null ? $"<div class='{Button2Class}'>&nbsp;</div>" : "");
			if (Button3Text != null)
				sb.AppendFormat("<li><a href='button3:chapter'><div id='button'>{0}{1}</div></a></li>", Button3Text, Button3Class != null ? $"<div class='{Button3Class}'>&nbsp;</div>" : "");

			if (Button4Text != null)
				sb.AppendFormat("<li><a href='button4:chapter'><div id='button'>{0}{1}</div></a></li>",
					Button4Text, Button4Class != null ? $"<div class='{Button4Class}'>&nbsp;</div>" : "");

			sb.Append("</ul></div>");
			sb.Append("</div>");

			// Create panel for help and OK/cancel
			sb.Append("<div id='divBottomPanel'>");
			// The bottom panel's Cancel and OK links use the "cancel" and "ok" targets.
			sb.AppendFormat("<div id='divHelpBox'>{0}</div>",HelpText);

			sb.Append("<div class='rightAlign'><ul>");
			sb.Append("<li><a href='cancel:dialog'><div id='button' class='centered'>" + NetLoc.Localizer.Str("ChapterSelectionForm_1", "Cancel") + "</div></a></li>");
			sb.Append("<li><a href='ok:dialog'><div id='button' class='centered'>" + NetLoc.Localizer.Str("ChapterSelectionForm_2", "OK") + "</div></a></li>");
			sb.Append("</ul></div></div>");

			sb.Append("</body>");
			return sb.ToString();
		}

		/// <summary>
		/// A selected chapter links to "unselect:cN" and any other chapter to "select:cN", so
		/// clicking a cell toggles it; Flagged and Disabled add a class and an aria-disabled
		/// attribute.
		/// </summary>
		private string GetCellContent(int chapterNum)
		{
			var chapterStatus = GetChapterStatus(chapterNum);

			return string.Format("<div{0}{3}><a href='{1}:c{2}'>&#160;</a><span>{2}</span></div>",
				(chapterStatus & ChapterStatus.Flagged) != 0 ? " class='flagged'" : "",
				(chapterStatus & ChapterStatus.Selected) != 0 ? "unselect" : "select",
				chapterNum,
				(chapterStatus & ChapterStatus.Disabled) != 0 ? " aria-disabled='true'" : "");
		}

		private void UpdateCellContent(int chapterNum)
		{
			var element = htmlEditorAdaptor.DocumentHTML.GetElementByID(chapterNum + "c");
			element.innerHTML = GetCellContent(chapterNum);
		}

		/// <summary>
		/// Takes a HandleButtonN result: -1 does nothing, updateAllChapters reloads the page, and
		/// any other value is treated as one chapter number.
		/// </summary>
		private void UpdateView(int updateStatus)
		{
			if (updateStatus == updateNoChapters)
				return;

			if (updateStatus == updateAllChapters)
			{
				Reload();
				return;
			}

			UpdateCellContent(updateStatus);
		}

		/// <summary>
		/// Targets look like "select:c12": the text before the first colon picks the action, and
		/// for chapter clicks the character after the colon is dropped to read the number, 12.
		/// </summary>
		private void htmlEditorAdaptor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			var unescapedTarget = Uri.UnescapeDataString(e.Target);
			var colonIndex = unescapedTarget.IndexOf(':');
			var shiftHeld = (ControlExtensions.PortableModifierKeys & Keys.Shift) != 0;

			var eventType = unescapedTarget.Substring(0, colonIndex);
			var tag = unescapedTarget.Substring(colonIndex + 1);

			if (eventType == "select")
			{
				var chapterNum = int.Parse(tag.Substring(1));
				HandleChapterClick(shiftHeld, chapterNum, ChapterStatus.Selected);
				return;
			}
			if (eventType == "unselect")
			{
				var chapterNum = int.Parse(tag.Substring(1));
				HandleChapterClick(shiftHeld, chapterNum, ChapterStatus.Unselected);
				return;
			}
			if (eventType == "button1")
			{
				UpdateView(HandleButton1());
				return;
			}
			if (eventType == "button2")
			{
				UpdateView(HandleButton2());
				return;
			}

			if (eventType == "button3")
			{
				UpdateView(HandleButton3());
				return;
			}

			if (eventType == "button4") {
				UpdateView(HandleButton4());
				return;
			}

			if (eventType == "cancel")
			{
				HandleCancelClicked();
				return;
			}
			if (eventType == "ok")
			{
				HandleOkClicked();
			}
		}

		/// <summary>
		/// Enter (key code 13) acts as OK and Escape (27) as Cancel; a shift right-click offers the
		/// open-in-browser menu.
		/// </summary>
		private void htmlEditorAdaptor_HtmlEvent(object s, HtmlEventArgs e)
		{
			if ((e.Event.EventType == "keypress") &&
			    (e.Event.keyCode == 13))
			{
				HandleOkClicked();
				return;
			}
			if ((e.Event.EventType == "keypress") &&
			    (e.Event.keyCode == 27))
			{
				HandleCancelClicked();
				return;
			}

			if ((e.Event.EventType == "contextmenu") && (e.Event.ShiftKey))
			{
				HtmlForm.ShowOpenInBrowserMenu(htmlEditorAdaptor);
			}
		}

		/// <summary>
		/// A shift-click on a different chapter than the anchor applies the status from the earlier
		/// plain click to the whole range, not the status of the cell just clicked, and then clears
		/// the anchor. Any other click sets one chapter and becomes the new anchor.
		/// </summary>
		private void HandleChapterClick(bool shiftHeld, int chapterClicked, ChapterStatus statusClicked)
		{
			if (shiftHeld && (lastChapterClicked != -1) && (lastChapterClicked != chapterClicked))
			{
				SetChapterStatusRange(chapterClicked);
				lastChapterClicked = -1;
				return;
			}

			SetChapterStatus(chapterClicked, statusClicked);
			UpdateCellContent(chapterClicked);
			lastChapterClicked = chapterClicked;
			lastStatusSelected = statusClicked;
		}

		/// <summary>
		/// Min and max make the range the same whichever end was clicked first; disabled chapters
		/// inside it are skipped.
		/// </summary>
		private void SetChapterStatusRange(int chapterClicked)
		{
			var min = Math.Min(chapterClicked, lastChapterClicked);
			var max = Math.Max(chapterClicked, lastChapterClicked);

			for (var chapterNUm = min; chapterNUm <= max; chapterNUm++)
			{
				if (IsDisabled(chapterNUm))
					continue;
				SetChapterStatus(chapterNUm, lastStatusSelected);
				UpdateCellContent(chapterNUm);
			}
		}
	}
}
