using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Paratext.InternalShared;
using Adaptor;
using Paratext.InternalShared.ScriptureEditor;
using NetLoc;
using quavitra;
using PtxUtils;
using PtxUtils.Html;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using System.Timers;
using System.Xml;

namespace Paratext.FormattedEditor
{
	/// <summary>
	/// Updateable HTML/rtf editor box
	/// <para>
	/// To load or save a document, override ConvertSourceToXhtml() and ConvertXhtmlToSource() respectively.
	/// </para>
	/// <para>
	/// All public methods must be performed on the UI thread.
	/// It is usually best to ensure this by making their body simply wrap their operation in a Perform delegate.
	/// </para>
	/// </summary>
	public class FormattedEditorControl : UserControl, ISelectionRestorable, IReformatable, IUndoRedo, IZoomable
	{
		private bool reversible;
		private bool viewReadOnly;
		private bool userCanEdit;
		private bool lockHeld;

		public event EventHandler BeforeReformat;
		public event EventHandler AfterReformat;
		public event EventHandler ContentEdited;
		public event EventHandler SetupStarted;
		public event EventHandler HtmlLoaded;
		public event EventHandler SourceChanged;
		private object loadedSource;
		protected bool reformattingInProgress;

		private readonly ReadOnlyEditHandler readOnlyEditHandler;
		private readonly LockingEditHandler lockingEditHandler;
		private readonly ContextMenuEditHandler contextMenuEditHandler;
		private readonly HtmlZoomHelper zoomEditHelper;
		private IContainer components;
		private HtmlEditorAdaptor uiHtmlEditor;

		public event ReadOnlyEditHandler.ReadonlyEnforcedDelegate BeforeReadOnlyEnforced
		{
			add { readOnlyEditHandler.BeforeReadOnlyEnforced += value; }
			remove { readOnlyEditHandler.BeforeReadOnlyEnforced -= value; }
		}

		public event LockingEditHandler.LockingEnforcedDelegate BeforeLockingEnforced
		{
			add { lockingEditHandler.BeforeLockingEnforced += value; }
			remove { lockingEditHandler.BeforeLockingEnforced -= value; }
		}

		private readonly List<KeyValuePair<string, ThreadStart>> postSetupActions = new List<KeyValuePair<string, ThreadStart>>();

		private readonly System.Timers.Timer uiReformatTimer;
		private EditUndoRedoHelper undoRedoHelper;
		private readonly EditHandlerManager editHandlerManager;
		private bool setupComplete;
		private bool loadingStarted;
		private string unchangedHtml;

		public static readonly BooleanSwitch traceSwitch = new BooleanSwitch("TraceFormattedEditorSwitch", "Detailed tracing");

		[Flags]
		public enum SetSourceProperties
		{
			KeepNeither = 0x0,
			KeepUndo = 0x1,
			KeepSelection = 0x2,
			KeepSelectionAndUndo = 0x3,
			// The names the scripture panes use for the same choices.
			AsNewUsfm = KeepNeither,
			PreserveCurrentScrollPosition = KeepSelection,
			preserveUndoStack = KeepUndo,
			CursorAtBookmark = KeepUndo,
			ReplaceAll = KeepSelectionAndUndo
		}

		public delegate void MarkerInsertedHandler(IHTMLTxtRange range, string marker);

		public MarkerInsertedHandler MarkerInserted;

		/// <summary>
		/// Constructor for the FormattedEditorControl
		/// </summary>
		public FormattedEditorControl()
		{
			RightToLeft = RightToLeft.No;
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);

			// The options come from a virtual property read during construction, so an override
			// runs before the derived constructor body.
			uiHtmlEditor = new HtmlEditorAdaptor(new HtmlEditorAdaptorOptions{ FirefoxOptions = FirefoxOptions });
			uiHtmlEditor.Dock = DockStyle.Fill;
			uiHtmlEditor.Margin = new Padding(2);
			uiHtmlEditor.Name = "uiHtmlEditor";
			uiHtmlEditor.TabIndex = 1;
			uiHtmlEditor.DefaultComposeSettings.BackColor = Color.White;
			uiHtmlEditor.DefaultComposeSettings.DefaultFont = new Font("Arial", 10F);
			uiHtmlEditor.DefaultComposeSettings.Enabled = false;
			uiHtmlEditor.DefaultComposeSettings.ForeColor = Color.Black;
			uiHtmlEditor.DefaultPreamble = EncodingType.Xhtml;
			uiHtmlEditor.DocumentEncoding = EncodingType.UTF8;
			uiHtmlEditor.SelectionAlignment = HorizontalAlignment.Left;
			uiHtmlEditor.SelectionBackColor = Color.Empty;
			uiHtmlEditor.SelectionBullets = false;
			uiHtmlEditor.SelectionFont = null;
			uiHtmlEditor.SelectionForeColor = Color.Empty;
			uiHtmlEditor.SelectionNumbering = false;
			this.Controls.Add(uiHtmlEditor);

			// In the designer the editor is hidden and a white background is shown instead.
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
			{
				uiHtmlEditor.Visible = false;
				BackColor = Color.White;
			}
			readOnlyEditHandler = new ReadOnlyEditHandler(uiHtmlEditor, false);
			lockingEditHandler = new LockingEditHandler(uiHtmlEditor, false);
			contextMenuEditHandler = new ContextMenuEditHandler(uiHtmlEditor, true);
			contextMenuEditHandler.CreateContextMenu += contextMenuEditHandler_CreateContextMenu;
			zoomEditHelper = HtmlZoomHelper.Setup(uiHtmlEditor, this);
			editHandlerManager = new EditHandlerManager(uiHtmlEditor);
			uiHtmlEditor.ContentChanged += uiHtmlEditor_ContentChanged;
			uiHtmlEditor.HtmlEvent += uiHtmlEditor_HtmlEvent;

			uiReformatTimer = new System.Timers.Timer();
			uiReformatTimer.Stop();
			// The timer fires once. ReformatLater stops it and restarts it, so a run of edits
			// produces only one reformat, 1000 ms after the last edit.
			uiReformatTimer.AutoReset = false;
			uiReformatTimer.Elapsed += uiReformatTimer_Tick;
			// SynchronizingObject makes Elapsed run on the UI thread. Reformat touches the
			// document, and Perform throws when it is called off that thread.
			uiReformatTimer.SynchronizingObject = this;
		}

		protected virtual FirefoxHtmlEditorOptions FirefoxOptions => new FirefoxHtmlEditorOptions();

		/// <summary>
		/// If true, edits to the content of the editor cause an automatic reformat after a short delay;
		/// otherwise only the undo state is recorded.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutomaticReformating
		{
			set
			{
				automaticReformating = value;
			}
		}

		private bool automaticReformating = true;

		/// <summary>
		/// Controls whether keyboard zooming (+/-/0) are handled by the editor.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool KeyboardZoomEnabled
		{
			set { zoomEditHelper.Enabled = value; }
		}

		/// <summary>
		/// Whether the document has finished loading after Setup.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SetupComplete => setupComplete;

		/// <summary>
		/// The handler manages the context menu of this editor.
		/// </summary>
		[Browsable(false)]
		public ContextMenuEditHandler ContextMenuEditHandler
		{
			get { return contextMenuEditHandler; }
		}

		/// <summary>
		/// The current zoom indicator for the control
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public virtual double Zoom
		{
			get { return uiHtmlEditor.Zoom; }
			set { uiHtmlEditor.Zoom = value; }
		}

		/// <summary>
		/// The HTML editor hosted by this control.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IHtmlEditorAdaptor HtmlEditor => uiHtmlEditor as IHtmlEditorAdaptor;

		/// <summary>
		/// If false, the user cannot edit, regardless of how the control was set up.
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public virtual bool UserCanEdit
		{
			get { return userCanEdit; }
			set
			{
				// Setting this can only narrow editing. The value stays false unless the document
				// is reversible and not viewReadOnly. For example, after Setup(reversible: false),
				// setting UserCanEdit = true still gives false.
				userCanEdit = value && !viewReadOnly && reversible;
				readOnlyEditHandler.ReadOnly = !userCanEdit;
			}
		}

		/// <summary>
		/// Indicates whether clients that have invoked the <see cref="LockingEditHandler.RequestLock"/> method
		/// have been granted the lock.
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		public bool LockHeld
		{
			get { return lockHeld; }
			set
			{
				lockHeld = value;
				lockingEditHandler.LockHeld = value;
			}
		}

		/// <summary>
		/// The source converted from the current content of the editor
		/// </summary>
		[Browsable(false), ReadOnly(true)]
		protected object Source
		{
			get { return SaveToSource(); }
		}

		#region IUndoRedo implementations

		/// <summary>
		/// Gets whether an undo is possible on this control. 
		/// </summary>
		[Browsable(false)]
		public bool CanUndo
		{
			get { return userCanEdit && undoRedoHelper.CanUndo; }
		}

		/// <summary>
		/// Gets whether a Redo is possible on this control.
		/// </summary>
		[Browsable(false)]
		public bool CanRedo
		{
			get { return userCanEdit && undoRedoHelper.CanRedo; }
		}

		#endregion

		/// <summary>
		/// Must be called before using this control.
		/// </summary>
		/// <param name="additionalEditHandlers">An optional set of edit handlers hooked into the HTML control for reversible edits.</param>
		/// <param name="baseHtml">A full base HTML document, starting with &lt;html&gt;, used for rendering and editing HTML.</param>
		/// <param name="reversible">Can the user edit content of this document?</param>
		/// <param name="viewReadOnly">Is the document read-only for viewing?</param>
		public virtual void Setup(List<EditHandler> additionalEditHandlers, string baseHtml, bool reversible, bool viewReadOnly = false)
		{
			editHandlerManager.Clear();
			this.reversible = reversible;
			this.viewReadOnly = viewReadOnly;
			// This is the same rule the UserCanEdit setter applies. Setup sets the field directly,
			// so it starts from the full permission.
			userCanEdit = reversible && !viewReadOnly;
			setupComplete = false;
			loadingStarted = false;
			postSetupActions.Clear();
			// Handlers are added in a fixed order: composition, read-only, locking, any additional
			// handlers, and the context menu last.
			editHandlerManager.Add(new CompositionEditHandler(this, HtmlEditor));
			readOnlyEditHandler.ReadOnly = !userCanEdit;
			// The lock state is copied to the handler again because it may have been set before
			// this Setup call.
			lockingEditHandler.LockHeld = lockHeld;      
			editHandlerManager.Add(readOnlyEditHandler);
			editHandlerManager.Add(lockingEditHandler);
			if (additionalEditHandlers != null)
				editHandlerManager.AddRange(additionalEditHandlers);
			editHandlerManager.Add(contextMenuEditHandler);

			// Each Setup creates a new undo history, so earlier undo states are never carried into
			// a new document.
			undoRedoHelper = new EditUndoRedoHelper(uiHtmlEditor, this);

			uiHtmlEditor.IsDesignMode = true;
			// It is removed first so that a second call to Setup leaves only one subscription.
			uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
			uiHtmlEditor.ReadyStateChanged += uiHtmlEditor_ReadyStateChanged;
			loadedSource = null;

			uiHtmlEditor.LoadDocument(baseHtml);
			if (SetupStarted != null)
				SetupStarted(this, new EventArgs());
		}

		private bool insertedSpaceBeforeExistingSpace;

		/// <summary>
		/// Handle the ContentChanged event
		/// </summary>
		private void uiHtmlEditor_ContentChanged(object sender, EventArgs e)
		{
			// This flag is set by uiHtmlEditor_HtmlEvent when a space is typed right before
			// existing whitespace. It suppresses exactly one ContentEdited event and the reformat
			// that would follow.
			if (insertedSpaceBeforeExistingSpace)
			{
				// don't generate ContentEdited event. This time.
				insertedSpaceBeforeExistingSpace = false;
				return;
			}
			// The body is compared with unchangedHtml, which is captured after each load. A change
			// notification that leaves the body identical to the loaded markup is not treated as
			// an edit.
			if (setupComplete && uiHtmlEditor.HtmlDocument2.GetBody().innerHTML != unchangedHtml)
			{
				if (ContentEdited != null)
					ContentEdited(this, new EventArgs());
				ReformatLater(1000);
			}
			// This runs for every notification, including the suppressed one and those that arrive
			// before setup is complete.
			undoRedoHelper.LockSelection();
		}

		private void contextMenuEditHandler_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
		{
			// The debugging items are added only when Shift is held while the menu is opened.
			if (e.HtmlEvent.ShiftKey)
			{
				e.ContextMenuStrip.Items.Add(new ToolStripMenuItem(Localizer.Str("FormattedEditorControl_1","Copy Debugging Info to Clipboard"), null, (x, o) => CopySourceToClipboard()));
				e.ContextMenuStrip.Items.Add(
					new ToolStripMenuItem(Localizer.Str("FormattedEditorControl_2","Open In System Browser"), null,
						(@as, o) =>
							SystemTools.OpenInSystemBrowser(HtmlEditor.HtmlDocument2.GetBody().parentElement.outerHTML)));

				var selection = uiHtmlEditor.HtmlDocument2.GetSelection();
				if (selection == null)
					return;
				// The font-face query is offered only for a text selection; other selection types
				// end the menu here.
				if (selection.SelectionType != "Text")
					return;

				e.ContextMenuStrip.Items.Add(
					new ToolStripMenuItem(Localizer.Str("FormattedEditorControl_3","Query Used Font Faces"), null,
						(o, args) =>
						{
							var s = HtmlEditor.GetUsedFontFaces();
							Alert.Show(s);
						}));
            }
		}

		/// <summary>
		/// Text to copy to the clipboard and the number of copy attempts left.
		/// Setting the clipboard to a string can fail, so the copy is retried on a timer.
		/// </summary>
		private string copySourceText;
		private int copySourceCount;

		/// <summary>
		/// Copy source to clipboard if we can; wait and try again if we can't.
		/// </summary>
		private void copySourceTimer_Tick(object sender, EventArgs e)
		{
			copySourceTimer.Stop();
			// The handler is detached before each attempt and reattached only for a retry, so it
			// is never subscribed more than once.
			copySourceTimer.Tick -= copySourceTimer_Tick;
			try
			{
				Clipboard.SetText(copySourceText);
				Alert.Show(Localizer.Str("FormattedEditorControl_4","Source copied to clipboard"), Localizer.Str("FormattedEditorControl_5","Paratext"));
			}
			catch (Exception)
			{
				Trace.TraceInformation("~~~ Copy to clipboard failed");
				// With 10 attempts at 500 ms each, copying is retried for about five seconds
				// before the failure alert is shown.
				if (--copySourceCount <= 0)
				{
					Alert.Show(Localizer.Str("FormattedEditorControl_6","Copy to clipboard failed"), Localizer.Str("FormattedEditorControl_7","Paratext"));
					return;
				}
				copySourceTimer.Tick += copySourceTimer_Tick;
				copySourceTimer.Start();
			}
		}

		protected virtual string GetDebuggingSource()
		{
			return HtmlEditor.GetDocumentSource();
		}

		/// <summary>
		/// Request copy-to-clipboard of the XHTML source.
		/// Copy-to-clipboard can be flaky/fragile, so this initiates a repeating attempt to get it done.
		/// </summary>
		private void CopySourceToClipboard()
		{
			copySourceText = GetDebuggingSource();
			copySourceTimer.Interval = 500;  //every half second, repeated
			copySourceTimer.Tick += copySourceTimer_Tick;
			// The count is reset on every request, so a new request restarts the attempts.
			copySourceCount = 10;  //number of attempts to copy
			copySourceTimer.Start();
		}

		private readonly System.Windows.Forms.Timer copySourceTimer = new System.Windows.Forms.Timer();

		private void uiHtmlEditor_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			var formatInfo = "unknown";
			var form = FindForm();
			if (form != null)
				formatInfo = form.ToString();
			Trace.TraceInformation("uiHtmlEditor_ReadyStateChanged:{0} Window Info = {1}", e.ReadyState, formatInfo);
			if (uiHtmlEditor.HtmlDocument2 == null)
				return;
			if (e.ReadyState == "loading")
			{
				loadingStarted = true;
				return;
			}
			// A "complete" state only counts after a "loading" state for this load, so a ready
			// state left over from an earlier document cannot mark setup complete before the new
			// base HTML has loaded.
			if (!loadingStarted || e.ReadyState != "complete")
				return;
			setupComplete = true;

			// Pre-load the usfm utilities so that it by the time we need to fetch footnote refereces it will be ready
			uiHtmlEditor.PreloadJavascript(JavascriptUtils.UsfmUtils);

			try
			{
				// The queue is copied before it runs because an action may call Perform or Setup,
				// and either of those changes postSetupActions.
				foreach (var setupAction in postSetupActions.ToList().Select(x => x.Value))
				{
					setupAction();
					// Setup resets setupComplete to false, so this check means an action has
					// started a new setup.
					if (!setupComplete)
						// If someone called setup again, stop processing and let the new setup action take over.
						break;
				}
			}
			catch (Exception ex)
			{
				if (!String.IsNullOrEmpty(ex.Message) && !String.IsNullOrEmpty(ex.StackTrace))
					Trace.Fail(ex.Message, ex.StackTrace);
				else if (!String.IsNullOrEmpty(ex.Message))
					Trace.Fail(ex.Message);
			}
			finally
			{
				// When an action has called Setup again, the queue now belongs to the new load and
				// is kept; it is cleared only when this load is still the current one.
				if (setupComplete)
				{
					postSetupActions.Clear();
					// The handler is only needed for one load. Setup removes it and then adds it
					// again, so repeated calls never attach it twice.
					uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
				}
			}
		}

		private void uiHtmlEditor_HtmlEvent(object o, HtmlEventArgs args)
		{
			if (args.Event.EventType != "keydown" && args.Event.EventType != "keypress")
				return;
			if (args.Event.keyCode != (int)Keys.Space)
				return;

			if (!HtmlEditorAdaptorUtils.IsIPBeforeWhiteSpace(uiHtmlEditor))
				return;
			// Any pending reformat is cancelled so this space keystroke does not trigger one.
			uiReformatTimer.Stop();
			insertedSpaceBeforeExistingSpace = true;
		}

		/// <summary>
		/// Must be run on UI thread.
		/// Set the body of the html editor to readonly.
		/// This needs to be done after a reformatting of footnote text
		/// </summary>
		public void MakeBodyReadOnly()
		{
			Perform(() => uiHtmlEditor.HtmlDocument2.GetBody().SetAttribute("contentEditable", "false"));
		}

		/// <summary>
		/// Perform the specified action. This method will either execute the action
		/// immediately, or it will wait until the document is initialized and then execute the action.
		/// </summary>
		public void Perform(ThreadStart action)
		{
			if (InvokeRequired)
				throw new InvalidOperationException(@"Perform must be called on the UI Thread.");

			// Until setup completes, actions are queued and run in order by
			// uiHtmlEditor_ReadyStateChanged. A new Setup call discards the queue.
			if (setupComplete && uiHtmlEditor.HtmlDocument2 != null)
				action();
			else
				postSetupActions.Add(new KeyValuePair<string, ThreadStart>(new Guid().ToString(), action));
		}

		/// <summary>
		/// Change the css for this control.
		/// </summary>
		/// <param name="newCss"></param>
		public void ChangeCss(string newCss)
		{
			// Index 0 is boxed because Item takes its index by ref. It selects the first
			// stylesheet in the document.
			object druid = 0;
			if (uiHtmlEditor.HtmlDocument2 == null)
				return;
			IHTMLStyleSheetsCollection stylesheets = uiHtmlEditor.HtmlDocument2.GetStyleSheets();
			// When there is no document or no stylesheet, the CSS change is silently skipped.
			if (stylesheets == null || stylesheets.length == 0)
				return;

			if (stylesheets.Item(ref druid) is IHTMLStyleSheet uiGeneratedStylesheet)
			{
				uiGeneratedStylesheet.SetCssText(newCss);
			}
		}

		/// <summary>
		/// The values are flags. KeepSelectionAndUndo (3) makes both KeepUndo and KeepSelection
		/// return true, and KeepNeither (0) makes both return false.
		/// </summary>
		internal static bool KeepUndo(SetSourceProperties setProperties)
		{
			return (setProperties & SetSourceProperties.KeepUndo) != 0;
		}

		internal static bool KeepSelection(SetSourceProperties setProperties)
		{
			return (setProperties & SetSourceProperties.KeepSelection) != 0;
		}

		/// <summary>
		/// Updates the editor to show any changes from the raw data file,
		/// preserving font styles and selections in the text as much
		/// as possible
		/// </summary>
		/// <param name="source"></param>
		/// <param name="setProperties"></param>
		/// <param name="convertedUsx">If non-null USX that has replaced the <c>usx</c> inside of <paramref name="source"/></param>
		/// <param name="annotationsMap"></param>
		public void SetSource(object source, SetSourceProperties setProperties, XmlDocument convertedUsx = null, Dictionary<string, Annotation> annotationsMap = null)
		{
			// With KeepUndo, the state before loading is recorded, and the loaded state is
			// recorded again after the load, so one undo returns to the content shown before
			// SetSource.
			if (KeepUndo(setProperties))
				RecordUndoState(SaveToSource());
			LoadFromSource(source, KeepSelection(setProperties), null, KeepUndo(setProperties), convertedUsx, annotationsMap);
			Perform(() =>
			{
				var newSource = SaveToSource();
				if (KeepUndo(setProperties))
					RecordUndoState(newSource);
				else
					undoRedoHelper.Reset(newSource);
			});
		}

		/// <summary>
		/// Called with USFM generated from the HTML, for derived classes to ensure sanity, at least while developing.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="roundTrippedSource"></param>
		[Conditional("DEBUG")]
		protected virtual void CheckRoundtripIntegrity(object source, object roundTrippedSource)
		{
		}

		/// <summary>
		/// Update the source from the current editor HTML, and then update the HTML from the source
		/// maintaining as much text selection and formatting as possible.
		/// </summary>
		public void Reformat()
		{
			if (!setupComplete)
				return;
			// reformatDisabled is a nesting count: two DisableReformat calls need two
			// EnableReformat calls before Reformat runs again.
			if (reformatDisabled > 0)
				return;

			reformattingInProgress = true;
			try
			{
				// The pending timer is cancelled so that this explicit reformat is not followed by
				// another one.
				uiReformatTimer.Enabled = false;
				Profiling.Mark();
				Trace.TraceInformation("Reformatting " + (FindForm()?.Text ?? "Unknown form"));

				if (BeforeReformat != null)
					BeforeReformat(this, new EventArgs());
				// The editor content is converted to source and then reloaded from that source
				// with the selection restored. The round trip is what normalises the formatting.
				var convertedSource = SaveToSource();
				if (convertedSource == null)
					return;
				LoadFromSource(convertedSource, true, null);
				RecordUndoState(convertedSource);
				if (AfterReformat != null)
					AfterReformat(this, new EventArgs());
				Profiling.Mark("###Reformat");
			}
			finally
			{
				// Clear not only if things go well, but if an exception is thrown, so the UI is not left frozen.
				Perform(() =>
				{
					reformattingInProgress = false;
				});
			}
		}

		/// <summary>
		/// Activate a timer to update the source from the editor in the future.
		/// </summary>
		/// <param name="milliseconds">Delay before reformatting</param>
		public void ReformatLater(int milliseconds)
		{
			if (!setupComplete)
				return;
			uiReformatTimer.Stop();
			uiReformatTimer.Interval = milliseconds;
			uiReformatTimer.Start();
			// The flag is raised while a reformat is pending, not only while one is running.
			// Reformat clears it.
			reformattingInProgress = true;
		}

		private int reformatDisabled;

		/// <summary>
		/// Disable automatic reformatting while these methods are called.
		/// </summary>
		public void DisableReformat()
		{
			reformatDisabled++;
		}

		/// <summary>
		/// Enable automatic reformatting. 
		/// </summary>
		public void EnableReformat()
		{
			reformatDisabled--;
		}

		/// <summary>
		/// Return if reformatting is enabled, i.e. every call to DisableReformat() has been
		/// matched by a call to EnableReformat().
		/// </summary>
		public bool IsReformatEnabled()
		{
			return reformatDisabled <= 0;
		}

		/// <summary>
		/// Cut the currently selected text to the Windows clipboard.
		/// </summary>
		public void Cut()
		{
			if (!UserCanEdit)
				return;

			if (!uiHtmlEditor.IsDocumentLoaded)
				return;

			// Get a text range based on the current selection but not shared with it.
			var outerDocument = uiHtmlEditor.HtmlDocument2.GetSelection();
			if (outerDocument == null)
				return;

			var txtRange = outerDocument.createRange() as IHTMLTxtRange;
			if (txtRange == null)
				return;

			// When the selection includes table cells, the text is cleared and copied instead of
			// using the editor's Cut. This branch returns without a reformat.
			if (txtRange.htmlText != null && txtRange.htmlText.ToLowerInvariant().Contains("<td"))
			{
				// The selection includes table cells: copy it to the clipboard,
				Copy();

				// then empty out the selected text
				txtRange.text = "";

				// and collapse the selection to a point.
				txtRange.collapse(true);
				txtRange.select();
				return;
			}

			uiHtmlEditor.Cut();

			Reformat();
		}

		/// <summary>
		/// Copy the currently selected text to the Windows clipboard.
		/// </summary>
		public virtual void Copy()
		{
			uiHtmlEditor.Copy();
		}

		/// <summary>
		/// Paste the text from the Windows clipboard to the current location.
		/// </summary>
		public void Paste()
		{
			var originalSource = loadedSource;
			uiHtmlEditor.Paste();
			// If pasting did not cause the source to be reloaded, reformat now.
			if (loadedSource == originalSource)
				Reformat();
		}

		/// <summary>
		/// Undo the last change.
		/// </summary>
		public void Undo()
		{
			if (traceSwitch.Enabled)
				Trace.TraceInformation("Undo()");
			// A pending reformat is run first so that unreformatted typing is written to the undo
			// stack. Without it, Undo would step past that typing.
			if (uiReformatTimer.Enabled)
				Reformat();
			var undoState = undoRedoHelper.Undo();
			if (undoState != null)
				LoadFromSource(undoState.Source, undoState.Selection != null, undoState.Selection);
		}

		/// <summary>
		/// Redo the last undone change.
		/// </summary>
		public void Redo()
		{
			if (traceSwitch.Enabled)
				Trace.TraceInformation("Redo()");
			// This is the same flush as in Undo, so the redo stack works from up-to-date content.
			if (uiReformatTimer.Enabled)
				Reformat();
			var redoState = undoRedoHelper.Redo();
			if (redoState != null)
				LoadFromSource(redoState.Source, redoState.Selection != null, redoState.Selection);
		}

		private void uiReformatTimer_Tick(object sender, EventArgs e)
		{
			// A tick that arrives after Dispose, or while the document is unloaded, does nothing.
			if (!setupComplete || !uiHtmlEditor.IsDocumentLoaded)
				return;

			// When automatic reformatting is off, the timer only records an undo state and does
			// not touch the display.
			if (automaticReformating)
			{
				Reformat();
				return;
			}
			RecordUndoState(SaveToSource());
		}

		private object SaveToSource()
		{
			// For a non-reversible document, or before the document is ready, the last loaded
			// source is returned unchanged.
			if (!reversible || !setupComplete || !uiHtmlEditor.IsDocumentLoaded || uiHtmlEditor.HtmlDocument2 == null)
				return loadedSource;

			var body = uiHtmlEditor.HtmlDocument2.GetBody();
			if (body == null)
				return loadedSource;

			try
			{
				var htmlText = body.outerHTML.Trim();
				var xhtml = HtmlUtils.CleanHtml(htmlText);
				return ConvertXhtmlToSource(xhtml, loadedSource);
			}
			catch (Exception ex)
			{
				Trace.TraceError(@"SaveToSource (new) failed: {0}
{1}", ex.Message, body.outerHTML);
				Trace.TraceError(ex.StackTrace);
				Trace.Fail("SaveToSource (new) failed. See trace log");
				// On a conversion failure the caller receives null rather than an exception.
				return null;
			}
		}

		/// <summary>
		/// Convert XHTML text to the underlying source text form, using the previous source object to
		/// preserve information thrown away in the conversion.
		/// </summary>
		protected virtual object ConvertXhtmlToSource(string xhtml, object existingSource)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Convert the underlying source to the editor's XHTML format.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="convertedUsx">If non-null USX that has replaced the <c>usx</c> inside of <paramref name="source"/></param>
		/// <param name="annotationsMap"></param>
		protected virtual string ConvertSourceToXhtml(object source, XmlDocument convertedUsx, Dictionary<string, Annotation> annotationsMap)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Explicitly set the focus on the control
		/// </summary>
		public void SetFocus()
		{
			if (uiHtmlEditor.Focused)
				return;
			uiHtmlEditor.Select();
			uiHtmlEditor.ActivateDocument();
		}

		/// <summary>
		/// Do an update of the displayed HTML from the source
		/// </summary>
		/// <param name="source">The source to update from.</param>
		/// <param name="restoreSelection">if set to <c>true</c> [restore selection].</param>
		/// <param name="selectionRestorer">The selection restorer to use.</param>
		/// <param name="emitSourceChangedEvent">if set to <c>true</c> [emit source changed event].</param>
		/// <param name="convertedUsx">If non-null USX that has replaced the <c>usx</c> inside of <paramref name="source"/></param>
		/// <param name="annotationsMap"></param>
		private void LoadFromSource(object source, bool restoreSelection, SelectionRestorer selectionRestorer,
			bool emitSourceChangedEvent = true, XmlDocument convertedUsx = null, Dictionary<string, Annotation> annotationsMap = null)
		{
			// A restorer is accepted only together with restoreSelection; passing one without it
			// is rejected.
			if (!restoreSelection && selectionRestorer != null)
				throw new ArgumentException(@"inconsistent restoreSelection + selectionRestorer");

			// loadedSource is set at once, even though the display update may be deferred. Until
			// setup completes, SaveToSource returns this value, and Paste compares it by
			// reference.
			loadedSource = source;
			Perform(() =>
			{
				// The displayed HTML is about to be replaced from the source, so any pending Reformat request is no longer needed
				uiReformatTimer.Enabled = false;
				if (uiHtmlEditor.HtmlDocument2?.GetBody() == null)
					return;  // Closed main window while task was waiting to be performed.

				var xhtmlBody = ConvertSourceToXhtml(source, convertedUsx, annotationsMap);
				if (traceSwitch.Enabled)
					Trace.TraceInformation("LoadFromSource() - 1)Source:{0}\r\n2)XHTMLBody:{1}", source, xhtmlBody);

				// Line breaks from the conversion are removed before the markup is assigned, so
				// the body never receives CR or LF characters from it.
				xhtmlBody = xhtmlBody.Replace("\r", "").Replace("\n", "");
				
				var selRestorer = selectionRestorer;
				// When no restorer is passed, the derived class's CreateSelectionRestorer is used.
				// It is created before the body is replaced so it can record the old selection.
				if (restoreSelection && selRestorer == null)
					selRestorer = CreateSelectionRestorer();

				// Begin and End must always be paired. The early return here happens before the
				// try, so EndUpdateSelection is not owed on that path.
				HtmlEditor.BeginUpdateSelection();
				if (uiHtmlEditor.HtmlDocument2?.GetBody() == null) return;  // Closed main window while task was waiting to be performed.
				try // make sure not to forget to EndUpdateSelection()!
				{
					uiHtmlEditor.HtmlDocument2.GetBody().innerHTML = xhtmlBody;
					uiHtmlEditor.DisableTableResize();
					if (restoreSelection)
					{
						selRestorer.Restore(uiHtmlEditor);
						if (uiHtmlEditor.HtmlDocument2?.GetBody() == null) return;  // Closed main window while task was waiting to be performed.
					}
				}
				finally
				{
					HtmlEditor.EndUpdateSelection();
				}

				if (uiHtmlEditor.HtmlDocument2?.GetBody() == null) return;  // Closed main window while task was waiting to be performed.

				// This becomes the baseline that uiHtmlEditor_ContentChanged compares against to
				// decide whether the user really edited.
				unchangedHtml = uiHtmlEditor.HtmlDocument2.GetBody().innerHTML;
				if (emitSourceChangedEvent && SourceChanged != null)
					SourceChanged(this, new EventArgs());
				if (HtmlLoaded != null)
					HtmlLoaded(this, EventArgs.Empty);
			});
		}

		/// <summary>
		/// gets a selection restorer that the derived class is able to produce
		/// </summary>
		public virtual SelectionRestorer CreateSelectionRestorer()
		{
			return new TextSelectionRestorer(uiHtmlEditor);
		}

		/// <summary>
		/// gets the the standard HTML used in the editor component.
		/// </summary>
		public static string EditorBaseHtml
		{
			get
			{
				// The embedded resource is read again on every access, so callers that need the
				// text repeatedly should keep a copy.
				return new StreamReader(Assembly.GetExecutingAssembly()
					.GetManifestResourceStream(typeof(FormattedEditorControl), "EditorBase.html")).ReadToEnd();
			}
		}

		/// <summary>
		/// gets the the standard HTML5 used in editor components
		/// </summary>
		public static string BaseHtml5
		{
			get
			{
				return new StreamReader(Assembly.GetExecutingAssembly()
					.GetManifestResourceStream(typeof(FormattedEditorControl), "BaseHtml5.html")).ReadToEnd();
			}
		}

		/// <summary>
		/// Stores the state of the <paramref name="source"/> in the undo stack.
		/// </summary>
		public void RecordUndoState(object source)
		{
			undoRedoHelper.RecordUndoState(source);
		}

		/// <summary>
		/// Stores the current (eg. unsaved) state of the editor in the undo stack.
		/// </summary>
		public void RecordUndoState()
		{
			RecordUndoState(SaveToSource());
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clearing setupComplete makes Reformat, ReformatLater and SaveToSource stop
				// acting on the document, and Perform queues actions instead of running them.
				setupComplete = false;
				if (uiReformatTimer != null)
					uiReformatTimer.Dispose();
				BeforeReformat = null;
				AfterReformat = null;
				ContentEdited = null;
				SetupStarted = null;
				HtmlLoaded = null;
				SourceChanged = null;
				if (editHandlerManager != null)
					editHandlerManager.Clear();
			}
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			// 
			// FormattedEditorControl
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Margin = new Padding(2);
			Name = "FormattedEditorControl";
			Size = new Size(314, 258);
			ResumeLayout(false);
		}
		#endregion
	}
}
