using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.Ruby;
using Paratext.Data.StudyBible;
using Paratext.Data.Users;
using Paratext.InternalShared.StudyBible;
using Paratext.Data.Themes;
using SIL.Scripture;
using UsfmTokenType = Paratext.Data.UsfmTokenType;
using XamarinUtils = PtxUtils.XamarinUtils;
using UriHelper = PtxUtils.UriHelper;

namespace Paratext.InternalShared.ScriptureEditor
{
	/// <summary>
	/// Converts a project's markup to HTML for one ScriptureView and back again when the view has a
	/// reverse transform. It also validates styles, adds annotations and inserts study-note
	/// additions along the way.
	/// </summary>
	public class ViewUsfmXhtmlConverter : UsfmXhtmlConverter
	{
		private readonly ScrText scrText;
		private readonly VerseRef verseRef;
		private readonly bool rightToLeft;
		private readonly bool vertical;
		private readonly ScrStylesheet scrStylesheet;
		private readonly string defaultFont;
		private readonly string defaultFontFeature;
		private readonly string defaultHtmlLang;
		private readonly int defaultFontSize;
		private ScrVers versification;
		private readonly ScriptureView view;
		private readonly List<AnnotationSource> annotationSources;
		private XmlDocument lastConvertedUsx;
		private Dictionary<string, Annotation> lastAnnotationsMap;
		private StudyBibleAdditionInserter _sbInserter;
		/// <summary>
		/// Matches two usfm comments back to back, the first ending in "--&gt;&lt;!--usfm:" with no
		/// '-' in its body; replacing the pair joins the two into one comment.
		/// </summary>
		private static readonly Regex commentRemoverRegex = new Regex("<!--usfm:([^-]+)--><!--usfm:", RegexOptions.Compiled);


		#region Events

		public event EventHandler<AnnotationsMappedEventArgs> AnnotationsMapped;

		#endregion

		/// <summary>
		/// Create a converter using the given ScriptureView
		/// </summary>
		/// <param name="view"></param>
		/// <param name="scrText"></param>
		/// <param name="vRef"></param>
		public ViewUsfmXhtmlConverter(ScriptureView view, ScrText scrText, VerseRef vRef,
			List<AnnotationSource> annotationSources,
			ShowNotes shownotes, IEnumerable<Tuple<string, object>> extraParams = null)
			: this(view, annotationSources, shownotes, scrText, vRef, scrText.ScrStylesheet(vRef.BookNum),
				scrText.Settings.Versification, scrText.Language.FontName, scrText.Language.FontFeatures, scrText.Language.HtmlLang,
				scrText.Language.FontSize,
				scrText.Directory, scrText.SettingsDirectory, scrText.Language.FootnoteCallers,
				scrText.Language.CrossReferenceCallers != "" ? scrText.Language.CrossReferenceCallers : "†",
				scrText.RightToLeft, scrText.Settings.Vertical, extraParams)
		{
		}
		/// <summary>
		/// Xsl parameters cached for this view and this Usfm converter
		/// </summary>
		protected readonly Dictionary<string, object> xslParams = new Dictionary<string, object>();
		/// <summary>
		/// Create a converter for the given ScriptureView with the given settings
		/// </summary>
		public ViewUsfmXhtmlConverter(ScriptureView view, List<AnnotationSource> annotationSources, ShowNotes shownotes,
			ScrText scrText, VerseRef vRef,
			ScrStylesheet scrStylesheet,
			ScrVers versification,
			string defaultFont, string defaultFontFeature, string defaultHtmlLang, int defaultFontSize,
			string scrTextDirectory, string settingsDirectory, string footnoteCallers, string crossReferenceCallers,
			bool rightToLeft, bool vertical, IEnumerable<Tuple<string, object>> extraParams = null)
		{
			this.view = view;
			this.versification = versification;
			// Views that don't allow annotations get an empty list, so annotating and the CSS loop
			// below then add nothing.
			this.annotationSources = view.Settings.AllowsAnnotations ? annotationSources : new List<AnnotationSource>();
			// Study-note addition projects are wrapped so conversions see the merged text. The xsl
			// parameters and the inserter below still use the unwrapped project passed in.
			this.scrText = scrText.Settings.IsStudyBibleAdditions ? new MergedStudyBible(scrText) : scrText;
			this.verseRef = vRef;
			this.rightToLeft = rightToLeft;
			this.vertical = vertical;
			this.scrStylesheet = scrStylesheet;
			this.defaultFont = defaultFont;
			this.defaultFontFeature = defaultFontFeature;
			this.defaultHtmlLang = defaultHtmlLang;
			this.defaultFontSize = defaultFontSize;

			xslParams["scrTextDir"] = scrTextDirectory;
			xslParams["scrTextId"] = scrText.Guid.ToString();
			xslParams["settingsDir"] = settingsDirectory;
			xslParams["footnoteCallers"] = footnoteCallers;
			xslParams["crossReferenceCallers"] = crossReferenceCallers;
			// Edit permission is read again before each transform, so this first value only covers
			// use before any conversion.
			xslParams["userCanEdit"] = scrText.Permissions.CanEdit(vRef.BookNum, vRef.ChapterNum);
			xslParams["isStudyBibleAdditions"] = scrText.Settings.IsStudyBibleAdditions;
			xslParams["showFootnotes"] = ((ShowNotes.Footnotes & shownotes) == ShowNotes.Footnotes);
			xslParams["showCrossReferences"] = ((ShowNotes.CrossReferences & shownotes) == ShowNotes.CrossReferences);
			xslParams["showExtendedFootnotes"] = ((ShowNotes.ExtendedFootnotes & shownotes) == ShowNotes.ExtendedFootnotes);
			xslParams["showExtendedCrossReferences"] = ((ShowNotes.ExtendedCrossReferences & shownotes) == ShowNotes.ExtendedCrossReferences);


			// Extra parameters are added last, so they override any value set above with the same
			// name.
			foreach (var extra in extraParams ?? Enumerable.Empty<Tuple<string, object>>())
				xslParams[extra.Item1] = extra.Item2;

			_sbInserter = new StudyBibleAdditionInserter(scrText, ConvertUsfmToUsx);
		}

		/// <summary>
		/// Convert the given USFM (which may be null) to XHTML. USFM should only contain a single verse
		/// if the ScriptureView requested it. 
		/// If the usfm is a StudyBibleSourceObject, the study bible attachments will be
		/// updated to match the changes.
		/// </summary>
		public string UsfmToXhtml(object usfmObj, XmlDocument convertedUsx = null,
			Dictionary<string, Annotation> annotationsMap = null)
		{
			// convertedUsx was provided, so skip the conversion process
			if (convertedUsx != null)
			{
				// Already-converted USX skips validation and annotation; the given map is stored
				// as is and the event fires only when a map is given.
				xslParams["userCanEdit"] = scrText.Permissions.CanEdit(
					verseRef.BookNum, verseRef.ChapterNum);
				lastConvertedUsx = convertedUsx;
				lastAnnotationsMap = annotationsMap;
				if (lastAnnotationsMap != null && AnnotationsMapped != null)
					AnnotationsMapped(this, new AnnotationsMappedEventArgs(lastAnnotationsMap));
				return ConvertUsxToXhtml(convertedUsx, Canon.BookNumberToId(verseRef.BookNum));
			}
			string usfm = usfmObj?.ToString();
			List<UsfmModify> usfmUpdates = null;

			// We only want to toggle the Connected/Disconnected state of footnotes when we reconstruct
			// the usfm object for StudyBible verses, not when we are just editing the text/styles.
			if (usfmObj is StudyBibleSourceObject)
			{
				StudyBibleSourceObject sbObj = (StudyBibleSourceObject)usfmObj;
				//If the Study Biblee Additions book is not loaded, the additions list will be null
				usfmUpdates = sbObj.Additions;

				// Disconnect state is synced before the text is built, so the inserted additions
				// reflect it.
				scrText.StudyBibleOperations.SyncCachedGlobalDisconnects(usfmUpdates);
				if (view.Name == "Study Bible Additions Preview" ||
					view.Name == "PreviewSidebars" || view.Name == "PreviewNotes" || view.Name == "Unformatted")
				{
					//We want to show unformatted usfm with no additions, local and/or global
					//So here we grab the verse text with additions removed so we can
					//leave the connected/disconnected additions and move on to the conversion.
					usfm = (scrText.GetText(verseRef, verseRef.ChapterNum != 0, false));
					// Preview and unformatted views show the base verse with no additions, so the
					// later USX insertion is skipped too.
					usfmUpdates = null;
				}
				else
				{
					usfm = _sbInserter.AddAttachmentsToUsfm(usfm, usfmUpdates, verseRef.BookNum);
				}
			}

			XmlDocument tempUsx = ConvertUsfmToUsx(usfm);

			if (usfmObj is StudyBibleSourceObject)
			{
				// Additions go into the USX as well as the markup; this is skipped for empty text.
				if (usfmUpdates != null && !string.IsNullOrEmpty(usfm))
				{
					_sbInserter.AddAttachmentsToUsx(tempUsx, usfmUpdates, verseRef.BookNum, (StudyBibleSourceObject)usfmObj);
				}
			}

			// Styles are validated before annotation, so the status marks are already on the nodes
			// the annotator sees.
			ValidateUsxStyles(tempUsx);
			AnnotateUsx(tempUsx, usfmObj);
			lastConvertedUsx = tempUsx;
			xslParams["userCanEdit"] = scrText.Permissions.CanEdit(
				verseRef.BookNum, verseRef.ChapterNum);
			return ConvertUsxToXhtml(tempUsx, Canon.BookNumberToId(verseRef.BookNum));	
		}


		/// <summary>
		/// Gets the CSS for this view rendered at the given zoom level
		/// </summary>
		public string GetCss(double zoom, IEnumerable<string> fontFamilies)
		{
			StringBuilder bldr = new StringBuilder();
			bldr.AppendLine(CSSCreator.CreateCSS(scrStylesheet, defaultFont, defaultFontFeature, defaultHtmlLang, defaultFontSize,
				rightToLeft, zoom, vertical, fontFamilies, true));
			bldr.AppendLine(ScriptureView.ScriptureBaseCSS);
			bldr.AppendLine(view.Css);
			foreach (var annotationSource in annotationSources)
			{
				var cssRules = annotationSource.GetCss(zoom);
				bldr.AppendLine(cssRules);
			}
			// Theme tokens are replaced only when a theme is set; otherwise the CSS is returned as
			// built.
			return Theme.Current?.ReplaceTokens(bldr.ToString(), true) ?? bldr.ToString();
		}
		/// <summary>
		/// Convert the given xhtml into usfm objects using the { @see Stylesheet } given. This
		/// uses the { @see ScriptureView }s XSL for round-trip conversion. If this conversion is not
		/// reversible return null. If Study Bible Additions are being converted, the scripture
		/// reference will be evaluated as well. If the reference in the StudyBibleAdditions view
		/// does not match the selected book the existingUsfm object will be returned to prevent 
		/// deconnecting the footnotes that are not part of the selected book. If the selected book
		/// is the same as the Study Bible Additions "book", the Study Bible Addition footnotes
		/// will be returned in a StudyBibleSourceObject.
		/// </summary>
		/// <param name="xhtml"></param>
		/// <param name="existingUsfm"></param>
		/// <returns></returns>
		public object XhtmlToUsfm(string xhtml, object existingUsfm)
		{
			// In an additions project whose book isn't in the local set, the view is never
			// reverse-transformed: the existing object is returned unchanged so footnotes outside
			// the book aren't disconnected.
			if (scrText.Settings.IsStudyBibleAdditions &&
				(!scrText.Settings.LocalBooksPresentSet.IsSelected(verseRef.BookNum)))
			{
				// A null existingUsfm means Save As; the current selection of additions for the
				// inserter's book is returned with the original text.
				if (existingUsfm == null) //Save As operation
				{
					List<UsfmModify> usfmUpdates = scrText.StudyBibleOperations.GetSelectedAdditions(
						x => x.Attachment.BookNum == _sbInserter.BookNum);
					return new StudyBibleSourceObject(_sbInserter.OriginalUsfm, usfmUpdates);
				}
				return existingUsfm;
			}

			if (view.CompiledXslReverse == null) // Only valid for reversible views
				return null;
			// We need to build this here because there may be a difference in the scrText from the base view constructor to here.
			XsltArgumentList argList = new XsltArgumentList();
			argList.AddExtensionObject("urn:extensions", new XsltExtensions());
			argList.AddExtensionObject("urn:usfmextensions", new UsfmXsltExtensions(ScrStylesheet));
			foreach (string parameter in xslParams.Keys)
				argList.AddParam(parameter, "", xslParams[parameter]);

			// Transform
			StringWriter writer = new StringWriter();
			view.CompiledXslReverse.Transform(XmlReader.Create(new StringReader(xhtml)), argList, writer);
			// Post-processing and normalizing both follow the view's whitespace setting, so a
			// round trip keeps spacing the view preserves.
			string usfm = UsfmHtmlUtilities.PostprocessUsfm(writer.GetStringBuilder().ToString(), scrText, ScrStylesheet, view.Settings.PreserveWhitespace);
			return UsfmToken.NormalizeUsfm(ScrStylesheet, usfm, view.Settings.PreserveWhitespace, rightToLeft, scrText);
		}

		/// <summary>
		/// Whether the usfm can be converted to xhtml and back to usfm and get the same results
		/// </summary>
		public virtual bool Reversible
		{
			get { return view.CompiledXslReverse != null; }
		}

		/// <summary>
		/// The scripture stylesheet being used to do the conversion
		/// </summary>
		public ScrStylesheet ScrStylesheet
		{
			get { return scrStylesheet; }
		}

		/// <summary>
		/// The XML document produced by USFM conversion
		/// </summary>
		public XmlDocument LastUsx
		{   // return conversion lastConvertedUsx
			get { return lastConvertedUsx; }
			// Setting the document clears the annotation map, since the old map no longer matches
			// it.
			set
			{
				lastConvertedUsx = value;
				lastAnnotationsMap = null;
			}
		}

		/// <summary>
		/// The map from xhtml annotation ids to annotations
		/// </summary>
		public Dictionary<string, Annotation> LastAnnotationsMap // Return annotation map built upon conversion
		{
			get { return lastAnnotationsMap; }
			set { lastAnnotationsMap = value; }
		}

		/// <summary>
		/// Converts a given USFM document to a XML document, for use later in an XSLT transformation.
		/// </summary>
		/// <param name="usfm">The USFM to convert.</param>
		/// <returns>A XML document representing the USFM.</returns>
		protected virtual XmlDocument ConvertUsfmToUsx(string usfm)
		{
			// Null markup becomes an empty document rather than an error.
			List<UsfmToken> tokensList = UsfmToken.Tokenize(ScrStylesheet, usfm ?? string.Empty, view.Settings.PreserveWhitespace);

			if (this.scrText.SupportsRubyGlossing)
			{
				// There are some USFM markers that we need the ruby files for (i.e. if there was data added to the USFM or if it exists based off a view configuration)
				//  but the views have no way to get the scrText associated with the scripture or the USFM that is being displayed.
				//  Because of this, we need to update the Usfm Tokenization to trigger the pull of the ruby files.
				if (tokensList.Any(t => t.Type == UsfmTokenType.Character && t.Marker == "rb"))
				{
					RubyGlossing.EnsureFileExists(this.scrText);
				}
			}

			XmlDocument tempUsx = new XmlDocument();
			using (var writer = tempUsx.CreateNavigator().AppendChild())
			{
				UsfmToUsx.ConvertToXmlWriter(scrText, ScrStylesheet, tokensList, writer);
				writer.Flush();
			}
			return tempUsx;
		}

		/// <summary>
		/// Checks if style tags in the converted USX document are in the main text. For example,
		/// in scripture, table tags occur within a footnote, not as a main text style.
		/// </summary>
		/// <param name="xmlDocument">USX document to check</param>
		private void ValidateUsxStyles(XmlDocument xmlDocument)
		{
			List<ScrTag> ignoredStyles = new List<ScrTag>();

			// Mark invalid paragraph tags
			XPathNodeIterator paraIterator = xmlDocument.CreateNavigator().Select("//para | //book | //chapter | //sidebar");
			while (paraIterator.MoveNext())
			{
				// Paragraphs under replaced or hidden base content are not style-checked.
				if (IsInsideReplacedBaseContent(paraIterator.Current))
					continue;
				// Mark non-existent tags as unrecognized, X-tags, and invalid paragraph tags
				if (!TagValidator.IsParagraphTagValid(ignoredStyles, this.ScrStylesheet.GetTag(paraIterator.Current.GetAttribute("style", "")), true))
					InsertStyleStatus(paraIterator.Current, "invalid");
			}

			XPathNodeIterator charIterator = xmlDocument.CreateNavigator().Select("//char | //verse | //link | //figure");
			while (charIterator.MoveNext())
			{
				XPathNavigator parent;
				// If in a footnote, check for a valid footnote char style
				XPathNavigator noteAncestor = charIterator.Current.SelectSingleNode("ancestor::note[1]");
				if (noteAncestor != null)
				{
					parent = noteAncestor;
					// Now walk the ancestor list in reverse to see the first useful ancestor within a footnote
					XPathNavigator curAncestor = charIterator.Current.SelectSingleNode("ancestor::*[1]");
					bool inCrossRef = false;
					// Climbs from the nearest ancestor up to the note; any "xq" ancestor makes the
					// element count as paragraph content, so it is not checked against the note's
					// style.
					while (curAncestor != null && curAncestor.Name != "note")
					{
						// If the ancestor is a cross-ref, treat it as para content and don't validate against parent marker
						if (curAncestor.GetAttribute("style", "") == "xq")
						{
							inCrossRef = true;
							break;
						}
						curAncestor = curAncestor.SelectSingleNode("ancestor::*[1]");
					}
					if (inCrossRef)
						continue;
				}
				else
				{
					parent = charIterator.Current.SelectSingleNode("ancestor::para[1]");
				}
				// Elements with no para or note ancestor are not checked; an empty OccursUnder
				// list means the style is allowed anywhere.
				if (parent != null)
				{
					List<string> occursUnder = this.ScrStylesheet.GetTag(charIterator.Current.GetAttribute("style", "")).OccursUnderList;
					if (occursUnder.Count > 0 && !occursUnder.Contains(parent.GetAttribute("style", "")))
						InsertStyleStatus(charIterator.Current, "invalid");
				}
			}
		}

		private static bool IsInsideReplacedBaseContent(XPathNavigator nav)
		{
			string val = (string)nav.Evaluate("string(../@usfmModify)");
			return val == "replaced" || val == "hidden" || val == "missingreplaced" || val == "disconnectedreplace";
		}
		private static void InsertStyleStatus(XPathNavigator node, string status)
		{
			XPathNavigator nav = node.CreateNavigator();
			// A status already present is kept, so the first mark wins.
			if (nav.GetAttribute("status", "") == "")
				nav.CreateAttribute("", "status", "", status);
		}

		private void AnnotateUsx(XmlDocument xmlDocument, Object usfmObj)
		{
			// Converting a ScrText to a MergedStudyBible resets the underlying cached ScrText versification.
			// So we need to update it here.
			if (scrText != null && scrText.Settings.Versification != versification)
			{
				versification = scrText.Settings.Versification;
			}

			var annotator = new Annotator(annotationSources, scrText, verseRef.BookNum, versification);
			lastAnnotationsMap = annotator.AnnotateUsx(xmlDocument.CreateNavigator(), usfmObj);
			if (AnnotationsMapped != null)
				AnnotationsMapped(this, new AnnotationsMappedEventArgs(lastAnnotationsMap));
		}

		/// <summary>
		/// Converts the given USX document to a string HTML representation for use by an HTML
		/// editing control. This method calls the view's forward XSL transform. The parameters
		/// used were cached when the view was instantiated.
		/// </summary>
		private string ConvertUsxToXhtml(XmlDocument usx, string book)
		{
			// Set parameters to transform
			XsltArgumentList argList = new XsltArgumentList();
			argList.AddExtensionObject("urn:extensions", new XsltExtensions());
			argList.AddExtensionObject("urn:usfmextensions", new UsfmXsltExtensions(ScrStylesheet));
			// Add cached parameters to the list
			foreach (string parameter in xslParams.Keys)
				argList.AddParam(parameter, "", xslParams[parameter]);
			argList.AddParam("book", "", book);

			StringBuilder sb = new StringBuilder();
			XmlWriter writer = XmlWriter.Create(sb, view.CompiledXslForward.OutputSettings);
			view.CompiledXslForward.Transform(XmlReader.Create(new StringReader(usx.OuterXml)), argList,
				writer, view.XmlResolver);
			writer.Flush();

			// Due to a limitation in how text is output, when we extra attributes we have to use a special comment
			// to smuggle them through. Here, convert those special comments into attribute syntax.
			// Do this repeatedly in case it was actually nested
			string result = sb.ToString();
			int len;
			do
			{
				len = result.Length;
				// Each pass joins one pair of adjacent comments; it repeats until the length stops
				// changing, so runs of any length end up as one comment.
				result = commentRemoverRegex.Replace(result, @"<!--usfm:$1");
			} while (len != result.Length);

			return result;
		}
	}
}
