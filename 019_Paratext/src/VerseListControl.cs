using System.ComponentModel;
using System.Text.RegularExpressions;
using PtxUtils;
using PtxUtils.CSS;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.AutoReplace;
using Paratext.Data.Find;
using Paratext.Data.Themes;
using Paratext.EditMenu;
using NetLoc;
using PtxUtils.AutoReplace;
using UnicodeHelper;
using Paratext.Base;
using PtxUtils.UI;
using SIL.Scripture;
using Paratext.Base.ParatextWindows;
using Paratext.Base.UsfmDiff;
using PtxUtils.Progress;

namespace Paratext.EditMenu
{
	/// <summary>
	/// Control to display a list of verses.
	/// </summary>
	public class VerseListControl : UserControl
	{
		private bool displayAsRtl;
		private bool showInvisibleChars;
		private bool showInvisibleAsText;
		private ScrText scrText;
		private IContainer components;
		private HtmlVirtualListControl listVerses;
		/// <summary>
		/// Every change to items must be followed by setting listVerses.ItemCount. The virtual list
		/// renders by index into this list, so the two must match.
		/// </summary>
		private List<VerseListItem> items = new List<VerseListItem>();

		/// <summary>
		/// Event for notifying parent that the selection has changed.
		/// </summary>
		public event EventHandler SelectionChanged;

		public VerseListControl()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);

			// Put our css in the VirtualWebBrowser header
			SetupCss();
		}

		public List<VerseListItem> Items =>
			this.items;

		public void Clear()
		{
			items.Clear();
			listVerses.ItemCount = 0;
		}

		public void ScrollItemIntoView(int index)
		{
			listVerses.ScrollItemToBottom(index);
		}

		[Browsable(false), ReadOnly(true)]
		public int Count
		{
			get { return items.Count; }
		}

		[Browsable(false), ReadOnly(true)]
		public ScriptureSelection Selection => this.SelectedItem?.Selection;

		[Browsable(false), ReadOnly(true)]
		public VerseListItem SelectedItem
		{
			get
			{
				int index = listVerses.SelectedIndex;
				// Returns null when nothing is selected or when the selection points past the end
				// of items.
				return (index == -1 || index >= items.Count) ? null : items[index];
			}
		}

		public IEnumerable<VerseListItem> SelectedItems
		{
			get
			{
				return listVerses.SelectedIndices.Select(index => items[index]);
			}
			set
			{
				// Items not found in the list are dropped. IndexOf matches the first equal item,
				// so duplicate items select only the first copy.
				listVerses.SelectedIndices = value.Select(i => items.IndexOf(i)).Where(ind => ind != -1).ToList();
				SelectionChanged?.Invoke(this, new VerseListControlEventArgs(false));
			}
		}

		/// <summary>
		/// Enumerate all selected items in sorted order (so the order in the list remains fixed
		/// even when some items are denied or excluded).
		/// </summary>
		public IEnumerable<VerseListItem> SortedSelectedItems()
		{
			foreach (int index in listVerses.SelectedIndices.OrderBy(j => j))
				yield return items[index];
		}

		[Browsable(false), ReadOnly(true)]
		public int SelectedIndex
		{
			get { return listVerses.SelectedIndex; }
			set { listVerses.SelectedIndex = value; }
		}

		[Browsable(false), ReadOnly(true)]
		public double Zoom
		{
			get { return listVerses.Zoom; }
			set { listVerses.Zoom = value; }
		}

		[Browsable(false), ReadOnly(true)]
		public bool DisplayAsRtl
		{
			get
			{
				return displayAsRtl;
			}
			set
			{
				displayAsRtl = value;
				SetupCss();
			}
		}

		[Browsable(false), ReadOnly(true)]
		public bool ShowInvisibleChars
		{
			get
			{
				return showInvisibleChars;
			}
			set
			{
				showInvisibleChars = value;
			}
		}

		[Browsable(false), ReadOnly(true)]
		public bool ShowInvisibleAsText
		{
			get
			{
				return showInvisibleAsText;
			}
			set
			{
				showInvisibleAsText = value;
			}
		}

		[Browsable(false), ReadOnly(true)]
		public ScrText ScrText
		{
			get
			{
				return scrText;
			}
			set {
			    scrText = value;
			    SetupCss();
			}
		}

		[Browsable(false), ReadOnly(true)]
		public HtmlVirtualListControl VerseList => listVerses;

		private void SetupCss()
		{
			StringBuilder sb = new StringBuilder();
			// The constructor runs this before a project is set, so Arial 10 is the fallback font.
			Font monoFont = new Font(scrText?.Language.FontName ?? "Arial", (float)(scrText?.Language.FontSize ?? 10.0));
			sb.AppendCssFontFace(monoFont.FontFamily.Name, FontFamily.Families.Select(x => x.Name));
			sb.AppendCssForWhitespace();
		    ZeroWidthCharacterMarkupSource.AppendCssForDisplay(sb, true);
            sb.Append("td.message { width:100%; padding-left: 8px; white-space: pre-wrap; }\r\n");
			sb.Append("td.message.right-to-left { direction:rtl; padding-left: 0px; padding-right: 8px; }\r\n");         
            sb.Append(".projfont {");
			sb.AppendCssFontDetails(monoFont.FontFamily.Name, (int)monoFont.SizeInPoints, scrText?.Language.FontFeatures);
			// Text direction is emitted only when the project direction differs from the UI
			// direction.
			if (scrText != null && scrText.RightToLeft != Localizer.RightToLeft)
			{
				sb.Append("direction: " + (scrText.RightToLeft ? "rtl" : "ltr") + ";\r\n");
				sb.Append("unicode-bidi: embed;\r\n");   // this appears to work, but it is a guess
			}
			sb.Append("}\r\n");
			sb.AppendLine("td.ref { font-weight:bold; white-space: nowrap; }");
			sb.AppendLine("td.ref, .uifont { font-family:Arial; font-size:10pt; }");
			sb.AppendLine("td { vertical-align: top; }");
			sb.AppendLine("td.denied { text-decoration: line-through; }");
			sb.AppendLine("tr.unselected td.odd { background-color: (color:background_gray); }");
			sb.AppendLine("tr.unselected td.even { background-color: (color:background_light_gray); }");
			// Tokens such as (color:background_gray) are replaced only when a theme is active.
			// Otherwise the raw CSS is used.
			listVerses.Css = Theme.Current?.ReplaceTokens(sb.ToString(), true) ?? sb.ToString();
		}

		/// <summary>
		/// Cut the selected items from the list.
		/// </summary>
		public void CutSelectedItems()
		{
			// It's important to iterate through these in reverse order.  If you don't,
			// adjusting the items in the list changes the selected indices mid-processing.

			foreach (int index in listVerses.SelectedIndices.OrderByDescending(j => j))
				items.RemoveAt(index);

			// Setting ItemCount after the removals keeps the virtual list in step with items.
			listVerses.ItemCount = items.Count;
		}

		/// <summary>
		/// Deny the selected items from the list.
		/// </summary>
		public void SetDenialForSelectedItems(bool isDenied)
		{
			foreach (var item in SelectedItems)
				if (item.Type != VerseListItemType.Good || !isDenied)
					item.Denied = isDenied;

			listVerses.RedrawItems();
		}

		/// <summary>
		/// Insert a reference to something in scripture text
		/// </summary>
		/// <param name="reference"></param>
		public void InsertReference(string reference)
		{
			if (String.IsNullOrEmpty(reference))
				return;

			var verseRef = new VerseRef(reference);
			var refItem = new VerseListItem(verseRef, "", VerseListItemType.Good);
			for (int i = 0; i < items.Count; i++)
			{
				VerseListItem item = items[i];
				// The new item goes before the first valid reference that is equal or later, so it
				// precedes any equal reference. Items without a valid reference are skipped in the
				// comparison.
				if (item.ValidVerseRef && verseRef.CompareTo(item.Selection.VerseRef) <= 0)
				{
					items.Insert(i, refItem);
					listVerses.ItemCount = items.Count;
					return;
				}
			}

			// No later reference was found, so the item goes at the end.
			items.Add(refItem);
			listVerses.ItemCount = items.Count;
		}

		/// <summary>
		/// Get the references to all valid verses in the list as a string
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public string References => ReferencesForList(VerseRefs);

		/// <summary>
		/// Get the references of all items in the list, whether valid VerseRef or not
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public string AllReferences => string.Join("\r\n",
			items.Select(item => item.ToString()));

		/// <summary>
		/// Get the verse refs for all valid verses in the list
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public List<VerseRef> VerseRefs
		{
			get
			{
				List<VerseRef> refs = new List<VerseRef>();
				foreach (VerseListItem item in items)
				{
					if (item.ValidVerseRef)
					{
						// weed out duplicates, which can occur when refs are found within a verse
						if (refs.Count > 0)
							if (refs[refs.Count - 1].ToString() == item.Selection.VerseRef.ToString())
								continue;
						refs.Add(item.Selection.VerseRef);
					}
				}
				return refs;
			}
		}

		private string ReferencesForList(List<VerseRef> refs)
		{
			List<string> refStrings = new List<string>();
			int j;
			// Groups consecutive runs of the same book. For example, GEN 1:1, GEN 1:2, EXO 2:4
			// gives "GEN 1:1-2; EXO 2:4".
			for (int i = 0; i < refs.Count; i = j)
			{
				j = i + 1;
				for ( ; j < refs.Count; j++)
				{
					if (refs[i].Book != refs[j].Book)
						break;
				}
				refStrings.Add(ReferencesForBook(refs, i, j));
			}
			return string.Join("; ", refStrings);
		}

		private string ReferencesForBook(List<VerseRef> refs, int start, int end)
		{
			List<string> refStrings = new List<string>();
			for (int i = start; i < end; i++)
			{
				int j = i + 1;
				for ( ; j < end; j++)
				{
					if (refs[i].Chapter != refs[j].Chapter)
						break;
				}
				refStrings.Add(ReferencesForChapter(refs, i, j));
				i = j - 1;
			}
			return CanonX.BookNumberToLocalizedId(refs[start].BookNum) + " " + string.Join("; ", refStrings);
		}

		private string ReferencesForChapter(List<VerseRef> refs, int start, int end)
		{
			List<string> refStrings = new List<string>();
			for (int i = start; i < end; i++)
			{
				int j = i + 1;
				for ( ; j < end; j++)
				{
					if (!ConsecutiveVerses(refs[i].Verse, refs[j].Verse))
						break;
				}
				// A single verse prints alone and a run prints as a range. For example, verses 1,
				// 2, 3, 5 give "1-3,5".
				if (j == i + 1)
					refStrings.Add(refs[i].Verse);
				else
					refStrings.Add(refs[i].Verse + "-" + refs[j - 1].Verse);
				i = j - 1;
			}
			return refs[start].Chapter + ":" + string.Join(",", refStrings);
		}

		private bool ConsecutiveVerses(string verse1, string verse2)
		{
			// Verses that are not plain integers, such as "3a", never count as consecutive, so
			// they always print on their own.
			if (Int32.TryParse(verse1, out int v1) && Int32.TryParse(verse2, out int v2) && v2 == v1 + 1)
				return true;
			return false;
		}

		/// <summary>
		/// Add one VerseListItem to the list (redundant with LoadVerseList)
		/// </summary>
		/// <param name="item"></param>
		public void Add(VerseListItem item)
		{
			items.Add(item);
			listVerses.ItemCount = items.Count;
		}

		/// <summary>
        /// Loads VerseList item, sorted either by Verse Ref or Message
		/// </summary>
		/// <param name="verseItems"></param>
		/// <param name="sortByMessage"></param>
		public void LoadVerseList(List<VerseListItem> verseItems, bool sortByMessage)
		{
			if (!sortByMessage)
			{
				// Items without a verse reference sort using the default VerseRef. OrderBy is
				// stable, so equal keys keep their input order.
				items = verseItems.OrderBy(item => new ReferenceComparable(item.VerseReference.GetValueOrDefault())).ToList();
			}
			else
			{
				// The leading "#" is ignored when sorting, so marked messages sort with unmarked
				// ones.
				items = verseItems.OrderBy(item => new MessageComparable(RemoveSingleHash(item.Message))).ToList();
			}

			// This runs after sorting so the warning stays at index 0.
			AddWarningForBibleModules();

			var updateItemCount = new Action(() => { listVerses.ItemCount = items.Count; });
			// ItemCount must be changed on the UI thread, because this method may be called from a
			// worker thread.
			if (ProgressUtils.OnMainUiThread)
				updateItemCount();
			else
				ProgressUtils.InvokeLaterOnUIThread(() => updateItemCount());

			// As the list-generating operation just completed may have taken some time to
			// finish, we don't want to select the first item until the list is completely
			// rendered. Otherwise we won't get a SelectionChanged event to build the
			// FootnoteSet alongside the VerseList. (TE-2096)
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				if (listVerses.SelectedIndex < 0)
					listVerses.SelectedIndex = (verseItems.Count > 0) ? 0 : -1;
			});
		}

		private void AddWarningForBibleModules()
		{
			if (scrText == null)
				return;

			foreach (var item in items.Where(it => it.ValidVerseRef))
			{
				if (scrText.Settings.BibleModuleAssociations
					.GetAssociatedModule(item.VerseReference.Value.BookNum) != null)
				{
					var warning = new VerseListItem(Localizer.Str("VerseListControl_1",
						"WARNING: double clicking to go to text in a Bible Module is not reliable."));
					items.Insert(0, warning);
					// One warning is enough, however many items fall in Bible Module books.
					return;
				}
			}
		}

		private static string RemoveSingleHash(string message)
		{
			if (message.StartsWith("#", StringComparison.Ordinal))
			{
				message = message.Substring(1);
			}
			return message;
		}

		/// <summary>
		/// Markup in messages: \\text\\ becomes bold, ||text|| uses the project font, and ~~text~~
		/// is right-to-left. The patterns run after HTML escaping, so the tags they insert are not
		/// escaped.
		/// </summary>
		private static readonly Regex messageRegex = new Regex(@"\\\\(.+?)\\\\", RegexOptions.Compiled);
		private static readonly Regex uiFontRegex = new Regex(@"\|\|(.+?)\|\|", RegexOptions.Compiled);
		private static readonly Regex rtlTextRegex = new Regex(@"~~(.+?)~~", RegexOptions.Compiled);

		/// <summary>
		/// Write an item's HTML into an e.
		/// </summary>
		private void listVerses_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
		{
			if (e.Index >= items.Count)
			{
				// TE-274: The list contents and selection can out of sync if we have a worker
				// thread in the middle of loading items which is interrupted.
				e.Html = string.Empty;
				return;
			}
			VerseListItem item = items[e.Index];
			StringBuilder sb = new StringBuilder();
			string message = (item.Type == VerseListItemType.ProgCheckErrorDetails && item.ExtendedData != null)
				? item.ExtendedData.GetMessage(item.Selection)
				: (item.Message != "" ? item.Message : item.Selection?.SelectedText) ?? "";
			// Bold is decided before the "#" is removed. Messages with || markup use the UI font,
			// and only the marked parts use the project font.
			var bold = message.IndexOf("||", StringComparison.Ordinal) >= 0 ||
				message.StartsWith("#", StringComparison.Ordinal);
			message = RemoveSingleHash(message);
			// The soft hyphen is shown as a visible "-".
			message = e.EscapeHtml(message).Replace("\u00AD", "-");
			message = messageRegex.Replace(message, "<strong>$1</strong>");
			message = uiFontRegex.Replace(message, "<span class='projfont'>$1</span>");
			// This must be checked before the replacement removes the ~~ markers. It decides below
			// whether bidi formatting characters are kept.
			var isRtl = rtlTextRegex.IsMatch(message);
			message = rtlTextRegex.Replace(message, "<span dir='rtl'>$1</span>");

			string denied = (item.Denied) ? "denied " : "";
			// The even/odd class matches the striped background rules in SetupCss.
			string rowType = (e.Index % 2 == 0) ? "even" : "odd";
			string fontClass = (bold) ? "uifont" : "projfont";
			if (showInvisibleChars)
				message = TransformWhitespaceAndInvisibleChars(message, showInvisibleAsText);
			// In right-to-left display the message cell comes before the reference cells;
			// otherwise it comes after them.
			if (displayAsRtl)
			{
				sb.AppendFormat("<td class='message right-to-left {1} {2} {3}'>" +
					"&nbsp;{0}</td>", message, denied, rowType, fontClass);
			}
			if (item.ValidVerseRef)
			{
				sb.AppendFormat("<td class='ref {1}'>{0}&nbsp;</td>", VerseRefX.LocalizedBook(item.Selection.VerseRef), rowType);
				sb.AppendFormat("<td class='ref {1}' align='right'>{0}:</td>", item.Selection.VerseRef.Chapter, rowType);
				sb.AppendFormat("<td class='ref {1}'>{0}</td>", item.Selection.VerseRef.Verse, rowType);
			}
			else
			{
				sb.AppendFormat("<td class='ref {0}'></td>", rowType);
				sb.AppendFormat("<td class='ref {0}'></td>", rowType);
				sb.AppendFormat("<td class='ref {0}'></td>", rowType);
			}
			if (!displayAsRtl)
			{
				if (!isRtl)
					message = message.RemoveBidiFormattingChars();
				sb.AppendFormat("<td class='message {1} {2} {3}'>&nbsp;{0}</td>",
					message, denied, rowType, fontClass);
			}
			e.Html = sb.ToString();
		}

		private void listVerses_SelectedIndexChanged(object sender, EventArgs e)
		{
			var vlce = new VerseListControlEventArgs(false);
			// Selections without a ScriptureSelection raise no event.
			if (Selection == null)
				return;
			if (SelectionChanged != null)
				SelectionChanged(this, vlce);
		}

		private void listVerses_DoubleClick(object sender, EventArgs e)
		{
			if (SelectedItem == null)
				return;
			// ItemChosen is true only when the item has a scripture selection. This is the
			// double-click path, as opposed to a single click.
			var vlce = new VerseListControlEventArgs(Selection != null);
			if (SelectionChanged != null)
				SelectionChanged(this, vlce);
		}

		private static string TransformWhitespaceAndInvisibleChars(string message, bool showInvisibleAsText)
		{
		    var invisibleChars = new Dictionary<UCodepoint, AutoReplaceEntry>();
		    for (int i = message.Length - 1; i >= 0; i--)
		    {
		        AutoReplaceEntry entry;
		        if (Paratext.Data.AutoReplace.AutoReplaceAdapter.IsAutoReplaceChar(message[i], out entry) &&
		            !invisibleChars.ContainsKey(entry.UnicodeChar))
		        {
		            invisibleChars.Add(entry.UnicodeChar, entry);
		        }
		    }

		    // Returning early leaves messages with no auto-replace characters untouched.
		    if (invisibleChars.Count == 0)
		    {
			    return message;
		    }

			StringBuilder sb = new StringBuilder(2 * message.Length);
			int iSection = 0;
			// Because the pattern is a capture group, the tags stay in the result at odd
			// positions. Only the text at even positions is marked, so the HTML markup is not
			// altered.
			foreach (string section in Regex.Split(message, @"(\<[^\>]+?\>)"))
			{
				if (iSection % 2 == 0)
				{
				    if (showInvisibleAsText)
				        sb.Append(ZeroWidthCharacterMarkupSource.MarkCharacters(section, true));
				    else
				        sb.Append(AutoReplaceEntry.MarkWhiteSpaceInText(section, false, invisibleChars, false));
				}
				else
					sb.Append(section);
				iSection++;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.listVerses = new HtmlVirtualListControl();
			this.SuspendLayout();
			// 
			// listVerses
			// 
			this.listVerses.BackColor = System.Drawing.Color.White;
			this.listVerses.Css = "";
			this.listVerses.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listVerses.HeaderHtml = "";
			this.listVerses.ItemCount = 0;
			this.listVerses.Location = new System.Drawing.Point(0, 0);
			this.listVerses.Margin = new System.Windows.Forms.Padding(2);
			this.listVerses.MinItemHeight = 12;
			this.listVerses.Name = "listVerses";
			this.listVerses.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listVerses.Size = new System.Drawing.Size(283, 307);
			this.listVerses.TabIndex = 1;
			this.listVerses.RenderItem += new System.EventHandler<Paratext.Base.HtmlVirtualListItemRenderEventArgs>(this.listVerses_RenderItem);
			this.listVerses.ItemChosen += new System.EventHandler(this.listVerses_DoubleClick);
			this.listVerses.SelectedIndexChanged += new System.EventHandler<Paratext.Base.SelectedIndexChangedEventArgs>(this.listVerses_SelectedIndexChanged);
			// 
			// VerseListControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listVerses);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "VerseListControl";
			this.Size = new System.Drawing.Size(283, 307);
			this.ResumeLayout(false);
		}
		#endregion
	}
	/// <summary>
	/// Event args for events relating to building or selecting within a verse list
	/// </summary>
	public class VerseListControlEventArgs : EventArgs
	{
		/// <summary>
		/// true when the selection change uniquely identifies a verse reference, e.g., a
		/// double-click, false when it's probably a transitionary thing, e.g., a single-click.
		/// </summary>
		public readonly bool ItemChosen;

		public VerseListControlEventArgs(bool itemChosen)
		{
			ItemChosen = itemChosen;
		}
	}
}
