/*
 * Shows one encyclopedia article in an HTML editor control placed in the parent tab, and acts on
 * the clicks and keys made inside it. LoadArticle builds the page from embedded CSS and article
 * HTML from MarbleDataAccess, with theme tokens replaced, then injects script that reports user
 * actions by navigating to marker targets. BeforeNavigate catches those targets: close removes the
 * editor, goto moves the form to a verse, seealso loads another article, and launchViewer opens a
 * MediaViewer. GetBody stores the shown item in displayItem, which GetImageIdsInScope later reads,
 * so an article must be loaded before image lookups. RemoveViewer and RedrawContent keep the
 * tracked mediaViewer in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Themes;
using quavitra;
using PtxUtils;
using SIL.Scripture;
using StringUtils = PtxUtils.StringUtils;

namespace Paratext.Marble
{
    /// <summary>
    /// ArticleViewer class. Handles the viewing of media and also handles clicks on 'see also' links 
    /// in media text, scripture references in media text, and the keyboard to navigate media.
    /// </summary>
    public class ArticleViewer : MediaViewerParent
    {
        /// <summary>
        /// Script for the close button and Escape key; navigating to a close.php target makes
        /// BeforeNavigate remove the editor.
        /// </summary>
        public const string CloseFunction =  "function closeWindow() { location.href = 'http://somehost.com/close.php?'; return false; }\n\n";

        /// <summary>
        /// Close button markup; the parenthesized image tokens end up in the body that GetBody
        /// passes through Theme.Current.ReplaceTokens.
        /// </summary>
        public const string closeOverlay =
            "<img id='closeButton' src='(image:close_button_32h)' onclick=\"closeWindow()\" "
                + "onmouseover=\"this.src='(image:close_button_32h_mouseover)';\" "
                + "onmouseout=\"this.src='(image:close_button_32h)';\"/>";

        private readonly ScrText scrText;
        /// <summary>
        /// Set as an out value each time GetBody runs; stays null until the first LoadArticle, and
        /// GetImageIdsInScope reads it.
        /// </summary>
        private EncyclopediaTab.EncyclopediaDisplayItem displayItem;
        private readonly HtmlEditorAdaptor htmlEditor;
        private readonly EncyclopediaTab parentTab;
        /// <summary>
        /// Cache for the JavaScript property, filled on first read.
        /// </summary>
        private string javaScript;
        /// <summary>
        /// Last viewer opened from a launchViewer click; RemoveViewer sets it back to null when its
        /// editor is removed.
        /// </summary>
        private MediaViewer mediaViewer;

        /// <summary>
        /// Appends the image id to the launchViewer.php target, which BeforeNavigate reads back as
        /// the query part.
        /// </summary>
        private readonly string LaunchViewerFunction =
            "function launchViewer(imageId) { location.href = 'http://somehost.com/launchViewer.php?' + imageId;return false; }\n\n";

        /// <summary>
        /// Key codes 37 (left arrow), 39 (right arrow) and 27 (Escape) become navigations to prev,
        /// next and close targets. The handler goes on articleDiv, which then takes focus, so this
        /// must run after a page with that div is loaded.
        /// </summary>
        private const string KeyDownFunction = "processKeyDown = function(event) { " +
                                             "  if (event.keyCode == 37)  { location.href = 'http://somehost.com/prev.php?'; } " +
                                             "  if (event.keyCode == 39)  { location.href = 'http://somehost.com/next.php?'; } " +
                                             "  if (event.keyCode == 27)  { location.href = 'http://somehost.com/close.php?'; } " +
                                             "};\n\n" +
                                             "document.getElementById(\"articleDiv\").onkeydown=processKeyDown;\n\n" +
                                             "document.getElementById(\"articleDiv\").focus();\n\n";

        #region Construction

        /// <summary>
        /// ArticleViewer constructor.
        /// </summary>
        /// <param name="scrText">Current scriptureText.</param>
        /// <param name="tab">Tab object that keeps track of the view open.</param>
        public ArticleViewer(ScrText scrText, EncyclopediaTab tab)
        {
            this.scrText = scrText;
            parentTab = tab;
            // Script and active content are turned on because the page relies on injected
            // JavaScript and on navigation events to report clicks.
            htmlEditor = new FirefoxHtmlEditorAdaptorWithoutWsPreWrap();
            htmlEditor.IsActivationEnabled = true;
            htmlEditor.IsActiveContentEnabled = true;
            htmlEditor.Dock = DockStyle.Fill;
            htmlEditor.Margin = new Padding(5);
            htmlEditor.AutoScroll = false;
            htmlEditor.HorizontalScroll.Enabled = false;
            // Every link click and script navigation in the page passes through this handler.
            htmlEditor.BeforeNavigate += BeforeNavigate;
            parentTab.Controls.Add(htmlEditor);
            // Brought to the front so the article covers the tab's other controls.
            htmlEditor.BringToFront();
        }

        #endregion

        #region Events

        private void BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            MarbleForm form = parentTab.MarbleForm;
            string parsedUrl;
            // Checked on its own, outside the if/else chain below, so removing the editor does not
            // stop the other targets from being tested.
            if (StringUtils.ParseUrl(e.Target, @"close.php", out parsedUrl))
            {
                parentTab.Controls.Remove(htmlEditor);
            }

            if (StringUtils.ParseUrl(e.Target, @"goto", out parsedUrl))
            {
                // The parsed reference still holds escaped spaces; for example "GEN%201:1" becomes
                // "GEN 1:1" before VerseRef.Parse.
                const string correctSpace = "%20";

                // Without a Marble form there is nowhere to send a reference or load from, so the
                // click is ignored.
                if (form == null)
                    return;

                var rtfRefStr = parsedUrl.Replace(correctSpace, " "); // Jump is spaced wrong.
                var rtfVref = default(VerseRef);
                rtfVref.Parse(rtfRefStr);
                form.Reference = rtfVref;
            }
            else if (StringUtils.ParseUrl(e.Target, @"seealso", out parsedUrl))
            {
                if (form == null)
                    return;

                LoadArticle(parsedUrl);
            }
            else if (StringUtils.ParseUrl(e.Target, @"launchViewer.php", out parsedUrl))
            {
                mediaViewer = new MediaViewer(this);
                // The query is unescaped and split on commas; for "a%2Cb" the ids are "a" and "b",
                // and only "a" is loaded, at index 0.
                var imageIds = Uri.UnescapeDataString(parsedUrl).Split(new[] { ',' });
                mediaViewer.LoadImage(imageIds[0], 0, false);
            }
        }

        #endregion

        #region Public Methods
        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the parent marble form associated with this media viewer
        /// </summary>
        /// ------------------------------------------------------------------------------------
        public MarbleForm MarbleForm
        {
            get { return parentTab.MarbleForm; }
        }

        ///<summary/>
        public HtmlEditorAdaptor Viewer
        {
            get { return htmlEditor; }
        }

        ///<summary/>
        public void LoadArticle(string articleId)
        {
            // The CSS sits inside an HTML comment within the style tag, and the body is marked not
            // editable so the article reads as a page.
            var html =
                "<html>\r\n<head>\t\r\n\t<style type=\"text/css\">\r\n\t\t<!-- " + GetCSS() +
                " -->\r\n\t</style>\r\n</head>\r\n<body contentEditable=\"false\">\r\n" + GetBody(articleId) +
                "\r\n</body>\r\n</html>";
            htmlEditor.LoadDocument(html);
            htmlEditor.Focus();
            // The injected script looks up articleDiv, so it is run through Perform after
            // LoadDocument instead of being embedded in the HTML.
            htmlEditor.Perform(() =>
            {
                htmlEditor.ExecuteJavascript(CloseFunction + LaunchViewerFunction + KeyDownFunction);
            });
        }

        /// <summary>
        /// Adds a viewer to the parent tab.
        /// </summary>
        public void AddViewer(HtmlEditorAdaptor htmlEditor)
        {
            parentTab.AddViewer(htmlEditor);
        }

        /// <summary>
        /// Removes a viewer from the parent tab.
        /// </summary>
        public void RemoveViewer(HtmlEditorAdaptor htmlEditor)
        {
            parentTab.RemoveViewer(htmlEditor);
            // Drops the reference only when the removed editor belongs to the tracked media
            // viewer, so RedrawContent does not reload an image in a viewer that is gone.
            if (mediaViewer != null && htmlEditor == mediaViewer.Viewer)
                mediaViewer = null;
        }

        ///<summary/>
        public int GetHeight()
        {
            return parentTab.GetHeight();
        }

        ///<summary/>
        public int GetWidth()
        {
            return parentTab.GetWidth();
        }

        /// <summary>
        /// Redraws the content.
        /// </summary>
        public void RedrawContent()
        {
            htmlEditor.Refresh();
            // The media viewer, if one is open, reloads its image together with the article.
            if (mediaViewer != null)
                mediaViewer.ReloadImage();
        }
        #endregion
 
        #region Private Methods

        /// <summary>
        /// Builds the javascript that is to be included at the end of the body portion of the HTML 
        /// as a string that can be included as part of the HTML output.
        /// </summary>
        private string JavaScript
        {
            get
            {
                if (javaScript == null)
                {
                        // The resource name is resolved relative to this type's namespace, and the
                        // text is read only once per instance.
                        using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "Marble.js"))
                        javaScript = new StreamReader(s).ReadToEnd();
                }
                return javaScript;
            }
        }
        
        /// <summary>
        /// Makes the IFrame body.
        /// </summary>
        private string GetBody(string articleId)
        {
            var body = new StringBuilder();
            // Fills displayItem as a side effect; the close overlay is added after the article
            // inside the same focusable div.
            body.Append($"<div id='articleDiv' tabindex='1' style='width: 100%;'>{GetArticleHtml(scrText, articleId, out displayItem)}{closeOverlay}</div>");
            return Theme.Current.ReplaceTokens(body.ToString(), true);
        }
        
        /// <summary>
        /// Reads the stylesheet from the assembly on every call and replaces its theme tokens.
        /// </summary>
        internal static string GetCSS()
        {
            // Get the CSS to render the pictures in.
            return Theme.Current.ReplaceTokens(new StreamReader
                (Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    "Paratext.Marble.MediaViewer.css")).ReadToEnd(), true);
        }

        /// <summary>
        /// Gets the article HTML.
        /// </summary>
        /// <returns>The HTML to render the specified article.</returns>
        public static string GetArticleHtml(ScrText enhancedResource, string id, out EncyclopediaTab.EncyclopediaDisplayItem itemToDisplay)
        {
            // Starts as an empty item, and that empty item is what the caller gets when no entry
            // matches.
            itemToDisplay = new EncyclopediaTab.EncyclopediaDisplayItem("", "", "", "", 0, 0,null);


            var entries = MarbleDataAccess.Default.GetEncyclopediaEntry(id, enhancedResource.Language.Id);
            if (entries.Any())
            {
                // The collection is the id's text before its first colon, so "abc:12" gives "abc";
                // an id with no colon gives IndexOf -1 and Substring throws.
                itemToDisplay.Collection = id.Substring(0, id.IndexOf(':'));
                itemToDisplay.Entries.Add(entries.FirstOrDefault());
                    // There will only be one entry, because there is no need to scroll down in the viewer.
                itemToDisplay.ImageIds.AddRange(EncyclopediaTab.GetImageIdsInEntry(itemToDisplay.Entries[0],
                    itemToDisplay.Collection));

                // The article text is wrapped in an expanded articles div, then theme tokens are
                // replaced in the result.
                var viewer = new StringBuilder();
                viewer.Append("<div class='articles expanded'>");
                viewer.Append(EncyclopediaTab.GetArticleText(itemToDisplay, enhancedResource));
                viewer.Append("</div>");

                return Theme.Current.ReplaceTokens(viewer.ToString(), true);
            }

            // No entry for this id and language gives an empty page body and an item with no image
            // ids.
            return "";
        }
        #endregion

        /// <summary>
        /// Returns a single list holding every image id of the shown item when currImageId is among
        /// them, or an empty outer list when it is not. It sets the viewer's index to the matching
        /// position; with ids a, b, c and current id b, the index is 1 and the result is [[a, b,
        /// c]]. With duplicates the last match sets the index.
        /// </summary>
        public List<List<string>> GetImageIdsInScope(int parentDisplayIndex, string currImageId,
            MediaViewer viewer)
        {
            var imagesList = new List<List<string>>();
            var imageIndex = -1;
            var displayMe = false;
            // Find image IDs in the current entry.
            var imageIdList = new List<string>();
            foreach (var id in displayItem.ImageIds)
            {
                imageIndex++;
                imageIdList.Add(id);
                if (id.Equals(currImageId))
                {
                    displayMe = true;
                    viewer.SetImageIndex(imageIndex);
                }
            }
            if (displayMe) 
                imagesList.Add(imageIdList);
            return imagesList;
        }
    }
}
