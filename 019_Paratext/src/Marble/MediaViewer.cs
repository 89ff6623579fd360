/*
 * Shows one Marble image or online video inside an HTML editor that is added to a parent tab, and
 * lets the user step through related media with previous, next and close controls. Each load
 * builds a full HTML5 page from a base template plus CSS and JavaScript read from embedded
 * resources. Clicks in the page arrive as navigation events whose targets are matched against
 * close.php, prev.php and next.php. Paging uses a cursor of two indexes into a list of image-id
 * lists that is fetched lazily from the parent tab. The static helpers turn image metadata into
 * the title and hover text placed in the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using NetLoc;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using PtxUtils;

using quavitra;

using Adaptor;
using System.Linq;


namespace Paratext.Marble 
{
	public class MediaViewer
	{
		#region Public Functions
		public MediaViewer(MediaViewerParent tab)
		{
			// Kept for the lifetime of the viewer, because layout sizes, the language ID and the
			// list of image ids all come from it.
			parentTab = tab;

			htmlEditor = new FirefoxHtmlEditorAdaptorWithoutWsPreWrap();
			htmlEditor = new HtmlEditorAdaptorWithoutWsPreWrap(new FirefoxHtmlEditorOptions { WhiteSpacePreWrap = false });

			// Set HTML editor height to full height of tab
			htmlEditor.Dock = DockStyle.Fill;
			// With Dock set to Fill, a zero margin lets the page cover the whole tab area.
			htmlEditor.Margin = new Padding(0);

			//add event handlers
			htmlEditor.BeforeNavigate += BeforeNavigate;

			//add the editor to the tab control
			parentTab.AddViewer(htmlEditor);
			// Puts the editor on top of its sibling controls in the z-order, so it lies over
			// whatever the tab already shows.
			htmlEditor.BringToFront();
		}

		public HtmlEditorAdaptor Viewer
		{
			get { return htmlEditor; }
		}

		/// <summary>
		/// This property uses the desired languages (including the English fallback) to retrieve the image's
		/// best definition, since each image may have a variable number of titles and descriptions in different languages.
		/// 
		/// Used for the “alt/title” attribute of the HTML local media image viewer.
		/// </summary>
		public static string GetImageTitle(MarbleImageData.BibleImage metadata, MediaViewerParent parent, bool includeDescription = false)
		{
			// With no metadata the title is empty, while a definition that can't be found gives
			// "-?-" instead.
			if (metadata == null)
				return "";

			string title = "-?-";

			MarbleImageData.ImageDefinition definition = metadata
				.GetBestDefinition(parent.MarbleForm.ScriptureText.Settings.LanguageID.Id);

			if (definition != null)
			{
				title = definition.Title;

				// Cleanup only on a Maps tab; for example "12.3 Jerusalem.jpg" loses ".jpg", the
				// regex strips "12.3" (its class also matches a literal pipe) and TrimStart leaves
				// "Jerusalem".
				if (parent.MarbleForm.ActiveTab is MediaTab
				    && ((MediaTab)parent.MarbleForm.ActiveTab).TabType == MediaTab.MediaTabType.Maps) {
					// remove the file extension
					if (title.EndsWith(".jpg")) {
						title = title.Substring(0, title.Length - 4);
					}
					// if the title begins with a number that has periods in it (to identify subfolders), remove that part, since it is not user friendly
					title = System.Text.RegularExpressions.Regex.Replace(title, "^[0-9|\\.]*", "").TrimStart();
				}
				
				//add the description to the title
				if ( includeDescription && !string.IsNullOrEmpty( definition.Description ) && !definition.Title.Equals( definition.Description, StringComparison.OrdinalIgnoreCase ) )
					title = title + ": " + definition.Description;
			}

			return title;
		}

		/// <summary>
		/// This property uses the desired languages (including the English fallback) to retrieve the image's
		/// best definition, since each image may have a variable number of titles and descriptions in different languages.
		/// 
		/// Used for the “title” attribute of the HTML local media image viewer's image <div> container, to produce
		/// the hover tooltip. (Compare with the “title” attribute on the inner <div> that holds the actual image, with contains
		/// just the image title, and doesn't have a hover tooltip.)
		/// </summary>
		public static string GetImageTooltip(MarbleImageData.BibleImage metadata, MediaViewerParent parent)
		{
			if (metadata == null)
				return "";

			StringBuilder tooltip = new StringBuilder();

			// Chooses the definition through Localizer.GetBestLocalization, keyed on each
			// definition's LanguageCode, rather than through GetBestDefinition as GetImageTitle
			// does.
			MarbleImageData.ImageDefinition definition = Localizer.GetBestLocalization(
				metadata.Definitions,
				parent.MarbleForm.ScriptureText.Settings.LanguageID.Id,
				d => d.LanguageCode );
			if (definition != null) {
				// The image title hover text includes three lines, separated by blank lines:
				// 1) Image title (and sometimes also a long description, if it's not just the same as the image title).
				// 2) The image file name from the PUG data set, in parentheses.
				// 3) The image’s copyright notice, sometimes highly detailed and run-on.
				tooltip.Append(EscapeQuotes(definition.Title)
					+ (String.IsNullOrEmpty(definition.Description) || definition.Title.Equals(definition.Description, StringComparison.OrdinalIgnoreCase)
						? ""
						: ": " + EscapeQuotes(definition.Description))
					+ "\r\n");

				tooltip.Append("(" + metadata.FileName + ")\r\n");

				tooltip.Append(EscapeQuotes(replaceStyleRegex.Replace(metadata.Copyright ?? "", "")));
			}

			return tooltip.ToString();
		}
		#endregion

		#region Private Functions
		/// <summary>
		/// Each page control leads to one of three pseudo-URLs; a target that matches none of them
		/// is not acted on here.
		/// </summary>
		private void BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			string actionUrl;

			//closes the image viewer
			if ( StringUtils.ParseUrl( e.Target, "close.php", out actionUrl ) )
			{
				// After this the editor is gone from the tab and disposed, so this viewer should
				// not be asked to load again.
				parentTab.RemoveViewer( htmlEditor );
				htmlEditor.Dispose();
			}
			//shows the previous image
			else if ( StringUtils.ParseUrl( e.Target, "prev.php", out actionUrl ) )
			{
				if (IsFirstImage() == false) {
					// GetPrevImageId moves the cursor before LoadImage runs, so the new
					// parentDisplayIndex is what gets passed in; showControls true marks the
					// picture div active.
					LoadImage( GetPrevImageId(), parentDisplayIndex, true );
				}
			}

			//shows the next image
			else if ( StringUtils.ParseUrl( e.Target, "next.php", out actionUrl ) )
			{
				if (IsLastImage() == false) {
					LoadImage(GetNextImageId(), parentDisplayIndex, true );
				}
			}
		}

		/// <summary>
		/// Sets only the position within the current parent item; LoadImage leaves imageIndex
		/// alone, so callers set it before loading.
		/// </summary>
		public void SetImageIndex(int index) {
			imageIndex = index;
		}

		public void ReloadImage() {
			// Does nothing before the first LoadImage, and skips videos, which are marked by the
			// "onlineMedia" path.
			if (currImageId != null && imageFullPath != "onlineMedia") {
				LoadImage(currImageId, parentDisplayIndex, false);
			}
		}

		public void LoadImage(string imageId, int displayIndex, bool showControls = false ) {
			currImageId = imageId;
			parentDisplayIndex = displayIndex;
			imageFullPath = null;
			// Ids of the form "Flora/Trees/Olive" are looked up as ("Flora", "Flora/Trees",
			// "Olive"); any part after the third is ignored.
			if ( imageId.StartsWith( "Realia/", StringComparison.InvariantCultureIgnoreCase )
				 || imageId.StartsWith( "Flora/", StringComparison.InvariantCultureIgnoreCase )
				 || imageId.StartsWith( "Fauna/", StringComparison.InvariantCultureIgnoreCase ) )
			{
				string[] parts = imageId.Split( '/' );
				if ( parts.Length > 2 ) 
					imageFullPath = MarbleDataAccess.Default.GetPathToFullImage( parts[0], parts[0] + "/" + parts[1], parts[2] );
			}
			// Used for every other id, and also when the three-part lookup gives null.
			if ( imageFullPath == null )
				imageFullPath = MarbleDataAccess.Default.GetPathToFullImage( imageId );

			// The data-access layer returns "onlineMedia" instead of a file path for media that
			// must be streamed.
			bool isVideo = imageFullPath == "onlineMedia";
			string body = isVideo ? GetVideoBody( imageId ) : GetBody( imageFullPath, showControls );
			string script = isVideo ? VideoJavaScript : JavaScript;

			string html = FormattedEditorControl.BaseHtml5
				.Replace( "{$CSS}", Css )
				.Replace( "{$PrintCss}", "" )
				.Replace( "<!-- body -->", body )
				.Replace( "<!-- {$Script} -->", script );

			if (isVideo) {
				// The base template must contain "</head>"; with IndexOf at -1, Substring would
				// throw.
				int index = html.IndexOf("</head>", StringComparison.OrdinalIgnoreCase);
				html = html.Substring(0, index) + GetVideoPlayerScriptAndCSS() + html.Substring(index);
			}
			htmlEditor.LoadDocument(html);
			htmlEditor.Focus();
		}

		/// <summary>
		/// Each disabled arrow keeps its greyed image but gets no onclick or hover handlers, so it
		/// can't trigger navigation.
		/// </summary>
		private string GetBody(string imageFullPath, bool showControls)
		{
			//Html5 body content
			StringBuilder bodyContent = new StringBuilder();

			string nextButtonImage = IsLastImage() ? "next_right_black_disabled" : "next_right_black";
			string nextButtonOnClick = IsLastImage() ? " " : " onclick=\"nextImage()\" ";
			string nextButtonOnHover = IsLastImage() ? " " : "onmouseover =\"this.src='(image:next_right_black_mouseover)';\" onmouseout=\"this.src='(image:next_right_black)';\"";
			string nextButton = "<img id='nextButton' src='(image:" + nextButtonImage + ")'" + nextButtonOnClick + nextButtonOnHover + "/>";
			string prevButtonImage = IsFirstImage() ? "prev_left_black_disabled" : "prev_left_black";
			string prevButtonOnClick = IsFirstImage() ? " " : " onclick=\"prevImage()\" ";
			string prevButtonOnHover = IsFirstImage() ? " " : "onmouseover =\"this.src='(image:prev_left_black_mouseover)';\" onmouseout=\"this.src='(image:prev_left_black)';\"";
			string prevButton = "<img id='prevButton' src='(image:" + prevButtonImage + ")'" + prevButtonOnClick + prevButtonOnHover + "/>";
			// Metadata is matched on the exact id; if none matches, imageData is null and both
			// title and tooltip come out empty.
			var imageData = MarbleDataAccess.Default.GetImageMetadata( currImageId ).FirstOrDefault( i => i.Id == currImageId );
			var activeClass = showControls ? " class='active' " : "";

			bodyContent.Append(
				"<div id='pictureDiv' "
				+ activeClass
				+ "tabindex='1' style='width: 100%; height: 100%;' onmousemove='MouseOnPicture()' onmouseleave='MouseLeftPicture()'>"
				+ string.Format("<canvas width='{0}' height='{1}'></canvas>",parentTab.GetWidth(),parentTab.GetHeight())	
				+ "<div id='titleContainer' title='" + GetImageTooltip(imageData, parentTab) + "'><div id='title'>"
				+ GetImageTitle( imageData, parentTab, includeDescription: true )
				+ "</div></div>"
				+ prevButton
				+ "<img id='closeButton' src='(image:close_button_32h)' onclick=\"closeWindow()\" title=\"Close image overlay\" onmouseover=\"this.src='(image:close_button_32h_mouseover)';\" onmouseout=\"this.src='(image:close_button_32h)';\"/>"
				+ nextButton
				+ "<img id='zoomOutButton' src='(image:zoom_out)' onclick=\"zoomOut()\" title=\"Zoom out (right-click, or mouse scroll)\" onmouseover=\"this.src='(image:zoom_out_mouseover)';\" onmouseout=\"this.src='(image:zoom_out)';\"/>"
				+ "<img id='zoomInButton' src='(image:zoom_in)' onclick=\"zoomIn()\" title=\"Zoom in (left-click, or mouse scroll)\" onmouseover=\"this.src='(image:zoom_in_mouseover)';\" onmouseout=\"this.src='(image:zoom_in)';\"/>"
				+ "<img id='hiddenimage' src=\"file:///" + imageFullPath + "\"/>"
				+ "</div>");

			// The "(image:name)" references are written as tokens, and the whole body goes through
			// the theme token replacement before it is returned.
			return Theme.Current.ReplaceTokens( bodyContent.ToString(), true );
		}

		private string GetVideoBody(string imageId) {
			//Html5 body content
			var imageData = MarbleDataAccess.Default.GetImageMetadata( currImageId ).FirstOrDefault( i => i.Id == currImageId );
			// Without metadata there is no URL to play, so the page body stays empty.
			if ( imageData == null )
				return "";
			StringBuilder bodyContent = new StringBuilder();

			string nextButtonImage = IsLastImage() ? "next_right_black_disabled" : "next_right_black";
			string nextButtonOnClick = IsLastImage() ? " " : " onclick=\"nextImage()\" ";
			string nextButtonOnHover = IsLastImage() ? " " : "onmouseover =\"this.src='(image:next_right_black_mouseover)';\" onmouseout=\"this.src='(image:next_right_black)';\"";
			string nextButton = "<img id='nextButton' src='(image:" + nextButtonImage + ")'" + nextButtonOnClick + nextButtonOnHover + "/>";
			string prevButtonImage = IsFirstImage() ? "prev_left_black_disabled" : "prev_left_black";
			string prevButtonOnClick = IsFirstImage() ? " " : " onclick=\"prevImage()\" ";
			string prevButtonOnHover = IsFirstImage() ? " " : "onmouseover =\"this.src='(image:prev_left_black_mouseover)';\" onmouseout=\"this.src='(image:prev_left_black)';\"";
			string prevButton = "<img id='prevButton' src='(image:" + prevButtonImage + ")'" + prevButtonOnClick + prevButtonOnHover + "/>";
			var activeClass = "class='active' ";
			// The video URL comes from the metadata for the best video language of the current
			// project's text; this page has no zoom buttons and no canvas.
			var videoUrl = imageData.GetUrl(MarbleDataAccess.GetBestVideoLanguage(parentTab.MarbleForm.CurrentScrText, MarbleDataAccess.Default.UbsVideoLanguages, false));
			bodyContent.Append(
				"<div id='pictureDiv' "
				+ activeClass
				+ "tabindex='1' onmousemove='MouseOnPicture()' onmouseleave='MouseLeftPicture()'>"
				+ "<div id='titleContainer' title='" + GetImageTooltip(imageData, parentTab) + "'><div id='title'>"
				+ GetImageTitle( imageData, parentTab, includeDescription: true )
				+ "</div></div>"
				+ prevButton
				+ "<img id='closeButton' src='(image:close_button_32h)' onclick=\"closeWindow()\" title=\"Close image overlay\" onmouseover=\"this.src='(image:close_button_32h_mouseover)';\" onmouseout=\"this.src='(image:close_button_32h)';\"/>"
				+ nextButton
				+ "<video id='videoId' class='video-js' controls autoplay><source src='" + videoUrl + "' /></video>"
				+ "</div>");

			return Theme.Current.ReplaceTokens(bodyContent.ToString(), true);
		}

		private bool IsFirstImage() {
			if (imageIdsInScope == null) {
				LoadImageIds();
			}

			// The first item only when both indexes are zero; ids are loaded first so later steps
			// can index into them.
			if (parentDisplayIndex == 0 && imageIndex == 0) {
				return true;
			}

			return false;
		}

		private bool IsLastImage() {
			if (imageIdsInScope == null) {
				LoadImageIds();
			}

			// For ids [[a,b],[c]], the cursor (1,0) is last because 1 is the last outer index and
			// 0 the last inner one.
			if (parentDisplayIndex == (imageIdsInScope.Count - 1)
				&& imageIndex == (imageIdsInScope[parentDisplayIndex].Count - 1)) {
				return true;
			}

			return false;
		}

		private string GetPrevImageId() {
			if (IsFirstImage()) {
				return "";
			}

			// Crosses back to the previous parent item: with [[a,b],[c]] at (1,0) the cursor
			// becomes (0,1) and returns "b".
			if (imageIndex == 0) {
				//Go to the last image of the previous parent item
				parentDisplayIndex--;
				List<string> previousImages = imageIdsInScope[parentDisplayIndex];
				imageIndex = previousImages.Count-1;
				return previousImages[imageIndex];
			}
			imageIndex--;
			List<string> currImages = imageIdsInScope[parentDisplayIndex];
			return currImages[imageIndex];
		}

		private string GetNextImageId() {
			// Unlike the other helpers this also reloads when the list is empty, not only when it
			// is null.
			if (imageIdsInScope == null || imageIdsInScope.Count == 0) {
				LoadImageIds();
			}

			List<string> currParentImages = imageIdsInScope[parentDisplayIndex];

			if (IsLastImage()) {
				return "";
			}

			// Crosses forward to the next parent item: with [[a,b],[c]] at (0,1) the cursor
			// becomes (1,0) and returns "c".
			if (imageIndex == currParentImages.Count - 1) {
				//Go to the first image of the next parent item
				parentDisplayIndex++;
				List<string> nextParentImages = imageIdsInScope[parentDisplayIndex];
				imageIndex = 0;
				return nextParentImages[imageIndex];
			}
			imageIndex++;
			List<string> currImages = imageIdsInScope[parentDisplayIndex];
			return currImages[imageIndex];

		}


		/// <summary>
		/// Turns both quote kinds into entities, so the text can sit inside a single- or
		/// double-quoted HTML attribute.
		/// </summary>
		private static string EscapeQuotes(string str)
		{
			return str
				.Replace("\"", "&quot;")
				.Replace("'", "&apos;");
		}

		private void LoadImageIds() {
			// Passes the current position and the viewer itself to the parent; the result is
			// cached and reused for all later paging.
			imageIdsInScope = parentTab.GetImageIdsInScope(parentDisplayIndex, currImageId, this);
		}

		#endregion

		#region private Properties

		private string Css
		{
			get
			{
				// Read again from the embedded stylesheet on every load; NAVIGATION-Y becomes half
				// the tab height by integer division, so a height of 601 gives "300".
				return Theme.Current.ReplaceTokens(
					new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Paratext.Marble.MediaViewer.css")).ReadToEnd(), true)
					.Replace( "NAVIGATION-Y", (parentTab.GetHeight() / 2).ToString() );
			}
		}

		private string JavaScript
		{
			get
			{
				// Script for image pages, themed in the same way as the CSS.
				return Theme.Current.ReplaceTokens(
					new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Paratext.Marble.MediaViewer.js")).ReadToEnd(), true);
			}
		}

		private string VideoJavaScript
		{
			get
			{
				// Video pages use this separate embedded script in place of the image script.
				return Theme.Current.ReplaceTokens(
					new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Paratext.Marble.MediaVideoViewer.js")).ReadToEnd(), true);
			}
		}

		private string GetVideoPlayerScriptAndCSS() {
            var videoHTML =
                "<link href=\"file:///VIDEO_PLAYER_CSS\" rel=\"stylesheet\" />\r\n\t        " +
                "<script src=\"file:///VIDEO_PLAYER_JS\"></script>\r\n\t        " +
                "<style>\r\n    \t        <!--\r\n                .vjs-fullscreen-control, .vjs-big-play-button { \r\n                    " +
                "display: none !important; \r\n                }\r\n                -->\r\n            </style>";
			var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Replace("\\", "/");
			videoHTML = videoHTML.Replace("VIDEO_PLAYER_CSS", path + "/Marble/video-js.css");
			videoHTML = videoHTML.Replace("VIDEO_PLAYER_JS", path + "/Marble/video.min.js");
			return videoHTML;
		}


		#endregion
		#region private Variables
		/// <summary>
		/// Created in the constructor and never replaced; close disposes it.
		/// </summary>
		private readonly HtmlEditorAdaptorWithoutWsPreWrap htmlEditor;
		private readonly MediaViewerParent parentTab;
		/// <summary>
		/// The last loaded id and its resolved path, kept so ReloadImage can repeat the load.
		/// </summary>
		private string currImageId;
		private string imageFullPath;
		/// <summary>
		/// Together with imageIndex this is the paging cursor: an outer index into imageIdsInScope
		/// and an inner index into that item's list.
		/// </summary>
		private int parentDisplayIndex = 0;
		private int imageIndex = 0;
		/// <summary>
		/// Null until first needed; each inner list holds the image ids of one parent display item.
		/// </summary>
		private List<List<string>> imageIdsInScope;
		private static readonly System.Text.RegularExpressions.Regex replaceStyleRegex = new System.Text.RegularExpressions.Regex( @"\|(i|u|b)\*?", System.Text.RegularExpressions.RegexOptions.Compiled );
		#endregion
	}
}
