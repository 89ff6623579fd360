/*
 * Shows the semantic domain hierarchy as a collapsible HTML tree in an embedded HTML editor docked
 * inside a DictionaryTab. ShowDomain builds a breadcrumb header and a nested list from the root
 * domains, and leaves the chosen domain's ancestor chain expanded. It puts that into the htmlBase
 * template, resolves theme tokens and loads the page. It then injects a closeWindow function and
 * scrolls to the chosen domain. Clicks on pseudo-links are caught in BeforeNavigate, which closes
 * the overlay, opens the article viewer for a domain, or calls ShowDomain again for a category.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using quavitra;
using NetLoc;
using PtxUtils;
using Paratext.Data;
using Paratext.Data.Themes;

namespace Paratext.Marble
{
	/// <summary>
	/// Graphic view of the Semantic Domains set.
	/// </summary>
	public class SemanticDomainViewer
	{
		/// <summary>
		/// Supplies the current project's language and handles closing the overlay and launching
		/// the article viewer.
		/// </summary>
		private readonly DictionaryTab parentTab;
		private readonly quavitra.HtmlEditorAdaptor htmlEditor;

		/// <summary>
		/// The source of root domains for the tree and of lookups for displaycat links. ShowDomain
		/// requires it to be non-null.
		/// </summary>
		private readonly SemanticDomains domains;
		/// <summary>
		/// BODY_TEXT is replaced with the generated markup. The (color:...) and (image:...) tokens
		/// are resolved later by Theme.Current.ReplaceTokens. The script toggles the .active class
		/// on a caret's nested list and flips caret-down, which rotates the marker 90 degrees.
		/// </summary>
		private const string htmlBase = @"<html>
    <head>
      <title></title>
      <style type=""text/css"">
        body {
          font-size: 0.75rem; /* 12px */
          font-family: 'Arial';
        }
        ul, #semanticUL {
          list-style-type: none;
        }
        ul {
	      padding-left: 15px;
	      /*margin-left: 5px;*/
        }
        #myUL {
          margin: 0;
          padding: 0;
        }
        .unused {
          color: (color:text_disabled);
        }
        .caret {
          cursor: pointer;
          -moz-user-select: none; /* Firefox 2+ */
          user-select: none;
        }
        .caret::before {
          font-size: 0.65rem;
          content: ""\25B6"";
          color: (color:text_normal);
          display: inline-block;
          margin-right: 6px;
        }
        .caret-down::before {
          transform: rotate(90deg);  
        }
        .indent {
          padding-left: 25px;
        }
        .nochild {
          padding-left: 15px;
        }
        .nested {
          display: none;
        }
        .active {
          display: block;
        }
        #closeButton {
          float: right;
          padding: 3px 3px 4px 3px;
        }
        a {
          color: (color:text_link);
          text-decoration: none;
        }
        .overlayHdr {
          border-bottom: 1px solid (color: background_window);
        }
        .triangle {
            background-repeat: no-repeat;
            background-position: center;
	        padding-right: 6px;
            padding-left: 6px;
            background-image: url(""(image:triangle_right)"");
        }
      </style>
    </head>
    <body>
      BODY_TEXT

      <script>
        var toggler = document.getElementsByClassName('caret');
        var i;
        for (i = 0; i < toggler.length; i++) {
          toggler[i].addEventListener('click', function() {
            this.parentElement.querySelector('.nested').classList.toggle('active');
            this.classList.toggle('caret-down');
          });
        }
      </script>
    </body>
  </html>
";
		
		#region constructor and related methods

		/// <summary>
		/// Creates the viewer and adds its HTML control to the given tab.
		/// </summary>
		public SemanticDomainViewer(DictionaryTab tab, SemanticDomains domains)
		{
			parentTab = tab;
			this.domains = domains;
			// This is the only editor instance. ShowDomain reloads it with a new document each
			// time.
			htmlEditor = new FirefoxHtmlEditorAdaptorWithoutWsPreWrap();

			htmlEditor.IsActivationEnabled = true;
			htmlEditor.IsActiveContentEnabled = true;
			htmlEditor.Dock = DockStyle.Fill;
			htmlEditor.Margin = new Padding(5, 5, 5, 5);
			htmlEditor.AutoScroll = false;
			htmlEditor.HorizontalScroll.Enabled = false;

			// Setup navigation handling
			htmlEditor.BeforeNavigate += BeforeNavigate;
			// Used only for the Shift plus right-click menu.
			htmlEditor.HtmlEvent += HtmlEvent;

			// Setup components
			tab.Controls.Add(htmlEditor);
			// Moves the control to the top of the tab's z-order so it covers the sibling controls
			// already there.
			htmlEditor.BringToFront();
		}

		/// <summary>
		/// Public access to the internal Adaptor
		/// </summary>
		public HtmlEditorAdaptor HtmlEditor => htmlEditor;

		#endregion
		
		/// <summary>
		/// Show a word domain
		/// </summary>
		/// <param name="chosenDomain">Semantic domain to display.</param>
		public void ShowDomain(SemanticDomain chosenDomain)
		{
			if (chosenDomain == null)
				throw new ArgumentNullException("chosenDomain");

			// Make the html entries
			var strBldr = new StringBuilder();

			// close button
			strBldr.Append(@"<img id='closeButton' src='(image:close_button_32h)' onclick=""closeWindow()"" onmouseover=""this.src='(image:close_button_32h_mouseover)';"" onmouseout=""this.src='(image:close_button_32h)';""/>");

			// Display names are chosen in the current project's language.
			var languageId = parentTab.MarbleForm.CurrentScrText.Settings.LanguageID.Id;

			// location header
			AddLocationHeader(strBldr, chosenDomain, languageId, false);

			// The id matches the CSS rule that removes the list bullets.
			strBldr.Append(@"<ul id='semanticUL'>");
			// Add category items
			foreach (var domain in domains.GetRootDomains())
				AddDomain(strBldr, domain, languageId, chosenDomain);
			strBldr.Append("</ul>");

			// Create complete document HTML
			var documentHtml = htmlBase.Replace("BODY_TEXT", strBldr.ToString());
			// Runs after the body has been inserted, so the image tokens in the generated markup
			// are resolved along with the ones in the style sheet.
			documentHtml = Theme.Current.ReplaceTokens(documentHtml, true);
			htmlEditor.LoadDocument(documentHtml);
			// closeWindow is not part of htmlBase. Its navigation to a close.php URL is caught by
			// BeforeNavigate, which closes the overlay.
			htmlEditor.Perform(() =>
			{
				// Create a "close" javascript function to enable clicking on the close button in the upper right corner of the overlay
				htmlEditor.ExecuteJavascript("function closeWindow() { location.href = 'http://somehost.com/close.php?'; return false; }\n\n");
			});

			// Scroll the window to the currently chosen domain
			htmlEditor.Perform(() =>
			{
				// Element ids are the DomainId values written by AddDomain. If there is no match
				// the scroll is skipped, and false aligns the element to the bottom of the view.
				var domainElement = htmlEditor.DocumentHTML.GetElementByID(chosenDomain.DomainId);
				domainElement?.scrollIntoView(false);
			});
		}

		/// <summary>
		/// Writes a breadcrumb path. ShowDomain passes false for addCloseButton because it already
		/// writes its own close image. With a null activeDomain only an empty header span is
		/// written.
		/// </summary>
		internal static void AddLocationHeader(StringBuilder strBldr, SemanticDomain activeDomain, string languageId, bool addCloseButton)
		{
			// Header
			strBldr.Append(@"<span class='overlayHdr'>");

			// X
			if (addCloseButton)
			{
				strBldr.Append(@"<span class='leaveDomain' onclick='closeWindow()'>&nbsp;</span>&nbsp;&nbsp;");
			}

			if (activeDomain != null)
			{
				SemanticDomain domain;

				// Walks Parent links up to the root, inserting each one at the front. A domain C
				// with parent B and grandparent A gives [A, B, C].
				var ancestry = new List<SemanticDomain>();
				domain = activeDomain;
				do
				{
					ancestry.Insert(0, domain);
					domain = domain.Parent;
				} while (domain != null);

				// Root domain
				strBldr.Append(@"<span class='domainInPath'><a href='displaycat:'>&nbsp;&nbsp;/&nbsp;&nbsp;<span class='triangle'>&nbsp;</span></a></span>");
				for (int i = 0; i < ancestry.Count; i++)
				{
					domain = ancestry[i];
					// The separator triangle goes after every crumb except the last.
					var last = (i == (ancestry.Count - 1));
					strBldr.Append(@"<span class='domainInPath'>");
					// Only domains with subdomains link back to the category view, since a leaf
					// has nothing to expand.
					if (domain.HasSubDomains)
						strBldr.Append(@"<a href='displaycat:" + domain.DomainId + @"'>");
					// Display name
					strBldr.Append(GetDomainName(domain, languageId));
					if (!last)
						strBldr.Append(@"<span class='triangle'>&nbsp;</span>");
					if (domain.HasSubDomains)
						strBldr.Append("</a>");
					strBldr.Append("</span>");
				}
			}
			strBldr.Append("</span>");
		}
		
		/// <summary>
		/// Writes one list item and recurses into its subdomains, so the markup mirrors the whole
		/// tree. Leaves get the nochild indent, and leaves without entries also get unused, which
		/// greys them out.
		/// </summary>
		private static void AddDomain(StringBuilder bldr, SemanticDomain domain, string languageId, SemanticDomain chosenDomain)
		{
			if (domain.HasSubDomains)
				bldr.Append(@"<li>");
			else
				bldr.Append(@"<li class='nochild " + (domain.HasEntries ? "" : "unused") + @"'>");
			
			// Domain
			var selected = PartOfChosenDomain(domain, chosenDomain);
			// Only parents get a caret. The chosen domain and its ancestors start with the caret
			// turned down, matching their nested list being active.
			var style = domain.HasSubDomains ? (selected ? @"caret caret-down" : @"caret") : @"";
			// This id is the target of the scroll in ShowDomain.
			bldr.Append(@"<span id='" + domain.DomainId + @"' class='" + style + @"'>");
			// Link
			if (domain.HasEntries)
				bldr.Append(@"<a href='displaydomain:" + domain.DomainId + @"'>");

			// Display id
			bldr.Append(domain.Prefix).Append(@". ");
			// Display name
			bldr.Append(GetDomainName(domain, languageId));
			// The anchor is opened and closed under the same HasEntries test, so the markup stays
			// balanced.
			if (domain.HasEntries)
				bldr.Append(@"</a>");
			bldr.Append(@"</span>");

			if (domain.HasSubDomains)
			{
				// Lists outside the chosen path start hidden until their caret is clicked.
				bldr.Append(@"<ul class='nested " + (selected ? "active" : "") + @"'>");
				foreach (var subDomain in domain.GetSubDomains())
					AddDomain(bldr, subDomain, languageId, chosenDomain);
				bldr.Append(@"</ul>");
			}

			// End entry
			bldr.Append("</li>");
		}

		/// <summary>
		/// Appends the range in parentheses only when it is non-empty, so a name N with range R
		/// shows as "N (R)".
		/// </summary>
		private static string GetDomainName(SemanticDomain domain, string languageId)
		{
			var result = domain.GetDisplayName(languageId);
			var range = domain.DomainRange;
			if (!string.IsNullOrEmpty(range))
				result += " (" + range + ")";

			return result;
		}

		/// <summary>
		/// Walks up from chosen through its parents and is true only if domain is the same object
		/// as chosen or one of its ancestors. A null chosen gives false.
		/// </summary>
		private static bool PartOfChosenDomain(SemanticDomain domain, SemanticDomain chosenDomain)
		{
			while (chosenDomain != null && !ReferenceEquals(chosenDomain, domain))
				chosenDomain = chosenDomain.Parent;

			return chosenDomain != null;
		}

		/// <summary>
		/// Handle context menu "Open in External Browser"
		/// </summary>
		private void HtmlEvent(object s, HtmlEventArgs e)
		{
			// Context menu event.
			if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey)
				HtmlForm.ShowOpenInBrowserMenu(htmlEditor);
		}

		/// <summary>
		/// Catch hyperlinks, and psuedo-hyperlinks for actions, and handle them.  We
		/// do not want the browser handling these as these are not actual file names or URLs.
		/// </summary>
		/// <param name="s">The HtmlEditorAdaptor that sent this event.</param>
		/// <param name="e">The navigation event arguments,</param>
		private void BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			string value;
			// Close the overlay
			if (StringUtils.ParseUrl(e.Target, "close.php", out value))
			{
				// The close.php test comes first, so the close button is handled before any other
				// link prefix.
				parentTab.CloseOverlay();
			}
			// Display a domain
			else if (StringUtils.ParseUrl(e.Target, "displaydomain", out value))
			{
				// The overlay is closed before the article viewer opens. The domain id is passed
				// with ":dictionary" appended.
				parentTab.CloseOverlay();
				// Launch the Article Viewer
				parentTab.LaunchArticleViewer(value + ":dictionary");
			}
			// Display a category
			else if (StringUtils.ParseUrl(e.Target, "displaycat", out value))
			{
				// An unknown id leaves the view unchanged. A known one rebuilds the whole page
				// around that domain.
				var domain = domains?.GetDomain(value);
				if (domain != null)
				{
					ShowDomain(domain);
				}
			}
		}
	}
}
