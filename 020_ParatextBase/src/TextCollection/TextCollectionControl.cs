/*
 * Shows one verse from several Scripture texts stacked in a scrolling multi pane and, when asked,
 * the whole chapter of the current text in the side pane of a split container. Reload is the one
 * place that rebuilds both panes from Items, CurItem, Reference and the visibility flags. Setters
 * that change the content call it, while the flag and proportion properties take effect only at
 * the next Reload. Reference is held in one versification and converted for each text by
 * ReferenceIn, and the box that has or last had the focus decides SelectedScrText, SelectedText
 * and the reported Selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.CommonForms;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;

namespace Paratext.Base.TextCollection
{
	/// <summary>
	/// Shows the same verse of several texts one under the other (the multi pane) and, when SingleShown, the chapter
	/// of the current text in a pane beside them (the single pane).
	/// </summary>
	public class TextCollectionControl : UserControl
	{
		private readonly SplitContainer splitContainer = new SplitContainer { Dock = DockStyle.Fill };
		private readonly TableLayoutPanel multiPane = new TableLayoutPanel
			{ Dock = DockStyle.Fill, AutoScroll = true, ColumnCount = 1 };
		private readonly TextBox singlePane = new TextBox
			{ Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
		/// <summary>
		/// After each Reload, verseBoxes runs in the same order as items, which lets
		/// SelectedScrText map a box back to its text.
		/// </summary>
		private readonly List<TextBox> verseBoxes = new List<TextBox>();
		private readonly List<IScriptureEditorRightClickMenuItem> contextMenuItems = new List<IScriptureEditorRightClickMenuItem>();
		private List<TextCollectionItem> items = new List<TextCollectionItem>();
		private ViewSourceBase viewSource;
		/// <summary>
		/// Last multi-pane box entered, set by the Enter handlers that Reload attaches.
		/// </summary>
		private TextBox focusedBox;
		/// <summary>
		/// -1 means no current text, and then the single pane is not shown.
		/// </summary>
		private int curItem = -1;
		private double zoom = 1.0;

		public TextCollectionControl()
		{
			multiPane.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			splitContainer.Panel1.Controls.Add(multiPane);
			splitContainer.Panel2.Controls.Add(singlePane);
			Controls.Add(splitContainer);
		}

		public event EventHandler CurItemChanged;
		public event EventHandler ReferenceChanged;

		/// <summary>Gives the annotation sources shown with a text</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<ScrText, List<AnnotationSource>> GetAnnotationSources { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VerseRef Reference { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<TextCollectionItem> Items
		{
			get => items;
			set
			{
				items = value;
				// A new list resets the current item, so the single pane stays hidden until
				// CurItem is set again.
				curItem = -1;
				Reload();
			}
		}

		/// <summary>Index of the current text in Items; -1 when none</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CurItem
		{
			get => curItem;
			set
			{
				// Any index at or past Count becomes -1, e.g. 3 with three texts; a negative value
				// is stored as given, and Reload treats it as no current item.
				int newItem = value < items.Count ? value : -1;
				// Setting the same index again neither reloads nor raises CurItemChanged.
				if (newItem == curItem)
					return;
				curItem = newItem;
				Reload();
				CurItemChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool SetupComplete { get; private set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ViewName { get; set; } = "Preview";

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SingleShown { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool MultiShown { get; set; } = true;

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double SplitterProportion { get; set; } = 0.5;

		/// <summary>Zoom of the multi pane</summary>
		public double Zoom
		{
			get => zoom;
			set
			{
				// Only the multi-pane boxes are resized, each with its own Font object; Reload
				// uses zoom for the boxes it creates later.
				zoom = value;
				foreach (TextBox box in verseBoxes)
					box.Font = ZoomedFont(value);
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double SingleZoom
		{
			// Read back from the single pane's font size, e.g. 13.5 points over a 9-point default
			// gives 1.5.
			get => singlePane.Font.Size / DefaultFont.Size;
			set => singlePane.Font = ZoomedFont(value);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double SingleFootnoteZoom { get; set; } = 1.0;

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double SingleFootnoteProportion { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SingleFootnoteShown { get; set; } = true;

		/// <summary>Zoom of the pane having the focus (the multi pane when the single pane has not)</summary>
		public double FocusedPaneZoom
		{
			// The single pane is used only while it has the focus; in every other case, including
			// no focus in this control, the multi pane is zoomed.
			get => singlePane.Focused ? SingleZoom : Zoom;
			set
			{
				if (singlePane.Focused)
					SingleZoom = value;
				else
					Zoom = value;
			}
		}

		/// <summary>Text of the current item, or of the text box having the focus</summary>
		public ScrText SelectedScrText
		{
			get
			{
				// A focused multi-pane box wins over CurItem, since its index in verseBoxes is the
				// index of its text in items.
				int index = focusedBox == null ? curItem : verseBoxes.IndexOf(focusedBox);
				return index >= 0 && index < items.Count ? items[index].ScrText : null;
			}
		}

		/// <summary>
		/// Null while neither pane has had the focus, which SelectedText and Selection turn into an
		/// empty string and position 0.
		/// </summary>
		private TextBox SelectedBox => singlePane.Focused ? singlePane : focusedBox;

		public string SelectedText => SelectedBox?.SelectedText ?? "";

		public bool HasRangeSelection => SelectedText.Length > 0;

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ScriptureSelection Selection
		{
			// The reference is converted to the selected text's versification when there is one;
			// otherwise the stored Reference is used as it is.
			get => new ScriptureSelection(SelectedScrText != null ? ReferenceIn(SelectedScrText) : Reference, SelectedText, SelectedBox?.SelectionStart ?? 0);
			set
			{
				// Only the verse reference is taken from the value; its text and offset are not
				// used, and every pane is rebuilt before ReferenceChanged fires.
				Reference = value.VerseRef;
				Reload();
				ReferenceChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Setup(ViewSourceBase viewSource)
		{
			this.viewSource = viewSource;
			SetupComplete = true;
		}

		public void AddContextMenuItem(IScriptureEditorRightClickMenuItem item)
		{
			contextMenuItems.Add(item);
		}

		/// <summary>Adds to the single pane a button that closes it (calls the handler)</summary>
		public void AddCloseButton(EventHandler close)
		{
			var button = new Button { Text = "X", Dock = DockStyle.Top, Height = 20 };
			button.Click += close;
			splitContainer.Panel2.Controls.Add(button);
		}

		public void SetDragDropState(bool enabled)
		{
			AllowDrop = enabled;
		}

		/// <summary>Lets the user choose the texts shown</summary>
		public void SelectTexts()
		{
			IEnumerable<ScrText> allScrTexts = ScrTextCollection.ScrTexts(IncludeProjects.Collections);
			using (var form = new ScrTextListSelectionForm(Localizer.Str("TextCollectionControl_1", "Modify text collection"),
				allScrTexts, items.Select(i => i.ScrText).ToList()))
			{
				// Cancelling, or accepting with nothing chosen, leaves the collection as it was.
				if (form.ShowDialog(this) == DialogResult.OK && form.Selections.Count > 0)
					SelectTexts(form.Selections.ToList());
			}
		}

		/// <summary>Shows these texts (a text already shown keeps its zoom)</summary>
		public void SelectTexts(List<ScrText> scrTexts)
		{
			// Texts already shown keep their item object and so its zoom; new ones get the zoom
			// remembered for TextForm. Assigning Items resets CurItem and reloads.
			Items = scrTexts.Select(scr => items.FirstOrDefault(i => i.ScrText == scr) ??
				new TextCollectionItem(scr, DefaultZoomMemento.GetZoom(scr, "TextForm"))).ToList();
		}

		/// <summary>Drops texts no longer in the project collection; true when any was dropped</summary>
		public bool RemoveDeletedTexts()
		{
			var present = ScrTextCollection.ScrTexts(IncludeProjects.TranslationsCommentariesAndResources).ToList();
			int count = items.Count;
			// Filters the field directly instead of going through Items, so neither Reload nor
			// CurItemChanged happens and the panes show the old texts until the next Reload.
			items = items.Where(i => present.Contains(i.ScrText)).ToList();
			// Keeps curItem in range; e.g. with curItem 4 and three texts left, it becomes -1.
			if (curItem >= items.Count)
				curItem = -1;
			return items.Count != count;
		}

		public void Reload(bool keepScrollPosition = false)
		{
			multiPane.SuspendLayout();
			// Every Reload throws away all multi-pane boxes and builds new ones, so any selection
			// made in them is lost.
			multiPane.Controls.Clear();
			verseBoxes.Clear();
			// Two rows per text: its bold name label, then its verse box.
			multiPane.RowCount = items.Count * 2;
			foreach (TextCollectionItem item in items)
			{
				// Each text gets the verse in its own versification.
				VerseRef vref = ReferenceIn(item.ScrText);
				multiPane.Controls.Add(new Label { Text = item.ScrText.Name, AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
				var box = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Top, Height = 48,
					Text = item.ScrText.Parser.GetVerseTextSafe(vref), Font = ZoomedFont(zoom) };
				box.Enter += (s, e) => focusedBox = box;
				multiPane.Controls.Add(box);
				verseBoxes.Add(box);
			}
			multiPane.ResumeLayout();

			// The single pane needs SingleShown and a valid current item; MultiShown matters only
			// while the single pane is shown, since only then is the multi pane collapsed.
			bool single = SingleShown && curItem >= 0 && curItem < items.Count;
			splitContainer.Panel1Collapsed = !MultiShown && single;
			splitContainer.Panel2Collapsed = !single;
			if (single)
			{
				// With keepScrollPosition the caret position is kept, clamped to the new text's
				// length, e.g. 1200 in a 900-character chapter becomes 900; otherwise the chapter
				// starts at its top.
				int position = keepScrollPosition ? singlePane.SelectionStart : 0;
				ScrText scrText = items[curItem].ScrText;
				singlePane.Text = scrText.GetText(ReferenceIn(scrText), true);
				singlePane.SelectionStart = Math.Min(position, singlePane.TextLength);
				// The splitter is placed only when both panes show and the control has a width,
				// e.g. 600 pixels at proportion 0.5 gives 300.
				if (!splitContainer.Panel1Collapsed && splitContainer.Width > 0)
					splitContainer.SplitterDistance = (int)(splitContainer.Width * SplitterProportion);
			}
		}

		/// <summary>Puts the focus in the single pane when shown, else in the first text</summary>
		public void FocusBestPane()
		{
			// Panel2Collapsed reflects whether the last Reload showed the single pane.
			if (!splitContainer.Panel2Collapsed)
				singlePane.Focus();
			else
				verseBoxes.FirstOrDefault()?.Focus();
		}

		public void CopySelectedTextToClipboard()
		{
			// Clipboard.SetText rejects an empty string, so nothing is copied without a selection.
			if (HasRangeSelection)
				Clipboard.SetText(SelectedText);
		}

		private VerseRef ReferenceIn(ScrText scrText)
		{
			VerseRef vref = Reference;
			// Converts the shared reference into the text's versification so the same verse is
			// looked up in each text.
			vref.ChangeVersification(scrText.Settings.Versification);
			return vref;
		}

		private Font ZoomedFont(double factor)
		{
			// Scales the control default font's size, e.g. factor 1.5 on a 9-point default gives
			// 13.5 points; the family stays the default.
			return new Font(DefaultFont.FontFamily, (float)(DefaultFont.Size * factor));
		}
	}
}
