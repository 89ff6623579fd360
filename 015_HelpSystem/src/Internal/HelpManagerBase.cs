using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using JetBrains.Annotations;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.Terminology;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using Localizer = NetLoc.Localizer;

namespace HelpSystem.Internal
{
	[UsedImplicitly]
	internal abstract class HelpManagerBase : IHelpManager
	{
		private const string showTip = "http://somehost/showtip?";
		private const string hideTip = "http://somehost/hidetip?";

		private static readonly Lazy<XslCompiledTransform> helpBrowserXsl = new Lazy<XslCompiledTransform>(
			() =>
			{
				XslCompiledTransform xslt = new XslCompiledTransform();
				xslt.Load( XmlReader.Create( Assembly.GetExecutingAssembly().GetManifestResourceStream(
					typeof( HelpManager ), "HelpBrowser.xslt" ) ) );
				return xslt;
			} );
		private static readonly Lazy<XslCompiledTransform> helpExportXsl = new Lazy<XslCompiledTransform>(
			() =>
			{
				XslCompiledTransform xslt = new XslCompiledTransform();
				xslt.Load( XmlReader.Create( Assembly.GetExecutingAssembly().GetManifestResourceStream(
					typeof( HelpManager ), "HelpExport.xslt" ) ) );
				return xslt;
			} );
		private readonly Lazy<WikiXmlConverter> wikiXmlConverter;
		private readonly Lazy<UserAssessmentManager> assessmentManagerInternal;

		/// <summary>
		/// Raised when help topic opened
		/// </summary>
		public event EventHandler<HelpItemOpenedEventArgs> HelpItemOpened;
		/// <summary>
		/// Raised when help searched
		/// </summary>
		public event EventHandler<HelpSearchedEventArgs> HelpSearched;

		public static Func<string, bool> IsLinkSafe;

		/// <summary>
		/// Gets the help data items
		/// </summary>
		public abstract List<HelpDataItem> DataSet { get; }
		/// <summary>
		/// Language used for searching
		/// </summary>
		public string Language { get; set; } = "en";
		/// <summary>
		/// Fallback language used for searching, should be empty string if there is no fallback language.
		/// </summary>
		public string FallbackLanguage { get; set; } = "en";
		/// <summary>
		/// Current user name
		/// </summary>
		public string User { get; set; } = "";
		/// <summary>
		/// Show the context sensitive help
		/// </summary>
		public bool GuidesEnabled { get; set; } = true;
		/// <summary>
		/// Window Menu Provider for this instance
		/// </summary>
		public IWindowMenuProvider WindowMenuProvider { get; set; }
		/// <summary>
		/// Determines how contents are displayed in help form
		/// </summary>
		public bool RightToLeft { get; set; }
		/// <summary>
		/// Gets or sets icon for Help form
		/// </summary>
		public Icon FormIcon { get; set; }

		/// <inheritdoc />
		public IHelpItem FindHelpItemByLink(string translationLink, string language, bool fallback = true)
		{
			return FindHelpItem( hi => hi.TranslationLink == translationLink, language, fallback );
		}

		protected static string DataPath { get; }

		internal string Application { get; }

		internal UserAssessmentManager AssessmentManager => assessmentManagerInternal.Value;

		private string Css
		{
			get
			{
				Stream htmlStream = Assembly.GetExecutingAssembly().GetManifestResourceStream( "HelpSystem.Html.HelpBrowser.css" );
				string css = new StreamReader( htmlStream ).ReadToEnd();

				if ( Theme.Current != null )
					css = Theme.Current.ReplaceTokens( css, true );

				if ( RightToLeft )
					css += "body, .content, .normal{direction: rtl;}";

				return css;
			}
		}

		[NetLoc.Localize]
		static List<LocKey> FindXsltLocKeys() =>
			HelpXsltExtensions.FindXsltLocKeys( new StreamReader( Assembly.GetExecutingAssembly().GetManifestResourceStream(
				typeof( HelpManager ), "HelpBrowser.xslt" ) ).ReadToEnd() );

		public Action<FeedbackType, string> ShowFeedbackFormCallback { get; set; }

		static HelpManagerBase()
		{
			DataPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "ParatextHelp" );
		}

		public HelpManagerBase( string application )
		{
			Application = application;
			this.wikiXmlConverter = new Lazy<WikiXmlConverter>(() => new WikiXmlConverter( this ) );
			this.assessmentManagerInternal = new Lazy<UserAssessmentManager>( UserAssessmentManager.Get );
		}

		/// <summary>
		/// Creates a new Help Item with a unique Id, translation link, and existing language
		/// </summary>
		/// <param name="language">The language used for the item or null for the default</param>
		/// <param name="translationLink">The translation link used for the item or null to create one</param>
		/// <returns>The new help item</returns>
		public HelpDataItem CreateHelpItem(string language = null, string translationLink = null)
		{
			HelpDataItem helpItem = new HelpDataItem(
				Guid.NewGuid().ToString(),
				translationLink ?? CreateTranslationLink(),
				language ?? Language,
				RegistrationInfo.DefaultUser.Name);

			return helpItem;
		}

		/// <summary>
		/// Gets a help item from its Id, falling back to the fallback language if needed.
		/// </summary>
		/// <param name="helpId"></param>
		/// <param name="language"></param>
		/// <returns></returns>
		public IHelpItem FindHelpItemById(string helpId, string language)
		{
			return FindHelpItem( hi => hi.Id == helpId, language, true );
		}

		/// <inheritdoc />
		public IHelpItem FindHelpItemByTag( string tag )
		{
			return FindHelpItemByTag( tag, Language );
		}

		/// <summary>
		/// Searches the help items for a particular phrase and returns a list of items sorted by likelihood of match.
		/// Listeners of HelpSearched are notified.
		/// </summary>
		/// <param name="searchString">Search string</param>
		/// <param name="tags">tags</param>
		/// <returns>The list of help items sorted by likelihood of match (strongest matches first).</returns>
		public List<IHelpItem> Search(string searchString, params string[] tags)
		{
			return Search( searchString, true, tags );
		}

		/// <summary>
		/// Searches the help items for a particular phrase and returns a list of items sorted by likelihood of match.
		/// Results are determined by the searchString parameter and tags parameter combined. searchString is split
		/// at whitespace into individual words (text in double quotes is kept together) and only items matching
		/// all individual words are returned.
		/// 
		/// Currently handles these special search words:
		///  - #error: Shows items whose answer has conversion errors.
		///  - #rterror: Shows items whose answer has errors after a round trip conversion.
		///  - #tech: Shows items that provide standard how tos for Paratext.
		///  - #guide: Shows guide items.
		///  - #broken: Shows items with broken links.
		///  - #untranslated: Show all untranslated items.
		///  - #translated: Show all translated items.
		///  - #empty: Show all items with blank content.
		///  - #notags: Show all help items without tags.
		///  - tag:tagname: Show all help items with specified tag.
		///  - notag:tagname: Show all help items without specified tag.
		///  - createdby:name: Show all help items created by the specified user.
		///  - createdin:days: Show all help items created in the last specified number of days.
		///  - modifiedby:name: Show all help items modified by the specified user.
		///  - modifiedin:days: Show all help items modified in the last specified number of days.
		/// </summary>
		/// <param name="searchString">Search string</param>
		/// <param name="notifySearch">Notify listeners of HelpSearched.</param>
		/// <param name="tags">tags</param>
		/// <returns>
		/// The list of help items sorted by likelihood of match (strongest matches first).
		/// </returns>
		public List<IHelpItem> Search(string searchString, bool notifySearch, params string[] tags)
		{
			if( notifySearch && this.HelpSearched != null)
			{
				// Only a non-empty search, or a single form: tag with no text, is reported to
				// listeners.
				if (searchString != "")
					HelpSearched(this, new HelpSearchedEventArgs(searchString));
				else if (tags.Length == 1 && tags[0].StartsWith("form:", StringComparison.OrdinalIgnoreCase) )
					HelpSearched(this, new HelpSearchedEventArgs(tags[0]));
			}

			Dictionary<IHelpItem, double> searchScores = new Dictionary<IHelpItem, double>();

			HashSet<string> linksInPreferredTranslation = new HashSet<string>();

			// Items in the display language are scored first and their links are remembered, so a
			// fallback copy of the same topic is skipped and never listed twice.
			foreach (HelpDataItem helpItem in DataSet.Where(hi => hi.Language == Language))
			{
				linksInPreferredTranslation.Add(helpItem.TranslationLink);

				double score = ScoreMatch( helpItem, searchString, tags);

				// 0.399 rather than 0.4 keeps answer-only matches, which score 0.4, since a float
				// compared with a double might otherwise fall just below 0.4.
				const float prob_percent_threshold = 0.399f;
				if (score >= prob_percent_threshold)
					searchScores[helpItem] = score;
			}

			foreach (HelpDataItem helpItem in DataSet.Where(hi => hi.Language == FallbackLanguage))
			{
				if (!linksInPreferredTranslation.Contains(helpItem.TranslationLink))
				{
					double score = ScoreMatch( helpItem, searchString, tags );
					const float prob_percent_threshold = 0.399f;
					if (score >= prob_percent_threshold)
						searchScores[helpItem] = score;
				}
			}

			var matchList = new List<IHelpItem>( searchScores.Keys );

			matchList.Sort( ( a, b ) =>
			{
				// Scores within 0.0001 count as equal and are then ordered by Id, so results keep
				// a stable order across runs. Higher scores come first.
				var diff = searchScores[b] - searchScores[a];
				if ( diff < -0.0001 )
					return -1;

				if ( diff > 0.0001 )
					return 1;

				return string.Compare( a.Id, b.Id, StringComparison.Ordinal );
			} );
			return matchList;
		}

		/// <summary>
		/// Find all menu items that contain this text (the menu search box uses this method).
		/// </summary>
		/// <param name="searchString">The text to search for  (case-insensitive)</param>
		/// <returns>The found menu items.</returns>
		public List<WindowMenuItem> SearchMenus(string searchString)
		{
			List<WindowMenuItem> ret = new List<WindowMenuItem>();
			if (WindowMenuProvider != null)
				ret.AddRange(WindowMenuProvider.GetWindowMenuItems().Where(
					wmi => wmi.MenuItem.Text.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0));
			return ret;
		}

		/// <inheritdoc />
		public IHelpItem FindHelpItemByQuestion( string question )
		{
			return DataSet.FirstOrDefault( helpItem => helpItem.Language == Language && Equals( helpItem.Question, question ) );
		}

		/// <summary>
		/// Find the guide for the active tab or window currently shown.
		/// </summary>
		/// <param name="formName">The FormName for the UI element.</param>
		/// <returns>The guide or null if there is none.</returns>
		public IHelpItem FindGuide(string formName )
		{
			return FindGuideByLanguage( formName, Language ) ?? FindGuideByLanguage( formName, FallbackLanguage );
		}

		/// <inheritdoc />
		public string WikiToAnswerXml( string wiki, bool catchErrors = true, bool roundTrippableFormat = false )
		{
			return wikiXmlConverter.Value.ConvertToXml( wiki, catchErrors, roundTrippableFormat );
		}

		/// <inheritdoc />
		public string HelpXmlToBrowserHtml(string xml, string initialSelection, bool canEdit = false, bool includeHtmlDeclaration = true, bool includeUserFeedback = true)
		{
			XsltArgumentList arguments = new XsltArgumentList();
			arguments.AddExtensionObject( "urn:extensions", new HelpXsltExtensions( this ) );
			// The data URL is given to the transform as a placeholder and swapped for the real
			// local data folder URI after the transform.
			arguments.AddParam( "DataUrlBase", "", "file:///ReplaceDataUrlBase" );
			arguments.AddParam( "InitialSelection", "", initialSelection );
			arguments.AddParam( "CanAdd", "", canEdit );
			arguments.AddParam( "CanEdit", "", canEdit );
			arguments.AddParam( "CanDelete", "", canEdit );
			arguments.AddParam( "IncludeHtmlDeclaration", "", includeHtmlDeclaration );
			arguments.AddParam( "Language", "", Language );
			arguments.AddParam( "FallbackLanguage", "", FallbackLanguage );
			arguments.AddParam( "Zoom", "", Properties.Settings.Default.Zoom );

			StringBuilder builder = new StringBuilder();
			// We always write out Xml and rely on the browser to do its output method of html. The
			// XmlWriter's HTML writer has a bug where it won't output the document instruction because
			// we are writing out a fragment, rather than a document.
			XmlWriter transformedHtml = XmlWriter.Create( builder, helpBrowserXsl.Value.OutputSettings );
			try
			{
				helpBrowserXsl.Value.Transform( XmlReader.Create( new StringReader( xml ) ), arguments, transformedHtml );
			}
			catch (Exception ex)
			{
				// A failed transform yields a red error div in place of the page, so callers
				// always get displayable HTML and never an exception.
				return "<div style=\"color:red\">" + ex.Message + "</div>";
			}
			transformedHtml.Flush();
			// The {$CSS} token is only replaced when a full document with a head is written;
			// fragments are left as they are.
			if (includeHtmlDeclaration)
				builder.Replace( "{$CSS}", Css );

			builder.Replace( "file:///ReplaceDataUrlBase", UriHelper.CreateUri( DataPath ).ToString() );

			if (!includeUserFeedback)
				return builder.ToString();

			return InsertUserFeedbackElements(builder);
		}

		private string InsertUserFeedbackElements(StringBuilder oldHtml)
		{
			StringBuilder sb = new StringBuilder();
			// The feedback links are spliced in by plain text search over the transform output, so
			// the markers searched for here must match what HelpBrowser.xslt writes character for
			// character.
			int index = oldHtml.IndexOf("<div class=\"helpitem\">", 0);
			if (index == -1)
				return oldHtml.ToString();

			// Copy everything from the start up to this point:
			sb.Append(oldHtml.ToString(0, index));

			do
			{
				// The next item's start bounds every later search, so markers belonging to a
				// following item are never taken for this one.
				int startOfNextItem = oldHtml.IndexOf("<div class=\"helpitem\">", index + "<div class=\"helpitem\">".Length);
				if (startOfNextItem == -1)
					startOfNextItem = oldHtml.Length;
				int indexOfShowHide = oldHtml.IndexOf("<a href=\"showhide:", index + "<div class=\"helpitem\">".Length);
				// If any item lacks the expected showhide anchor, question class or empty links
				// div, the whole page is returned unchanged rather than partly rewritten.
				if (indexOfShowHide == -1 || indexOfShowHide >= startOfNextItem)
					return oldHtml.ToString();
				int indexOfClosingAnchorTag = oldHtml.IndexOf("class=\"question\">", indexOfShowHide + "<a href=\"showhide:".Length);
				if (indexOfClosingAnchorTag == -1 || indexOfClosingAnchorTag >= startOfNextItem)
					return oldHtml.ToString();
				int startOfUID = indexOfShowHide + "<a href=\"showhide:".Length;
				// The UID runs from just after "showhide:" to two characters before
				// class="question">, which drops the closing quote and the space that the
				// transform writes between the href value and the class attribute.
				string uid = oldHtml.ToString(startOfUID, indexOfClosingAnchorTag - 2 - startOfUID);
				int endOfTitle = oldHtml.IndexOf("</a></div>", startOfUID + uid.Length);

				int startOfTitle = indexOfClosingAnchorTag + "class=\"question\">".Length;
				string title = oldHtml.ToString(startOfTitle, endOfTitle - startOfTitle);
				int placeToInsertUserFeedbackControls = oldHtml.IndexOf("<div class=\"links\">  </div>", indexOfClosingAnchorTag + "class=\"question\">".Length);
				if (placeToInsertUserFeedbackControls == -1 || placeToInsertUserFeedbackControls >= startOfNextItem)
					return oldHtml.ToString();

				// Copies the item from its opening div through the empty links div, so the
				// feedback block lands right after the links div and before the rest of the item.
				string htmlSoFarThisTopic = oldHtml.ToString(index, placeToInsertUserFeedbackControls + "<div class=\"links\">  </div>".Length - index);
				sb.Append(htmlSoFarThisTopic);

				sb.Append(GetUserFeedbackHtml("assess_" + uid, title));

				htmlSoFarThisTopic = oldHtml.ToString(placeToInsertUserFeedbackControls + "<div class=\"links\">  </div>"  .Length, startOfNextItem - (placeToInsertUserFeedbackControls + "<div class=\"links\">  </div>".Length));
				sb.Append(htmlSoFarThisTopic);

				index = startOfNextItem;
			} while (index < oldHtml.Length);

			return sb.ToString();
		}

		/// <inheritdoc />
		public string GetUserFeedbackHtml(string topicId, string topic)
		{
			StringBuilder html = new StringBuilder("");
			// Returns an empty string when the id or title is missing, so callers can always
			// append the result.
			if (String.IsNullOrEmpty(topicId) == false && String.IsNullOrEmpty(topic) == false)
			{
				bool? oldFeedback = AssessmentManager.GetAssessment(topicId);
				// A null assessment leaves both buttons unclicked; true marks Yes and false marks
				// No.
				string thumbsupClass = oldFeedback.HasValue && oldFeedback.Value ? "clickedradio" : "unclickedradio";
				string thumbsdownClass = oldFeedback.HasValue && !oldFeedback.Value ? "clickedradio" : "unclickedradio";
				// remove the two characters that would break the subsequent parsing.
				string safeTopic = topic.Replace(':', '\uFF1A');
				safeTopic = safeTopic.Replace( '\'', '\uFF07'); // replace ' with a full-width apostrophe
				html.Append("<div id='" + topicId + "' class='feedback'>" + Localizer.Str("Was this helpful?") + "  <a href='assessment:helpful:" + topicId + ":" + safeTopic + "'><span class='" + thumbsupClass + "'>&nbsp;</span> " + Localizer.Str("Yes") + "</a>  <a href='assessment:unhelpful:" + topicId + ":" + safeTopic + "'><span class='" + thumbsdownClass + "'>&nbsp;</span> " + Localizer.Str("No") + "</a>");
				// The optional feedback link only shows after the user has already said Yes or No,
				// and never for this one fixed topic id.
				if(oldFeedback.HasValue && !topicId.Equals( "c0bb4d3c-47f4-4183-bb51-4bbcaa0dd009" ))
					html.Append( "&nbsp;&nbsp;&nbsp; <a href='assessment:feedback:" + topicId + ":" + safeTopic + "'>" + Localizer.Str("Give feedback…&nbsp;(optional)") + "</a>");
				html.Append("</div>");
			}
			return html.ToString();
		}

		/// <inheritdoc />
		public string HelpXmlToExportHtml(string xml)
		{
			XsltArgumentList arguments = new XsltArgumentList();
			arguments.AddExtensionObject("urn:extensions", new HelpXsltExtensions(this));
			arguments.AddParam("DataUrlBase", "", "file:///ReplaceDataUrlBase");
			arguments.AddParam("Language", "", Language);
			arguments.AddParam("FallbackLanguage", "", FallbackLanguage);
			arguments.AddParam("RightToLeft", "", RightToLeft);

			StringBuilder builder = new StringBuilder();
			// We always write out Xml and rely on the browser to do its output method of html. The
			// XmlWriter's HTML writer has a bug where it won't output the document instruction because
			// we are writing out a fragment, rather than a document.
			XmlWriter transformedHtml = XmlWriter.Create(builder, helpExportXsl.Value.OutputSettings);
			try
			{
				helpExportXsl.Value.Transform(XmlReader.Create(new StringReader(xml)), arguments, transformedHtml);
			}
			catch (Exception ex)
			{
				return "<div style=\"color:red\">" + ex.Message + "</div>";
			}
			transformedHtml.Flush();

			builder.Replace("file:///ReplaceDataUrlBase", UriHelper.CreateUri(DataPath).ToString());
			return builder.ToString();
		}

		/// <inheritdoc />
		public string HelpItemsToXml(IReadOnlyList<IHelpItem> items, bool catchErrors, bool roundTrippableFormat,
			Action<XmlWriter, IHelpItem, string> toXml, bool cleanAnswers = false)
		{
			// Converting the answers is the slow part - calculate these concurrently
			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb);
			xw.WriteStartDocument();
			xw.WriteStartElement("HelpItems");

			// The answers are converted in parallel and the results come back in no set order, so
			// they are keyed by Id and the writing loop below follows the caller's item order.
			// Items that share an Id keep only one converted answer.
			var idToAnswerXml = new Dictionary<string, Tuple<IHelpItem, string>>();
			foreach (var itemAnswerXmlPair in items.AsParallel().Select(
				x => new Tuple<IHelpItem, string>(x, WikiToAnswerXml(
					cleanAnswers ? HelpDataItemUtils.CleanAnswerFromDatabase( x.Answer ) : x.Answer,
					catchErrors, roundTrippableFormat))))
			{
				// The dictionary is not thread safe, so writes are locked.
				lock (idToAnswerXml) {
					idToAnswerXml[itemAnswerXmlPair.Item1.Id] = itemAnswerXmlPair;
				}
			}

			foreach (var item in items)
			{
				var itemAnswerXmlPair = idToAnswerXml[item.Id];
				toXml(xw, itemAnswerXmlPair.Item1, itemAnswerXmlPair.Item2);
			}

			xw.WriteEndElement();
			xw.WriteEndDocument();
			xw.Flush();

			return sb.ToString();
		}

		/// <inheritdoc />
		public void HelpItemToXmlWriterWithFallback(XmlWriter xw, IHelpItem item, string answerXml)
		{
			xw.WriteStartElement("HelpItem");
			xw.WriteElementString("Id", item.Id);
			xw.WriteElementString("Language", item.Language);
			xw.WriteElementString("TranslationLink", item.TranslationLink);
			xw.WriteElementString("Question", item.Question);
			xw.WriteElementString("Keywords", item.Keywords);
			// The answer XML is written raw, so it must already be well-formed for the enclosing
			// document to stay valid.
			xw.WriteRaw(answerXml);
			// Record here what fallback item is being used here (if applicable.)
			// (We'll get our fallback here instead of client code iterating these N^2 times to find this.)
			var fallback = FindHelpItemByLink(item.TranslationLink, FallbackLanguage, false);
			// Fallback is empty when the fallback language is the display language, or when no
			// fallback item shares the translation link.
			xw.WriteElementString("Fallback", FallbackLanguage != Language && fallback != null ? fallback.Id : "");

			xw.WriteEndElement();
		}

		/// <inheritdoc />
		public bool HandleBrowserNavigate( IComponent owner, Adaptor.IHtmlEditorAdaptor htmlEditor,
			quavitra.BeforeNavigateEventArgs e, string searchText = null )
		{
			// When no link check is set, every link is allowed.
			if (IsLinkSafe != null && !IsLinkSafe(e.Target))
			{
				Alert.Show( owner, Localizer.Str("Internet access is disabled via 'Paratext > Paratext settings'"),
					Localizer.Str("Paratext") );
				return false;
			}

			// Relaunch in the browser anything that isn't a helpid or one of our special URLs for showing
			// and hiding tooltips (which are a replacement for the HTML title attribute).
			if (e.Target.StartsWith("http:", StringComparison.Ordinal) || e.Target.StartsWith("https:", StringComparison.Ordinal))
			{
				if (!IsEventTargetShowTooltip(e) && !IsEventTargetHideTooltip(e))
				{
					System.Diagnostics.ProcessExtensions.OpenLinkInSystemBrowser(e.Target);
					return false;
				}
			}

			if (e.Target.StartsWith("showhide:", StringComparison.Ordinal))
			{
				bool wasOpened = false;
				// 9 is the length of "showhide:", so the rest of the target is the element id.
				string helpId = e.Target.Substring(9);
				quavitra.IHTMLElement element = htmlEditor.DocumentHTML.GetElementByID(helpId);
				if (element.className == "collapsed")
				{
					element.className = "expanded";
					this.HelpItemOpened?.Invoke( this, new HelpItemOpenedEventArgs
					{
						Id = helpId, SearchText = searchText
					} );
					wasOpened = true;
				}
				else
				{
					element.className = "collapsed";
				}

				// Returns true only when an item is expanded, which is also the only time
				// HelpItemOpened is raised.
				return wasOpened;
			}

			if (IsEventTargetShowTooltip(e))
			{
				e.Cancel = true;
				// The text after the showtip prefix is an id shared by the tooltip element and its
				// anchor element.
				quavitra.IHTMLElement tip = htmlEditor.DocumentHTML.GetElementByID("tooltip_" + e.Target.Substring(showTip.Length));
				quavitra.IHTMLElement tipParent = htmlEditor.DocumentHTML.GetElementByID("tiplink_" + e.Target.Substring(showTip.Length));
				// We get the location of the element that triggered the tool tip and then position it
				// 20 pixels to the right and 20 pixels below the anchor.
				int maxWidth = htmlEditor.HtmlDocument2.GetBody().offsetLeft + htmlEditor.HtmlDocument2.GetBody().offsetWidth;
				int posLeft = FindPosX(tipParent) + 20;
				int posTop = FindPosY(tipParent) + tipParent.offsetHeight + 20;

				// Adjust the positioning in case the tooltip will overlap the right edge of the window
				if (posLeft + tip.offsetWidth > maxWidth - 20)
					posLeft = maxWidth - tip.offsetWidth - 20;

				// Prevent part of the tip appearing off the left
				if (posLeft < 0)
					posLeft = 0;

				tip.style.SetTop(posTop + "px");
				tip.style.SetLeft(posLeft + "px");
				tip.style.SetVisibility("visible");
			}

			if (IsEventTargetHideTooltip(e))
			{
				e.Cancel = true;
				quavitra.IHTMLElement tip = htmlEditor.DocumentHTML.GetElementByID("tooltip_" + e.Target.Substring(hideTip.Length));
				tip.style.SetVisibility("hidden");
			}

			return false;
		}
		public static IEnumerable<string> SplitStringWithQuotes(string str)
		{
				// A quoted run becomes one field without its quotes, and any other run of
				// non-space characters is a field. An unmatched quote stays in an unquoted field.
				Regex r = new Regex(@"""(?<FIELD>[^""]*)""|(?<FIELD>\S+)");
				foreach (Match m in r.Matches(str))
				{
					yield return m.Groups["FIELD"].Value;
				}
		}


		/// <summary>
		/// Takes a string of keywords and splits it into a collection of individual topic keywords.
		///
		/// Text enclosed in double quotes is kept together as one keyword. If the second parameter is set
		/// to True, such keywords are returned enclosed in double quotes.
		/// </summary>
		/// <param name="topicKeywords">Help item keyword string</param>
		/// <param name="keepQuotes">If true, return quoted keywords with their double quotes, else false</param>
		/// <returns>An IEnumerable of keywords</returns>
		public static IEnumerable<string> SplitKeywords(string topicKeywords, bool keepQuotes = false)
		{
			if( string.IsNullOrWhiteSpace( topicKeywords ) )
				return new string[0];

			// After splitting on '"', odd indexes hold quoted text. Example: a "b c" d gives ["a
			// ", "b c", " d"].
			string[] chunks = topicKeywords.Split( '"' );

			// An even count means there is an unmatched quote. The stray quote is put back into
			// the last chunk so that chunk is split on spaces like plain text.
			if (chunks.Length % 2 == 0) // Must be an odd number, indicating equal pairs of quotes. If even, its invalid
				if (string.IsNullOrEmpty(chunks[chunks.Length - 1]) )
					chunks[chunks.Length - 2] += "\"";
				else
					chunks[chunks.Length - 1] = "\"" + chunks[chunks.Length - 1];

			return chunks
				.Select(( chunk, index ) => index % 2 != 0 && index != chunks.Length - 1
					? new[] { keepQuotes ? "\"" + chunk.Trim() + "\"" : chunk.Trim() }
					: chunk.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ).Select( keyword => keyword.Trim() ) )
				.SelectMany( chunk => chunk )
				.Distinct()
				.Where( keyword => !string.IsNullOrWhiteSpace( keyword ) );
		}

		/// <summary>
		/// Creates a 12-character lowercase hex string from 6 random bytes.
		/// </summary>
		protected static string CreateTranslationLink()
		{
			// The six bytes come from a new GUID, which makes 12 hex characters. Nothing here
			// checks the link against existing ones.
			byte[] bytes = System.Guid.NewGuid().ToByteArray();
			StringBuilder sb = new StringBuilder( 12 );
			for ( int x = 0; x < 6; x++ )
				sb.Append( bytes[x].ToString( "X2" ) );

			return sb.ToString().ToLowerInvariant();
		}

		/// <summary>
		/// Scores how well the help item matches the search string and tags.
		/// </summary>
		/// <param name="helpItem">The help item</param>
		/// <returns>The score for the help item, 0 if it does not match</returns>
		private double ScoreMatch( HelpDataItem helpItem, string searchString, string[] tags)
		{
			// These special searches must be the whole search string and return 0 or 1 without
			// looking at tags or other words.
			if ( Equals( searchString, "#error" ) )
				return WikiToAnswerXml( helpItem.Answer ).Contains( "<error>" ) ? 1 : 0;

			if (Equals( searchString, "#rterror" ) )
			{
				string rtXml = WikiToAnswerXml( helpItem.Answer );
				var xmlDoc = new XmlDocument();
				xmlDoc.LoadXml( rtXml );
				var convertedBack = HelpXmlToWiki( xmlDoc.OuterXml );
				return WikiToAnswerXml( convertedBack ).Contains( "<error>" ) ? 1.0 : 0;
			}

			// #broken is matched as a prefix, so any text after it is ignored. One link that
			// resolves in neither the display nor the fallback language is enough to match.
			if (StartsWith( searchString, "#broken" ) )
			{
				string helpXml = HelpItemToXml( helpItem );
				var doc = new XPathDocument( XmlReader.Create( new StringReader( helpXml ) ) );
				foreach ( XPathNavigator link in doc.CreateNavigator().Select("//link/@id"))
				{
					if (FindHelpItemByLink( link.Value, Language, true) == null)
						return 1.0;
				}

				return 0;
			}

			if (string.Equals("#guide", searchString, StringComparison.OrdinalIgnoreCase))
				return helpItem.Type == HelpTopicType.Guide ? 1 : 0;

			if (string.Equals("#tech", searchString, StringComparison.OrdinalIgnoreCase))
				return helpItem.Type == HelpTopicType.TechTopic ? 1 : 0;

			// Tech topics are only returned by a #tech search
			if (helpItem.Type == HelpTopicType.TechTopic)
				return 0;

			double tagsScore = 0;
			double multiStringBoost = 1;
			double faqBoost = helpItem.TagsList.Any(t => Equals(t, "faq")) ? 2.0 : 1.0;

			// Tags provided earlier get heavier weighting
			for (int tagNumber = 0; tagNumber < tags.Length; tagNumber++)
			{
				String tag = tags[tagNumber];
				// This is one of the tags for this item
				if (helpItem.TagsList.Any(t => Equals(t, tag)))
					tagsScore += 1.0 / (tagNumber + 1);

				// This is a dialog
				if (tag.StartsWith("form:", StringComparison.OrdinalIgnoreCase))
				{
					tag = tag.Substring(5);
					String[] helpItemForms = helpItem.Dialogs.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
					// A form: tag also counts when the item lists that form among its dialogs, but
					// guides never gain weight this way.
					if (helpItemForms.Any(d => Equals(d, tag)) && helpItem.Type != HelpTopicType.Guide)
						tagsScore += 1.0 / (tagNumber + 1);
				}
			}

			// Search for quoted phrases
			string[] searchWords = SplitStringWithQuotes( searchString ).ToArray();
			// A multi-word search that appears verbatim in the question or answer is tripled. For
			// a search with quotes, the raw string still has its quotes, so the quotes would have
			// to appear in the text for it to match.
			if (searchWords.Length > 1)
			{
				if (helpItem.Question.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0 ||
				    helpItem.Answer.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					// Quoted words are highly important, so boost this search
					multiStringBoost = 3.0;
				}
			}

			// Search for terms.
			List<Double> searchWordsScore = new List<Double>();
			foreach (String searchWord in searchWords)
			{
				if (Equals(searchWord, "#tech"))
					continue;
				if (Equals( searchWord, "#untranslated" ) )
					searchWordsScore.Add(helpItem.Language != Language ? 1.0 : 0 );
				else if (Equals( searchWord, "#translated" ) )
				{
					if (helpItem.Language == Language &&
					    FindHelpItemByLink( helpItem.TranslationLink, FallbackLanguage, false ) != null )
						searchWordsScore.Add( 1.0 );
					else
						searchWordsScore.Add( 0 );
				}
				else if (Equals( searchWord, "#empty" ) )
				{
					searchWordsScore.Add( helpItem.Answer.Trim().Length == 0 ? 1.0 : 0 );
				}
				else if (Equals( searchWord, "#notags" ) )
				{
					searchWordsScore.Add( helpItem.TagsList.Length == 0 ? 1.0 : 0 );
				}
				else if (StartsWith(searchWord, "tag:") && searchWord.Length > 4)
				{
					bool isMatch = helpItem.TagsList.Any( tag => tag.StartsWith(searchWord.Substring(4), StringComparison.OrdinalIgnoreCase));
					searchWordsScore.Add( isMatch ? 1.0 : 0 );
				}
				else if (StartsWith(searchWord, "notag:") && searchWord.Length > 6)
				{
					bool isMatch = helpItem.TagsList.Any(tag => tag.StartsWith(searchWord.Substring(6), StringComparison.OrdinalIgnoreCase));
					searchWordsScore.Add(isMatch ? 0 : 1.0);
				}
				else if (StartsWith(searchWord, "createdby:") && searchWord.Length > 10)
				{
					// Spaces in the user name become underscores, because the search string is
					// split on whitespace and a name containing spaces could not otherwise be
					// typed.
					searchWordsScore.Add(helpItem.CreatedBy.Replace(" ", "_").IndexOf(
						searchWord.Substring(10), StringComparison.OrdinalIgnoreCase ) >= 0 ? 1.0 : 0 );
				}
				else if (StartsWith(searchWord, "createdin:") && searchWord.Length > 10)
				{
					if (helpItem.CreatedOn != DateTime.MinValue)
					{
						try
						{
							TimeSpan difference = DateTime.Now - helpItem.CreatedOn.ToLocalTime();
							// A days value that is not a number raises here and counts as no
							// match. An unset date never matches.
							searchWordsScore.Add(difference.Days <= int.Parse(searchWord.Substring(10)) ? 1.0 : 0 );
						}
						catch (Exception)
						{
							searchWordsScore.Add(0);
						}
					}
					else
						searchWordsScore.Add(0);
				}
				else if (StartsWith(searchWord, "modifiedby:") && searchWord.Length > 11)
				{
					searchWordsScore.Add(helpItem.ModifiedBy.Replace(" ", "_").IndexOf(
						searchWord.Substring(11), StringComparison.OrdinalIgnoreCase) >= 0 ? 1.0 : 0);
				}
				else if (StartsWith(searchWord, "modifiedin:") && searchWord.Length > 11)
				{
					if (helpItem.ModifiedOn != DateTime.MinValue)
					{
						try
						{
							TimeSpan difference = DateTime.Now - helpItem.ModifiedOn.ToLocalTime();
							searchWordsScore.Add(difference.Days <= int.Parse( searchWord.Substring(11) ) ? 1.0 : 0 );
						}
						catch (Exception)
						{
							searchWordsScore.Add(0);
						}
					}
					else
						searchWordsScore.Add(0);
				}
				else // Search the question and answer for this word or phrase
				{
					double score = 0;

					// The question is far more important than the answer
					if ( helpItem.Question.IndexOf( searchWord, StringComparison.OrdinalIgnoreCase ) >= 0 )
						score += 1;

					// The keywords are moderately more important than the answers
					if ( helpItem.Keywords.IndexOf( searchWord, StringComparison.OrdinalIgnoreCase ) >= 0 )
						score += 1;

					// The match in the answer is a baseline
					if ( helpItem.Answer.IndexOf( searchWord, StringComparison.OrdinalIgnoreCase ) >= 0 )
						score += 0.4;

					searchWordsScore.Add( score );
				}
			}


			// With no words and no tags, the "initial" item is forced to the top with 1000. Every
			// other item gets 0.4 times the FAQ boost, which passes the 0.399 threshold, so
			// everything is listed.
			if (searchWordsScore.Count == 0 && tags.Length == 0)
			{
				// The initial topic always shows up when no tags or search text are given
				if ( Array.IndexOf( helpItem.TagsList, "initial" ) != -1 )
					return 1000.0;

				return (0.4 + tagsScore)*faqBoost;
			}

			// With only tags given, items score 1 plus the tag weight and are kept only if some
			// tag matched.
			if (searchString.Length == 0 && tagsScore != 0)
				return (1 + tagsScore) * faqBoost;

			// If all terms are matched, average the scores. Otherwise, no score is given.
			if (searchWordsScore.Count == 0 || searchWordsScore.Contains( 0 ) )
				return 0;

			// If we got down here, we matched all the search terms. Even so, less direct
			// matches should be ranked a bit lower than "perfect" matches.
			return searchWordsScore.Average() * (1 + tagsScore) * faqBoost * multiStringBoost;
		}

		private string HelpItemToXml(IHelpItem item)
		{
			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb);
			xw.WriteStartDocument();
			HelpItemToXmlWriter(xw, item);
			xw.WriteEndDocument();
			xw.Flush();

			return sb.ToString();
		}

		private void HelpItemToXmlWriter(XmlWriter xw, IHelpItem item)
		{
			HelpItemToXmlWriterWithFallback(xw, item, WikiToAnswerXml(item.Answer));
		}

		private IHelpItem FindHelpItemByTag(string tag, string language)
		{
			var helpItemsForLanguage = DataSet.Where( hi => hi.Language == language ).ToList();
			if (helpItemsForLanguage.Count == 0)
			{
				// Falls back to English only when the language has no items at all, not when it
				// lacks the tag.
				helpItemsForLanguage = DataSet.Where(hi => hi.Language == "en").ToList();
			}

			// take the first one that matches the tag
			foreach (IHelpItem helpItem in helpItemsForLanguage)
			{
				if (helpItem.TagsList.Any(t => Equals(t, tag)))
				{
					return helpItem;
				}
			}

			return null;
		}

		private string HelpXmlToWiki(string xml)
		{
			return wikiXmlConverter.Value.ConvertToWiki(xml);
		}

		private static bool IsEventTargetShowTooltip(quavitra.BeforeNavigateEventArgs e)
		{
			return e.Target.StartsWith(showTip, StringComparison.Ordinal);
		}

		private static bool IsEventTargetHideTooltip(quavitra.BeforeNavigateEventArgs e)
		{
			return e.Target.StartsWith(hideTip, StringComparison.Ordinal);
		}

		private static int FindPosX(quavitra.IHTMLElement elem)
		{
			int curleft = 0;
			do
			{
				curleft += elem.offsetLeft;
				elem = elem.offsetParent;
			}
			while (elem != null);
			return curleft;
		}

		private static int FindPosY(quavitra.IHTMLElement elem)
		{
			int curtop = 0;
			do
			{
				curtop += elem.offsetTop;
				elem = elem.offsetParent;
			}
			while (elem != null);
			return curtop;
		}

		/// <summary>
		/// Hides object.Equals within this class. All comparisons go through OrdinalIgnoreCase, and
		/// a null first argument throws.
		/// </summary>
		private static bool Equals(String s1, String s2)
		{
			return s1.Equals(s2, StringComparison.OrdinalIgnoreCase);
		}

		private static bool StartsWith(String s, String startStr)
		{
			return s.StartsWith(startStr, StringComparison.OrdinalIgnoreCase);
		}

		private IHelpItem FindHelpItem( Func<IHelpItem, bool> matchFunc, string language, bool fallback )
		{
			// look first in the preferred language
			var matchItem = DataSet.FirstOrDefault( hi => (language == null || hi.Language == language) && matchFunc( hi ) );
			if ( matchItem != null )
				return matchItem;

			// if it wasn't found and this is fallback enabled, look for the item in the fallback language
			if ( !fallback )
				return null;

			return DataSet.FirstOrDefault( hi => hi.Language == FallbackLanguage && matchFunc( hi ) );
		}

		private IHelpItem FindGuideByLanguage( string formName, string language )
		{
			foreach (IHelpItem helpItem in DataSet.Where( hi => hi.Language == language && hi.Type == HelpTopicType.Guide ))
			{
				// A guide matches when one of its space-separated dialog names equals the form
				// name, ignoring case.
				if (helpItem.Dialogs.Split( ' ' ).Any(d => string.Equals(d, formName, StringComparison.OrdinalIgnoreCase)))
					return helpItem;
			}

			return null;
		}
	}
}
