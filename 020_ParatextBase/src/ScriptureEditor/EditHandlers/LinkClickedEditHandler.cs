namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	using System;
	using System.Linq;
	using System.Windows.Forms;
	using Data;
	using FormattedEditor;
	using NetLoc;
	using quavitra;
	using PtxUtils;
	using SIL.Scripture;
	using Adaptor;

	/// <summary>
	/// Fires an event when a ref link is clicked. The event provides access to
	/// the verse that is linked and handles parsing it without needing to deal with
	/// the individual templates or parsing style.
	/// </summary>
	internal class LinkClickedEditHandler : BasicEditHandler
	{
		private const string LinkStart = "link:";
		private const string figLinkPrefixStr = @"fig:";
		private const string prjLinkPrefixStr = @"prj:";
		/// <summary>
		/// Format string; {0} is the project name.
		/// </summary>
		private readonly string projectNoInstalledStr = Localizer.Str("LinkClickedEditHandler_1", "{0} not installed");
		private readonly EditHandlerContext context;

		public event EventHandler<LinkClickedEventArgs> LinkClicked;

		public LinkClickedEditHandler(Control editor, IHtmlEditorAdaptor htmlEditor, EditHandlerContext context)
			: base(editor, htmlEditor)
		{
			this.context = context;
		}

		public override void Bind()
		{
			// Insure that margin notes fire a NavigateLink event with the right note reference
			if (htmlEditor != null)
				htmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;

			base.Bind();
		}

		public override void Unbind()
		{
			// Unbind margin note event handling
			if (htmlEditor != null)
				htmlEditor.BeforeNavigate -= HtmlEditor_BeforeNavigate;

			base.Unbind();
		}

		/// <summary>
		/// Navigations from links, such as those in footnotes, are raised as LinkClicked with the
		/// raw target.
		/// </summary>
		private void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// A link clicked. Typically in a footnote.
			LinkClicked?.Invoke(this, new LinkClickedEventArgs(e.Target, e.SrcElement));
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// Mousedown raises plain "link:" events; mouseup handles reference and figure
			// navigation.
			var doLinkClickEvent = e.EventType.Equals("mousedown");
			var doLinkNavigateEvent = e.EventType.Equals("mouseup");
			var doMouseOver = e.EventType.Equals("mousemove");
			var link = string.Empty;

			if (doLinkClickEvent || doLinkNavigateEvent)
			{
				if (e.SrcElement == null)
					return 1;

				// Get the element's data
				link = GetLink(e.SrcElement);
				if (link == null)
					link = GetLinkFromHref(e.SrcElement);

				if (link == null)
					return 1;   // no link here

				// Both "ref:fig" and "fig" forms are treated as figure links.
				link = link.Replace("ref:fig", @"fig");
			}

			// Check for link data
			if (doLinkClickEvent)
			{
				if (link.StartsWith(LinkStart, StringComparison.Ordinal))
				{
					// The arguments are everything after "link:", passed on unparsed.
					var args = link.Substring(LinkStart.Length);

					LinkClicked?.Invoke(this, new LinkClickedEventArgs(args, e.SrcElement));
					return 0;
				}
			}
			else if (doLinkNavigateEvent)
			{
				// Links holding '#' are not handled as reference links here.
				if (link.StartsWith("link:ref:", StringComparison.Ordinal) && !link.Contains('#'))
				{
					// This is a ref link
					ScrText linkScrText = null;
					var linkVerseRef = new VerseRef();
					// Nine characters is the length of "link:ref:".
					link = link.Substring(9);   // get past the "link:ref:"

					// A "prj:" link with no space is the dotted form; one with a space is
					// "prj:Name reference".
					if (link.StartsWith(prjLinkPrefixStr, StringComparison.Ordinal) && !link.Contains(' '))
					{
						// This is the old style of prj link, still supported for older notes.
						link = link.Substring(4);
						if (!ParseOldStyleLink(link, out linkScrText, out linkVerseRef))
							return 1;       // It printed its own error message
					}
					else if (!ParseRefLink(link, out linkScrText, out linkVerseRef))
						return 1;       // It printed its own error message

					LinkClicked?.Invoke(this, new LinkClickedEventArgs(linkScrText, linkVerseRef));

					// we have handled the navigation, so cancel the default nav
					return 0;
				}

				if (link.StartsWith("link:fig:", StringComparison.Ordinal))
				{
					// Nine characters is the length of "link:fig:".
					var figData = link.Substring(9);
					var figDlg = new FigureDisplayForm(context.ScriptureText, figData);
					figDlg.Show(editorControl);
					return 0;
				}
			}
			else if (doMouseOver)
			{
				// mouse is moving over the control
				// check if this link is a \ref or \fig one
				link = GetLink(e.SrcElement);
				if (link != null)
					editorControl.Cursor = Cursors.Hand;
			}
			return 1;
		}

		/// <summary>
		/// Parses "prj:Name reference" or a plain reference; on failure an alert is shown and false
		/// returned.
		/// </summary>
		private bool ParseRefLink(string link, out ScrText linkScrText, out VerseRef linkVerseRef)
		{
			linkScrText = null;
			linkVerseRef = new VerseRef();

			if(link.StartsWith(prjLinkPrefixStr, StringComparison.Ordinal))
			{
				// Extract the project name and link text
				var spaceIndex = link.IndexOf(' ');
				// Assumes a space follows the project name; without one the Substring call throws.
				var projName = link.Substring(4, spaceIndex - 4);
				link = link.Substring(spaceIndex + 1).Trim(); // link now holds the verse reference

				// A missing project gives a warning instead of a navigation.
				linkScrText = ScrTextCollection.Find(projName, false, false);
				if (linkScrText == null)
				{
					Alert.Show(string.Format(projectNoInstalledStr, projName),
						Localizer.Str("LinkClickedEditHandler_2", "Paratext"),
						AlertButtons.Ok, AlertLevel.Warning, AlertDefaultButton.Button1, false);
					return false;
				}
			}

			return ParseVerseRef(linkScrText, link, out linkVerseRef);
		}

		private bool ParseOldStyleLink(string link, out ScrText linkScrText, out VerseRef linkVerseRef)
		{
			linkScrText = null;
			linkVerseRef = new VerseRef();

			var parts = link.Split('.');

			// Valid counts: 1 is a project, 3 is book.chapter.verse, 4 is
			// project.book.chapter.verse.
			if (parts.Length == 0 || parts.Length == 2 || parts.Length > 4)
			{
				Alert.Show(Localizer.Str("LinkClickedEditHandler_3",
					"Project link format must be 'Project', 'Book.Chapter.Verse', or 'Project.Book.Chapter.Verse'"),
					Localizer.Str("LinkClickedEditHandler_4", "Paratext"),
					AlertButtons.Ok, AlertLevel.Warning, AlertDefaultButton.Button1, false);
				return false;
			}

			if (parts.Length == 1 || parts.Length == 4)
			{
				// We have project specified.
				linkScrText = ScrTextCollection.Find(parts[0], false, false);

				if (linkScrText == null)
				{
					Alert.Show(string.Format(projectNoInstalledStr, parts[0]),
						Localizer.Str("LinkClickedEditHandler_5", "Paratext"),
						AlertButtons.Ok, AlertLevel.Warning, AlertDefaultButton.Button1, false);
					return false;
				}
			}

			if (parts.Length == 3 || parts.Length == 4)
			{
				// Rebuilds "GEN.1.1" as "GEN 1:1" from the last three parts.
				var verse = parts[parts.Length - 3] + " " + parts[parts.Length - 2] + ":" + parts[parts.Length - 1];
				if (!ParseVerseRef(linkScrText, verse, out linkVerseRef))
					return false;
			}
			// A project-only link succeeds with an empty verse reference.
			return true;
		}

		private bool ParseVerseRef(ScrText linkScrText, string verseRefText, out VerseRef linkVerseRef)
		{
			linkVerseRef = new VerseRef();
			// Uses the linked project's versification, else the current one.
			linkVerseRef.Versification = linkScrText?.Settings.Versification ?? context.ScriptureText.Settings.Versification;
			try
			{
				linkVerseRef.Parse(verseRefText);
			}
			catch (Exception ex)
			{
				Alert.Show(ex.Message, Localizer.Str("LinkClickedEditHandler_6", "Paratext"),
					AlertButtons.Ok, AlertLevel.Warning, AlertDefaultButton.Button1, false);
				return false;
			}
			if (!linkVerseRef.Valid)
			{
				Alert.Show(string.Format(Localizer.Str("LinkClickedEditHandler_7", "Invalid reference: {0}"), verseRefText),
					Localizer.Str("LinkClickedEditHandler_8", "Paratext"),
					AlertButtons.Ok, AlertLevel.Warning, AlertDefaultButton.Button1, false);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Get \ref or \fig link associated with the passed element
		/// </summary>
		/// <param name="elem"></param>
		/// <returns></returns>
		private string GetLink(IHTMLElement elem)
		{
			var node = elem as IHTMLDOMNode;
			if (node == null || !node.hasChildNodes())
				return null;

			var child = node.childNodes.item(0) as IHTMLDOMNode;
			if (child == null || child.nodeValue == null)
				return null;

			var link = child.nodeValue.ToString();

			// we need to test for old URL string format, where link: part does not exist
			return link.StartsWith(LinkStart, StringComparison.Ordinal) ? link : TryToCreateLinkFromNodeValue(link);
		}

		/// <summary>
		/// Check if link is old style or null
		/// </summary>
		/// <param name="nodeValue"></param>
		/// <returns>a link or null</returns>
		protected string TryToCreateLinkFromNodeValue(string nodeValue)
		{
			// Node values of the form "text|fig:..." or "text|prj:..." are upgraded to "link:"
			// links.
			var parts = nodeValue.Split('|');
			if (parts.Length != 2)
				return null;

			if (parts[1].StartsWith(figLinkPrefixStr, StringComparison.Ordinal))
				return LinkStart + parts[1];

			if (parts[1].StartsWith(prjLinkPrefixStr, StringComparison.Ordinal))
				return @"link:ref:" + parts[1];

			return null;
		}

		/// <summary>
		/// Get the link from the HTML 'href' attribute.
		/// </summary>
		/// <param name="elem"></param>
		/// <returns>Absolute or relative link</returns>
		private string GetLinkFromHref(IHTMLElement elem)
		{
			// A missing href attribute is reported as DBNull, not null.
			var href = elem.GetAttribute("href", 0);
			if (href == DBNull.Value)
				return null;

			var hrefStart = ((string)href).IndexOf(LinkStart, StringComparison.Ordinal);
			if (hrefStart == -1)
				return null;

			// Keeps only the part from "link:" onward, so any prefix on the href is dropped.
			return ((string)href).Substring(hrefStart);
		}
	}

	public class LinkClickedEventArgs : EventArgs
	{
		public readonly ScrText ScrText;
		public readonly VerseRef VerseRef;
		public readonly string RawArg;
		public readonly IHTMLElement SrcElement;

		public LinkClickedEventArgs(ScrText scrText, VerseRef verseRef)
		{
			ScrText = scrText;
			VerseRef = verseRef;
			RawArg = string.Empty;
		}

		public LinkClickedEventArgs(string args, IHTMLElement srcElement)
		{
			RawArg = args;
			SrcElement = srcElement;
			ScrText = null;
			VerseRef = new VerseRef();
		}
	}
}
