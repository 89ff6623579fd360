using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.FormattedEditor;
using quavitra;
using SIL.Scripture;

namespace Paratext.Repository
{
	/// <summary>
	/// Lists revisions of a project (newest first) as HTML: date, user, comment and the books and files each changed.
	/// Clicking a revision selects it; a book link asks for the differences of that book (GotoLinkClick); expanded
	/// revisions show the chapters and verses changed.
	/// </summary>
	public class RevisionsControl : UserControl
	{
		private readonly HtmlEditorAdaptorWithoutWsPreWrap editorAdaptor;
		private HgRevisionCollection revisions;
		private RevisionHtmlHelper htmlHelper;
		private CollapsibleItemsHelper collapsibleItemsHelper;
		private bool displayUserNames;
		private int selectedIndex = -1;
		private bool documentLoaded;

		public RevisionsControl()
		{
			editorAdaptor = new HtmlEditorAdaptorWithoutWsPreWrap { Dock = DockStyle.Fill, AcceptsReturn = false };
			Controls.Add(editorAdaptor);
			editorAdaptor.BeforeNavigate += EditorAdaptor_BeforeNavigate;
			editorAdaptor.HtmlEvent += EditorAdaptor_HtmlEvent;
		}

		/// <summary>Raised when the user clicks the link of a book in a revision</summary>
		public event EventHandler<GotoLinkClickEventArgs> GotoLinkClick;

		/// <summary>Which revisions are expanded (and the button expanding or collapsing all)</summary>
		public CollapsibleItemsHelper CollapsableItemsHelper
		{
			get { return collapsibleItemsHelper; }
			set
			{
				if (collapsibleItemsHelper != null)
					collapsibleItemsHelper.ExpansionChanged -= CollapsibleItemsHelper_ExpansionChanged;
				collapsibleItemsHelper = value;
				if (collapsibleItemsHelper != null)
					collapsibleItemsHelper.ExpansionChanged += CollapsibleItemsHelper_ExpansionChanged;
			}
		}

		/// <summary>Whether the list starts with a row naming its columns</summary>
		public bool ShowHeader { get; set; }

		public int RevisionCount => revisions?.Count ?? 0;

		/// <summary>Index of the selected revision (-1 for none)</summary>
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				selectedIndex = value;
				Redisplay();
			}
		}

		public HgRevision SelectedRevision => selectedIndex >= 0 && selectedIndex < RevisionCount ? revisions[selectedIndex] : null;

		/// <summary>Shows the revisions (displayUserNames: with the user who made each).</summary>
		public void Setup(HgRevisionCollection revisions, bool displayUserNames)
		{
			htmlHelper?.Dispose();
			this.revisions = revisions;
			this.displayUserNames = displayUserNames;
			htmlHelper = new RevisionHtmlHelper(revisions, new RevisionHtmlOptions(true, true, true, true, false), editorAdaptor);
			selectedIndex = -1;
			Redisplay();
		}

		/// <summary>The HTML of the list</summary>
		public string CreateHtml()
		{
			var html = new StringBuilder();
			html.Append("<table class='changes'>");
			if (ShowHeader)
			{
				html.Append("<thead class='non-writing-mode'><tr class='headerrow'><th scope='col'>");
				html.Append("<span class='date' lang='en'>").Append(Localizer.Str("RevisionsControl_1", "Date")).Append("</span>");
				html.Append("<span class='changes' lang='en'>").Append(Localizer.Str("RevisionsControl_2", "Changes")).Append("</span>");
				html.Append("</th></tr></thead>");
			}
			html.Append("<tbody>");
			for (int i = 0; i < RevisionCount; i++)
			{
				HgRevision rev = revisions[i];
				html.AppendFormat("<tr id='rev:{0}'{1}>", WebUtility.HtmlEncode(rev.Id), i == selectedIndex ? " class='selected'" : "");
				html.Append(htmlHelper.GetItemHtml(rev, collapsibleItemsHelper?.IsExpanded(rev.Id) ?? false, displayUserNames));
				html.Append("</tr>");
			}
			html.Append("</tbody></table>");
			return html.ToString();
		}

		private void Redisplay()
		{
			if (revisions == null || IsDisposed)
				return;
			if (!documentLoaded)
			{
				string css = new StreamReader(typeof(RevisionsControl).Assembly
					.GetManifestResourceStream(typeof(RevisionsControl), "RevisionControl.css")).ReadToEnd();
				editorAdaptor.LoadDocument(FormattedEditorControl.BaseHtml5.Replace("{$CSS}", css).Replace("<!-- {$PrintCss} -->", ""));
				documentLoaded = true;
			}
			htmlHelper.ClearLoadQueue();
			string html = CreateHtml();
			editorAdaptor.Perform(() => editorAdaptor.HtmlDocument2.GetBody().innerHTML = html);
		}

		private void CollapsibleItemsHelper_ExpansionChanged(object sender, EventArgs e)
		{
			Redisplay();
		}

		private void EditorAdaptor_HtmlEvent(object sender, HtmlEventArgs e)
		{
			if (e.Event?.EventType != "click")
				return;
			// the row of the revision clicked
			for (IHTMLElement element = e.Event.SrcElement; element != null; element = element.parentElement)
			{
				if (element.id != null && element.id.StartsWith("rev:", StringComparison.Ordinal))
				{
					string id = element.id.Substring(4);
					int index = revisions.FindIndex(r => r.Id == id);
					if (index != selectedIndex)
						SelectedIndex = index;
					return;
				}
			}
		}

		private void EditorAdaptor_BeforeNavigate(object sender, BeforeNavigateEventArgs e)
		{
			// "toggle:revisionId" or "book:projectId:bookId:revisionId"
			string[] parts = e.Target.Split(':');
			switch (parts[0])
			{
				case "toggle":
					collapsibleItemsHelper?.ToggleExpansion(parts[1]);
					break;
				case "book":
					ScrText scrText = revisions.VersionedText.ScrText;
					var verseRef = new VerseRef(parts[2], "1", "1", scrText.Settings.Versification);
					GotoLinkClick?.Invoke(this, new GotoLinkClickEventArgs(parts[3], verseRef));
					break;
			}
			e.Cancel = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				htmlHelper?.Dispose();
			base.Dispose(disposing);
		}
	}
}
