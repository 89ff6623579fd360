using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using NetLoc;
using Paratext.Base.Keyboarding;
using Paratext.Base.ScriptureEditor.CallerHighlighting;
using Paratext.Base.ScriptureEditor.EditHandlers;
using LinkClickedEventArgs = Paratext.Base.ScriptureEditor.EditHandlers.LinkClickedEventArgs;
using Paratext.Base.ScriptureEditor.VerseHighlighting;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using Paratext.Base.StudyBible;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.UI.Winforms;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor
{
	public class UsfmSinglePaneControl : FormattedEditorControl, UsfmPane, EditHandlerContext, EditOps, CallerHighlightSynchronizable, UsfmSelectable
	{
		/// <summary>Arbitrary resources that, for whatever reason, do not have a limit for copying.</summary>
		private readonly HashSet<string> unlimitedCopyResources = new HashSet<string> { "HBKENG", "HBKFRA", "HBKESP", "HBKPT" };
		/// <summary>
		/// Minimum number of characters to copy if only a limited number are
		/// available. For projects with no limits, we do not trim the pasted
		/// text.
		/// </summary>
		private const int minResourceCopyLimit = 400;
		private ScrText scrText;
		private ScriptureView view;
		private string css;
		private VerseRef baseVerseRef;
		private UsfmXhtmlConverter usfmXhtmlConverter;
		private List<EditHandler> editHandlers;
		private SelectionStyleTagsImpl selectionStyleTagsImpl;
		private VerseRef currentVerseRef;
		private bool currentRefSetFromBase;
		private bool updatingReference;
		private AnnotationToolTipEditHandler annotationToolTipEditHandler;
		private AnnotationClickEditHandler annotationClickEditHandler;
		private bool useMarkerPopup = true;
		private MarkerDropdownEditHandler markerDropdownEditHandler;
		private readonly DragDropEnabler dragDropEnabler;
		private readonly AltXHandler altXHandler;
		private readonly ScriptureEditorControl owningEditorControl;
		private readonly CallerHighlighter callerHighlighter;
		private KeyboardHelper keyboardHelper;
		private double zoom;
		private bool calledSetupAtLeastOnce;
		private StudyBibleEditHandler _studyBibleEditHandler;
		private readonly VerseHighlighter verseHighlighter;
		private IContainer components;

		#region Events

		/// <summary>
		/// Editor's scripture selection changed - navigate to the newly selected scripture.
		/// </summary>
		public event EventHandler<ScriptureSelectionGotoEventArgs> ScriptureSelectionGoto = delegate { };

		/// <summary>
		/// A context menu is being created on the editor control.
		/// </summary>
		public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu = delegate { };

		/// <summary>
		/// A link has been clicked in this control
		/// </summary>
		public event EventHandler<LinkClickedEventArgs> LinkClicked = delegate { };

		/// <summary>
		/// The scripture reference for the current location in the editor control has changed.
		/// </summary>
		public event EventHandler ReferenceChanged = delegate { };

		/// <summary>
		/// Selected scripture within the editor has changed.
		/// </summary>
		public event EventHandler SelectionChanged = delegate { };

		/// <summary>
		/// Notification that the editor has been selected. Handle this event to perform
		/// actions based on the editor being "active" (eg. Setting Main Window status
		/// bar properties and depressing toolbar buttons).
		/// </summary>
		public event EventHandler<FocusNotifyEventArgs> FocusNotify = delegate { };

		/// <summary>
		/// Focus notification when the editor loses focus.
		/// </summary>
		public event EventHandler FocusLost = delegate { };

		/// <summary>
		/// The USFM has been changed.
		/// </summary>
		public event EventHandler UsfmChanged = delegate { };

		/// <summary>
		/// Fired when a sidebar item with the specified ID should be selected and opened/noticed
		/// </summary>
		public event EventHandler<Guid> OpenSidebar = delegate { };

		public event HandledEventHandler BeforeCopy = delegate { };
		public event HandledEventHandler BeforeCut = delegate { };
		public event HandledEventHandler BeforePaste = delegate { };

		#endregion

		#region Constructor

		public UsfmSinglePaneControl(ScriptureEditorControl owningEditorControl)
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
			this.owningEditorControl = owningEditorControl;
			// Allow tabs in HTML
			HtmlEditor.AcceptsTab = true;
			HtmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;
			// Watch for edits
			ContentEdited += UsfmSinglePaneControl_ContentEdited;
			// Watch for source changes
			SourceChanged += UsfmSinglePaneControl_SourceChanged;
			// Allow views context menu to be extended by handlers
			ContextMenuEditHandler.CreateContextMenu += (s, e) => CreateContextMenu(this, e);
			// Create contextual highlighters
			callerHighlighter = new CallerHighlighter(HtmlEditor);
			verseHighlighter = new VerseHighlighter(this, HtmlEditor);
			dragDropEnabler = new DragDropEnabler(HtmlEditor);
			altXHandler = AltXHandler.Handle(this);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Get the updated CSS for this control based on zoom and font fallback chain.
		/// Also updates read-only color for study bible books.
		/// </summary>
		private string Css
		{
			get
			{
				string updatedCss = Theme.Current.ReplaceTokens( usfmXhtmlConverter.GetCss(Zoom, FontFamily.Families.Select(x => x.Name).ToList()), true);

				// The check is made on every read because a project may stop being a study Bible
				// additions project between loads.
				if (scrText != null &&
					scrText.Settings.IsStudyBibleAdditions) // it could be that it was but is no longer when we switch
				{
					Color backColor = Theme.Current.GetColor("text_normal");
					// For study Bible, need to add read-only colorness of non-editable text
					updatedCss += string.Format("body div:not([attachmentId]) > div.readOnly" +
						"{{ color: rgba({0}, {1}, {2}, .4); }}", backColor.R, backColor.G, backColor.B) +
						CSSCreator.CreateReadonlyColorUsfmCss(scrText.ScrStylesheet(Reference.BookNum));
				}

				return updatedCss;
			}
		}

		#endregion

		#region Public loading/setting methods

		/// <summary>
		/// Loads the editor from the given scripture text, view and stylesheet
		/// (projects style sheet for external). Properties of this control (zoom, marker
		/// auto-display) will be retained after the call unless overridden by the new view
		/// settings.
		/// </summary>
		/// <param name="scrText">Paratext project</param>
		/// <param name="view">Editor view defining editing tools and functionality to be used
		/// in this editor control.</param>
		/// <param name="usfmXhtmlConverter">Convertor between USFM and XHTML using the appropriate stylesheet</param>
		/// <param name="scrStylesheet">The ScrStylesheet in effect for the selected USFM. This stylesheet will be used to build tag
		/// lists. </param>
		/// <param name="baseVerseRef">The base verse reference of the whole USFM (i.e. the first verse in the USFM)</param>
		/// <param name="usfm">The USFM source to be loaded</param>
		public void LoadUsfm(ScrText scrText, ScriptureView view, UsfmXhtmlConverter usfmXhtmlConverter,
			ScrStylesheet scrStylesheet, VerseRef baseVerseRef, object usfm)
		{
			// On the first call this.scrText is still null, so for a non-null project the || stops
			// here and this.view, which is still null, is never dereferenced.
			bool requiresNewControl =
				this.scrText != scrText ||
				!this.view.Equals(view) ||
				this.usfmXhtmlConverter?.Reversible != usfmXhtmlConverter.Reversible;

			// The handler is detached from the old converter before it is replaced, so mappings
			// raised by a converter this pane no longer uses cannot overwrite the annotation maps
			// of the current one.
			if (this.usfmXhtmlConverter != null)
			{
				this.usfmXhtmlConverter.AnnotationsMapped -= usfmXhtmlConverter_AnnotationsMapped;
				this.usfmXhtmlConverter = null;
			}

			// This is computed before the field is overwritten. It decides both whether the scroll
			// position is kept and whether the current reference is reset to the new base.
			var baseVerseRefChanged = !Equals(this.baseVerseRef, baseVerseRef);

			this.scrText = scrText;
			this.view = view;
			this.baseVerseRef = baseVerseRef;
			this.usfmXhtmlConverter = usfmXhtmlConverter;
			this.usfmXhtmlConverter.AnnotationsMapped += usfmXhtmlConverter_AnnotationsMapped;
			// Css reads scrText and usfmXhtmlConverter, so it must be evaluated only after those
			// fields are assigned above.
			var newCss = this.Css;
			bool requiresCssChange = newCss != css;
			css = newCss;

			selectionStyleTagsImpl = new SelectionStyleTagsImpl(HtmlEditor, scrStylesheet);

			// The page and edit handlers are rebuilt only when the project, view, converter
			// reversibility or CSS changed, or on the first load. Otherwise only the source is
			// replaced below.
			if (requiresNewControl || requiresCssChange || !calledSetupAtLeastOnce)
			{
				var baseHtml = EditorBaseHtml.Replace("{$CSS}", css);
				if (scrText.Settings.Vertical)
					baseHtml = baseHtml.Replace("<!-- META -->", "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=8\" >");
				CreateEditHandlers();
				var form = FindForm();
				if (form != null)
					Zoom = DefaultZoomMemento.GetZoom(scrText, form.Name);
				Setup(editHandlers, baseHtml, usfmXhtmlConverter.Reversible, view.Settings.EditMode == ViewEditMode.ReadOnly);
				calledSetupAtLeastOnce = true;
				if (view.Settings.EditMode == ViewEditMode.ReadOnly)
					MakeBodyReadOnly();
			}

			SetSource(usfm, baseVerseRefChanged ? SetSourceProperties.AsNewUsfm : SetSourceProperties.PreserveCurrentScrollPosition);

			// The base reference replaces the current one whenever it is unset or the base moved.
			// currentRefSetFromBase then lets the first user-placed reference be reported even
			// when it equals the base.
			if (currentVerseRef.IsDefault | baseVerseRefChanged)
			{
				currentVerseRef = baseVerseRef;
				currentRefSetFromBase = true; // always take new base ref, until user sets a different one.
			}

			HtmlEditor.ContentLangId = scrText.Language.Id;

			// The keyboard helper is tied to the project, so it is recreated on every load and the
			// old one is disposed first.
			if (keyboardHelper != null)
				keyboardHelper.Dispose();
			keyboardHelper = KeyboardHelper.Create(this, scrText);

			// Keyboard activation is deferred to the UI thread and only happens if this pane has
			// focus by then, so an inactive tab does not switch the keyboard.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				// only activate the active tab.
				if (Focused)
					keyboardHelper.ActivateKeyboard();
			});
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Call this after the control has been loaded
		/// </summary>
		public override void Setup(List<EditHandler> additionalEditHandlers, string baseHtml, bool reversible, bool viewReadOnly = false)
		{
			// The base does not keep the zoom, so setting it again here reapplies the CSS and
			// saves it.
			base.Setup(additionalEditHandlers, baseHtml, reversible, viewReadOnly);
			// Refresh because we don't remember the zoom value in the base.
			Zoom = zoom;
		}
		private UsfmXhtmlConverter UsfmXhtmlConverter
		{
			get	{ return usfmXhtmlConverter; }
		}

		public ScriptureView View
		{
			get { return view; }
		}

		public bool VerseHistoryView { get; set; }

		/// <summary>
		/// To disable verse highlighting - used for module preview
		/// </summary>
		public bool VerseHighlightingDisabled { get; set; }

		/// <summary>
		/// Controls the Zoom factor for the HtmlControl (100% is normal size).
		/// </summary>
		public override double Zoom
		{
			get
			{
				return this.zoom;
			}
			set
			{
				this.zoom = value;
				// The CSS is rebuilt because it embeds the zoom. The value is then saved per
				// project and form, with a null form name when the control has no form.
				Perform(delegate
				{
					ChangeCss(Css);
				});
				string formName = null;
				Form controlForm = FindForm();
				if (controlForm != null)
					formName = controlForm.Name;
				DefaultZoomMemento.SaveZoom(scrText, formName, value);
			}
		}

		/// <summary>
		/// write-only - set true or false to determine whether or not to allow editing
		/// </summary>
		/// <value><c>true</c> user can edit; otherwise, <c>false</c>.</value>
		public override bool UserCanEdit
		{
			set
			{
				base.UserCanEdit = value;
				dragDropEnabler.Editable = value;
			}
		}

		/// <summary>
		/// Insert HTML data, ignoring the current selection
		/// </summary>
		/// <param name="htmlData"></param>
		public void Insert(string htmlData)
		{
			quavitra.IHTMLSelectionObject selectionObject = HtmlEditor.HtmlDocument2.GetSelection();

			// With no selection object, nothing is inserted.
			if (selectionObject == null)
				return;

			var range = (quavitra.IHTMLTxtRange)selectionObject.createRange();
			range.pasteHTML(htmlData);
			range.select();
		}
		#endregion

		#region Event handlers to raise events on parent editor control

		public bool SkipRoundTripCheck { get; set; }

		/// <summary>
		/// Used by UsfmPane interface
		/// </summary>
		public virtual bool CheckFocusOnPane => false;

		private void linkClickedEditHandler_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			LinkClicked(this, e);
		}

		#endregion

		#region Private methods

		private void CreateEditHandlers()
		{
			editHandlers = new List<EditHandler>();

			// This handler is added first so that it sees events before every handler added after
			// it.
			if (view.Settings.EditMode == ViewEditMode.ReadOnlyOutsideHiddenRegions)
			{
				editHandlers.Add(new PartiallyEditableEditHandler(HtmlEditor));
			}

			// Create these in order and if one is to be executed BEFORE the one
			// already in the list make sure we insert it the right way.

			editHandlers.Add(new NextPrevVerseEditHandler(HtmlEditor));

			// USFM will not be editable in either of the next two cases.
			bool USFMEditable = !scrText.Settings.IsStudyBibleAdditions || scrText.Settings.LocalBooksPresentSet.IsSelected(baseVerseRef.BookNum);
			bool simpleFootnotes = true;
			bool includeExtendedStudyBibleNotes = false;
			if (!USFMEditable)
			{
				// In this case, we don't want the amount of clutter we get from
				// footnotes and cross references.
				simpleFootnotes = false;
				// We want text like /xstudybibleref and hence want Extended Notes
				includeExtendedStudyBibleNotes = true;
			}
			markerDropdownEditHandler = new MarkerDropdownEditHandler(this, this,
					new MarkerItemSource(this.ScrStylesheet, MarkerItemSource.Modes.Character)
					{
						IncludeSpecialStyles = USFMEditable, IncludeNotes = simpleFootnotes,
						AllowExtendedNotes = includeExtendedStudyBibleNotes
					},
					new MarkerItemSource(this.ScrStylesheet, MarkerItemSource.Modes.Paragraph)
					{
						IncludeSpecialStyles = USFMEditable, IncludeNotes = simpleFootnotes,
						AllowExtendedNotes = includeExtendedStudyBibleNotes
					},
					view.Settings.UseMarkerPopup && useMarkerPopup, true,
					!view.Settings.SmartEnter && view.Settings.AllowsEnter);
			editHandlers.Add(markerDropdownEditHandler);

			Font displayFont = new Font(
				scrText.Language.FontName,
				(float)scrText.Language.FontSize);

			annotationToolTipEditHandler = new AnnotationToolTipEditHandler(this, displayFont, scrText.RightToLeft);
			editHandlers.Add(annotationToolTipEditHandler);

			annotationClickEditHandler = new AnnotationClickEditHandler(this, HtmlEditor);
			editHandlers.Add(annotationClickEditHandler);

			editHandlers.Add(new CallerToolTipEditHandler(this, displayFont, scrText.RightToLeft));
			editHandlers.Add(new NoteCalleeToolTipEditHandler(this, displayFont, scrText.RightToLeft));

			editHandlers.Add(new FigureEditHandler(HtmlEditor, this));

			editHandlers.Add(new KeyPressEditHandler(this, this, view.Settings.AllowsEnter, view.Settings.AllowsBackslash,
			  view.Settings.SmartEnter));

			LinkClickedEditHandler linkClickedEditHandler = new LinkClickedEditHandler(this, HtmlEditor, this);
			linkClickedEditHandler.LinkClicked += linkClickedEditHandler_LinkClicked;
			editHandlers.Add(linkClickedEditHandler);
			editHandlers.Add(new DoubleClickEditHandler(HtmlEditor));
			editHandlers.Add(new AutoCorrectEditHandler(HtmlEditor, scrText));
			editHandlers.Add(new AutoReplaceEditHandler(HtmlEditor, scrText));

			editHandlers.Add(new CallerClickedEditHandler(owningEditorControl, this, HtmlEditor, this,
					guid => OpenSidebar(this, guid)));
			editHandlers.Add(new NoteCalleeClickedEditHandler(this, HtmlEditor, this, scrText));

			editHandlers.Add(new RubyGlossClickedEditHandler(this, HtmlEditor, view.Name));
			if (scrText.Settings.IsStudyBible)
				editHandlers.Add(new InsertStudyBibleCategoryEditHandler(this, HtmlEditor, this));

			if (scrText.Settings.IsStudyBibleAdditions)
			{
				_studyBibleEditHandler = new StudyBibleEditHandler(this, HtmlEditor, scrText,
					markerDropdownEditHandler, this);
				_studyBibleEditHandler.BeforeReadOnlyEnforced += UsfmSinglePaneControl_BeforeReadOnlyEnforced;

				editHandlers.Add(_studyBibleEditHandler);
			}

			if (view.Settings.AutoVerseNumbers)
			{
				editHandlers.Add(new AutoVerseNumberEditHandler(HtmlEditor, this));
			}

			if (HtmlEditor.CopyPasteBehaviour != null)
			{
				// Tell formatted editor to replace nbsp with tilde if these
				// things are not available in select views.
				HtmlEditor.CopyPasteBehaviour.SetReplaceNbspWithTilde(
					!scrText.Settings.AllowInvisibleChars);

				HtmlEditor.CopyPasteBehaviour.BeforeCopy += (sender, args) => BeforeCopy(sender, args);
				HtmlEditor.CopyPasteBehaviour.BeforeCut += (sender, args) => BeforeCut(sender, args);
				HtmlEditor.CopyPasteBehaviour.BeforePaste += (sender, args) => BeforePaste(sender, args);
			}
		}

		private void usfmXhtmlConverter_AnnotationsMapped(object sender, AnnotationsMappedEventArgs e)
		{
			annotationClickEditHandler.AnnotationMap = e.AnnotationMap;
			annotationToolTipEditHandler.AnnotationMap = e.AnnotationMap;
		}

		protected override object ConvertXhtmlToSource(string xhtml, object existingSource)
		{
			if (scrText != null)
			{
				// Normalize with the appropriate script text, so that it does
				// not change these lines by normalizing according to the default
				// Unicode form instead.
				xhtml = scrText.Normalize(xhtml);
			}
			return usfmXhtmlConverter.XhtmlToUsfm(xhtml, existingSource);
		}

		// Set convertedUsx argument non-null if you already have a converted USX document you can use
		// for generated annotations and other purposes.
		// (Passing it as an argument makes sure it is discarded when it won't remain valid.
		// Also, it saves converting to XML twice in some cases where we already have it.)
		protected override string ConvertSourceToXhtml(object source, XmlDocument convertedUsx,
			Dictionary<string, Annotation> lastAnnotationsMap)
		{
			// We get to this method for non-Study Bible additions (comparison, for instance),
			// and from formatted, where we only have projected to SBA, not for regular Study Bibles
			// (but we need to take care of them as well.)
			if (source is string content)
			{
				var normalizedUsfm = source;
				if (scrText != null)
				{
					// Normalize with the appropriate script text, so that it does
					// not change these lines by normalizing according to the default
					// Unicode form instead.
					normalizedUsfm = scrText.Normalize(content);
				}
				return usfmXhtmlConverter.UsfmToXhtml(normalizedUsfm, convertedUsx, lastAnnotationsMap);
			}

			var formattedHtml = "";
			ProgressUtils.Execute(Localizer.Str("UsfmSinglePaneControl_FormattingText",
				"Formatting text for Study Bible"), () =>
				{
					formattedHtml = usfmXhtmlConverter.UsfmToXhtml(source, convertedUsx,
						lastAnnotationsMap);
				});
			return formattedHtml;
		}

		public override SelectionRestorer CreateSelectionRestorer()
		{
			//to speed-up the regular editor we use special restorer
			if (!this.view.Settings.PreserveWhitespace)
				return new FirefoxUsfmSelectionRestorer(this.HtmlEditor);

			return base.CreateSelectionRestorer();
		}

		// Used if the round trip check fails.
		protected override string GetDebuggingSource()
		{
			StringBuilder builder = new StringBuilder();
			string usfm = Usfm.ToString();
			builder.AppendLine("USFM------------------------------------");
			builder.AppendLine(usfm);
			builder.AppendLine("XHTML-----------------------------------");
			builder.AppendLine(UsfmXhtmlConverter.UsfmToXhtml(usfm));

			builder.AppendLine("USX-------------------------------------");
			// A failure while building the USX section is swallowed so that the other sections
			// still reach the output.
			try
			{
				List<UsfmToken> tokens = UsfmToken.Tokenize(ScrStylesheet, usfm, view.Settings.PreserveWhitespace);
				var doc = new XmlDocument();
				var navigator = doc.CreateNavigator();
				using (var writer = navigator.AppendChild())
				{
					UsfmToUsx.ConvertToXmlWriter(scrText, ScrStylesheet, tokens, writer, false, null);
					writer.Flush();
				}

				builder.AppendLine(doc.OuterXml);
			}
			catch
			{
				// Ignore this, we're just trying to provide better debugging info.
			}
			builder.AppendLine("HTML-----------------------------------");
			builder.AppendLine(base.GetDebuggingSource());
			return builder.ToString();
		}

		#endregion

		#region Text analysis

		[Browsable(false)]
		public VerseRef Reference
		{
			get
			{
				return currentVerseRef;
			}
			set
			{
				SetReference(value, true);
			}
		}

		public void SetReference(VerseRef reference, bool scrollIntoView = true)
		{
			Perform(delegate
			{
				// Perform may run this later, after the control has been disposed.
				if (IsDisposed)	// Avoid double click delay causing disposed exception
					return;
				quavitra.IHTMLElement verseRefElement = VerseRefHtmlUtilities.FindPreviousClosestVerseRefElement(
					HtmlEditor, reference);
				if (verseRefElement == null)
					return;
				// The flag makes the selectionchange raised by this selection skip its own
				// reference update, and it suppresses ReferenceChanged. A programmatic
				// SetReference therefore never raises that event.
				updatingReference = true;
				SelectUsfm(verseRefElement, 0, 0, scrollIntoView, scrText.Settings.AllowInvisibleChars);
				UpdateCurrentReference();
				updatingReference = false;
			});
		}

		/// <summary>
		/// Select USFM relative to a verse reference element. Uses the beginning of the verse as the zero offset.
		/// </summary>
		/// <param name="verseRefElement">Verse reference element</param>
		/// <param name="offset">Character offset (in USFM) after the verse reference</param>
		/// <param name="length">Length (in USFM) from the offset to select</param>
		/// <param name="scrollIntoView">'true' to scroll into view</param>
		/// <param name="allowInvisibleChars">'true' if invisible characters are valid</param>
		/// <returns>True if the exact selection was made, false if clipped at end of the verse</returns>
		private bool SelectUsfm(quavitra.IHTMLElement verseRefElement, int offset, int length, bool scrollIntoView,
			bool allowInvisibleChars)
		{
			VerseRef refForElement = VerseRefHtmlUtilities.GetReferenceForElement(verseRefElement,
				baseVerseRef.Book, baseVerseRef.Versification);

			if (refForElement.IsDefault)
				return false;

			quavitra.IMarkupPointer startPointer = HtmlUtilities.GetStartPointer(verseRefElement);

			// The minimum offset applies only to a bare insertion point (offset and length both
			// zero). It places the caret past the verse number text instead of before it.
			int minOffset = offset == 0 && length == 0 ? CalculateMinumumVerseOffset(refForElement) : 0;


			bool movedAll = UsfmHtmlUtilitiesUI.SeekUsfmPosition(startPointer,
				Math.Max(minOffset, offset), null, null);
			quavitra.IMarkupPointer endPointer = HtmlUtilities.DuplicatePointer(startPointer);
			// The end pointer is advanced only if the start reached the requested offset.
			// Otherwise the range stays collapsed and the method reports false.
			if (movedAll)
				movedAll = UsfmHtmlUtilitiesUI.SeekUsfmPosition(endPointer, length, null, null);

			// Go to editable text, if any
			bool movedToEditableRegion = HtmlUtilities.MoveToEditableRegion(startPointer, 15) &&
				HtmlUtilities.MoveToEditableRegion(endPointer, 15);

			quavitra.IHTMLTxtRange range = HtmlUtilities.GetRangeFromPointers(startPointer, endPointer);

			if (scrollIntoView)
				HtmlEditor.ScrollIntoViewWithContext(range, 1);

			// Only set this selection if I did not move me across verse number edits
			// even on a verse with no scripture present...
			if (movedToEditableRegion && Equals(verseRefElement,
				VerseRefHtmlUtilities.FindVerseRefElement(HtmlUtilities.GetStartPointer(range))))
			{
				range.select();
			}
			else
			{
				// Collapse selection on reference
				quavitra.IMarkupPointer start = HtmlUtilities.GetStartPointer(verseRefElement);
				quavitra.IHTMLTxtRange newRange = HtmlUtilities.GetRangeFromPointers(start, start);
				newRange.select();
			}

			// This almost works, except that no verse of requested length exists, already verse reference
			// does not exist
			return movedAll;
		}

		/// <summary>
		/// There's an odd feature in formatted text where the zero'th verse is ignored, unless it's the
		/// zero'th verse of chapter 1, in which case it's calculated as the length of the book +4.
		/// We ignore that odd feature by calculating the length of the "verse number" accordingly
		/// </summary>
		/// <param name="verseRef"></param>
		/// <returns></returns>
		private int CalculateMinumumVerseOffset(VerseRef verseRef)
		{
			//either verse 0 of chapter == 1 or the verse 1 of any chapter
			return (verseRef.Verse == "0" && verseRef.Chapter == "1") ?
				verseRef.Book.Length + 5 :
				verseRef.Verse == "0" ? verseRef.Chapter.Length + 4 : verseRef.Verse.Length + 4;
		}

		public bool ReformattingInProgress
		{
			get { return reformattingInProgress; }
		}

		#endregion

		#region Usfm Get/Set

		/// <summary>
		/// The actual underlying Usfm as either a string or a Study Bible Addition Source Object.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		public object Usfm
		{
			get
			{
				return Source;
			}
			set
			{
				Perform(() => SetSource(value, SetSourceProperties.ReplaceAll));
			}
		}

		/// <summary>
		/// Return the USFM that was converted (if we've done that), so we can check later that is it unchanged.
		/// </summary>
		public XmlDocument LoadedUsx
		{
			get { return usfmXhtmlConverter.LastUsx; }
			set { usfmXhtmlConverter.LastUsx = value; }
		}

		/// <summary>
		/// Return the Annotations that were recorded for our USX (if we've done that), so we can check later that is it unchanged.
		/// </summary>
		public Dictionary<string, Annotation> LastAnnotationsMap
		{
			get { return usfmXhtmlConverter.LastAnnotationsMap; }
			set { usfmXhtmlConverter.LastAnnotationsMap = value; }
		}

		/// <summary>
		/// Return the selected text (partial verses, whole verses or sequence of whole verses)
		/// </summary>
		[Browsable(false)]
		public ScriptureSelection Selection
		{
			get
			{
				// Null means nothing is loaded. Otherwise, if the editor selection cannot be
				// converted, a selection at the base verse is returned.
				if (baseVerseRef.IsDefault)
					return null;

				return VerseRefHtmlUtilities.ConvertSelectionToScriptureSelection(
					HtmlEditor, baseVerseRef, PostProcessUsfm) ?? new ScriptureSelection(baseVerseRef);
			}
		}

		/// <summary>
		/// Returns the Stylesheet for the loaded book or the empty stylesheet if
		/// no book is loaded (should not be seen by the user).
		/// </summary>
		[Browsable(false)]
		public ScrStylesheet ScrStylesheet
		{
			get { return scrText.ScrStylesheet(baseVerseRef.BookNum); }
		}

		/// <summary>
		/// Set the selection from scripture units. Use zero length to put insertion point in that location.
		/// </summary>
		/// <param name="verseRef">Starting verse of selection</param>
		/// <param name="offset">Length of offset from start of verse in USFM</param>
		/// <param name="length">Length of selection in USFM (maybe should be in USX?), or zero for an insertion point</param>
		/// <param name="allowFocus">'true' to allow setting focus to take place during this selection</param>
		/// <param name="scrollIntoView">'true' to ensure the selection is visible</param>
		/// <returns>True if the exact selection was made, false if clipped at end of verse</returns>
		public bool SetSelection(VerseRef verseRef, int offset, int length, bool allowFocus, bool scrollIntoView)
		{
			bool isSelection = false;
			quavitra.IHTMLElement verseRefElement = VerseRefHtmlUtilities.FindVerseRefElement(HtmlEditor, verseRef, ref isSelection);

			if (verseRefElement == null)
				return false;
			else if (!isSelection)
			{
				SelectUsfm(verseRefElement, 0, 0, scrollIntoView, scrText.Settings.AllowInvisibleChars);
				return false;
			}

			return SelectUsfm(verseRefElement, offset, length, scrollIntoView, scrText.Settings.AllowInvisibleChars);
		}

		/// <summary>
		/// Ensures that the selection is visible in scrolled editor control
		/// </summary>
		public void ScrollSelectionIntoView()
		{
			quavitra.IHTMLTxtRange range = HtmlUtilities.GetSelection(HtmlEditor.HtmlDocument2);
			if (range != null)
				HtmlEditor.ScrollIntoViewWithContext(range, 1);
		}

		/// <summary>
		/// Select an item based on its guid. Up this point, OpenSidebar is only fired as part of a click event. This allows
		/// any click to select an item that was preceded by a right click on a callout.
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="atStart"></param>
		/// <returns></returns>
		public bool SelectItemByGuid(Guid guid, bool atStart = true)
		{
			var element = HtmlEditor.DocumentHTML.GetElementByID(guid.ToString());
			// Some elements carry their GUID only in an attachmentid attribute rather than an id.
			// GetAttribute yields DBNull when the attribute is absent.
			if (element == null)
			{
				// search for the tag instead
				var divs = HtmlEditor.DocumentHTML.GetElementsByTagName("div");
				foreach (quavitra.IHTMLElement div in divs)
				{
					var id = div.GetAttribute("attachmentid", 0);
					if (id != DBNull.Value && Guid.TryParse(id as string, out Guid newId))
					{
						if (newId.Equals(guid))
						{
							element = div;
							break;
						}
					}
				}
			}
			if (element == null)
				return false;
			//If it's footnote replacement text, navigate to the first token after the replacement
			if (element.className.Contains("usfmModify_replace") || element.className.Contains("usfmModify_replacefootnote"))
			{
				element = ((Adaptor.HTMLElementAdaptor)element).GetChildOfType("div");
				if (element == null)
					return false;
			}

			var rng = HtmlUtilities.GetSelection(HtmlEditor.HtmlDocument2);
			if (rng == null)
				return false;
			rng.moveToElementText(element);
			rng.collapse(atStart);
			rng.select();
			HtmlEditor.ScrollIntoViewWithContext(rng, 0);
			return true;
		}

		/// <summary>
		/// Return the ScrText
		/// </summary>
		[Browsable(false)]
		public ScrText ScriptureText
		{
			get { return scrText; }
		}

		/// <summary>
		/// return the BBBCCCVVV book reference the editor control was loaded with (no verse offset!)
		/// </summary>
		[Browsable(false)]
		public VerseRef BaseReference
		{
			get { return baseVerseRef; }
		}

		#endregion

		#region Private event handlers

		public void UpdateSelectionAndReference()
		{
			if (!updatingReference)
				UpdateCurrentReference();

			if (SelectionChanged != null)
			{
				SelectionChanged(this, EventArgs.Empty);
			}
		}

		private void HtmlEditor_HtmlEvent(object s, quavitra.HtmlEventArgs e)
		{
			if (IsDisposed)
				return;
			// A selectionchange updates the reference first, then raises SelectionChanged.
			if (e.Event.EventType == "selectionchange")
				UpdateSelectionAndReference();
			if (FocusNotify != null)
			{
				// We only care about focusin events that bubble up from a USFM control - no KeyPress events should occur
				//  at this level because HTML controls will capture them before we see them here...Oops, they were being
				//  captured for the F1 key, so we ignore that one case now. There could be other cases where we care.
				if (e.Event.EventType == "focusin" || e.Event.EventType == "keypress" || e.Event.EventType == "click")
				{
					// Focus is taken only when the editor is not already the active control, so
					// repeated events do not refocus it.
					if (ActiveControl != HtmlEditor)
					{
						Select();
						Focus();
					}
					FocusNotify(this, new FocusNotifyEventArgs(false));
				}
			}
			if (e.Event.EventType == "focusout")
				FocusLost(this, EventArgs.Empty);
		}

		private void UsfmSinglePaneControl_ContentEdited(object sender, EventArgs e)
		{
			UsfmChanged(this, e);
		}

		private void UsfmSinglePaneControl_SourceChanged(object sender, EventArgs e)
		{
			UsfmChanged(this, e);
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Update the current reference from the current selection, and raise changed
		/// event if changed.
		/// </summary>
		private void UpdateCurrentReference()
		{
			// With no selection or insertion point the last reference is kept, for example while
			// an empty page is shown.
			if (!HtmlEditor.GetSelectionDetails().DoesSelectionOrInsertionPointExist())
				return; // so we can retain the last reference seen when we go to an empty screen.
			VerseRef newRef = VerseRefHtmlUtilities.GetVerseRefFromPreviousElements(HtmlEditor.GetSelectionDetails().GetPreviousElements(), baseVerseRef);
			// An unchanged reference is ignored, except when the current one came from the base
			// reference. In that case the first real position is still reported.
			if (newRef.IsDefault ||
				(!currentVerseRef.IsDefault &&
				!currentRefSetFromBase &&
				newRef.Equals(currentVerseRef)))
				return;
			currentVerseRef = newRef;
			currentRefSetFromBase = false;

			// Verse highlighting is turned off for books outside the canon before the highlighter
			// refreshes.
			VerseHighlightingDisabled = !Canon.IsCanonical(newRef.BookNum);
			verseHighlighter.Update();

			if (!VerseHistoryView && !updatingReference)
				ReferenceChanged(this, EventArgs.Empty);

			// This was causing the whole file to be reformatted in Empty
			// Study Bible as people navigated through Scripture (to verify it was happening).
			// So, now we make the method just % out if the book is not in the module, so
			// it won't cause a HUGE loss of time. There is also an if statement here so it
			// doesn't even call it if it doesn't have to.
			if (scrText != null && scrText.Settings.IsStudyBibleAdditions && _studyBibleEditHandler != null)
				_studyBibleEditHandler.Enabled = !scrText.IsEditableStudyBiblePart(newRef.BookNum);
		}

		#endregion

		#region round trip checking

		private static string DebugString(char p)
		{
			if (p == '\r')
				return @"\r";
			if (p == '\n')
				return @"\n";
			// Control characters print as "00" plus lowercase hex without padding, so a tab (9)
			// prints as "009" and 0x1F prints as "001f". Characters of 128 and above print with
			// their hex code, as in "é (e9)".
			if (p < 32)
				return @"00" + string.Format("{0:x}", (int)p);
			if (p < 128)
				return p.ToString();
			return string.Format("{0} ({1:x})", p, (int)p);
		}

		/// <summary>
		/// Called by roundtrip tester below if the round trip fails.
		/// Prints more information about problem to Console.
		/// </summary>
		/// <param name="a">source format</param>
		/// <param name="b">output format</param>
		private void PrintRoundtripDebugInfo(string a, string b)
		{
			int position = 0;

			// find position of first failure
			int length = Math.Min(a.Length, b.Length);
			// position stays 0 when the common prefix matches, for example when the strings differ
			// only in length. The dump then starts at the beginning.
			for (int i = 0; i < length; i++)
			{
				if (a[i] != b[i])
				{
					position = i;
					break;
				}
			}

			// Print out section of a around failure position.
			Console.WriteLine("Round-tripping failed in " + view.Name);
			if (position > 10)
			{
				Console.WriteLine(a.Substring(0, position - 10));
			}
			// The window runs from up to 10 characters before the first difference to 50 after it,
			// clipped to the shorter string's length so both indexes stay valid.
			for (int j = Math.Max(0, position - 10); j < Math.Min(length, position + 50); j++)
			{
				string sourceChar = DebugString(a[j]);
				string outputChar = DebugString(b[j]);
				if (a[j] == b[j])
					Console.WriteLine("{0} - '{1}'", j, sourceChar);
				else
					Console.WriteLine("{0} - '{1}' / '{2}'", j, sourceChar, outputChar);
			}
		}

		protected override void CheckRoundtripIntegrity(object source, object roundTrippedSource)
		{
			// end users would need to enable this
			if (this.SkipRoundTripCheck)
			{
				return;
			}

			// Both sides are normalized with the same stylesheet and direction, so differences
			// that come only from normalization are not reported. A mismatch is only written to
			// the console and is never thrown.
			var a = UsfmToken.NormalizeUsfm(this.scrText.ScrStylesheet(this.baseVerseRef.BookNum),
				source.ToString(), false, scrText.RightToLeft, scrText);
			var b = UsfmToken.NormalizeUsfm(scrText.ScrStylesheet(baseVerseRef.BookNum),
				roundTrippedSource.ToString(), false, scrText.RightToLeft, scrText);

			if (!a.SameIgnoringDirectionMarkersAndExtraWhiteSpace(b))
			{
				// this will help analyze where there is trouble.
				PrintRoundtripDebugInfo(a, b);
			}
		}
		#endregion

		#region Handle read only of study Bibles in more complex situations
		private void UsfmSinglePaneControl_BeforeReadOnlyEnforced(object sender, ReadonlyEnforcedEventArgs args)
		{
			// |= keeps a block already set by another handler. The notification is raised as a
			// permission check, not a locking check.
			args.EventBlocked |= FireFocusNotify(args.ForKeyPressed, true, false);
		}

		private void UsfmSinglePaneControl_BeforeLockingEnforced(object sender, LockingEnforcedEventArgs args)
		{
			args.EventBlocked |= FireFocusNotify(true, false, true);
		}

		private bool FireFocusNotify(bool editEvent, bool validatePermissions, bool validateLocking)
		{
			FocusNotifyEventArgs eventArgs = new FocusNotifyEventArgs(editEvent);
			eventArgs.ValidatePermissions = validatePermissions;
			eventArgs.ValidateLocking = validateLocking;
			FocusNotify(this, eventArgs);
			// The caller blocks the edit when any FocusNotify listener set FocusBlocked.
			return eventArgs.FocusBlocked;
		}

		#endregion

		#region Misc
		/// <summary>
		/// Signal parent to change selection
		/// </summary>
		/// <param name="scriptureSelection">selection within window to be made active</param>
		public void GotoScriptureSelection(ScriptureSelection scriptureSelection)
		{
			ScriptureSelectionGoto(this,
				new ScriptureSelectionGotoEventArgs(scriptureSelection));
		}

		/// <summary>
		/// For use by Study Bible code to fire PostProcessUsfm delegate
		/// </summary>
		public void ReformatNow()
		{
			Reformat();
		}

		/// <summary>
		/// For use by Study Bible code, to PostProcessUSFM for Study Bible Additions Project
		/// This would just be a protected method, but then the SAB couldn't use it.
		/// </summary>
		/// <param name="htmlUsfm"></param>
		public string PostProcessUsfm(string htmlUsfm)
		{
			return UsfmHtmlUtilities.PostprocessUsfm(htmlUsfm, ScriptureText, ScrStylesheet, true);
		}

		/// <summary>
		///  Used for Study Bibles to ensure non-local book data done AFTER book was loaded is
		///  committed to the typed text data.
		/// </summary>
		public void ApplyDocumentChangesToStudyBibleSourceObject(Guid? addition = null,
			string id = null)
		{
			_studyBibleEditHandler?.ApplyDocumentChangesToStudyBibleSourceObject(addition, id);
		}

		/// <summary>
		/// Used for Study Bibles to notify formatted editor that we may have changed the add in in the element
		/// NOTE: Does NOT notify FormattedEditorOperation of change, so use with caution
		/// </summary>
		/// <param name="element"></param>
		public void ApplySelectionChangesToStudyBibleSource(quavitra.IHTMLElement element)
		{
			_studyBibleEditHandler?.ApplySelectionChangesToSBSource(element);
		}

		#endregion

		#region CallerHighlightSynchronizable

		/// <summary>
		/// To save parts of the selection style state we have implemented this interface
		/// </summary>
		[Browsable(false)]
		public SelectionStyleTags SelectionStyleTags
		{
			get { return selectionStyleTagsImpl; }
		}

		#endregion

		#region UsfmSelectable

		///<summary>
		///Implementation of UsfmSelectable interface
		///</summary>
		[Browsable(false)]
		public UsfmSelectable UsfmSelectable { get { return this; } }

		///<summary>
		///Implementation of UsfmSelectable interface
		///</summary>
		[Browsable(false)]
		public bool CanCut
		{
			get
			{
				if (!UserCanEdit) return false;
				if (scrText.Settings.IsStudyBibleAdditions)
				{
					// In a study Bible additions project, a book that is not local can be cut only
					// inside an editable addition element.
					if (!scrText.Settings.LocalBooksPresentSet.IsSelected(this.Reference.BookNum))
					{
						var anchorElement = HtmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
						if (!StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(anchorElement, out _,
							out _))
							return false;
					}
				}

				return HtmlEditor.HtmlDocument2 != null && HtmlEditor.GetSelectionDetails().SelectionType != "None";
			}
		}

		/// <summary>
		///Implementation of UsfmSelectable interface
		/// </summary>
		[Browsable(false)]
		public bool CanCopy
		{
			get { return HtmlEditor.HtmlDocument2 != null && HtmlEditor.GetSelectionDetails().SelectionType != "None"; }
		}

		/// <summary>
		/// True if there is something to paste (and pasting it makes sense for this view)
		/// </summary>
		private bool HaveAdditionToPaste
		{
			get
			{
				if (!scrText.Settings.IsStudyBibleAdditions)
					return false;
				return scrText.StudyBibleOperations.AdditionBeingCut != null;
			}
		}

		///<summary>
		///Implementation of UsfmSelectable interface
		///</summary>
		[Browsable(false)]
		public bool CanPaste
		{
			get
			{
				if (!UserCanEdit) return false;
				if (scrText.Settings.IsStudyBibleAdditions)
				{
					if (!scrText.Settings.LocalBooksPresentSet.IsSelected(this.Reference.BookNum))
					{
						// An addition that is waiting after a cut can be pasted wherever the caret
						// is, before the editable-element check.
						if (HaveAdditionToPaste)
							return true;

						var anchorElement = HtmlEditor.GetSelectionDetails().GetSelectionAnchorElement();
						if (!StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(anchorElement, out _,
							out _))
							return false;
					}
				}
				// Clipboard access can throw, for example when the clipboard is held by another
				// process, and that is treated as nothing to paste.
				try
				{
					return ClipboardEx.ContainsText() && !HtmlEditor.IsSelectionInReadonlyBlock();
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		#endregion

		#region EditOps Implementation

		/// <summary>
		/// Implementation of EditHandlerContext interface - may want to separate out Core codebase editOps - most are used only in core
		/// </summary>
		public override void Copy()
		{
			bool forceRedrawBeforeCopy = false;

			//For study bible, we're interested only in a part of text to copy
			var selection = Selection;
			//by default, limit is set to infinity ...
			int limit = int.MaxValue;

			//only limit the copy of protected text
			if (scrText.IsProtectedText && selection != null &&
				//Those few resources do not have a copy limit ...
				!unlimitedCopyResources.Contains(scrText.Settings.GetSetting(Setting.QaNotifications)))
			{
				//base the copy limit on 1/3 of verse length, with at least minResourceCopyLimit
				int verseLength = scrText.Parser.GetUsfmTokens(selection.VerseRef).Sum(t => t.GetLength(false));
				// The copy limit is a third of the whole verse's USFM token length, never below
				// minResourceCopyLimit, using integer division. For example, a 1500-character
				// verse gives 500, while a 900-character verse gives 300, which is raised to 400.
				limit = Math.Max(verseLength / 3, minResourceCopyLimit);

				//when only taking a part of the text, we need to temporary select the text which we want to copy
				if (selection.SelectedText?.Length > limit)
					//are we at the beginning of the text? If so, we want to copy the first X characters ... otherwise, we want to copy the last X characters
					forceRedrawBeforeCopy = SetSelection(selection.VerseRef, selection.ContextBefore.Trim().Length > 0 ? selection.StartPosition : 0, limit, true, true);
			}

			//always call copy (redrawing might take to long if we force it directly after changing token selection)
			base.Copy();

			//if we haven't selected limited text token-wise, copy only the allowed number of characters ... maybe it would be more stylish to call Copy() before changing the selection ...
			if (!forceRedrawBeforeCopy && scrText.IsProtectedText && ClipboardEx.GetText().Length > limit)
				ClipboardEx.SetText(ClipboardEx.GetText().Substring(0, limit), TextDataFormat.UnicodeText);
		}

		/// <summary>
		/// Add an AltX character to the document at the current selection (or insertion point).
		/// </summary>
		public void ToggleHexValue()
		{
			altXHandler.ToggleHexValue();
		}

		/// <summary>
		/// Implementation of EditHandlerContext interface
		/// </summary>
		/// <param name="callerId"></param>
		public void HighlightCaller(string callerId)
		{
			Perform(delegate
			{
				callerHighlighter.HighlightCaller(callerId);
			});
		}

		/// <summary>
		/// Implementation of CallerHighlightSynchronizable interface
		/// </summary>
		[Browsable(false)]
		public string SelectionCallerId
		{
			get { return callerHighlighter.SelectionCallerId; }
		}

		private void UsfmSinglePaneControl_HtmlLoaded(object sender, EventArgs e)
		{
			// Caller highlighting is lost whenever the HTML is reloaded, so it is applied again
			// here.
			callerHighlighter.ReapplyHighlight();
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public UsfmSelection UsfmSelection
		{
			get
			{
				if (Usfm is StudyBibleSourceObject)
				{
					return UsfmSelection.StudyBibleCreateFromHtmlEditor(HtmlEditor, PostProcessUsfm);
				}
				return UsfmSelection.CreateFromHtmlEditor(HtmlEditor, PostProcessUsfm);
			}
			set
			{
				if (Usfm is StudyBibleSourceObject)
				{
					if (!(value is StudyBibleUsfmSelection newSelection))
						return;
					// Pending document changes are committed into the source object first, so the
					// diff is applied against current data.
					ApplyDocumentChangesToStudyBibleSourceObject(newSelection.SelectedAddition, newSelection.ElementId);
					Usfm = StudyBibleUtilsUI.ApplyUsfmSelectionDiffToStudyBibleElement(scrText, newSelection,
						UsfmSelection, Usfm);
					return;
				}
				// A plain USFM selection replaces the source, keeping the caret at the bookmark,
				// and then asks the parent to navigate to the resulting scripture selection.
				value.ConvertToScriptureSelection(scrText, baseVerseRef, out var usfm, out var scriptureSelection);

				Perform(delegate
				{
					SetSource(usfm, SetSourceProperties.CursorAtBookmark);
				});
				GotoScriptureSelection(scriptureSelection);
			}
		}

		#endregion Handle read only of study Bibles in more complex situations

		#region Properties

		[Browsable(false)]
		[ReadOnly(true)]
		public bool UseMarkerPopup
		{
			set
			{
				useMarkerPopup = value;

				if (markerDropdownEditHandler != null)
					markerDropdownEditHandler.Enabled = view.Settings.UseMarkerPopup && useMarkerPopup;
			}
		}

		[Browsable(false)]
		public bool EnableDragAndDrop
		{
			set
			{
				dragDropEnabler.EnableDragAndDrop = value;
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Handlers are dropped so subscribers are no longer referenced after disposal.
				this.ScriptureSelectionGoto = null;
				this.CreateContextMenu = null;
				this.LinkClicked = null;
				this.ReferenceChanged = null;
				this.SelectionChanged = null;
				this.FocusNotify = null;
				this.UsfmChanged = null;
				this.annotationToolTipEditHandler = null;
				this.usfmXhtmlConverter = null;
				if (editHandlers != null)
					editHandlers.Clear();
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.Name = "UsfmSinglePaneControl";
			this.HtmlLoaded += UsfmSinglePaneControl_HtmlLoaded;
			this.BeforeReadOnlyEnforced += UsfmSinglePaneControl_BeforeReadOnlyEnforced;
			this.BeforeLockingEnforced += UsfmSinglePaneControl_BeforeLockingEnforced;
			this.ResumeLayout(false);
		}
	}
}
